/*
 * Runs the popup shown before a level starts. Show records itself as the static instance, hides
 * the tip, sets the transition times, and fills in the title and a row of gameplay icons. GetIcons
 * picks those icons from the level's settings, and MakeIcons fits the icon pool to them. EnterAnim
 * and ExitAnim slide the banners in a staggered way. Tapping an icon calls ClickedIcon, which
 * shows a localized tip next to it. Continue and Back both call Hide; when the popup is gone and
 * the game was not aborted, Gone counts a try and starts the round.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SymmetriaNS;

public class PopupPreLevel : PopUp {

	public Text title;
	public List<ifcIconGameplay> icons;
	public Sprite[] iconSprites;
	public RectTransform[] banners;
	private const float distBanners = 0.1f;
	public RectTransform tip;
    public Text tipText;

	public static PopupPreLevel instance;

	public override void Show() {
		instance = this;
		// Clearing this lets PopupResult.Continue show the rating popup again on a level whose
		// hasRate is set.
		PopupResult.enteredRate = false;
		tip.gameObject.SetActive(false);
		// These timings are set before base.Show, so they are already in place when it runs.
		goneTime = 0.5f;
		maxTimeTransition = 1f;
		maxTimeTransitionExit = maxTimeTransition;
		int level = Interface.instance.lastLevelClicked;
		title.text = Game2.instance.currentLevel.GetTitle();

		MakeIcons(level);

		base.Show();

        Analytics.PreLevel();
	}

	/// <summary>
	/// Assumes icons[0] exists, since it is the template for new icons. When fewer icons are needed
	/// than exist, needed is zero or negative and nothing is cloned; the extra icons are switched
	/// off below instead.
	/// </summary>
	private void MakeIcons(int _level) {
		var indexes = GetIcons(_level);
		int needed = indexes.Length - icons.Count;
		for (int i=0; i<needed; i++) {
			var newIcon = GameObject.Instantiate(icons[0].gameObject).GetComponent<ifcIconGameplay>();
			icons.Add(newIcon);
			newIcon.transform.parent = icons[0].transform.parent;
			newIcon.transform.SetAsLastSibling();
			// iconIndex is the icon's position in the list, so ifcIconGameplay.Tap can pass it
			// back to ClickedIcon.
			newIcon.iconIndex = icons.Count-1;
		}

		for (int i=0; i<icons.Count; i++) {
			if (i<indexes.Length) {
				icons[i].image.sprite = iconSprites[indexes[i]];
				icons[i].gameplay = indexes[i];
				// Icon ids below 4 get a row height of 42, all other ids get 48.
				icons[i].GetComponent<LayoutElement>().preferredHeight = indexes[i]<4 ? 42f : 48f;
				if (!icons[i].gameObject.activeSelf) {
					icons[i].gameObject.SetActive(true);
				}
			}
			else {
				if (icons[i].gameObject.activeSelf) {
					icons[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Staggers the banners: banner i starts i*distBanners seconds after time zero and moves for
	/// maxTimeTransition minus (n-1)*distBanners. With 3 banners and a 1 second transition each
	/// moves for 0.8 s, and the last one runs from 0.2 s to 1.0 s. When showing, each banner moves
	/// from -width to 0. When hiding it moves from 0 to +width, so it carries on to the right. At
	/// least two banners are required, because the width is read from banners[1].
	/// </summary>
	public override void EnterAnim(float _prog) {
		float width = banners[1].rect.width;
		float time = maxTimeTransition - timeTransition;
		for (int i=0; i<banners.Length; i++) {
			// The time value here is maxTimeTransition minus timeTransition.
			float trans = Mathf.Clamp01((time - i*distBanners) / (maxTimeTransition - (banners.Length-1)*distBanners));
			trans = Easing.Quartic.Out(trans);
			var pos = banners[i].localPosition;
			pos.x = Mathf.Lerp(showing ? -width : 0, showing ? 0 : width, trans);
			banners[i].localPosition = pos;
		}
	}

	/// <summary>
	/// Exiting reuses the same curve; the showing flag switches the start and end positions.
	/// </summary>
	public override void ExitAnim(float _prog) {
		EnterAnim(_prog);
	}

	public override void ClickedVeil() {

	}

	/// <summary>
	/// Puts the tip 0.8 world units above the tapped icon. It flips the sign of its first child's x
	/// offset so the child sits toward world x 0: a tip at positive x gets a negative child offset.
	/// </summary>
	public void ClickedIcon(int _index) {
		tip.position = icons[_index].transform.position + Vector3.up*0.8f;
		var pos = tip.GetChild(0).localPosition;
		pos.x = Mathf.Abs(pos.x)*(tip.position.x>0f ? -1f : 1f);
		tip.GetChild(0).localPosition = pos;
		// The tip text is looked up by the icon's gameplay id, the same number that picks its
		// sprite.
		tipText.text = Localization.GetText("gameplay", icons[_index].gameplay);
		tip.gameObject.SetActive(true);

        Analytics.TappedGameplay();
	}

	/// <summary>
	/// When the game was aborted, no try is counted and no round is set up.
	/// </summary>
	public override void Gone() {
		if (!Game2.instance.aborted) {
			var currentRecord = Profile.currentProfile.records[Game2.instance.currentLevel.index];
			currentRecord.tries++;
            Analytics.StartGame(currentRecord);
			Game2.instance.UnPause();
			Game2.instance.SetupRound();
		}
		
	}

	public override void Update() {
		base.Update();

		// While Larry.instance.repeat is set, the popup goes on to the level by itself as soon as
		// the transition has finished.
		if (timeTransition<=0 && Larry.instance!=null && Larry.instance.repeat) {
			Continue();
		}
	}

	public void Continue() {
		// Input is ignored while a transition runs, which also stops a second tap from hiding the
		// popup twice.
		if (timeTransition>0) {
			return;
		}

        Analytics.PreLevelButton(Analytics.PrelevelButtons.Continue);
		MelvovexAudio.WEvent("click_positive");
		Hide();
	}

	public void Back() {
		if (timeTransition>0) {
			return;
		}

        Analytics.PreLevelButton(Analytics.PrelevelButtons.Back);
		ifcIngame.instance.Quit();
		MelvovexAudio.WEvent("return_to_menu");
		Hide();
	}

	/// <summary>
	/// Builds the list of icon ids in a fixed order, reading only the first round's settings. For
	/// example, a Survival level whose first round is not Ejercito and has 2 colors and some skulls
	/// gives [0, 6, 5]. Each id is an index into iconSprites and also the tip's text key.
	/// </summary>
	public int[] GetIcons(int _level) {
		var icons = new List<int>();

		var level = Level.levels[_level];
		
		if (level.isTutorial || level.isFakeTutorial) {icons.Add(2);}
		if (level.sequencer == Level.Sequencer.TimeAttack) {icons.Add(1);}
		if (level.sequencer == Level.Sequencer.Survival && level.rounds[0].gameplay!=Drawing.GamePlay.Ejercito) {icons.Add(0);}
		if (level.sequencer == Level.Sequencer.Standard && level.rounds[0].colors<=1) {icons.Add(9);}
		if (level.rounds[0].gameplay==Drawing.GamePlay.Ejercito) {icons.Add(3);}
		if (level.rounds[0].colors>1) {icons.Add(6);}
		if (level.rounds[0].skulls>0) {icons.Add(5);}
		if (level.rounds[0].bombNum>0) {icons.Add(8);}
		if (level.rounds[0].numbers) {icons.Add(7);}
		if (level.rounds[0].laser!=Drawing.LaserType.Off) {icons.Add(4);}
		if (level.rounds[0].quake) {icons.Add(10);}

		return icons.ToArray();
	}

    /// <summary>
    /// Builds a short level text. Each listed sequencer gives "Complete N rounds". For Standard, N
    /// is the level's round count; for the others it is GetStarVal(0). A level with a non-empty
    /// title gives " title " instead. When lastLevelClicked is negative, or the sequencer is not in
    /// the switch, the parts stay empty and the result is just the two spaces.
    /// </summary>
    public static string GetLevelMessage() {
        string mainStr = string.Empty;
        string previ = string.Empty;
        string postfix = string.Empty;
        if (Interface.instance.lastLevelClicked>=0) {
            switch (Level.levels[Interface.instance.lastLevelClicked].sequencer) {
                case Level.Sequencer.Standard:
                    mainStr = "Complete";
                    postfix = Level.levels[Interface.instance.lastLevelClicked].rounds.Count.ToString();
                    previ = "rounds";
                    break;

                case Level.Sequencer.Survival:
                    mainStr = "Complete";
                    postfix = Level.levels[Interface.instance.lastLevelClicked].GetStarVal(0).ToString();
                    previ = "rounds";
                    break;

                case Level.Sequencer.Waka:
                    mainStr = "Complete";
                    postfix = Level.levels[Interface.instance.lastLevelClicked].GetStarVal(0).ToString();
                    previ = "rounds";
                    break;

                case Level.Sequencer.TimeAttack:
                    mainStr = "Complete";
                    postfix = Level.levels[Interface.instance.lastLevelClicked].GetStarVal(0).ToString();
                    previ = "rounds";
                    break;
            }

            if (Level.levels[Interface.instance.lastLevelClicked].GetTitle()!=string.Empty) {
                mainStr = string.Empty;
                previ = string.Empty;
                postfix = Level.levels[Interface.instance.lastLevelClicked].GetTitle();
            }
        }

        return mainStr + " " + postfix + " " + previ;
    }

    /// <summary>
    /// Writes times for reading in a sentence: 45 gives "45 seconds", 60 gives "1 minute", 65 gives
    /// "1:05 minutes" and 120 gives "2 minutes". Minutes are not capped.
    /// </summary>
    public static string FormatTime(float _seconds) {
        var min = Mathf.FloorToInt(_seconds/60);
        var sec = Mathf.FloorToInt(_seconds%60);
        string _time = sec.ToString() + " seconds";
        if (min>0) {
            _time = min.ToString() + (sec>0 ? ":" + sec.ToString("00") : string.Empty) + " minute" + ((min>1 || sec>0) ? "s" : string.Empty);
        }
        return _time;
    }
}
