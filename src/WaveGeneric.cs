/*
 * Pools Wave objects. NewWave hands a CubiInstance to the first idle wave, or instantiates a new
 * one from waveObj if none is idle. Update advances every active wave by the frame time.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaveGeneric : MonoBehaviour {

    private static WaveGeneric instance;

    /// <summary>
    /// Static, so NewWave needs Awake to have run first; each Awake replaces the list.
    /// </summary>
    static List<Wave> waves;
    public GameObject waveObj;

    public void Awake()
    {
        waves = new List<Wave>(200);
        instance = this;
    }

    public void Update() {
        for (int i = 0; i < waves.Count; i++)
        {
            if (waves[i].active)
                waves[i].DoWave(Time.deltaTime);
        }
    }

    public static void NewWave(CubiInstance _cubi)
    {
        bool isOk=false;
        // The isOk check ends the loop at the first idle wave.
        for (int i = 0; i < waves.Count&&!isOk; i++)
        {
            if (!waves[i].active)
            {
                waves[i].active = true;
                waves[i].LeStart(_cubi);
                isOk = true;
            }
        }
        if(!isOk)
        {
            var wa = Instantiate(instance.waveObj).GetComponent<Wave>();
            waves.Add(wa);
            wa.LeStart(_cubi);
        }
    }
}
