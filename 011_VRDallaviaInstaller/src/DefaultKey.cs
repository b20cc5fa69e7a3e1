/*
 * Keys for language, region, install and cache folders, cache minimum size and config paths.
 */
using VR_Dallavia_Installer.Tools;

namespace VR_Dallavia_Installer
{
    public enum DefaultKey
    {
        Language,
        Region,
        InstallFolderName,
        CacheMinSize,
        CacheFolderName,
        LanguageConfigPath,
        InstallConfigPath,
    }
}
