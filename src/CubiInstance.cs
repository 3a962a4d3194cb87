/*
 * Drives one grid cell's sprites on a drawing. LeStart runs once, then LeUpdate runs every frame:
 * it rescales the cell, eases it toward the pose its DrawingInstance reports, plays the flip-in
 * rotation, and redraws through RefreshGraphic whenever the cell's state changes. A cell belongs
 * either to the solution side, which reads original, or to the reflex side, which reads the
 * tappable originalInput. GetState, GetColor and originalX/originalY switch on drawingi.reflex to
 * choose between them. Taps arrive through MDown, and the end-of-round reveal sweeps cells in grid
 * order through CheckReveal.
 */
using UnityEngine;
using SymmetriaNS;

public class CubiInstance : MonoBehaviour
{
	public Cubi original;
	public Cubi originalInput;
	public DrawingInstance drawingi;
	public Color colorDraw;
	public Color colorReflex;
	public Color[] multiColors;
	public Sprite fullSprite;
	public Sprite borderSprite;
	public Sprite errorSprite;
	public Sprite errorSpriteFull;
	public Sprite spriteSkull;
	public Sprite spriteHelp;

	/// <summary>
	/// Reflex cells take coordinates from the input cell, which Swap and the quake remap can move;
	/// solution cells use original.
	/// </summary>
	public int originalX { get { return drawingi.reflex ? originalInput.x : original.x; } private set{} }
	public int originalY { get { return drawingi.reflex ? originalInput.y : original.y; } private set{} }

	public bool active;

	// WAVE ANIMATION
	public GameObject waveObj;
	/// <summary>
	/// Seconds left in the position/rotation ease. It is set to transitionMaxTime when a new target
	/// arrives and clamped into 0..1 each frame.
	/// </summary>
	public float transitionTime = -1f;
	public float lastMem = -1f;

	public GameObject emptyTipObj;
	public GameObject fullTipObj;

	public SpriteRenderer ownObj;
	public SpriteRenderer voidObj;
	public SpriteRenderer fullObj;

	/// <summary>
	/// Counts down to zero. While it is above unitPrepTime, the factor 1 - t/unitPrepTime is
	/// negative and Mathf.Lerp clamps it, so the cell holds prepareAngle until the last 0.5 s and
	/// then turns to prepareAngle2.
	/// </summary>
	[HideInInspector] public float presentationTime;
	private float prepareAngle;
	private float prepareAngle2;
	private Quaternion prepAngle;

	const float unitPrepTime = 0.5f;
	private float prepTime;
	float tutotim = 2f;

	Vector3 targetPos;
	Quaternion targetRot;

	Vector3 prevPos;
	Quaternion prevRot;

	int prevVState = -1;
	int lastState;
	/// <summary>
	/// Last drawState applied by RefreshGraphic; the value 2 selects the color-help sprite in
	/// PrepareReveal and in the reveal blink.
	/// </summary>
	int currentColor = -1;

	const float transitionMaxTime = 0.25f;

	/// <summary>
	/// State seen on the previous frame; LeUpdate compares against it to wave and redraw on change.
	/// </summary>
	int lastGstate;

	/// <summary>
	/// Set when a state change happens during enter time or prep rotation. LeUpdate fires the wave
	/// once enterTime is over and the drawing's rotTime is at most 1.
	/// </summary>
	bool delayedWave;

	// REVEALING SYMMETRY
	bool lastReveal;
	/// <summary>
	/// Set by CheckReveal and cleared only in LeStart. revealedShowSymmetry records whether the
	/// round had ended normally at that moment.
	/// </summary>
	bool revealed;
	bool revealedShowSymmetry;
    bool revealed2;
	float revealTime;

