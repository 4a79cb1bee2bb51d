/*
 * Base for anything loaded by a coroutine, either on demand or during a scene load through
 * SceneLoaderBase. Subclasses supply GetInstruction and progress; GetEnumerator wraps the
 * instruction, setting is_prepared on start and isDone on finish, so a second enumeration just
 * waits for the first. LoadAsync runs it on the persistent CoroutineHandler and tracks it in a
 * static list keyed by identifier, which prevents duplicate loads and lets AbortLoad stop it.
 * SetNecessaryFor either queues the object for a pending scene load or registers it as an
 * ISceneOffer, whose TryShow queues it when a matching transition comes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBTAVEL.SceneManagement;
using UnityEngine;

namespace OBTAVEL
{
    public abstract class LoadableObject : ILoadable, IEnumerable, IDisposable, ISceneOffer
    {
        public string identifier {get; protected set;}
        /// <summary>
        /// Set by a finished enumeration or by Dispose; AbortLoad relies on the latter to release
        /// anything waiting on it.
        /// </summary>
        public bool isDone { get; private set; }

        protected bool is_prepared;
        protected Coroutine async_load_coroutine;
        protected HashSet<string> necessary_for_scenes;
        /// <summary>
        /// Objects currently loading through LoadAsync; duplicates are judged by identifier, not by
        /// reference.
        /// </summary>
        private static List<LoadableObject> async_load_objects = new List<LoadableObject>();
 
        public LoadableObject(string identifier) {
            this.identifier = identifier;
        }

        /// <summary>
        /// Adds our data for downloading on scene loading.
        /// </summary>
        public LoadableObject Preload() {
            SceneLoaderBase.AddLoadable(this);
            return this;
        }

        /// <summary>
        /// Load the object immediately for later use.
        /// </summary>
        public LoadableObject LoadAsync() {
            // Returns without a second coroutine if this object has started or finished, or if any
            // in-flight object has the same identifier.
            if (isDone || is_prepared) return this;

            for (int i = 0; i < async_load_objects.Count; i++) { 
                if (async_load_objects[i].identifier == identifier) return this;
            }
                
            async_load_objects.Add(this);
            async_load_coroutine = CoroutineHandler.Start(GetEnumerator());
            return this;
        }

        protected long content_length = 0;

        public abstract float progress { get; }

        public string GetProgressBytesString() {
            if (content_length == 0) return string.Empty;

            // Progress in [0, 1] scales the total: content_length 2048 at progress 0.5 gives 1024,
            // shown as "1/2 Kb".
            long current = (long)(content_length * progress);
            return BytesToString(current, content_length);
        }

        protected abstract IEnumerator GetInstruction();
        public IEnumerator GetEnumerator() {
            // A later enumeration, such as the scene loader's after LoadAsync has started, only
            // waits for isDone, so the instruction runs once until SetAllowLoadAgain clears
            // is_prepared.
            if (is_prepared) {
                while (!isDone) yield return null;
                yield break;
            }

            isDone = false;
            is_prepared = true;

            // Yielding the nested IEnumerator makes Unity run it as a nested coroutine and resume
            // here when it ends.
            yield return GetInstruction();

            isDone = true;

            // Drops the first tracked entry with this identifier, so a later LoadAsync with the
            // same identifier may start again.
            for (int i = 0; i < async_load_objects.Count; i++) {
                if (async_load_objects[i].identifier == identifier) {
                    async_load_objects.RemoveAt(i);
                    break;
                }
            }
        }

        public static void AbortLoad(string identifier) {
            if (string.IsNullOrEmpty(identifier)) return;
            
            for (int i = 0; i < async_load_objects.Count; i++) {
                if (async_load_objects[i].identifier == identifier) {
                    // Dispose sets isDone before the coroutine is stopped, so any enumeration
                    // waiting on isDone ends instead of waiting forever.
                    async_load_objects[i].Dispose();
                    
                    CoroutineHandler.Stop(async_load_objects[i].async_load_coroutine);
                    async_load_objects[i].async_load_coroutine = null;
                    
                    async_load_objects.RemoveAt(i);
                    break;
                }
            }
            
            // Runs even when no async load was tracked, so a queued scene load is also withdrawn.
            SceneLoaderBase.RemoveLoadable(identifier);
        }

        /// <summary>
        /// Only a fresh run of GetEnumerator repeats the instruction; LoadAsync still returns early
        /// while isDone is true.
        /// </summary>
        public void SetAllowLoadAgain() {
            is_prepared = false;
        }

        public virtual void Dispose() {
            isDone = true;
        }

        /// <summary>
        /// Loads the container when loading any scene
        /// </summary>
        public LoadableObject SetNecessaryAll() {
            // An empty set means any scene: SetNecessaryFor and TryShow both treat Count == 0 as
            // matching every target.
            return SetNecessaryFor(new HashSet<string>());
        }
        
        public LoadableObject SetNecessaryFor(HashSet<string> necessary_for_scenes) {
            if (isDone) { return this; }

            // If a load of a different scene is pending and matches, the object is queued for it
            // now and any earlier offer registration is withdrawn. Otherwise it registers as an
            // offer only while the field is still null, then keeps the new scene set for later
            // transitions.
            string next_scene = SceneLoaderBase.GetTargetSceneName();
            if (next_scene != SceneLoaderBase.GetCurrentSceneName()) {
                if (necessary_for_scenes.Count == 0 
                 || necessary_for_scenes.Contains(next_scene))
                {
                    SceneLoaderBase.AddLoadable(this);
                    if (this.necessary_for_scenes != null) {
                        SceneLoaderBase.RemoveOffer(this);    
                    }
                    this.necessary_for_scenes = necessary_for_scenes;
                    return this;
                }
            }
            
            if (this.necessary_for_scenes == null) {
                SceneLoaderBase.AddOffer(this);
            }
            this.necessary_for_scenes = necessary_for_scenes;

            return this;
        }

        public LoadableObject ClearNecessaryAll() {
            if (!isDone) {
                SceneLoaderBase.RemoveOffer(this);
                necessary_for_scenes = null;
            }
            return this;
        }

        int ISceneOffer.priority { get { return 0; } }
        /// <summary>
        /// Empty once the object has loaded or is no longer tied to any scenes.
        /// </summary>
        bool ISceneOffer.IsEmpty() {
            return isDone || necessary_for_scenes == null;
        }

        /// <summary>
        /// Never takes over the transition: it queues itself for loading when the target differs
        /// from the current scene and matches the set, then always reports Skipped.
        /// </summary>
        OfferReply ISceneOffer.TryShow(string current_scene, string target_scene) {
            if (necessary_for_scenes != null) {
                if (current_scene != target_scene
                 && (necessary_for_scenes.Count == 0 
                  || necessary_for_scenes.Contains(target_scene)))
                {
                    SceneLoaderBase.AddLoadable(this);
                }
            }

            return OfferReply.Skipped;
        }

        HashSet<string> ISceneOffer.ScenesList() {
            return necessary_for_scenes;
        }

        string ISceneOffer.OfferScene() {
            return null;
        }
        public class LoadableEnumerator : LoadableObject
        {
            IEnumerator instruction;

            public LoadableEnumerator(IEnumerator instruction, string identifier) : base(identifier) {
                this.instruction = instruction;
            }

            public override float progress {
                // With no real measure, progress is a sawtooth over game time that climbs from 0
                // toward 1 each second.
                get { return Mathf.Repeat(Time.time, 1f); }
            }

            protected override IEnumerator GetInstruction() {
                return instruction;
            }
        }

        public static string BytesToString(long current, long total) {
            // place is the power of 1024 at or below total: 1,572,864 bytes gives a log of about
            // 2.06, place 2, so both values are divided by 1,048,576 and rounded to two decimals,
            // "…/1.5 Mb".
            var place = Mathf.Max(0, Mathf.FloorToInt(Mathf.Log(total, 1024)));
            double num = System.Math.Pow(1024, place);
            double progressNum = System.Math.Round(current / num, 2);
            double totalNum = System.Math.Round(total / num, 2);

            return string.Format("{0}/{1} {2}"
                , progressNum
                , totalNum
                , (place == 0) ? "b" :
                  (place == 1) ? "Kb" :
                  (place == 2) ? "Mb" :
                  (place == 3) ? "Gb" : "b");
        }
    }
}
