/*
 * Shows the end-of-level result. Show(bool) tints the background for a win or a loss and switches
 * between the win and lose objects and buttons. It shows one star object for the earned star count
 * and, on a win, fills in the time, the best and the average. It also blocks zone interaction
 * until Gone runs. Continue, Back and Repeat each record an endAction; ExitAnim reads it to skip
 * the banner slide on Back. Tapping the stars or the average icon shows a tip that Update hides
 * after 3 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class PopupResult : PopUp {

	public Text title;
	public Text levelLabel;

    public Text score;
	public Text best;
	public Text average;
    public Text best_num;
    public Text average_num;
	public GameObject repeat;
	public GameObject forward;
	public GameObject repeatHighlight;
	public GameObject forwardHighlight;
    public GameObject repeat2;
    public GameObject forward2;
    public GameObject repeatHighlight2;
    public GameObject forwardHighlight2;
    public GameObject winGO;
    public GameObject loseGO;
    public GameObject winButtons;
    public GameObject loseButtons;
    public Button continueButton;

    public GameObject flare;

	public GameObject rain;

    public GameObject novaSad;

	public GameObject[] stars;
	public GameObject averageIcon;

    public Color failColor;
	public Color successColor;
    public Color normalColor;

	public SpriteRenderer background;

    public static bool enteredRate;

    public GameObject tip;
    public Text tipText;

    public RectTransform[] banners;
    private const float distBanners = 0.1f;

    private EndAction endAction;
    private int currentStars;
    private float tipTime;

    /// <summary>
    /// The transition times are set before base.Show runs, and the zone interaction flag is set
    /// right after it.
    /// </summary>
    public void Show(bool _win) {
        maxTimeTransition = 1;
		maxTimeTransitionExit = maxTimeTransition;
		background.material.SetColor("_ColorDown", _win ? successColor : failColor);

        // The interstitial flag is cleared whenever a result is shown.
        if (ifcPremium.interstitial) {
            ifcPremium.interstitial = false;
        }

		base.Show();
        Interface.disableZoneInteraction = true;

        int level = Interface.instance.lastLevelClicked;
        // The level label shows the number counted from 1: lastLevelClicked 4 gives a label ending
        // in "5".
        levelLabel.text = Localization.GetText(1, false) + " " + (level+1).ToString();

        winGO.SetActive(_win);
        loseGO.SetActive(!_win);
        loseButtons.SetActive(!_win);
        winButtons.SetActive(_win);
        repeatHighlight.SetActive(!_win);
        repeatHighlight2.SetActive(!_win);
        repeat.SetActive(_win);
        repeat2.SetActive(_win);
        forward.SetActive(!_win);
        forward2.SetActive(!_win);
        forwardHighlight.SetActive(_win);
        forwardHighlight2.SetActive(_win);
        string strTitle = Localization.GetText(_win ? 11 : 12);
        if (title.text!=strTitle) {title.text = strTitle;}

        // Only the star object at index currentStars-1 is turned on. With 2 stars that is
        // stars[1]; with 0 stars, or on a loss, none is shown.
        currentStars = Game2.instance.currentLevel.Stars(Game2.instance.levelTime, Game2.instance.roundsDone);
        for (int i=0; i<stars.Length; i++) {
            stars[i].gameObject.SetActive(_win && ((currentStars-1)==i));
        }
		flare.SetActive(_win);
		rain.SetActive(!_win);
        novaSad.SetActive(!_win);

        float averageTime = AverageSystem.instance.GetAverage(Game2.instance.currentLevel.id);
        if (_win) {
            var record = Profile.currentProfile.records[level];
            score.text = FormatTime(Game2.instance.levelTime);
            // The "best" caption uses text 9 when the comparison returns BestNew or Same, and text
            // 8 otherwise.
            if (record.Compare(Game2.instance.roundsDone, Game2.instance.levelTime, Game2.instance.errors) == Record.RecordSyncResult.BestNew || record.Compare(Game2.instance.roundsDone, Game2.instance.levelTime, Game2.instance.errors) == Record.RecordSyncResult.Same) {
                best.text = Localization.GetText(9);
            }
            else {
                best.text = Localization.GetText(8);
            }
            best_num.text = FormatTime(record.time);
            this.average.text = Localization.GetText(10);
            // An average of 6000 seconds or more is shown as "?".
            average_num.text = (averageTime>=6000) ? "?" : FormatTime(averageTime);
            Interface.instance.novaShare.CheckNova(AverageSystem.instance.GetPercent(Game2.instance.currentLevel.index, Game2.instance.levelTime));
        }
        else {Interface.instance.novaShare.CheckLose();}
		// On a win, the average icon appears only when this run was faster than the stored average
		// for the level.
		averageIcon.gameObject.SetActive(_win && AverageSystem.instance.GetAverage(Game2.instance.currentLevel.id)>Game2.instance.levelTime);
    }

    /// <summary>
    /// Writes a time as mm:ss. 125.7 seconds gives "02:05", and anything at or above 6000 seconds
    /// gives "99:99".
    /// </summary>
    public static string FormatTime(float _seconds) {
        if (_seconds>=6000) {
            return "99:99";
        }
        var min = Mathf.Clamp(Mathf.FloorToInt(_seconds/60), 0, 99);
        var sec = Mathf.FloorToInt(_seconds%60);
        string _time = min.ToString("00") + ":" + sec.ToString("00");
        return _time;
    }

	public override void EnterAnim(float _prog) {
		float width = banners[1].rect.width;
		float time = maxTimeTransition - timeTransition;
		for (int i=0; i<banners.Length; i++) {
			float trans = Mathf.Clamp01((time - i*distBanners) / (maxTimeTransition - (banners.Length-1)*distBanners));
			trans = Easing.Quartic.Out(trans);
			var pos = banners[i].localPosition;
			pos.x = Mathf.Lerp(showing ? -width : 0, showing ? 0 : width, trans);
			banners[i].localPosition = pos;
		}
	}

	/// <summary>
	/// On Back the banners are left where they are, because the veil transition hides the popup
	/// instead.
	/// </summary>
	public override void ExitAnim(float _prog) {
        if (endAction!=EndAction.Back) {
            EnterAnim(_prog);
        }
	}

    /// <summary>
    /// Returns the round count for TimeAttack levels and for levels valued by rounds. For TotalTime
    /// levels it returns mm:ss, so 125 gives "02:05"; for any other value it returns an empty
    /// string.
    /// </summary>
    private static string GetMainValue(int _rounds, float _time) {
        string value = string.Empty;
        var level = Game2.instance.currentLevel;
        
        if (level.sequencer == Level.Sequencer.TimeAttack) {
            value = _rounds.ToString();
        }
        else if (level.starValue == Level.StarValue.Rounds) {
            value = _rounds.ToString();
        }
        else if (level.starValue == Level.StarValue.TotalTime) {
            value = (Mathf.FloorToInt(_time)/60).ToString("00") + ":" + (Mathf.FloorToInt(_time)%60).ToString("00");
        }

        return value;
    }

	public override void Update() {
		base.Update();

		if (timeTransition<=0 && Larry.instance!=null && Larry.instance.repeat) {
			Repeat();
		}

        // tipTime counts down each frame, and the tip closes when it reaches zero.
        if (tipTime >0) {
            tipTime -= Time.deltaTime;
            if (tipTime <=0) {
                HideTip();
            }
        }
	}

	public void Continue() {
		if (timeTransition>0) {
			return;
        }

        HideTip();

        MelvovexAudio.WEvent("click_positive");
		endAction = EndAction.Continue;

        var record = Profile.currentProfile.records[Game2.instance.currentLevel.index];

		// When the level has a rating prompt that has not been entered yet, the veil callback
		// hides this popup, calls Gone and opens the forced rating popup. Otherwise Continue falls
		// back to Back without its click sounds.
		bool showRate = Game2.instance.currentLevel.hasRate && !enteredRate;

		if (!showRate) {
			Back(false);
		}
		else {
			Interface.instance.StartUberveil(0.5f,0.5f, ifcIngame.instance.pallete1[0], ()=>{Hide(true); Gone(); 
				Interface.instance.ifcRate.Show(()=>{}, ifcRate.RateType.Forzado);
			});
		}
	}

    private void HideTip() {
        tipTime = 0f;
        tip.SetActive(false);
    }

    private void ShowTip(bool _isAverage) {
        var pos = tip.transform.localPosition;
        pos.x = _isAverage ? averageIcon.transform.localPosition.x : stars[0].transform.localPosition.x;
        tip.transform.localPosition = pos;
        var pos2 = tip.transform.GetChild(0).localPosition;
        pos2.x = Mathf.Abs(pos2.x)*(tip.transform.position.x>0f ? -1f : 1f);
        tip.transform.GetChild(0).localPosition = pos2;

        // The star tip uses text 43 plus the star count minus one, so 3 stars gives 45; the
        // average tip uses 46.
        tipText.text = Localization.GetText("interface", _isAverage ? 46 : 43+(currentStars-1));
        tip.gameObject.SetActive(true);
        tipTime = 3f;
    }

	public void Back(bool _sound = true) {
		if (timeTransition>0) {
			return;
		}
        HideTip();
        if (_sound) {
            MelvovexAudio.WEvent("click_negative");
            MelvovexAudio.WEvent("click_positive");
        }
		endAction = EndAction.Back;
		MelvovexAudio.WEvent("return_to_menu");
		// Hide and Gone run only once the veil has covered the screen.
		Interface.instance.StartUberveil(0.5f,0.5f, ifcIngame.instance.pallete1[0], ()=>{Hide(true); Gone(); });
	}

	public void Repeat() {
		if (timeTransition>0) {
			return;
		}
        HideTip();
        MelvovexAudio.WEvent("click_negative");
		endAction = EndAction.Repeat;
		Hide();
		// Starts the same level again through lastLevelClicked.
		IfcZone.StartLevel(Interface.instance.lastLevelClicked);
	}

	/// <summary>
	/// Lets the zones take input again and gives the background back its normal color.
	/// </summary>
	public override void Gone() {
        Interface.disableZoneInteraction = false;
        background.material.SetColor("_ColorDown", normalColor);
	}

    private enum EndAction {
        Back,
        Repeat,
        Continue
    }

    public void TappedAverage() {
        ShowTip(true);
    }

    public void TappedStars() {
        ShowTip(false);
    }
}
