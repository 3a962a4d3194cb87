/*
 * Drives the menu screen. Each frame, Update treats Escape as a back button, switches the menu,
 * zone carousel, arrows, options button and premium labels on or off to match the popups, eases
 * the carousel toward the selected zone, and moves the menu/zones layer by gozonesTime. Assigning
 * currentZone starts a carousel rotation; drags, taps, arrows and the end-of-zone animation all
 * change it that way. StartUberveil and ManageUverveil fade a full-screen veil in, run a callback,
 * then fade it out. Awake stores the one instance in Interface.instance, and UpdateVisible matches
 * the menu and in-game objects to Game2.instance.inGame.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using SymmetriaNS;

public class Interface : MonoBehaviour {
	public static Interface instance = null;
	public int lastLevelClicked = -1;

	public Camera mainCamera;
	
	public Color[] contColors;
	public Color[] compColors;
	public Color disabledText;
	public Color disabledTextCurrent;
	public Color disabledColor;
	public Color skyColor;

	public Sprite worldSign;

	public Transform zonesT;
	public Transform zonesTslide;



	public Transform menuT;

	public GameObject share;
	public HShare hshare;
	public Veil popupVeil;

	public ifcShare novaShare;
	public ifcMainMenu main_menu;
	public ifcSurvival1 survival1;
	public ifcOptions options;
	public PopupPreLevel popupPreLevel;
	public PopupPremReward popupPremReward;
	public PopupResult popupResult;
	public PopupBattleResult popupBattleResult;
	public Credits credits;

	public Transform p1Area;
	public Transform p2Area;

	public Transform mountains;

	public Color menuBackgroundColor;

	public Transform mainMenu;

	public GameObject backgroundGrad;
	public GameObject stars;

	public GameObject optionsButton;
	public GameObject leftFlechita;
	public GameObject rightFlechita;

	public ifcRate ifcRate;

	public GameObject rateMain;

	public RectTransform premiumLabel;
	public Text premiumLabelText;
	public RectTransform premiumLabelNova;
	public Image logoRenderer;

	/// <summary>
	/// The setter clamps to 0..Zone.maxZones-1 and saves both labels' current heights so Update can
	/// ease from them. It then starts a rotation whose length grows with distance: from rest, a
	/// one-zone move gives rrz = 1 and 5 s. Lerp clamps rrz, so longer jumps also take 5 s.
	/// </summary>
	public int currentZone{
		get{return m_currentZone;}
		set{
			int zix = Mathf.Clamp(value,0,Zone.maxZones-1);
			prePremiumLabelPos = premiumLabel.position.y;
			prePremiumLabelNovaPos = premiumLabelNova.position.y;
			currentPremiumLabel = !Zone.ZoneUnlocked(zix) && !Purchases.premium.content;
			currentPremiumLabelNova = !Purchases.premium.content;
			// The sound plays only for an in-range change, so pressing past either end stays
			// silent.
			if (zix == value && value!=m_currentZone){
				MelvovexAudio.WEvent("constellation_change");
			}
			m_currentZone = zix;
			float pos = zdist*m_currentZone;
			float ppos = zonesXpos;
			float rrz = Mathf.Abs(pos-ppos)/Mathf.Abs(zdist);
			rotTime = Mathf.Lerp(2.5f,5f,rrz);
			maxRotTime = rotTime;
			originalRot = ppos;
			targetRot = pos;
			// StopDrag returns early while this is set, so the release on the same frame cannot
			// swipe again; Update clears it at the end of each frame.
			justPressed = true;
		}
	}

	int m_currentZone = 0;

	void Awake(){
		// The options panel's starting x is saved so the labels and zone layer can follow its
		// later horizontal offset.
		optionsDistance = options.transform.position.x;
		instance = this;
		Game2.onSetupRound += StartRound;
	}
	
	// Use this for initialization
	void Start () {
		currentZone = 0;
		UpdateVisible();
	}

	public Sprite union;

	bool justPressed = false;

	/// <summary>
	/// Carousel width of one zone; zone n is centred when zonesXpos equals n times this value.
	/// </summary>
	const float zdist = 674.4993f;

	float optionsDistance = 0;
	
	void OnApplicationFocus(bool status){
		if (!status)
			ifcOptions.leftApp = true;
	}

	public Transform mpLineMark;

	public bool currentPremiumLabel = false;
	public bool currentPremiumLabelNova = false;

	float prePremiumLabelPos = 0;
	float prePremiumLabelNovaPos = 0;

	/// <summary>
	/// Moves the two player-area sprites and sets the global shader bounds _Min and _Max. At _state
	/// 0 they sit at 9 and -9; at 1 both reach ymin, or -ymin when _p1 is false. When _out is
	/// false, the state passes through Bounce.Out. The colours of palette entries 11 and 12 swap
	/// with _p1.
	/// </summary>
	public void SetArea(float _state,bool _p1,bool _out){
		float ymin = Game2.instance.reflex_quad[0].GetOwnPlayfield().yMin;
		float def = 9;
		float low = Game2.instance.model_quad.GetPropSize() * (_p1?2f:-2f) + ymin;
		float high = Game2.instance.model_quad.GetPropSize() * (_p1?2f:-2f) - ymin;
		float lerpt = _state;
		if (!_out){
			lerpt = Easing.Bounce.Out(_state);
		} else{
			lerpt = _state;
		}
		float a = Mathf.LerpUnclamped(def,_p1?ymin:-ymin,lerpt);
		float b = Mathf.LerpUnclamped(-def,_p1?ymin:-ymin,lerpt);
		Shader.SetGlobalFloat("_Min",b);
		Shader.SetGlobalFloat("_Max",a);
		p1Area.position = new Vector3(0f,a,-9);
		p2Area.position = new Vector3(0f,b,-9);
		p1Area.GetComponent<SpriteRenderer>().color = _p1?ifcIngame.instance.palleteMP[12]:ifcIngame.instance.palleteMP[11];
		p2Area.GetComponent<SpriteRenderer>().color = _p1?ifcIngame.instance.palleteMP[11]:ifcIngame.instance.palleteMP[12];
	}

	public ifcPremium premium;

	float pos = 0;

	public bool zoneScreen = false;

	bool lastinGame = false;
	public AnimationCurve zonesRot;

	bool onDrag = false;
	float mouseX = 0;
	float mouseY = 0;

	float rotTime = 0;

	float originalRot = 0f;
	public float targetRot = 0f;

	float gozonesTime = 0f;
	const float gozonesMaxTime = 5f;

	/// <summary>
	/// Calling Update here right after zeroing gozonesTime places the layer at the menu position
	/// this frame instead of easing back.
	/// </summary>
	public void InstaMenu(){
		zoneScreen = false;
		gozonesTime = 0f;
		Update();
	}

	public void RefreshRecordsEvent(){
		IfcZone.RefreshAll();
	}

	public static bool disableZoneInteraction = false;

	public void Purchase(){
		MelvovexAudio.WEvent("click_positive");
		premium.Show(delegate(){
		},currentPremiumLabel?ifcPremium.PremiumOrigin.NovaBanner:ifcPremium.PremiumOrigin.NovaCorner);
	}

	float maxRotTime = 1f;
	float zonesXpos = -42.1f;

	public void ZoneClick(){
		IfcZone.zoneInstances[m_currentZone].CheckClick(Input.mousePosition);
	}

	/// <summary>
	/// Returns true only for level index 1 or above, which pauses the game and opens the pre-level
	/// popup. The tutorial, index 0, adds a try to its record, reports it and returns false.
	/// </summary>
	public bool FilterStartGame(){
		bool isok = false;
		 if (Game2.instance.currentLevel.index>=1){
			isok = true;
			Game2.instance.Pause();
			popupPreLevel.Show();
		} else if (Game2.instance.currentLevel.index==0){ //si es el tutorial...
			Record record = Profile.currentProfile.records[Game2.instance.currentLevel.index];
			record.tries++;
			Analytics.StartGame(record);
		}
		return isok;
	}

	[HideInInspector]
	public float progressAnim = 0;


	float backMenuPos = 0;

	/// <summary>
	/// True during the first 10% of a carousel rotation, during a constellation animation, or while
	/// the menu/zones transition is between 5% and 95%. After a one-zone move (maxRotTime 5), the
	/// rotation part lasts 0.5 s.
	/// </summary>
	public bool onSwip{
		get{
			bool rotSwip = (rotTime/maxRotTime)>0.9f;
			bool progressSwip = progressAnim>0;
			float gzs = gozonesTime/gozonesMaxTime;
			bool gozonesSwip = (gzs<0.95f && gzs>0.05f);
			return rotSwip || gozonesSwip || progressSwip;
		}
	}

	/// <summary>
	/// 0 at the menu, 1 on the zone screen.
	/// </summary>
	public float gozonesState{
		get{
			return Mathf.Clamp01(gozonesTime/gozonesMaxTime);
		}
	}

	public void GoOptions(){
		if (instance.onSwip)
			return;
		if (options.showing){
			options.Hide();
			Analytics.OptionsButton(Analytics.OptionsButtons.Exit);
		} else{
			options.Show();
			Analytics.EnterOptions();
			Analytics.BajarCampanaButton(Analytics.CampanaButtons.Opciones);
		}
	}

	public void UberVeilFade(){
		StartUberveil(0f,1f,ifcIngame.instance.pallete1[0]);
	}

	/// <summary>
	/// Records the pointer start in world space. It is refused under the same blocking conditions
	/// that StopDrag and Tap check.
	/// </summary>
	public void StartDrag(){
		if (progressAnim>0 || !zoneScreen || Game2.instance.inGame || !zonesT.gameObject.activeSelf || uberVeilTime>0f || disableZoneInteraction)
			return;
		onDrag = true;
		mouseX = Camera.main.ScreenToWorldPoint(Input.mousePosition).x;
		mouseY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y;
	}

	/// <summary>
	/// uberVeilTime counts down the fade-in and uberVeilTimeFade the fade-out, which starts only
	/// after the fade-in ends; -1 means idle.
	/// </summary>
	float maxUberVeilTime = 1f;
	float maxUberVeilTimeFade = 1f;
	float uberVeilTime = -1f;
	float uberVeilTimeFade = -1f;
	public SpriteRenderer uberVeil;
	System.Action uberVeilAction;

	public void LeftFlechita(){
		currentZone--;
		Analytics.BajarCampanaButton(Analytics.CampanaButtons.Flechita);
	}

	public void RightFlechita(){
		currentZone++;
		if (currentZone==1)
			Analytics.ChangedConstellation(Analytics.ChangedConstellationType.Flechita);
		Analytics.BajarCampanaButton(Analytics.CampanaButtons.Flechita);
	}

	/// <summary>
	/// A horizontal release of more than 2 world units changes the zone. Dragging right goes to the
	/// previous zone, and dragging left goes to the next. A release without that move, after
	/// pulling down at least 3 units (backMenuPos at least 1), returns to the menu.
	/// </summary>
	public void StopDrag(){
		if (progressAnim>0 || justPressed || !zoneScreen || !zonesT.gameObject.activeSelf || credits.gameObject.activeSelf || Game2.instance.inGame || uberVeilTime>0f || disableZoneInteraction)
			return;
		if (onDrag){
			float dif = Camera.main.ScreenToWorldPoint(Input.mousePosition).x-mouseX;
			if (dif>2f){
				currentZone--;
			} else if (dif<-2f){
				currentZone++;
				if (currentZone==1){
					Analytics.BajarCampanaButton(Analytics.CampanaButtons.Swipe);
					Analytics.ChangedConstellation(Analytics.ChangedConstellationType.Swipe);
				}
			} else if(backMenuPos>=1f) {
				GoZones(false);
			}
			onDrag = false;
		}
		onDrag = false;
	}

	public void Tap(){
		if (progressAnim>0 || onDrag || !zoneScreen || !zonesT.gameObject.activeSelf || Game2.instance.inGame || uberVeilTime>0f || disableZoneInteraction || ifcIngame.instance.gameObject.activeSelf || credits.gameObject.activeSelf)
			return;
		// Assigning the same value reruns the setter: it restarts a rotation toward the current
		// zone, resaves the label heights and sets justPressed.
		currentZone = currentZone;
		ZoneClick();
		onDrag = false;
	}

	/// <summary>
	/// Starts the 3.5 s constellation animation when _level is the last level of any zone. For
	/// example, a zone starting at 10 with 5 levels ends at level 14.
	/// </summary>
	public void CheckConst(int _level){
		for (int i=0;i<Zone.maxZones;i++){
			if (_level == Zone.ZoneIndex(i)+Zone.ZoneCount(i)-1){
				progressAnim = 3.5f;
			}
		}
	}

	void OnApplicationPause(bool _pauseStatus){
		if (!_pauseStatus){
			Analytics.ReturnFromBackground();
		}
	}

	// Update is called once per frame
	void Update () {
		// Escape is checked in priority order. In game, the order is pre-level popup, unpause,
		// multiplayer close, pause. Out of game, the first open popup is closed; otherwise the
		// zone screen goes back to the menu, or the app quits.
		if (Input.GetKeyDown(KeyCode.Escape)){
			if (Game2.instance.inGame){
				if (popupPreLevel.isActiveAndEnabled){
					popupPreLevel.Back();
				} else if (Game2.instance.pause){
					ifcIngame.instance.UnPause();
				} else if (Game2.instance.currentLevel.rounds[0].gameplay==Drawing.GamePlay.Multiplayer || Game2.instance.currentLevel.rounds[0].gameplay==Drawing.GamePlay.MultiplayerTuto){
					ifcIngame.instance.Fermer();
				} else if (Game2.timerunning){
					ifcIngame.instance.Pause();
				}
			} else if (!ifcIngame.instance.isActiveAndEnabled) {
				if (ifcRate.isActiveAndEnabled){
					ifcRate.Back();
				} else if (credits.isActiveAndEnabled){
					credits.Back();
				} else if (popupBattleResult.isActiveAndEnabled){
					popupBattleResult.Back();
				} else if (popupResult.isActiveAndEnabled){
					popupResult.Back(true);
				} else if (survival1.isActiveAndEnabled){
					survival1.Hide();
				} else if (options.showing){
					GoOptions();
				} else if (premium.isActiveAndEnabled){
					premium.Back();
				} else if (zoneScreen){
					instance.GoZones(false);
				} else {
					Application.Quit();
				}
			}
		}
		if (!Game2.instance.inGame){
			Octahedron.Check(false,null);
			ServerConfigs.TryConnect();
		}
		Screen.fullScreen = true;
		ManageUverveil();
		logoRenderer.material.SetFloat("_Offset",menuT.position.y);

		// The options button is visible only while none of these overlays is active and no premium
		// banner is shown.
		bool showOptions = !popupResult.gameObject.activeSelf && !premium.gameObject.activeSelf && !ifcRate.gameObject.activeSelf && !credits.gameObject.activeSelf && !survival1.gameObject.activeSelf && !ifcIngame.instance.gameObject.activeSelf && !popupBattleResult.gameObject.activeSelf && !currentPremiumLabel;
		if (optionsButton.activeSelf!=showOptions){
			optionsButton.SetActive(showOptions);
		}

		bool anyGrid = !premium.gameObject.activeSelf && !ifcIngame.instance.gameObject.activeSelf && !ifcRate.gameObject.activeSelf && !currentPremiumLabel && !credits.gameObject.activeSelf && !Purchases.premium.content && !popupBattleResult.gameObject.activeSelf && !ifcOptions.deployed && (gozonesTime/gozonesMaxTime) > 0.9f;

		bool btnsState = !premium.gameObject.activeSelf && !popupResult.gameObject.activeSelf && !ifcRate.gameObject.activeSelf;
		// The zone layer stays active once the transition leaves the menu (pos not 0), and the
		// menu stays active until pos is exactly 1, so both are active mid-transition.
		bool zonesVisible = pos != 0f && !ingameObject.activeSelf && btnsState;
		if (zonesT.gameObject.activeSelf != zonesVisible){
			zonesT.gameObject.SetActive(zonesVisible);
		}
		bool mm = btnsState && pos != 1f && !Game2.instance.inGame && !ifcIngame.instance.isActiveAndEnabled && !popupBattleResult.gameObject.activeSelf;

		if (menuT.gameObject.activeSelf != mm){
			menuT.gameObject.SetActive(mm);
		}

		// The arrows allow zones 0 to 4; the right arrow hides at zone 4.
		bool canGoRight = m_currentZone < 4;
		bool canGoLeft = !(m_currentZone == 0);

		if (leftFlechita.activeSelf != canGoLeft){
			leftFlechita.SetActive(canGoLeft);
		}
		if (rightFlechita.activeSelf != canGoRight){
			rightFlechita.SetActive(canGoRight);
		}

		// Volumes ramp at 1 per second toward 1 when the option is on and no video is playing, and
		// otherwise toward float.Epsilon, so a full fade takes about a second.
		MelvovexAudio.musicVolume = Mathf.Clamp(MelvovexAudio.musicVolume+(Options.music.content && !Publi.onVideo?1f:-1f)*Time.deltaTime,float.Epsilon,1f);
		MelvovexAudio.sfxVolume = Mathf.Clamp(MelvovexAudio.sfxVolume+(Options.sound.content && !Publi.onVideo?1f:-1f)*Time.deltaTime,float.Epsilon,1f);

		if (IfcZone.zoneInstances!=null){
			for (int i=0;i<Zone.maxZones;i++){
				if (IfcZone.zoneInstances[i]!=null){
					bool isInCam = false;
					var zp = IfcZone.zoneInstances[i].transform;
					// A zone is shown only while its offset from the carousel centre, its own plus
					// its parent's local x, is within 505.8745.
					if (Mathf.Abs(zp.localPosition.x+zp.parent.localPosition.x)<(505.8745f)){
						isInCam = true;
					}
				
					if (isInCam){
						IfcZone.zoneInstances[i].Show();
					} else{
						IfcZone.zoneInstances[i].Hide();
					}
				}
			}
		}

		if (zonesVisible && progressAnim>0){
			ManageConstellationAnim();
		}

		// While rotating and not dragging, the offset follows Elastic2.Out from originalRot to
		// targetRot. Once rotTime reaches 0, the offset snaps to the current zone.
		if (rotTime>0f && !onDrag){
			rotTime = Mathf.Clamp(rotTime-Time.deltaTime,0f,float.MaxValue);
			float ease = Easing.Elastic2.Out((1f-(rotTime/maxRotTime)));
			zonesXpos = ((1f-ease))*originalRot+(ease)*targetRot;
			
		} else if (rotTime<=0f && !onDrag){
			originalRot = targetRot = zonesXpos = m_currentZone*zdist;
		}

		if (premiumLabel.gameObject.activeSelf != zonesT.gameObject.activeSelf){
			premiumLabel.gameObject.SetActive(zonesT.gameObject.activeSelf);
		}

		bool cnovaLabel = zonesT.gameObject.activeSelf && !credits.isActiveAndEnabled;
		if (premiumLabelNova.gameObject.activeSelf != cnovaLabel){
			premiumLabelNova.gameObject.SetActive(cnovaLabel);
		}

		if (currentPremiumLabel){
			string cpremprice = ifcPremium.PriceText();
			if (premiumLabelText.text != cpremprice){
				premiumLabelText.text = cpremprice;
			}
		}
		
		// aniso completes in the first half of the rotation because of the doubled, clamped
		// progress. A hidden label rests 2.7 units below the zone layer.
		float aniso = Easing.Elastic3.Out(Mathf.Clamp01((1f-(rotTime/maxRotTime))*2f));
		float premiumLabelY = zonesT.transform.position.y + (currentPremiumLabel?0f:-2.7f);
		float premiumLabelNovaY = zonesT.transform.position.y + (currentPremiumLabelNova?0f:-2.7f);

		if (rotTime>0f){
			premiumLabelY = Mathf.LerpUnclamped(prePremiumLabelPos,zonesT.transform.position.y + (currentPremiumLabel?0f:-2.7f),aniso);
			premiumLabelNovaY = Mathf.LerpUnclamped(prePremiumLabelNovaPos,zonesT.transform.position.y + (currentPremiumLabelNova?0f:-2.7f),aniso);
		} else {
			premiumLabelY = zonesT.transform.position.y + (currentPremiumLabel?0f:-2.7f);
			premiumLabelNovaY = zonesT.transform.position.y + (currentPremiumLabelNova?0f:-2.7f);
		}
		
		premiumLabel.position = new Vector3(options.transform.position.x-optionsDistance,premiumLabelY, premiumLabel.position.z);
		premiumLabelNova.position = new Vector3(options.transform.position.x-optionsDistance,premiumLabelNovaY, premiumLabelNova.position.z);

		// Each world unit of horizontal drag moves the target by 45 carousel units, and the offset
		// approaches it at deltaTime*2.5 per frame. A downward pull maps its first 3 units
		// linearly to backMenuPos 0..1, then adds 1 per further 9 units up to 2. For example, a
		// 6-unit pull gives 1 + 3/9 ≈ 1.33. After release, backMenuPos decays by 4 per second.
		float ctgRot = targetRot;
		if (onDrag){
			ctgRot-=(Camera.main.ScreenToWorldPoint(Input.mousePosition).x-mouseX)*(45f);
			zonesXpos = Mathf.Lerp(zonesXpos,ctgRot,Time.deltaTime*2.5f);

			float mdiff = Mathf.Clamp(-(Camera.main.ScreenToWorldPoint(Input.mousePosition).y-mouseY),0f,float.MaxValue);
			
			float ymr = 3f;
			if (mdiff<=ymr){
				backMenuPos = mdiff/ymr;
			} else{
				backMenuPos = Mathf.Clamp(1f+((mdiff-ymr)/9f),0f,2f);
			}
		} else{
			backMenuPos = Mathf.Clamp(backMenuPos-Time.deltaTime*4f,0f,2f);
		}
		justPressed = false;

		// The previous ratio is kept so each sound fires only on the frame the ratio crosses 0.33
		// going up or 0.66 going down. gozonesTime is not bounded here; GoZones clamps it to
		// 0..gozonesMaxTime when the mode changes.
		float lgozonesTime = gozonesTime/gozonesMaxTime;
		
		if (zoneScreen){
			gozonesTime+=Time.deltaTime;
		} else{
			gozonesTime-=Time.deltaTime;
		}

		if (lgozonesTime<=0.33f && gozonesTime/gozonesMaxTime>0.33f){
			MelvovexAudio.WEvent("campaign_transition_down");
		} else if (lgozonesTime>=0.66f && gozonesTime/gozonesMaxTime<0.66f){
			MelvovexAudio.WEvent("campaign_transition_up");
		}

		pos = Easing.Quadratic.InOut(Mathf.Clamp01(gozonesTime/gozonesMaxTime));

		// ry equals pos times yDiff, so the layer moves from 0 up to the menu-to-zones gap. The
		// stars are moved by the change before the layer is placed.
		float yDiff = menuT.position.y-zonesT.position.y;
		float dist = Mathf.Lerp(yDiff,0f,pos);
		float ry = yDiff-dist;

		FXEstrellitas.instance.Move((ry-zonesT.parent.position.y));
		zonesT.parent.position = new Vector3(options.transform.position.x-optionsDistance,ry,-10);

		// The slide moves opposite to zonesXpos, so zone n is centred at n*zdist.
		zonesTslide.localPosition = new Vector3(-zonesXpos,zonesTslide.localPosition.y,zonesTslide.localPosition.z);

		mountains.position = new Vector3(0f,zonesT.position.y,0f);

		// DoGameOver runs once, on the frame inGame turns false, unless the game was aborted.
		if (Game2.instance.inGame){
				
		} else if (lastinGame && !Game2.instance.aborted){
			DoGameOver();
		}
		lastinGame = Game2.instance.inGame;
	}
	
	public void Continue(){
		UpdateVisible();
		Game2.instance.Clean();
	}

	/// <summary>
	/// progressAnim counts down from 3.5. Crossing 3 starts a level wave, and the glow rises from 0
	/// to 1 between 3 and 2. Crossing 1.5 moves to the zone holding the next level with a 20 s
	/// rotation, which replaces the setter's time. Zone 4 or above ends the animation.
	/// </summary>
	void ManageConstellationAnim(){
		float lp = progressAnim;
		progressAnim-=Time.deltaTime;

		if (progressAnim>1.5f){
			if (lp>3f && progressAnim <= 3f){
				IfcZone.zoneInstances[currentZone].LevelWave();
			}
			float anim = Mathf.InverseLerp(3f,2f,progressAnim);
			IfcZone.zoneInstances[currentZone].GlowLevel(anim);
		}
		if (lp>1.5f && progressAnim <= 1.5f){
			currentZone = Zone.ZoneIndexForLevel(Game2.instance.currentLevel.index+1);
			if (currentZone<4){
				if (currentZone==1)
					Analytics.ChangedConstellation(Analytics.ChangedConstellationType.GameOver);
				maxRotTime = 20f;
				rotTime = 20f;
			} else{
				progressAnim = 0f;
			}
		}
	}

	public void Credits(){
		credits.Show();
	}
	/// <summary>
	/// Only for multiplayer: a 0.5 s veil fade-in, then the battle result gets a star when p1
	/// scored less than p2. The popup opens and the veil fades out over 0.5 s.
	/// </summary>
	void DoGameOver(){
		if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.Multiplayer){
			StartUberveil(0.5f,0.5f,ifcIngame.instance.pallete1[0],delegate() {
				popupBattleResult.AddStar(Game2.instance.p1_points<Game2.instance.p2_points);
				popupBattleResult.Show();
				MelvovexAudio.WEvent("return_to_menu");
				UpdateVisible();
			});
		}
	}
	void StartRound(Round _round){
		ifcIngame.instance.Setup();
	}
	public GameObject ingameObject;
	bool lastUpdateVisibleInGame = false;

	/// <summary>
	/// The background objects are toggled together, and only when backgroundGrad differs from the
	/// wanted state. The zone layer also stays hidden during a battle.
	/// </summary>
	public void UpdateVisible(){
		if (backgroundGrad.activeSelf!=!Game2.instance.inGame){
			backgroundGrad.SetActive(!Game2.instance.inGame);
			stars.SetActive(!Game2.instance.inGame);
			mountains.gameObject.SetActive(!Game2.instance.inGame);
			options.transform.parent.gameObject.SetActive(!Game2.instance.inGame);
		}
		if (!Game2.instance.inGame){
			ifcIngame.instance.lastIngame = false;
		}

		mainCamera.backgroundColor = menuBackgroundColor;
		if (Game2.instance.inGame){
			ifcIngame.instance.Setup();
		}
		ifcIngame.instance.gameObject.SetActive(Game2.instance.inGame);
		zonesT.gameObject.SetActive(!Game2.instance.inGame && !PopupBattleResult.onBattle);
		lastUpdateVisibleInGame = Game2.instance.inGame;
	}
	
	/// <summary>
	/// During fade-in, alpha rises as 1 - t/max, and the action runs when t reaches 0. During
	/// fade-out, alpha falls as t/max, and the action runs there only when the fade-in length was
	/// 0. For example, (0, 1) skips the fade-in and runs the action after 1 s. The veil's parent is
	/// active only while either timer is positive.
	/// </summary>
	public void ManageUverveil(bool _update=true){
		if (uberVeilTime>0f){
			if (_update)
				uberVeilTime-=(Time.deltaTime);
			uberVeil.color = new Color(uberVeil.color.r,uberVeil.color.g,uberVeil.color.b,1f-(uberVeilTime/maxUberVeilTime));
			if (uberVeilTime<=0f){
				uberVeilAction();
			}
		}
		if (uberVeilTimeFade>0f && uberVeilTime<=0f){
			if (_update)
				uberVeilTimeFade-=(Time.deltaTime);
			uberVeil.color = new Color(uberVeil.color.r,uberVeil.color.g,uberVeil.color.b,(uberVeilTimeFade/maxUberVeilTimeFade));
			if (uberVeilTimeFade<=0f && maxUberVeilTime==0 && uberVeilAction!=null){
				uberVeilAction();
			}
		}

		bool val = uberVeilTime>0f || uberVeilTimeFade>0f;
		if (uberVeil.transform.parent.gameObject.activeSelf!=val){
			uberVeil.transform.parent.gameObject.SetActive(val);
		}
	}

	public void StartUberveil(float _in,float _out,Color _color,System.Action _action=null){
		maxUberVeilTime=uberVeilTime=_in;maxUberVeilTimeFade=uberVeilTimeFade=_out;uberVeilAction=_action;
		uberVeil.color = _color;
		// Passing false applies the starting alpha and visibility at once without advancing time.
		ManageUverveil(false);
	}

	public void Multiplayer(){
		MelvovexAudio.WEvent("click_positive");
		MelvovexAudio.WEvent("enter_game");
		// After a 1 s fade-in, the multiplayer tutorial is set up and marked as a battle,
		// visibility is refreshed, and the veil fades out over 1 s.
		StartUberveil(1f,1f,ifcIngame.instance.pallete1[0],delegate() {
			Game2.instance.SetupMultiplayerTutorial();
			PopupBattleResult.onBattle = true;
			UpdateVisible();
		});
	}

	public void Survival(){
		MelvovexAudio.WEvent("click_positive");
		survival1.Show();
	}

	/// <summary>
	/// On entering, the zone holding the profile's next level is chosen, clamped to 0..4, and set
	/// through the field, not the setter. rotTime 0 makes Update snap without a rotation. Leaving
	/// closes the options panel.
	/// </summary>
	public void GoZones(bool _mode){
		MelvovexAudio.WEvent(_mode?"click_positive":"click_negative");
		if (_mode){
			Analytics.BajarCampana();
			m_currentZone = Mathf.Clamp(Zone.ZoneIndexForLevel(Profile.currentProfile.level.content+1),0,4);
			currentPremiumLabel = !Zone.ZoneUnlocked(m_currentZone) && !Purchases.premium.content;
			currentPremiumLabelNova = !Purchases.premium.content;
			
			if (currentZone==1)
				Analytics.ChangedConstellation(Analytics.ChangedConstellationType.Menu);
			rotTime = 0f;
		}
		if (!_mode && options.showing){
			options.Hide();
		}
		zoneScreen = _mode;
		targetRot = zdist * m_currentZone;
		UpdateVisible();
		gozonesTime = Mathf.Clamp(gozonesTime,0f,gozonesMaxTime);
		MelvovexAudio.WEvent("campaign_transition");
	}
}
