using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OBTAVEL {

    /// <summary>
    /// Marks a static method to run automatically on load, so that its static class
    /// is initialized regardless of whether any instance of the class has been created.
    /// </summary>
    [AttributeUsage( AttributeTargets.Method )]
    public class AwakeStaticAttribute : RuntimeInitializeOnLoadMethodAttribute {
        /// <summary>
        /// In the editor the method always runs before the first scene loads; in a player only when
        /// before_all is true, otherwise after the scene loads.
        /// </summary>
        public AwakeStaticAttribute(bool before_all = false) : 
            base(Application.isEditor | before_all
                ? RuntimeInitializeLoadType.BeforeSceneLoad
                : RuntimeInitializeLoadType.AfterSceneLoad) {}

        [Obsolete("Moved to AwakeStatic.Done(Type).")]
        public static void Done(Type target) {
            AwakeStatic.Done(target);
        }
    }

    public static class AwakeStatic {
        /// <summary>
        /// Notifies the system that a static method has initialized
        /// </summary>
        /// <param name="target">Target static class</param>
        public static void Done(Type target) {
            // When static awake initialization is off in settings, this throws instead of
            // returning, so the calling initializer stops at this point.
            if (!OBTAVELSettings.settings.static_awake_initialization) {
                throw new SkipAwakeStatic();
            }
        }

        /// <summary>
        /// The overrides give an empty stack trace, source and help link and a fixed message, so
        /// the thrown exception carries only that short text.
        /// </summary>
        internal class SkipAwakeStatic : Exception {
            public override string StackTrace {
                get { return string.Empty; }
            }

            public override string Source {
                get { return string.Empty; }
                set {}
            }

            public override string HelpLink {
                get { return string.Empty; }
                set {}
            }

            public override string Message {
                get { return "by OBTAVEL Settings."; }
            }
        }
    }
}
