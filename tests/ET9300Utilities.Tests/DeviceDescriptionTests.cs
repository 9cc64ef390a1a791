/*
 * Checks how a DeviceDescription labels a device. Describe wraps a Type fragment in a Device
 * element and builds a description for the given vendor id. The tests then compare ToString and
 * the static product-string decoder against fixed expected labels.
 */
using ET9300Utilities;
using System.Xml;
using Xunit;

namespace ET9300Utilities.Tests
{
    public class DeviceDescriptionTests
    {
        /// <summary>
        /// The type markup is concatenated without escaping, so it must be well-formed XML or
        /// LoadXml throws before any description is built.
        /// </summary>
        private static DeviceDescription Describe(uint vendor, string type)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<Device>" + type + "</Device>");
            return new DeviceDescription(doc.DocumentElement, vendor, "esi.xml");
        }

        [Fact]
        public void ToString_labels_the_device_by_vendor_and_revision()
        {
            Assert.Equal("AB1234", Describe(2, "<Type ProductCode='#x4D20810'>AB1234</Type>").ToString());
            // Vendor 2 gets a label decoded from the product code. Vendor 7 gets the Type text
            // followed by the revision in hex, so '#x1A' shows as 0x1A.
            Assert.Equal("Box (rev 0x1A)", Describe(7, "<Type ProductCode='5' RevisionNo='#x1A'>Box</Type>").ToString());
            // For vendor 2 a nonzero revision changes the label, and the Type text 'Box' is not
            // used.
            Assert.Equal("AB1234-0000-0016", Describe(2, "<Type ProductCode='#x04D20812' RevisionNo='1048576'>Box</Type>").ToString());
        }

        [Theory]
        [InlineData(0x04D20810u, 0u, "AB1234")]
        [InlineData(0x04D20800u, 0u, "B1234")]
        [InlineData(0x04D20811u, 5u, "AB1234-0005")]
        [InlineData(0x04D20814u, 0x00598DC3u, "AB1234-C567-0089")]
        [InlineData(0x13D8DE27u, 0u, "BCD1234")]
        [InlineData(0xA0F76607u, 0u, "")]
        [InlineData(0x0000000Au, 1u, "")]
        public void GetPrivalixProductString_decodes_the_layouts(uint productCode, uint revision, string expected)
        {
            // The last two rows expect an empty string for codes that the decoder does not accept.
            Assert.Equal(expected, DeviceDescription.GetPrivalixProductString(productCode, revision));
        }
    }
}
