/*
 * Pools the game pieces made from cubiPrefab and drives their per-frame update. GetCubi reuses the
 * first inactive piece or instantiates a new one, ReturnCubi parks a piece under this object as
 * inactive, and Update calls LeUpdate only on active pieces. The static methods go through
 * instance, which Initialize sets during Awake.
 */
namespace SymmetriaNS {
    using UnityEngine;
    using System.Collections.Generic;

    public class Overseer : MonoBehaviour {
        public static Overseer instance;
        public GameObject cubiPrefab;
        public Material battleShader;
        [HideInInspector] public Material normalShader;

        /// <summary>
        /// Every piece ever created stays in this list, and only its active flag marks it as in
        /// use; 200 is just the starting capacity.
        /// </summary>
        List<CubiInstance> cubis;
        public Overseer() { }

        void Awake() {
            Initialize();
        }

        public void Initialize() {
            normalShader = cubiPrefab.GetComponent<SpriteRenderer>().sharedMaterial;
            instance = this;
            cubis = new List<CubiInstance>(200);
        }

        /// <summary>
        /// A linear scan, so with N pooled pieces a request costs up to N checks before a new one
        /// is instantiated.
        /// </summary>
        public static CubiInstance GetCubi() {
            CubiInstance ret = null;
            for (int i = 0; i < instance.cubis.Count && ret == null; i++) {
                if (!instance.cubis[i].active) {
                    instance.cubis[i].active = true;
                    ret = instance.cubis[i];
                }
            }
            if (ret == null) {
                GameObject cubiObj = Instantiate(instance.cubiPrefab);
                ret = cubiObj.GetComponent<CubiInstance>();
                ret.active = true;
                instance.cubis.Add(ret);
            }
            return ret;
        }

        public static void ReturnCubi(CubiInstance _cubi) {
            _cubi.active = false;
            // Re-parenting and moving to (20, -20) keeps the parked piece out of view while it
            // waits for reuse.
            _cubi.transform.SetParent(instance.transform);
            _cubi.transform.position = new Vector3(20f, -20f, 0);
        }

        void Update() {
            for (int i = 0; i < cubis.Count; i++) {
                if (cubis[i].active) {
                    cubis[i].LeUpdate();
                }
            }
        }
    }
}
