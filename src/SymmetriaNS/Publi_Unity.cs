/*
 * Rewarded-ad holder reached through a static instance set in Awake; it always reports not ready,
 * and its show method takes no action.
 */
namespace SymmetriaNS {
    using UnityEngine;

    public class Publi_Unity : MonoBehaviour {
        public static Publi_Unity instance;
        public Publi_Unity() { }

        public bool ready {
			get {
				return false;
			}
        }

        public void Awake() {
            instance = this;
        }

        public void ShowRewardedAd() {
        }
    }
}
