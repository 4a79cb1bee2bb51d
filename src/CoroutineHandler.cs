/*
 * Runs coroutines from static code on one of two hosts: the persistent agent, reached after
 * CheckAgent, or a lazily created per-scene GameObject carrying ForThisScene. Scene-bound
 * coroutines end with that object when the scene unloads, and its OnDestroy clears the static
 * reference so the next StartOnScene builds a fresh host.
 */
using System.Collections;
using UnityEngine;

namespace OBTAVEL {
    //singleton object, exist on any scene where used CoroutineHandler
    [AddComponentMenu("")]
    public class CoroutineHandler : AgentObject<CoroutineHandler> {
        static ForThisScene coroutinesOnScene;
        
        public static Coroutine Start(IEnumerator routine) {
            CheckAgent();
            return agent.StartCoroutine(routine);
        }

        public static Coroutine StartOnScene(IEnumerator routine) {
            // The Unity object test is also false for a destroyed host, so a stale reference is
            // replaced too.
            if (!coroutinesOnScene) {
                coroutinesOnScene = 
                    new GameObject("CoroutineOnScene").AddComponent<ForThisScene>();
            }

            return coroutinesOnScene.StartCoroutine(routine);
        }
        
        /// <summary>
        /// A Coroutine handle doesn't record its host, so both hosts are asked to stop it; a null
        /// handle is ignored.
        /// </summary>
        public static void Stop(Coroutine coroutine) {
            if (coroutine != null) {
                if (agent) {
                    agent.StopCoroutine(coroutine);
                }
                if (coroutinesOnScene) {
                    coroutinesOnScene.StopCoroutine(coroutine);
                }
            }
        }
        
        /// <summary>
        /// Only scene-bound coroutines are stopped; those started through Start keep running.
        /// </summary>
        public static void StopAllOnScene() {
            if (coroutinesOnScene) {
                coroutinesOnScene.StopAllCoroutines();   
            }
        }
        
        public class ForThisScene : MonoBehaviour {
            void OnDestroy() {
                coroutinesOnScene = null;
            }
        }
    }
}
