using System;
using System.IO;
using RegistryTool;

// Calls the RegTool library as an installer does:
// RegToolExample <subKey> <pathKey> <exePath> <extension>
class Program
{
    /// <summary>
    /// Needs all four arguments; with fewer, indexing args throws IndexOutOfRangeException.
    /// </summary>
    static void Main(string[] args)
    {
        string exePath;
        // Passes only the executable's file name, not its full path.
        bool installed = RegTool.CheckSoftwareExits(args[0], args[1], Path.GetFileName(args[2]), out exePath);
        Console.WriteLine("installed: " + installed + ", path: " + exePath + ", version: " + RegTool.GetLanbeTecVersion(exePath));

        RegTool.CreateRelevant(args[3], "DevTools.File", args[2], "logo.ico");
        Console.WriteLine("associated " + args[3] + " with " + args[2]);

        RegTool.DelOpenListRegistryKey(args[3]);
        Console.WriteLine("cleared the open-with lists of " + args[3]);
    }
}
