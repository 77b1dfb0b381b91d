/*
 * Tests Extensions.GetXmlItem, which reads a child of the n-th product, found by position or by
 * element name. By default the value is trimmed and its lines are joined.
 */
using System.Xml;
using ClientSupportSystem.Infrastructure.IKR;
using Xunit;

namespace ClientApps.Tests
{
    public class ExtensionsTests
    {
        private static XmlDocument Load()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<?xml version=\"1.0\"?><products>"
                + "<product><code>1001</code><name>  Молоко\r\n1 л  </name></product>"
                + "<product><code>1002</code></product></products>");
            return doc;
        }

        [Fact]
        public void ByPositionTrimsAndJoinsLines()
        {
            var doc = Load();
            // "  Молоко\r\n1 л  " loses its outer spaces and its line break becomes one space,
            // which gives "Молоко 1 л".
            Assert.Equal("Молоко 1 л", Extensions.GetXmlItem(ref doc, 0, 1));
            Assert.Equal("1002", Extensions.GetXmlItem(ref doc, 1, 0));
        }

        [Fact]
        public void ByNameFindsTheElement()
        {
            var doc = Load();
            Assert.Equal("Молоко 1 л", Extensions.GetXmlItem(ref doc, 0, "name"));
            Assert.Equal("  Молоко\r\n1 л  ", Extensions.GetXmlItem(ref doc, 0, "name", false));
        }

        [Fact]
        public void MissingNameGivesEmptyOnlyUntrimmed()
        {
            var doc = Load();
            // A missing name yields "" only when trimming is off; the trimming call throws
            // instead.
            Assert.Equal("", Extensions.GetXmlItem(ref doc, 1, "name", false));
            Assert.Throws<XmlException>(() => Extensions.GetXmlItem(ref doc, 1, "name"));
            // A record index past the last product throws even untrimmed.
            Assert.Throws<XmlException>(() => Extensions.GetXmlItem(ref doc, 2, "code", false));
        }

        [Theory]
        [InlineData(2, 0)]
        [InlineData(1, 1)]
        public void MissingRecordOrItemThrows(long index, int paramIndex)
        {
            var doc = Load();
            Assert.Throws<XmlException>(() => Extensions.GetXmlItem(ref doc, index, paramIndex));
        }
    }
}
