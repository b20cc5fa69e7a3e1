// Stand-in for the APK packaging tool, the host of ToolTips: it owns the shared store, starts
// ToolTips with the store's port, writes the records it is given and prints every record that
// changes in the store.
//
//   ApkPackager <ToolTips.exe> [records file ...]
//
// Each line of a records file, and each line read from standard input, is one JSON record: a
// PackageData (stored under its Guid) or, when it has RequestStatus, the "Floder" request. The
// packager stops, and stops ToolTips, when standard input closes or ToolTips exits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

class ApkPackager
{
    static readonly Dictionary<string, string> s_Printed = new Dictionary<string, string>();

    static void Main(string[] args)
    {
        int port = SIPCDataStorage.InitializeServertDataStorage();
        Console.WriteLine("store port " + port);
        for (int i = 1; i < args.Length; i++)
            foreach (string line in File.ReadAllLines(args[i]))
                Write(line);

        var toolTips = Process.Start(new ProcessStartInfo("mono", "\"" + args[0] + "\" " + port) { UseShellExecute = false });
        var input = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
                Write(line);
            if (!toolTips.HasExited)
                toolTips.Kill();
        }) { IsBackground = true };
        input.Start();

        while (!toolTips.HasExited)
        {
            PrintChanges();
            Thread.Sleep(50);
        }
        PrintChanges();
        Console.WriteLine("ToolTips exited");
        SIPCDataStorage.DisposeDataStorgae(port);
    }

    static void Write(string line)
    {
        if (string.IsNullOrWhiteSpace(line))
            return;
        lock (s_Printed)
        {
            JObject record = JObject.Parse(line);
            if (record["RequestStatus"] != null)
            {
                SIPCDataStorage.SetValue<Folder>("Floder", record.ToObject<Folder>());
            }
            else
            {
                PackageData package = record.ToObject<PackageData>();
                SIPCDataStorage.SetValue<PackageData>(package.Guid, package);
            }
            PrintChanges();
        }
    }

    static void PrintChanges()
    {
        lock (s_Printed)
        {
            var records = new List<KeyValuePair<string, object>>();
            foreach (PackageData package in SIPCDataStorage.GetList<PackageData>())
                records.Add(new KeyValuePair<string, object>("PackageData " + package.Guid, package));
            Folder folder = SIPCDataStorage.GetValue<Folder>("Floder");
            if (folder != null)
                records.Add(new KeyValuePair<string, object>("Floder", folder));
            foreach (var record in records)
            {
                string json = JsonConvert.SerializeObject(record.Value);
                if (s_Printed.TryGetValue(record.Key, out string old) && old == json)
                    continue;
                s_Printed[record.Key] = json;
                Console.WriteLine(record.Key + " " + json);
            }
        }
    }
}
