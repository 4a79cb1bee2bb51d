/*
 * Thin wrapper that forwards to NextFrameCall, so queued actions run on its next Update.
 */
using System;

namespace OBTAVEL {
    public static class UnityMainThreadDispatcher {
        public static void Enqueue(Action action) {
            NextFrameCall.Add(action);
        }

        public static bool Contains(Action action) {
            return NextFrameCall.Contains(action);
        }
    }
}
