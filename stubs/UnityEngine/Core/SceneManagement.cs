// Stand-in for UnityEngine.SceneManagement (Unity engine): the build's scene list as the host
// sets it, a builder per scene name in place of scene files, single and additive loads (sync at
// the end of the frame, async on a later frame), unloads, the active scene.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public partial struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data) { this.data = data; }

        public string name { get { return data?.name; } }

        public int buildIndex { get { return data != null ? data.buildIndex : -1; } }

        public GameObject[] GetRootGameObjects() { return data.roots.ToArray(); }

        public static bool operator ==(Scene a, Scene b) { return a.data == b.data; }

        public static bool operator !=(Scene a, Scene b) { return a.data != b.data; }

        public override bool Equals(object other) { return other is Scene s && s.data == data; }

        public override int GetHashCode() { return data != null ? data.GetHashCode() : 0; }
    }

    public static partial class SceneManager
    {
        /// <summary>The build's scene list, in build order (set by the host).</summary>
        public static readonly List<string> buildScenes = new List<string>();

        /// <summary>What builds each scene, by name, in place of the scene file (set by the host).</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Raised after each load, with the scene's name (the host logs it).</summary>
        public static event Action<string> Loaded;

        internal static SceneData activeData;
        internal static SceneData dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly List<AsyncOperation> pending = new List<AsyncOperation>();

        public static int sceneCountInBuildSettings { get { return buildScenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(activeData); }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(loaded.FirstOrDefault(s => s.buildIndex == buildIndex) ?? new SceneData { buildIndex = buildIndex, name = NameOf(buildIndex) });
        }

        static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= buildScenes.Count) throw new ArgumentException("Scene index " + buildIndex + " is not in the build");
            return buildScenes[buildIndex];
        }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex)); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.run = () => Load(sceneName, mode);
            pending.Add(op);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return LoadSceneAsync(NameOf(sceneBuildIndex), mode);
        }

        /// <summary>
        /// Unity's LoadSceneAsync returns null at once for a scene missing from the build. This
        /// stub always returns an operation and only logs the error when that operation runs on a
        /// later frame.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            int frame = Time.frameCount;
            op.run = () => Load(sceneName, mode);
            pending.Add(op);
            asyncFrame[op] = frame;
            return op;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene. This stub unloads it and leaves no active
        /// scene, and a name that is not loaded gives an operation that does nothing.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            op.run = () =>
            {
                SceneData data = loaded.FirstOrDefault(s => s.name == sceneName);
                if (data != null) Close(data);
                if (activeData == data) activeData = loaded.FirstOrDefault();
            };
            pending.Add(op);
            asyncFrame[op] = Time.frameCount;
            return op;
        }

        static readonly Dictionary<AsyncOperation, int> asyncFrame = new Dictionary<AsyncOperation, int>();

        internal static void RunPendingLoads()
        {
            foreach (AsyncOperation op in pending.ToArray())
            {
                if (!op.allowSceneActivation) continue;
                if (asyncFrame.TryGetValue(op, out int frame) && frame == Time.frameCount) continue;
                pending.Remove(op);
                asyncFrame.Remove(op);
                op.run();
                op.Finish();
            }
        }

        static void Close(SceneData data)
        {
            foreach (GameObject go in data.roots.ToArray()) Host.DestroyNow(go);
            data.isLoaded = false;
            loaded.Remove(data);
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in loaded.ToArray()) Close(old);
            }
            var data = new SceneData { name = sceneName, buildIndex = buildScenes.IndexOf(sceneName), isLoaded = true };
            loaded.Add(data);
            SceneData previous = activeData;
            activeData = data;
            Host.SuspendAwake();
            try
            {
                build();
            }
            finally
            {
                if (mode == LoadSceneMode.Additive && previous != null && previous.isLoaded) activeData = previous;
                Host.ResumeAwake(data.roots);
            }
            Loaded?.Invoke(sceneName);
        }

        internal static void Reset()
        {
            foreach (SceneData s in loaded.ToArray()) Close(s);
            dontDestroyOnLoad = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
            activeData = null;
            pending.Clear();
            asyncFrame.Clear();
        }
    }

    public static partial class SceneUtility
    {
        /// <summary>
        /// Unity returns the path each build scene was saved under. This stub makes the path up
        /// from a fixed Assets/Scenes folder and the scene's name.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
        {
            return buildIndex >= 0 && buildIndex < SceneManager.buildScenes.Count ? "Assets/Scenes/" + SceneManager.buildScenes[buildIndex] + ".unity" : "";
        }
    }
}
