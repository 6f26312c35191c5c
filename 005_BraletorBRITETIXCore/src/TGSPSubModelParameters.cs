/*
 * Holds a sub-model's parameters as an ordered list and finds them by code. Each parameter is
 * serialized as its code, its data-type name and its value text. Loading builds each parameter
 * with the owner-taking constructor, so its data is created by the owning sub-model's engine, and
 * then assigns the stored text. XML loading accepts three layouts, chosen by the owner's Version
 * and the SubModelCfgVersion attribute, while saving always writes the attribute form.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using Braletor.Common.Xml;
    using Braletor.GEP.Core;

    public class TGSPSubModelParameters : List<TGSPSubModelParameter>
    {
        private string rsParameterNotExisted = "参数{0}不存在";
        /// <summary>
        /// Read by TGSPSubModelParameter to reach the engine, and read for its Version while
        /// loading XML, so it must not be null when those run.
        /// </summary>
        internal TGSPSubModelInfo _owner;

        public TGSPSubModelParameters(TGSPSubModelInfo owner)
        {
            _owner = owner;
        }
         
        public int IndexOf(string code)
        {
            int num = -1;
            // The loop does not stop at a match, so with duplicate codes it returns the index of
            // the last one; the == comparison is ordinal and case-sensitive.
            for (int i = 0; i < base.Count; i++)
            {
                if (this[i].Code == code)
                {
                    num = i;
                }
            }
            return num;
        }

        public TGSPSubModelParameter Find(string code)
        {
            int index = 0;
            index = this.IndexOf(code);
            if (index == -1)
            {
                return null;
            }
            return this[index];
        }

        public bool GetIsNull(string code)
        {
            // GetParameter reports a missing code through BRITETIXErrorFmt before IsNull is read.
            return this.GetParameter(code).IsNull;
        }

        public void SetIsNull(string code, bool value)
        {
            this.GetParameter(code).IsNull = value;
        }

        /// <summary>
        /// Unlike Find, this reports an error through BRITETIXErrorFmt when the code does not exist.
        /// </summary>
        public TGSPSubModelParameter GetParameter(string code)
        {
            TGSPSubModelParameter local = this.Find(code);
            if (local == null)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format(rsParameterNotExisted, code), -1);
            }
            return local;
        }

        public TGSPSubModelParameter Get<TGSPSubModelParameters>(string code)
        {
            int index = 0;
            // Unlike Find, a missing code leaves index at -1 and the list indexer throws
            // ArgumentOutOfRangeException.
            index = this.IndexOf(code);
            return this[index];
        }

        public void Set<TGSPSubModelParameters>(string code, TGSPSubModelParameter value)
        {
            // The value is appended even when the code already exists; IndexOf then resolves that
            // code to this newer, later entry.
            value.Code = code;
            base.Add(value);
        }

        public void LoadFromStream(Stream stream)
        {
            int num = 0;
            string str = null;
            string str2 = null;
            base.Clear();
            num = BRITETIXHelper.ReadIntFromStream(stream);
            for (int i = 0; i < num; i++)
            {
                TGSPSubModelParameter item;
                // Each record is the code, the type name and a memo holding the value text, in the
                // order SaveToStream writes them.
                str = BRITETIXHelper.ReadStrFromStream(stream);
                str2 = BRITETIXHelper.ReadStrFromStream(stream);
                item = new TGSPSubModelParameter(this, str, BRITETIXHelper.StrToGEPDataType(str2));
                base.Add(item);
                string strData = null;
                strData = BRITETIXHelper.ReadMemoFromStream(stream);
                item.Value.AsString = strData;
            }
        }

        public void Delete(int index)
        {
            base.RemoveAt(index);
        }

        public void Move(int fromIndex, int toIndex)
        {
            TGSPSubModelParameter item = this[fromIndex];
            base.RemoveAt(fromIndex);
            base.Insert(toIndex, item);
        }

        public void SaveToXML(IXMLNode node)
        {
            ((ICollection<IXMLNode>)node.Childs).Clear();
            // The node's old children were cleared just above, so saving twice into one node does
            // not accumulate parameter entries.
            if (base.Count > 0)
            {
                IXMLNode node2;
                TGSPSubModelParameter parameter;
                for (int i = 0; i < base.Count; i++)
                {
                    node2 = node.AddChild("o:Parameter");
                    parameter = this[i];
                    node2.Attributes["Code"].AsString = parameter.Code;
                    node2.Attributes["DataType"].AsString = BRITETIXHelper.GEPDataTypeToStr(parameter.DataType);
                    // A null value writes no Value attribute; loading then skips the assignment,
                    // so the new parameter keeps the null value its constructor set.
                    if ((parameter.Value != null) && !parameter.Value.IsNull)
                    {
                        node2.Attributes["Value"].AsString = parameter.Value.AsString;
                    }
                }
            }
        }

        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteIntToStream(stream, base.Count);
            for (int i = 0; i < base.Count; i++)
            {
                TGSPSubModelParameter parameter = this[i];
                BRITETIXHelper.WriteShortStringToStream(stream, parameter.Code);
                BRITETIXHelper.WriteShortStringToStream(stream, BRITETIXHelper.GEPDataTypeToStr(parameter.DataType));
                // A null value is written as a null memo so that every record still has three
                // parts and later records stay aligned.
                if ((parameter.Value != null) && !parameter.Value.IsNull)
                {
                    BRITETIXHelper.WriteMemoToStream(stream, parameter.Value.AsString);
                }
                else
                {
                    BRITETIXHelper.WriteMemoToStream(stream, null);
                }
            }
        }

        public void LoadFromXML(IXMLNode iNode)
        {
            IXMLNode node;
            string str;
            string str2;
            TGSPSubModelParameter item;
            Clear();
            // Configurations below 2.0.3 without a SubModelCfgVersion attribute store code, type
            // and value as child elements; those with the attribute, and all later versions, use
            // attributes on each parameter node.
            if (_owner.Version < BRITETIXHelper.EvaluateVersion("2.0.3"))
            {
                if (!iNode.HasAttribute("SubModelCfgVersion"))
                {
                    foreach (IXMLNode node3 in iNode.Childs)
                    {
                        str = BRITETIXHelper.ReadStrFromXML(node3, "a:Code", null);
                        // Entries with no code are skipped, here and in both attribute layouts.
                        if (!string.IsNullOrEmpty(str))
                        {
                            str2 = BRITETIXHelper.ReadStrFromXML(node3, "a:DataType", null);
                            item = new TGSPSubModelParameter(this, str, BRITETIXHelper.StrToGEPDataType(str2));
                            base.Add(item);
                            // The value child is optional; without it the parameter keeps its null
                            // value.
                            node = node3.FindSingleChildByName("a:Value");
                            if (node != null)
                            {
                                item.Value.AsString = node.AsString;
                            }
                        }
                    }
                    return;
                }
                foreach (IXMLNode node4 in iNode.Childs)
                {
                    str = node4.Attributes["Code"].AsString;
                    if (!string.IsNullOrEmpty(str))
                    {
                        str2 = node4.Attributes["DataType"].AsString;
                        item = new TGSPSubModelParameter(this, str, BRITETIXHelper.StrToGEPDataType(str2));
                        base.Add(item);
                        if (node4.HasAttribute("Value"))
                        {
                            item.Value.AsString = node4.Attributes["Value"].AsString;
                        }
                    }
                }
                return;
            }
            foreach (IXMLNode node5 in iNode.Childs)
            {
                str = node5.Attributes["Code"].AsString;
                if (!string.IsNullOrEmpty(str))
                {
                    str2 = node5.Attributes["DataType"].AsString;
                    item = new TGSPSubModelParameter(this, str, BRITETIXHelper.StrToGEPDataType(str2));
                    base.Add(item);
                    if (node5.HasAttribute("Value"))
                    {
                        item.Value.AsString = node5.Attributes["Value"].AsString;
                    }
                }
            }
        }
    }
}
