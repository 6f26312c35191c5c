using System;
using System.Collections;
using System.Linq;
using System.Text;
using Braletor.GEP.Core;
using Braletor.Common.Text;

using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;

using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLException;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Comments
{
    /// <summary>
    /// Base for both comment kinds; subclasses override CommentText and GQLType, and this class
    /// adds only the two values that Assign copies.
    /// </summary>
    public abstract class TGQLCommentStatement : TGQLStatement
    {
        private bool _isStatementEndComment;

        /// <summary>
        /// 指示源代码字符串数组中的类型为TGQLCommentStatement的元素是一行语句的结束注释
        /// </summary>
        public bool IsStatementEndComment
        {
            get { return _isStatementEndComment; }
            set { _isStatementEndComment = value; }
        }

        // 仿真器用的缩进量
        private int _indentSpace;
        /// <summary>
        /// 仿真器用的缩进量
        /// </summary>
        public int IndentSpace
        {
            get { return _indentSpace; }
            set { _indentSpace = value; }
        }

        /// <summary>
        /// 注释文本
        /// </summary>
        public virtual string CommentText
        {
            // The base form has no text of its own: reads give an empty string and writes are
            // dropped unless a subclass overrides both accessors.
            get { return string.Empty; }
            set { }
        }

        public TGQLCommentStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // source must be a TGQLCommentStatement; for any other type the as-cast yields null
            // and the field reads below throw.
            TGQLCommentStatement s = source as TGQLCommentStatement;

            _isStatementEndComment = s._isStatementEndComment;
            _indentSpace = s._indentSpace;
        }
    }

    /// <summary>
    /// //的注释
    /// </summary>
    public class TGQLLineCommentStatement : TGQLCommentStatement
    {
        public TGQLLineCommentStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        private string _comment;
        public string Comment
        {
            get { return _comment; }
        }

        /// <summary>
        /// Non-empty input is trimmed at both ends; null and empty are stored as given, so Comment
        /// can be null afterwards.
        /// </summary>
        private void SetComment(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                _comment = value.Trim();
            }
            else
            {
                _comment = value;
            }
        }
        public override TGQLType GQLType
        {
            get { return TGQLType.gtLineComment; }
        }

        /// <summary>
        /// Unlike SetComment, this setter stores the text untrimmed, so text set here is written
        /// back by GetGQLText exactly as given.
        /// </summary>
        public override string CommentText
        {
            get
            {
                return _comment;
            }
            set
            {
                _comment = value;
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            // Only the text after the marker is stored, so the marker is added back here; "//
            // note" parses to "note" and is written back as "//note".
            return GEPUtils.Indent(indentSpace) + "//" + _comment;
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // Drops the first two characters, which the caller must ensure are //; text shorter
            // than two characters makes Substring throw.
            SetComment(gqlText.Substring(2));
        }

        public override void Clear()
        {
            base.Clear();

            _comment = string.Empty;
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // The source must also be a TGQLLineCommentStatement, or the as-cast yields null and
            // the field read throws.
            _comment = (source as TGQLLineCommentStatement)._comment;
        }
    }

    /// <summary>
    /// /**/的注释
    /// </summary>
    public class TGQLRangeCommentStatement : TGQLCommentStatement
    {
        internal TGQLStrings _comments;

        public TGQLRangeCommentStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);
            _comments = new TGQLStrings(this, mapInfos, 0, "");
        }
        public override TGQLType GQLType
        {
            get { return TGQLType.gtRangeComment; }
        }

        public override string CommentText
        {
            get
            {
                // Joins the stored lines with Environment.NewLine; with no lines, or no collection
                // yet, the result is empty rather than null.
                if (_comments == null || _comments.Count < 1)
                {
                    return string.Empty;
                }

                string CommentText = _comments[0];

                for (int i = 1; i < _comments.Count; i++)
                {
                    CommentText = CommentText + Environment.NewLine + _comments[i];
                }

                return CommentText;
            }
            set
            {
                // A null or empty value leaves the stored lines untouched; any other value is
                // split and appended after the lines already held, not put in their place.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                string[] s = value.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
                _comments.AppendFrom(new System.Collections.ArrayList(s));
            }
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            // The whole block is trimmed first, so the markers sit at its very start and end;
            // splitting only on Environment.NewLine keeps other line-break styles inside one
            // entry.
            string[] lines = gqlText.Trim().Split(new string[] { Environment.NewLine }, StringSplitOptions.None);
            for (int i = 0; i < lines.Length; i++)
            {//去掉/**/
                string temp = lines[i];
                if (i == 0)
                {
                    temp = temp.Substring(2);
                }
                if (i == lines.Length - 1)
                {
                    temp = temp.Substring(0, temp.Length - 2);
                }

                _comments.Add(temp);
            }
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            StringBuilder SQL = new StringBuilder(GEPUtils.Indent(indentSpace) + "/*");

            if (_comments != null && _comments.Count > 0)
            {
                SQL.Append(_comments[0]);

                for (int i = 1; i < _comments.Count; i++)
                {
                    SQL.AppendLine();
                    SQL.Append(GEPUtils.Indent(indentSpace) + _comments[i]);
                }
            }

            SQL.Append("*/");

            return SQL.ToString();
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Copies the line collection into this statement's own collection; the source must be
            // a TGQLRangeCommentStatement.
            _comments.Assign((source as TGQLRangeCommentStatement)._comments);
        }

        public override void Clear()
        {
            base.Clear();
            _comments.Clear();
        }
    }
}
