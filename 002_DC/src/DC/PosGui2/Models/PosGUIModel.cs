/*
 * Configuration read by XmlSerializer from a root element, with each property mapped to a
 * lowercase child element. DialogViewModel.SetSettings applies the size, closeable, font size and
 * autosize values, treating zero or negative sizes as unset.
 */
using System;

namespace DC.PosGui2.Models
{
    [Serializable()]
    [System.Xml.Serialization.XmlRoot("root")]
    public class PosGUIModel
    {
        [System.Xml.Serialization.XmlElement("listen")]
        public string Listen { get; set; }
        [System.Xml.Serialization.XmlElement("codepage")]
        public int CodePage { get; set; }
        [System.Xml.Serialization.XmlElement("readtimeoutms")]
        public int ReadTimeoutms { get; set; }
        [System.Xml.Serialization.XmlElement("closeable")]
        public bool Closeable { get; set; }
        [System.Xml.Serialization.XmlElement("fontsize")]
        public int FontSize { get; set; }
        /// <summary>
        /// A Width or Height of 0 leaves the dialog's own value, and the max limits then stay
        /// unbounded.
        /// </summary>
        [System.Xml.Serialization.XmlElement("width")]
        public int Width { get; set; }
        [System.Xml.Serialization.XmlElement("height")]
        public int Height { get; set; }
        [System.Xml.Serialization.XmlElement("maxwidth")]
        public int MaxWidth { get; set; }
        [System.Xml.Serialization.XmlElement("maxheight")]
        public int MaxHeight { get; set; }
        [System.Xml.Serialization.XmlElement("autosize")]
        public bool AutoSize { get; set; }
    }
}
