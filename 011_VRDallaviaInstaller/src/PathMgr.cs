using System.IO;

namespace VR_Dallavia_Installer
{
    /// <summary>
    /// Folders of the installer.
    /// </summary>
    public static class PathMgr
    {
        /// <summary>
        /// The installer's own folder, ending in a separator; it holds Config/.
        /// </summary>
        public static readonly string RootPath = Path.GetDirectoryName(typeof(PathMgr).Assembly.Location) + Path.DirectorySeparatorChar;
    }
}