	/// <summary>
	/// Must run before LeUpdate. It resolves originalInput for reflex cells, seeds targetPos and
	/// prevRot, resets the reveal flags and materials, and sets the starting sprites.
	/// </summary>
	public void LeStart()
	{		
        presentationTime = 0f;
        prepareAngle = 0f;
        prepareAngle2 = 0f;
        transform.localScale = Vector3.one / 1.33f * drawingi.GetPropSize() * drawingi.generalScale;

        if(drawingi.reflex)
		{
			// Reflex cells track the cell at the same coordinates in the input grid chosen by
			// inputIndex.
			originalInput = drawingi.original.input[drawingi.inputIndex][original.x,original.y];
		}

		targetPos = transform.localPosition + drawingi.offset;
		prevRot = transform.localRotation;

		lastReveal = false;
		revealed = false;
        revealed2 = false;
		fullObj.sprite = null;

		if (drawingi.original.gameplay == Drawing.GamePlay.Multiplayer)
		{
			// Multiplayer cells start turned 90 degrees and rotate in, staggered by column.
			Prepare(0, true);
		}

		tutotim = 2f;

		delayedWave = false;

		lastGstate = 0;

		ownObj.material = Overseer.instance.normalShader;
		voidObj.material = Overseer.instance.normalShader;
		fullObj.material = Overseer.instance.normalShader;
		
		ownObj.sprite = fullSprite;

		if (!drawingi.reflex)
		{
			// Solution cells show nothing for state 0, plus a skull overlay when flagged and digit
			// sprites when the cell has a number.
			ownObj.sprite = original.rstate == 0 ? null : fullSprite;

			fullObj.sprite = original.skull ? spriteSkull : null;

            fullObj.color = Color.white;
			if(original.hasNumber)
			{
				CubiNumbers.SetNumber(this);
			}
		}
		else
		{
			ownObj.sprite = borderSprite;
			RefreshGraphic();
		}

		RefreshGraphic();
	}
	
    /// <summary>
    /// Row-major index, e.g. x 2, y 1 on a width-5 drawing gives 7. CheckReveal marks the cell once
    /// the drawing's revealed counter reaches this index, so the reveal sweeps row by row.
    /// </summary>
    private int rindex { get {return originalX + originalY * drawingi.original.width;}}

	void CheckReveal()
	{
		if(!revealed && rindex <= drawingi.original.revealed)
		{
			revealed = true;
			revealedShowSymmetry = Game2.instance.endReason == Game2.EndReason.Ended;
			revealTime = 0;
			RefreshGraphic();
		}
	}

	public void DoWave()
	{
		WaveGeneric.NewWave(this);
	}

	/// <summary>
	/// Entering turns from 90 to 0 degrees, staggered 0.05 s per column from left to right; leaving
	/// turns from 0 to -90, staggered from right to left. The first round adds 3 s. E.g. entering
	/// at column 4 in the first round gives 3 + 0.5 + 0.2 = 3.7, so the cell holds 90 degrees for
	/// 3.2 s.
	/// </summary>
	public void Prepare(int _mode, bool _enter = false)
	{
        float tutoTime = 0;
        if(Game2.instance.roundsDone==0)
        {
            tutoTime = 3f;
        }

		if(_enter)
        {
            presentationTime = tutoTime + unitPrepTime + 0.05f * originalX;
            prepareAngle = _enter ? 90 : 0;
            prepareAngle2 = _enter ? 0 : 90;
        }
        else
        {
            presentationTime = tutoTime + unitPrepTime + 0.05f * (drawingi.original.width - originalX);
            prepareAngle = _enter ? -90 : 0;
            prepareAngle2 = _enter ? 0 : -90;
        }

		// Applies the starting angle at once instead of waiting for LeUpdate.
		targetRot = Quaternion.Euler(0,Mathf.Lerp(prepareAngle,prepareAngle2,1f-presentationTime/unitPrepTime),0);

		transform.localRotation = targetRot;
	}

