/*
 * Writes a table's constant definitions under one c:ConstDefs element, with one o:ConstDef child
 * per constant holding its Code, Description and Value. An empty list adds no element at all, so a
 * missing container means the table has no constants.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXConstDefsXMLWriter
    {
        public static void Write(IXMLNode AXMLNode, IGSPConstDefs AConstDefs)
        {
            if (AConstDefs.Count == 0)
                return;

            IXMLNode tmpNode = AXMLNode.AddChild("c:ConstDefs");
            for (int I = 0; I < AConstDefs.Count; I++)
            {
                IGSPConstDef tmpConstDef = AConstDefs[I];
                IXMLNode tmpNode1 = tmpNode.AddChild("o:ConstDef");
                XmlConfigWriter.WriteChild(tmpNode1, "a:Code", tmpConstDef.Code, null);
                XmlConfigWriter.WriteChild(tmpNode1, "a:Description", tmpConstDef.Description, null);
                XmlConfigWriter.WriteChild(tmpNode1, "a:Value", tmpConstDef.Value, null);
            }
        }
    }
}
