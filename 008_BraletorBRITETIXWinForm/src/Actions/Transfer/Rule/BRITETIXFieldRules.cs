/*
 * Keeps a record rule's field mappings as an ordered list and moves them to and from XML, with one
 * rule per child node. Compile registers the list on the shared compile context and compiles every
 * rule. Only then does it drop the rules that target calculated or nested-table fields, so those
 * rules are still compiled but are gone from the list afterwards. FindTarget is how callers check
 * whether a target field is already mapped.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public class BRITETIXFieldRules : List<BRITETIXFieldRule>
    {
        public void LoadFromXML(IXMLNode node)
        {
            Clear();
            for (int i = 0; i < node.Childs.Count; i++)
            {
                BRITETIXFieldRule fieldRule = new BRITETIXFieldRule();
                fieldRule.LoadFromXML(node.Childs[i]);
                Add(fieldRule);
            }
            return;
        }

        public void SaveToXML(IXMLNode node)
        {
            for (int i = 0; i < Count; i++)
            {
                // Appends one o:FieldRule child per rule and does not clear the node first.
                this[i].SaveToXML(node.AddChild("o:FieldRule"));
            }
            return;
        }

        internal void Compile(BRITETIXDataTransferRule.CompileContext context)
        {
            context.FieldRules = this;
            for (int i = 0; i < Count; i++)
            {
                this[i].Compile(context);
            }
            // The loop walks backwards so that RemoveAt does not shift rules still waiting to be
            // checked. A forward loop would skip the entry after each removal.
            for (int i = Count - 1; i >= 0; i--)
            {
                if ((this[i].TargetFieldSchema.FieldKind == Core.TGSPFieldKind.fkCalc) || 
                    (this[i].TargetFieldSchema.FieldKind == Core.TGSPFieldKind.fkNestedTable))
                {
                    RemoveAt(i);
                }
            }
            return;
        }

        public BRITETIXFieldRule FindTarget(string fieldName)
        {
            foreach (BRITETIXFieldRule fieldRule in this)
            {
                // The match ignores case and the first match wins. The result is null when no rule
                // targets the name.
                if (String.Equals(fieldRule.TargetFieldName, fieldName, StringComparison.OrdinalIgnoreCase))
                {
                    return fieldRule;
                }
            }
            return null;
        }
    }
}
