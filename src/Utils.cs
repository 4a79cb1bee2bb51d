using System;
using System.Collections;
using UnityEngine;

namespace OBTAVEL {
    public static class Utils {
        /// <summary>
        /// Shows the group's object, moves its alpha to target_alpha over the duration (unscaled
        /// time when ignore_time_scale), hides the object at alpha 0, then calls back.
        /// </summary>
        public static IEnumerator FadeAction(this CanvasGroup group, float target_alpha, float duration,
                                             Action callback, bool ignore_time_scale) {
            group.gameObject.SetActive(true);

            float start_alpha = group.alpha;
            for (float t = 0; t < duration; ) {
                yield return null;
                t += ignore_time_scale ? Time.unscaledDeltaTime : Time.deltaTime;
                group.alpha = start_alpha + (target_alpha - start_alpha) * Mathf.Clamp01(t / duration);
            }
            group.alpha = target_alpha;

            if (target_alpha <= 0f) group.gameObject.SetActive(false);
            if (callback != null) callback();
        }
    }
}
