/*
 * Shows a text message on a UI agent built from the "ServiceMessage" prefab, optionally hiding it
 * after a delay, and returns the agent so position, alignment and text can be chained. Hiding only
 * deactivates the GameObject; delayed hides use MonoBehaviour.Invoke by method name, and each Show
 * cancels any pending hide.
 */
using UnityEngine.UI;
using UnityEngine;

namespace OBTAVEL {
    public class ServiceMessage : AgentObject<ServiceMessage> {

        protected new const string prefab_path = "ServiceMessage";
        [SerializeField]
        protected Text message;

        bool is_empty_prefab;

        public static ServiceMessage Show(string message, float duration = 0) {
            // Missing prefab falls back to a plain agent marked empty, so chained calls and Hide
            // do nothing instead of failing; later calls keep returning it.
            if (!(agent && agent.is_empty_prefab) && CheckUIAgent(prefab_path, false)) {
                agent.gameObject.SetActive(true);
                agent.message.text = message;
                agent.CancelInvoke();
                if (duration > 0) agent.HideDelay(duration);
                return agent;
            }

            CheckAgent();
            agent.is_empty_prefab = true;
            return agent;
        }

        public static void Hide(float delay = 0) {
            if (agent && !agent.is_empty_prefab) {
                if (delay > 0) agent.HideDelay(delay);
                else agent.HideMessage();
            }
        }

        protected void HideDelay(float delay) {
            // The string must match HideMessage exactly; Invoke finds the method by name.
            Invoke("HideMessage", delay);
        }

        public void HideMessage() {
            gameObject.SetActive(false);
        }

        public ServiceMessage SetPosition(TextAnchor anchor) {
            if (is_empty_prefab) return this;

            // Maps the nine TextAnchor values, 0 to 8 row by row from upper left, to a normalized
            // point: the column comes from value % 3 and the row from value / 3. MiddleRight (5)
            // gives (1, 0.5); LowerCenter (7) gives (0.5, 0). Pivot and both anchors get the same
            // point, so the panel hugs that side of its parent.
            Vector2 v = new Vector2(((int)anchor % 3) * 0.5f,
            1f - ((int)anchor / 3) * 0.5f);
            
            var cmp = GetComponent<RectTransform>();
            cmp.pivot = v;
            cmp.anchorMax = v;
            cmp.anchorMin = v;

            return this;
        }

        public ServiceMessage SetAlligment(TextAnchor anchor) {
            if (!is_empty_prefab) {
                message.alignment = anchor;
            }
            return this;
        }

        public ServiceMessage SetMessage(string message) {
            if (!is_empty_prefab) {
                this.message.text = message;
            }
            return this;
        }
    }
}
