// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager: the host part registers each
// scene's builder by build index and name; LoadScene replaces the loaded scene before the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> Builders = new Dictionary<int, Action>();
        private static readonly Dictionary<string, int> Indices = new Dictionary<string, int>();

        public static string ActiveSceneName { get; private set; }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            Builders[buildIndex] = build;
            Indices[name] = buildIndex;
        }

        public static void LoadScene(string sceneName)
        {
            if (!Indices.TryGetValue(sceneName, out int index))
                throw new ArgumentException($"Scene '{sceneName}' is not registered.");
            LoadScene(index);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (!Builders.ContainsKey(sceneBuildIndex))
                throw new ArgumentException($"Scene {sceneBuildIndex} is not registered.");
            EngineLoop.RequestScene(sceneBuildIndex);
        }

        internal static void Build(int buildIndex)
        {
            foreach (var pair in Indices)
            {
                if (pair.Value == buildIndex)
                    ActiveSceneName = pair.Key;
            }
            Builders[buildIndex]();
        }
    }
}
