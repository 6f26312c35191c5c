/*
 * Holds one sub-model rule definition (a name, a constraint, its error message and a remark) and
 * moves it to and from named XML child elements or a binary stream. The readonly variant adds a
 * field constraint and calls the base method first in every load and save. Its extra value
 * therefore always follows the four base values in the stream and the base elements in XML. The
 * stream carries no field names, so each reader must read the same fields, in the same order and
 * with the same reader, as its writer wrote them.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Data;
    using System.IO;
    using System.Xml;

    public class TGSPSubModelRuleDef
    {
        private string _name;
        private string _constraint;
        private string _constraintErrMsg;
        private string _remark;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Null or empty becomes the empty string and other values are trimmed, so the
                // getter never returns null after a set; the load methods assign the field
                // directly and skip this rule.
                _name = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string Constraint
        {
            get
            {
                return _constraint;
            }
            set
            {
                _constraint = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string ConstraintErrMsg
        {
            get
            {
                return _constraintErrMsg;
            }
            set
            {
                _constraintErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                // Remark is stored exactly as given, without the trimming and null-to-empty rule
                // the other three setters apply.
                _remark = value;
            }
        }

        /// <summary>
        /// Each value comes from its named child element, with the empty string as the default when
        /// the element is absent; values go straight into the fields, so they are not trimmed here.
        /// </summary>
        public virtual void LoadFromXML(Braletor.Common.Xml.IXMLNode node)
        {
            _name = BRITETIXHelper.ReadStrFromXML(node, "a:Name", "");
            _constraint = BRITETIXHelper.ReadStrFromXML(node, "a:Constraint", "");
            _constraintErrMsg = BRITETIXHelper.ReadStrFromXML(node, "a:ConstraintErrMsg", "");
            _remark = BRITETIXHelper.ReadStrFromXML(node, "a:Remark", "");
        }

        public virtual void SaveToXML(Braletor.Common.Xml.IXMLNode node)
        {
            BRITETIXHelper.WriteStrToXML(node, "a:Name", _name, "");
            BRITETIXHelper.WriteStrToXML(node, "a:Constraint", _constraint, "");
            BRITETIXHelper.WriteStrToXML(node, "a:ConstraintErrMsg", _constraintErrMsg, "");
            BRITETIXHelper.WriteStrToXML(node, "a:Remark", _remark, "");
        }

        public virtual void LoadFromStream(Stream stream)
        {
            // The name uses the short-string reader and the other three the memo reader, matching
            // the writers in SaveToStream; changing one side alone shifts every later value in the
            // stream.
            _name = BRITETIXHelper.ReadStrFromStream(stream);
            _constraint = BRITETIXHelper.ReadMemoFromStream(stream);
            _constraintErrMsg = BRITETIXHelper.ReadMemoFromStream(stream);
            _remark = BRITETIXHelper.ReadMemoFromStream(stream);
        }

        public virtual void SaveToStream(Stream stream)
        {
            BRITETIXHelper.WriteShortStringToStream(stream, _name);
            BRITETIXHelper.WriteMemoToStream(stream, _constraint);
            BRITETIXHelper.WriteMemoToStream(stream, _constraintErrMsg);
            BRITETIXHelper.WriteMemoToStream(stream, _remark);
        }
    }

    public class TGSPSubModelReadonlyRuleDef : TGSPSubModelRuleDef
    {
        /// <summary>
        /// Starts as the empty string, so a rule that was never loaded still saves an empty field
        /// constraint rather than null.
        /// </summary>
        private string _ffieldConstraint = "";

        public string FieldConstraint
        {
            get
            {
                return _ffieldConstraint;
            }
            set
            {
                _ffieldConstraint = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public override void LoadFromStream(Stream stream)
        {
            base.LoadFromStream(stream);
            // Read after all base values, matching SaveToStream, which writes it last.
            _ffieldConstraint = BRITETIXHelper.ReadMemoFromStream(stream);
        }

        public override void LoadFromXML(Braletor.Common.Xml.IXMLNode node)
        {
            base.LoadFromXML(node);
            _ffieldConstraint = BRITETIXHelper.ReadStrFromXML(node, "a:FieldConstraint", "");
        }

        public override void SaveToStream(Stream stream)
        {
            base.SaveToStream(stream);
            BRITETIXHelper.WriteMemoToStream(stream, _ffieldConstraint);
        }

        public override void SaveToXML(Braletor.Common.Xml.IXMLNode node)
        {
            base.SaveToXML(node);
            BRITETIXHelper.WriteStrToXML(node, "a:FieldConstraint", _ffieldConstraint, "");
        }
    }
}
