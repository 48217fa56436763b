// Stand-in for the Unity engine: UnityEngine.SceneManagement (scenes are builders registered with the host).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		internal Scene(string name) { this.name = name; }

		public string name { get; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(Host.activeScene); }

		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadScene(string sceneName) { Host.RequestScene(sceneName); }
	}
}
