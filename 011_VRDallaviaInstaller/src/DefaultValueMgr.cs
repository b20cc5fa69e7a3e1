namespace VR_Dallavia_Installer
{
    /// <summary>
    /// The installer's default settings: Language is a section of Config/Language.ini, Region a
    /// "key" of Config/PriorityLanguage.json.
    /// </summary>
    public static class DefaultValueMgr
    {
        public static string GetDefaultValue(DefaultKey key)
        {
            switch (key)
            {
                case DefaultKey.Language: return "zh-CN";
                case DefaultKey.Region: return "CN";
                case DefaultKey.InstallFolderName: return "VR Dallavia";
                case DefaultKey.CacheMinSize: return "10737418240";
                case DefaultKey.CacheFolderName: return "VRCache";
                case DefaultKey.LanguageConfigPath: return "Config/Language.ini";
                case DefaultKey.InstallConfigPath: return "Config/InstallInfo.ini";
                default: return null;
            }
        }
    }
}
