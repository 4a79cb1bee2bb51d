// Stand-in of the Unity engine: application, time, input, logging, prefs, web requests, maths and
// the renderer parts, which hold their values and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxEditor, WebGLPlayer, WSAPlayerX86 }

	public enum SystemLanguage { English, Russian, German, French, Spanish, Italian, Portuguese, Chinese, Japanese, Korean, Ukrainian, Turkish, Unknown }

	/// <summary>Unity's order: three rows top to bottom, three columns left to right.</summary>
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

	[AttributeUsage(AttributeTargets.Method)]
	public class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeOnLoadMethodAttribute() : this(RuntimeInitializeLoadType.AfterSceneLoad) {}

		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }

		public RuntimeInitializeLoadType loadType { get; private set; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute {}

	public abstract class PropertyAttribute : Attribute {}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) {}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type requiredComponent) {}
	}

	/// <summary>The host (Player) sets the platform, identifier, version and system language.</summary>
	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string identifier { get; set; } = "com.example.game";
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static bool isPlaying { get; internal set; }

		public static bool isEditor
		{
			get { return platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor; }
		}

		public static bool isMobilePlatform
		{
			get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; }
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static bool CanStreamedLevelBeLoaded(string levelName) { return SceneManagement.SceneManager.BuildIndex(levelName) >= 0; }
	}

	/// <summary>Writes to the console; a release player, so isDebugBuild is false.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine(message); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	/// <summary>Each frame advances a fixed step, scaled by timeScale for time and deltaTime.</summary>
	public static class Time
	{
		static double scaled, unscaled;

		public static float timeScale { get; set; } = 1f;
		public static float time { get { return (float)scaled; } }
		public static float unscaledTime { get { return (float)unscaled; } }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			unscaled += step;
			scaled += deltaTime;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Width, height and dpi can be set here, unlike Unity, where Screen only reports them.
		/// </summary>
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static float dpi { get; set; } = 160f;
	}

	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		/// <summary>
		/// Reads only the down set that the host fills, unlike Unity, which reads the input device.
		/// </summary>
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}

	/// <summary>Kept in memory; Save writes them to a file in the output folder that the next run reads.</summary>
	public static class PlayerPrefs
	{
		internal static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		static readonly Dictionary<string, object> prefs = Read();

		static Dictionary<string, object> Read()
		{
			var result = new Dictionary<string, object>();
			if (!File.Exists(file)) return result;
			foreach (JsonProperty p in JsonDocument.Parse(File.ReadAllText(file)).RootElement.EnumerateObject())
				result[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : (object)p.Value.GetInt32();
			return result;
		}

		public static bool HasKey(string key) { return prefs.ContainsKey(key); }

		public static void SetInt(string key, int value) { prefs[key] = value; }

		public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }

		public static void SetString(string key, string value) { prefs[key] = value; }

		public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }

		public static void Save() { File.WriteAllText(file, JsonSerializer.Serialize(prefs)); }
	}

	/// <summary>Fetches http(s) for real, in the background; anything else is read as a file path.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();
		readonly Task<string> task;

		public WWW(string url)
		{
			task = url.StartsWith("http") ? client.GetStringAsync(url) : Task.Run(() => File.ReadAllText(url));
		}

		public bool isDone { get { return task.IsCompleted; } }

		public string text { get { return task.IsCompletedSuccessfully ? task.Result : string.Empty; } }

		public string error { get { return task.IsFaulted ? task.Exception.InnerException.Message : null; } }

		/// <summary>
		/// Empty, so an unfinished request keeps running, unlike Unity, where Dispose aborts the
		/// download.
		/// </summary>
		public void Dispose() {}
	}

	public static class Mathf
	{
		/// <summary>
		/// No clamp to the range 0 to length follows, unlike Unity's Repeat, which clamps its
		/// result.
		/// </summary>
		public static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}

		public static float Max(float a, float b) { return Math.Max(a, b); }

		public static int Max(int a, int b) { return Math.Max(a, b); }

		public static float Min(float a, float b) { return Math.Min(a, b); }

		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		public static float Log(float f, float p) { return (float)Math.Log(f, p); }

		public static float Clamp01(float value) { return Math.Clamp(value, 0f, 1f); }
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static Vector2 operator *(Vector2 v, float d) { return new Vector2(v.x * d, v.y * d); }

		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		/// <summary>
		/// Compares components exactly, unlike Unity, where colours within a small epsilon count as
		/// equal.
		/// </summary>
		public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }

		public static bool operator !=(Color x, Color y) { return !(x == y); }

		public override bool Equals(object other) { return other is Color && this == (Color)other; }

		public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }

		/// <summary>
		/// Prints components unrounded, unlike Unity, which prints each with three decimals.
		/// </summary>
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class GL
	{
		/// <summary>
		/// Empty, so nothing is cleared, unlike Unity, which clears the active render target.
		/// </summary>
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) {}
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;

		/// <summary>
		/// Always false and draws nothing, unlike Unity, which returns true on the frame the button
		/// is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
	}
}
