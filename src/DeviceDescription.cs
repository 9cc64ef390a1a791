/*
 * Wraps one Device element of an ESI XML document with the vendor ID and file path it came from,
 * and turns it into a display string. The constructor takes the name from a leading Type child. It
 * parses the Type element's RevisionNo and ProductCode attributes, hex ("#x...") or decimal, into
 * 32-bit values through EsiSiiHandler.ConvertHexDecValueToByteArray. ToString shows the plain name
 * when the revision is 0 and appends the revision in hex otherwise. For the Privalix vendor ID, it
 * instead returns a product string that the static GetPrivalixProductString decodes from the
 * product code and revision.
 */
using System;
using System.Text;
using System.Xml;

namespace ET9300Utilities
{
    /// <summary>
    /// An element of a given ESI XML file
    /// </summary>
    public class DeviceDescription
    {
        /// <summary>
        /// The Device element itself; EsiSiiHandler reads its Eeprom, Sm and Mailbox children when
        /// building EEPROM content.
        /// </summary>
        private XmlNode _DeviceNode;
        /// <summary>
        /// Set only when the first child of the device node is Type, otherwise stays null.
        /// </summary>
        private string _Name;
        private System.UInt32 _VendorID;
        private string _ESIFile;

        /// <summary>
        /// The revision number of the device
        /// <para>It is simply a convenience value so that you do not have to chain.Attributes["RevisionNo"].Value everytime you reference the dev.</para>
        /// </summary>
        private UInt32 _Rev;

        /// <summary>
        /// Read from the same Type element as _Rev and used only for the Privalix product string.
        /// </summary>
        private UInt32 _ProductCode; // Ditto

        /// <summary>
        /// Returns the XML node for a given slave in the ESI file
        /// </summary>
        public XmlNode DeviceNode
        {
            get
            {
                return _DeviceNode;
            }
        }

        /// <summary>
        /// Gets the name of the slave in the ESI file 
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
        }

        /// <summary>
        /// Returns the file containing the device description
        /// </summary>
        public string ESIFile
        {
            get
            {
                return _ESIFile;
            }
        }

        /// <summary>
        /// Gets the slave vendor ID
        /// </summary>
        public UInt32 VendorID
        {
            get
            {
                return _VendorID;
            }
        }

        
        /// <summary>
        /// Formatted slave ID in a string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A revision of 0, also the value when RevisionNo is missing, means the name is shown
            // unchanged.
            if(_Rev > 0)
            {
                string type = Name;

                if (_VendorID == (uint)VendorIDs.Privalix)
                {
                    type = GetPrivalixProductString(_ProductCode, _Rev);

                }
                else
                {
                    // For example, Name "X" with revision 0x12 gives "X (rev 0x12)".
                    type = type + " (rev 0x" + _Rev.ToString("X") + ")";
                }

                return type;

            }

