// Stand-in for UnityEngine.SceneManagement: scenes come from the host's table (Engine.RegisterScene); a load happens
// at the start of the next frame: non-DontDestroyOnLoad roots are destroyed, the new roots built and made live.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string current;
        public static Scene GetActiveScene() => new Scene { name = current };
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Engine.pendingScene = sceneName;
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Engine.pendingScene = sceneName;
            return Engine.pendingSceneOp = new AsyncOperation();
        }

        internal static void Build(string sceneName)
        {
            AsyncOperation op = Engine.pendingSceneOp;
            Engine.pendingScene = null; Engine.pendingSceneOp = null;
            if (!Engine.scenes.TryGetValue(sceneName, out SceneRoot[] roots))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject g in Engine.roots.ToList()) if (!g.dontDestroy) Engine.DestroyNow(g);
            current = sceneName;
            // Roots that others name as "#Tag" are built first, so that those items find them.
            Builder.sceneRoots.Clear();
            var built = roots.OrderBy(r => roots.Any(o => o.spec.binds.Any(b => b.items.Contains("#" + r.spec.tag))) ? 0 : 1)
                .ToDictionary(r => r, r => { GameObject g = Builder.Build(r.spec); Builder.sceneRoots.Add(g); return g; });
            foreach (SceneRoot r in roots) Engine.GoLive(built[r]);
            if (op != null) op.isDone = true;
        }
    }
}
