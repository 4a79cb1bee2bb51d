/*
 * Checks the core runtime helpers against the World and Player harness. It covers scene switching
 * and its events, simulated transitions, coroutine and delayed-call scheduling, next-frame queues,
 * key listening, the persistent service container and the static-initializer switch. Frames
 * advance only through Player.Frame or RunFrames, so counts taken before and after a frame show
 * when work runs. Static settings and the time scale are put back in finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBTAVEL;
using OBTAVEL.ADS;
using OBTAVEL.SceneManagement;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	public class CoreTests : WorldTest
	{
		[Fact]
		public void StartRunsTheSplashSequenceToTheFirstScene()
		{
			// By the time a test begins, the world is expected to have visited InitScene, Splash
			// and Menu in this order.
			Assert.Equal(new[] { "InitScene", "Splash", "Menu" }, World.scenes_seen);

			// A splash shorter than its own transition still ends on the first scene.
			World.SwitchTo("Game");
			// The finally puts back 1, the value the other tests expect.
			OBTAVELSettings.settings.splash_duration = 0.1f;
			try
			{
				SceneLoaderBase.LoadSplash();
				// RunUntil stops only once Menu is active and no load is pending.
				World.RunUntil(() => SceneLoaderBase.IsSceneActive("Menu") && !SceneLoaderBase.IsLoadingLevel());
			}
			finally { OBTAVELSettings.settings.splash_duration = 1f; }
		}

		/// <summary>
		/// Covers Tween with both load modes and None with a synchronous load. Each is expected to
		/// obscure the screen exactly once and to report some load progress.
		/// </summary>
		[Theory]
		[InlineData(TransitionMethod.Tween, false)]
		[InlineData(TransitionMethod.Tween, true)]
		[InlineData(TransitionMethod.None, false)]
		public void SwitchToSceneLoadsTheScene(TransitionMethod method, bool async_load)
		{
			World.SwitchTo("Menu");
			OBTAVELSettings.settings.async_load = async_load;
			int obscured = 0;
			var progress = new List<float>();
			Action on_obscured = () => obscured++;
			Action<float> on_progress = progress.Add;
			SceneLoaderBase.OnScreenObscured += on_obscured;
			SceneLoaderBase.OnLoadProgressChange += on_progress;
			try
			{
				World.SwitchTo("Game", method);
			}
			finally
			{
				SceneLoaderBase.OnScreenObscured -= on_obscured;
				SceneLoaderBase.OnLoadProgressChange -= on_progress;
				OBTAVELSettings.settings.async_load = false;
			}
			Assert.Equal(1, obscured);
			Assert.NotEmpty(progress);
			Assert.True(SceneLoaderBase.IsSceneActive("Game"));
			Assert.Equal("Game", SceneLoaderBase.GetCurrentSceneName());
			Assert.False(SceneLoaderBase.IsLoadingLevel());
		}

		[Fact]
		public void SwitchToSceneRefusesASecondTransitionAndAnEmptyName()
		{
			World.SwitchTo("Menu");
			// An empty name is refused with null and a log line.
			string logs = World.Logs(() => Assert.Null(SceneLoaderBase.SwitchToScene("")));
			Assert.Contains("Switch to Null scene is impossible", logs);

			// While a tweened transition runs, a second request gets the same handler back and a
			// log line, and the first transition still ends on Game.
			TransitionHandler first = SceneLoaderBase.SwitchToScene("Game", TransitionMethod.Tween);
			logs = World.Logs(() => Assert.Same(first, SceneLoaderBase.SwitchToScene("Splash")));
			Assert.Contains("next transition is impossible", logs);
			World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
			Assert.Equal("Game", SceneLoaderBase.GetCurrentSceneName());
		}

		[Fact]
		public void SimulateTransitionRunsThePayloadWhileTheScreenIsDark()
		{
			World.SwitchTo("Menu");
			bool ran = false;
			// The payload runs in the middle of the transition, while IsLoadingLevel is true, and
			// the scene stays Menu.
			SceneLoaderBase.SimulateTransition(() => {
				ran = true;
				Assert.True(SceneLoaderBase.IsLoadingLevel());
			});
			World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
			Assert.True(ran);
			Assert.Equal("Menu", SceneLoaderBase.GetCurrentSceneName());
		}

		[Fact]
		public void CoroutineHandlerRunsStopsAndDropsSceneRoutines()
		{
			World.SwitchTo("Menu");
			int persistent = 0, on_scene = 0, stopped = 0;
			// Count steps once when started and once per frame. After one frame, persistent and
			// on_scene are 2, while the routine stopped right after its start stays at 1.
			CoroutineHandler.Start(Count(() => persistent++));
			CoroutineHandler.StartOnScene(Count(() => on_scene++));
			CoroutineHandler.Stop(CoroutineHandler.Start(Count(() => stopped++)));
			Player.Frame();
			Assert.Equal(2, persistent);
			Assert.Equal(2, on_scene);
			Assert.Equal(1, stopped);

			// A scene switch ends routines started with StartOnScene but not those started with
			// Start.
			World.SwitchTo("Game");
			int after_switch = on_scene;
			Player.Frame();
			Assert.Equal(after_switch, on_scene);

			// StopAllOnScene stops the new routine after its first step, so on_scene grows by 1
			// while persistent still gains one per frame.
			CoroutineHandler.StartOnScene(Count(() => on_scene++));
			CoroutineHandler.StopAllOnScene();
			int before = persistent;
			Player.Frame();
			Assert.Equal(after_switch + 1, on_scene);
			Assert.Equal(before + 1, persistent);
		}

		/// <summary>
		/// Calls step, then yields null to wait one frame, with no end of its own; only a stop ends
		/// it.
		/// </summary>
		static IEnumerator Count(Action step)
		{
			while (true)
			{
				step();
				yield return null;
			}
		}

		[Fact]
		public void DelayedCallsFollowTheirClocks()
		{
			bool unscaled = false, scaled = false, stopped = false, invoked = false;
			// With timeScale 0 the scaled clock stands still, so in 12 frames only the unscaled
			// call and Invoke with true as its third argument fire. The scaled call fires only
			// after timeScale is back to 1.
			Time.timeScale = 0f;
			try
			{
				DelayedCallHandler.DelayedCall(() => unscaled = true, 0.1f);
				DelayedCallHandler.DelayedCallScaled(() => scaled = true, 0.1f);
				DelayedCallHandler.StopDelayedCall(DelayedCallHandler.DelayedCall(() => stopped = true, 0.1f));
				this.Invoke(() => invoked = true, 0.1f, true);
				Player.RunFrames(12);
				Assert.True(unscaled);
				Assert.True(invoked);
				Assert.False(scaled);
			}
			finally
			{
				Time.timeScale = 1f;
			}
			Player.RunFrames(12);
			Assert.True(scaled);
			// The call cancelled through StopDelayedCall never fires, even across both rounds of
			// frames.
			Assert.False(stopped);
		}

		[Fact]
		public void NextFrameCallRunsActionsOnTheNextFrame()
		{
			int calls = 0;
			Action once = () => calls++;
			// Add runs once, the one-time call queued twice runs once, and the enqueued action
			// adds 10, so the frame gives 1 + 1 + 10 = 12.
			NextFrameCall.Add(() => calls++);
			NextFrameCall.AddOneTimeCall(once);
			NextFrameCall.AddOneTimeCall(once);
			UnityMainThreadDispatcher.Enqueue(() => calls += 10);
			Assert.True(NextFrameCall.Contains(once));
			// A fresh lambda is a new delegate, so Contains finds nothing for it.
			Assert.False(UnityMainThreadDispatcher.Contains(() => {}));
			Assert.Equal(0, calls);
			Player.Frame();
			Assert.Equal(12, calls);
			Assert.False(NextFrameCall.Contains(once));

			PlayerPrefs.SetInt("CoreTests:Saved", 7);
			// After the next frame, the saved key is found in the PlayerPrefs.json file that the
			// stub writes.
			NextFrameCall.SavePrefs();
			Player.Frame();
			Assert.Contains("CoreTests:Saved", System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json")));
		}

		[Fact]
		public void KeyListenerReportsListenedKeys()
		{
			var pressed = new List<KeyCode>();
			Action<KeyCode> on_key = pressed.Add;
			KeyListener.OnKeyPressed += on_key;
			KeyListener.AddKey(KeyCode.Space);
			// Escape is reported although it was never added. Space is reported only between
			// AddKey and RemoveKey.
			Player.PressKey(KeyCode.Escape);
			Player.Frame();
			Player.PressKey(KeyCode.Space);
			Player.Frame();
			KeyListener.RemoveKey(KeyCode.Space);
			Player.PressKey(KeyCode.Space);
			Player.Frame();
			KeyListener.OnKeyPressed -= on_key;
			Assert.Equal(new[] { KeyCode.Escape, KeyCode.Space }, pressed);
		}

		[Fact]
		public void ServiceContainerIsOnePersistentContainer()
		{
			GameObject container = ServiceContainer.gameObject;
			RectTransform canvas = ServiceContainer.canvas;
			Assert.NotNull(container.transform.Find("EventSystem").GetComponent<EventSystem>());
			Assert.Same(container.transform, canvas.parent);
			// 32767 is Int16.MaxValue, the top of Unity's sorting order range, so this canvas
			// draws over the others.
			Assert.Equal(32767, canvas.GetComponent<Canvas>().sortingOrder);

			// Components added to the container and to its canvas are expected to outlive two
			// scene switches.
			var on_container = ServiceContainer.AddComponent<ProbeBehaviour>();
			var on_canvas = ServiceContainer.AddComponentUI<ProbeBehaviour>();
			World.SwitchTo("Game");
			World.SwitchTo("Menu");
			Assert.Same(container, ServiceContainer.gameObject);
			Assert.True(on_container && on_canvas);
			Assert.Same(canvas.gameObject, on_canvas.gameObject);
			// The container persists across tests, so the probes are destroyed here.
			UnityEngine.Object.Destroy(on_container);
			UnityEngine.Object.Destroy(on_canvas);
		}

		public class ProbeBehaviour : MonoBehaviour {}

		[Fact]
		public void AwakeStaticDoneStopsInitializersWhenTurnedOff()
		{
			AwakeStatic.Done(typeof(CoreTests));
			OBTAVELSettings.settings.static_awake_initialization = false;
			try
			{
				// With static_awake_initialization off, StaticAwake is expected to throw with
				// exactly this message.
				var e = Assert.ThrowsAny<Exception>(() => AdEventsListener.StaticAwake());
				Assert.Equal("by OBTAVEL Settings.", e.Message);
			}
			finally
			{
				OBTAVELSettings.settings.static_awake_initialization = true;
			}
		}
	}
}
