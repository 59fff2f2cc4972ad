// Stand-in for the Unity engine: Resources read from the output's Resources folder (text, .png sprites, sounds, .prefab placeholders).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExt = { ".txt", ".json", ".xml", ".bytes", ".csv" }, soundExt = { ".wav", ".ogg", ".mp3" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Clear() => cache.Clear();

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>
        /// Loads before returning, unlike Unity, where the request finishes on a later frame.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { asset = Load<T>(path) };

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return Load<T>(path) is T one ? new[] { one } : new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, typeof(T)) as T).Where(o => o != null).ToArray();
        }

        static Object Load(string path, Type type)
        {
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => FromFile(f, type)).FirstOrDefault(o => o != null);
        }

        static Object FromFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            var name = Path.GetFileNameWithoutExtension(file);
            Object Cached(string key, Func<Object> make)
            {
                if (!cache.TryGetValue(key, out var o) || !o) cache[key] = o = make();
                return o;
            }
            if (textExt.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
                return Cached(file, () => new TextAsset(File.ReadAllText(file)) { name = name });
            if (ext == ".png" && type.IsAssignableFrom(typeof(Sprite)))
                return Cached(file, () =>
                {
                    var b = new byte[24];
                    using (var s = File.OpenRead(file)) s.ReadExactly(b, 0, Math.Min(24, (int)s.Length));
                    return new Sprite(name, b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
                });
            if (soundExt.Contains(ext) && type.IsAssignableFrom(typeof(AudioClip)))
                return Cached(file, () => new AudioClip(name));
            if (ext != ".prefab" || !(type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))) return null;
            var go = (GameObject)Cached(file, () =>
            {
                var asset = Engine.CreatePrefab(name);
                // A .prefab here is plain text naming one component type per line, unlike Unity's
                // serialized prefab format; blank lines, lines with spaces and unknown names are
                // skipped.
                foreach (var line in File.ReadAllLines(file))
                {
                    var t = FindType(line.Trim());
                    if (t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) asset.AddComponent(t);
                }
                return asset;
            });
            if (!typeof(Component).IsAssignableFrom(type)) return go;
            // A component the prefab lacks is added to the cached prefab and returned, whereas
            // Unity's Resources.Load gives null.
            return go.GetComponent(type) ?? (type.IsAbstract ? null : go.AddComponent(type));
        }

        static Type FindType(string name)
        {
            if (name.Length == 0 || name.Contains(' ')) return null;
            var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic && !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft")).ToArray();
            return asms.Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                ?? asms.SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } }).FirstOrDefault(t => t.Name == name);
        }
    }
}
