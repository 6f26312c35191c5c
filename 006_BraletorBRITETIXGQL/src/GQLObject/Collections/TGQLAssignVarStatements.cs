/*
 * Holds comma-separated variable assignment statements, found by variable code (ignoring case) or
 * by position. Parsing splits the text at the delimiter into TGQLAssignVarStatement items. Output
 * packs the statements onto lines kept under 100 characters.
 */
using System;
using System.Text;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    /// <summary>
    /// 赋值语句的集合类
    /// </summary>
    public class TGQLAssignVarStatements : TGQLObjectList
    {
        /// <summary>
        /// Hides the base name indexer, which always returns null, with a real lookup by VarCode.
        /// </summary>
        public new Statements.TGQLAssignVarStatement this[string varCode]
        {
            get
            {
                // Returns the first statement whose VarCode matches, ignoring case, or null.
                foreach (TGQLObject glqObj in this.list)
                {
                    if ((glqObj as Statements.TGQLAssignVarStatement).VarCode.Equals(varCode, StringComparison.OrdinalIgnoreCase))
                    {
                        return glqObj as Statements.TGQLAssignVarStatement;
                    }
                }
                return null;
            }
            set
            {
                // Every matching entry is replaced; with no match nothing is added, and the new
                // value's Owner is not set.
                for (int i = 0; i < base.list.Count; i++)
                {
                    if ((list[i] as Statements.TGQLAssignVarStatement).VarCode.Equals(varCode, StringComparison.OrdinalIgnoreCase))
                    {
                        list[i] = value;
                    }
                }
            }
        }

        public new Statements.TGQLAssignVarStatement this[int index]
        {
            get
            {
                // Reads the list directly, so an out-of-range index throws rather than returning
                // null.
                return this.list[index] as Statements.TGQLAssignVarStatement;
            }
            set
            {
                this.list[index] = value;
            }
        }

        public TGQLAssignVarStatements(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public void Add(Statements.TGQLAssignVarStatement item)
        {
           
            // Appends through DoInsert, which also makes this list the statement's owner.
            this.Insert(this.list.Count, item);
        }

        public void Insert(int index, Statements.TGQLAssignVarStatement item)
        {
            this.DoInsert(index, item);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            DoParseDelimitedText(gqlText, mapInfos, offset, typeof(Statements.TGQLAssignVarStatement));
        }

        public override string GetGQLText(int indentSpace)
        {
            StringBuilder result = new StringBuilder();
            if (this.Count == 0)
            {
                result = result.Append(GEPUtils.Indent(indentSpace));
                return result.ToString();
            }
            // The first statement is written with GetGQLText(indentSpace) after the indentation,
            // while the rest use AsString.
            result = result.Append(GEPUtils.Indent(indentSpace));
            result.Append(this[0].GetGQLText(indentSpace));
            int lineLength = result.Length;

            string s;
            for (int index = 1; index < Count; index++)
            {
                s = this[index].AsString;
                // If the current line is 95 characters, a 4-character statement gives 95 + 2 + 4 =
                // 101, so it moves to a new line and lineLength becomes indentSpace + 4.
                lineLength = lineLength + 2 + s.Length;
                if (lineLength < 100)
                {
                    result.Append(", ");
                    result.Append(s);
                    
                }
                else
                {
                    // A line break here leaves a space after the comma, unlike the ", " joins
                    // within a line.
                    result.Append(", \r\n");
                    result.Append(GEPUtils.Indent(indentSpace));
                    result.Append(s);
                    lineLength = indentSpace + s.Length;
                }
            }
            return result.ToString();
        }

    }
}
