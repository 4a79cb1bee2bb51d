using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the engine's part and no more. It boots the engine stand-in with the build's
/// scenes and this folder's Resources/OBTAVELSettings, then runs frames until Menu is active,
/// printing each scene change with its time. The framework's splash sequence does the rest.
/// </summary>
static class Program
{
	static int Main()
	{
		Player.Boot("InitScene", "Splash", "Menu");
		string scene = null;
		for (int frame = 0; frame < 60 * 60; frame++)
		{
			if (SceneManager.GetActiveScene().name != scene)
			{
				scene = SceneManager.GetActiveScene().name;
				Console.WriteLine("{0,6:0.00} s  {1}", Time.time, scene);
			}
			if (scene == "Menu") return 0;
			Player.Frame();
		}
		Console.WriteLine("Menu was not reached.");
		return 1;
	}
}
