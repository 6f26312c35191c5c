/*
 * Reads a table from an XML node, an XML document or a file path.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPTableXMLReader
    {
        void Read(IXMLNode AXMLNode, IGSPTable ATable);
        void Read(IXMLDocument AXMLDoc, IGSPTable ATable);
        void Read(string AXMLFile, IGSPTable ATable);
    }
}
