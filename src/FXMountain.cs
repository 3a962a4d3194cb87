/*
 * Scales a row of mountain transforms to the live music spectrum, so each mountain rises with its
 * frequency bin. Start finds the sound entry named "música" and sizes the buffers. Each frame that
 * music is playing and enabled, Update reads 256 spectrum bins, `DownSample` stores the raw and
 * peak values, and `SetMountains` turns them into decaying targets and smoothed scales. Otherwise
 * the mountains ease back to their starting depth.
 */
using UnityEngine;

public class FXMountain : MonoBehaviour {
    /// <summary>
    /// Depth scale reached when a mountain's smoothed value is 1; `min` applies at 0.
    /// </summary>
    const float max = 352.4309f;
    const float min = 209.6195f;
    float aspect;
    public Transform[] mountains;
    
    float[] mountain_scale;

    MelvovexAudio.MelvovexAudioSoundEntry  soundEntry;

    float [] spectrum; 
    float [] values;
    float [] valuesMax;
    float [] valuesCurrent;

    /// <summary>
    /// Spectrum bin indices read for the mountains flagged in `hasCampanitas`, in order. The 9 true
    /// flags match these 9 indices.
    /// </summary>
    readonly int[] campanitas = new int[] {30 , 27 , 20 , 25 , 22 , 17 , 20 , 18 , 13};
    readonly bool[] hasCampanitas = new bool[] {false , true, true, true, false , true, true, true, false , true, true ,true , false};

    float[] campanita_values;
    float[] campanita_valuesMax;
    float[] campanita_valuesCurrent;
    

    float[] valuesTarget;
    float[] campanita_valuesTarget;


    // Use this for initialization
    void Start () {
        // Width-to-depth ratio taken from the first mountain. Every mountain's X scale is later
        // derived from its depth through this ratio.
        aspect = mountains[0].localScale.z / mountains[0].localScale.x;
        mountain_scale = new float[mountains.Length];
        for (int i = 0; i < mountains.Length; i++)
        {
            mountain_scale[i] = mountains[i].localScale.z;
        }

        for (int i = 0; i < MelvovexAudio.instance.sounds.Count; i++)
        {
            if(MelvovexAudio.instance.sounds[i].template.namet == "música")
            {
                soundEntry = MelvovexAudio.instance.sounds[i];
            }
        }

		spectrum = new float[256];
        values = new float[mountains.Length];
        valuesCurrent = new float[mountains.Length];
        valuesTarget = new float[mountains.Length];
        valuesMax = new float[mountains.Length];
      

        campanita_values = new float[campanitas.Length];
        campanita_valuesMax = new float[campanitas.Length];
        campanita_valuesCurrent = new float[campanitas.Length];
        campanita_valuesTarget = new float[campanitas.Length];

    }
	
	// Update is called once per frame
	void Update () {
        
        // Samples only the first playing instance of the music entry.
        if(soundEntry.instances.Count != 0 && Options.music.content)
        {
            soundEntry.instances[0].source.GetSpectrumData(spectrum , 0 , FFTWindow.Rectangular);
            DownSample();
            SetMountains();
            
        }
        else
        {
             // Eases each mountain back toward its recorded depth at rate 5 per second, with width
             // kept in ratio.
             for (int i = 0; i < mountains.Length; i++)
                mountains[i].localScale = Vector3.Lerp(mountains[i].localScale, new Vector3(mountain_scale[i] / aspect , mountains[i].localScale.y, mountain_scale[i] ) , Time.deltaTime * 5);
        }
	}

    void SetMountains ()
    {
        int campanitaIndex = 0;
        for (int i = 0; i < mountains.Length; i++)
        {
            // Normalizes the bin against the loudest value it has shown so far. The target holds
            // that peak and then falls by 0.25 per second. While the peak is 0, `InverseLerp`
            // gives 0.
            valuesTarget[i] = Mathf.Max(valuesTarget[i] , Mathf.InverseLerp(0, valuesMax[i], values[i]));
            valuesTarget[i] -= Time.deltaTime * .25f;
            float target = valuesTarget[i];

            if(hasCampanitas[i])
            {
                campanita_valuesTarget[campanitaIndex] = Mathf.Max(campanita_valuesTarget[campanitaIndex] , Mathf.InverseLerp(0, campanita_valuesMax[campanitaIndex], campanita_values[campanitaIndex]));
                campanita_valuesTarget[campanitaIndex] -= Time.deltaTime * .25f;
                // A flagged mountain takes the larger of its own target and 1.5 × its extra bin's
                // target, so it can exceed 1. `campanitaIndex` advances only on flagged mountains.
                target = Mathf.Max(campanita_valuesTarget[campanitaIndex] * 1.5f ,valuesTarget[i]);
                campanitaIndex++;
            }
            valuesCurrent[i] = Mathf.Lerp(valuesCurrent[i], target , Time.deltaTime * 5);

            // Unclamped, so a value of 1.5 extrapolates past `max` to 209.6195 + 1.5 × 142.8114 ≈
            // 423.8.
            float scale = Mathf.LerpUnclamped(min, max , valuesCurrent[i]);
            float scaleX = scale / aspect;
            mountains[i].localScale = new Vector3(scaleX, mountains[i].localScale.y, scale);
        }
    }

    void DownSample()
    {
        // Mountain `i` reads spectrum bin `i` directly, so only the lowest `mountains.Length` bins
        // are used.
        for (int i = 0; i < values.Length; i++)
        {
            float val = 0;
            
            val = spectrum[i];
        
            if(val > valuesMax[i])
                valuesMax[i] = val;

            values[i] = val;
        }
        for (int i = 0; i < campanitas.Length; i++)
        {
            float val = 0;
            
            // Extra bins below 0.012 count as silence, so small noise never raises them.
            val = spectrum[campanitas[i]] > .012f ? spectrum[campanitas[i]]: 0;
        
            if(val > campanita_valuesMax[i])
                campanita_valuesMax[i] = val;

            campanita_values[i] = val;
        }
    }
}
