/*
 * Tests SceneLoaderBase offers and loadables using two fakes. Offer logs each TryShow into a
 * shared list and returns a settable reply. Probe is a LoadableObject whose instruction takes a
 * fixed number of frames and counts how often it ran. The tests drive switches through World and
 * Player and check offer order, suspended scenes, one load per identifier, aborting, progress
 * events and byte strings. SceneLoaderBase is static, so offers and the progress handler are
 * removed in finally blocks to keep them from leaking into other tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OBTAVEL;
using OBTAVEL.SceneManagement;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class OffersLoadablesTests : WorldTest
	{
		/// <summary>
		/// Setting empty makes IsEmpty true, and scene is what OfferScene returns. The priority
		/// decides the order in which offers are tried.
		/// </summary>
		class Offer : ISceneOffer
		{
			public readonly string name;
			public readonly List<string> tried;
			public OfferReply reply = OfferReply.Skipped;
			public bool empty;
			public string scene;
			public Offer(string name, int priority, List<string> tried) { this.name = name; this.priority = priority; this.tried = tried; }
			public int priority { get; set; }
			public OfferReply TryShow(string current_scene, string target_scene) { tried.Add(name); return reply; }
			public bool IsEmpty() { return empty; }
			public HashSet<string> ScenesList() { return null; }
			public string OfferScene() { return scene; }
		}

		/// <summary>
		/// Names a scene that is not in the build. The test expects AddOffer not to keep such an
		/// offer.
		/// </summary>
		class OutOfBuildOffer : Offer
		{
			public OutOfBuildOffer() : base("out", 0, null) { scene = "Nowhere"; }
		}

		[Fact]
		public void OffersAreTriedByPriorityOnEachSwitch()
		{
			World.SwitchTo("Menu");
			var tried = new List<string>();
			var low = new Offer("low", 1, tried);
			var high = new Offer("high", 5, tried);
			var empty = new Offer("empty", 9, tried) { empty = true };
			SceneLoaderBase.AddOffer(low);
			SceneLoaderBase.AddOffer(high);
			SceneLoaderBase.AddOffer(empty);
			SceneLoaderBase.AddOffer(new OutOfBuildOffer());
			Assert.Null(SceneLoaderBase.FindOffer<OutOfBuildOffer>());
			try
			{
				World.SwitchTo("Game");
				// "empty" has the highest priority but is passed over because IsEmpty is true.
				// "high" comes before "low", and both reply Skipped, so the switch is not
				// suspended.
				Assert.Equal(new[] { "high", "low" }, tried);
				Assert.Null(SceneLoaderBase.GetSuspendedSceneName());

				empty.empty = false;
				// Once "high" replies ShownNoAds, "low" is not tried. The switch to Menu is then
				// recorded as suspended.
				high.reply = OfferReply.ShownNoAds;
				World.SwitchTo("Menu");
				Assert.Equal(new[] { "high", "low", "high" }, tried);
				Assert.Equal("Menu", SceneLoaderBase.GetSuspendedSceneName());
				Assert.Equal("Menu", SceneLoaderBase.GetCurrentSceneName());

				SceneLoaderBase.RemoveOffer(high);
				World.SwitchTo("Game");
				Assert.Equal("low", tried.Last());
			}
			finally
			{
				// Removes every Offer still registered, whatever the test body reached.
				SceneLoaderBase.RemoveOffers<Offer>();
			}
			Assert.Null(SceneLoaderBase.FindOffer<Offer>());
		}

		class Probe : LoadableObject
		{
			public int runs;
			readonly int frames;
			float done;

			public Probe(string identifier, int frames, long length = 0) : base(identifier)
			{
				this.frames = frames;
				// content_length is the byte total used by GetProgressBytesString.
				content_length = length;
			}

			public override float progress { get { return done; } }

			protected override IEnumerator GetInstruction()
			{
				runs++;
				// Progress rises by 1/frames per frame. With frames = 3 it goes 0, 0.33, 0.67, and
				// the third increment brings it to about 1, ending the loop after three yields.
				for (done = 0; done < 1; done += 1f / frames) yield return null;
			}
		}

		[Fact]
		public void LoadAsyncStartsOneLoadPerIdentifierAndCanBeAborted()
		{
			var first = new Probe("same", 3);
			var second = new Probe("same", 3);
			first.LoadAsync();
			// second shares the identifier "same", so its LoadAsync starts nothing and its runs
			// stays 0.
			second.LoadAsync();
			World.RunUntil(() => first.isDone);
			Assert.Equal(1, first.runs);
			Assert.Equal(0, second.runs);

			var aborted = new Probe("aborted", 100);
			aborted.LoadAsync();
			Player.RunFrames(2);
			// Aborting by identifier ends the load at once. isDone becomes true and progress stays
			// frozen at its value when aborted.
			LoadableObject.AbortLoad("aborted");
			float progress = aborted.progress;
			Player.RunFrames(5);
			Assert.True(aborted.isDone);
			Assert.Equal(progress, aborted.progress);
		}

		[Fact]
		public void LoadablesLoadInTweenTransitionsForTheirScenes()
		{
			World.SwitchTo("Menu");
			var preloaded = new Probe("preloaded", 3);
			preloaded.Preload();
			new Probe("preloaded too", 3).Preload();
			var for_game = new Probe("for game", 3).SetNecessaryFor(new HashSet<string> { "Game" });
			// SetNecessaryAll followed by ClearNecessaryAll leaves it needed by no scene, so the
			// Game switch does not load it.
			var cleared = new Probe("cleared", 3).SetNecessaryAll().ClearNecessaryAll();
			var progress = new List<float>();
			var while_loading = new List<float>();
			// while_loading keeps only the progress values reported during preloaded's single,
			// still unfinished run.
			Action<float> on_progress = p => { progress.Add(p); if (preloaded.runs == 1 && !preloaded.isDone) while_loading.Add(p); };
			SceneLoaderBase.OnLoadProgressChange += on_progress;
			try
			{
				World.SwitchTo("Splash", TransitionMethod.Tween);
				Assert.True(preloaded.isDone);
				Assert.Equal(3, while_loading.Count);
				Assert.True(while_loading.Last() > while_loading.First());
				Assert.False(for_game.isDone);
				Assert.True(progress.Count >= 3);
				// Apart from the first report, progress never decreases during the switch.
				Assert.Equal(progress.Skip(1).OrderBy(p => p), progress.Skip(1));
				Assert.True(progress.Last() > 0);

				SceneLoaderBase.SwitchToScene("Game", TransitionMethod.Tween);
				bool joined = false;
				// Created while the Game switch is running. It joins that load and must finish
				// before IsLoadingLevel turns false.
				var any_scene = new LoadableObject.LoadableEnumerator(Frames(() => joined = true), "any scene").SetNecessaryAll();
				Assert.Same(any_scene, SceneLoaderBase.FindLoadable<LoadableObject.LoadableEnumerator>());
				World.RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
				Assert.True(joined && for_game.isDone);
				Assert.False(((LoadableObject)cleared).isDone);

				((Probe)for_game).SetAllowLoadAgain();
				for_game.Preload();
				World.SwitchTo("Menu", TransitionMethod.Tween);
				Assert.Equal(2, ((Probe)for_game).runs);
			}
			finally
			{
				SceneLoaderBase.OnLoadProgressChange -= on_progress;
			}
		}

		static IEnumerator Frames(Action done)
		{
			yield return null;
			done();
		}

		[Fact]
		public void SceneLoaderKeepsOneLoadablePerIdentifier()
		{
			var first = new Probe("listed", 1);
			SceneLoaderBase.AddLoadable(first);
			// A second loadable with the same identifier is ignored, so FindLoadable still returns
			// the first.
			SceneLoaderBase.AddLoadable(new Probe("listed", 1));
			Assert.Same(first, SceneLoaderBase.FindLoadable<Probe>());
			SceneLoaderBase.RemoveLoadable(first);
			Assert.Null(SceneLoaderBase.FindLoadable<Probe>());
			Assert.True(first.isDone);
		}

		[Fact]
		public void BytesAreShownInTheirUnit()
		{
			Assert.Equal("0/2 Kb", new Probe("bytes", 1, 2048).GetProgressBytesString());
			Assert.Equal(string.Empty, new Probe("no size", 1).GetProgressBytesString());
			// The unit appears to follow the total. 768/1024 = 0.75 and 1500/1024 ≈ 1.4648, shown
			// as 1.46 Kb. Totals under 1024 stay in bytes, and 1<<20 and 3<<20 give 1 and 3 Mb.
			Assert.Equal("0.75/1.46 Kb", LoadableObject.BytesToString(768, 1500));
			Assert.Equal("5/10 b", LoadableObject.BytesToString(5, 10));
			Assert.Equal("1/3 Mb", LoadableObject.BytesToString(1 << 20, 3 << 20));
		}
	}
}
