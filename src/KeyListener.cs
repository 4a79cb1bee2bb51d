using System;
using System.Collections.Generic;
using UnityEngine;

namespace OBTAVEL
{
	[AddComponentMenu("")]
	public class KeyListener : AgentObject<KeyListener>
	{
		private static List<KeyCode> keys_to_check = new List<KeyCode> { KeyCode.Escape };

		private static event Action<KeyCode> on_key_pressed;
		/// <summary>
		/// Adding a handler creates the agent if needed and enables it. Removing the last handler
		/// disables it, so Update only polls keys while someone is listening.
		/// </summary>
		public static event Action<KeyCode> OnKeyPressed
		{
			add
			{
				CheckAgent();
				on_key_pressed += value;
				if (agent)
					agent.enabled = true;
			}
			remove
			{
				on_key_pressed -= value;
				if (null == on_key_pressed && agent)
					agent.enabled = false;
			}
		}

		/// <summary>
		/// Adds the key you need to listen for and event for such key.
		/// </summary>
		/// <param name="key">Key.</param>
		/// <param name="on_pressed">On pressed.</param>
		public static void AddKey(KeyCode key, Action<KeyCode> on_pressed = null)
		{
			if (keys_to_check.Count == 0 && agent)
				if (!ReferenceEquals(on_pressed, null) || !ReferenceEquals(on_key_pressed, null))
					agent.enabled = true;

			// Keys are kept unique, so one press raises the event only once per key.
			if (!keys_to_check.Contains(key))
				keys_to_check.Add(key);

			if (!ReferenceEquals(null, on_pressed))
				OnKeyPressed += on_pressed;
		}

		/// <summary>
		/// Removes the key from the listening list.
		/// </summary>
		/// <param name="key">Key code.</param>
		public static void RemoveKey(KeyCode key)
		{
			keys_to_check.Remove(key);
			if (keys_to_check.Count == 0 && agent)
				agent.enabled = false;
		}

		protected void Awake()
		{
			base.Awake();

			// The agent starts disabled when nobody has subscribed yet. The OnKeyPressed add
			// accessor enables it later.
			if (null == on_key_pressed)
				enabled = false;
		}

		protected void Update()
		{
			for (int i = 0; i < keys_to_check.Count; i++)
				if (Input.GetKeyDown(keys_to_check[i]))
					on_key_pressed(keys_to_check[i]);
		}
	}
}
