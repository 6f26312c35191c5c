/*
 * Writes named scripts under one c:Scripts element. Each o:Script carries its Name as an attribute
 * and the script source as the element's own text, not as a child element. An empty list adds no
 * container.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXScriptsXMLWriter
    {
        public static void Write(IXMLNode AXMLNode, IGSPScripts AScripts)
        {
            if (AScripts.Count == 0)
                return;

            IXMLNode tmpNode = AXMLNode.AddChild("c:Scripts");
            IXMLNode tmpNode1;
            IGSPScript tmpScript;
            for (int I = 0; I < AScripts.Count; I++)
            {
                tmpScript = AScripts[I];
                tmpNode1 = tmpNode.AddChild("o:Script");
                XmlConfigWriter.WriteAttribute(tmpNode1, "a:Name", tmpScript.Name, null);
                tmpNode1.AsString = tmpScript.ScriptText;
            }
        }
    }
}
