/*
 * Drives a full-screen fade overlay, a UI agent built from the "FadeScreen" prefab, and tells
 * registered IFadeCallbackReceiver objects when the screen starts to go dark or becomes fully
 * visible. FadeScreen calls CheckUIAgent; when it returns true, FadeAction runs a CanvasGroup fade
 * on the persistent CoroutineHandler, and otherwise the receiver events and the callback fire at
 * once. The overlay's child objects double as loading UI that ShowLoadingUI and HideLoadingUI
 * switch on and off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace OBTAVEL {
    [RequireComponent(typeof(Graphic))]
    [RequireComponent(typeof(CanvasGroup))]
    public class ServiceFade : AgentObject<ServiceFade> {
        /// <summary>
        /// Hides the base constant; each CheckUIAgent call in this class passes this value
        /// explicitly.
        /// </summary>
        protected new const string prefab_path = "FadeScreen";

        CanvasGroup fade_group;

        GameObject[] children;

        Graphic background;
        Color default_color;

        protected void Awake() {
            // A second instance removes only this component, not its GameObject, leaving the first
            // instance as the agent.
            if (agent) {
                Destroy(this);
                return;
            }

            agent = this;

            // Children are captured once here as the loading UI; children added later aren't
            // toggled.
            children = new GameObject[transform.childCount];
            for (int i = 0; i < children.Length; ++i) {
                children[i] = transform.GetChild(i).gameObject;
            }

            fade_group = GetComponent<CanvasGroup>();
            background = GetComponent<Graphic>();
            default_color = background.color;
            // The overlay starts inactive.
            gameObject.SetActive(false);
        }

        #region FADEABLE_CALLBACK
        /// <summary>
        /// Receivers stay registered until removed; AddReceiver skips one that is already listed.
        /// </summary>
        static List<IFadeCallbackReceiver> fade_receivers = new List<IFadeCallbackReceiver>();

        public static void CallEventBeganToGetDark() {
            for (int i = 0; i < fade_receivers.Count; ++i) {
                fade_receivers[i].OnScreenBeganToGetDark();
            }
        }
        public static void CallEventBecameFullyVisible() {
            for (int i = 0; i < fade_receivers.Count; ++i) {
                fade_receivers[i].OnScreenBecameFullyVisible();
            }
        }
        public static void AddReceiver(IFadeCallbackReceiver receiver) {
            if (!fade_receivers.Contains(receiver)) {
                fade_receivers.Add(receiver);
            }
        }
        public static void RemoveReceiver(IFadeCallbackReceiver receiver) {
            // Removes only the first matching entry.
            fade_receivers.Remove(receiver);
        }
        /// <summary>
        /// Walks backwards so RemoveAt doesn't skip the element after a removed one.
        /// </summary>
        public static void RemoveReceiver<T>() where T: IFadeCallbackReceiver {
            for (int i = fade_receivers.Count-1; i >= 0; --i) {
                if (fade_receivers[i] is T) {
                    fade_receivers.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Returns the first receiver of type T, or default(T), null for reference types, when none
        /// matches.
        /// </summary>
        public static T FindReceiver<T>() where T: IFadeCallbackReceiver {
            for (int i = 0; i < fade_receivers.Count; ++i) {
                if (fade_receivers[i] is T) return (T)fade_receivers[i];
            }
            return default(T);
        }
        #endregion

        #region FADE_SCREEN
        public static void FadeScreen(float target_alpha, float duration, Action callback) {
            // Color.clear means "keep the prefab's own color"; FadeAction swaps it for
            // default_color.
            FadeScreen(target_alpha, duration, callback, Color.clear);
        }

        public static void FadeScreen(
            float target_alpha, float duration, Action callback, 
            Color background_color) {
        
            if (CheckUIAgent(prefab_path)) {
                agent.FadeAction(target_alpha
                    , duration, callback, background_color);
            } else {
                // Without an overlay the events fire only near the ends: above 0.99 counts as
                // dark, below 0.1 as visible, values in between fire neither, and the callback
                // runs at once.
                if (target_alpha > 0.99f) CallEventBeganToGetDark();
                else if (target_alpha < 0.1f) CallEventBecameFullyVisible();

                if (callback != null) callback.Invoke();
            }
        }
        
        /// <summary> Scene fading (to black) </summary>
        /// <param name="callback"> Call this method when screen invisible (fade out) / fully black (fade in) </param>
        /// <param name="open"> Show screen by fading in / fade screen out </param>
        public static void SceneTransition(bool open, Action callback, float fade_time) {
            // Opening fades to alpha 0 so the scene shows; closing fades to 1 so it is covered;
            // both use the default background color.
            FadeScreen( open ? 0f : 1f,
                        fade_time,
                        callback );
        }

        /// <summary> Scene fading (to black) </summary>
        /// <param name="callback"> Call this method when screen invisible (fade out) / fully black (fade in) </param>
        /// <param name="open"> Show screen by fading in / fade screen out </param>
        [Obsolete("Now use extension method for CanvasGroup.FadeAction", true)]
        public static void SceneTransition(bool open, 
        Action callback, CanvasGroup fade_group, float fade_time) {
        }
        #endregion

        #region FADE_TO_BLACK
        protected void FadeAction(float target_alpha, float duration,
        Action callback, Color background_color) {

            background.color = 
                background_color == Color.clear
                ? default_color : background_color;

            // The dark event fires before the fade starts; the visible event is appended to the
            // callback, so it runs after the caller's action, or alone when callback is null.
            if (target_alpha > 0.9f) CallEventBeganToGetDark();
            else if(target_alpha < 0.1f) callback += CallEventBecameFullyVisible;

            CoroutineHandler.Start( Utils.FadeAction
                                  ( fade_group, target_alpha, duration, callback, true ));
        }
        #endregion

        #region FADE_LOADING_UI
        /// <summary> Show loading UI </summary>
        public static void ShowLoadingUI() {
            if (CheckUIAgent(prefab_path)) {
                // Activates every child captured in Awake; does nothing when CheckUIAgent returns
                // false.
                for (int i = 0; i < agent.children.Length; ++i) {
                    agent.children[i].SetActive(true);
                }
            }
        }
        /// <summary> Hide loading UI </summary>
        public static void HideLoadingUI() {
            if (CheckUIAgent(prefab_path)) {
                for (int i = 0; i < agent.children.Length; ++i) {
                    agent.children[i].SetActive(false);
                }
            }
        }
        #endregion
    }
}
