/*
 * Holds one SQL statement with an optional description. In XML the statement is the node's text
 * and the description is an attribute; in a stream the description memo comes before the SQL memo.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    public class TGSPSubModelSQLInfo
    {
        private string _sQLText;
        private string _description;

        public string SQLText
        {
            get
            {
                return _sQLText;
            }
            set
            {
                if (_sQLText != value)
                {
                    _sQLText = value;
                }
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description != value)
                {
                    _description = value;
                }
            }
        }

        public void SaveToXML(Braletor.Common.Xml.IXMLNode node)
        {
            ((ICollection<Braletor.Common.Xml.IXMLNode>)node.Childs).Clear();
            // The node's children were cleared just above, so the SQL text replaces any earlier
            // content; an empty or null description writes no attribute.
            if (!string.IsNullOrEmpty(_description))
            {
                node.Attributes["Description"].AsString = _description;
            }
            node.AsString = _sQLText;
        }

        public void SaveToStream(Stream stream)
        {
            // Description is written first and LoadFromStream reads it first; swapping one side
            // alone would exchange the two values.
            BRITETIXHelper.WriteMemoToStream(stream, _description);
            BRITETIXHelper.WriteMemoToStream(stream, _sQLText);
        }

        public void LoadFromStream(Stream stream)
        {
            _description = BRITETIXHelper.ReadMemoFromStream(stream);
            _sQLText = BRITETIXHelper.ReadMemoFromStream(stream);
        }

        public void LoadFromXML(Braletor.Common.Xml.IXMLNode iXMLNode)
        {
            // An a:SelectSQLText child takes precedence over the node's own text when present, so
            // both layouts load into the same field.
            Braletor.Common.Xml.IXMLNode node = iXMLNode.FindSingleChildByName("a:SelectSQLText");
            if (node != null)
            {
                _sQLText = node.AsString;
            }
            else
            {
                _sQLText = iXMLNode.AsString;
            }
            // Without the attribute the existing description is kept rather than cleared.
            if (iXMLNode.HasAttribute("Description"))
            {
                _description = iXMLNode.Attributes["Description"].AsString;
            }
        }
    }
}
