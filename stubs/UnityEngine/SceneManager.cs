// Stand-in for Unity (UnityEngine.SceneManagement): scenes are built in code by the host, which
// registers a builder under each scene's name, as Unity's build settings list the scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> buildSettings = new Dictionary<string, Action>();

        public static void AddToBuildSettings(string sceneName, Action build) => buildSettings[sceneName] = build;

        /// <summary>
        /// At the end of the frame, destroys every object not kept by DontDestroyOnLoad and builds
        /// the scene.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (buildSettings.TryGetValue(sceneName, out var build))
                Engine.sceneToLoad = build;
            else
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }
    }
}
