/*
 * Stores the callback, activates the object, deactivates it again at once, and invokes the
 * callback if it is not null.
 */
using UnityEngine;

public class ifcBought : MonoBehaviour {

    private System.Action endAction;

	public void Show(System.Action _endAction) {
        endAction = _endAction;
		gameObject.SetActive(true);
        Hide();
	}

    private void Hide() {
		gameObject.SetActive(false);
        if (endAction!=null) {
            endAction();
        }
    }
}
