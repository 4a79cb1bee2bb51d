/*
 * Loads a real scene. The deferred PrepareTransition obscures the screen, ChangeScene fires
 * ScreenObscured and runs the scene offers, and LoadAction then loads the target scene and reveals
 * it before CompleteTransition.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace OBTAVEL.SceneManagement
{
	internal sealed class TransitionHandlerMain : TransitionHandler
	{
		public readonly TransitionMethod transition_type;
		public readonly LoadSceneMode scene_load_mode;

		internal TransitionHandlerMain (float duration, TransitionMethod transition_type, LoadSceneMode scene_load_mode) : base (duration)
		{
			// Default is replaced by the transition method configured in the settings.
			if (transition_type == TransitionMethod.Default)
				transition_type = OBTAVELSettings.settings.transition_method;

			this.transition_type = transition_type;
			this.scene_load_mode = scene_load_mode;

			visible_loading_ui = true;
			handle_loadables = true;
			fade_color = Color.clear;
		}

		protected override void PrepareTransition ()
		{
			// Choose transition type
			switch (transition_type)
			{
				// None skips the fade: it raises the began-to-get-dark event and changes scene
				// right away.
				case TransitionMethod.None:
					ServiceFade.CallEventBeganToGetDark ();
					ChangeScene ();
					break;

				default:
					// Any other method fades to fade_color, which is clear unless set, and changes
					// scene once the fade completes.
					ServiceFade.FadeScreen (1, fade_duration, ChangeScene, fade_color);
					break;
			}
		}

		/// <summary>
		/// After darkening the screen, switch the scene.
		/// </summary>
		private void ChangeScene ()
		{
			// Notify all about screen obscuring (Starts a scene LoadingAction)
			SceneLoaderBase.ScreenObscured();

			//For the Offers, Less Time Interval
			SceneLoaderBase.CheckAllOffers();
		}

		protected override IEnumerator LoadAction ()
		{
			// Start waiting for a new scene.
			if (transition_type == TransitionMethod.Tween && visible_loading_ui)
				ServiceFade.ShowLoadingUI ();

			SceneLoaderBase.ChangeLoadProgress(0.01f);

			// Loadables are drained here only for Tween; with other methods they stay queued.
			if (handle_loadables && transition_type == TransitionMethod.Tween)
				yield return SceneLoaderBase.LoadResourcesAction();

			if (OBTAVELSettings.settings.async_load)
			{
				AsyncOperation a_op = SceneManager.LoadSceneAsync(SceneLoaderBase.GetTargetSceneName(), scene_load_mode);

				// Progress is reported every frame from the async operation until it is done.
				while (!a_op.isDone)
				{
					SceneLoaderBase.ChangeLoadProgress(a_op.progress);
					yield return null;
				}
			}
			else
				SceneManager.LoadScene(SceneLoaderBase.GetTargetSceneName(), scene_load_mode);

			// if SceneManager Not Wait Correctly. Better do it even in sync
			while (!SceneLoaderBase.IsSceneActive (SceneLoaderBase.GetTargetSceneName()))
				yield return null;

			// screen must become transparent
			switch (transition_type)
			{
				// Without a fade, the fully-visible event is raised and the transition ends
				// immediately.
				case TransitionMethod.None:
					ServiceFade.CallEventBecameFullyVisible();
					SceneLoaderBase.CompleteTransition();
					break;

				default:
					if (visible_loading_ui)
						ServiceFade.HideLoadingUI();

					// The fade out is called without a color argument, so fade_color is not passed
					// to it.
					ServiceFade.FadeScreen(0f, fade_duration, SceneLoaderBase.CompleteTransition);
					break;
			}
		}
	}
}
