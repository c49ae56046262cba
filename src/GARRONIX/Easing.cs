using UnityEngine;

namespace GARRONIX {
    /// <summary>
    /// class Easing
    /// description: easing curves from start to end at t (0 at the start, 1 at the end; t is not
    /// clamped), and the two lines the game tunes its timings with
    /// </summary>
    public static class Easing {

        public static float linear(float start, float end, float t) {
            return start + (end - start) * t;
        }

        public static float easeInSine(float start, float end, float t) {
            return start + (end - start) * (1f - Mathf.Cos(t * Mathf.PI * 0.5f));
        }

        public static float easeOutSine(float start, float end, float t) {
            return start + (end - start) * Mathf.Sin(t * Mathf.PI * 0.5f);
        }

        public static float easeOutQuad(float start, float end, float t) {
            return start + (end - start) * t * (2f - t);
        }

        public static float easeOutExpo(float start, float end, float t) {
            return start + (end - start) * (t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t));
        }

        /// <summary>
        /// Backs up by about 10% of the way before it sets off.
        /// </summary>
        public static float easeInBack(float start, float end, float t) {
            const float s = 1.70158f;
            return start + (end - start) * t * t * ((s + 1f) * t - s);
        }

        /// <summary>
        /// Overshoots the end by about 10% and settles back on it.
        /// </summary>
        public static float easeOutBack(float start, float end, float t) {
            const float s = 1.70158f;
            t -= 1f;
            return start + (end - start) * (t * t * ((s + 1f) * t + s) + 1f);
        }

        /// <summary>
        /// Reaches the end at 36% of the time and bounces three times, each lower.
        /// </summary>
        public static float easeOutBounce(float start, float end, float t) {
            float v;
            if (t < 1f / 2.75f) {
                v = 7.5625f * t * t;
            } else if (t < 2f / 2.75f) {
                t -= 1.5f / 2.75f;
                v = 7.5625f * t * t + 0.75f;
            } else if (t < 2.5f / 2.75f) {
                t -= 2.25f / 2.75f;
                v = 7.5625f * t * t + 0.9375f;
            } else {
                t -= 2.625f / 2.75f;
                v = 7.5625f * t * t + 0.984375f;
            }
            return start + (end - start) * v;
        }

        /// <summary>
        /// The straight way from a to b at t, not clamped.
        /// </summary>
        public static Vector3 NormalLerp(Vector3 a, Vector3 b, float t) {
            return a + (b - a) * t;
        }

        /// <summary>
        /// The value at x on the straight line through (x1, y1) and (x2, y2). Example: through
        /// (10, 3) and (1, 0.45), x = 4 gives 1.3.
        /// </summary>
        public static float ReturenEquation(float x1, float y1, float x2, float y2, float x) {
            return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
        }
    }
}
