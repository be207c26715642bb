// Stand-in for the Unity engine's assets and services (not the real engine): Debug (logs and errors to stderr, the engine's log), Resources (text files beside the assembly, blank sprites, registered prefabs), TextAsset, Sprite, AudioClip, Material, Shader, Screen, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
    }

    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset(string text) { m_text = text ?? string.Empty; }

        public string text { get { return m_text; } }

        public override string ToString() { return m_text; }
    }

    // Missing art is a blank placeholder that only has a name.
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

        // The same placeholder shader for the same name.
        public static Shader Find(string name)
        {
            Shader s;
            if (!byName.TryGetValue(name, out s)) byName[name] = s = new Shader { name = name };
            return s;
        }
    }

    // Keeps its shader, colour and float properties; nothing is drawn.
    public class Material : Object
    {
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : string.Empty; }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        internal override Object CloneAsset()
        {
            Material copy = (Material)base.CloneAsset();
            copy.floats = new Dictionary<string, float>(floats);
            return copy;
        }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        // Host/game hook: what Load returns for this name (prefabs and other assets that are not text files).
        public static void Register(string name, Object asset) { registered[name] = asset; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // A registered asset of that type; else Resources/NAME.txt (or NAME.*) beside the assembly as a TextAsset; else, for a Sprite, a blank one named NAME.
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset;
            if (registered.TryGetValue(path, out asset) && asset != null && systemTypeInstance.IsInstanceOfType(asset)) return asset;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            if (systemTypeInstance == typeof(Sprite))
            {
                Sprite s;
                if (!sprites.TryGetValue(path, out s)) sprites[path] = s = new Sprite { name = path };
                return s;
            }
            return null;
        }

        private static string FindFile(string path)
        {
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
            string txt = Path.Combine(dir, path + ".txt");
            if (File.Exists(txt)) return txt;
            string sub = Path.GetDirectoryName(Path.Combine(dir, path));
            if (!Directory.Exists(sub)) return null;
            string[] any = Directory.GetFiles(sub, Path.GetFileName(path) + ".*");
            return any.Length > 0 ? any[0] : null;
        }

        public static void UnloadUnusedAssets() { }

        internal static void Reset()
        {
            registered.Clear();
            sprites.Clear();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Loading a scene only records its name; nothing is destroyed.
    public static class SceneManager
    {
        public static string lastLoadedScene;

        public static void LoadScene(string sceneName) { lastLoadedScene = sceneName; }

        public static void LoadScene(int sceneBuildIndex) { lastLoadedScene = sceneBuildIndex.ToString(); }
    }
}
