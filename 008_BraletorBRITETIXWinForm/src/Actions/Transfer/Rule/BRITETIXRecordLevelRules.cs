/*
 * Keeps a table rule's record-level rules in order, saving each as an o:RecordLevelRule child and
 * loading one rule per child node after clearing the list. Compile checks them in list order, so
 * the first invalid rule's exception stops the rest.
 */
using System.Collections.Generic;
using Braletor.Common.Xml;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public class BRITETIXRecordLevelRules : List<BRITETIXRecordLevelRule>
    {
        public void SaveToXML(IXMLNode node)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToXML(node.AddChild("o:RecordLevelRule"));
            }
            return;
        }

        public void LoadFromXML(IXMLNode node)
        {
            Clear();
            for (int i = 0; i < node.Childs.Count; i++)
            {
                BRITETIXRecordLevelRule recordLevelRule = new BRITETIXRecordLevelRule();
                recordLevelRule.LoadFromXML(node.Childs[i]);
                Add(recordLevelRule);
            }
            return;
        }

        internal void Compile(BRITETIXDataTransferRule.CompileContext context)
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Compile(context);
            }
            return;
        }
    }
}
