// Stand-in for the Unity engine: SceneManager. A load happens at the end of the frame, through EngineHost.LoadScene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		// The scene's top objects (those kept by DontDestroyOnLoad are apart, as in Unity).
		public GameObject[] GetRootGameObjects() =>
			EngineHost.objects.Where(go => go.transform.parent == null && !go.keep).ToArray();
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.pendingScene = sceneName; }
		public static Scene GetActiveScene() => new Scene { name = EngineHost.sceneName };
	}
}
