// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes by name. A load asked during
// a frame is applied at its end (one asked outside a frame at the start of the next frame): the
// scene's objects are destroyed (not those kept by DontDestroyOnLoad), the active scene gets the
// new name and sceneLoaded is raised, where the host builds the scene.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager
	{
		static string activeName = "";
		static string pendingName;
		static AsyncOperation pendingOperation;
		static int pendingFrame;

		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene { name = activeName }; }

		public static void LoadScene(string sceneName)
		{
			pendingName = sceneName;
			pendingOperation = null;
		}

		/// <summary>Ready after a frame; the scene is loaded (and isDone set) at the end of the
		/// first frame in which allowSceneActivation is true.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			pendingName = null;
			pendingOperation = new AsyncOperation();
			pendingFrame = Core.frameCount;
			pendingName = sceneName;
			return pendingOperation;
		}

		internal static void ApplyPending()
		{
			if (pendingName == null) return;
			var operation = pendingOperation;
			if (operation != null)
			{
				if (Core.frameCount <= pendingFrame || Core.inFrame) return;
				operation.progress = 0.9f;
				if (!operation.allowSceneActivation) return;
			}
			string name = pendingName;
			pendingName = null;
			pendingOperation = null;
			Core.UnloadScene();
			activeName = name;
			if (operation != null)
			{
				operation.progress = 1f;
				operation.isDone = true;
			}
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}

		internal static void ResetScenes()
		{
			activeName = "";
			pendingName = null;
			pendingOperation = null;
			sceneLoaded = null;
		}
	}
}
