/*
 * Loads the rename pairs, then renames the recorded shortcuts and registry entries; if the path
 * read fails, nothing is renamed.
 */
namespace UpdateShortcutName
{
    class Program
    {
        static void Main(string[] args)
        {
            Shortcut.ShortcutManager.Instance.Read();
            if (!Util.GetShortcutPath())
                return;
            Util.UpdateShortcutName();
            RegistryTool.UpdateCurrentUser();
            RegistryTool.UpdateLocalMachine();
        }
    }
}
