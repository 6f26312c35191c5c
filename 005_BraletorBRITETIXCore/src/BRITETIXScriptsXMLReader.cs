/*
 * Rebuilds an IGSPScripts collection from XML: it is cleared first, left empty when the node is
 * null, and each child node becomes one new script.
 */
using Braletor.Common.Xml;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXScriptsXMLReader
    {
        public static void Read(Braletor.Common.Xml.IXMLNode AXMLNode, IGSPScripts AScripts)
        {
            int i;
            IXMLNode vNode;
            TGSPScript vScript;

            AScripts.Clear();
            if (AXMLNode == null)
                return;

            for (i = 0; i < AXMLNode.Childs.Count; i++)
            {
                vNode = AXMLNode.Childs[i];
                // The cast assumes Insert returns a TGSPScript; the name comes from the a:Name
                // attribute and the script body from the node's own text.
                vScript = AScripts.Insert(-1) as TGSPScript;
                vScript.Name = BRITETIXHelper.ReadStrFromXMLAttr(vNode, "a:Name", null);
                vScript.ScriptText = vNode.AsString;
            }
        }
    }
}
