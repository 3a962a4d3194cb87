/*
 * Per-star state that `FXEstrellitas` and `logo` read and write.
 */
using UnityEngine;

public class FXStarite : MonoBehaviour {

    /// <summary>
    /// Counts down toward 0 from `totalLife`.
    /// </summary>
    public float life = 5;
    public float totalLife = 5;
    public bool touch;
    public bool touchSide;
    public SpriteRenderer sprRenderer;

}
