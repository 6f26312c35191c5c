/*
 * Writes extended property definitions as Code/Value pairs inside one c:ExtPropDefs element, with
 * one o:ExtPropDef per entry in list order. An empty list writes nothing, and the schema writer
 * calls this for both tables and fields.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXExtPropDefsXMLWriter
    {
        public static void Write(IXMLNode AXMLNode, IGSPExtPropDefs AExtPropDefs)
        {
            if (AExtPropDefs.Count == 0)
                return;

            IXMLNode tmpNode = AXMLNode.AddChild("c:ExtPropDefs");
            for (int I = 0; I < AExtPropDefs.Count; I++)
            {
                IGSPExtPropDef tmpExtPropDef = AExtPropDefs[I];
                IXMLNode tmpNode1 = tmpNode.AddChild("o:ExtPropDef");
                XmlConfigWriter.WriteChild(tmpNode1, "a:Code", tmpExtPropDef.Code, null);
                XmlConfigWriter.WriteChild(tmpNode1, "a:Value", tmpExtPropDef.Value, null);
            }
        }
    }
}
