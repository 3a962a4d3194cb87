/*
 * Base class for popups animated by a countdown. SetupMoveAnimation starts timeTransition at the
 * enter or exit length and drives the shared veil. MoveAnimation, called from Update each frame,
 * passes subclasses a progress from 0 to 1. On exit, it calls Gone once when the countdown reaches
 * goneTime and deactivates the object at 0; Hide(true) skips the animation.
 */
using UnityEngine;

public class PopUp : MonoBehaviour {
	[HideInInspector]
	public bool showing = false;
	protected float timeTransition = 0f;
	protected float maxTimeTransition = 2f;
	protected float maxTimeTransitionExit = 0.8f;
	protected float goneTime = 0f;
	private bool doneGone = false;
	public virtual void SetupMoveAnimation(bool _show){
		showing = _show;
		if (_show)
			gameObject.SetActive(true);
		doneGone = false;
		timeTransition = showing?maxTimeTransition:maxTimeTransitionExit;
		// The veil runs for a quarter of maxTimeTransition on show (0.5 s) and a third on hide
		// (about 0.67 s).
		Interface.instance.popupVeil.SetForPopup(_show,this,showing?(maxTimeTransition/4f):(maxTimeTransition/3f));
		MelvovexAudio.WEvent(_show?"popup_enter":"popup_exit");
	}
	public virtual void ClickedVeil(){
	}
	public virtual void Update(){
		MoveAnimation();
	}
	public virtual void Show(){
		SetupMoveAnimation(true);
	}
	public virtual void Gone(){
	}
	public virtual void EnterAnim(float _prog){
	}
	public virtual void ExitAnim(float _prog){
	}
	public virtual void Hide(bool _instant = false){
		if (!_instant){
			SetupMoveAnimation(false);
		}
		else{
			Interface.instance.popupVeil.gameObject.SetActive(false);
			gameObject.SetActive(false);
			showing = false;
		}
	}
	public virtual void MoveAnimation(){
		if (timeTransition>0f){
			timeTransition = Mathf.Clamp(timeTransition-Time.deltaTime,0,float.MaxValue);
			if (showing){
				EnterAnim(1f-(timeTransition/maxTimeTransition));
			} else{
				ExitAnim(1f-(timeTransition/maxTimeTransitionExit));
			}
			if (!doneGone && timeTransition<=goneTime && !showing){
				doneGone = true;
				Gone();
			}
			
			if (timeTransition<=0f){
				if (!showing){
					gameObject.SetActive(false);
				}
			}
		}
	}
}
