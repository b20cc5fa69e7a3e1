using System;
using VR_Dallavia_Installer;
using VR_Dallavia_Installer.Tools;

// Does what the installer's welcome page does with Localization and TelretiaTool:
// InstallerExample [region]
class Program
{
    static void Main(string[] args)
    {
        Localization.onLanguageChanged = section => Console.WriteLine("language: " + section);
        Localization.onRegionChanged = region => Console.WriteLine("region: " + region);

        Console.WriteLine("regions: " + string.Join(", ", Localization.GetAllRegions()));
        Console.WriteLine("languages: " + string.Join(", ", Localization.GetAllLangs()));
        Localization.CurRegion = args.Length > 0 ? args[0] : null;
        Console.WriteLine(Localization.AppName + ": " + Localization.WelcomeText);
        // DiskSpace holds the label of the required size, then the label of the free space.
        Console.WriteLine(Localization.DiskSpace.Split(' ')[0] + " " + TelretiaTool.GetDiskRequiredStr());
    }
}
