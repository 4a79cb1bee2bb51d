using UnityEngine;

namespace OBTAVEL {
    /// <summary>
    /// Singleton base for the framework's service components. The agent lives on the persistent
    /// ServiceContainer, or is made from a prefab on its service canvas.
    /// </summary>
    public abstract class AgentObject<T> : MonoBehaviour where T : AgentObject<T> {
        /// <summary> Prefab of the agent in Resources; subclasses hide it with their own. </summary>
        protected const string prefab_path = "";

        protected static T agent;

        /// <summary> Adds the agent to ServiceContainer when there is none. </summary>
        protected static void CheckAgent() {
            if (!agent) {
                agent = ServiceContainer.AddComponent<T>();
            }
        }

        /// <summary>
        /// True when the agent exists or was made from the prefab Resources/prefab_path on the
        /// service canvas; else false, reported when report_missing is set.
        /// </summary>
        protected static bool CheckUIAgent(string prefab_path, bool report_missing = true) {
            if (agent) return true;

            var prefab = Resources.Load<GameObject>(prefab_path);
            if (prefab) {
                GameObject obj = ServiceContainer.InstantiateUI(prefab);
                if (!agent) agent = obj.GetComponent<T>();
                return agent;
            }

            if (report_missing) {
                Debug.LogError(typeof(T).Name + ": prefab Resources/" + prefab_path + " not found.");
            }
            return false;
        }

        /// <summary> A second instance destroys itself; the first becomes the agent. </summary>
        protected void Awake() {
            if (agent && agent != this) {
                Destroy(this);
                return;
            }
            agent = (T)this;
        }
    }
}
