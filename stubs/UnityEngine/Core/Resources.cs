// Engine stand-in: Resources, AssetBundle and TextAsset. Prefabs and art are blank placeholders (a
// prefab named after a behaviour of the game carries it, as a scene does, and it holds what the
// registration names for it: EngineLoop.Register);
// a TextAsset is read from the game's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] bytes { get; set; }
        public override string ToString() => Encoding.UTF8.GetString(bytes);
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        internal static void Reset() => loaded.Clear();

        // src/Resources/** is copied next to the game's assembly
        static string FindFile(string path)
        {
            foreach (string dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(Resources).Assembly.Location) }.Distinct())
            {
                string full = Path.Combine(dir ?? "", "Resources", path);
                string folder = Path.GetDirectoryName(full);
                if (!Directory.Exists(folder)) continue;
                string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
                if (file != null) return file;
            }
            return null;
        }

        public static Object Load(string path) => Load(path, FindFile(path) != null ? typeof(TextAsset) : typeof(GameObject));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type type)
        {
            if (loaded.TryGetValue((path, type), out var known) && known) return known;
            Object made = Make(path, type, () => FindFile(path));
            loaded[(path, type)] = made;
            return made;
        }

        // what an asset of the given type stands as: a placeholder prefab holding what the registration
        // says it held, a blank piece of art, or text (path: as Resources.Load takes it, or a bundle's asset name)
        internal static Object Make(string path, Type type, Func<string> file)
        {
            string name = path.Split('/').Last();
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string f = file();
                if (f != null) return new TextAsset { name = name, bytes = File.ReadAllBytes(f) };
                if (type == typeof(TextAsset)) return null;
                type = typeof(GameObject);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = GameObject.Placeholder(name, false);
                if (EngineLoop.SceneType(name, true) is Type carried) prefab.AddComponent(carried, true);
                EngineLoop.Hold(prefab, path);
                return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
            }
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        // a sheet of art is blank pieces, six of them: as many as the game picks from by index (the
        // element sheet; the role sheet has five)
        public static Object[] LoadAll(string path, Type type) => Enumerable.Range(0, 6).Select(i => Make(path.Split('/').Last() + "_" + i, type, () => null)).ToArray();
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { asset = Load(path), done = true };
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { asset = Load(path, type), done = true };

        public static void UnloadAsset(Object asset) { }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { done = true };
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        internal AssetBundle(string name) { this.name = name; }

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? new AssetBundle(Path.GetFileName(path)) : null;

        public Object LoadAsset(string name, Type type)
        {
            if (destroyed) return null;
            if (!assets.TryGetValue((name, type), out var asset))
                assets[(name, type)] = asset = Resources.Make(name, type, () => null);
            return asset;
        }

        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(GameObject));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { asset = LoadAsset(name, type), done = true };

        public Object[] LoadAllAssets() => Array.Empty<Object>();
        public string[] GetAllAssetNames() => Array.Empty<string>();

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var a in assets.Values) Object.DestroyNow(a);
            assets.Clear();
            destroyed = true;
        }
    }
}
