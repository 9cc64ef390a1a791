using ET9300Utilities.Sii;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ET9300Utilities
{
    // From the EtherCAT Slave Implementation Guide  (Vendor ID Handling).
    //
    // The vendor ID is a part of the EtherCAT slave information. The vendor ID is an unsigned 4 byte integer (as defined in ETG 2000 R1.0.3 [3]).
    // The ETG is running the vendor ID service. To become a valid vendor ID, the manufacturer or the distributor has to become an ETG member
    // and has to fill a vendor ID request form.
    // The vendor ID is limited to 2 byte (from 0x0000 to 0xFFFF) from ETG. The rest (from 0x00010000 to 0xFFFFFFFF) will be handled by other organisations
    // like IEEE for example. The first vendor ID in the EtherCAT system is Privalix Automation (Vendor ID is 0x00000002).
    // The vendor ID will be stored into the following storages:
    // •   ESI file
    // •   Product EEPROM
    // •   Object dictionary
    // EtherCAT slave administration tools are using the ESI file contents (UTF-8 coded strings) to identify the vendor ID (decimal or hexadecimal representation).
    // The vendor specific protocols, which are using the vendor ID field, are storing the vendor ID in the product EEPROM (4 byte, bin format).
    // The value in the EEPROM has to match the interpreted value from the ESI XML code.
    // Some EtherCAT Master can readout the vendor ID from the EEPROM, therefore it is required that the vendor ID matches the
    // vendor ID from the ESI XML and the vendor ID in the EEPROM. The storage at the CoE object 0x1018 is optional, it has to match also.
    // The slave vendor is responsible that all four storages are using the same values.

    /// <summary>
    /// Class to build an EEPROM file for the EtherCAT master
    /// </summary>
    public class EsiSiiHandler
    {
        /// <summary>
        /// Get the contents of multiple xml ESI file's
        /// </summary>
        /// <param name="ESIFiles">The filesnames of the ESI files</param>
        /// <returns>A list with all required into</returns>
        public static List<DeviceDescription> GetDeviceDescriptions(string[] ESIFiles)
        {
            if (ESIFiles == null)
            {
                throw new ArgumentNullException("ESI files array shall not be null");
            }

            List<DeviceDescription> allDescriptions = new List<DeviceDescription>();

            for (int i = 0; i < ESIFiles.Length; i++)
            {
                allDescriptions.AddRange(GetDeviceDescriptions(ESIFiles[i]));
            }

            return allDescriptions;
        }

        /// <summary>
        /// Get the contents of one ESI xml file
        /// </summary>
        /// <param name="ESIFile">The filename of the ESI file</param>
        /// <returns>A list with all required information of this ESI file</returns>
        public static List<DeviceDescription> GetDeviceDescriptions(string ESIFile)
        {
            if (ESIFile == null)
            {
                throw new ArgumentNullException("ESIfile shall not be null");
            }

            if (!File.Exists(ESIFile))
            {
                throw new FileNotFoundException("File \"" + ESIFile + "\" does not exists.");
            }

            List<DeviceDescription> desc = new List<DeviceDescription>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            // Only files with a lower-case ".xml" extension are read; any other file yields an
            // empty list instead of an error, so a directory scan can pass every file through
            // here.
            if (Path.GetExtension(ESIFile) != ".xml")
            {
                return desc;
            }

            xmlDoc.Load(ESIFile);

            uint vendorID;

            // A file without a vendor id describes no usable devices and yields an empty list
            // rather than an exception.
            XmlNode vendorNode = xmlDoc.SelectSingleNode("/EtherCATInfo/Vendor/Id");
            if (vendorNode == null)
            {
                return desc;
            }

            string str = vendorNode.InnerText;

            // check the vendor id format (decimal or hex)
            if (str.StartsWith("#x"))
            {
                str = str.Replace("#x", "");
                vendorID = uint.Parse(str, NumberStyles.HexNumber);
            }
            else
            {
                vendorID = Convert.ToUInt32(str);
            }
            
            // get the list of devices
            XmlNodeList list = xmlDoc.SelectNodes("/EtherCATInfo/Descriptions/Devices/Device");

            foreach (XmlNode nd in list)
            {
                desc.Add(new DeviceDescription(nd, vendorID, ESIFile));
            }

            return desc;
        }
        
        /// <summary>
        /// Returns the eeprom Contents of the device with specified description
        /// </summary>
        /// <param name="description">The device description</param>
        /// <returns>The contents of the eeprom (object dictionary and i/o mapping)</returns>
        public static byte[] GetEEPROMContent(DeviceDescription description)
        {
            return GetEEPROMContent(description, false);
        }

        /// <summary>
        /// Returns the eeprom Contents of the device with specified description
        /// </summary>
        /// <param name="description">The device description</param>
        /// <param name="IgnoreEepromSize">if true all data will be added to the returned eeprom contents disregard of the eeprom size </param>
        /// <returns>The contents of the eeprom (object dictionary and i/o mapping)</returns>
        public static byte[] GetEEPROMContent(DeviceDescription description, bool IgnoreEepromSize)
        {
            List<byte> eeprom = new List<byte>();

            string configdata = string.Empty;
            ushort byteSize = 128;

            byte[] buffer;
            XmlNode n;
            bool coeRequired = false;
            bool eepromInsufficient = false;
            Logger log = Logger.Instance;

            // EEPROM SII Data Structures can be found in ETG1000.6 chapter 2
            n = description.DeviceNode.SelectSingleNode("Eeprom/Data");

            // A raw "Eeprom/Data" element takes precedence over everything else: its hex text
            // becomes the image as is, with no size check, padding or category generation.
            if (n != null)
            {
                // eeprom data was defined in the ESI file!
                string data = n.InnerText;
                // An odd number of hex digits gets a trailing '0', so "ABC" becomes the bytes
                // 0xAB, 0xC0.
                if (data.Length % 2 != 0)
                {
                    // the number of chars in the string shall be even
                    data += "0";
                }

                while (!string.IsNullOrEmpty(data))
                {
                    eeprom.Add(byte.Parse(data.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier));
                    data = data.Substring(2);
                }

                return eeprom.ToArray();
            }
            // read the ESC config data
            n = description.DeviceNode.SelectSingleNode("Eeprom/ConfigData");
            if (n == null)
            {
                throw new XmlException("The Element \"Eeprom.ConfigData\" shall be defined");
            }

            configdata = n.InnerText;
            // The config data is always 16 bytes (14 data bytes plus a two-byte CRC word), so the
            // vendor id that follows lands at byte offset 16.
            eeprom.AddRange(CalculateESCConfigData(configdata));

            // read in the eeprom size
            n = description.DeviceNode.SelectSingleNode("Eeprom/ByteSize");
            if (n != null)
            {
                byteSize = Convert.ToUInt16(n.InnerText);
            }
            else
            {
                throw new XmlException("The Element \"Eeprom.ByteSize\" shall be defined");
            }

            #region [- Byte 8  - 0x07: Vendor id... -]

            // BitConverter writes in machine byte order, which is little endian on .NET Framework
            // targets, matching the EEPROM word layout.
            eeprom.AddRange(BitConverter.GetBytes(description.VendorID));

            #endregion

            #region [- Byte 16 - 0x0F: Product code... -]

            n = description.DeviceNode.SelectSingleNode("Type");

            if (n == null)
            {
                // Returning an empty array here is distinct from the null returned when the image
                // overflows; callers must handle both.
                return new byte[0]; // there is no device type specified wich leads to no valid code, return empty byte[]
            }

            // Byte 10* "Product Code "( 0 -> n/a)
            eeprom.AddRange(ConvertHexDecValueToByteArray(n.Attributes["ProductCode"].Value, true, typeof(uint)));

            // Byte 12* "Revision Number " ( 0 -> n/a)
            eeprom.AddRange(ConvertHexDecValueToByteArray(n.Attributes["RevisionNo"].Value, true, typeof(uint)));

            // Byte 14* "Serial Number"( << 0)
            eeprom.AddRange(ConvertHexDecValueToByteArray(n.Attributes["SerialNo"] != null ? n.Attributes["SerialNo"].Value : "0", true, typeof(uint)));

            // Eight zero bytes keep the following bootstrap block at its fixed offset.
            eeprom.AddRange(new byte[8]);

            #endregion

            #region [- Byte 40 - 0x27: Bootstrap... -]

            n = description.DeviceNode.SelectSingleNode("Eeprom/BootStrap");

            if (n != null)
            {
                // The bootstrap hex text is copied unswapped and must supply exactly 8 bytes; a
                // shorter or longer value shifts every later field.
                eeprom.AddRange(StringToByteArray(n.InnerText, false));
            }
            else
            {
                eeprom.AddRange(new byte[8]);
            }

            #endregion

            #region [- Byte 48 - 0x2F: Mailbox SyncManager -]

            XmlAttribute attrib = null;
            XmlNode nRcv = null;
            XmlNode nSnd = null;

            // read in all mailbox sm addresses
            foreach (XmlNode nSM in description.DeviceNode.ChildNodes)
            {
                if (nSM.Name == "Sm")
                {
                    if (nSM.InnerText == "MBoxOut")
                    {
                        nRcv = nSM;
                    }

                    if (nSM.InnerText == "MBoxIn")
                    {
                        nSnd = nSM;
                    }

                    if (nRcv != null && nSnd != null)
                    {
                        break;
                    }
                }
            }

            // write the receiving mailbox SM first
            if (nRcv != null)
            {
                // write the start address
                attrib = nRcv.Attributes["StartAddress"];
                if (attrib != null)
                {
                    ushort addr = 0;

                    if (attrib.Value.StartsWith("#x"))
                    {
                        addr = ushort.Parse(attrib.Value.Replace("#x", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        addr = Convert.ToUInt16(attrib.Value);
                    }

                    eeprom.AddRange(BitConverter.GetBytes(addr));
                }
                else
                {
                    eeprom.Add(0);
                    eeprom.Add(0);
                }

                // write the size
                attrib = nRcv.Attributes["DefaultSize"];
                if (attrib != null)
                {
                    ushort size = 0;

                    if (attrib.Value.StartsWith("#x"))
                    {
                        size = ushort.Parse(attrib.Value.Replace("#x", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        size = Convert.ToUInt16(attrib.Value);
                    }

                    eeprom.AddRange(BitConverter.GetBytes(size));
                }
                else
                {
                    eeprom.Add(0);
                    eeprom.Add(0);
                }
            }
            else
            {
                // add empty values
                eeprom.AddRange(new byte[4]);
            }

            // write the sending mailbox SM next

            if (nSnd != null)
            {
                // write the start address
                attrib = nSnd.Attributes["StartAddress"];
                if (attrib != null)
                {
                    ushort addr = 0;

                    if (attrib.Value.StartsWith("#x"))
                    {
                        addr = ushort.Parse(attrib.Value.Replace("#x", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        addr = Convert.ToUInt16(attrib.Value);
                    }

                    eeprom.AddRange(BitConverter.GetBytes(addr));
                }
                else
                {
                    eeprom.Add(0);
                    eeprom.Add(0);
                }

                // write the size
                attrib = nSnd.Attributes["DefaultSize"];
                if (attrib != null)
                {
                    ushort size = 0;

                    if (attrib.Value.StartsWith("#x"))
                    {
                        size = ushort.Parse(attrib.Value.Replace("#x", ""), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        size = Convert.ToUInt16(attrib.Value);
                    }

                    eeprom.AddRange(BitConverter.GetBytes(size));
                }
                else
                {
                    eeprom.Add(0);
                    eeprom.Add(0);
                }
            }
            else
            {
                // add empty values
                eeprom.AddRange(new byte[4]);
            }

            #endregion

            #region [- Byte 56 - 0x37: Mailbox protocol...  -]

            // Each supported mailbox protocol sets its own bit; unknown child elements are
            // ignored, and only CoE marks the device as able to run without the PDO categories.
            ushort mbprot = 0;
            n = description.DeviceNode.SelectSingleNode("Mailbox");
            if (n != null)
            {
                // pick all supported protocols
                foreach (XmlNode mbNode in n.ChildNodes)
                {
                    switch (mbNode.Name)
                    {
                        case "CoE":
                            mbprot |= 0x04;
                            coeRequired = true;
                            break;
                        case "EoE":
                            mbprot |= 0x02;
                            break;
                        case "FoE":
                            mbprot |= 0x08;
                            break;
                        case "SoE":
                            mbprot |= 0x10;
                            break;
                        case "VoE":
                            mbprot |= 0x20;
                            break;
                        case "AoE":
                            mbprot |= 0x01;
                            break;
                    }
                }
            }

            eeprom.AddRange(BitConverter.GetBytes(mbprot));

            #endregion

            #region [- Byte 64 - 0x7F (Reserved) -]
            // 0x42 = 66 reserved bytes bring the header to 128 bytes before the size word.
            eeprom.AddRange(new byte[0x42]); // add .42 reserved bytes
            #endregion

            #region [- Byte 128 - 0x7F: EEPROM size in 1kbit -]
            // The eeprom size is stored in kbit decremented by 1. A value from 0 to 0xff shows 1kbit ... 256 kbit (up to  32 kbyte)

            ushort tmpval = 0;

            // For example, 2048 bytes gives 2048*8/1024 - 1 = 15; a size under 128 bytes makes
            // this negative and Convert throws an OverflowException.
            tmpval = Convert.ToUInt16((byteSize * 8 / 1024) - 1);


            eeprom.AddRange(BitConverter.GetBytes(tmpval));

            #endregion

            #region [- Byte 130 - 0x81: PDI control register -]
            // The word after the size is always written as 1.
            tmpval = 1;
            eeprom.AddRange(BitConverter.GetBytes(tmpval));
            #endregion

            #region [- Create the eeprom data blocks from now -]

            StringCategory strcat = new StringCategory(); // ETG.1000.6.5.8 SII Device Strings
            GeneralCategory gencat = new GeneralCategory(description); // ETG.1000.6.5.10, no references to Byte 40
            FMMUCategory fmmucat = new FMMUCategory(description); // ETG.1000.6.5.9
            SyncManagerCategory syncmancat = new SyncManagerCategory(description); // ETG.1000.6.5.12
            PDOCategory txpdo = new PDOCategory(CategoryType.TxPDO, description); // ETG.1000.6.5.15
            PDOCategory rxpdo = new PDOCategory(CategoryType.RxPDO, description); // ETG.1000.6.5.14
            DCCategory dccat = new DCCategory(description); // ETG.1000.6.5.16

            // calculate the remaining bytes in the eeprom
            // eeprom size must be at least the size of the mandatory strings (inofrmation of strings can be found in ETG1000.6 chapter 5.8.6/5.8.7

            // remove 2 Bytes for the last two words
            int freebytes = byteSize - 2;

            // remove the bytes of mandatory eeprom sections
            int neededbytes = 0;

            freebytes -= eeprom.Count;
            freebytes -= gencat.GetSiiData().Length;
            freebytes -= fmmucat.GetSiiData().Length;
            freebytes -= syncmancat.GetSiiData().Length;
            freebytes -= dccat.GetSiiData().Length;

            // The PDO categories are optional: they are dropped as a unit when they do not fit,
            // which is allowed only if CoE is supported.
            neededbytes = (txpdo.GetSiiData().Length + rxpdo.GetSiiData().Length);

            // now try to make the info fit inclding the pdo data
            if (!IgnoreEepromSize)
            {
                if (freebytes > 0)
                {
                    if (neededbytes > freebytes)
                    {
                        eepromInsufficient = true;
                        log.AppendToLogger("Create EEPROM content | PDO information skipped because eeprom size is insufficient.");
                    }
                    else
                    {
                        freebytes -= neededbytes;
                    }
                }

                // Without room for the mandatory categories, or without PDOs on a device that has
                // no CoE, no valid image can be built.
                if (freebytes < 0 || (eepromInsufficient && !coeRequired))
                {
                    throw new Exception("EEPROM too small for mandatory data, PDOs does not fit to EEPROM and CoE is not supported.");
                }
            }

            // ascerturn what sections to put out

            // Generdated Info
            ushort requiredbytes = gencat.GetRequiredStringCatBytes();
            if (IgnoreEepromSize || freebytes >= requiredbytes)
            {
                // References must be added before the category data is written below, since the
                // string indexes are placed into that data.
                gencat.AddStringReferences(ref strcat);
                freebytes -= requiredbytes;
            }
            else
            {
                log.AppendToLogger("Create EEPROM content | General category strings are not stored because eeprom size is insufficient.");
            }

            // DC Info
            requiredbytes = dccat.GetRequiredStringCatBytes();
            if (IgnoreEepromSize || freebytes >= requiredbytes)
            {
                dccat.AddStringReferences(ref strcat);
                freebytes -= requiredbytes;
            }
            else
            {
                log.AppendToLogger("Create EEPROM content | DC category strings are not stored because eeprom size is insufficient.");
            }


            // PDO strings are skipped together with the PDO categories themselves.
            if (!eepromInsufficient)
            {
                // TxPDO Info
                requiredbytes = txpdo.GetRequiredStringCatBytes();
                if (IgnoreEepromSize || freebytes >= requiredbytes)
                {

                    txpdo.AddStringReferences(ref strcat);
                    freebytes -= requiredbytes;
                }
                else
                {
                    log.AppendToLogger("Create EEPROM content | TxPDO category strings are not stored because eeprom size is insufficient.");
                }

                // RxPDO Info
                requiredbytes = rxpdo.GetRequiredStringCatBytes();
                if (IgnoreEepromSize || freebytes >= requiredbytes)
                {

                    rxpdo.AddStringReferences(ref strcat);
                    freebytes -= requiredbytes;
                }
                else
                {
                    log.AppendToLogger("Create EEPROM content | RxPDO category strings are not stored because eeprom size is insufficient.");
                }
            }

            // Add the string store (variables)
            if (strcat.StringList.Count > 0)
            {
                eeprom.AddRange(strcat.GetSiiData());
            }

            // Add the general info store (descriptions of strings from above with string references)
            eeprom.AddRange(gencat.GetSiiData());

            // Add the FMMU information store
            eeprom.AddRange(fmmucat.GetSiiData());

            // Add the syncmanager information store
            eeprom.AddRange(syncmancat.GetSiiData());

            if (!eepromInsufficient)
            {
                // Add the TxPDO objects
                eeprom.AddRange(txpdo.GetSiiData());

                // Add the RxPDO objects
                eeprom.AddRange(rxpdo.GetSiiData());
            }

            // Add the DC information store
            eeprom.AddRange(dccat.GetSiiData());

            #endregion

            // Size empty space in eeprom image
            if (!IgnoreEepromSize && eeprom.Count > byteSize - 2)
            {
                log.AppendToLogger(LogLevel.Error, string.Format("Create EEPROM content | Failed to create the eeprom content because eeprom size is insufficient. Required {0}Bytes ,Supported {1}Bytes", eeprom.Count, byteSize - 2));

                return null;
            }

            // The rest of the image is filled with 0xFF, the erased-memory value, so the result is
            // exactly byteSize long, or longer, unpadded, when IgnoreEepromSize lets it outgrow it.
            buffer = new byte[Math.Max(byteSize - eeprom.Count, 0)];

            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = 0xFF;
            }

            eeprom.AddRange(buffer);

            return eeprom.ToArray();
        }

        /// <summary>
        /// Create eeprom memory image files for the use with slave controllers.
        /// First implementation is a file in a SSC sample directory format reading in the eeprom content at startup
        /// </summary>
        /// <param name="data">The eeprom data (create with GetEEPROMContent())</param>
        /// <param name="file">The filename to use for writing</param>
        /// <param name="totlength">Total length of eeprom (make the file to be the specified size</param>
        /// <param name="infotext">Header showing device name, vendor id, 1018h-sub1 etc.</param>
        public static void CreateSscEepromHeader(byte[] data, string file, int totlength, string infotext)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data shall not be null");
            }

            List<string> fileout = new List<string>();

            fileout.Add(infotext);
            fileout.Add("unsigned char aEepromData[] = {");

            int i = 0;
            string dataline = string.Empty;
            List<byte> list = new List<byte>();

            list.AddRange(data);

            i = list.Count;

            // Data longer than totlength is written in full and never truncated; only shorter data
            // is padded with 0xFF.
            for (; i < totlength; i++)
            {
                list.Add(0xFF);
            }

            for (i = 0; i < (list.Count); i++)
            {
                // The array text is wrapped at 16 values per line.
                if (i > 0 && (i % 16) == 0)
                {
                    fileout.Add(dataline);
                    dataline = string.Empty;
                }

                // no comma after the last entry
                if (i < list.Count - 1)
                {
                    dataline += "0x" + list[i].ToString("X2") + ",";
                }
                else
                {
                    dataline += "0x" + list[i].ToString("X2");
                }
            }

            // The closing brace is appended only when there is data; empty data with totlength 0
            // leaves the C array unterminated.
            if (!string.IsNullOrEmpty(dataline))
            {
                
                    dataline += "};";
                    
                
                fileout.Add(dataline);
                dataline = string.Empty;
            }

            fileout.Add(Environment.NewLine);

            
            File.WriteAllLines(file, fileout.ToArray());
        }

        /// <summary>
        /// Only "true" (in any letter case) and "1" count as true; null, empty and any other text
        /// count as false.
        /// </summary>
        internal static bool GetBoolean(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }

            if (value.Equals("true", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }

            if (value == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Calculate the ESC config data
        /// </summary>
        /// <param name="configdata">The raw config data as hex string</param>
        /// <returns>The raw config data with crc byte added</returns>
        public static byte[] CalculateESCConfigData(string configdata)
        {
            if (string.IsNullOrEmpty(configdata))
            {
                return new byte[16];
            }

            // At most 14 bytes (28 hex digits) are accepted; shorter input is right-padded with
            // '0' to 14 bytes before the CRC is taken.
            if (configdata.Length > (14 * 2))
            {
                throw new ArgumentException(string.Format("The ESC config data shall less or equal 14 Byte (see ETG.2010), '{0}'", configdata));
            }

            // get the bytes
            List<byte> buffer = StringToByteArray(configdata.PadRight(14 * 2, '0'), false).ToList();

            // calculate the last byte ( CRC): poly8 value 7, init value 0xff
            ushort temp = 0xff;

            // poly8 calculation
            for (int i = 0; i < 14; i++)
            {
                temp ^= buffer[i];

                for (int cnt = 0; cnt < 8; cnt++)
                {
                    if ((temp & 0x80) > 0)
                    {
                        temp = Convert.ToUInt16(((temp << 1) ^ 0x07) & 0xFFFF);
                    }
                    else
                    {
                        temp <<= 1;
                    }
                }
            }

            temp &= 0xff;

            // The CRC is added as a 16-bit word, giving 16 bytes in total: the CRC byte followed
            // by a zero byte.
            buffer.AddRange(BitConverter.GetBytes(temp));

            return buffer.ToArray();
        }

        private static byte[] StringToByteArray(string str, bool swapped)
        {
            // An odd trailing hex digit is dropped; with swapped set, the byte order is reversed.
            int NumberChars = str.Length / 2;
            byte[] bytes = new byte[NumberChars];

            for (int i = 0; i < NumberChars; i++)
            {
                if (!swapped)
                {
                    bytes[i] = byte.Parse(str.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    bytes[NumberChars - i - 1] = byte.Parse(str.Substring(2 * i, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }

            return bytes;
        }

        /// <summary>
        /// check for a hexadezimal number and convert it do size, if not return the converted number from decimal value
        /// </summary>
        /// <param name="value">Value in string format</param>
        /// <param name="swapped">Swap data bytes </param>
        /// <param name="numtype">Type of the return or the hex string (new code is only working going upto uint)</param>
        /// <returns>Convert hex to raw byte[]</returns>
        internal static byte[] ConvertHexDecValueToByteArray(string value, bool swapped, Type numtype)
        {
            if (value.StartsWith("#x"))
            {
                // Hex values are left-padded to 8 digits whatever numtype is, so the hex path
                // always returns 4 bytes, while decimal values return 1, 2 or 4 bytes according to
                // numtype.
                return (StringToByteArray(value.Replace("#x", "").PadLeft(2 * 4, '0'), swapped));
            }
            else
            {
                if (numtype == typeof(ushort))
                {
                    return BitConverter.GetBytes(Convert.ToUInt16(value));
                }

                if (numtype == typeof(byte))
                {
                    return new byte[] { Convert.ToByte(value) };
                }

                return BitConverter.GetBytes(Convert.ToUInt32(value));
            }
        }

        /// <summary>
        /// Converts a string representing an uint number (hex or dec) to ushort
        /// </summary>
        /// <param name="value">The string containing the value (e.g. "#x58" or "23")</param>
        /// <param name="swapped">Swap the bytes</param>
        /// <returns>The ushort value</returns>
        internal static ushort ConvertHexDecValueToUint16(string value, bool swapped)
        {
            if (value.StartsWith("#x"))
            {
                // Swapping applies only to hex input; decimal input is returned unswapped.
                ushort retVal =  ushort.Parse(value.Replace("#x", ""), System.Globalization.NumberStyles.HexNumber);

                if (swapped)
                {
                    return SwapUInt16(retVal);
                }

                return retVal;
            }
            else
            {
                return Convert.ToUInt16(value);
            }
        }

        private static ushort SwapUInt16(ushort inValue)
        {
            return (ushort)(((inValue & 0xFF00) >> 8) | ((inValue & 0x00FF) << 8));
        }

        private static uint SwapUInt32(uint inValue)
        {
            return (uint)(((inValue & 0xFF000000) >> 24) | ((inValue & 0x00FF0000) >> 8) | ((inValue & 0x0000FF00) << 8) | ((inValue & 0x000000FF) << 24));
        }
    }
}