            return Name;
        }
        
        /// <summary>
        /// Creates the description of a device found in an ESI file
        /// </summary>
        public DeviceDescription(XmlNode node, UInt32 vendorID, string file)
        {
            // use the type element for the device name
            if (node.FirstChild.Name == "Type")
            {
                // Only the very first child is checked; if it is another node, _Name stays null
                // and ToString returns null at revision 0 or just the " (rev 0x..)" part.
                _Name = node.FirstChild.InnerText;

            }

            _ESIFile = file;
            _VendorID = vendorID;
            _DeviceNode = node;
            // Both start at 0 so a missing attribute reads as "no revision" in ToString and as an
            // all-zero product code.
            _Rev = 0;
            _ProductCode = 0;

            if (_DeviceNode != null)
            {
                XmlNode typenode = _DeviceNode.SelectSingleNode("Type");
                // swapped=true reverses the parsed hex bytes, so BitConverter on a little-endian
                // host reads back the written number: "#x10" is padded to "00000010", becomes
                // bytes 10 00 00 00 and gives 0x10; decimal text goes through
                // BitConverter.GetBytes and round-trips the same way.
                if (typenode != null && typenode.Attributes["RevisionNo"] != null)
                {
                    // convert the string to uint32
                    _Rev = BitConverter.ToUInt32(EsiSiiHandler.ConvertHexDecValueToByteArray(typenode.Attributes["RevisionNo"].Value, true, typeof(UInt32)),0);
                }

                if (typenode != null && typenode.Attributes["ProductCode"] != null)
                {
                    _ProductCode = BitConverter.ToUInt32(EsiSiiHandler.ConvertHexDecValueToByteArray(typenode.Attributes["ProductCode"].Value, true, typeof(UInt32)),0);
                }


            }
        }

        /// <summary>
        /// Get formatted product string in the format of (XX-XXNNNN-XXNNN)
        /// </summary>
        /// <param name="ProductCode">hex product code</param>
        /// <param name="RevisionNumber">hex revision number</param>
        /// <returns>The formatted string</returns>
        public static string GetPrivalixProductString(UInt32 ProductCode, UInt32 RevisionNumber)
        {
            StringBuilder formattedStr = new StringBuilder();

            // Product code fills bits 0-31 and revision bits 32-63 of one 64-bit value; the low
            // nibble id1 selects the format, id2 and id3 are 6-bit letter fields and id4 the
            // 16-bit main number.
            ulong strVal = ((ulong)RevisionNumber << 32) + ProductCode;
            UInt16 id1 = Convert.ToUInt16(strVal & 0x0000000F);
            UInt16 id2 = Convert.ToUInt16((strVal >> 4) & 0x0000003F);
            UInt16 id3 = Convert.ToUInt16((strVal >> 10) & 0x0000003F);
            UInt16 id4 = Convert.ToUInt16((strVal >> 16) & 0x0000FFFF);

            // Letter fields are offset by 64, so 1 gives 'A', 5 'E', 12 'L' and 0 gives '@'.
            UInt16 ascii = 64; // 64='@', beginning of ASCII table

            // The id2 prefix letter is written only for formats 0 to 6; formats 7 to 9 reuse id2
            // for a letter they compute themselves.
            if ((id1 <= 6) && (id2 != 0))
            {
                formattedStr.Append(char.ConvertFromUtf32(id2 + ascii));
            }

            switch (id1)
            {
                // Worked example: product code 0x07D23050 gives id1 0, id2 5 ('E'), id3 12 ('L')
                // and id4 0x07D2 = 2002, so the result is "EL2002"; the revision is ignored here.
                case 0:
                    {
                        // e.g. "EL2002"
                        formattedStr.AppendFormat("{0}{1:d4}", char.ConvertFromUtf32(id3 + ascii), id4);
                        break;
                    }
                // The suffix is the low 16 bits of the revision, so revision 0 gives "-0000".
                case 1:
                    {
                        // e.g. "EL5021-0000"
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000FFFF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2:d4}", char.ConvertFromUtf32(id3 + ascii), id4, id5);
                        break;
                    }
                // Adds both 16-bit halves of the revision as two four-digit suffixes.
                case 2:
                    {
                        // e.g. "CU1331-0000-1111"
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000FFFF);
                        UInt16 id6 = Convert.ToUInt16((strVal >> 48) & 0x0000FFFF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2:d4}-{3:d4}", char.ConvertFromUtf32(id3 + ascii), id4, id5, id6);
                        break;
                    }
                // The revision's bits 0-5 give a letter and bits 6-21 a four-digit number.
                case 3:
                    {
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000003F);
                        UInt16 id6 = Convert.ToUInt16((strVal >> 38) & 0x0000FFFF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2}{3:d4}", char.ConvertFromUtf32(id3 + ascii), id4, char.ConvertFromUtf32(id5 + ascii), id6);
                        break;
                    }
                // The revision's bits 0-5 give a letter, bits 6-15 a three-digit number and bits
                // 16-31 a four-digit number.
                case 4:
                    {
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000003F);
                        UInt16 id6 = Convert.ToUInt16((strVal >> 38) & 0x000003FF);
                        UInt16 id7 = Convert.ToUInt16((strVal >> 48) & 0x0000FFFF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2}{3:d3}-{4:d4}", char.ConvertFromUtf32(id3 + ascii), id4, char.ConvertFromUtf32(id5 + ascii), id6, id7);
                        break;
                    }
                // The revision's low 16 bits give four digits, bits 16-21 a letter and the bits
                // above a three-digit number.
                case 5:
                    {
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000FFFF);
                        UInt16 id6 = Convert.ToUInt16((strVal >> 48) & 0x0000003F);
                        UInt16 id7 = Convert.ToUInt16((strVal >> 54) & 0x000003FF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2:d4}-{3}{4:d3}", char.ConvertFromUtf32(id3 + ascii), id4, id5, char.ConvertFromUtf32(id6 + ascii), id7);
                        break;
                    }
                // The revision's bits 0-5 and 16-21 each give a letter, followed by the 10-bit
                // fields above them as three-digit numbers.
                case 6:
                    {
                        UInt16 id5 = Convert.ToUInt16((strVal >> 32) & 0x0000003F);
                        UInt16 id6 = Convert.ToUInt16((strVal >> 38) & 0x000003FF);
                        UInt16 id7 = Convert.ToUInt16((strVal >> 48) & 0x0000003F);
                        UInt16 id8 = Convert.ToUInt16((strVal >> 54) & 0x0000FFFF);
                        formattedStr.AppendFormat("{0}{1:d4}-{2}{3:d3}-{4}{5:d3}", char.ConvertFromUtf32(id3 + ascii), id4, char.ConvertFromUtf32(id5 + ascii), id6, char.ConvertFromUtf32(id7 + ascii), id8);
                        break;
                    }
                case 7:
                    {
                        // Bits 4-31 are read as one 28-bit number and split into four decimal
                        // digits and three base-26 letters, the lowest letter printed first; val
                        // 12345 gives number 2345, then 'B', 'A', 'A', so "BAA2345". At or above
                        // the limit nothing is appended and, with no prefix for these formats, the
                        // result is empty.
                        UInt32 val = Convert.ToUInt32((strVal >> 4) & 0x0FFFFFFF);
                        UInt16 c;
                        UInt16 number = 0;
                        if (val < 0x0A0F7660) // check 'un32ID1' does not exceed this value
                        {
                            number = Convert.ToUInt16(val % 10000);
                            val = val / 10000;
                            id2 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            id3 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            c = Convert.ToUInt16(val + 65);

                            formattedStr.AppendFormat("{0}{1}{2}{3:d4}", char.ConvertFromUtf32(id2), char.ConvertFromUtf32(id3), char.ConvertFromUtf32(c), number);
                        }

                        break;
                    }
                case 8:
                    {
                        UInt32 val = Convert.ToUInt32((strVal >> 4) & 0x0FFFFFFF);
                        // Suffix rule for the revision's low 16 bits: below 10000 four digits;
                        // 10000 to 35999 a letter from the thousands (10 is 'A') plus three
                        // digits, so 12345 gives "-C345"; anything larger adds nothing.
                        UInt16 otherrev = Convert.ToUInt16((strVal >> 32) & 0x0000FFFF);
                        UInt16 c;
                        UInt16 number = 0;
                        if (val < 0x0A0F7660) // check 'un32ID1' does not exceed this value
                        {
                            number = Convert.ToUInt16(val % 10000);
                            val = val / 10000;
                            id2 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            id3 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            c = Convert.ToUInt16(val + 65);

                            formattedStr.AppendFormat("{0}{1}{2}{3:d4}", char.ConvertFromUtf32(id2), char.ConvertFromUtf32(id3), char.ConvertFromUtf32(c), number);

                            if (otherrev < 10000)
                            {
                                formattedStr.AppendFormat("-{0:d4}", otherrev);
                            }
                            else if (otherrev < 36000)
                            {
                                formattedStr.AppendFormat("-{0}{1:d3}", char.ConvertFromUtf32((otherrev / 1000) - 10 + 65), otherrev % 1000);
                            }
                        }

                        break;
                    }
                case 9:
                    {
                        UInt32 val = Convert.ToUInt32((strVal >> 4) & 0x0FFFFFFF);
                        UInt16 otherrev = Convert.ToUInt16((strVal >> 32) & 0x0000FFFF);
                        // The revision's high 16 bits follow the same suffix rule as otherrev and
                        // are appended after it.
                        UInt16 thirdrev = Convert.ToUInt16((strVal >> 48) & 0x0000FFFF);
                        UInt16 c;
                        UInt16 number = 0;
                        if (val < 0x0A0F7660) // check 'un32ID1' does not exceed this value
                        {
                            number = Convert.ToUInt16(val % 10000);
                            val = val / 10000;
                            id2 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            id3 = Convert.ToUInt16((val % 26) + 65);
                            val = val / 26;
                            c = Convert.ToUInt16(val + 65);
                        
                            formattedStr.AppendFormat("{0}{1}{2}{3:d4}", char.ConvertFromUtf32(id2), char.ConvertFromUtf32(id3), char.ConvertFromUtf32(c), number);

                            if (otherrev < 10000)
                            {
                                formattedStr.AppendFormat("-{0:d4}", otherrev);
                            }
                            else if (otherrev < 36000)
                            {
                                formattedStr.AppendFormat("-{0}{1:d3}", char.ConvertFromUtf32((otherrev / 1000) - 10 + 65), otherrev % 1000);
                            }

                            if (thirdrev < 10000)
                            {
                                formattedStr.AppendFormat("-{0:d4}", thirdrev);
                            }
                            else if (thirdrev < 36000)
                            {
                                formattedStr.AppendFormat("-{0}{1:d3}", char.ConvertFromUtf32((thirdrev / 1000) - 10 + 65), thirdrev % 1000);
                            }
                        }

                        break;
                    }
                // Default unknown type
            }

            // Selector values 10 to 15 match no case and get no prefix, so they return an empty
            // string.
            return formattedStr.ToString();
        }
    }
}
