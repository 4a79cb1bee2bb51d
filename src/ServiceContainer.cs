/*
 * Lazily builds one persistent GameObject that survives scene loads, with an EventSystem child,
 * and on demand a screen-space overlay canvas under it. Each accessor calls CheckContainer or
 * CheckCanvas first, so either root is rebuilt if it was destroyed. Components and prefab
 * instances are placed under these roots, so they persist too.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace OBTAVEL {
    /// <summary> Persistent container for service objects and service UI. </summary>
    public static class ServiceContainer {

        static GameObject container;
        static RectTransform canvas_container;

        public static GameObject gameObject {
            get { 
                CheckContainer();
                return container; 
            }
        }

        public static RectTransform canvas {
            get { 
                CheckCanvas();
                return canvas_container; 
            }
        }

        public static T AddComponent<T>() where T : MonoBehaviour {
            CheckContainer();
            return container.AddComponent<T>();
        }

        public static T AddComponentUI<T>() where T : MonoBehaviour {
            CheckCanvas();
            return canvas_container.gameObject.AddComponent<T>();
        }

        public static GameObject Instantiate(GameObject prefab) {
            CheckContainer();
            return Object.Instantiate(prefab, container.transform, false);
        }

        public static GameObject InstantiateUI(GameObject prefab, bool add_beginning = false) {
            CheckCanvas();
            var obj = Object.Instantiate(prefab, canvas_container, false);
            var rt = obj.GetComponent<RectTransform>();
            
            // The clone keeps its local transform, then the prefab's anchoredPosition is copied
            // explicitly; both the prefab and the clone need a RectTransform.
            var source_rt = prefab.GetComponent<RectTransform>();
            rt.anchoredPosition = source_rt.anchoredPosition;
            // The first sibling draws behind later siblings, so this puts the new UI under
            // existing service UI.
            if (add_beginning) rt.SetAsFirstSibling();
            
            return obj;
        }

        static void CheckContainer() {
            // The Unity object test is also false after destruction, so a destroyed container is
            // rebuilt with a new EventSystem.
            if (!container) {
                container = new GameObject("ServiceContainer");
                Object.DontDestroyOnLoad(container);

                var es = new GameObject("EventSystem", typeof(EventSystem));
                es.transform.SetParent(container.transform, false);
                // forceModuleActive keeps this standalone input module active for the service UI.
                es.AddComponent<StandaloneInputModule>().forceModuleActive = true;
            }
        }

        static void CheckCanvas() {
            CheckContainer();

            // CheckContainer runs first so the canvas can be parented to an existing container.
            if (!canvas_container) {
                var canvas_obj = new GameObject("ServiceCanvas");
                canvas_container = canvas_obj.AddComponent<RectTransform>();
                canvas_container.SetParent(container.transform, false);

                var canvas = canvas_obj.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                // short.MaxValue (32767) is the top of the canvas sorting range, so service UI
                // draws over canvases with a lower order.
                canvas.sortingOrder = short.MaxValue;

                var scaler = canvas_obj.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;

                canvas_obj.AddComponent<GraphicRaycaster>();
            }
        }
    }

}
