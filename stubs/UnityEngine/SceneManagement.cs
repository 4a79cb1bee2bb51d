// Stand-in of the Unity engine: scenes of the build list given at boot. A scene holds no content;
// loading one in Single mode destroys the root objects that DontDestroyOnLoad did not keep.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }

		public string name { get; }
		public int buildIndex { get; }
	}

	public static class SceneManager
	{
		internal static string[] build_scenes = new string[0];
		static Scene active = new Scene("", -1);
		static readonly List<(AsyncOperation op, string name, LoadSceneMode mode)> loading = new List<(AsyncOperation, string, LoadSceneMode)>();

		internal static int BuildIndex(string name) { return Array.IndexOf(build_scenes, name); }

		public static Scene GetActiveScene() { return active; }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			int index = BuildIndex(sceneName);
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
				foreach (GameObject go in GameObject.live.ToArray())
					if (go.transform.parent == null && !go.keep) Object.Destroy(go);
			active = new Scene(sceneName, index);
		}

		/// <summary>Reaches progress 0.9 on the next frame and loads the scene on the one after.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			loading.Add((op, sceneName, mode));
			return op;
		}

		internal static void RunLoads()
		{
			foreach (var load in loading.ToArray())
			{
				if (load.op.progress < 0.9f) { load.op.progress = 0.9f; continue; }
				loading.Remove(load);
				LoadScene(load.name, load.mode);
				load.op.progress = 1f;
				load.op.isDone = true;
			}
		}
	}
}
