// Stand-in for Unity's AssetBundle, AssetBundleRequest and AssetBundleManifest in a plain form.
// A bundle is a folder of asset files (LoadFromFile(folder)), or the same folder zipped (LoadFromMemory(zip bytes)).
// An asset is found by its file name, with or without extension (case-insensitive): .png/.jpg give a Texture2D
// or Sprite, .wav/.mp3 an AudioClip, .prefab a layout file (DESIGN §4) as a GameObject prefab, any other file a
// TextAsset. The main bundle (e.g. StreamingAssets/MainAssetBundle/) holds the manifest as the file
// "AssetBundleManifest.json": a JSON object mapping every bundle name to its direct dependencies,
// e.g. {"ui/home": ["common"], "common": [], "pics.big": []}; a name with a '.' is a bundle with a variant.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        Dictionary<string, byte[]> files;
        readonly List<Object> loaded = new List<Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!Directory.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return new AssetBundle
            {
                name = Path.GetFileName(path.TrimEnd('/')),
                files = Directory.GetFiles(path, "*", SearchOption.AllDirectories)
                    .ToDictionary(f => Path.GetRelativePath(path, f).Replace('\\', '/'), File.ReadAllBytes),
            };
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            using var zip = new ZipArchive(new MemoryStream(binary));
            var files = new Dictionary<string, byte[]>();
            foreach (var e in zip.Entries.Where(e => e.Name != ""))
            {
                using var s = new MemoryStream();
                e.Open().CopyTo(s);
                files[e.FullName] = s.ToArray();
            }
            return new AssetBundle { name = "", files = files };
        }

        public T LoadAsset<T>(string name) where T : Object => (T)Load(name, typeof(T));

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            var request = new AssetBundleRequest();
            Player.Post(() =>
            {
                request.asset = Load(name, typeof(Object));
                request.isDone = true;
            });
            return request;
        }

        Object Load(string name, Type type)
        {
            string file = files?.Keys.FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(name), StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
            if (file == null) return null;
            byte[] b = files[file];
            string ext = Path.GetExtension(file).ToLowerInvariant(), stem = Path.GetFileNameWithoutExtension(file);
            Object asset;
            if (type == typeof(AssetBundleManifest))
                asset = new AssetBundleManifest { deps = JsonSerializer.Deserialize<Dictionary<string, string[]>>(b) };
            else if (ext == ".png" || ext == ".jpg")
            {
                var tex = new Texture2D(2, 2) { name = stem };
                tex.LoadImage(b);
                asset = type == typeof(Sprite) ? Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f)) : tex;
            }
            else if (ext == ".wav" || ext == ".mp3")
                asset = AudioClip.FromBytes(b, stem);
            else if (ext == ".prefab")
                asset = Layout.LoadPrefab(System.Text.Encoding.UTF8.GetString(b), stem);
            else
                asset = new TextAsset(b);
            asset.name = stem;
            loaded.Add(asset);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) loaded.ForEach(a => a.destroyed = true);
            loaded.Clear();
            files = null;
        }
    }

    public class AssetBundleRequest : CustomYieldInstruction
    {
        public Object asset { get; internal set; }
        public bool isDone { get; internal set; }
        public override bool keepWaiting => !isDone;
    }

    public class AssetBundleManifest : Object
    {
        internal Dictionary<string, string[]> deps;

        public string[] GetAllAssetBundles() => deps.Keys.ToArray();
        public string[] GetAllAssetBundlesWithVariant() => deps.Keys.Where(n => n.Contains('.')).ToArray();
        public string[] GetDirectDependencies(string assetBundleName) => deps.TryGetValue(assetBundleName, out var d) ? d : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string n = todo.Dequeue();
                if (all.Contains(n)) continue;
                all.Add(n);
                foreach (string d in GetDirectDependencies(n)) todo.Enqueue(d);
            }
            return all.ToArray();
        }
    }
}
