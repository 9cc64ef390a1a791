/*
 * Covers the SystemFunctions helpers and NetworkcardHandler. Card listing is compared with the
 * platform's Ethernet interfaces, the converters with tables of inputs and the hashes with a known
 * MD5 value. Path resolution is checked with files created in fresh folders, and any environment
 * variable set is cleared afterwards. The Logger collection keeps these tests from running in
 * parallel with the other logger tests.
 */
using ET9300Utilities;
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using Xunit;
using SysPath = ET9300Utilities.SystemFunctions.Path;

namespace ET9300Utilities.Tests
{
    [Collection("Logger")]
    public class SystemFunctionsTests
    {
        [Fact]
        public void GetNetworkcards_lists_the_Ethernet_interfaces_by_name()
        {
            // Only Ethernet interfaces count, and each card's ToString must give the interface
            // name in the platform's order.
            string[] ethernet = NetworkInterface.GetAllNetworkInterfaces().Where(n => n.NetworkInterfaceType == NetworkInterfaceType.Ethernet).Select(n => n.Name).ToArray();

            Assert.Equal(ethernet, NetworkcardHandler.GetNetworkcards().Select(c => c.ToString()));
        }

        /// <summary>
        /// Only 'true' in any letter case, and '1', count as true. Other text and null give false.
        /// </summary>
        [Theory]
        [InlineData("TRUE", true)]
        [InlineData("1", true)]
        [InlineData("yes", false)]
        [InlineData(null, false)]
        public void StringToBool_takes_true_and_1(string text, bool expected)
        {
            Assert.Equal(expected, SystemFunctions.Convert.StringToBool(text));
        }

        /// <summary>
        /// Each row gives the expected ushort and uint, where null means the parse fails and the
        /// out value is 0. Spaces are trimmed and hex needs a lower-case '0x' or '#x' prefix, so
        /// '0X10' fails. 65536 fits only in 32 bits, and 4294967296 (2^32) fits in neither.
        /// </summary>
        [Theory]
        [InlineData(" 0x1F ", 31u, 31u)]
        [InlineData("#x1F", 31u, 31u)]
        [InlineData("65535", 65535u, 65535u)]
        [InlineData("0x10000", null, 65536u)]
        [InlineData("4294967296", null, null)]
        [InlineData("0X10", null, null)]
        [InlineData("", null, null)]
        public void TryGetUint_reads_hex_and_decimal_within_range(string text, uint? expected16, uint? expected32)
        {
            ushort value16;
            uint value32;

            Assert.Equal(expected16 != null, SystemFunctions.Convert.TryGetUint16(text, out value16));
            Assert.Equal(expected32 != null, SystemFunctions.Convert.TryGetUint32(text, out value32));
            Assert.Equal(expected16 ?? 0, value16);
            Assert.Equal(expected32 ?? 0, value32);
        }

        [Fact]
        public void Hashes_are_the_MD5_of_the_text()
        {
            string file = Path.Combine(Esi.NewFolder(), "hash.txt");
            File.WriteAllText(file, "abc");

            // The file hash matches the string hash because WriteAllText stored the same three
            // ASCII bytes.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", SystemFunctions.Hash.CreateHashFromString("abc"));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", SystemFunctions.Hash.CreateHashFromFile(file));
            Assert.Throws<FileNotFoundException>(() => SystemFunctions.Hash.CreateHashFromFile(file + ".missing"));
            // An empty path throws ArgumentNullException rather than FileNotFoundException.
            Assert.Throws<ArgumentNullException>(() => SystemFunctions.Hash.CreateHashFromFile(""));
        }

        [Fact]
        public void GetAbsoluteFilePath_finds_the_file_directly_rebased_or_through_variables()
        {
            string root = Esi.NewFolder();
            string sub = Directory.CreateDirectory(Path.Combine(root, "sub")).FullName;
            string file = Path.Combine(sub, "f.txt");
            File.WriteAllText(file, "x");
            // The variable holds a relative folder name, which is then resolved against root.
            Environment.SetEnvironmentVariable("ET9300_TEST_DIR", "sub");
            try
            {
                // The file is found through the second folder alone when the first gives nothing,
                // or through root joined with a relative second folder. A $(VAR) reference is
                // expanded from the environment. An unset variable or a missing file gives an
                // empty string.
                Assert.Equal(file, SysPath.GetAbsoluteFilePath("/nowhere", sub, "f.txt", ""));
                Assert.Equal(file, SysPath.GetAbsoluteFilePath(root, "sub", "f.txt", ""));
                Assert.Equal(file, SysPath.GetAbsoluteFilePath(root, "$(ET9300_TEST_DIR)", "f.txt", ""));
                Assert.Equal(string.Empty, SysPath.GetAbsoluteFilePath(root, "$(ET9300_TEST_NONE)", "f.txt", ""));
                Assert.Equal(string.Empty, SysPath.GetAbsoluteFilePath(root, "sub", "missing.txt", sub));
                Assert.Equal(string.Empty, SysPath.GetAbsoluteFilePath(root, "", "missing.txt", ""));
            }
            finally
            {
                // Clearing the variable keeps it from reaching other tests in the same process.
                Environment.SetEnvironmentVariable("ET9300_TEST_DIR", null);
            }
        }

        [Fact]
        public void GetAbsolutePath_resolves_against_a_folder_or_a_files_folder()
        {
            string root = Esi.NewFolder();
            string file = Path.Combine(root, "esi.xml");
            File.WriteAllText(file, "");

            // Both '/' and '\' act as separators. A leading backslash is still taken relative to
            // the base, while a rooted path comes back unchanged.
            Assert.Equal(Path.Combine(root, "a", "b.h"), SysPath.GetAbsolutePath(root, "a/b.h"));
            // When the base is an existing file, its folder is used.
            Assert.Equal(Path.Combine(root, "b.h"), SysPath.GetAbsolutePath(file, "\\b.h"));
            Assert.Equal("/abs/b.h", SysPath.GetAbsolutePath(file, "/abs/b.h"));
            // A base that does not exist is treated as a folder.
            Assert.Equal(Path.Combine(root, "new", "b.h"), SysPath.GetAbsolutePath(Path.Combine(root, "new"), "b.h"));
            // Without a base, the path is resolved against the current directory.
            Assert.Equal(Path.Combine(Environment.CurrentDirectory, "b.h"), SysPath.GetAbsolutePath("b.h"));
        }
    }
}
