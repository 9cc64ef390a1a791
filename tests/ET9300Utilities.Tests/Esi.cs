using ET9300Utilities;
using System;
using System.IO;

namespace ET9300Utilities.Tests
{
    /// <summary>
    /// Writes the ESI files and folders the tests read, each into a new temp folder.
    /// </summary>
    internal static class Esi
    {
        internal static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ET9300Tests", Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>
        /// An ESI file with the vendor element (null for none) and one Device element per text.
        /// </summary>
        internal static string Write(string vendor, params string[] devices)
        {
            string file = Path.Combine(NewFolder(), "esi.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><EtherCATInfo>" + vendor + "<Descriptions><Devices><Device>"
                + string.Join("</Device><Device>", devices) + "</Device></Devices></Descriptions></EtherCATInfo>");
            return file;
        }

        internal static DeviceDescription Device(string device)
        {
            return EsiSiiHandler.GetDeviceDescriptions(Write("<Vendor><Id>#x2</Id></Vendor>", device))[0];
        }
    }
}
