// Stand-in of the Unity engine: the host side that boots the player and runs its frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Player
	{
		/// <summary>The fixed step of one frame, in seconds.</summary>
		public const float frame_time = 1f / 60f;

		/// <summary>
		/// Runs the [RuntimeInitializeOnLoadMethod] methods of the script assemblies in the output
		/// folder, BeforeSceneLoad ones, then loads scene 0, then AfterSceneLoad ones. An exception
		/// in one is logged and the rest still run.
		/// </summary>
		public static void Boot(params string[] build_scenes)
		{
			SceneManager.build_scenes = build_scenes;
			Application.isPlaying = true;
			var methods = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
				.Select(LoadAssembly).Where(a => a != null && IsScriptAssembly(a) && a != typeof(Player).Assembly)
				.SelectMany(a => a.GetTypes())
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Select(m => (method: m, attribute: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
				.Where(m => m.attribute != null).ToList();
			RunInitializers(methods.Where(m => m.attribute.loadType == RuntimeInitializeLoadType.BeforeSceneLoad).Select(m => m.method));
			SceneManager.LoadScene(build_scenes[0]);
			RunInitializers(methods.Where(m => m.attribute.loadType == RuntimeInitializeLoadType.AfterSceneLoad).Select(m => m.method));
		}

		/// <summary>Advances the world one frame: time, input, Update, Invoke, coroutines, then the end of the frame.</summary>
		public static void Frame()
		{
			Time.Advance(frame_time);
			Input.down = Input.pressed;
			Input.pressed = new System.Collections.Generic.HashSet<KeyCode>();
			SceneManager.RunLoads();
			foreach (GameObject go in GameObject.live.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is Behaviour && ((Behaviour)c).enabled && c.awoken && !c.destroyed && go.activeInHierarchy) Messages.Send(c, "Update");
			Scheduler.RunInvokes();
			Scheduler.RunRoutines(false);
			Scheduler.RunRoutines(true);
		}

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		/// <summary>Makes the key down for the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }

		/// <summary>An assembly of scripts: the engine's own, or one that is built against it.</summary>
		internal static bool IsScriptAssembly(Assembly assembly)
		{
			return assembly == typeof(Player).Assembly || assembly.GetReferencedAssemblies().Any(r => r.Name == typeof(Player).Assembly.GetName().Name);
		}

		static Assembly LoadAssembly(string file)
		{
			try { return Assembly.Load(AssemblyName.GetAssemblyName(file)); }
			catch (Exception) { return null; }
		}

		static void RunInitializers(System.Collections.Generic.IEnumerable<MethodInfo> methods)
		{
			foreach (MethodInfo method in methods)
			{
				try { method.Invoke(null, null); }
				catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
			}
		}
	}
}
