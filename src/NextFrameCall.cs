/*
 * Queues actions to run on the agent component's next Update. Every queue access is locked, so
 * enqueuing can overlap with the drain. In the editor outside Play mode there is no Update loop,
 * so actions run immediately and Contains reports false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OBTAVEL {
    [AddComponentMenu("")]
    public class NextFrameCall : AgentObject<NextFrameCall> {
        static Queue<Action> _executionQueue = new Queue<Action>(16);

        void Update() {
            // The lock is re-entrant for the same thread, so actions that enqueue more actions
            // while running add to this drain and run in the same frame.
            lock (_executionQueue) {
                while (_executionQueue.Count > 0) {
                    _executionQueue.Dequeue()();
                }
            }
        }

        public static void Add(Action action) {
            if (Application.isEditor && !Application.isPlaying) {
                action();
                return;
            }

            CheckAgent();
            lock (_executionQueue) {
                _executionQueue.Enqueue(action);
            }
        }

        public static void AddOneTimeCall(Action action) {
            if (Application.isEditor && !Application.isPlaying) {
                action();
                return;
            }

            CheckAgent();
            lock (_executionQueue) {
                // Delegate equality treats the same method on the same target as a duplicate, so
                // PlayerPrefs.Save is queued at most once while pending, however often SavePrefs
                // runs.
                if (!_executionQueue.Contains(action)) {
                    _executionQueue.Enqueue(action);
                }
            }
        }

        public static void SavePrefs() {
            AddOneTimeCall(PlayerPrefs.Save);
        }

        public static bool Contains(Action action) {
            if (Application.isEditor && !Application.isPlaying) {
                return false;
            }

            CheckAgent();
            lock (_executionQueue) {
                return _executionQueue.Contains(action);
            }
        }
    }
}
