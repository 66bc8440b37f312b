// A plain stand-in for the Unity engine's scene loading: the host hands in the build list with code that lays out each scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        static List<(string name, Action layOut)> buildList = new List<(string, Action)>();
        static Scene active = new Scene { buildIndex = -1 };
        static int? pending;

        /// <summary>Host-only: the scenes of the build, in their order, each with the code that lays it out.</summary>
        public static void SetBuildList(params (string name, Action layOut)[] scenes) => buildList = scenes.ToList();

        public static void LoadScene(string sceneName) => LoadScene(buildList.FindIndex(scene => scene.name == sceneName));
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static Scene GetActiveScene() => active;

        internal static void Clear()
        {
            active = new Scene { buildIndex = -1 };
            pending = null;
        }

        /// <summary>Destroys every root object not kept by DontDestroyOnLoad, then lays out the scene asked for.</summary>
        internal static void LoadPending()
        {
            if (pending is not int index)
            {
                return;
            }
            pending = null;
            foreach (GameObject root in Engine.objects.Where(o => o.transform.parent == null && !o.keptOnLoad).ToList())
            {
                Object.Destroy(root);
            }
            active = new Scene { buildIndex = index, name = buildList[index].name };
            buildList[index].layOut();
        }
    }
}
