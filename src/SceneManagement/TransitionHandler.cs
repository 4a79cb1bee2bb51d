/*
 * Base for transitions. The constructor resolves the fade duration and queues PrepareTransition
 * for the next frame, the subclass obscures the screen, and ContinueSwitchSceneAfterAd starts
 * LoadAction as a coroutine.
 */
using System.Collections;
using UnityEngine;

namespace OBTAVEL.SceneManagement
{
	public abstract class TransitionHandler
	{
		#region check from SceneLoader class properties
		public readonly float fade_duration;

		public bool visible_loading_ui;
		public bool handle_loadables;
		public Color fade_color;
		#endregion

		// Internal
		private bool need_start_load = true;

		protected abstract IEnumerator LoadAction ();
		protected abstract void PrepareTransition ();

		protected internal TransitionHandler (float duration)
		{
			// A negative duration, such as the -1 default, means the duration taken from the
			// settings.
			if (duration < 0f)
				fade_duration = OBTAVELSettings.settings.transition_duration;
			else
				fade_duration = duration;

			NextFrameCall.Add(PrepareTransition);
		}

		internal void ContinueSwitchSceneAfterAd ()
		{
			// need_start_load makes repeated calls, for example from both ad-closed events, start
			// LoadAction only once.
			if (need_start_load)
			{
				need_start_load = false;
				CoroutineHandler.Start (LoadAction());
			}
		}

		/// <summary>
		/// Shows the loading UI during transition if not called during transition.
		/// </summary>
		public TransitionHandler VisibleLoading (bool visible_loading_ui)
		{
			this.visible_loading_ui = visible_loading_ui;
			return this;
		}

		public TransitionHandler FadeColor (Color fade_color)
		{
			this.fade_color = fade_color;
			return this;
		}

		/// <summary>
		/// false -> SceneLoader.TransitionType {None/Tween}
		/// </summary>
		public TransitionHandler HandleILoadable (bool handle_all_resources)
		{
			this.handle_loadables = handle_all_resources;
			return this;
		}
	}
}
