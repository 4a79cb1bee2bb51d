// Stand-in of the Unity engine: objects, game objects, components and the messages the engine
// sends them (Awake, Update, OnDestroy). Only what the framework's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of engine objects; a destroyed object equals null and is false as a bool.</summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other) { return other is Object ? this == (Object)other : other == null && IsNull(this); }

		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Destroys a game object with its children, or one component.</summary>
		public static void Destroy(Object obj)
		{
			// Destruction happens at once here, during this call; Unity's Destroy delays it until
			// after the current Update loop.
			if (!obj) return;
			if (obj is GameObject) ((GameObject)obj).DestroyTree();
			else if (obj is Component) ((Component)obj).DestroyComponent();
			else obj.destroyed = true;
		}

		/// <summary>Keeps the root of the target's hierarchy when a scene is loaded in Single mode.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			// The root of any target is kept here; Unity accepts only a root game object, or a
			// component on one, and warns for the others.
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keep = true;
		}

		/// <summary>Builds a live copy of a prefab or object under the parent, sets its fields, then wakes it.</summary>
		public static GameObject Instantiate(GameObject original, Transform parent, bool worldPositionStays)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(original, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component)
					foreach (FieldInfo f in JsonUtility.Serialized(pair.Key.GetType()))
						f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			copy.Publish();
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			copy.WakeTree();
			return copy;
		}

		static GameObject Clone(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name, true);
			copy.active_self = original.active_self;
			map[original] = copy;
			foreach (Component c in original.components)
				map[c] = c is Transform && !(c is RectTransform) ? copy.transform : copy.AddComponent(c.GetType());
			foreach (Transform child in original.transform.children)
				Clone(child.gameObject, map).transform.Attach(copy.transform, -1);
			return copy;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object obj = value as Object;
			if (!ReferenceEquals(obj, null) && map.ContainsKey(obj)) return map[obj];
			Array array = value as Array;
			if (array == null) return value;
			array = (Array)array.Clone();
			for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
			return array;
		}
	}

	public class GameObject : Object
	{
		/// <summary>Every live game object, roots and children; assets (loaded prefabs) are not here.</summary>
		internal static readonly List<GameObject> live = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool active_self = true;
		internal bool is_asset;
		internal bool keep;

		public GameObject(string name) : this(name, false) {}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type type in components) AddComponent(type);
		}

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			is_asset = asset;
			components.Add(new Transform { go = this });
			if (!asset) live.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return active_self; } }

		public bool activeInHierarchy
		{
			get { return active_self && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			// Activation sends only Awake here; Unity also sends OnEnable when an object becomes
			// active and OnDisable when it goes inactive.
			active_self = value;
			if (value) WakeTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component (a RectTransform replaces the Transform) and wakes it when active.</summary>
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			if (c is Transform)
			{
				var rect = (Transform)c;
				Transform old = transform;
				if (old.parent != null) rect.Attach(old.parent, old.parent.children.IndexOf(old));
				old.Detach();
				foreach (Transform child in old.children.ToArray()) child.Attach(rect, -1);
				components[0] = rect;
				return rect;
			}
			components.Add(c);
			if (activeInHierarchy && !is_asset) c.Wake();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>Turns a built asset tree into live objects.</summary>
		internal void Publish()
		{
			is_asset = false;
			live.Add(this);
			foreach (Transform child in transform.children) child.gameObject.Publish();
		}

		/// <summary>Calls Awake once on every component that is now active in the hierarchy.</summary>
		internal void WakeTree()
		{
			if (is_asset || !activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (!c.destroyed && activeInHierarchy) c.Wake();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.WakeTree();
		}

		internal void DestroyTree()
		{
			transform.Detach();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray()) c.DestroyComponent();
			destroyed = true;
			live.Remove(this);
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go.transform; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }

		internal void Wake()
		{
			// Wake sends only Awake; Unity also sends OnEnable at this point and Start before the
			// first Update.
			if (awoken) return;
			awoken = true;
			Messages.Send(this, "Awake");
		}

		internal void DestroyComponent()
		{
			if (awoken) Messages.Send(this, "OnDestroy");
			destroyed = true;
			if (!(this is Transform)) go.components.Remove(this);
		}
	}

	public class Transform : Component
	{
		internal Transform parent_transform;
		internal readonly List<Transform> children = new List<Transform>();

		public Transform parent { get { return parent_transform; } }

		public Transform root { get { return parent_transform == null ? this : parent_transform.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			// worldPositionStays is ignored, since the transforms in this stub hold no position.
			Detach();
			if (parent != null) Attach(parent, -1);
		}

		public void SetAsFirstSibling()
		{
			if (parent_transform == null) return;
			Transform p = parent_transform;
			Detach();
			Attach(p, 0);
		}

		/// <summary>The child at a path of names below this one ("" is this one), or null.</summary>
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				current = current.children.Find(t => t.go.name == part);
				if (current == null) return null;
			}
			return current;
		}

		internal void Attach(Transform parent, int index)
		{
			parent_transform = parent;
			parent.children.Insert(index < 0 ? parent.children.Count : index, this);
		}

		internal void Detach()
		{
			if (parent_transform != null) parent_transform.children.Remove(this);
			parent_transform = null;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		/// <summary>
		/// Setting enabled only changes the flag here; Unity also sends OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
	}

	/// <summary>Script base: coroutines and Invoke run on the host's frames and stop with the object.</summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Scheduler.Start(this, routine); }

		public void StopCoroutine(Coroutine routine) { if (routine != null) Scheduler.Stop(this, routine); }

		public void StopAllCoroutines() { Scheduler.Stop(this, null); }

		public void Invoke(string methodName, float time) { Scheduler.Invoke(this, methodName, time); }

		public void CancelInvoke() { Scheduler.CancelInvoke(this); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

		internal static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object {}

	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
	}

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode;
		public int sortingOrder;
	}

	/// <summary>Finds and calls the engine's messages by name on the most-derived type that declares them.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return cache[(type, name)] = found;
		}

		/// <summary>An exception in a message is logged, as the engine does, and the frame goes on.</summary>
		internal static void Send(Component target, string name)
		{
			MethodInfo method = Find(target.GetType(), name);
			if (method == null) return;
			try { method.Invoke(target, null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
	}
}
