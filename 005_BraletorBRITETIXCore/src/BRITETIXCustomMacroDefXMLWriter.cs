/*
 * Writes one custom macro definition's fields as child elements directly into the node it is
 * given. The caller creates the o:CustomMacroDef element, and the schema writer sends both
 * table-level and record-level macros through this method, so any field added here appears in both
 * containers.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXCustomMacroDefXMLWriter
    {
        public static void Write(IXMLNode AXMLNode, IGSPCustomMacroDef ACustomMacroDef)
        {
            XmlConfigWriter.WriteChild(AXMLNode, "a:Code", ACustomMacroDef.Code, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:AliasCode", ACustomMacroDef.AliasCode, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Description", ACustomMacroDef.Description, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ValueExpr", ACustomMacroDef.ValueExpr, null);
            // ExtData is written from the macro definition's own ExtData.
            XmlConfigWriter.WriteChild(AXMLNode, "a:ExtData", ACustomMacroDef.ExtData, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Remark", ACustomMacroDef.Remark, null);
        }
    }
}
