// The label over a locked constellation: how many three-star levels it still needs to open.
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcStarsLeft : MonoBehaviour
{
    public Text count;
    public Transform box;

    public void Setup(int _zone, Vector3 _anchor, bool _invert)
    {
        // Clamped at 0 once gold stars reach the zone's need.
        int left = Mathf.Max(0, Zone.StarUnlocks(_zone) - Profile.currentProfile.goldStars);
        // Passing left != 1 lets a count of 1 take its own text.
        count.text = Localization.GetText("starsleft", 0, left != 1).Replace("{0}", left.ToString());
        transform.position = _anchor;
        Vector3 pos = box.localPosition;
        // Abs then sign puts the box at positive x, or negative x when inverted, whichever side it
        // started on.
        pos.x = Mathf.Abs(pos.x) * (_invert ? -1f : 1f);
        box.localPosition = pos;
        if (!gameObject.activeSelf) gameObject.SetActive(true);
    }

    public void Hide()
    {
        if (gameObject.activeSelf) gameObject.SetActive(false);
    }
}
