// Stand-in for Unity's Resources and AssetBundle.
//
// Prefab files: Resources.Load("X/Y") reads <AppContext.BaseDirectory>/Resources/X/Y.prefab, plain text, one entry a line:
//   # comment
//   Some.Namespace.RootController, UnityEngine.UI.Image      components of the root object (full or short type names)
//   Header/BG/GroupName: UnityEngine.UI.Text                 a child path (intermediate objects created) and its components
//   Cells/Cell1:                                             a child with no components
//   !DeclineModal: SomeType                                  a child that starts inactive ("!" before its path)
//   Anim: UnityEngine.Animator, SlotAnimationState@hide      a StateMachineBehaviour goes on the object's Animator,
//                                                            for one state ("@state") or for all states (no "@")
//   RootController.cells = Cells/Cell1, Cells/Cell2          binds a field (or settable property): array/list items, or one
//   Header/BG/Some.Type.label = .                            value; "Path/Type.Field" picks the component on that child
//                                                            (else the first of that type in the tree); items are child
//                                                            paths ("." = root) giving the object, its transform or its
//                                                            component of the element type (added if missing),
//                                                            "@Prefabs/Other" for another prefab, "#Tag" (scene table
//                                                            only) for the scene's root of that tag, or plain values
//                                                            (strings, numbers, enum names; no commas).
//   Btn/UnityEngine.UI.Button.onClick = Some.Type.Method    persistent listeners: a call of that method on the Some.Type
//   Btn/UnityEngine.EventSystems.EventTrigger.triggers = PointerClick:Some.Type.Method     of the button or a parent
//                                                            (else the scene's first active one)
// The root object is named after the file. Null serialized fields that nothing binds get placeholders (see Build.cs).
// Non-prefab assets (Sprite, AudioClip, Texture2D, ...) load as blank objects named after the path's last part.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
        internal static string FilePath(string path) => Path.Combine(AppContext.BaseDirectory, "Resources", path + ".prefab");

        internal static GameObject LoadPrefab(string path)
        {
            if (cache.TryGetValue(path, out GameObject g) && g != null) return g;
            if (!File.Exists(FilePath(path))) { Debug.LogWarning($"[Resources] no prefab file for '{path}'"); return null; }
            var spec = new PrefabSpec { name = Path.GetFileName(path) };
            PrefabSpec.Parse(spec, File.ReadAllText(FilePath(path)));
            return cache[path] = Builder.Build(spec);
        }

        static Object Load(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return LoadPrefab(path);
            if (typeof(Component).IsAssignableFrom(type)) return LoadPrefab(path)?.GetComponent(type);
            return Builder.Blank(type, Path.GetFileName(path));
        }
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), isDone = true };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path), isDone = true };
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    // A bundle is a zip archive; assets match an entry by exact name, or by file name without extension, ignoring case.
    public class AssetBundle : Object
    {
        ZipArchive zip;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try { return new AssetBundle { zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read), name = "AssetBundle" }; }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException) { Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'."); return null; }
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
            new AssetBundleCreateRequest { assetBundle = File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null, isDone = true };

        ZipArchiveEntry Entry(string name) => zip?.Entries.FirstOrDefault(e => e.FullName == name)
            ?? zip?.Entries.FirstOrDefault(e => string.Equals(e.FullName, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(e.FullName), name, StringComparison.OrdinalIgnoreCase));
        public bool Contains(string name) => Entry(name) != null;
        public T LoadAsset<T>(string name) where T : Object
        {
            ZipArchiveEntry e = Entry(name);
            if (e == null) return null;
            if (typeof(T) == typeof(TextAsset))
                using (var r = new StreamReader(e.Open())) return (T)(Object)new TextAsset(r.ReadToEnd()) { name = name };
            return (T)Builder.Blank(typeof(T), name);
        }
        public void Unload(bool unloadAllLoadedObjects) { zip?.Dispose(); zip = null; }
    }
}
