using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using VritualLife.VREditor;

namespace DevTools.Tests
{
    /// <summary>A resource center folder of the test's own: its records and files.</summary>
    public static class ResourceCenterFolder
    {
        public static readonly List<NdAssetData> Records = new List<NdAssetData>();

        /// <summary>
        /// This runs before the first Add or Save, so the written files and records.xml go to a new
        /// folder of this run.
        /// </summary>
        static ResourceCenterFolder()
        {
            NdResourceCenter.ResourceFolder = ProgramRun.NewFolder();
        }

        public static NdAssetData Add(ResType type, string file = null, string content = "")
        {
            var record = new NdAssetData(Guid.NewGuid().ToString(), type) { name = "asset " + Records.Count, url = file };
            if (file != null)
                File.WriteAllText(Path.Combine(NdResourceCenter.ResourceFolder, file), content);
            // Save writes the whole list, so adding and saving share the lock and records.xml
            // keeps up with Records.
            lock (Records)
            {
                Records.Add(record);
                Save();
            }
            return record;
        }

        public static void Save()
        {
            using (var stream = File.Create(Path.Combine(NdResourceCenter.ResourceFolder, "records.xml")))
                new XmlSerializer(typeof(List<NdAssetData>)).Serialize(stream, Records);
        }
    }
}
