// Part of the Unity engine stand-in: assets, Resources and Debug.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class TextAsset : Object { }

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
        /// The engine's import of an asset file (the art itself is not here). A .prefab is a
        /// GameObject asset: each line that is not a # comment adds an object under it, given by
        /// its path ("a/b") and any of layer=N, renderer=SHADER, skybox=SHADER and animator. An
        /// .anim is an AnimationClip whose length in seconds is the file's text, a .wav or .ogg an
        /// AudioClip, a .mat a Material whose shader name is the text; any other file is a
        /// TextAsset.
        /// </summary>
        public static Object LoadAsset(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            string text = File.ReadAllText(file).Trim();
            switch (Path.GetExtension(file))
            {
                case ".prefab":
                    var asset = new GameObject(name, false);
                    foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
                        AddPart(asset, line.Split(' '));
                    return asset;
                case ".anim":
                    return new AnimationClip { name = name, length = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture) };
                case ".wav":
                case ".ogg":
                    return new AudioClip { name = name };
                case ".mat":
                    return new Material(new Shader { name = text }) { name = name };
                default:
                    return new TextAsset { name = name };
            }
        }

        static void AddPart(GameObject asset, string[] fields)
        {
            Transform node = asset.transform;
            foreach (string step in fields[0].Split('/'))
            {
                Transform child = node.Find(step);
                if (child == null)
                {
                    child = new GameObject(step, false).transform;
                    child.SetParent(node, false);
                }
                node = child;
            }
            foreach (string field in fields.Skip(1))
            {
                string[] pair = field.Split('=');
                if (pair[0] == "layer")
                    node.gameObject.layer = int.Parse(pair[1]);
                else if (pair[0] == "renderer")
                    node.gameObject.AddComponent<MeshRenderer>().material = new Material(new Shader { name = pair[1] });
                else if (pair[0] == "skybox")
                    node.gameObject.AddComponent<Skybox>().material = new Material(new Shader { name = pair[1] });
                else if (pair[0] == "animator")
                    node.gameObject.AddComponent<Animator>();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }
}
