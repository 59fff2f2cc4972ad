// Stand-in for the Unity engine: scenes are not stored; loading one records and prints its name.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static Scene activeScene;
        public static Scene GetActiveScene() => activeScene;
        public static void LoadScene(string sceneName)
        {
            activeScene = new Scene { name = sceneName };
            Console.WriteLine("[scene] " + sceneName);
        }
    }
}
