/*
 * Builds the level-select view for one zone: a button per level, line sprites joining levels, a
 * title text and a star counter, all coloured from the current profile's progress. Show runs a
 * one-time setup (DoStart) and then Load, which places buttons first, then the lines between them,
 * then calls Refresh. Buttons, lines, the two title texts and the two star counters are static
 * pools shared by every zone instance. Hide hands them back by parking lines and unloading
 * buttons. Update animates the title with an elastic ease once the zone is near the screen centre.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;
using SymmetriaNS;

public class IfcZone : MonoBehaviour {

	/// <summary>
	/// Indexes zoneInstances, which holds 12 slots, and the per-zone colours in contColors.
	/// </summary>
	public int zoneIndex;
	public Zone zone;
	public class Union {
		public bool active;
		public int a;
		public int b;
		public GameObject go;
		public SpriteRenderer image;
		public Transform rect;
	}
	public Sprite unionSprite;
	public Sprite unionSpriteGlow;
	/// <summary>
	/// Shared by every zone; an entry whose active flag is false is free for DoUnion to reuse.
	/// </summary>
	private static List<IfcZone.Union> unionObjects;
	private static GameObject levelTemplate;
	private static Text ttext1;
	private static Text ttext2;
	private static ifcStarsLeft starsleft1;
	private static ifcStarsLeft starsleft2;
	private static bool ttextSwap;
	private static bool starsleftSwap;
	public bool invertStarsleft;
	public Transform starsleftAnchor;
	private List<GameObject> localLevelObjects;
	public static IfcZone[] zoneInstances;
	private ifcLevel[] buttons;
	public float textHideY = 25;
	public float textHideX;
	private Text ttext;
	private ifcStarsLeft starsLeft;
	private bool loaded;
	public float textY = 22.5f;
	public float textX;
	/// <summary>
	/// Counts down from 3 to 0 to drive the title animation in Update; Load resets it to 3.
	/// </summary>
	private float transTime = transMaxTime;
	private const float transMaxTime = 3f;
	public Vector3[] lPositions;
	/// <summary>
	/// Load returns without doing anything while this is null or empty.
	/// </summary>
	public float[] imSizes;
	private List<Union> unions;

	/// <summary>
	/// Nothing is set up until Level.levels exists, so a call made before then is a no-op and Show
	/// must be called again later.
	/// </summary>
	public void Show() {
		if (buttons == null) {
			if (Level.levels != null) {
				DoStart();
			} else {
				return;
			}
		}
		if (!loaded) {
			Load();
		}
	}

	/// <summary>
	/// Successive calls alternate, so two zones loaded one after another get different texts: the
	/// first call flips the flag to true and returns ttext2, the next returns ttext1.
	/// </summary>
	private static Text GetTitleText() {
		ttextSwap = !ttextSwap;
		if (ttextSwap) {
			return ttext2;
		} else {
			return ttext1;
		}
	}
	private static ifcStarsLeft GetStarsleft() {
		starsleftSwap = !starsleftSwap;
		if (starsleftSwap) {
			return starsleft2;
		} else {
			return starsleft1;
		}
	}

	/// <summary>
	/// Depth is taken from the first button so only x and y count. The nearest interactable button
	/// wins if its squared distance is under 1.5 (about 1.22 units); for squared distances 0.4 and
	/// 1.0 the first is clicked, while 2.0 is ignored.
	/// </summary>
	public void CheckClick(Vector3 _screenPosition) {
		Vector3 pos = Interface.instance.mainCamera.ScreenToWorldPoint(_screenPosition);

		pos.z = buttons[0].transform.position.z;

		int closestLevel = -1;
		float closestDistance = float.MaxValue;
		for (int i = 0; i < buttons.Length; i++) {
			if (!buttons[i].interactable) {
				continue;
			}
			float dist = Vector3.SqrMagnitude(pos - buttons[i].transform.position);
			if (dist < 1.5f && dist < closestDistance) {
				closestDistance = dist;
				closestLevel = i;
			}
		}
		if (closestLevel >= 0) {
			buttons[closestLevel].Click();
		}
	}

	/// <summary>
	/// Lines are marked free, moved under the parent and parked at (20,-24,0) so other zones can
	/// reuse them.
	/// </summary>
	public void Hide() {
		if (loaded) {
			ttext.transform.position = new Vector3(-20,-20, ttext.transform.localPosition.z);

			for (int i = 0; i < zone.levelCount; i++) {
				buttons[i].Unload();
			}

			for (int i = unions.Count - 1; i >= 0; i--) {
				unions [i].active = false;
				unions[i].go.transform.SetParent(transform.parent);
				unions[i].go.transform.position = new Vector3(20,-24,0);
			}
			unions.Clear();

			loaded = false;

			ttext = null;
		}
	}

	private void Start() {
		if (buttons == null) {
			DoStart();
		}
	}

	/// <summary>
	/// Buttons must be placed before DoUnions runs, because DoUnion reads their positions.
	/// </summary>
	private void Load() {
		if (imSizes == null || imSizes.Length == 0) {
			return;
		}

		CheckInstances ();

		ttext = GetTitleText();
		ttext.color = Interface.instance.contColors[zoneIndex];
		ttext.text = ConstellationName(zoneIndex);

		starsLeft = GetStarsleft ();

		for (int i = 0; i < zone.levelCount; i++) {
			DoLevelObject(i);
		}

		for (int i = 0; i < zone.levelCount; i++) {
			DoUnions(i);
		}

		loaded = true;
		transTime = transMaxTime;

		Refresh();
	}

	/// <summary>
	/// Static setup runs once for all zones and relies on the parent's child order: 0 is the button
	/// template, 1 and 2 are the title texts, 3 and 4 are the star counters.
	/// </summary>
	private void CheckInstances() {
		if (zoneInstances == null) {
			zoneInstances = new IfcZone [12];

			unionObjects = new List<Union>(50);
			levelObjects = new List<ifcLevel>(50);

			levelTemplate = transform.parent.GetChild(0).gameObject;

			ttext1 = transform.parent.GetChild(1).GetComponent<Text>();
			ttext2 = transform.parent.GetChild(2).GetComponent<Text>();

			starsleft1 = transform.parent.GetChild(3).GetComponent<ifcStarsLeft>();
			starsleft2 = transform.parent.GetChild(4).GetComponent<ifcStarsLeft>();

			SaveCentral.onMerge += RefreshAll;
		}
	}

	/// <summary>
	/// The null check makes registration and allocation happen once per instance; a later instance
	/// with the same zoneIndex replaces the earlier one in zoneInstances.
	/// </summary>
	private void DoStart() {
		CheckInstances ();

		if (localLevelObjects == null) {
			localLevelObjects = new List<GameObject> ();

			zoneInstances [zoneIndex] = this;
			zone = new Zone(zoneIndex);

			buttons = new ifcLevel[zone.levelCount];
			unions = new List<Union>(20);
		}

		Refresh ();
	}

	public static void RefreshAll() {
		if (zoneInstances != null) {
			for (int i = 0; i < zoneInstances.Length; i++) {
				IfcZone zone = zoneInstances [i];
				if (zone != null) {
					zone.Refresh ();
				}
			}
		}
	}

	static List<ifcLevel> levelObjects;
	/// <summary>
	/// Reuses the first pooled button whose level is negative; if there is none, it clones the
	/// template and adds the clone to the pool.
	/// </summary>
	private static ifcLevel GetLevelButton() {
		ifcLevel foundLevel = null;

		for (int i = 0; i < levelObjects.Count; i++) {;
			if (foundLevel == null && levelObjects [i].level < 0) {
				foundLevel = levelObjects [i];
			}
		}

		if (foundLevel == null) {
			foundLevel = Instantiate(levelTemplate).GetComponent<ifcLevel>();
			levelObjects.Add(foundLevel);
			foundLevel.gameObject.SetActive(true);
		}

		return foundLevel;
	}

	private void DoLevelObject(int _level) {
		ifcLevel o = GetLevelButton();

		o.transform.SetParent(transform, true);
		o.transform.localScale = 45 * Vector3.one;
		o.Setup(this, _level);
		
		buttons[_level] = o;
	}

	/// <summary>
	/// showConnection joins a level to the next one, except for the zone's last level.
	/// fakeConnected holds 1-based level numbers, so for level 0 an entry of 3 gives DoUnion(0, 2).
	/// </summary>
	private void DoUnions(int _level) {
		if (Level.levelShapes [zone.levelIndex + _level].showConnection) {
			if (_level < zone.levelCount - 1) {
				DoUnion(_level, _level + 1);
			}
		}
		if (Level.levelShapes [zone.levelIndex + _level].fakeConnected != null) {
			for (int i = 0; i < Level.levelShapes [zone.levelIndex + _level].fakeConnected.Length; i++) {
				DoUnion (_level, Level.levelShapes [zone.levelIndex + _level].fakeConnected [i] - 1);
			}
		}
	}

	/// <summary>
	/// Takes the first free pooled line or creates one. New lines go on layer 8 with sorting order
	/// -1, which puts them below sprites at the default order 0.
	/// </summary>
	private void DoUnion(int _origin, int _destiny) {
		Union union = null;
		for (int i = 0; i < unionObjects.Count && union == null; i++) {
			if (!unionObjects [i].active) {
				union = unionObjects [i];
				union.active = true;
			}
		}
		if (union == null) {
			union = new Union();
			union.go = new GameObject();
			union.go.layer = 8;
			union.image = union.go.AddComponent<SpriteRenderer>();
			union.image.sortingOrder = -1;
			union.rect = union.go.GetComponent<Transform>();
			union.active = true;

			unionObjects.Add(union);
		}

		// These are global level indices; Refresh compares them with the profile's progress.
		union.a = zone.levelIndex + _origin;
		union.b = zone.levelIndex + _destiny - 1;

		union.go.transform.SetParent(transform);
		union.go.transform.SetAsFirstSibling();
		
		Transform tA = buttons [_origin].transform;
		Transform tB = buttons [_destiny].transform;

		// The line sits at the midpoint, is 85% of the gap long and is turned along the segment.
		// For buttons at (0,0) and (100,0) it sits at (50,0) with an x scale of 85.
		union.rect.localPosition = (tB.localPosition - tA.localPosition) / 2 + tA.localPosition;
		union.rect.localScale = new Vector3 ((tB.localPosition - tA.localPosition).magnitude * 0.85f,  22.5f, 1);
		union.rect.localRotation = Quaternion.LookRotation (tB.localPosition - tA.localPosition) * Quaternion.Euler (0, 90, 0);

		unions.Add (union);
	}

	/// <summary>
	/// A level is enabled when progress reaches its global index, and zone 0's first level is
	/// always enabled; everything is gated by the zone being unlocked. With levelIndex 10,
	/// levelCount 8 and progress 12, levels 10 to 12 are enabled and button 3 (level 13) gets the
	/// extra flag.
	/// </summary>
	public void Refresh() {
		if (Profile.currentProfile == null || !loaded) {
			return;
		}
		bool unlocked = Zone.ZoneUnlocked (zoneIndex);
		if (!unlocked) {
			starsLeft.Setup(zoneIndex, starsleftAnchor.position, invertStarsleft);
		} else {
			starsLeft.Hide();
		}

		int nextIndex = Profile.currentProfile.level.content + 1;

		bool onLastZone = nextIndex >= (zone.levelIndex + zone.levelCount);
		for (int i = 0; i < zone.levelCount; i++) {
			int index = zone.levelIndex + i + 1;
			bool hackUnlocked = false;
			bool enabled = Profile.currentProfile.level.content >= zone.levelIndex + i || hackUnlocked || (zone.levelIndex == 0 && i == 0);

			if (onLastZone) {
				buttons [i].Refresh (unlocked && (enabled || hackUnlocked), false, true);
			} else {
				buttons [i].Refresh (unlocked && (enabled || hackUnlocked), false, false);
			}
		}
		if (nextIndex >= zone.levelIndex && nextIndex < zone.levelIndex + zone.levelCount) {
			buttons [nextIndex - zone.levelIndex].Refresh (unlocked, unlocked, onLastZone);
		}

		for (int i = 0; i < unions.Count; i++) {
			Union u = unions [i];
			// A line is coloured only when both ends are within progress; otherwise it is grey.
			bool activ = u.a <= Profile.currentProfile.level.content && u.b <= Profile.currentProfile.level.content;
			u.image.color = activ ? Interface.instance.contColors[zoneIndex] : Color.grey;
			u.image.sprite = Interface.instance.union;
		}
	}

	public static string ConstellationName(int _index) {
		return Localization.GetText("zodiac", _index, false).ToUpper();
	}

	/// <summary>
	/// The countdown only advances while the zone is within 5 units of x = 0, so t rises from 0 to
	/// 1 as transTime falls from 3 to 0.
	/// </summary>
	public void Update() {
		if (loaded) {
			if (gameInterface == null) {
				gameInterface = Interface.instance.menuT.gameObject;
			}

			if (transTime > 0) {
				if (Mathf.Abs (transform.position.x) < 5f) {
					transTime -= Time.deltaTime;
				}
			}
			
			float t = Easing.Elastic3.Out (1f - transTime / transMaxTime);

			// Local y is (value - 16.3) * 45; the default textY of 22.5 gives 279.
			Vector3 innactivePos = new Vector3 (transform.localPosition.x + textHideX, (textHideY - 16.3f) * 45f);
			Vector3 activePos = new Vector3 (transform.localPosition.x + textX, (textY - 16.3f) * 45f);

			ttext.transform.localPosition = Vector3.LerpUnclamped (innactivePos, activePos, t);

			Color textC = Interface.instance.contColors[zoneIndex];
			// Fades in during the first half second: the alpha is 0 at transTime 3 and 1 at 2.5,
			// and it keeps rising above 1 after that.
			textC.a = 1 - (transTime - (transMaxTime - 0.5f)) / 0.5f;
			ttext.color = textC;
		} else {
			if (ttext != null) {
				ttext.transform.localPosition = new Vector3 (textX + transform.localPosition.x, textHideY, ttext.transform.localPosition.z);
			}
		}
	}

	public void LevelWave() {
		for (int i = 0; i < zone.levelCount; i++) {
			buttons [i].outlineWave.Wave ();
		}
	}

	public void GlowLevel(float _alpha) {
		for (int i = 0; i < zone.levelCount; i++) {
			buttons [i].SetGlow (_alpha);
		}
	}

	/// <summary>
	/// The global level is the zone's first level plus _level; analytics fire only for the first
	/// level of zone 0.
	/// </summary>
	public void ClickZone(int _level, int _zone) {
		MelvovexAudio.WEvent ("click_positive", 0f, 1f, 1f);
		StartLevel (Zone.ZoneIndex (_zone) + _level);

		if (_level == 0 && _zone == 0) {
			Analytics.BajarCampanaButton (Analytics.CampanaButtons.Nivel1);
		}
	}

	/// <summary>
	/// Records the clicked level, then starts the veil transition with a callback that sets up the
	/// level and updates what is visible.
	/// </summary>
	public static void StartLevel(int _level) {
		Interface.instance.lastLevelClicked = _level;
		Interface.instance.StartUberveil (1f, 0f, ifcIngame.instance.pallete1 [0], delegate {
			Game2.instance.SetupLevel (Level.levels [_level]);
			Interface.instance.UpdateVisible ();
		});
	}

	private static GameObject gameInterface;
	private static Action rp;
}
