/*
 * Turns an ESI file into one C header per device, written to an output folder that also gets the
 * log file. The devices are read once; the same list and the same 1-based numbering drive the
 * console listing and the header file names. A device whose image is null or whose build throws is
 * logged and skipped, so the others are still written. Network cards are then listed, and the log
 * is closed before exit code 0, which is returned even when some devices failed.
 */
using ET9300Utilities;
using System;
using System.Collections.Generic;
using System.IO;

namespace EsiToEeprom
{
    /// <summary>
    /// Example start of the ET9300Utilities library: lists the devices of an ESI file, writes
    /// each device's EEPROM image as a C array file and lists the Ethernet cards.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: EsiToEeprom <ESI file> <output folder>");
                return 1;
            }

            // The folder must exist before the log file inside it is set; it is created only if
            // missing.
            Directory.CreateDirectory(args[1]);
            Logger.Instance.File = Path.Combine(args[1], "EsiToEeprom.log");

            List<DeviceDescription> devices;
            try
            {
                // Only a missing file is caught here, so any other read error leaves Main.
                devices = EsiSiiHandler.GetDeviceDescriptions(args[0]);
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }

            for (int i = 0; i < devices.Count; i++)
            {
                Console.WriteLine("{0}: {1} (vendor id 0x{2:X})", i + 1, devices[i], devices[i].VendorID);
            }

            for (int i = 0; i < devices.Count; i++)
            {
                // This text becomes the header's comment and prefixes every log entry for this
                // device.
                string infotext = string.Format("/* {0}, vendor id 0x{1:X} */", devices[i], devices[i].VendorID);
                try
                {
                    byte[] data = EsiSiiHandler.GetEEPROMContent(devices[i]);
                    if (data == null)
                    {
                        Logger.Instance.AppendToLogger(LogLevel.Error, infotext + " | the EEPROM image could not be built");
                        Console.WriteLine("{0}: the EEPROM image could not be built", i + 1);
                        continue;
                    }

                    // Numbers match the console listing, so the third device is written to
                    // eeprom3.h.
                    string file = Path.Combine(args[1], string.Format("eeprom{0}.h", i + 1));
                    EsiSiiHandler.CreateSscEepromHeader(data, file, data.Length, infotext);
                    Console.WriteLine("{0}: {1} ({2} bytes)", i + 1, file, data.Length);
                }
                catch (Exception ex)
                {
                    // Caught per device, so one failure does not stop the rest of the loop.
                    Logger.Instance.AppendToLogger(infotext, ex);
                    Console.WriteLine("{0}: {1}", i + 1, ex.Message);
                }
            }

            foreach (NetworkcardHandler card in NetworkcardHandler.GetNetworkcards())
            {
                Console.WriteLine(card);
            }

            Logger.Instance.CloseLogFile();
            return 0;
        }
    }
}
