// Part of the Unity engine stand-in: assets, Resources and Debug.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    /// <summary>Loads assets from the Resources folder beside the calling part's assembly.</summary>
    public static class Resources
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T Load<T>(string path) where T : Object
        {
            string part = Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().Location);
            string dir = Path.Combine(part, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".meta")) : null;
            return file == null ? null : Host.LoadAsset(file) as T;
        }
    }

    public static partial class Host
    {
        /// <summary>
        /// The engine's import of an asset file: a .prefab is a GameObject asset (blank: the art is
        /// not here), any other file a TextAsset with its bytes.
        /// </summary>
        public static Object LoadAsset(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (file.EndsWith(".prefab"))
                return new GameObject(name, false);
            return new TextAsset { name = name, bytes = File.ReadAllBytes(file) };
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}
