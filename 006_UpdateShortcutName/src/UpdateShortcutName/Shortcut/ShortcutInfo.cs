/*
 * Holds one rename pair: a name to find exactly or as a substring, and the name that replaces it.
 */
namespace UpdateShortcutName.Shortcut
{
    public class ShortcutInfo
    {
        public string oldName = string.Empty;
        public string newName = string.Empty;
        public ShortcutInfo(string oldName,string newName)
        {
            this.oldName = oldName;
            this.newName = newName;
        }
    }
}
