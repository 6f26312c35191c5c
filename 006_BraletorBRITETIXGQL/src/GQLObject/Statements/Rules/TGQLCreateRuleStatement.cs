/*
 * Parses, rebuilds and checks the CREATE ... RULE statements shared by the constraint, delete,
 * insert and modify subclasses; each subclass supplies only its keyword through RuleToken and,
 * through HasFields, whether a FIELDS clause is looked for. ParseText first calls BuildTokenList
 * to find where the keywords CREATE, the rule keyword, RULE, ON, AS, FIELDS and MESSAGE sit. It
 * then reads each clause from those positions into Name, OnTableName or OnSelect, Constraint with
 * its Exists flag, Fields and Message. GetGQLText writes these members back as text, CheckSyntax
 * validates the ON target and the constraint, and Assign and Clear copy or reset them.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections;

using Braletor.BRITETIX.GQL.GQLException;
using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Rules
{
    /// <summary>
    /// GQL语句：CREATE ？ RULE[约束、插入、修改、删除等校验规则]
    /// </summary>
    public abstract class TGQLCreateRuleStatement : TGQLStatement
    {
        //ON一般来说是表名，但也可以是子查询

        private string _onTableName;

        /*
        AS  EXISTS([子查询Select 语句])       //EXISTS，子查询Select语句有结果	
        AS NOT EXISTS([子查询Select 语句])    //NOT EXISTS，子查询Select语句无结果	
        AS 条件表达式
        */
        private TGQLStatement _constraint;

        /// <summary>
        /// BuildTokenList requires this keyword as the second token, and GetGQLText writes it
        /// between CREATE and RULE, so this value fixes which statement text a subclass accepts.
        /// </summary>
        protected abstract string RuleToken();

        public TGQLCreateRuleStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        { }

        /// <summary>
        /// 约束、修改规则独有，相关注的字段列表
        /// ON Table AS  EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
        /// </summary>
        public TGQLStrings Fields { get; private set; }

        /// <summary>
        /// 约束、删除、修改、插入规则的依赖对象（一般是表名，也可以是自查询）
        /// </summary>
        public string OnTableName
        {
            get
            {
                return _onTableName;
            }
            set
            {
                // Null or empty values are stored as given and anything else is trimmed, e.g. "
                // Orders " becomes "Orders"; a non-empty value makes GetGQLText and CheckSyntax
                // use the table name and ignore OnSelect.
                if (string.IsNullOrEmpty(value))
                {
                    _onTableName = value;
                }
                else
                {
                    _onTableName = value.Trim();
                }
            }
        }

        /// <summary>
        /// 依赖的子查询Select语句
        /// </summary>
        public TGQLSelectStatement OnSelect { get; private set; }

        /// <summary>
        /// 约束条件，是两种中的一种
        ///   1）EXISTS（条件表达式或子查询Select）
        ///   2）NOT EXISTS（条件表达式或子查询Select）
        /// </summary>
        public TGQLStatement Constraint
        {
            get
            {
                return _constraint;
            }
            set
            {
                // Only an expression or a Select is accepted, because ParseText produces just
                // these two kinds and GetGQLText writes them. Null is also rejected, so Assign
                // stores a null constraint straight into _constraint.
                if ((value == null) ||
                    (value.GQLType != TGQLType.gtExpression) && (value.GQLType != TGQLType.gtSelect))
                    throw new EGQLException("约束条件只能是条件表达式或Select语句");
                _constraint = value;
            }
        }

        /// <summary>
        /// Exists：是否存在，为True代表EXISTS，False代表NOT EXISTS
        /// </summary>
        public bool Exists { get; set; }

        /// <summary>
        /// 出错信息
        /// </summary>
        public string Message { get; set; }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            // Fields and OnSelect are created here for every rule kind, so the other members use
            // Fields.Count and OnSelect.Count without null checks, even for delete and insert
            // rules.
            base.Initialize(mapInfos);

            //约束、修改规则中存在
            Fields = new TGQLStrings(this, mapInfos);
            OnSelect = new TGQLSelectStatement(this, mapInfos);
        }

        #region abstract function --子类实现

        //约束、修改规则中存在Fields
        protected virtual bool HasFields()
        {
            // Delete and insert rules keep this answer, so BuildTokenList does not search for
            // FIELDS and ParseText never fills Fields for them.
            return false;
        }

        #endregion

        #region DOM解析 逻辑树

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            // Constants go to the ON subquery only when it has content, and to the constraint once
            // one exists; a plain ON table name is not translated.
            if (OnSelect.Count > 0)
                OnSelect.DoTransConsts(globalConstHash, localConstHash);
            if (Constraint != null)
                Constraint.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            // Only the constraint receives parameters; the ON subquery is not passed them here.
            if (Constraint != null)
                Constraint.DoTransParams(paramHash);
        }

        internal override bool HasRefMacro()
        {
            // Only the constraint is inspected, and a rule not yet parsed, with no constraint,
            // reports no macro reference.
            if (Constraint == null)
                return false;
            return Constraint.HasRefMacro();
        }

        #endregion

        #region parser Text

        /// <summary>
        /// 规则GQL语名分析
        /// </summary>
        /// <param name="gqlText"></param>
        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            // CREATE CONSTRAINT RULE 约束规则名 ON Table名或子查询 AS 条件表达式 FIELDS 相关联字段 MESSAGE  限制错误提示

            //CreateConstraintRuleStatement
            //CreateModifyRuleStatement

            // CREATE DELETE RULE 删除规则名 ON Table名或子查询
            //CreateDeleteRuleStatement

            // CREATE INSERT RULE 插入规则名 ON Table名或子查询
            //CreateInsertRuleStatement

            string newgqlText = GEPUtils.TrimRightSemicolon(gqlText);
            // A trailing semicolon has been removed first. The bracket-block option returns a
            // parenthesised part as a single token (ParseText tests tkBracketBlock and strips the
            // outer characters), so keywords inside an ON subquery or EXISTS(...) are not matched
            // by the scans below.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(newgqlText, TGTPOption.tpoBracketBlock);

            TGQLTokens tokenList = new TGQLTokens();

            // The first three tokens must be CREATE, the rule keyword and RULE in that order,
            // compared ignoring case. A mismatch throws at offset - 1 + TokenStartPos; for
            // example, offset 10 with a token at 5 reports 14.
            string tkText = parser.ReadNext();
            if (!string.Equals(tkText, "Create", StringComparison.OrdinalIgnoreCase))
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            // Each entry keeps a keyword with its start and end positions; ParseText later reads
            // the clause values from gqlText through these entries.
            tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

            tkText = parser.ReadNext();
            if (!string.Equals(tkText, RuleToken(), StringComparison.OrdinalIgnoreCase))
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

            tkText = parser.ReadNext();
            if (!string.Equals(tkText, "Rule", StringComparison.OrdinalIgnoreCase))
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), offset - 1 + parser.TokenStartPos);
            tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

            //Rule 规则名

            tkText = parser.ReadNext();

            //查找On子句
            while (!string.IsNullOrEmpty(tkText))
            {
                // Every token before ON, the rule name included, is skipped, and ON counts only
                // where GEPUtils.IsValidToken accepts its position in gqlText. If the text ends
                // first, tkText is empty, no On entry is added, and ParseText then reports a
                // missing ON clause.
                if (string.Equals(tkText, "On", StringComparison.OrdinalIgnoreCase) &&
                    GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.Position))
                    break;

                tkText = parser.ReadNext();
            }

            if (string.Equals(tkText, "On", StringComparison.OrdinalIgnoreCase))
                tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

            //On Table名或子查询

            tkText = parser.ReadNext();

            //查找As子句
            while (!string.IsNullOrEmpty(tkText))
            {
                // The same scan is used for AS, starting after ON, so the table name or subquery
                // between the two keywords is skipped.
                if (string.Equals(tkText, "as", StringComparison.OrdinalIgnoreCase) &&
                    GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.Position))
                    break;

                tkText = parser.ReadNext();
            }

            if (string.Equals(tkText, "as", StringComparison.OrdinalIgnoreCase))
                tokenList.Add(tkText, parser.TokenStartPos, parser.Position);
            //AS  EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”

            //查找Fields子句
            if (HasFields())
            {
                // The parser position just after AS is saved so it can be restored once FIELDS has
                // been looked for. When FIELDS is absent, that scan runs to the end of the text,
                // and without the rewind the MESSAGE search below could find nothing.
                int position = parser.Position;
                tkText = parser.ReadNext();
                //查找Fields子句
                while (!string.IsNullOrEmpty(tkText))
                {
                    if (string.Equals(tkText, "Fields", StringComparison.OrdinalIgnoreCase) &&
                        GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.Position))
                        break;

                    tkText = parser.ReadNext();
                }

                if (string.Equals(tkText, "Fields", StringComparison.OrdinalIgnoreCase))
                    tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

                //回退到查找Fields子句之前的位置
                parser.Position = position;
            }

            //查找Message子句
            tkText = parser.ReadNext();
            //查找Message子句
            while (!string.IsNullOrEmpty(tkText))
            {
                // The MESSAGE search starts again from just after AS. When MESSAGE is not found,
                // no entry is added and ParseText throws.
                if (string.Equals(tkText, "Message", StringComparison.OrdinalIgnoreCase) &&
                    GEPUtils.IsValidToken(gqlText, parser.TokenStartPos, parser.Position))
                    break;

                tkText = parser.ReadNext();
            }

            if (string.Equals(tkText, "Message", StringComparison.OrdinalIgnoreCase))
                tokenList.Add(tkText, parser.TokenStartPos, parser.Position);

            return tokenList;
        }

        /// <summary>
        /// The clauses are filled in order: name, ON, AS, then the optional FIELDS, then MESSAGE.
        /// Every rule kind, delete and insert included, must have ON, AS and MESSAGE clauses, or an
        /// EGQLException is thrown at offset.
        /// </summary>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            // CREATE CONSTRAINT RULE 约束规则名 ON Table名或子查询 AS 条件表达式 FIELDS 相关联字段 MESSAGE  限制错误提示

            //CreateConstraintRuleStatement
            //CreateModifyRuleStatement

            // CREATE DELETE RULE 删除规则名 ON Table名或子查询
            //CreateDeleteRuleStatement

            // CREATE INSERT RULE 插入规则名 ON Table名或子查询
            //CreateInsertRuleStatement

            //AS  EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS NOT EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS Max(Total)>=3

            base.ParseText(gqlText, mapInfos, offset);

            //语法结构解析
            TGQLTokens tokenList = BuildTokenList(gqlText, offset);

            //约束名为“Rule后的一个单词”
            Name = tokenList.GetTokenValue(gqlText, "Rule");

            //将On子句的子创建为Select子查询分析
            TGQLToken tk = tokenList.Find("On");
            if (tk == null)
                throw new EGQLException(string.Format("非法语句{0}, 缺On子句", gqlText), offset);

            string tokenText = tk.GetValue(gqlText);
            // Records the clause position under the key "On" in mapInfos, using the same offset -
            // 1 + position arithmetic as the error positions.
            SetOffset(mapInfos, "On", offset - 1 + tk.TokenPos);

            // A value enclosed in a bracket pair is parsed, without its brackets, as the ON
            // subquery; anything else is stored as a table name, and OnSelect is then left as it
            // was.
            if (GEPUtils.IsBracketPair(tokenText))
            {
                OnSelect.AsString = GEPUtils.ExcludeBracketPair(tokenText);
            }
            else
            {
                // Table名或子查询
                OnTableName = tokenText;
            }

            //将AS After的子句创建为conditionExpression语句分析
            tk = tokenList.Find("As");
            if (tk == null)
                throw new EGQLException(string.Format("非法语句{0}, 缺As子句", gqlText), offset);

            tokenText = tk.GetValue(gqlText);

            SetOffset(mapInfos, "As", offset - 1 + tk.TokenPos);

            string condSQLText = tokenText;

            //AS  EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS NOT EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS Max(Total)>=3

            //字符相对值
            int step = 0;

            // A second parser over the AS value alone picks out the three forms shown above: an
            // optional NOT, then EXISTS, then a bracket block.
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(tokenText, TGTPOption.tpoBracketBlock);
            string word = parser.ReadNext();

            // NOT is consumed only as the first word. "NOT Max(Total)>=3" therefore has no EXISTS
            // after it, is kept whole as the condition text, and leaves Exists true.
            bool notExists = string.Equals(word, "Not", StringComparison.OrdinalIgnoreCase);
            if (notExists)
                word = parser.ReadNext();
            Exists = true;

            if (string.Equals(word, "Exists", StringComparison.OrdinalIgnoreCase))
            {
                word = parser.ReadNext();

                // The condition is unwrapped only when EXISTS is followed by a bracket block and
                // nothing comes after it. For example, "NOT EXISTS(a > 1)" gives condSQLText "a >
                // 1", step 1 and Exists false, while "EXISTS(a) AND b" keeps the whole value as
                // the condition and leaves Exists true.
                if ((parser.TokenKind == TGTPTokenKind.tkBracketBlock) &&
                    string.IsNullOrEmpty(parser.PeekNext()))
                {
                    // Substring drops the first and last characters of the block, and step adds
                    // one to the offset given to the constraint below.
                    condSQLText = word.Substring(1, word.Length - 2);
                    step = 1;
                    // In the unwrapped case Exists follows the NOT. For a plain expression it
                    // stays true.
                    Exists = !notExists;
                }
            }

            // QueryGQLType on the condition text chooses between a Select and an expression. The
            // new statement has no owner and starts at offset - 1 + ValuePos + step.
            if (TGQLParser.QueryGQLType(condSQLText) == TGQLType.gtSelect)
                Constraint = new TGQLSelectStatement(null, mapInfos, offset - 1 + tk.ValuePos + step, condSQLText);
            else
                Constraint = new TGQLExprStatement(null, mapInfos, offset - 1 + tk.ValuePos + step, condSQLText);

            if (HasFields())
            {
                // FIELDS is optional even where HasFields is true; when it is present, its value
                // is parsed into Fields at its own offset.
                tk = tokenList.Find("Fields");

                //AS Fields字段列表是可选项
                if (tk != null)
                {
                    tokenText = tk.GetValue(gqlText);

                    Fields.ParseText(tokenText, mapInfos, offset - 1 + tk.ValuePos);
                }
            }

            //Message子句
            tk = tokenList.Find("Message");
            if (tk == null)
                throw new EGQLException(string.Format("非法语句{0}, 缺Message子句", gqlText), offset);

            // The MESSAGE text is stored as read and written back by GetGQLText unchanged.
            Message = tk.GetValue(gqlText);

            SetOffset(mapInfos, "Message", offset - 1 + tk.TokenPos);
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            //AS  EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS NOT EXISTS(Select Main.* From EmpDept where EmpDept.CompanyID=Main.CompanyID) FIELDS “CompanyID”
            //AS Max(Total)>=3

            StringBuilder gqlsb = new StringBuilder();

            // The text is rebuilt from the parsed members, not the source. The header ends its
            // line, so the name starts the next line.
            gqlsb.AppendLine(GEPUtils.Indent(indentSpace) + "CREATE " + RuleToken() + " RULE ");
            if (!string.IsNullOrEmpty(Name))
                gqlsb.Append(Name);
            if (!string.IsNullOrEmpty(OnTableName))
            {
                gqlsb.Append(" ON ").Append(OnTableName);
            }
            else
            {
                // Without a table name, the ON subquery is written in brackets, even when it is
                // empty.
                gqlsb.Append(" ON (").AppendLine(OnSelect.GetGQLText(indentSpace + 2)).Append(")");
            }
            if (Constraint != null)
            {
                // An expression is written after AS as it stands while Exists holds. A Select, or
                // an expression under NOT, is wrapped in EXISTS or NOT EXISTS according to Exists.
                if ((Constraint.GQLType == TGQLType.gtExpression) && Exists)
                {
                    gqlsb.AppendLine(GEPUtils.Indent(indentSpace)).Append("AS ").Append(Constraint.AsString);
                }
                else
                {
                    // A parsed "NOT EXISTS(a > 1)" holds an expression with Exists false, so it
                    // reaches this branch and is written back as NOT EXISTS(...).
                    if (Exists)
                        gqlsb.Append(" AS  EXISTS(");
                    else
                        gqlsb.Append(" AS NOT EXISTS(");
                    gqlsb.AppendLine(Constraint.GetGQLText(indentSpace + 2)).Append(")");
                }
            }
            // FIELDS is written only when the list has entries, which never happens for delete and
            // insert rules, since they never parse one.
            if (Fields.Count > 0)
            {
                gqlsb.AppendLine(GEPUtils.Indent(indentSpace)).Append("FIELDS ").Append(Fields.AsString);
            }

            if (!string.IsNullOrEmpty(Message))
            {
                gqlsb.AppendLine(GEPUtils.Indent(indentSpace)).Append("MESSAGE ").Append(Message);
            }

            return gqlsb.ToString();
        }

        #endregion

        #region GQL 语法注解

        //约束规则语法检查，包括这些语法项：OnTable和OnSelect是二选一语法检查；Select或Expression从Select和TGQLExprSyntax语法检查
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            // ON is checked as a table name when one is set, and otherwise as the subquery if it
            // has content; a rule with neither passes this part. A missing constraint always
            // fails.
            if (!string.IsNullOrEmpty(OnTableName))
                GQLParserUtils.CheckTableName(OnTableName, GetOffset(mapInfos, "ON"), true, false, true, true);
            else if (OnSelect.Count > 0)
                OnSelect.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            if (Constraint == null)
                throw new EGQLException("缺约束条件");

            Constraint.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        #endregion

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // The source is expected to be a rule statement; its members are copied one by one.
            TGQLCreateRuleStatement rule = source as TGQLCreateRuleStatement;
            this.Name = rule.Name;

            //约束、修改、删除、插入规则中存在，当_onTableName有效，OnSelect将被清除
            this.OnTableName = rule.OnTableName;
            // OnSelect is copied as well, even when a table name is set.
            this.OnSelect.Assign(rule.OnSelect);

            if (rule.Constraint == null)
                this._constraint = null;
            else
                this.Constraint = rule.Constraint.Clone() as TGQLStatement;
            this.Exists = rule.Exists;

            //约束、修改规则中存在Fields
            this.Fields.Assign(rule.Fields);

            this.Message = rule.Message;
        }

        public override void Clear()
        {
            base.Clear();

            // Clear empties the constraint in place rather than removing it, so Constraint stays
            // non-null after a parse. Exists becomes false, unlike the true that ParseText starts
            // from.
            this.OnTableName = string.Empty;

            this.Name = string.Empty;

            this.OnSelect.Clear();

            this.Message = string.Empty;

            if (Constraint != null)
                Constraint.Clear();

            Exists = false;
        }
    }
}
