// The start example: does the engine's part for the boot scene, as Unity would on launch.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

class Program
{
	static int Main()
	{
		string asked = null;
		SceneManager.sceneLoaded += (scene, mode) => asked = scene.name;

		new GameObject("InitController", typeof(InitController));

		for (int frame = 0; asked == null && frame < 1000; frame++)
			EngineHost.Frame();

		Console.WriteLine(asked ?? "no scene was asked");
		return 0;
	}
}
