/*
 * Keeps an ordered list of rule definitions. In a stream it is a count followed by each rule's own
 * data, and in XML it is one o:RuleDef child per rule. Each new item comes from the overridable
 * CreateRuleDef factory. The readonly list subclass therefore creates readonly rules whenever Add,
 * Insert or a load builds an item, and loading reads each with that subclass's longer format.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    public class TGSPSubModelRuleDefs : List<TGSPSubModelRuleDef>
    {
        private TGSPSubModelTableInfo _owner;

        public TGSPSubModelRuleDefs()
        {
        }

        public TGSPSubModelRuleDefs(TGSPSubModelTableInfo owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// The factory used by Add, Insert and both load methods; override it to change which rule
        /// type the list creates.
        /// </summary>
        protected virtual TGSPSubModelRuleDef CreateRuleDef()
        {
            return new TGSPSubModelRuleDef();
        }

        public TGSPSubModelRuleDef Add()
        {
            TGSPSubModelRuleDef item = CreateRuleDef();
            base.Add(item);
            return item;
        }

        public TGSPSubModelRuleDef Insert(int index)
        {
            TGSPSubModelRuleDef item = CreateRuleDef();
            try
            {
                base.Insert(index, item);
            }
            catch (Exception e)
            {
                item = null;
                throw e;
            }
            return item;
        }

        public void Delete(int index)
        {
            base.RemoveAt(index);
        }

        /// <summary>
        /// The item is removed before it is reinserted, so toIndex counts positions in the
        /// shortened list: moving from 0 to 2 in [A, B, C] gives [B, C] and then [B, C, A].
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            TGSPSubModelRuleDef item = this[fromIndex];
            base.RemoveAt(fromIndex);
            base.Insert(toIndex, item);
        }

        public void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteIntToStream(stream, base.Count);
            for (int i = 0; i < base.Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        public void SaveToXML(Braletor.Common.Xml.IXMLNode node)
        {
            for (int i = 0; i < base.Count; i++)
            {
                this[i].SaveToXML(node.AddChild("o:RuleDef"));
            }
        }

        public void LoadFromStream(Stream stream)
        {
            int num = 0;
            // Existing rules are dropped first, then the leading count decides how many rules are
            // created, each reading its own fields from the stream in turn.
            Clear();
            num = BRITETIXHelper.ReadIntFromStream(stream);
            for (int i = 0; i < num; i++)
            {
                this.Add().LoadFromStream(stream);
            }
        }

        public void LoadFromXML(Braletor.Common.Xml.IXMLNode xmlNode)
        {
            Clear();
            // Every child node becomes a rule, whatever its element name.
            foreach (Braletor.Common.Xml.IXMLNode node in xmlNode.Childs)
            {
                this.Add().LoadFromXML(node);
            }
        }
    }

    public class TGSPSubModelReadonlyRuleDefs : TGSPSubModelRuleDefs
    {
        protected override TGSPSubModelRuleDef CreateRuleDef()
        {
            return new TGSPSubModelReadonlyRuleDef();
        }
    }
}
