/*
 * Schedules an Action after a delay as a coroutine on CoroutineHandler: undestroyable calls run on
 * the persistent agent, others on the scene host that is destroyed with the scene. Unscaled waits
 * compare against Time.unscaledTime every frame, so timeScale changes don't stretch them; scaled
 * waits use WaitForSeconds. The returned Coroutine can be handed to StopDelayedCall to cancel.
 */
using System.Collections;
using UnityEngine;
using System;

namespace OBTAVEL {
    public static class DelayedCallHandler {
        public static Coroutine DelayedCall
            ( Action callback, float t, bool undestroyable = true
            ) {
            if (undestroyable) {
                return CoroutineHandler.Start(WaitAndExecute(callback, t));
            } else {
                return CoroutineHandler.StartOnScene(WaitAndExecute(callback, t));
            }
        }

        static IEnumerator WaitAndExecute(Action callback, float t) {
            // Turns the delay into a deadline: with t = 2 at unscaledTime 10, the loop yields each
            // frame until unscaledTime reaches 12. A delay of 0 or less skips the loop, so the
            // callback runs inside the Start call itself.
            t += Time.unscaledTime;
            while (Time.unscaledTime < t) {
                yield return null;
            }
            
            callback();
        }

        public static Coroutine DelayedCallScaled
            ( Action callback, float t, bool undestroyable = true 
            ) {
            if (undestroyable) {
                return CoroutineHandler.Start(WaitAndExecuteScaled(callback, t));
            } else {
                return CoroutineHandler.StartOnScene(WaitAndExecuteScaled(callback, t));
            }
        }

        static IEnumerator WaitAndExecuteScaled(Action callback, float t) {
            yield return new WaitForSeconds(t);
            callback();
        }

        public static void StopDelayedCall(Coroutine call) {
            CoroutineHandler.Stop(call);
        }

        /// <summary>
        /// Defaults differ from DelayedCall: scaled time and scene-bound unless ignore_time_scale
        /// or undestroyable is set. The receiver only gives the extension call form; the timing
        /// depends on callback and delay alone.
        /// </summary>
        public static Coroutine Invoke
            ( this System.Object empty, Action callback, float delay
            , bool ignore_time_scale = false, bool undestroyable = false
            ) {
            IEnumerator e;
            if (ignore_time_scale) {
                e = WaitAndExecute(callback, delay);
            } else {
                e = WaitAndExecuteScaled(callback, delay);
            }

            if (undestroyable) {
                return CoroutineHandler.Start(e);
            } else {
                return CoroutineHandler.StartOnScene(e);
            }
        }
    }
}
