using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ET9300Utilities.Sii
{

    /// <summary>
    /// Basic class to inherit from when defining categories in the SII
    /// </summary>
#pragma warning disable S1104
    internal class Category
#pragma warning restore S1104
    {
        /// <summary>
        /// The type of category
        /// </summary>
        private CategoryType _Type;
        internal CategoryType Type
        {
            get
            {
                return _Type;
            }
        }

        /// <summary>
        /// Indicating a vendor specific category; false = standard ETG category, true = device specific category
        /// </summary>
        private bool _VendorSpecific;

        internal bool VendorSpecific
        {
            get 
            {
                return _VendorSpecific;
            }
        }

        /// <summary>
        /// The number of bytes of data, excluding the standard category header (2 bytes, full uint16)
        /// </summary>
        private UInt16 _Length;

        internal UInt16 Length
        {
            get 
            {
                return _Length;
            }
            set
            {
                _Length = value;
            }
        }
        internal Category()
        {
            _Type = CategoryType.NOP;
            _VendorSpecific = false;
            _Length = 0;
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type"></param>
        internal Category(CategoryType type)
        {
            _Type = type;
            _VendorSpecific = false;
            _Length = 0;
        }

        /// <summary>
        /// Writes the 4 byte header: category type then word count, both little endian. For Length
        /// 32 the header is type followed by 0x10 0x00.
        /// </summary>
        internal virtual byte[] GetSiiData()
        {
            List<byte> ret = new List<byte>();
            ret.AddRange(BitConverter.GetBytes(Convert.ToUInt16(Type)));
            if(VendorSpecific)
            {
                // Clears the top bit of the high byte of the type for vendor specific categories.
                ret[1] &= 0x7F;
            }
            // The header holds the length in 16 bit words, so an odd Length loses its last byte
            // here unless the caller pads it.
            UInt16 n = Convert.ToUInt16(Length / 2);
            ret.AddRange(BitConverter.GetBytes(n));
            return ret.ToArray();
        }

        internal virtual UInt16 GetRequiredStringCatBytes()
        {
            return 0;
        }

        internal virtual void AddStringReferences(ref StringCategory strcat)
        {

        }

    }

    /// <summary>
    /// A class that defines the structure of the string category part of the SII eeprom data.
    /// </summary>
    internal class StringCategory : Category
    {

        /// <summary>
        /// The list of all strins that are referred to in the SII eeprom data.
        /// </summary>
        private List<string> _StringList;

        /// <summary>
        /// The 8 bit value defining the number of strings included in the string category of the EEPROM data
        /// </summary>
        internal byte NumberOfStrings
        {
            get
            {
                if(_StringList == null)
                {
                    return 0;
                }
                return Convert.ToByte(_StringList.Count);
            }
        }

        internal List<string> StringList
        {
            get
            {
                return _StringList;
            }
        }
        internal StringCategory() : base(CategoryType.Strings)
        {
            _StringList = new List<string>();
        }

        /// <summary>
        /// Adds a string to the list of string items and returns the index of the string after being added.
        /// </summary>
        /// <param name="str">string: the string to be added to the list of strings in the string category.</param>
        /// <returns>byte: the 1 based index value associated with the string added to the list.</returns>
        internal byte AddString(string str)
        {
            byte retval = 0;
            // Once 255 strings are held, further new strings get index 0, which means "no string".
            if(_StringList.Count == 255)
            {
                // 8 bit value max reached
                return retval;
            }
            // Null or empty strings are not stored and also return index 0.
            if(!string.IsNullOrEmpty(str))
            {
                int idx = _StringList.IndexOf(str);
                if(idx < 0)
                {
                    // doesn't exist yet in string list
                    _StringList.Add(str);
                    // The first string added also reserves the leading count byte.
                    if(Length == 0)
                    {
                        // account the 8 bit value indicating the number of strings in the string category.
                        Length = 1;
                    }
                    // Each new string costs one length byte plus its characters, for example "EL"
                    // adds 3. Duplicates add nothing and reuse the existing index.
                    Length += Convert.ToUInt16(str.Length + 1);
                    // output is 1 based
                    retval = Convert.ToByte(_StringList.Count);
                }
                else
                {
                    // output is 1 based
                    retval = Convert.ToByte(idx + 1);
                }
            }
            return retval;
        }

        /// <summary>
        /// Layout is the header, the count byte, then per string a length byte followed by one byte
        /// per character; characters above 255 make Convert.ToByte throw.
        /// </summary>
        internal override byte[] GetSiiData()
        {
            List<byte> ret = new List<byte>();

            // The original length is kept so the header can be rounded up and the extra byte
            // added.
            int len = Length;
            // always need to have an even number of bytes for string length;
            // by default this is not per definition, but by practice it must be
            // otherwise ethercat master will fail reading all SII data.
            if (len % 2 > 0)
            {
                // For example Length 7 is briefly raised to 8 so the header reports 4 words.
                Length++;
            }

            ret.AddRange(base.GetSiiData());
            if (NumberOfStrings > 0)
            {
                ret.Add(NumberOfStrings);
                for (int i = 0; i < StringList.Count; i++)
                {
                    ret.Add(Convert.ToByte(StringList[i].Length));
                    foreach (char c in StringList[i].ToCharArray())
                    {
                        ret.Add(Convert.ToByte(c));
                    }
                }
            }

            // fillup with an extra byte.
            if (len % 2 > 0)
            {
                // Length is restored so repeated calls give the same result; the zero byte fills
                // the word counted above.
                Length--;
                ret.Add(0);
            }

            return ret.ToArray();
        }
    }

    internal class GeneralCategory : Category
    {
        private byte _GroupIdx;
        private string _GroupString;
        private byte _ImgIdx;
        private string _ImageString;
        private byte _OrderIdx;
        private string _OrderString;
        private byte _NameIdx;
        private string _NameString;
        private byte _CoEDetails;
        private byte _FoEDetails;
        private byte _EoEDetails;
        private byte _Flags;
        private Int16 _CurrentOnEbus;
        private UInt16 _PhysicalPorts;
        private UInt16 _PhysicalMemoryAddress;

        internal byte GroupIdx
        {
            get
            {
                return _GroupIdx;
            }
        }

        internal byte ImgIdx
        {
            get
            {
                return _ImgIdx;
            }
        }

        public byte OrderIdx
        {
            get
            {
                return _OrderIdx;
            }
        }

        public byte NameIdx
        {
            get
            {
                return _NameIdx;
            }
        }

        internal byte CoEDetails
        {
            get
            {
                return _CoEDetails;
            }
        }

        public byte FoEDetails
        {
            get
            {
                return _FoEDetails;
            }
        }

        public byte EoEDetails
        {
            get
            {
                return _EoEDetails;
            }
        }

        public byte Flags
        {
            get
            {
                return _Flags;
            }
        }

        public Int16 CurrentOnEbus
        {
            get
            {
                return _CurrentOnEbus;
            }
        }

        public UInt16 PhysicalPorts
        {
            get
            {
                return _PhysicalPorts;
            }
        }

        public UInt16 PhysicalMemoryAddress
        {
            get
            {
                return _PhysicalMemoryAddress;
            }
        }

        internal GeneralCategory() : base(CategoryType.General)
        {
            // The general category body is a fixed 32 bytes, matching the bytes GetSiiData writes
            // after the header.
            Length = 32;
            _GroupIdx = 0;
            _GroupString = string.Empty;
            _ImgIdx = 0;
            _ImageString = string.Empty;
            _OrderIdx = 0;
            _OrderString = string.Empty;
            _NameIdx = 0;
            _NameString = string.Empty;
            _CoEDetails = 0;
            _FoEDetails = 0;
            _EoEDetails = 0;
            _Flags = 0;
            _CurrentOnEbus = 0;
            _PhysicalPorts = 0;
            _PhysicalMemoryAddress = 0;
        }

        internal GeneralCategory(DeviceDescription description) : base(CategoryType.General)
        {
            Length = 32;
            _GroupIdx = 0;
            _GroupString = string.Empty;
            _ImgIdx = 0;
            _ImageString = string.Empty;
            _OrderIdx = 0;
            _OrderString = string.Empty;
            _NameIdx = 0;
            _NameString = string.Empty;
            _CoEDetails = 0;
            _FoEDetails = 0;
            _EoEDetails = 0;
            _Flags = 0;
            _CurrentOnEbus = 0;
            _PhysicalPorts = 0;
            _PhysicalMemoryAddress = 0;

            System.Xml.XmlNode devicenode = description.DeviceNode.SelectSingleNode("GroupType");
            if (devicenode != null)
            {
                _GroupString = devicenode.InnerText;
            }
            devicenode = description.DeviceNode.SelectSingleNode("Name");
            if (devicenode != null)
            {
                _NameString = devicenode.InnerText;
            }
            // Only the text of Type is read, so its attributes do not end up in the order string.
            devicenode = description.DeviceNode.SelectSingleNode("Type/text()");
            if (devicenode != null)
            {
                _OrderString = devicenode.InnerText;
                if(string.IsNullOrEmpty(_NameString))
                {
                    // A device without a Name uses its Type text as the name as well.
                    _NameString = _OrderString;
                }
            }
            else
            {
                // Without Type text the order string falls back to the name, which may itself be
                // empty.
                _OrderString = _NameString;
            }

            devicenode = description.DeviceNode.SelectSingleNode("Mailbox");
            if(devicenode != null)
            {
                // Any Mailbox element sets this flag, even when it has no protocol children.
                _Flags |= 0x04;
            }

            devicenode = description.DeviceNode.SelectSingleNode("Type/@UseLrdLwr");
            if (devicenode != null)
            {
                // Only "TRUE" or "1" in any case set the flag; other text is ignored without
                // error.
                string s = devicenode.InnerText.ToUpper();
                if((s == "TRUE") || (s == "1"))
                {
                    _Flags |= 0x02;
                }
            }

            devicenode = description.DeviceNode.SelectSingleNode("Info/IdentificationReg134");
            if(devicenode != null)
            {
                string s = devicenode.InnerText.ToUpper();
                if ((s == "TRUE") || (s == "1"))
                {
                    _Flags |= 0x08;
                }
            }

            devicenode = description.DeviceNode.SelectSingleNode("Info/IdentificationAdo");
            if(devicenode != null)
            {
                string s = devicenode.InnerText.ToUpper();
                try
                {
                    // Values are uppercased first, so both "#x" and "#X" prefixes are read as hex;
                    // any other value must be decimal.
                    if (s.StartsWith("#X"))
                    {
                        _PhysicalMemoryAddress = UInt16.Parse(s.Substring(2), System.Globalization.NumberStyles.AllowHexSpecifier);
                    }
                    else
                    {
                        _PhysicalMemoryAddress = UInt16.Parse(s);
                    }
                }
                catch(Exception ex)
                {
                    // A malformed or out of range value stops the build with the bad text named in
                    // the message.
                    throw new Exception(string.Format("Failed to get Uint16 value from IdentificationAdo value ({0})", s), ex);
                }
                // An address of zero leaves the flag clear.
                if(_PhysicalMemoryAddress != 0)
                {
                    _Flags |= 0x10;
                }
            }

            devicenode = description.DeviceNode.SelectSingleNode("Mailbox/CoE");
            if (devicenode != null)
            {
                // Bit 0 marks CoE support; the attributes below add bits 1 to 5 only when their
                // value reads as true.
                _CoEDetails = 1;
                foreach(System.Xml.XmlAttribute attr in devicenode.Attributes)
                {
                    switch(attr.Name)
                    {
                        case "SdoInfo":
                            if(EsiSiiHandler.GetBoolean(attr.Value))
                            {
                                _CoEDetails |= 0x02;
                            }
                            break;
                        case "PdoAssign":
                            if (EsiSiiHandler.GetBoolean(attr.Value))
                            {
                                _CoEDetails |= 0x04;
                            }
                            break;
                        case "PdoConfig":
                            if (EsiSiiHandler.GetBoolean(attr.Value))
                            {
                                _CoEDetails |= 0x08;
                            }
                            break;
                        case "PdoUpload":
                            if (EsiSiiHandler.GetBoolean(attr.Value))
                            {
                                _CoEDetails |= 0x10;
                            }
                            break;
                        case "CompleteAccess":
                            if (EsiSiiHandler.GetBoolean(attr.Value))
                            {
                                _CoEDetails |= 0x20;
                            }
                            break;
                    }
                }
            }
            devicenode = description.DeviceNode.SelectSingleNode("Mailbox/FoE");
            if (devicenode != null)
            {
                _FoEDetails = 1;
            }
            devicenode = description.DeviceNode.SelectSingleNode("Mailbox/EoE");
            if (devicenode != null)
            {
                _EoEDetails = 1;
            }

            System.Xml.XmlAttribute physicals = description.DeviceNode.Attributes["Physics"];
            if(physicals != null)
            {
                // Each character of Physics describes one port in its own 4 bit nibble: 'Y' sets
                // 1, 'K' sets 3, others leave 0. Example: "YY" gives 0x0011, "KY" gives 0x0013.
                char[] p = physicals.Value.ToCharArray();
                for (int i = 0; i < p.Length; i++)
                {
                    if(p[i] == 'Y')
                    {
                        // A fifth port character would shift past 16 bits and Convert.ToUInt16
                        // would throw.
                        _PhysicalPorts |= Convert.ToUInt16(0x01 << (i * 4));
                    }
                    else if (p[i] == 'K')
                    {
                        _PhysicalPorts |= Convert.ToUInt16(0x03 << (i * 4));
                    }
                }
            }
        }
        /// <summary>
        /// The 32 body bytes must be written in this order; multi byte values use BitConverter,
        /// which is little endian on the platforms .NET Framework runs on.
        /// </summary>
        internal override byte[] GetSiiData()
        {
            List<byte> ret = new List<byte>();
            ret.AddRange(base.GetSiiData());
            ret.Add(GroupIdx);
            ret.Add(ImgIdx);
            ret.Add(OrderIdx);
            ret.Add(NameIdx);
            ret.Add(0); //Reserved1
            ret.Add(_CoEDetails);
            ret.Add(_FoEDetails);
            ret.Add(_EoEDetails);
            ret.Add(0); //Reserved2
            ret.Add(0); //Reserved3
            ret.Add(0); //Reserved4
            ret.Add(_Flags);
            ret.AddRange(BitConverter.GetBytes(_CurrentOnEbus));
            // The group index is written a second time at this position.
            ret.Add(_GroupIdx);
            ret.Add(0); //Enum capability
            ret.AddRange(BitConverter.GetBytes(_PhysicalPorts));
            ret.AddRange(BitConverter.GetBytes(_PhysicalMemoryAddress));
            ret.AddRange(new byte[12]); //Reserved bytes
            return ret.ToArray();
        }

        /// <summary>
        /// Counts one length byte plus the characters for each non empty string; duplicates between
        /// the strings are counted twice here even though AddString stores them once.
        /// </summary>
        internal override UInt16 GetRequiredStringCatBytes()
        {
            UInt16 ret = 0;
            if(!string.IsNullOrEmpty(_GroupString))
            {
                ret +=Convert.ToUInt16(_GroupString.Length + 1);
            }
            if (!string.IsNullOrEmpty(_ImageString))
            {
                ret += Convert.ToUInt16(_ImageString.Length + 1);
            }
            if (!string.IsNullOrEmpty(_OrderString))
            {
                ret += Convert.ToUInt16(_OrderString.Length + 1);
            }
            if (!string.IsNullOrEmpty(_NameString))
            {
                ret += Convert.ToUInt16(_NameString.Length + 1);
            }
            return ret;
        }

        /// <summary>
        /// Indexes are only valid after this has run against the string category that is written
        /// out; before that they are all 0.
        /// </summary>
        internal override void AddStringReferences(ref StringCategory strcat)
        {

            if (!string.IsNullOrEmpty(_GroupString))
            {
                _GroupIdx = strcat.AddString(_GroupString);
            }
            if (!string.IsNullOrEmpty(_ImageString))
            {
                _ImgIdx = strcat.AddString(_ImageString);
            }
            if (!string.IsNullOrEmpty(_OrderString))
            {
                _OrderIdx = strcat.AddString(_OrderString);
            }
            if (!string.IsNullOrEmpty(_NameString))
            {
                _NameIdx = strcat.AddString(_NameString);
            }
        }
    }

    /// <summary>
    /// Base of the categories whose body is read once from the device description: the body
    /// bytes, and where in them a string index stands with the string it refers to.
    /// </summary>
    internal class DataCategory : Category
    {
        private List<byte> _Data;
        private List<KeyValuePair<int, string>> _Names;

        internal List<byte> Data
        {
            get
            {
                return _Data;
            }
        }

        internal DataCategory(CategoryType type) : base(type)
        {
            _Data = new List<byte>();
            _Names = new List<KeyValuePair<int, string>>();
        }

        /// <summary>
        /// The text of the element or attribute (e.g. "@Sm") below the node; null when absent.
        /// </summary>
        internal static string GetText(System.Xml.XmlNode node, string xpath)
        {
            System.Xml.XmlNode n = node.SelectSingleNode(xpath);
            return n != null ? n.InnerText : null;
        }

        /// <summary>
        /// The bit when the attribute of the node reads as true (see EsiSiiHandler.GetBoolean), else 0.
        /// </summary>
        internal static int GetFlag(System.Xml.XmlNode node, string attribute, int bit)
        {
            return EsiSiiHandler.GetBoolean(GetText(node, "@" + attribute)) ? bit : 0;
        }

        /// <summary>
        /// Adds an ESI number ("#x.." hex or decimal, negative where the field is signed) as size
        /// little endian bytes; an absent value is 0.
        /// </summary>
        internal void AddNumber(string value, int size)
        {
            byte[] bytes = new byte[8];
            if (value != null)
            {
                bytes = value.StartsWith("#x") ? EsiSiiHandler.ConvertHexDecValueToByteArray(value, true, typeof(uint)) : BitConverter.GetBytes(Convert.ToInt64(value));
            }
            _Data.AddRange(bytes.Take(size));
        }

        /// <summary>
        /// Adds the index byte of a name; it stays 0 until AddStringReferences.
        /// </summary>
        internal void AddName(string name)
        {
            _Names.Add(new KeyValuePair<int, string>(_Data.Count, name));
            _Data.Add(0);
        }

        /// <summary>
        /// A device without any of the category's elements gets no category at all, not even the
        /// header.
        /// </summary>
        internal override byte[] GetSiiData()
        {
            if (_Data.Count == 0)
            {
                return new byte[0];
            }
            Length = Convert.ToUInt16(_Data.Count);
            return base.GetSiiData().Concat(_Data).ToArray();
        }

        /// <summary>
        /// One length byte plus the characters for each non empty name, as GeneralCategory counts.
        /// </summary>
        internal override UInt16 GetRequiredStringCatBytes()
        {
            UInt16 ret = 0;
            foreach (KeyValuePair<int, string> name in _Names)
            {
                if (!string.IsNullOrEmpty(name.Value))
                {
                    ret += Convert.ToUInt16(name.Value.Length + 1);
                }
            }
            return ret;
        }

        internal override void AddStringReferences(ref StringCategory strcat)
        {
            foreach (KeyValuePair<int, string> name in _Names)
            {
                _Data[name.Key] = strcat.AddString(name.Value);
            }
        }
    }

    /// <summary>
    /// FMMU category (ETG.1000.6 5.9): one usage byte per Fmmu element, padded to whole words.
    /// </summary>
    internal class FMMUCategory : DataCategory
    {
        internal FMMUCategory(DeviceDescription description) : base(CategoryType.FMMU)
        {
            foreach (System.Xml.XmlNode fmmu in description.DeviceNode.SelectNodes("Fmmu"))
            {
                // Outputs 1, Inputs 2, MBoxState 3, anything else 0.
                Data.Add(Convert.ToByte(Array.IndexOf(new string[] { "Outputs", "Inputs", "MBoxState" }, fmmu.InnerText) + 1));
            }
            if (Data.Count % 2 > 0)
            {
                Data.Add(0xFF);
            }
        }
    }

    /// <summary>
    /// SyncManager category (ETG.1000.6 5.12): 8 bytes per Sm element.
    /// </summary>
    internal class SyncManagerCategory : DataCategory
    {
        internal SyncManagerCategory(DeviceDescription description) : base(CategoryType.SyncManager)
        {
            foreach (System.Xml.XmlNode sm in description.DeviceNode.SelectNodes("Sm"))
            {
                AddNumber(GetText(sm, "@StartAddress"), 2);
                AddNumber(GetText(sm, "@DefaultSize"), 2);
                AddNumber(GetText(sm, "@ControlByte"), 1);
                Data.Add(0); // status
                Data.Add(Convert.ToByte(GetFlag(sm, "Enable", 0x01) | GetFlag(sm, "Virtual", 0x04) | GetFlag(sm, "OpOnly", 0x08)));
                // MBoxOut 1, MBoxIn 2, Outputs 3, Inputs 4, anything else 0.
                Data.Add(Convert.ToByte(Array.IndexOf(new string[] { "MBoxOut", "MBoxIn", "Outputs", "Inputs" }, sm.InnerText) + 1));
            }
        }
    }

    /// <summary>
    /// TxPDO or RxPDO category (ETG.1000.6 5.14/5.15): all TxPdo (RxPdo) elements, 8 bytes per
    /// PDO followed by 8 bytes per entry.
    /// </summary>
    internal class PDOCategory : DataCategory
    {
        /// <summary>
        /// CoE base data type codes of the ESI DataType texts; any other type is 0.
        /// </summary>
        private static readonly Dictionary<string, byte> DataTypes = new Dictionary<string, byte>
        {
            { "BOOL", 0x01 }, { "BIT", 0x01 }, { "SINT", 0x02 }, { "INT", 0x03 }, { "DINT", 0x04 },
            { "USINT", 0x05 }, { "UINT", 0x06 }, { "UDINT", 0x07 }, { "REAL", 0x08 }, { "LREAL", 0x11 },
            { "LINT", 0x15 }, { "ULINT", 0x1B }, { "BIT1", 0x30 }, { "BIT2", 0x31 }, { "BIT3", 0x32 },
            { "BIT4", 0x33 }, { "BIT5", 0x34 }, { "BIT6", 0x35 }, { "BIT7", 0x36 }, { "BIT8", 0x37 }
        };

        internal PDOCategory(CategoryType type, DeviceDescription description) : base(type)
        {
            string element = (type == CategoryType.TxPDO) ? "TxPdo" : "RxPdo";
            foreach (System.Xml.XmlNode pdo in description.DeviceNode.SelectNodes(element))
            {
                System.Xml.XmlNodeList entries = pdo.SelectNodes("Entry");
                string sm = GetText(pdo, "@Sm");
                AddNumber(GetText(pdo, "Index"), 2);
                Data.Add(Convert.ToByte(entries.Count));
                AddNumber(sm ?? "255", 1);
                Data.Add(0); // synchronization
                AddName(GetText(pdo, "Name"));
                // Mandatory 0x0001, assigned to a sync manager 0x0002, Fixed 0x0010, Virtual 0x0020.
                int flags = GetFlag(pdo, "Mandatory", 0x0001) | (sm != null ? 0x0002 : 0) | GetFlag(pdo, "Fixed", 0x0010) | GetFlag(pdo, "Virtual", 0x0020);
                Data.AddRange(BitConverter.GetBytes(Convert.ToUInt16(flags)));

                foreach (System.Xml.XmlNode entry in entries)
                {
                    byte datatype = 0;
                    AddNumber(GetText(entry, "Index"), 2);
                    AddNumber(GetText(entry, "SubIndex"), 1);
                    AddName(GetText(entry, "Name"));
                    DataTypes.TryGetValue(GetText(entry, "DataType") ?? string.Empty, out datatype);
                    Data.Add(datatype);
                    AddNumber(GetText(entry, "BitLen"), 1);
                    Data.AddRange(new byte[2]); // flags
                }
            }
        }
    }

    /// <summary>
    /// DC category (ETG.1000.6 5.16): 24 bytes per Dc/OpMode element.
    /// </summary>
    internal class DCCategory : DataCategory
    {
        internal DCCategory(DeviceDescription description) : base(CategoryType.DC)
        {
            foreach (System.Xml.XmlNode opmode in description.DeviceNode.SelectNodes("Dc/OpMode"))
            {
                AddNumber(GetText(opmode, "CycleTimeSync0"), 4);
                AddNumber(GetText(opmode, "ShiftTimeSync0"), 4);
                AddNumber(GetText(opmode, "ShiftTimeSync1"), 4);
                AddNumber(GetText(opmode, "CycleTimeSync1/@Factor"), 2);
                AddNumber(GetText(opmode, "AssignActivate"), 2);
                AddNumber(GetText(opmode, "CycleTimeSync0/@Factor"), 2);
                AddName(GetText(opmode, "Name"));
                AddName(GetText(opmode, "Desc"));
                Data.AddRange(new byte[4]); // reserved
            }
        }
    }
}
