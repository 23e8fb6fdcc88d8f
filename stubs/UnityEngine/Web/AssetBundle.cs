// Stand-in of the Unity engine: AssetBundle (real: a bundle file is a zip of text assets; a TextAsset is the entry whose
// file name without extension matches the asset name, case-insensitive. Plain: art asked for (Texture2D, Sprite,
// AudioClip) is a blank placeholder; prefabs and scenes are not in the project, so GameObjects and scenes are not found).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> entries;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private bool unloaded;

        private AssetBundle(string name, Dictionary<string, byte[]> entries)
        {
            this.name = name ?? string.Empty;
            this.entries = entries;
        }

        /// <summary>Reads a zip bundle; logs an error and gives null when the bytes are not one.</summary>
        internal static AssetBundle FromZip(byte[] binary, string name)
        {
            Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
            try
            {
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary ?? new byte[0]), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                            continue;
                        using (Stream stream = entry.Open())
                        using (MemoryStream copy = new MemoryStream())
                        {
                            stream.CopyTo(copy);
                            entries[entry.FullName.Replace('\\', '/')] = copy.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("The AssetBundle '" + name + "' can't be loaded: the data is not an asset bundle (a zip).");
                return null;
            }
            return new AssetBundle(name, entries);
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            return FromZip(binary, string.Empty);
        }

        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundle bundle = null;
            if (File.Exists(path))
                bundle = FromZip(File.ReadAllBytes(path), Path.GetFileName(path));
            else
                Debug.LogError("Unable to open archive file: " + path);
            return new AssetBundleCreateRequest(bundle);
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(LoadAsset(name, typeof(T)));
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            T asset = LoadAsset(name, typeof(T)) as T;
            // Only the main asset; Unity also gives its sub-assets, such as the sprites of a
            // texture.
            return asset == null ? new T[0] : new T[] { asset };
        }

        public Object[] LoadAllAssets()
        {
            if (!IsUsable())
                return new Object[0];
            return entries.Keys.Select(entry => LoadEntry(entry)).ToArray();
        }

        public string[] GetAllScenePaths()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // The bundle object itself is gone at once (it then equals null); with true, so are the assets read from it.
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in loaded.Values)
                    Object.DestroyImmediate(asset);
            }
            loaded.Clear();
            unloaded = true;
            Object.DestroyImmediate(this);
        }

        private bool IsUsable()
        {
            if (unloaded)
                Debug.LogError("The AssetBundle '" + name + "' has been unloaded.");
            return !unloaded;
        }

        private Object LoadAsset(string assetName, Type type)
        {
            // A null name gives null here; Unity throws for a null or empty name.
            if (!IsUsable() || assetName == null)
                return null;
            if (type == typeof(Texture2D) || type == typeof(Sprite) || type == typeof(AudioClip))
                return LoadArt(assetName, type);
            if (!type.IsAssignableFrom(typeof(TextAsset)))
                return null;
            string entry = FindEntry(assetName);
            return entry == null ? null : LoadEntry(entry);
        }

        private string FindEntry(string assetName)
        {
            string wanted = assetName.Replace('\\', '/');
            foreach (string entry in entries.Keys)
            {
                if (string.Equals(entry, wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileName(entry), wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(entry), wanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(StripExtension(entry), wanted, StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        private static string StripExtension(string entry)
        {
            string extension = Path.GetExtension(entry);
            return entry.Substring(0, entry.Length - extension.Length);
        }

        private Object LoadEntry(string entry)
        {
            Object asset;
            if (!loaded.TryGetValue(entry, out asset) || asset == null)
            {
                asset = new TextAsset(entries[entry]);
                asset.name = Path.GetFileNameWithoutExtension(entry);
                loaded[entry] = asset;
            }
            return asset;
        }

        private Object LoadArt(string assetName, Type type)
        {
            string key = type.Name + ":" + assetName;
            Object asset;
            if (!loaded.TryGetValue(key, out asset) || asset == null)
            {
                if (type == typeof(Texture2D))
                    asset = PlaceholderTexture(assetName);
                else if (type == typeof(Sprite))
                {
                    Texture2D texture = PlaceholderTexture(assetName);
                    asset = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    asset.name = assetName;
                }
                else
                {
                    asset = new AudioClip();
                    asset.name = assetName;
                }
                loaded[key] = asset;
            }
            return asset;
        }

        /// <summary>A blank 8x8 texture: the stand-in has no art.</summary>
        internal static Texture2D PlaceholderTexture(string name)
        {
            Texture2D texture = new Texture2D(8, 8);
            texture.name = name ?? string.Empty;
            return texture;
        }
    }
}