	/// <summary>
	/// Acts only on reflex cells in a multiplayer level, and is called once when drawingi.reveal
	/// first turns true. It moves all three renderers to the battle shader and feeds it the current
	/// color and palette entry 5 as _Color/_Color2.
	/// </summary>
	public void PrepareReveal()
	{
		bool isReflexMultiplayer = drawingi.reflex && Game2.instance.currentLevel.multiplayer;

		if(isReflexMultiplayer)
		{
			Material _shader = drawingi.reflex && Game2.instance.currentLevel.multiplayer ? Overseer.instance.battleShader : Overseer.instance.normalShader;

			if(ownObj.material!=_shader)
			{
				ownObj.material = _shader;
				voidObj.material = _shader;
				fullObj.material = _shader;
			}

			// A cell is wrong when its input state differs from the solution state.
			bool isError = GetState()!=original.rstate;

			Color lastCol = GetColor(false);
			Color targetCol = ifcIngame.instance.palleteMP[5];

			ownObj.material.SetColor("_Color", lastCol);
			ownObj.material.SetColor("_Color2", targetCol);

			voidObj.material.SetColor("_Color", lastCol);
			voidObj.material.SetColor("_Color2", targetCol);

				if(!isError) fullObj.sprite = null;

			if(isError)
			{
				fullObj.material.SetColor("_Color", Color.clear);

				// Here skull means the solution cell is empty, so an extra fill shows errorSprite,
				// while a missing fill shows the full or color-help sprite.
				bool skull = original.rstate == 0;

				fullObj.material.SetColor("_Color2", ifcIngame.instance.palleteMP[0]);
				fullObj.sprite = skull ? errorSprite : (currentColor==2&&Options.colorHelp.content) ? spriteHelp : fullSprite;
			}
			
			ownObj.color = Color.white;
			voidObj.color = Color.white;
			fullObj.color = Color.white;
		}
	}

	/// <summary>
	/// The reverse flag is not used; the color always follows the current state.
	/// </summary>
	public Color GetColor(bool reverse = false)
	{
		return GetColor(GetState());
	}

	/// <summary>
	/// Reflex cells, and solution cells revealed after a normal end, use the reflex palette; all
	/// others use the draw palette. State 1 for the Down player in multiplayer uses multi color 2.
	/// Multi-color drawings index the multi palette by state, which overrides that. State 0 gets
	/// the base color. A revealed solution cell that should be filled but is drawn empty gets the
	/// correction color.
	/// </summary>
	public Color GetColor(int state)
    {
        Color _draw = drawingi.reflex || (revealed&&revealedShowSymmetry) ? ifcIngame.instance.GetReflex() : ifcIngame.instance.GetDraw();
        Color _avoid = drawingi.reflex || (revealed&&revealedShowSymmetry) ? ifcIngame.instance.GetBaseReflex() : ifcIngame.instance.GetBaseDraw();

        if (state == 1)
        {
            if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.Multiplayer || Game2.instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto)
            {
				if(drawingi.position.position==Sym.Position.Down)
                    _draw = ifcIngame.instance.GetMulti(2);
            }
        }

		if(drawingi.original.colorNum > 1) _draw = ifcIngame.instance.GetMulti(state);

        Color result = state==0?_avoid:_draw;
        if(!drawingi.reflex) if(state == 0 && original.rstate !=0) if(revealed) if(revealedShowSymmetry)
        {
            result = ifcIngame.instance.GetCorrection();
        }

