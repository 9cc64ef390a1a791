/*
 * Exercises the path from ESI files to an EEPROM image and a C header. Device descriptions are
 * read from ESI files and turned into an image whose first 128 bytes are a header, followed by a
 * chain of categories. That image can then be written out as a C array. Categories parses the
 * chain back, so each test can compare category bodies byte for byte against the fixtures.
 */
using ET9300Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace ET9300Utilities.Tests
{
    [Collection("Logger")]
    public class EsiSiiHandlerTests
    {
        /// <summary>
        /// The {0} slot takes ByteSize, which sets the image length. The ConfigData hex becomes the
        /// 16-byte block at the start of the header.
        /// </summary>
        private const string Eeprom = "<Eeprom><ByteSize>{0}</ByteSize><ConfigData>080E00CC880013000000</ConfigData></Eeprom>";

        /// <summary>
        /// Uses every category the builder writes. It mixes '#x' hex with decimal numbers and '1'
        /// or 'true' flags. It also repeats the texts G and Word, so the test can show that equal
        /// strings are stored once.
        /// </summary>
        private const string FullDevice = @"<Type ProductCode='#x12345678' RevisionNo='#x00020001' SerialNo='5'>T1</Type>
<Name>Dev</Name><GroupType>G</GroupType>
<Fmmu>Outputs</Fmmu><Fmmu>Inputs</Fmmu><Fmmu>MBoxState</Fmmu>
<Sm StartAddress='#x1000' ControlByte='#x26' DefaultSize='128' Enable='1'>MBoxOut</Sm>
<Sm StartAddress='#x1080' ControlByte='#x22' DefaultSize='128' Enable='1'>MBoxIn</Sm>
<Sm StartAddress='#x1100' ControlByte='#x64' Enable='true' Virtual='1' OpOnly='1'>Outputs</Sm>
<Sm StartAddress='4352' ControlByte='32' DefaultSize='2' Enable='0'>Inputs</Sm>
<RxPdo Fixed='1' Mandatory='1' Sm='2'><Index>#x1600</Index><Name>Out</Name>
  <Entry><Index>#x7000</Index><SubIndex>1</SubIndex><BitLen>16</BitLen><Name>Word</Name><DataType>UINT</DataType></Entry>
  <Entry><Index>#x0</Index><BitLen>8</BitLen></Entry></RxPdo>
<TxPdo Virtual='1'><Index>#x1A00</Index><Name>In</Name>
  <Entry><Index>#x6000</Index><SubIndex>#x2</SubIndex><BitLen>1</BitLen><Name>Word</Name><DataType>BOOL</DataType></Entry></TxPdo>
<Mailbox><CoE SdoInfo='true'/></Mailbox>
<Dc><OpMode><Name>Sync</Name><Desc>G</Desc><AssignActivate>#x300</AssignActivate><CycleTimeSync0 Factor='1'>1000</CycleTimeSync0>
  <ShiftTimeSync0>200</ShiftTimeSync0><CycleTimeSync1 Factor='-1'>0</CycleTimeSync1><ShiftTimeSync1>#x10</ShiftTimeSync1></OpMode></Dc>";

        /// <summary>
        /// The categories behind the 128 byte header: type and body, up to the 0xFF fill.
        /// </summary>
        private static Dictionary<int, byte[]> Categories(byte[] image)
        {
            Dictionary<int, byte[]> categories = new Dictionary<int, byte[]>();
            // Each entry is a 16-bit type and a 16-bit length counted in 16-bit words, so the next
            // entry starts 4 + 2 × length bytes on. The walk stops when the type is 0xFFFF.
            // Example: the DC category has length 12, so its body is 24 bytes and the next type
            // sits 28 bytes later.
            for (int o = 128; BitConverter.ToUInt16(image, o) != 0xFFFF; o += 4 + BitConverter.ToUInt16(image, o + 2) * 2)
            {
                // Dictionary.Add throws on a repeated key, so a category written twice also fails
                // the test.
                categories.Add(BitConverter.ToUInt16(image, o), image.Skip(o + 4).Take(BitConverter.ToUInt16(image, o + 2) * 2).ToArray());
            }
            return categories;
        }

        [Fact]
        public void GetDeviceDescriptions_lists_every_device_of_the_files()
        {
            // The vendor id is written once in hex and once in decimal, and both must read as 26.
            string file = Esi.Write("<Vendor><Id>#x1A</Id></Vendor>", "<Type>A</Type>", "<Type>B</Type>");
            string other = Esi.Write("<Vendor><Id>26</Id></Vendor>", "<Type>C</Type>");

            // Devices come back in file order and, within a file, in document order.
            List<DeviceDescription> list = EsiSiiHandler.GetDeviceDescriptions(new[] { file, other });

            Assert.Equal(new[] { "A", "B", "C" }, list.Select(d => d.Name));
            Assert.All(list, d => Assert.Equal(26u, d.VendorID));
            Assert.Equal(new[] { file, file, other }, list.Select(d => d.ESIFile));
            Assert.Equal("B", list[1].DeviceNode.SelectSingleNode("Type").InnerText);
        }

        [Fact]
        public void GetDeviceDescriptions_gives_none_or_throws_for_unusable_files()
        {
            string noVendor = Esi.Write(null, "<Type>A</Type>");
            // The helper writes a .xml file. It is moved to the upper-case .XML name so the test
            // can show that such a file yields no devices.
            string upperCase = Path.ChangeExtension(Esi.Write("<Vendor><Id>2</Id></Vendor>", "<Type>A</Type>"), ".XML");
            File.Move(Path.ChangeExtension(upperCase, ".xml"), upperCase);

            // A file without a Vendor element gives an empty list, not an exception. Only a
            // missing file or a null argument throws.
            Assert.Empty(EsiSiiHandler.GetDeviceDescriptions(noVendor));
            Assert.Empty(EsiSiiHandler.GetDeviceDescriptions(upperCase));
            Assert.Throws<FileNotFoundException>(() => EsiSiiHandler.GetDeviceDescriptions(noVendor + ".missing.xml"));
            Assert.Throws<ArgumentNullException>(() => EsiSiiHandler.GetDeviceDescriptions((string)null));
            Assert.Throws<ArgumentNullException>(() => EsiSiiHandler.GetDeviceDescriptions((string[])null));
        }

        [Fact]
        public void GetEEPROMContent_builds_header_and_categories()
        {
            byte[] image = EsiSiiHandler.GetEEPROMContent(Esi.Device(FullDevice + string.Format(Eeprom, 2048)));

            Assert.Equal(2048, image.Length);
            // The config block comes first, then vendor 2, the product code, the revision and the
            // serial number, all little-endian. For example, #x12345678 is stored as 78 56 34 12
            // and #x00020001 as 01 00 02 00.
            Assert.Equal(new byte[] { 0x08, 0x0E, 0x00, 0xCC, 0x88, 0x00, 0x13, 0, 0, 0, 0, 0, 0, 0, 0xFB, 0,
                2, 0, 0, 0, 0x78, 0x56, 0x34, 0x12, 1, 0, 2, 0, 5, 0, 0, 0 }, image.Take(32));
            // From offset 48 come the start and size of the first two Sm elements, 0x1000/128 and
            // 0x1080/128, as little-endian words.
            Assert.Equal(new byte[] { 0x00, 0x10, 0x80, 0x00, 0x80, 0x10, 0x80, 0x00, 0x04, 0x00 }, image.Skip(48).Take(10));
            Assert.Equal(new byte[] { 0x0F, 0x00, 0x01, 0x00 }, image.Skip(124).Take(4));

            Dictionary<int, byte[]> categories = Categories(image);
            Assert.Equal(new[] { 10, 30, 40, 41, 50, 51, 60 }, categories.Keys);
            // The DC description and the group, and both "Word" entries, share a string.
            List<byte> strings = new List<byte> { 7 };
            // The string category is a count byte followed by length-prefixed ASCII strings in
            // order of first use. Other categories refer to them by 1-based position, so 5 is
            // 'In', 6 is 'Word' and 7 is 'Out'.
            foreach (string s in new[] { "G", "T1", "Dev", "Sync", "In", "Word", "Out" })
            {
                strings.Add((byte)s.Length);
                strings.AddRange(Encoding.ASCII.GetBytes(s));
            }
            // The strings take 1 + 7 + 19 = 27 bytes. The final zero pads the body to 28, an even
            // length, because category lengths count words.
            strings.Add(0);
            Assert.Equal(strings, categories[10]);
            Assert.Equal(new byte[] { 1, 0, 2, 3, 0, 0x03, 0, 0, 0, 0, 0, 0x04, 0, 0, 1, 0, 0, 0, 0, 0 }.Concat(new byte[12]), categories[30]);
            // Three Fmmu entries take three bytes, and 0xFF pads them to a whole word.
            Assert.Equal(new byte[] { 1, 2, 3, 0xFF }, categories[40]);
            // There is one 8-byte record per Sm in document order. The decimal StartAddress 4352
            // encodes as 0x1100, like the hex ones. A missing DefaultSize gives size 0, and
            // Enable='true' together with Virtual and OpOnly gives 0x0D.
            Assert.Equal(new byte[] { 0x00, 0x10, 0x80, 0x00, 0x26, 0, 0x01, 1, 0x80, 0x10, 0x80, 0x00, 0x22, 0, 0x01, 2,
                0x00, 0x11, 0x00, 0x00, 0x64, 0, 0x0D, 3, 0x00, 0x11, 0x02, 0x00, 0x20, 0, 0x00, 4 }, categories[41]);
            // The TxPdo at 0x1A00 comes before the RxPdo. Its name is string 5 and its entry, with
            // SubIndex '#x2', gets subindex 2 and name string 6.
            Assert.Equal(new byte[] { 0x00, 0x1A, 1, 0xFF, 0, 5, 0x20, 0, 0x00, 0x60, 2, 6, 0x01, 1, 0, 0 }, categories[50]);
            // The RxPdo's second entry has index 0 and no name or type, so it is written as an
            // 8-bit gap with zero name and type.
            Assert.Equal(new byte[] { 0x00, 0x16, 2, 2, 0, 7, 0x13, 0, 0x00, 0x70, 1, 6, 0x06, 16, 0, 0,
                0, 0, 0, 0, 0, 8, 0, 0 }, categories[51]);
            // Times are little-endian 32-bit values: 1000 is stored as E8 03 00 00 and 200 as C8
            // 00 00 00. The factor -1 appears as FF FF, AssignActivate #x300 as 00 03, and the
            // name and description as string indices 4 ('Sync') and 1 ('G').
            Assert.Equal(new byte[] { 0xE8, 0x03, 0, 0, 200, 0, 0, 0, 0x10, 0, 0, 0, 0xFF, 0xFF, 0x00, 0x03, 1, 0, 4, 1, 0, 0, 0, 0 }, categories[60]);
        }

        [Fact]
        public void GetEEPROMContent_takes_raw_data_as_it_is()
        {
            // Raw Data hex is copied as is, with an odd last digit padded by 0, so 'ABC' gives AB
            // C0. ByteSize then plays no part.
            Assert.Equal(new byte[] { 0xAB, 0xC0 }, EsiSiiHandler.GetEEPROMContent(Esi.Device("<Type>T</Type><Eeprom><Data>ABC</Data><ByteSize>8</ByteSize></Eeprom>")));
            // Without a Type element no image is built and an empty array comes back.
            Assert.Empty(EsiSiiHandler.GetEEPROMContent(Esi.Device("<Name>N</Name>" + string.Format(Eeprom, 256))));
        }

        [Theory]
        [InlineData("<Eeprom><ByteSize>256</ByteSize></Eeprom>")]
        [InlineData("<Eeprom><ConfigData>0800</ConfigData></Eeprom>")]
        public void GetEEPROMContent_needs_config_data_and_byte_size(string eeprom)
        {
            // ConfigData and ByteSize are both required, and a device missing either one throws
            // XmlException.
            Assert.Throws<XmlException>(() => EsiSiiHandler.GetEEPROMContent(Esi.Device("<Type>T</Type>" + eeprom)));
        }

        [Fact]
        public void PDOs_that_do_not_fit_are_left_out_only_with_CoE()
        {
            // Eight entries make the PDO too big for the 256-byte image. The {0} slot decides
            // whether the device declares CoE.
            string entries = string.Concat(Enumerable.Repeat("<Entry><Index>#x6000</Index><BitLen>8</BitLen></Entry>", 8));
            string device = "<Type ProductCode='1' RevisionNo='1'>T</Type><Fmmu>Inputs</Fmmu><Sm StartAddress='#x1000'>Inputs</Sm>{0}<TxPdo><Index>#x1A00</Index>"
                + entries + "</TxPdo>" + string.Format(Eeprom, 256);
            List<string> messages = new List<string>();
            // Listens on the shared Logger instance. The handler is removed in finally so that
            // messages from other tests never reach this list.
            Logger.NewMessageHandler handler = m => messages.Add(m.Message);
            Logger.Instance.NewMessage += handler;
            try
            {
                byte[] image = EsiSiiHandler.GetEEPROMContent(Esi.Device(string.Format(device, "<Mailbox><CoE/></Mailbox>")));

                Assert.Equal(256, image.Length);
                // With CoE, the PDO categories are dropped, the image keeps its size and a message
                // is logged.
                Assert.Equal(new[] { 10, 30, 40, 41 }, Categories(image).Keys);
                Assert.Contains(messages, m => m.Contains("PDO information skipped"));
                // Without CoE the same overflow throws a plain Exception.
                Exception ex = Assert.Throws<Exception>(() => EsiSiiHandler.GetEEPROMContent(Esi.Device(string.Format(device, ""))));
                Assert.Contains("CoE is not supported", ex.Message);
            }
            finally
            {
                Logger.Instance.NewMessage -= handler;
            }
        }

        [Fact]
        public void GetEEPROMContent_ignoring_the_size_gives_all_data_when_the_image_outgrows_it()
        {
            DeviceDescription device = Esi.Device(FullDevice + string.Format(Eeprom, 128));

            // Passing true lets the image grow past the 128-byte ByteSize and leaves it unpadded.
            byte[] image = EsiSiiHandler.GetEEPROMContent(device, true);
            // The DC category, 4 bytes of header and 24 of data, ends the unpadded image.
            Assert.Equal(60, BitConverter.ToUInt16(image, image.Length - 28));
            // Without the flag, the same device throws because its data exceed 128 bytes.
            Assert.Throws<Exception>(() => EsiSiiHandler.GetEEPROMContent(device));
        }

        [Fact]
        public void CalculateESCConfigData_pads_and_adds_the_CRC()
        {
            // Ten hex bytes are zero-padded to 14, byte 14 gets the checksum (0xFB here) and byte
            // 15 stays 0.
            Assert.Equal(new byte[] { 0x08, 0x0E, 0x00, 0xCC, 0x88, 0x00, 0x13, 0, 0, 0, 0, 0, 0, 0, 0xFB, 0 }, EsiSiiHandler.CalculateESCConfigData("080E00CC880013000000"));
            Assert.Equal(new byte[16], EsiSiiHandler.CalculateESCConfigData(""));
            // 29 hex digits exceed the 28 that fit before the checksum.
            Assert.Throws<ArgumentException>(() => EsiSiiHandler.CalculateESCConfigData(new string('0', 29)));
        }

        [Fact]
        public void CreateSscEepromHeader_writes_16_values_a_line_padded_to_the_total_length()
        {
            string file = Path.Combine(Esi.NewFolder(), "eeprom.h");

            // The 17 bytes are padded with 0xFF to the total of 19, and the info text becomes the
            // first line as given.
            EsiSiiHandler.CreateSscEepromHeader(Enumerable.Range(1, 17).Select(i => (byte)i).ToArray(), file, 19, "/* info */");

            string[] lines = File.ReadAllLines(file);
            Assert.Equal("/* info */", lines[0]);
            Assert.Equal("unsigned char aEepromData[] = {", lines[1]);
            // Each line holds 16 values, each written as 0xNN followed by a comma. The last line
            // closes the array with '};' instead.
            Assert.Equal(string.Concat(Enumerable.Range(1, 16).Select(i => string.Format("0x{0:X2},", i))), lines[2]);
            Assert.Equal("0x11,0xFF,0xFF};", lines[3]);
            Assert.Throws<ArgumentNullException>(() => EsiSiiHandler.CreateSscEepromHeader(null, file, 19, ""));
        }
    }
}
