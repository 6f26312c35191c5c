/*
 * XML-serializable "adapter" element carrying two string attributes, "type" and "assembly", each
 * read from or written to its own property.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Braletor.BRITETIX.WinForm.Actions
{
    [Serializable, XmlRoot("adapter")]
    public class AdapterSection
    {
        [XmlAttribute("type")]
        public string Type { get; set; }

        [XmlAttribute("assembly")]
        public string Assembly { get; set; }

    }
}