        return result;
    }

    int GetState()
    {
        int currentState = 0;

        if(drawingi.reflex)
        {
            currentState = originalInput.rstate;
        }
        else
        {
            currentState = original.rstate;
        }

        return currentState;
    }

	public void LeUpdate()
	{		
		// CheckReveal, scaling and motion run even when not in game or paused; only the work after
		// the inGame check stops.
		CheckReveal();

		{
			Vector3 _targetScale = Vector3.one/1.33f * drawingi.GetPropSize() * drawingi.generalScale;

	        if(transform.localScale!=_targetScale)
	        {	        	
	        	transform.localScale = _targetScale;
	        }			
		}

		if(drawingi.reflex && Game2.instance.currentRound.quake)
		{
			// A quake can move the input cell, so the solution cell is re-fetched at the new
			// coordinates to keep comparisons aligned.
			if(original.x != originalInput.x || original.y != originalInput.y)
			{
				original = drawingi.original.map[originalInput.x, originalInput.y];
			}
		}

		Vector3 _targetPos = targetPos;

		_targetPos = drawingi.GetPosition(drawingi.reflex?originalInput:original).pos;

		// A new target restarts the ease from the current pose over transitionMaxTime (0.25 s).
		if (targetPos != _targetPos)
		{
			prevPos = transform.localPosition + drawingi.offset;
			targetPos = _targetPos;
			transitionTime = transitionMaxTime;

			prevRot = transform.localRotation;
			targetRot = drawingi.GetPosition(drawingi.reflex?originalInput:original).rot;
		}

		float lastTransTime = transitionTime;
		// Clamp01 keeps the value at or above 0, so the ease block below runs every frame; after
		// the ease ends, the factor is 1 and holds the target pose.
		transitionTime = Mathf.Clamp01(transitionTime - Time.deltaTime);

		presentationTime = Mathf.Clamp(presentationTime - Time.deltaTime, 0, float.MaxValue);

		targetRot = Quaternion.Euler(0,Mathf.Lerp(prepareAngle,prepareAngle2,1f-presentationTime/unitPrepTime),0);
		transform.localRotation = targetRot;

		if (transitionTime >= 0f)
		{
			// At transitionTime 0.125 the cell sits midway between prevPos and targetPos. The
			// offset is subtracted because the targets include it.
			transform.localPosition = Vector3.Lerp(prevPos, targetPos,1f-transitionTime/transitionMaxTime) - drawingi.offset;
			transform.localRotation = Quaternion.Lerp(prevRot, targetRot,1f-transitionTime/transitionMaxTime);
		}

		if(lastGstate != GetState())
		{
			// In Ejercito rounds, a change to empty neither waves nor redraws.
			if(Game2.instance.currentRound.gameplay!=Drawing.GamePlay.Ejercito||GetState()!=0)
			{
				if(!drawingi.reflex){
					// Only solution cells wave. During enter time or prep rotation, the wave is
					// deferred through delayedWave.
					if(Game2.instance.enterTime <= 0f && prepTime <= 0f)
					{
						DoWave();
					}
					else
					{
						delayedWave = true;
					}
				}
				RefreshGraphic();				
			}
		}

		lastGstate = GetState();

		// After the reveal, reflex cells blink half a second on and half off. A wrong fill shows
		// errorSprite; a missing fill blinks the expected color over a correction-colored border;
		// a wrong color alternates the two colors. Skull cells whose state matches input grid 0
		// blink the skull.
		if(revealed)
		{
			revealTime += Time.deltaTime;
			if(!original.skull)
			{
                if(drawingi.reflex && Game2.instance.endReason != Game2.EndReason.Skull)
                {
                    if(original.rstate==0 && originalInput.rstate != 0)
                    {
                        fullObj.sprite = errorSprite;
                        fullObj.color = new Color(fullObj.color.r,fullObj.color.g,fullObj.color.b,1);
                    }
                    else if(original.rstate!=0 && originalInput.rstate==0)
                    {
                        fullObj.sprite = borderSprite;
                        fullObj.color = ifcIngame.instance.GetCorrection();
                        ownObj.sprite = (currentColor==2&&Options.colorHelp.content) ? spriteHelp : fullSprite;
                        ownObj.color = GetColor(1);

                        ownObj.color = new Color(ownObj.color.r,ownObj.color.g,ownObj.color.b,revealTime%1f<0.5f?1:0);
                    }
                    else if(original.rstate!=0 && originalInput.rstate!=original.rstate)
                    {
                        Color c1 = GetColor(original.rstate);
                        Color c2 = GetColor(originalInput.rstate);

                        ownObj.color = revealTime%1f<0.5f?c2:c1;
                        fullObj.sprite = revealTime%1f<0.5f ? errorSprite : errorSpriteFull;
                    }
                }
            }
            else
			{
				if(original.skull)
                if(original.rstate == drawingi.original.input[0][originalX,originalY].rstate)
                {
                    fullObj.color = Color.white;
                    fullObj.sprite = revealTime%1f<0.5f ? spriteSkull : null;
                }
			}
		}

		if(!Game2.instance.inGame || Game2.instance.pause) return;

		// PrepareReveal runs once per LeStart, on the first in-game frame where drawingi.reveal is
		// set.
		if(drawingi.reveal && !lastReveal)
		{
			lastReveal = true;
			PrepareReveal();
		}

		// In the tutorial, a missing fill spawns an empty tip every 2 s, and a wrong fill carries
		// errorSprite in the correction color until it is fixed.
		if(drawingi.reflex && Game2.IsOnTutorial())
		{
			tutotim -= Time.deltaTime;
			if(tutotim <= 0)
			{
				tutotim = 2;
				if(originalInput.rstate == 0 && originalInput.rstate != original.rstate){
					this.EmptyTip();
				}
			}

			if(originalInput.rstate != 0 && originalInput.rstate != original.rstate)
			{
				fullObj.color = ifcIngame.instance.GetCorrection();

				if(fullObj.sprite!=errorSprite)
                {
				    fullObj.sprite = errorSprite;
				}
            }
			else
			{
				if(fullObj.sprite==errorSprite) fullObj.sprite = null;
			}
		}

		// Outside the tutorial with hints on, the cell stored as currentTip for tip grid tip1 or
		// tip2 clears that grid's semaphore, so one tip spawns per grid. This happens only for
		// levels with a negative index, tutorials, or records that allow hints.
		if(drawingi.reflex)
		if(Options.hints.content)
		if (!Game2.IsOnTutorial())
        {
			if(Game2.instance.currentDrawing.onQuake<=0)
            {
				if(drawingi.original.tipSemaphore[drawingi.inputIndex])
                {
					if(drawingi.inputIndex==drawingi.original.tip1 || drawingi.inputIndex==drawingi.original.tip2)
                    {
						if(originalInput == drawingi.original.currentTip[drawingi.inputIndex])
                        {
							if (Game2.instance.currentLevel.index < 0 || Game2.instance.currentLevel.isTutorial || Profile.currentProfile.records[Game2.instance.currentLevel.index].hints)
                            {
								drawingi.original.tipSemaphore[drawingi.inputIndex] = false;

								if(original.rstate==0)
								{
									this.FullTip();
								}
								else
								{
									this.EmptyTip();
								}
							}
						}
					}
                }
            }
        }

		if (!drawingi.reflex)
		{
			if (original.destroyed)
			{
				// Returns at once so that the rest of this frame's work is skipped for the removed
				// cell.
				Destroy(gameObject);
				return;
			}

			if(drawingi.original.gameplay == Drawing.GamePlay.Ejercito)
            if (Game2.instance.maxTime > 0f)
            {
                Color col = ifcIngame.instance.GetDraw();
                // Ejercito fade: alpha equals time/maxTime clamped to 0..1, e.g. 3 s left of 12
                // gives 0.25.
                col.a = Mathf.Lerp(1,0,1f - Mathf.Clamp01(Game2.instance.time / Game2.instance.maxTime));
                ownObj.color = col;
            }			

			// Redraws only when the map state has changed since the previous frame.
			if(lastState != drawingi.original.map[originalX,originalY].rstate)
			{
				RefreshGraphic();
			}

			lastState = drawingi.original.map[originalX,originalY].rstate;
		}
		else
		{
			if (originalInput.destroyed)
			{
				Destroy(gameObject);
				return;
			}

			if(lastState != originalInput.rstate)
			{
				RefreshGraphic();
			}

			lastState = originalInput.rstate;
		}

		// The delayed wave waits until any prep rotation has finished.
		if(prepTime>0)
		{
			prepTime -= Time.deltaTime;
			transform.localRotation = Quaternion.Lerp(prepAngle, Quaternion.identity, 1f - prepTime/unitPrepTime);
		}else
		if(delayedWave)
		{
			if(Game2.instance.enterTime <= 0f && drawingi.rotTime <=1f)
			{
				delayedWave = false;
				DoWave();
			}
		}
	}

	void FullTip()
	{
		// Spawns the tip at the cell's world pose, sized by its x scale.
		GameObject go = Instantiate(fullTipObj, transform.position, transform.rotation);
		FullTip ft = go.GetComponent<FullTip>();
		ft.scale = transform.localScale.x;
		ft.col = ifcIngame.instance.GetCorrection();
	}

	void EmptyTip()
	{
		GameObject go = Instantiate(emptyTipObj, transform.position, transform.rotation);
		EmptyTip et = go.GetComponent<EmptyTip>();
		et.col = GetColor(original.rstate);
		et.scale = transform.localScale.x;
	}

	/// <summary>
	/// Picks sprites and colors from the current state. After a normal-end reveal, a filled
	/// solution cell draws its solution state, except in Mines rounds and on skulls. Empty reflex
	/// cells show borderSprite, while empty solution cells show nothing; state 2 uses the help
	/// sprite when color help is on. Passing _doWave waves only when the drawn state differs from
	/// the last waving call.
	/// </summary>
	public void RefreshGraphic(bool _doWave = false)
	{
		int desiredState = GetState();

		int drawState = desiredState;
		
		if(original.rstate!=0&&revealed&&revealedShowSymmetry)
		{
			if(Game2.instance.currentRound.gameplay != Drawing.GamePlay.Mines)
            if (!original.skull)
            {
                drawState = original.rstate;
            }
        }

		if(drawingi.reflex)
        {
            ownObj.sprite = drawState==0?borderSprite : drawState==2 && Options.colorHelp.content ? spriteHelp : fullSprite;
        }
        else
        {
            if (revealed && revealedShowSymmetry && original.skull)
            {
                ownObj.sprite = null;
				fullObj.sprite = null;
            }
            else
            {
                ownObj.sprite = drawState==0 ? null : drawState==2 && Options.colorHelp.content ? spriteHelp : fullSprite;
            }
        }

		if(drawingi.reflex)
		if(revealed && revealedShowSymmetry)
        {
            if(original.skull)
            {
                fullObj.sprite = desiredState!=0?spriteSkull:null;
            }
            else if(original.rstate!=0)
            {
                fullObj.sprite = original.rstate != desiredState ? errorSpriteFull : null;
            }
            else
            {
                fullObj.sprite = desiredState != 0 ? errorSprite : null;
            }

            fullObj.color = ifcIngame.instance.GetCorrection();
        }

        Color fixedColor = GetColor(drawState);
        currentColor = drawState;
        ownObj.color = fixedColor;

        // The void renderer always takes its side's base color, whatever the state.
        Color c = drawingi.reflex ? ifcIngame.instance.GetBaseReflex() : ifcIngame.instance.GetBaseDraw();
		voidObj.color = c;

		if(prevVState != drawState && _doWave)
		{
			DoWave();
			prevVState = drawState;
		}
	}

	public DrawingInstance.TransformInfo Position()
	{
		return drawingi.GetPosition(originalX, originalY);
	}

	/// <summary>
	/// Starts the same 0.25 s ease used by LeUpdate, toward the cell's slot at its current
	/// coordinates.
	/// </summary>
	public void TriggerSwap()
	{
		DrawingInstance.TransformInfo _trans = drawingi.GetPosition(originalX, originalY);

		targetPos = _trans.pos;
		prevPos = transform.localPosition + drawingi.offset;
		
		targetRot = _trans.rot;
		prevRot = transform.localRotation;

		transitionTime = transitionMaxTime;
	}

	/// <summary>
	/// Shared across all cells: it holds the first tapped cell of a Swaps pair until the second
	/// tap.
	/// </summary>
	static CubiInstance startDrag = null;

	public void MDown()
	{
        // Ignored while interaction is blocked, on bombs, and in Simon rounds while
        // Drawing.simonTurn is set or the sequence is empty.
        if(Game2.blockInteraction) return;

		if(original.bomb) return;
		if(drawingi.original.gameplay==Drawing.GamePlay.Simon) if(Drawing.simonTurn || drawingi.original.simonSequence.Count<=0) return;

		if(Game2.instance.inGame)
		{
			if(drawingi.original.gameplay==Drawing.GamePlay.Swaps)
			{
				if(startDrag==null) startDrag = this;
				else { drawingi.original.Swap(drawingi.inputIndex, startDrag.originalInput, originalInput); startDrag.TriggerSwap(); TriggerSwap(); startDrag = null; }
			}
			else
			{
				Drawing _lastDraw = drawingi.original;

				// Tick may replace drawingi.original, so this cell refreshes only if the same
				// drawing is still in place.
				drawingi.original.Tick(originalInput.x,originalInput.y, drawingi.inputIndex);

				if(drawingi.original == _lastDraw)
				{
					RefreshGraphic();
				}

				// In numbers rounds, emptying a cell refreshes every cell of the drawing.
				if(Game2.instance.currentRound.numbers && originalInput.rstate == 0)
				{
					drawingi.RefreshCubiInstances(true);
				}
			}

			DoWave();

			// The sound follows the state after the tap and is panned by screen x.
			MelvovexAudio.WEvent(GetState()==0?"tap_empty":"tap_fill", ifcIngame.GetPan(transform.position.x), 1f, 1f);
		}
	}
}
