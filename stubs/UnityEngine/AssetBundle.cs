// Stand-in for the engine's asset bundles. A bundle's bytes are text: the line "AssetBundle", then one
// line per asset it holds, naming an asset of the registry (Resources.Register by the host), or, in the
// manifest bundle, "<bundle name> <hash>" per bundle. Lines starting with '#' are padding.
// Bytes that do not start with that line are no bundle (LoadFromMemory gives null).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<string> assets = new List<string>();
        readonly Dictionary<string, string> hashes = new Dictionary<string, string>();
        bool unloaded;

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            string[] lines = Encoding.UTF8.GetString(binary).Replace("\r", "").Split('\n');
            if (lines[0] != "AssetBundle") return null;
            AssetBundle bundle = new AssetBundle();
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2) bundle.hashes[parts[0]] = parts[1];
                else bundle.assets.Add(line);
            }
            return bundle;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (unloaded) return null;
            if (type == typeof(AssetBundleManifest))
                return name == "AssetBundleManifest" && hashes.Count > 0 ? new AssetBundleManifest(hashes) : null;
            return assets.Contains(name) ? Resources.Load(name, type) : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        /// <summary>Done at once: the registry holds the assets already.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { isDone = true, asset = LoadAsset(name, type) };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            unloaded = true;
        }
    }

    public class AssetBundleRequest
    {
        public bool isDone { get; internal set; }
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string> hashes;

        internal AssetBundleManifest(Dictionary<string, string> hashes)
        {
            this.hashes = hashes;
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            string hash;
            return Hash128.Parse(hashes.TryGetValue(assetBundleName, out hash) ? hash : null);
        }
    }

    public struct Hash128
    {
        string value;

        public static Hash128 Parse(string hashString)
        {
            return new Hash128 { value = hashString };
        }

        public override string ToString()
        {
            return value ?? "00000000000000000000000000000000";
        }
    }
}
