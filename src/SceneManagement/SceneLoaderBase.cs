/*
 * Static coordinator for scene transitions. SwitchToScene or SimulateTransition creates a
 * TransitionHandler and stores it in transition_handler, and that field alone marks a transition
 * as running until CompleteTransition clears it. Handlers call back into ScreenObscured,
 * CheckAllOffers, LoadResourcesAction and ChangeLoadProgress. CheckAllOffers either resumes
 * loading at once or leaves that to the ad-closed events, which reach the current handler through
 * ContinueSwitchSceneAfterAd. Scene offers are found lazily by reflection and tried in priority
 * order. Loadables are queued by identifier and drained during a transition. When the active scene
 * is the reserved initial scene, StaticAwake starts the splash sequence.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace OBTAVEL.SceneManagement
{
	/// <summary>
	/// Marks ISceneOffer classes that InitializeSceneOffers creates through their parameterless
	/// constructor; a marked class that does not implement ISceneOffer makes the cast there throw.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class InitializeSceneOfferAttribute : System.Attribute { }

	public class SceneLoaderBase
	{
		#region Constants (Reserved Scene Names)
		/// <summary>
		///  Reserved for the initial load scene.
		///  It should be the first in the build settings.
		///  </summary>
		public const string zero_scene = "InitScene";
		/// <summary>
		/// Reserved for the setter of the NULL scene.
		/// </summary>
		public const string none_scene = "None";
		#endregion
		#region SceneLoader Settings Read-Only Properties
		/// <summary>
		/// These properties read the settings on every access, so a change to the settings applies
		/// on the next read.
		/// </summary>
		public static bool async_load { get { return OBTAVELSettings.settings.async_load; } }
		public static string[] splash_scenes { get { return OBTAVELSettings.settings.splash_scenes; } }
		public static string first_scene { get { return OBTAVELSettings.settings.first_scene_name; } }
		public static float splash_duration { get { return OBTAVELSettings.settings.splash_duration; } }
		public static float transition_duration { get { return OBTAVELSettings.settings.transition_duration; } }
		public static TransitionMethod transition_method { get { return OBTAVELSettings.settings.transition_method; } }
		#endregion
		#region Screen Transition Handling
		/// <summary>
		/// Occurs when screen was obscured (before scene load). Usually should be used only in TransitionType.Tween.
		/// </summary>
		public static event Action OnScreenObscured;
		public static event Action<float> OnLoadProgressChange;

		/// <summary>
		/// Read from the settings once, when the class is first initialized; SwitchToScene
		/// overwrites it on every accepted transition.
		/// </summary>
		private static string _target_scene = first_scene;

		/// <summary>
		/// Non-null exactly while a transition runs: IsLoadingLevel tests it and CompleteTransition
		/// resets it.
		/// </summary>
		public static TransitionHandler transition_handler { get; private set; }
		#endregion
		#region Scene Offering Handling
		/// <summary>
		/// Null until first needed; AddOffer, FindOffer and CheckAllOffers build it by reflection
		/// on first access.
		/// </summary>
		private static List<ISceneOffer> offers_list;
		/// <summary>
		/// CheckAllOffers sets this to the target scene when an offer was shown without ads, and to
		/// null otherwise.
		/// </summary>
		static string suspended_scene;
		#endregion
		#region Loadable Resources Handling
		private static List<ILoadable> loadable_list = new List<ILoadable> ();
		#endregion
		#region After Scene, after built-in scenes.
		[AwakeStatic]
		public static void StaticAwake ()
		{
			AwakeStatic.Done (typeof(SceneLoaderBase));

			// Both ad-closed events resume a pending scene load; when no transition is running,
			// they do nothing.
			ManagerGoogle.OnInterstitialClosed += ContinueSwitchSceneAfterAd;
			ManagerGoogle.OnRewardedClosed += ContinueSwitchSceneAfterAd;

			if (GetCurrentSceneName() == zero_scene)
			{
				//# Solves some Application.backgroundLoadingPriority bugs (on start Resources)
				GL.Clear (false, true, Color.black);

				// The splash sequence starts only when the active scene is the reserved initial
				// scene.
				LoadSplash ();
			}
		}

		internal static void ScreenObscured ()
		{
			// Subscriber exceptions are logged instead of thrown, so a failing listener cannot
			// stop the transition that called this.
			try
			{
				if (OnScreenObscured != null)
					OnScreenObscured ();
			}
			catch (Exception e)
			{ Debug.LogError("SceneLoader: OnScreenObscured Error: " + e); }
		}

		internal static void CompleteTransition ()
		{
			// Clearing the handler ends the transition: IsLoadingLevel becomes false and the next
			// SwitchToScene or SimulateTransition is accepted.
			transition_handler = null;
		}

		internal static void ChangeLoadProgress(float percent)
		{
			try
			{
				if (OnLoadProgressChange != null)
					OnLoadProgressChange(percent);
			}
			catch (Exception e)
			{ Debug.LogError("SceneLoader: OnLoadProgressChange Error: " + e); }
		}
		#endregion

		#region Scene Information getters

		private static void ContinueSwitchSceneAfterAd()
		{
			// Ad events that arrive with no transition running are ignored, and the handler starts
			// its LoadAction at most once.
			if (IsLoadingLevel())
				transition_handler.ContinueSwitchSceneAfterAd();
		}

		/// <summary>
		/// Determines whether the scene is loaded (Not Supported in Unity 5.3+). Use IsSceneActive instead.
		/// </summary>
		/// <returns><c>true</c> if this instance is scene loaded the specified scene_name; otherwise, <c>false</c>.</returns>
		[Obsolete ("Deprecated. Use IsSceneActive instead", true)]
		public static bool IsSceneLoaded(string scene_name) { return false; }

		public static bool IsSceneActive(string scene_name)
		{
			Scene active_scene = SceneManager.GetActiveScene ();

			// The match ignores case. "None", in any case, also counts as active while the scene
			// at build index 0 is the active one.
			return active_scene.name.Equals (scene_name, StringComparison.OrdinalIgnoreCase)
				|| (active_scene.buildIndex == 0 && none_scene.Equals (scene_name, StringComparison.OrdinalIgnoreCase));
		}

		public static string GetCurrentSceneName() { return SceneManager.GetActiveScene().name; }
		[Obsolete ("Renamed to GetCurrentSceneName()")]
		public static string GetStringCurrentScene() { return SceneManager.GetActiveScene().name; }

		public static string GetSuspendedSceneName() { return suspended_scene; }

		public static void SetTargetScene(string scene) { _target_scene = scene; }
		public static string GetTargetSceneName() { return _target_scene; }
		#endregion
		#region Process sequence
		public static bool IsLoadingLevel()
		{ return transition_handler != null; }

		/// <summary>
		/// The main method for transition between scenes.
		/// </summary>
		/// <returns>false if another transition is running already.</returns>
		public static TransitionHandler SwitchToScene (string target_scene, TransitionMethod transition_type = TransitionMethod.Default, float fade_duration = -1, LoadSceneMode scene_load_mode = LoadSceneMode.Single)
		{
			if (!IsLoadingLevel ()) // Проверяем, не идет ли уже загрузка
			{
				// Fix null scene name bug
				if (string.IsNullOrEmpty(target_scene))
				{
					Debug.LogError ("SceneLoader: Switch to Null scene is impossible!");
					return null;
				}

				SetTargetScene (target_scene);
				// The handler's constructor defers PrepareTransition to the next frame, so
				// VisibleLoading, FadeColor or HandleILoadable called on the returned handler in
				// the same frame still take effect.
				transition_handler = new TransitionHandlerMain (fade_duration, transition_type, scene_load_mode);
			}
			else
				Debug.LogError ("SceneLoader: There is still a transition to the scene, so the next transition is impossible!");

			// Returns the new handler, null for an empty name, or the handler already running when
			// the request is refused.
			return transition_handler;
		}

		/// <summary>
		/// Starts the emulating screen changing (Without scene loading). For example: Save Game during gameplay.
		/// </summary>
		/// <param name="on_screen_obscured">Payload for obscured moment.</param>
		/// <param name="show_interstitial">Show interstitial ad on screen change.</param>
		/// <param name="override_duration">Override screen fade duration from <see cref="OBTAVELSettings"/>.</param>
		public static TransitionHandler SimulateTransition (System.Action on_screen_obscured, bool show_interstitial = true, float override_duration = -1f)
		{
			if (!IsLoadingLevel ()) // Проверяем, не идет ли уже загрузка
				transition_handler = new SimulationTransitionHandler (on_screen_obscured, show_interstitial, override_duration);
			else
				Debug.LogError ("SceneLoader: There is still a transition to the scene, so the next transition is impossible!");

			// As in SwitchToScene, a refused call returns the handler that is already running.
			return transition_handler;
		}

		[Obsolete ("Use extension method CanvasGroup.FadeAction", true)]
		public static void SceneTransition(bool open, System.Action callback, CanvasGroup fade_image, float fadeTime, bool use_tween = false) {}
		#endregion
		#region Splash sequence
		public static void LoadSplash()
		{
			CoroutineHandler.Start(SplashSequence());
		}

		private static IEnumerator SplashSequence()
		{
			yield return new WaitForEndOfFrame();

			for (int i = 0; i < splash_scenes.Length; i++)
			{
				// The wait counts from the switch call, so it includes the fade and load time of
				// that splash. A transition that outlasts it is waited for, so the next switch is
				// not refused.
				SwitchToScene(splash_scenes[i], TransitionMethod.Default, -1, LoadSceneMode.Single);
				yield return new WaitForSeconds(splash_duration);
				while (IsLoadingLevel())
					yield return null;
			}

			// Runs after the last splash, or at once when splash_scenes is empty; this switch is
			// not waited for.
			SwitchToScene(first_scene, TransitionMethod.Default, -1, LoadSceneMode.Single);
		}
		#endregion

		#region Offering process
		public static void AddOffer (ISceneOffer offer)
		{
			// An offer that names a scene missing from the build is dropped without a message; an
			// empty scene name passes.
			if (!string.IsNullOrEmpty(offer.OfferScene()) && !Application.CanStreamedLevelBeLoaded (offer.OfferScene()))
				return;

			if (offers_list == null)
				InitializeSceneOffers ();

			// Adding the same instance twice is ignored.
			if (!offers_list.Contains (offer))
				offers_list.Add (offer);
		}

		public static void RemoveOffer (ISceneOffer offer)
		{
			if (offers_list != null)
				offers_list.Remove (offer);
		}

		public static void RemoveOffers <T> () where T : ISceneOffer
		{
			if (offers_list == null)
				return;

			// Walks backwards so that RemoveAt does not shift entries that have not been checked
			// yet.
			for (int i = offers_list.Count - 1; i >= 0; i--)
				if (offers_list[i] is T)
					offers_list.RemoveAt (i);
		}

		public static T FindOffer <T> () where T : ISceneOffer
		{
			if (offers_list == null)
				InitializeSceneOffers ();
			
			for (int i = 0; i < offers_list.Count; i++)
				if (offers_list[i] is T)
					return (T)offers_list[i];

			// Returns default(T) when no offer of that type is registered.
			return default(T);
		}

		static void InitializeSceneOffers ()
		{
			offers_list = new List<ISceneOffer> (4);

			// Only the assembly named Assembly-CSharp is scanned, which is where Unity compiles
			// project scripts by default.
			Assembly game_assembly = AppDomain.CurrentDomain.Load ("Assembly-CSharp");
			InitializeSceneOffers (game_assembly);
		}

		static void InitializeSceneOffers(Assembly assembly)
		{
			Type attr_type = typeof (InitializeSceneOfferAttribute);
			Type[] types = assembly.GetTypes ();
			for (int i = 0; i < types.Length; i++)
				if (types[i].GetCustomAttributes (attr_type, false).Length > 0)
				{
					ISceneOffer so = (ISceneOffer)Activator.CreateInstance(types[i]);

					string offer_scene = so.OfferScene();
					// An offer is kept when it has no scene, names the reserved none scene, or
					// names a scene in the build; otherwise it is dropped, with an error logged
					// only in the editor.
					if (string.IsNullOrEmpty(offer_scene) || offer_scene == none_scene || Application.CanStreamedLevelBeLoaded(offer_scene))
						offers_list.Add(so);
					else if (Application.isEditor)
						Debug.LogError("SceneLoader: Initialize Scene Offer " + (so.GetType().Name) + " are skipped bacause scene " + so.OfferScene() + " not found in build");
				}
		}

		internal static OfferReply CheckAllOffers ()
		{
			if (offers_list == null)
				InitializeSceneOffers ();

			if (offers_list.Count > 0)
			{
				// The list is sorted ascending by priority and walked from the end, so the highest
				// priority is tried first. For example, priorities 1, 5, 3 become 1, 3, 5, and the
				// offer with 5 is asked first.
				offers_list.Sort (SortByPriority);

				string current_scene = GetCurrentSceneName ();
				string target_scene = _target_scene;

				// Empty offers are removed as they are reached; the reverse walk keeps RemoveAt
				// from skipping entries. Any reply other than the two handled below moves on to
				// the next offer.
				for (int i = offers_list.Count -1; i >= 0; i--)
					if (offers_list[i].IsEmpty())
						offers_list.RemoveAt (i);
					else
					{
						OfferReply reply = offers_list[i].TryShow (current_scene, target_scene);
						switch (reply)
						{
							// The offer was shown without ads: the target scene is remembered as
							// suspended and loading resumes immediately.
							case OfferReply.ShownNoAds:
								suspended_scene = target_scene;
								ContinueSwitchSceneAfterAd ();
								return OfferReply.ShownNoAds;

							// Ads are showing: loading resumes only when an ad-closed event
							// reaches ContinueSwitchSceneAfterAd.
							case OfferReply.ShowWithAds:
								suspended_scene = null;
								return OfferReply.ShowWithAds;
						}
					}
			}

			// Reached when the list is empty or no offer gave one of the two shown replies.
			suspended_scene = null;
			ContinueSwitchSceneAfterAd ();
			return OfferReply.Skipped;
		}

		static int SortByPriority(ISceneOffer x, ISceneOffer y)
		{
			return x.priority.CompareTo (y.priority);
		}
		#endregion

		#region Loadables Handling
		public static void AddLoadable (ILoadable loadable)
		{
			// Duplicates are detected by identifier, not by reference, so the first loadable
			// registered under an identifier is the one kept.
			for (int i = 0; i < loadable_list.Count; i++)
				if (loadable_list[i].identifier == loadable.identifier)
					return;

			loadable_list.Add (loadable);
		}

		public static void RemoveLoadable (ILoadable loadable)
		{
			// Null or already finished loadables are ignored.
			if (loadable == null || loadable.isDone)
				return;

			RemoveLoadable (loadable.identifier);
		}

		public static void RemoveLoadable (string identifier)
		{
			if (string.IsNullOrEmpty(identifier))
				return;

			for (int i = 0; i < loadable_list.Count; i++)
				if (identifier == loadable_list[i].identifier)
				{
					// Only the first entry with the identifier is disposed. During a transition it
					// is disposed but stays in the list until the list is cleared, for example at
					// the end of LoadResourcesAction.
					loadable_list[i].Dispose ();

					if (!IsLoadingLevel ())
						loadable_list.RemoveAt (i);

					return;
				}
		}

		public static T FindLoadable<T> () where T : ILoadable
		{
			for (int i = 0; i < loadable_list.Count; i++)
				if (loadable_list[i] is T)
					return (T)loadable_list[i];

			return default(T);
		}

		public static bool IsResourcesAreWaiting()
		{
			// Counts every registered entry, whether or not it has finished.
			return loadable_list.Count > 0;
		}

		internal static IEnumerator LoadResourcesAction ()
		{
			if (IsResourcesAreWaiting())
			{
				string loading_message = null;
				ServiceMessage service_mes = null;
				float load_percent = 0;

				for (int i = 0; i < loadable_list.Count; i++)
				{
					ILoadable loadable = loadable_list[i];
					// Each loadable owns an equal share of the range 0 to 1. With 4 loadables,
					// index 2 starts at 0.5, and at progress 0.5 it targets 0.5 + 0.5/4 = 0.625.
					float done_percent = i * (1f / loadable_list.Count);

					// Nested IEnumerator yields run inline on this stack. An IEnumerator yielded
					// by the loadable is pushed and stepped here without yielding a frame, while
					// any other value is yielded to the outer coroutine runner. A finished
					// enumerator is popped so its parent resumes.
					Stack<IEnumerator> instructions = new Stack<IEnumerator>(1);
					instructions.Push(loadable.GetEnumerator());

					while (instructions.Count>0)
					{
						IEnumerator action = instructions.Peek();
						if (action.MoveNext())
						{
							float put_percent = done_percent + (loadable.progress / loadable_list.Count);
							// MoveTowards lets the reported progress rise by at most 1 per second
							// of frame time, which smooths sudden jumps.
							load_percent = Mathf.MoveTowards(load_percent, put_percent, Time.deltaTime);

							SceneLoaderBase.ChangeLoadProgress(load_percent);

							object current_action = action.Current;
							if (current_action is IEnumerator)
								instructions.Push((IEnumerator)current_action);
							else
								yield return current_action;

							// The download message is created the first time a non-empty byte
							// string appears, and after that it is only updated.
							string sizes = loadable.GetProgressBytesString();
							if (!string.IsNullOrEmpty(sizes))
							{
								if (service_mes == null)
									service_mes = CreateUpdateMessage(out loading_message);

								service_mes.SetMessage(sizes + loading_message);
							}
						}
						else
							instructions.Pop();
					}
				}

				// Hides the message only if one was created.
				if (service_mes)
					ServiceMessage.Hide(0);

				// Every entry, finished or not, is removed once all loadables have run.
				loadable_list.Clear();
			}
		}
		#endregion

		#region Network Error Handling
		private static ServiceMessage CreateUpdateMessage(out string message)
		{
			// The message is Russian when that is the current language and English otherwise. The
			// text is also returned through message so that the caller can append it after the
			// byte sizes.
			if (Languages.GetLanguage () == Languages.Language.Russian)
				message = " Пожалуйста, подождите, скачивается обновление.";
			else
				message = " Please wait, the update is downloading.";

			ServiceMessage mes = ServiceMessage.Show(message, 0);
			mes.SetPosition(TextAnchor.LowerCenter);
			mes.SetAlligment(TextAnchor.UpperRight);

			return mes;
		}
		#endregion
	}
}
