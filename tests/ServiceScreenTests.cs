/*
 * Tests the service screens placed under ServiceContainer.canvas. It checks the fade screen and
 * its receivers, the Loading UI shown during a tween switch, ServiceMessage showing, hiding and
 * layout, prefab instantiation, and the byte-progress message in each language. Screen finds each
 * element by its path under the canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using OBTAVEL;
using OBTAVEL.SceneManagement;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	public class ServiceScreenTests : WorldTest
	{
		public class Receiver : IFadeCallbackReceiver
		{
			/// <summary>
			/// Counts each fade callback so the tests can check how often it fired.
			/// </summary>
			public int dark, visible;
			public void OnScreenBeganToGetDark() { dark++; }
			public void OnScreenBecameFullyVisible() { visible++; }
		}

		static Transform Screen(string path) { return ServiceContainer.canvas.Find(path); }

		[Fact]
		public void FadeScreenDarkensAndClearsOverItsDuration()
		{
			World.SwitchTo("Menu");
			var receiver = new Receiver();
			ServiceFade.AddReceiver(receiver);
			// Adding the same receiver twice keeps one registration, so "began to get dark" is
			// counted once.
			ServiceFade.AddReceiver(receiver);
			Assert.Same(receiver, ServiceFade.FindReceiver<Receiver>());
			bool dark = false, clear = false;
			// The dark event fires when the fade starts. After 15 frames alpha is about halfway,
			// and the callback runs once alpha reaches 1, with the given color on the Graphic.
			ServiceFade.FadeScreen(1f, 0.5f, () => dark = true, Color.white);
			Assert.Equal(1, receiver.dark);
			Player.RunFrames(15);
			var group = Screen("FadeScreen").GetComponent<CanvasGroup>();
			Assert.InRange(group.alpha, 0.4f, 0.6f);
			Assert.Equal(Color.white, group.GetComponent<Graphic>().color);
			World.RunUntil(() => dark);
			Assert.Equal(1f, group.alpha);

			// Clearing the screen fires the "fully visible" event, puts the color back to black
			// and deactivates the fade object.
			ServiceFade.SceneTransition(true, () => clear = true, 0.25f);
			World.RunUntil(() => clear);
			Assert.Equal(1, receiver.visible);
			Assert.Equal(Color.black, group.GetComponent<Graphic>().color);
			Assert.False(group.gameObject.activeSelf);

			// Removing by type and then by instance leaves no receiver, so the manual dark event
			// leaves the count at 1.
			ServiceFade.RemoveReceiver<Receiver>();
			Assert.Null(ServiceFade.FindReceiver<Receiver>());
			ServiceFade.AddReceiver(receiver);
			ServiceFade.RemoveReceiver(receiver);
			ServiceFade.CallEventBeganToGetDark();
			Assert.Equal(1, receiver.dark);
		}

		[Fact]
		public void TweenSwitchTakesTheFadeAndShowsTheLoadingUI()
		{
			World.SwitchTo("Menu");
			var loading_shown = new List<bool>();
			// The enumerator records whether the Loading child is active while the loadable runs
			// during the switch.
			new LoadableObject.LoadableEnumerator(Watch(() => loading_shown.Add(Screen("FadeScreen/Loading").gameObject.activeSelf)), "loading ui").Preload();
			float start = Time.time;
			World.SwitchTo("Game", TransitionMethod.Tween);
			// A tween switch takes at least two transition durations, one to darken and one to
			// clear.
			Assert.True(Time.time - start >= 2 * OBTAVELSettings.settings.transition_duration);
			Assert.Equal(new[] { true }, loading_shown);
			Assert.False(Screen("FadeScreen/Loading").gameObject.activeSelf);
		}

		static IEnumerator Watch(Action action)
		{
			action();
			yield return null;
		}

		[Fact]
		public void ServiceMessageShowsAndHidesItsText()
		{
			ServiceMessage message = ServiceMessage.Show("Hello", 0.5f);
			Text text = message.transform.Find("Text").GetComponent<Text>();
			Assert.Same(ServiceContainer.canvas, message.transform.parent);
			Assert.Equal("Hello", text.text);
			Player.RunFrames(20);
			// Showing again while visible keeps the same message and restarts its hide timer. It
			// is still visible at 40 frames and hidden by 55.
			ServiceMessage.Show("Again", 0.5f);
			Player.RunFrames(20);
			Assert.True(message.gameObject.activeSelf);
			Player.RunFrames(15);
			Assert.False(message.gameObject.activeSelf);

			// SetPosition(MiddleRight) moves the pivot and anchors to (1, 0.5), while SetAlligment
			// only changes the text alignment.
			ServiceMessage.Show("Later").SetPosition(TextAnchor.MiddleRight).SetAlligment(TextAnchor.UpperRight).SetMessage("Set");
			var rect = message.GetComponent<RectTransform>();
			Assert.Equal(new Vector2(1f, 0.5f), rect.pivot);
			Assert.Equal(new Vector2(1f, 0.5f), rect.anchorMin);
			Assert.Equal(TextAnchor.UpperRight, text.alignment);
			Assert.Equal("Set", text.text);
			// Hide waits out the given duration: still active after 10 frames, inactive after 20.
			ServiceMessage.Hide(0.25f);
			Player.RunFrames(10);
			Assert.True(message.gameObject.activeSelf);
			Player.RunFrames(10);
			Assert.False(message.gameObject.activeSelf);
		}

		[Fact]
		public void ServiceContainerInstantiatesPrefabs()
		{
			// The prefab is a JSON description of a GameObject whose components and field values
			// are applied on load.
			File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Probe.prefab"),
				"{\"name\":\"Probe\",\"components\":[{\"type\":\"RectTransform\",\"fields\":{\"anchoredPosition\":{\"x\":10,\"y\":20}}},{\"type\":\"Text\",\"fields\":{\"text\":\"probe\"}}]}");
			var prefab = Resources.Load<GameObject>("Probe");
			GameObject service = ServiceContainer.Instantiate(prefab);
			// With true, the UI copy is expected as the canvas's first child, while Instantiate
			// parents its copy to the container itself.
			GameObject ui = ServiceContainer.InstantiateUI(prefab, true);
			Assert.Same(ServiceContainer.gameObject.transform, service.transform.parent);
			Assert.Same(ui.transform, ServiceContainer.canvas.GetChild(0));
			Assert.Equal(new Vector2(10, 20), ui.GetComponent<RectTransform>().anchoredPosition);
			Assert.Equal("probe", ui.GetComponent<Text>().text);
			UnityEngine.Object.Destroy(service);
			UnityEngine.Object.Destroy(ui);
		}

		[Fact]
		public void ServiceMessageWithoutItsPrefabKeepsAnEmptyAgent()
		{
			string prefab = Path.Combine(AppContext.BaseDirectory, "Resources", "ServiceMessage.prefab");
			// Show is called once, and its object destroyed, before the prefab file is moved away.
			// Later Show calls, which cannot load the prefab, then return one shared empty agent.
			UnityEngine.Object.Destroy(ServiceMessage.Show("").gameObject);
			File.Move(prefab, prefab + ".off");
			ServiceMessage empty = null;
			try
			{
				empty = ServiceMessage.Show("first");
				Assert.Same(empty, ServiceMessage.Show("second").SetMessage("set"));
				ServiceMessage.Hide();
			}
			finally
			{
				// Puts the prefab back even if an assertion fails.
				File.Move(prefab + ".off", prefab);
				UnityEngine.Object.Destroy(empty);
			}
		}

		class SizedLoadable : LoadableObject
		{
			/// <summary>
			/// Progress goes 0.25, 0.5, 0.75, 1 over four frames, so with 2048 bytes the last
			/// report is "2/2 Kb".
			/// </summary>
			float done;
			public SizedLoadable(string identifier, long length) : base(identifier) { content_length = length; }
			public override float progress { get { return done; } }

			protected override IEnumerator GetInstruction()
			{
				for (int i = 1; i <= 4; i++)
				{
					done = i / 4f;
					yield return null;
				}
			}
		}

		[Theory]
		[InlineData(Languages.Language.English, "2/2 Kb Please wait, the update is downloading.")]
		[InlineData(Languages.Language.Russian, "2/2 Kb Пожалуйста, подождите, скачивается обновление.")]
		public void LoadableShowsItsByteProgress(Languages.Language language, string last_message)
		{
			World.SwitchTo("Menu");
			// The saved language picks the wait text and is set back to English in finally.
			Languages.SaveSetting(language);
			new SizedLoadable("sized " + language, 2048).Preload();
			try
			{
				World.SwitchTo("Game", TransitionMethod.Tween);
			}
			finally
			{
				Languages.SaveSetting(Languages.Language.English);
			}
			// After the switch the message is hidden, but its text keeps the last progress line.
			Assert.Equal(last_message, Screen("ServiceMessage/Text").GetComponent<Text>().text);
			Assert.False(Screen("ServiceMessage").gameObject.activeSelf);
		}
	}
}
