/*
 * Typed collections of comma-separated fields, with case-insensitive lookup by field name added on
 * top of TGQLObjectList. The select, update and get-table lists each parse their text into their
 * own field item type. The get-table and select lists write fields in a packed layout: simple
 * fields share a line until it reaches 100 characters, while a complex field, and the field after
 * it, each start a new line. The select list then passes its text through
 * GQLParserUtils.ForceOneLine with a width of 90. The update list writes one field per line
 * through the base list and passes the result through ForceOneLine with a width of 100.
 */
using System;
using System.Text;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Fields;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections.Fields
{
    /// <summary>
    /// ,号分隔的字段的集合,基类
    /// </summary>
    public class TGQLFields : TGQLObjectList
    {
        public TGQLFields(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }
	    
        /// <summary>
        /// 根据字段名找字段
        /// </summary>
        /// <param name="fieldName">字段名</param>
        public TGQLField this[string fieldName]
        {
            get
            {
                // Returns the first field whose FieldName matches, ignoring case, or null when
                // none does.
                for (int i = 0; i < base.list.Count; i++)
                {
                    if (((list[i]) as TGQLField).FieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (list[i]) as TGQLField ;
                    }
                }
                return null;
            }
            set
            {
                // Replaces every item whose name matches, not only the first; when none matches,
                // the value is dropped and nothing is added.
                for (int i = 0; i < base.list.Count; i++)
                {
                    if ((list[i] as TGQLField).FieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                    {
                        list[i] = value;
                    }
                }
            }
        }

        public TGQLField this[int index]
        {
            get
            {
                // Returns null past the end, because the base indexer returns null there.
                return base[index] as TGQLField;
            }
            set
            {
                // Writing at or past Count appends instead of replacing, through the base setter.
                base[index] = value;
            }
        }

        public int IndexOf(string fieldName)
        {
            // Every item must be a TGQLField; any other item makes the cast null, and reading
            // FieldName then throws.
            for (int index = 0; index < this.Count; index++)
            {
                if ((base[index] as TGQLField).FieldName.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
                    return index;
            }

            return -1;
        }
    }

    public class TGQLGetTableFields : TGQLFields
    {
        public new TGQLGetTableField this[int index]
        {
            get
            {
                return base[index] as TGQLGetTableField;
            }
            set
            {
                base[index] = value;
            }
        }

        public TGQLGetTableFields(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLGetTableField));
        }

        private bool GetGQLText_IsComplexField(TGQLGetTableField item)
        {
            // A field counts as complex when it has both an expression and a field name that
            // differs, ignoring case, from RefForeignKeyFieldName, or when it has any
            // FieldPropDefs.
            return (item.Expression != "" && item.FieldName != "" && !(item.RefForeignKeyFieldName.ToLower().Equals(item.FieldName.ToLower())))
                || (item.FieldPropDefs.Count > 0);
        }

        public override string GetGQLText(int indentSpace)
        {
            StringBuilder result = new StringBuilder();
            if (this.Count == 0)
            {
                // With no fields, the result is only the indentation.
                result = result.Append(GEPUtils.Indent(indentSpace) );
                return result.ToString();
            }
            result = result.Append(GEPUtils.Indent(indentSpace) + this[0].AsString);

            // lineLength tracks the width of the current line; each simple field appended to it
            // adds 2 for ", " plus its own length.
            int lineLength = result.Length;
            string s;
            for (int index = 1; index < Count; index++)
            {
                s = this[index].AsString;

                // A complex field is kept alone: both the separator before it and the separator
                // after it break the line.
                if (GetGQLText_IsComplexField(this[index - 1]) || GetGQLText_IsComplexField(this[index]))
                {
                    result = result.Append(",\r\n" + GEPUtils.Indent(indentSpace) + s);
                }
                else
                {
                    lineLength = lineLength + 2 + s.Length;
                    // Example with lineLength 90: a 7-character field gives 99 and stays on the
                    // line, while an 8-character field gives 100 and moves to a new line.
                    if (lineLength < 100)
                    {
                        result = result.Append(", " + s);
                    }
                    else
                    {
                        result = result.Append(",\r\n" + GEPUtils.Indent(indentSpace) + s);
                        // The new line holds the indentation and this field, so counting resumes
                        // from there.
                        lineLength = indentSpace + s.Length;
                    }
                }
            }

            return result.ToString();
        }
        /// <summary>
        /// Produces the same layout with no indentation.
        /// </summary>
        public string GetGQLText()
        {
            return GetGQLText(0);
        }
    }

    /// <summary>
    /// GQL select 语句中的字段
    /// </summary>
    public class TGQLSelectFields : TGQLFields
    {
        public new TGQLSelectField this[int AIndex]
        {
            get
            {
                return base[AIndex] as TGQLSelectField;
            }
        }

        public TGQLSelectFields(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// Unlike the get-table list, property definitions do not make a select field complex; only
        /// an expression plus a name that differs from RefForeignKeyFieldName does.
        /// </summary>
        private bool GetGQLText_IsComplexField(TGQLSelectField item)
        {
            return (!string.IsNullOrEmpty(item.Expression) && !string.IsNullOrEmpty(item.FieldName) && !item.FieldName.ToLower().Equals(item.RefForeignKeyFieldName.ToLower()));
        }

        public override string GetGQLText(int indentSpace)//取得Select后面的内容
        {
            StringBuilder result = new StringBuilder();
            if (this.Count == 0)
            {
                result = result.Append(GEPUtils.Indent(indentSpace));
                return result.ToString();
            }
            result = result.Append(GEPUtils.Indent(indentSpace) + this[0].AsString);
            int lineLength = result.Length;

            string s;
            for (int index = 1; index < Count; index++)
            {
                s = this[index].AsString;

                if (GetGQLText_IsComplexField(this[index - 1]) || GetGQLText_IsComplexField(this[index]))
                {
                    result = result.Append(",\r\n" + GEPUtils.Indent(indentSpace) + s);
                }
                else
                {
                    lineLength = lineLength + 2 + s.Length;
                    if (lineLength < 100)
                    {
                        result = result.Append(", " + s);
                    }
                    else
                    {
                        result = result.Append(",\r\n" + GEPUtils.Indent(indentSpace) + s);
                        lineLength = indentSpace + s.Length;
                    }
                }
            }

            // The packed text is finally passed to ForceOneLine with the indent and a width of 90.
            return GQLParserUtils.ForceOneLine(result.ToString(), indentSpace, 90);
        }

        public override void ParseText(string gqlLText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlLText, mapInfos, offset);
            DoParseDelimitedText(gqlLText, mapInfos, offset, typeof(TGQLSelectField));
        }
    }

    /// <summary>
    /// GQL update语句中使用的字段集合
    /// </summary>
    public class TGQLUpdateFields : TGQLFields
    {
        public new TGQLUpdateField this[int index]           
        {
            get
            {
                // Reads the list directly, so an index outside the list throws instead of
                // returning null as the base indexer does.
                return this.list[index] as TGQLUpdateField;
            }
        }

        public TGQLUpdateFields(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override string GetGQLText(int indentSpace)
        {
            // The base text comes from TGQLObjectList.GetDelimitedStrings, which puts each field
            // on its own line because ItemNewLine is true here.
            return GQLParserUtils.ForceOneLine(base.GetGQLText(indentSpace), indentSpace, 100);
        }

        protected override bool ItemNewLine()
        {
            return true;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(TGQLUpdateField));
        }
    }
}
