// Stands in for the engine's SceneManager: LoadScene unloads the objects not kept by DontDestroyOnLoad at the end
// of the frame and hands the scene name to Engine.sceneLoader.
using System;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		internal string sceneName;
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			Scene s = new Scene();
			s.sceneName = Engine.activeScene;
			return s;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Engine.pendingScene = sceneName;
		}
	}
}
