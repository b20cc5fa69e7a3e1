using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VLVfs
{
    /// <summary>
    /// Folders of the virtual file system, which lie on the disk.
    /// </summary>
    public class VFolder
    {
        public void CreateDir(string path)
        {
            Directory.CreateDirectory(path);
        }

        public static bool Exists(string path)
        {
            return Directory.Exists(path) || File.Exists(path);
        }

        public static void Delete(string path, bool recursive)
        {
            Directory.Delete(path, recursive);
        }
    }

    public static class FileOperation
    {
        /// <summary>Copies a file into the virtual file system, making its folder.</summary>
        public static void VCopy(VFolder folder, string source, string target)
        {
            folder.CreateDir(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
        }
    }
}

namespace VLTool
{
    public static class PathUtil
    {
        /// <summary>The path from root to fullPath, with '/' between its parts.</summary>
        public static string GetRelativePath(string fullPath, string root)
        {
            string baseDir = Path.GetFullPath(root).TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            return Uri.UnescapeDataString(new Uri(baseDir).MakeRelativeUri(new Uri(Path.GetFullPath(fullPath))).ToString());
        }
    }

    public static class DebugLogger
    {
        public static void LogError(string message)
        {
            UnityEngine.Debug.LogError(message);
        }
    }

    internal static class Md5
    {
        public static string Of(byte[] bytes)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(bytes)).Replace("-", "").ToLower();
        }
    }
}

namespace VLHttpClient
{
    public static class VCFileManager
    {
        /// <summary>The md5 of a resource id, the name of its file in the caches.</summary>
        public static string GetFileMd5(string rid)
        {
            return VLTool.Md5.Of(Encoding.UTF8.GetBytes(rid));
        }
    }

    public static class VResManager
    {
        /// <summary>Where the preload cache keeps a file: the data folder of the schedule's storage.</summary>
        public static string GetPreloadCachePath(string md5)
        {
            return Path.Combine(XSchedule.XScheduleInst._.SSExt.Root, "data", md5);
        }
    }
}

namespace VGame.Editor.Res.BuildPipeline
{
    public static class BuildHelper
    {
        /// <summary>The md5 of a file's content, as the build's cache names it.</summary>
        public static string GetRealCacheFileMd5(string path)
        {
            return VLTool.Md5.Of(File.ReadAllBytes(path));
        }
    }
}

namespace XSchedule
{
    /// <summary>
    /// The schedule's storage: a folder with base, data and addon in it.
    /// </summary>
    public class StorageExt
    {
        /// <summary>The storage folder last asked about.</summary>
        public string Root { get; private set; }

        public bool SSDirExists(string path)
        {
            Root = path;
            return Directory.Exists(Path.Combine(path, "base")) && Directory.Exists(Path.Combine(path, "data")) && Directory.Exists(Path.Combine(path, "addon"));
        }
    }

    public class XScheduleInst
    {
        public static readonly XScheduleInst _ = new XScheduleInst();

        public readonly StorageExt SSExt = new StorageExt();
    }
}

namespace VLConUtility
{
    /// <summary>Marks a method as the handler of an editor command.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MessageHandle : Attribute
    {
        public string CommandName { get; set; }
    }

    public static class CommandName
    {
        public const string TEST_BUILD_RELEASE = "TEST_BUILD_RELEASE";
    }

    /// <summary>An editor command: its name and parameter.</summary>
    public class Command
    {
        public string Name;
        public object Param;
    }
}
