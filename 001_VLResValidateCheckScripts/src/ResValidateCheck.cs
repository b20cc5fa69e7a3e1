using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

namespace ResValidateCheck
{
    /// <summary>
    /// Finds what an asset needs: the guids its file references, resolved through the .meta files
    /// of its project that declare them, followed on to their own references.
    /// </summary>
    public class ResValidateCheck : MonoBehaviour
    {
        private static ResValidateCheck s_Instance;

        public static ResValidateCheck instance
        {
            get
            {
                if (!s_Instance)
                {
                    s_Instance = new GameObject("ResValidateCheck").AddComponent<ResValidateCheck>();
                    DontDestroyOnLoad(s_Instance.gameObject);
                }
                return s_Instance;
            }
        }

        private static readonly Regex s_Guid = new Regex(@"guid: *([0-9a-fA-F]{32})");

        /// <summary>
        /// The asset's file, then each file it depends on, once each, in the order they are
        /// referenced. The project is the asset's Assets folder, else the asset's own folder.
        /// </summary>
        public List<string> GetDeps(string path)
        {
            string full = Path.GetFullPath(path);
            string root = Path.GetDirectoryName(full);
            for (string dir = root; dir != null; dir = Path.GetDirectoryName(dir))
            {
                if (Path.GetFileName(dir) == "Assets")
                {
                    root = dir;
                    break;
                }
            }
            var byGuid = new Dictionary<string, string>();
            foreach (string meta in Directory.GetFiles(root, "*.meta", SearchOption.AllDirectories))
            {
                Match match = s_Guid.Match(File.ReadAllText(meta));
                if (match.Success)
                    byGuid[match.Groups[1].Value.ToLower()] = meta.Substring(0, meta.Length - ".meta".Length);
            }

            var deps = new List<string> { full };
            for (int i = 0; i < deps.Count; i++)
            {
                if (!File.Exists(deps[i]))
                    continue;
                foreach (Match match in s_Guid.Matches(File.ReadAllText(deps[i])))
                {
                    string dep;
                    if (byGuid.TryGetValue(match.Groups[1].Value.ToLower(), out dep) && !deps.Contains(dep))
                        deps.Add(dep);
                }
            }
            return deps;
        }
    }
}
