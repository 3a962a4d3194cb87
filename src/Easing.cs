// The game's easing curves (t from 0 to 1, 0 -> 0, 1 -> 1); ElasticN swings about N times before settling.
using UnityEngine;

public static class Easing
{
    /// <summary>
    /// The cosine makes n − 0.25 turns over 0..1 while 2^(−10t) damps it, giving about n
    /// overshoots; at t = 1 the cosine is 0, so the result is exactly 1.
    /// </summary>
    static float ElasticOut(float t, int _swings) { return 1f - Mathf.Pow(2f, -10f * t) * Mathf.Cos(t * Mathf.PI * (2f * _swings - 0.5f)); }
    /// <summary>
    /// Mirrored in time and value, so the swings come first and may dip below 0.
    /// </summary>
    static float ElasticIn(float t, int _swings) { return 1f - ElasticOut(1f - t, _swings); }

    public static class Quadratic
    {
        public static float Out(float t) { return t * (2f - t); }
        /// <summary>
        /// Both halves meet at 0.5 when t = 0.5; t = 0.25 gives 0.125.
        /// </summary>
        public static float InOut(float t) { return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t); }
    }

    public static class Cubic
    {
        public static float In(float t) { return t * t * t; }
    }

    public static class Quartic
    {
        public static float Out(float t) { t = 1f - t; return 1f - t * t * t * t; }
    }

    public static class Circular
    {
        public static float Out(float t) { t = 1f - t; return Mathf.Sqrt(Mathf.Max(0f, 1f - t * t)); }
    }

    public static class Bounce
    {
        public static float Out(float t)
        {
            // k is d squared, so the first arc reaches 1 at t = 1/d; later arcs dip to 0.75,
            // 0.9375 and 0.984375, each meeting 1 at its ends, so t = 1 gives 1.
            const float k = 7.5625f, d = 2.75f;
            if (t < 1f / d) return k * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d; return k * t * t + 0.984375f;
        }
    }

    public static class Elastic2
    {
        public static float Out(float t) { return ElasticOut(t, 2); }
    }

    public static class Elastic3
    {
        public static float In(float t) { return ElasticIn(t, 3); }
        public static float Out(float t) { return ElasticOut(t, 3); }
    }

    public static class Elastic4
    {
        public static float In(float t) { return ElasticIn(t, 4); }
        public static float Out(float t) { return ElasticOut(t, 4); }
    }

    public static class Elastic5
    {
        public static float Out(float t) { return ElasticOut(t, 5); }
        /// <summary>
        /// Each half runs its curve at double speed and half height, and both give 0.5 at t = 0.5.
        /// </summary>
        public static float InOut(float t) { return t < 0.5f ? ElasticIn(2f * t, 5) / 2f : 0.5f + ElasticOut(2f * t - 1f, 5) / 2f; }
    }
}
