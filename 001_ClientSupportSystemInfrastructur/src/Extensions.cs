/*
 * Reads text from a record-style XML document, where the second top-level node holds records and
 * each record holds parameter nodes. Both overloads walk to the record at the given index, then
 * pick a parameter either by position or by an XPath name, and throw XmlException when the path is
 * missing.
 */
using System;
using System.Xml;

namespace ClientSupportSystem.Infrastructure.IKR
{
    public static class Extensions
    {
        public static string GetXmlItem(ref XmlDocument doc, long index, int paramIndex, bool trim = true)
        {
            // Item(1) is the second top-level node, not the first, so the first is skipped and the
            // records are taken from the second.
            var mainNode = doc.ChildNodes.Item(1);
            if (mainNode != null)
            {
                // The long index is cast to int; an index outside the list makes Item return null,
                // which ends in the exception below.
                var mainChildNode = mainNode.ChildNodes.Item((int)index);
                if (mainChildNode != null)
                {
                    var childNode = mainChildNode.ChildNodes.Item(paramIndex);
                    // With trim, the text is trimmed and then each CRLF becomes a space, so "
                    // a\r\nb  " turns into "a b"; without trim the raw inner text is returned.
                    if (childNode != null)
                        return trim ? childNode.InnerText.Trim().Replace("\r\n", " ") : childNode.InnerText;
                }
            }
            throw new XmlException(string.Format("Item not found exception: param index {1} at doc index {0}", index, paramIndex));
        }

        public static string GetXmlItem(ref XmlDocument doc, long index, string paramName, bool trim = true)
        {
            var mainNode = doc.ChildNodes.Item(1);
            if (mainNode != null)
            {
                var mainChildNode = mainNode.ChildNodes.Item((int)index);
                if (mainChildNode != null)
                {
                    // paramName is an XPath expression evaluated relative to the record, and only
                    // the first match is used.
                    var childNodes = mainChildNode.SelectNodes(paramName);
                    // When no node matches, the untrimmed call returns an empty string, while the
                    // trimmed call falls through to the exception.
                    if (childNodes != null && childNodes.Count > 0)
                        return trim ? childNodes[0].InnerText.Trim().Replace("\r\n", " ") : childNodes[0].InnerText;
                    else
                        if (!trim) return "";
                }
            }
            throw new XmlException(string.Format("Item not found exception: param {1} at index {0}", index, paramName));
        }
    }    
}
