using System;
using System.Collections.Generic;
using System.IO;
using OBTAVEL.SceneManagement;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The one booted world of the test process: scenes InitScene, Splash, Menu and Game, with
	/// settings made here. Each test starts from the state the last left.
	/// </summary>
	public static class World
	{
		public static readonly List<string> scenes_seen = new List<string>();

		static World()
		{
			File.Delete(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"));
			var settings = OBTAVEL.OBTAVELSettings.settings;
			settings.splash_scenes = new[] { "Splash" };
			settings.languages = new[] { OBTAVEL.Languages.Language.English, OBTAVEL.Languages.Language.Russian };
			settings.first_scene_name = "Menu";
			settings.splash_duration = 1f;
			settings.transition_duration = 0.25f;
			Player.Boot("InitScene", "Splash", "Menu", "Game");
			RunUntil(() => {
				string scene = SceneManager.GetActiveScene().name;
				if (scenes_seen.Count == 0 || scenes_seen[scenes_seen.Count - 1] != scene) scenes_seen.Add(scene);
				return scene == "Menu" && !SceneLoaderBase.IsLoadingLevel();
			});
		}

		public static void Boot() {}

		/// <summary>Runs frames until the condition holds; fails after a minute of frames.</summary>
		public static void RunUntil(Func<bool> condition, int max_frames = 3600)
		{
			for (int i = 0; i < max_frames; i++)
			{
				if (condition()) return;
				Player.Frame();
			}
			Assert.Fail("condition not reached in " + max_frames + " frames");
		}

		/// <summary>Switches scene and runs until the transition has ended.</summary>
		public static void SwitchTo(string scene, TransitionMethod method = TransitionMethod.None)
		{
			Assert.NotNull(SceneLoaderBase.SwitchToScene(scene, method));
			RunUntil(() => !SceneLoaderBase.IsLoadingLevel());
		}

		/// <summary>What the engine logged while the action ran.</summary>
		public static string Logs(Action action)
		{
			TextWriter console = Console.Out;
			var log = new StringWriter();
			Console.SetOut(log);
			try { action(); }
			finally { Console.SetOut(console); }
			return log.ToString();
		}
	}

	/// <summary>Base of the test classes: boots the world before the first test.</summary>
	public abstract class WorldTest
	{
		protected WorldTest() { World.Boot(); }
	}
}
