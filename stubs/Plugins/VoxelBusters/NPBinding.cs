// Stands in for VoxelBusters' native plugins: the phone's share sheet; it prints what it would share and answers closed.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins {
    public enum eShareOptions { }
    public enum eShareResult { CLOSED }

    public class ShareSheet {
        public string Text { get; set; }
        public eShareOptions[] ExcludedShareOptions { get; set; }
        internal bool screenShot;

        public void AttachScreenShot() { screenShot = true; }
    }

    public class UI {
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class Sharing {
        public void ShowView(ShareSheet _sheet, Action<eShareResult> _onCompletion) {
            Debug.Log("[share] " + _sheet.Text + (_sheet.screenShot ? " (with a screenshot)" : string.Empty));
            // Reports closed at once; the real sheet answers only when the player dismisses it.
            _onCompletion(eShareResult.CLOSED);
        }
    }

    public static class NPBinding {
        public static Camera shareCam;
        public static UI UI { get; } = new UI();
        public static Sharing Sharing { get; } = new Sharing();
    }
}
