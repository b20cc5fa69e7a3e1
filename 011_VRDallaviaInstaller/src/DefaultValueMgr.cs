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
                default: return null;
            }
        }
    }
}
