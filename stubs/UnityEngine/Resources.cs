// Stand-in for Unity's engine (UnityEngine): Resources, TextAsset, AsyncOperation and
// ResourceRequest. Data is read from the repo's Resources/ folder (EngineHost.ResourcesRoot); a
// prefab or an art asset that isn't there is a placeholder (see EngineHost.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class TextAsset : Object
    {
        internal byte[] data = new byte[0];
        public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] images = { ".png", ".jpg", ".jpeg", ".tga", ".psd" }, sounds = { ".wav", ".mp3", ".ogg" }, fonts = { ".ttf", ".otf" };

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = systemTypeInstance.FullName + ":" + path;
            Object o;
            if (cache.TryGetValue(key, out o) && o != null) return o;
            // A path with no file gets a placeholder for most types, where Unity's Resources.Load
            // returns null.
            o = FromFile(path, systemTypeInstance) ?? Placeholder(path, systemTypeInstance);
            if (o != null) cache[key] = o;
            return o;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            // Loads at once and hands back a request that is already finished, where Unity's
            // LoadAsync may finish over later frames.
            return new ResourceRequest { asset = Load(path), isDone = true, progress = 1f };
        }

        public static Object GetBuiltinResource(Type type, string path) { return Load("\0builtin/" + path, type); }

        static Object FromFile(string path, Type type)
        {
            var dir = Path.Combine(EngineHost.ResourcesRoot, Path.GetDirectoryName(path) ?? "");
            if (path.IndexOf('\0') >= 0 || !Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, Path.GetFileName(path) + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            var ext = Path.GetExtension(file).ToLowerInvariant();
            // Images, sounds and fonts come back as blank objects and their file contents are
            // never read, unlike the assets Unity loads.
            Object o = images.Contains(ext) ? new Texture2D(2, 2) : sounds.Contains(ext) ? new AudioClip()
                : fonts.Contains(ext) ? new Font() : ext == ".prefab" ? null : (Object)new TextAsset { data = File.ReadAllBytes(file) };
            if (o == null) return null;
            o.name = Path.GetFileName(path);
            return type.IsInstanceOfType(o) ? o : null;
        }

        // What a missing asset stands in as: a prefab (GameObject or a component on one) or blank art;
        // an untyped load is taken for art by the folder names in its path, for a prefab otherwise.
        static Object Placeholder(string path, Type type)
        {
            var name = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object))
            {
                var p = path.ToLowerInvariant();
                type = p.Contains("sound") || p.Contains("snd") || p.Contains("audio") ? typeof(AudioClip)
                    : p.Contains("image") || p.Contains("texture") ? typeof(Texture2D)
                    : p.Contains("font") ? typeof(Font) : p.Contains("skin") ? typeof(GUISkin)
                    : p.StartsWith("data/") ? typeof(TextAsset) : typeof(GameObject);
            }
            if (type == typeof(TextAsset)) return null;
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var g = new GameObject(name, true) { placeholder = true };
                return type == typeof(GameObject) ? g : (Object)g.GetComponent(type);
            }
            if (type == typeof(Texture)) type = typeof(Texture2D);
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }
}
