/*
 * Passes a tap to PopupPreLevel.instance with this icon's iconIndex, which MakeIcons sets.
 */
using UnityEngine;
using UnityEngine.UI;

public class ifcIconGameplay : MonoBehaviour {

	public int iconIndex;
	public int gameplay;
	public Image image;

	public void Tap() {
		PopupPreLevel.instance.ClickedIcon(iconIndex);
	}
}
