// Stand-in of the Unity engine: Resources, read from the Resources/ folder of the output folder, and
// JsonUtility. A TextAsset is a file of any extension, an AudioClip a file named like the clip, a
// ScriptableObject a JSON file of its fields and a GameObject a JSON prefab:
// {"name", "active", "components": [{"type", "fields": {...}}], "children": [...]}, where a field
// that holds a component gives the path of the child ("" for the object itself) whose component it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
		static readonly Dictionary<string, Type> component_types = new Dictionary<string, Type>();

		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(root, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
			return file == null ? null : (T)Make(typeof(T), file);
		}

		/// <summary>Every file in the folder and below it, as assets of the type.</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			string dir = Path.Combine(root, path);
			if (!Directory.Exists(dir)) return new T[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f).Select(f => (T)Make(typeof(T), f)).ToArray();
		}

		static Object Make(Type type, string file)
		{
			Object asset;
			if (type == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
			else if (type == typeof(GameObject)) asset = Build(JsonDocument.Parse(File.ReadAllText(file)).RootElement, null, new List<Action>());
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = (Object)JsonUtility.Fill(ScriptableObject.CreateInstance(type), JsonDocument.Parse(File.ReadAllText(file)).RootElement);
			else asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileNameWithoutExtension(file);
			return asset;
		}

		/// <summary>Builds a prefab as an asset tree, which is not woken; component fields are set once the tree stands.</summary>
		static GameObject Build(JsonElement json, Transform parent, List<Action> links)
		{
			var go = new GameObject(json.GetProperty("name").GetString(), true);
			JsonElement value;
			if (json.TryGetProperty("active", out value)) go.active_self = value.GetBoolean();
			if (parent != null) go.transform.Attach(parent, -1);
			foreach (JsonElement entry in json.GetProperty("components").EnumerateArray())
			{
				Type type = ComponentType(entry.GetProperty("type").GetString());
				Component c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
				if (!entry.TryGetProperty("fields", out value)) continue;
				foreach (FieldInfo f in JsonUtility.Serialized(type))
				{
					JsonElement field;
					if (!value.TryGetProperty(f.Name, out field)) continue;
					if (typeof(Component).IsAssignableFrom(f.FieldType))
					{
						string child = field.GetString();
						links.Add(() => f.SetValue(c, go.transform.root.Find(child).gameObject.GetComponent(f.FieldType)));
					}
					else f.SetValue(c, JsonUtility.Read(f.FieldType, field));
				}
			}
			if (json.TryGetProperty("children", out value))
				foreach (JsonElement child in value.EnumerateArray()) Build(child, go.transform, links);
			if (parent == null) links.ForEach(link => link());
			return go;
		}

		static Type ComponentType(string name)
		{
			Type type;
			if (!component_types.TryGetValue(name, out type))
				component_types[name] = type = AppDomain.CurrentDomain.GetAssemblies()
					.Where(Player.IsScriptAssembly).SelectMany(a => a.GetTypes())
					.First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
			return type;
		}
	}

	/// <summary>Reads the serialized fields (public or [SerializeField]) of objects from JSON; enums by number or name.</summary>
	public static class JsonUtility
	{
		public static T FromJson<T>(string json) { return (T)Read(typeof(T), JsonDocument.Parse(json).RootElement); }

		internal static IEnumerable<FieldInfo> Serialized(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized) yield return f;
		}

		internal static object Read(Type type, JsonElement json)
		{
			if (json.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return json.GetString();
			if (type == typeof(bool)) return json.GetBoolean();
			if (type.IsEnum) return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive) return Convert.ChangeType(json.GetDouble(), type);
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), json.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in json.EnumerateArray()) array.SetValue(Read(type.GetElementType(), item), i++);
				return array;
			}
			return Fill(Activator.CreateInstance(type, true), json);
		}

		internal static object Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in Serialized(target.GetType()))
			{
				JsonElement value;
				if (json.TryGetProperty(f.Name, out value)) f.SetValue(target, Read(f.FieldType, value));
			}
			return target;
		}
	}
}
