/*
 * Two static readers refill a definitions collection from XML in the same way. Each clears the
 * collection, stops if the node is null, and turns each child node into one new item from
 * Insert(-1), reading values with ReadStrFromXML and an empty-string default. Constant definitions
 * read Code, Description and Value, while extended property definitions read only Code and Value.
 */
using System.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXConstDefsXMLReader
    {
        public static void Read(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPConstDefs AConstDefs)
        {
            int i;
            Braletor.Common.Xml.IXMLNode vNode;
            IGSPConstDef vConstDef;

            // Clearing comes before the null check, so a missing node still removes any existing
            // definitions instead of keeping them.
            AConstDefs.Clear();
            if (AXMLNode == null)
                return;

            for (i = 0; i < AXMLNode.Childs.Count; i++)
            {
                vNode = AXMLNode.Childs[i];
                vConstDef = AConstDefs.Insert(-1);
                vConstDef.Code = BRITETIXHelper.ReadStrFromXML(vNode, "a:Code", "");
                vConstDef.Description = BRITETIXHelper.ReadStrFromXML(vNode, "a:Description", "");
                vConstDef.Value = BRITETIXHelper.ReadStrFromXML(vNode, "a:Value", "");
            }
        }
    }

    public class BRITETIXExtPropDefsXMLReader
    {
        public static void Read(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPExtPropDefs AExtPropDefs)
        {
            int i;
            Braletor.Common.Xml.IXMLNode vNode;
            IGSPExtPropDef vExtPropDef;

            AExtPropDefs.Clear();
            if (AXMLNode == null)
                return;

            for (i = 0; i < AXMLNode.Childs.Count; i++)
            {
                vNode = AXMLNode.Childs[i];
                vExtPropDef = AExtPropDefs.Insert(-1);
                vExtPropDef.Code = BRITETIXHelper.ReadStrFromXML(vNode, "a:Code", "");
                vExtPropDef.Value = BRITETIXHelper.ReadStrFromXML(vNode, "a:Value", "");
            }
        }
    }
}
