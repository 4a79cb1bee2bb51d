/*
 * Runs a transition that loads no scene. The deferred PrepareTransition fades the screen in, and
 * ScreenGotObscured fires ScreenObscured and then either shows an interstitial or starts
 * LoadAction directly. LoadAction drains loadables, runs the callback, and fades back out into
 * CompleteTransition.
 */
using UnityEngine;
using System;
using System.Collections;

namespace OBTAVEL.SceneManagement
{
	internal sealed class SimulationTransitionHandler : TransitionHandler
	{
		public readonly bool need_show_ads;
		private readonly Action OnScreenChanged;

		/// <summary>
		/// Fades to fade_color (black unless set), runs OnScreenChanged while the screen is hidden,
		/// then fades back. No scene is loaded.
		/// </summary>
		internal SimulationTransitionHandler(Action OnScreenChanged, bool show_ads, float override_duration): base(override_duration)
		{
			this.OnScreenChanged = OnScreenChanged;
			this.need_show_ads = show_ads;

			visible_loading_ui = false;
			handle_loadables = true;
			fade_color = Color.black;
		}

		protected override void PrepareTransition ()
		{
			ServiceFade.FadeScreen(1, fade_duration, ScreenGotObscured, fade_color);
		}

		private void ScreenGotObscured()
		{
			SceneLoaderBase.ScreenObscured ();

			// With ads, LoadAction starts only when an ad-closed event reaches
			// SceneLoaderBase.ContinueSwitchSceneAfterAd.
			if (need_show_ads)
				ManagerGoogle.ShowInterstitial();
			else
				ContinueSwitchSceneAfterAd ();
		}

		protected override IEnumerator LoadAction ()
		{
			bool resources_loading = handle_loadables && SceneLoaderBase.IsResourcesAreWaiting();

			// Start waiting for a new scene. On background
			if (resources_loading)
			{
				if (visible_loading_ui)
					ServiceFade.ShowLoadingUI();

				yield return SceneLoaderBase.LoadResourcesAction();
			}

			// A throwing callback is logged, so the fade back and CompleteTransition still happen.
			try
			{
				if (OnScreenChanged != null)
					OnScreenChanged ();
			}
			catch (Exception e)
			{ Debug.LogError("SceneLoader: OnScreenChanged Error: " + e); }

			if (resources_loading && visible_loading_ui)
				ServiceFade.HideLoadingUI();

			ServiceFade.FadeScreen(0f, fade_duration, SceneLoaderBase.CompleteTransition, fade_color);
		}
	}
}
