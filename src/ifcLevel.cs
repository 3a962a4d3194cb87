/*
 * Draws one level button on a zone map: its number built from per-digit sprites, its star frame
 * and its zone-colored highlights. Setup fixes the global level index and places the button from
 * its zone's layout tables. Refresh redraws the button from the current profile, and Click hands
 * the local index back to the zone. Refresh rebuilds the digit layout only when level, stars,
 * active or unlocked state changed since the last call.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcLevel : MonoBehaviour
{
    [HideInInspector]
    public List<GameObject> unions;

    public Sprite[] numbers;

    public SpriteRenderer glow;
    public Transform graphicTransform;
    public FX_MenuWave outlineWave;
    public SpriteRenderer backSprite;
    public SpriteRenderer overSprite;
    public Sprite[] overSpriteModels;
    public SpriteRenderer[] textSprites;

    /// <summary>
    /// Advance width of each digit glyph, indexed by the digit 0 to 9 and scaled by 0.02 to local
    /// units.
    /// </summary>
    private readonly float[] preferredWidths = new float[] { 16f, 6f, 12f, 11f, 13f, 11f, 13f, 12f, 12f, 13f };
    private int lastLevelText = -1;
    private int lastLevelStars = -1;

    private IfcZone ifcZone;
    [HideInInspector]
    public int level = -1;
    [HideInInspector]
    public int levelLocal = -1;

    private bool lastUnlocked = false;
    private bool lastActive = false;

    public bool interactable = false;

    /// <summary>
    /// Splits a number into decimal digits, most significant first, so 207 gives {2,0,7}. Input 0
    /// gives {-1}, which Refresh draws as an empty slot.
    /// </summary>
    private static int[] NumToDigits(int _num)
    {
        int[] digits = new int[_num.ToString().Length];

        int numt = _num;
        for (int n = 0; n < digits.Length; n++)
        {
            if (numt > 0)
            {
                digits[digits.Length - (n + 1)] = numt % 10;
                numt = numt / 10;
            }
            else
            {
                digits[digits.Length - (n + 1)] = -1;
            }
        }

        return digits;
    }
    public void Click()
    {
        ifcZone.ClickZone(levelLocal, ifcZone.zoneIndex);
    }
    public void Refresh(bool _unlocked, bool _active = false, bool _glow = false)
    {
        // Levels at or past Zone.maxLe are drawn locked and inactive, whatever the caller passed.
        if (level >= Zone.maxLe)
        {
            _unlocked = false;
            _active = false;
        }

        Color zoneColor = Interface.instance.contColors[ifcZone.zone.zoneIndex];

        interactable = _unlocked;
        backSprite.color = _unlocked ? Color.white : Interface.instance.disabledColor;

        int stars = _unlocked && !_active ? Profile.currentProfile.records[level].stars : 0;

        // The layout is cached against the last drawn state, so repeated refreshes with the same
        // inputs skip the sprite and position work.
        if (level != lastLevelText || stars != lastLevelStars || _active != lastActive || _unlocked != lastUnlocked)
        {
            lastLevelText = level;

            int[] digits = NumToDigits(level + 1);

            float width = 0f;

            float widthFactor = 1.3f;

            for (int n = 0; n < textSprites.Length; n++)
            {
                textSprites[n].sprite = digits.Length > n && digits[n] >= 0 ? numbers[digits[n]] : null;
                textSprites[n].color = _unlocked ? (_active ? Interface.instance.disabledTextCurrent : (stars >= 2 ? Color.white : zoneColor)) : Interface.instance.disabledText;
                width += digits.Length > n && digits[n] >= 0 ? preferredWidths[digits[n]] * 0.02f : 0f;
            }

            // The total width sets the scale. A width of 0.4 or less (20 once multiplied by 50)
            // keeps 1.3, 0.6 or more gives 1.0, and values in between interpolate. For example,
            // "18" is (6+12)*0.02 = 0.36, so it keeps 1.3.
            widthFactor = Mathf.Lerp(1.3f, 1f, Mathf.InverseLerp(20f, 30f, width * 50f));

            // Starting at minus half the scaled total centres the digits on zero; each sprite then
            // sits half its own width past the running edge.
            width *= -0.5f * widthFactor;
            for (int i = 0; i < textSprites.Length; i++)
            {
                float auxWidth = digits.Length > i && digits[i] >= 0 ? preferredWidths[digits[i]] * 0.02f : 0f;
                auxWidth *= widthFactor;
                textSprites[i].transform.localPosition = new Vector3(width + auxWidth * 0.5f, 0f, 0f);
                textSprites[i].transform.localScale = Vector3.one * widthFactor;
                width += auxWidth;
            }

            overSprite.color = zoneColor;
            glow.color = zoneColor;
        }
        // Stars index overSpriteModels directly and 3 - stars picks the back sprite, so stars must
        // stay in 0 to 3 and the array needs four entries.
        overSprite.sprite = overSpriteModels[stars];
        backSprite.sprite = overSpriteModels[3 - stars];

        if (outlineWave.gameObject.activeSelf != _active) outlineWave.gameObject.SetActive(_active);

        if (glow.enabled != _glow) glow.enabled = _glow;

        this.lastLevelStars = stars;
        this.lastUnlocked = _unlocked;
        this.lastActive = _active;
    }

    public void Setup(IfcZone _izone, int _level)
    {
        ifcZone = _izone;
        level = Zone.ZoneIndex(ifcZone.zone.zoneIndex) + _level;
        levelLocal = _level;

        graphicTransform.localScale = Vector3.one * ifcZone.imSizes[_level];
        transform.localPosition = ifcZone.lPositions[_level];
    }

    public void SetGlow(float _alpha)
    {
        glow.color = new Color(glow.color.r, glow.color.g, glow.color.b, _alpha);
    }

    /// <summary>
    /// Setting level to -1 forces the next Refresh to rebuild the digits. The button is then moved
    /// up one level in the hierarchy and parked at a fixed position, which requires its parent to
    /// have a parent of its own.
    /// </summary>
    public void Unload()
    {
        level = -1;

        transform.SetParent(transform.parent.parent);

        transform.position = new Vector3(20, -22, 0);
    }
}
