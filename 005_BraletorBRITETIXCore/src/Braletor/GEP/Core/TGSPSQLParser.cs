/*
 * Models parsed statements of a SQL-like script language as a tree of nodes: selects and their
 * unions, insert, update, delete, create table, variable declare and assign, for loops, if chains,
 * break and continue. Each node can be compiled against a TGSPModel, which checks names, variables
 * and value types, and rendered back to indented script text through GetSQLText. Collection nodes
 * hold child nodes in order and pass both Compile and GetSQLText on to each child. The model's
 * variable registry is the shared state: compiling a declaration registers a variable, and later
 * assignments, loops and '@' table references look it up, so statements must be compiled in script
 * order. Lines are joined with "\r\n" and indented through GSPSQLParser.Indent.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Text;
using Braletor.BRITETIX.Core;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// Base of every statement node. SQLType tags the node's kind so that other nodes, such as
    /// assignments and for loops, can switch on it. Compile validates the node against the model
    /// and does nothing by default. GetSQLText renders the node indented by AIndent.
    /// </summary>
    public abstract class TSQLInfo
    {
        /// <summary>
        /// Virtual so that a subclass can fix its kind in the getter instead of setting it in a
        /// constructor, as TSQLUpdateInfo does.
        /// </summary>
        public virtual TSQLType SQLType { get; protected set; }

        /// <summary>
        /// Renders with zero indent. The text is rebuilt on each read and is never cached.
        /// </summary>
        public string SQLText { get { return GetSQLText(); } }

        public virtual void Compile(TGSPModel AModel, List<IGSPVariable> AVarList) { }

        public abstract string GetSQLText(int AIndent = 0);
    }

    /// <summary>
    /// Leaf node holding a raw expression string that is emitted as it is. Compile is inherited and
    /// does nothing, so the expression text is not checked here.
    /// </summary>
    public class TSQLExprInfo : TSQLInfo
    {
        string FExpression = string.Empty;

        public TSQLExprInfo()
        {
            SQLType = TSQLType.stExpression;
        }

        public string Expression
        {
            get
            {
                return FExpression;
            }
            set
            {
                // Null or empty input becomes "" and any other value is trimmed, so readers never
                // see null or surrounding blanks.
                FExpression = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }

        }

        /// <summary>
        /// Stores AExpr directly, without the trimming that the Expression setter applies.
        /// </summary>
        public TSQLExprInfo(string AExpr)
        {
            this.FExpression = AExpr;
        }

        public override string GetSQLText(int AIndent = 0)
        {
            // The indent is prepended once, so only the first line of a multi-line expression is
            // indented.
            string sResult = GSPSQLParser.Indent(AIndent) + FExpression;
            return sResult;
        }
    }

    /// <summary>
    /// Ordered list of select branches combined by union. It also serves as a nested from source
    /// and as the query part of insert and create table.
    /// </summary>
    public class TSQLSelectInfos : TSQLInfo
    {
        /// <summary>
        /// Internal so that TSQLSelectInfo.Index can search it directly. Entries arrive through Add
        /// in union order.
        /// </summary>
        internal List<TSQLSelectInfo> FList;

        public TSQLSelectInfos()
        {
            SQLType = TSQLType.stSelect;
            FList = new List<TSQLSelectInfo>();
        }

        public int Count
        {
            get
            {
                int iResult = FList.Count;
                return iResult;
            }
        }

        public TSQLSelectInfo this[int AIndex]
        {
            get
            {
                return FList[AIndex];
            }
        }

        /// <summary>
        /// With more than one branch, every branch that carries an into target is reported, because
        /// into is only accepted on a lone select. Each branch is then compiled in order. Example:
        /// two branches where the second has Into "t" gives an error, while a single branch with
        /// Into "t" passes this check.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            if (Count > 1)
            {
                for (int i = 0; i < Count; i++)
                {
                    if (!string.IsNullOrEmpty(this[i].FInto))
                        BRITETIXException.BRITETIXError("不允许有Into子句");
                }
            }
            for (int i = 0; i < Count; i++)
            {
                this[i].Compile(AModel, AVarList);
            }
        }

        internal void Add(TSQLSelectInfo ASelectInfo)
        {
            FList.Add(ASelectInfo);
        }

        /// <summary>
        /// Joins the branches at the same indent, putting a "union" or "union all" line between
        /// them. The keyword comes from the later branch's FUnionAll, so branch 0's flag is never
        /// read here. Example: three branches with flags ?, false, true give
        /// "select…\r\nunion\r\nselect…\r\nunion all\r\nselect…". An empty list gives "".
        /// </summary>
        public override string GetSQLText(int AIndent = 0)
        {
            string sResult;
            if (Count == 0)
                sResult = "";
            else
            {
                sResult = this[0].GetSQLText(AIndent);
                for (int i = 1; i < Count; i++)
                {
                    if (this[i].FUnionAll)
                        sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "union all\r\n" + this[i].GetSQLText(AIndent);
                    else
                        sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "union\r\n" + this[i].GetSQLText(AIndent);
                }
            }
            return sResult;
        }
    }

    /// <summary>
    /// Common base for statements that name a table. It keeps the database and table names apart,
    /// and SQLTable joins or splits them through BRITETIXHelper.
    /// </summary>
    public abstract class TSQLTableInfo : TSQLInfo
    {
        string FDatabaseName = string.Empty;

        string FTableName = string.Empty;

        protected TSQLTableInfo()
        {
        }

        public string DatabaseName
        {
            get
            {
                return FDatabaseName;
            }
            set
            {
                FDatabaseName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string TableName
        {
            get
            {
                return FTableName;
            }
            set
            {
                FTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        /// <summary>
        /// The getter merges the two parts through MergeTableName. The setter splits the value
        /// straight into both backing fields through out parameters, so the trimming done by the
        /// DatabaseName and TableName setters is not applied on this path.
        /// </summary>
        public string SQLTable
        {
            get
            {
                string sResult = BRITETIXHelper.MergeTableName(FDatabaseName, FTableName);
                return sResult;
            }
            set
            {
                BRITETIXHelper.ExtractTableName(value, out FDatabaseName, out FTableName, false);
            }
        }

        /// <summary>
        /// Checks each name part that is non-empty; an empty part skips its checks. A table name
        /// starting with '@' is a variable reference: the remainder must already be known to AModel
        /// and be of table type, so the variable's declaration has to be compiled earlier. Any
        /// other table name containing ':' is checked as two halves, e.g. "a:b" verifies "a" and
        /// "b" separately. Without ':', the whole name is verified.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            if (!string.IsNullOrEmpty(FDatabaseName))
                BRITETIXHelper.VerifyRefCode(FDatabaseName, "数据库名");
            if (!string.IsNullOrEmpty(FTableName))
            {
                // The non-empty guard above keeps index 0 in range.
                if (TableName[0] == '@')
                {
                    // Drops the '@' and trims the rest, so "@ t" looks up "t".
                    string sVar = FTableName.Substring(1).Trim();
                    IGSPVariable gVar = AModel.FindVar(sVar);
                    if (gVar == null)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}没有定义", sVar));
                    if (gVar.DataType != TGSPDataTypes.gdTable)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}必须是表类型", sVar));
                }
                else
                {
                    int iPos = FTableName.IndexOf(':');
                    if (iPos == -1)
                        BRITETIXHelper.VerifyRefCode(FTableName, "表名");
                    else
                    {
                        BRITETIXHelper.VerifyRefCode(FTableName.Substring(0, iPos), "表名");
                        BRITETIXHelper.VerifyRefCode(FTableName.Substring(iPos + 1), "表名");
                    }
                }
            }
        }
    }

    /// <summary>
    /// One select branch inside an owning TSQLSelectInfos. Its clauses are held as raw strings or
    /// delimited lists. A nested union can take the place of a table as the source.
    /// </summary>
    public class TSQLSelectInfo : TSQLTableInfo
    {
        /// <summary>
        /// Back-reference used by Index. It is set once, in the constructor.
        /// </summary>
        internal TSQLSelectInfos FOwner;
        /// <summary>
        /// Read by the owner while rendering: when true, the keyword placed before this branch is
        /// "union all".
        /// </summary>
        internal bool FUnionAll;
        internal bool FDistinct;
        internal string FTop = string.Empty;
        internal TSQLFieldInfos FFields;
        internal string FName = string.Empty;
        internal string FInto = string.Empty;
        /// <summary>
        /// When non-null, this replaces the table as the from source and is rendered in
        /// parentheses.
        /// </summary>
        internal TSQLSelectInfos FFromInfos;
        internal TDelimiterStrings FGroupBy;
        internal string FHaving = string.Empty;
        internal TDelimiterStrings FOrderBy;
        internal string FWhere = string.Empty;

        public TSQLSelectInfo(TSQLSelectInfos AOwner)
        {
            this.FOwner = AOwner;
            FFields = new TSQLFieldInfos();
            // Group by and order by are comma-delimited lists. Their Count and indexer drive both
            // the rendering and the field checks in Compile.
            FGroupBy = new TDelimiterStrings(',', true, true);
            FOrderBy = new TDelimiterStrings(',', true, true);
            SQLType = TSQLType.stSelect;
        }

        public TSQLSelectInfos Owner
        {
            get
            {
                return FOwner;
            }
        }

        public bool UnionAll
        {
            get
            {
                return FUnionAll;
            }
        }

        public bool Distinct
        {
            get
            {
                return FDistinct;
            }
        }

        public string Top
        {
            get
            {
                return FTop;
            }
        }

        public TSQLFieldInfos Fields
        {
            get
            {
                return FFields;
            }
        }

        public string Name
        {
            get
            {
                return FName;
            }
            set
            {
                FName = value;
            }
        }

        public string Into
        {
            get
            {
                return FInto;
            }
        }

        public TSQLSelectInfos FromInfos { get { return FFromInfos; } }

        public TDelimiterStrings GroupBy
        {
            get
            {
                return FGroupBy;
            }

        }

        public TDelimiterStrings OrderBy
        {
            get
            {
                return FOrderBy;
            }

        }

        public string Having
        {
            get
            {
                return FHaving;
            }
            set
            {
                FHaving = value;
            }
        }

        public string Where
        {
            get
            {
                return FWhere;
            }
            set
            {
                FWhere = value;
            }
        }

        /// <summary>
        /// Searches the owner's list by reference, so the first branch is 0 and a branch not in the
        /// list gives -1.
        /// </summary>
        public int Index { get { int iResult = FOwner.FList.IndexOf(this); return iResult; } }

        /// <summary>
        /// Clauses are added in a fixed order: select, distinct, fields, from, where, group by,
        /// order by, having, top, name. Each clause after the fields starts on a new line at
        /// AIndent. Fields are rendered two deeper on their own lines, unless their trimmed text
        /// starts with '*'; then " *" goes on the select line instead.
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult = GSPSQLParser.Indent(AIndent) + "select";

            if (FDistinct)
                sResult += " distinct";

            string sField = FFields.GetSelectFields(AIndent + 2);
            if (sField.Trim()[0] == '*')
                sResult = sResult + " *";
            else
                sResult = sResult + "\r\n" + sField;

            // A nested source takes precedence over SQLTable. It is rendered with no indent of its
            // own, inside "from (" and ")".
            if (FFromInfos != null)
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "from (" + FFromInfos.GetSQLText() + ')';
            else if (!string.IsNullOrEmpty(SQLTable))
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "from " + SQLTable;
            if (!string.IsNullOrEmpty(FWhere))
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "where " + FWhere;
            if (FGroupBy.Count > 0)
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "group by " + FGroupBy.AsString;
            if (FOrderBy.Count > 0)
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "order by " + FOrderBy.AsString;
            if (!string.IsNullOrEmpty(FHaving))
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "having " + FHaving;
            if (!string.IsNullOrEmpty(FTop))
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "top " + FTop;
            if (!string.IsNullOrEmpty(FName))
                sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "name " + FName;
            return sResult;
        }

        /// <summary>
        /// Checks run in this order: table names in the base, the top value, the fields, then group
        /// by and order by names against the select list, and finally the name/into conflict.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);

            // Top must parse as an integer no lower than zero. "10" and "0" pass; "-1" and "abc"
            // are reported.
            if (!string.IsNullOrEmpty(FTop))
            {
                if (!BRITETIXHelper.IsInteger(FTop) || Convert.ToInt32(FTop) < 0)
                    BRITETIXException.BRITETIXErrorFmt(string.Format("非法Top值{0}", FTop));
            }

            FFields.Compile(AModel, AVarList);

            // Skipped when FFields reports MatchAllField. Otherwise every group by entry must
            // equal some field's FieldName, compared through ToLower, so "Amount" matches a field
            // named "amount".
            if (FFields.MatchAllField == false)
            {
                for (int i = 0; i < FGroupBy.Count; i++)
                {
                    bool bExist = false;
                    for (int j = 0; j < FFields.Count; j++)
                    {
                        if (Fields[j].FieldName.ToLower().Equals(GroupBy[i].ToLower()))
                        {
                            bExist = true;
                            break;
                        }
                    }
                    if (!bExist)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("Group By字段{0}不存在", GroupBy[i]));
                }

                // ExtractSortFieldName rewrites a copy of each entry through ref before the
                // lookup, while the error message shows the unmodified entry.
                for (int i = 0; i < FOrderBy.Count; i++)
                {
                    bool bExist = false;
                    string sField = OrderBy[i];
                    BRITETIXHelper.ExtractSortFieldName(ref sField);
                    for (int j = 0; j < FFields.Count; j++)
                    {
                        if (Fields[j].FieldName.ToLower().Equals(sField.ToLower()))
                        {
                            bExist = true;
                            break;
                        }
                    }
                    if (!bExist)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("Order By字段{0}不存在", OrderBy[i]));
                }
            }
            // A select may carry a name or an into target, but not both.
            if (!string.IsNullOrEmpty(FInto) && !string.IsNullOrEmpty(FName))
                BRITETIXException.BRITETIXError("Name子句和Into子句不能同时存在");
        }
    }

    /// <summary>
    /// Insert into a table, taking its rows either from a nested select union or from field
    /// definitions. FAllField decides whether the column names are written out.
    /// </summary>
    public class TSQLInsertInfo : TSQLTableInfo
    {
        internal bool FAllField;
        internal TSQLFieldInfos FFieldDefs;
        internal TSQLSelectInfos FSelectInfos;

        public TSQLInsertInfo()
        {
            SQLType = TSQLType.stInsert;
        }

        public bool AllField { get { return FAllField; } }

        public TSQLFieldInfos FieldDefs { get { return FFieldDefs; } }

        public TSQLSelectInfos SelectInfos { get { return FSelectInfos; } }

        /// <summary>
        /// Table names are compiled first, then whichever of the field definitions and the select
        /// is present; null parts are skipped.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            if (FFieldDefs != null)
                FFieldDefs.Compile(AModel, AVarList);
            if (FSelectInfos != null)
                FSelectInfos.Compile(AModel, AVarList);
        }

        /// <summary>
        /// Without a table name the text starts "insert " with no "into". A select source follows
        /// on the next line at the same indent. Otherwise values come from FFieldDefs. With
        /// FAllField set, only "values (…)" is written, on a new line. Without it, "(names)"
        /// follows the table directly and "values (…)" goes on the next line, e.g. "insert into T
        /// (&lt;names&gt;)\r\nvalues (&lt;values&gt;)".
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult;
            if (string.IsNullOrEmpty(SQLTable))
                sResult = GSPSQLParser.Indent(AIndent) + "insert ";
            else
                sResult = GSPSQLParser.Indent(AIndent) + "insert into " + SQLTable + ' ';
            if (FSelectInfos != null)
                sResult += "\r\n" + FSelectInfos.GetSQLText(AIndent);
            else
            {
                if (FAllField)
                    sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + string.Format("values ({0})", FFieldDefs.GetFieldValues());
                else
                    sResult += string.Format("({0})", FFieldDefs.GetFieldNames()) + "\r\n" + GSPSQLParser.Indent(AIndent) +
                               string.Format("values ({0})", FFieldDefs.GetFieldValues());
            }
            return sResult;
        }
    }

    /// <summary>
    /// Delete statement with an optional where node.
    /// </summary>
    public class TSQLDeleteInfo : TSQLTableInfo
    {
        internal TSQLExprInfo FWhereInfo;

        public TSQLDeleteInfo()
        {
            SQLType = TSQLType.stDelete;
        }

        public TSQLExprInfo WhereInfo { get { return FWhereInfo; } }

        /// <summary>
        /// Empty string when there is no where node.
        /// </summary>
        public string Where { get { return FWhereInfo == null ? "" : FWhereInfo.Expression; } }

        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            if (FWhereInfo != null)
                FWhereInfo.Compile(AModel, AVarList);
        }

        /// <summary>
        /// The where text stays on the same line. FWhereInfo.GetSQLText is called with no indent,
        /// so nothing pads the text after "where ", e.g. "delete from T where x &gt; 1".
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult;
            string sTable = SQLTable;
            if (string.IsNullOrEmpty(sTable))
                sResult = GSPSQLParser.Indent(AIndent) + "delete";
            else
                sResult = GSPSQLParser.Indent(AIndent) + string.Format("delete from {0}", sTable);
            if (FWhereInfo != null)
                sResult = sResult + " where " + FWhereInfo.GetSQLText();
            return sResult;
        }
    }

    /// <summary>
    /// Update statement with a set-field list and an optional where node. The overridden SQLType
    /// getter always returns stUpdate and the setter discards assignments, so the kind holds
    /// without any constructor.
    /// </summary>
    public class TSQLUpdateInfo : TSQLTableInfo
    {
        internal TSQLFieldInfos FFields;
        internal TSQLExprInfo FWhereInfo;

        public TSQLFieldInfos Fields { get { return FFields; } }

        public TSQLExprInfo WhereInfo { get { return FWhereInfo; } }

        public string Where { get { return FWhereInfo == null ? "" : FWhereInfo.Expression; } }

        public override TSQLType SQLType
        {
            get
            {
                TSQLType result = TSQLType.stUpdate;
                return result;
            }
            protected set
            {
            }
        }

        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            if (FFields != null)
                FFields.Compile(AModel, AVarList);
            if (FWhereInfo != null)
                FWhereInfo.Compile(AModel, AVarList);
        }

        /// <summary>
        /// Field lines are rendered AIndent + 4 deep. The same count of leading characters is then
        /// cut from the text so that the first field can follow "set " on its line, while later
        /// lines keep their depth. With AIndent 2, fields are rendered at indent 6 and their first
        /// 6 characters are dropped.
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult, sField = FFields == null ? "" : FFields.GetSQLFields(AIndent + 4);
            if (string.IsNullOrEmpty(SQLTable))
                sResult = GSPSQLParser.Indent(AIndent) + "update "
                          + "\r\n" + GSPSQLParser.Indent(AIndent) + "set " + sField.Substring(AIndent + 4);
            else
                sResult = GSPSQLParser.Indent(AIndent) + "update " + SQLTable
                          + "\r\n" + GSPSQLParser.Indent(AIndent) + "set " + sField.Substring(AIndent + 4);

            // Unlike delete, where is put on its own line at AIndent.
            if (FWhereInfo != null)
                sResult = sResult + "\r\n" + GSPSQLParser.Indent(AIndent) + "where " + FWhereInfo.GetSQLText();
            return sResult;
        }
    }

    /// <summary>
    /// Declares a script variable. Compiling it registers the variable in the model, so statements
    /// compiled later can find it.
    /// </summary>
    public class TSQLDeclareVarInfo : TSQLInfo
    {
        internal string FVarCode = string.Empty;

        /// <summary>
        /// The type code is stored as a byte and turned into text by GEPDataTypeToStr when
        /// rendering.
        /// </summary>
        internal byte FDataType;

        public TSQLDeclareVarInfo()
        {
            SQLType = TSQLType.stDeclareVar;
        }

        public string VarCode
        {
            get
            {
                return FVarCode;
            }
            set
            {
                FVarCode = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public byte DataType
        {
            get
            {
                return FDataType;
            }
            set
            {
                FDataType = value;
            }
        }

        /// <summary>
        /// There is no base call. The name is verified, then RegisterVar's result is appended to
        /// AVarList, so AVarList collects the declared variables in compile order. Compiling the
        /// same node twice calls RegisterVar twice; what happens with a repeated name is left to
        /// the model.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            BRITETIXHelper.VerifyRefCode(FVarCode, "变量");
            AVarList.Add(AModel.RegisterVar(FVarCode, FDataType));

        }

        public override string GetSQLText(int AIndent)
        {
            string sResult = GSPSQLParser.Indent(AIndent) + string.Format("Declare " + '@' + "{0}: {1}",
                                                                         FVarCode, BRITETIXHelper.GEPDataTypeToStr(FDataType));
            return sResult;
        }
    }

    /// <summary>
    /// Assigns the value of a nested node to a variable, or to one of its fields when FExtCode is
    /// set.
    /// </summary>
    public class TSQLAssignVarInfo : TSQLInfo
    {
        internal string FVarCode = string.Empty;
        internal string FExtCode = string.Empty;

        internal TSQLInfo FValueInfo;

        public TSQLAssignVarInfo()
        {
            SQLType = TSQLType.stAssignVar;
        }

        public string VarCode
        {
            get
            {
                return FVarCode;
            }
        }

        public string ExtCode
        {
            get
            {
                return FExtCode;
            }
        }

        public TSQLInfo ValueInfo
        {
            get
            {
                return FValueInfo;
            }
        }

        /// <summary>
        /// The names are verified, the value node is compiled, and the variable must then already
        /// exist in the model. A field suffix is allowed only on a gdRecord variable. Finally the
        /// value's kind must fit the variable's type: select needs gdTable, create view needs
        /// gdView, create or remove table needs gdTable or gdTables, and remove database needs gdDB
        /// or gdDBs. An expression is accepted whatever the type, and any other kind is reported.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            BRITETIXHelper.VerifyRefCode(FVarCode, "变量");
            if (!string.IsNullOrEmpty(FExtCode))
                BRITETIXHelper.VerifyRefCode(FExtCode, "字段名");
            FValueInfo.Compile(AModel, AVarList);
            IGSPVariable gVar = AModel.FindVar(FVarCode);
            if (gVar == null)
                BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}没有定义", FVarCode));
            if (!string.IsNullOrEmpty(FExtCode) && gVar.DataType != TGSPDataTypes.gdRecord)
                BRITETIXException.BRITETIXErrorFmt(string.Format("非法变量定义[{0}]，变量必须以@打头，后面跟字母/数字或下划线", FVarCode + '.' + FExtCode));
            switch (FValueInfo.SQLType)
            {
                case TSQLType.stExpression:
                    break;
                case TSQLType.stSelect:
                    if (gVar.DataType != TGSPDataTypes.gdTable)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}赋值类型不匹配", FVarCode));
                    break;
                case TSQLType.stCreateView:
                    if (gVar.DataType != TGSPDataTypes.gdView)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}赋值类型不匹配", FVarCode));
                    break;
                case TSQLType.stCreateTable:
                case TSQLType.stRemoveTable:
                    if (gVar.DataType != TGSPDataTypes.gdTable && gVar.DataType != TGSPDataTypes.gdTables)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}赋值类型不匹配", FVarCode));
                    break;
                case TSQLType.stRemoveDatabase:
                    if (gVar.DataType != TGSPDataTypes.gdDB && gVar.DataType != TGSPDataTypes.gdDBs)
                        BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}赋值类型不匹配", FVarCode));
                    break;
                default:
                    BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}赋值表达式非法", FVarCode));
                    break;
            }
        }

        public override string GetSQLText(int AIndent = 0)
        {
            string sResult;
            string sVarPrefix = '@' + FVarCode + " = ";
            string s2 = FValueInfo.GetSQLText(AIndent + sVarPrefix.Length);
            sResult = GSPSQLParser.Indent(AIndent) + sVarPrefix + s2.Substring(AIndent + sVarPrefix.Length);
            return sResult;
        }
    }

    /// <summary>
    /// Loop that runs a statement list for each item produced by an in-expression.
    /// </summary>
    public class TSQLForInfo : TSQLInfo
    {
        internal string FVarCode = string.Empty;

        /// <summary>
        /// May be an expression, a select union or a create-view node; Compile reports any other
        /// kind.
        /// </summary>
        internal TSQLInfo FInExprInfo;

        /// <summary>
        /// Statements run on each pass. They are wrapped in parentheses when there is more than
        /// one.
        /// </summary>
        internal TSQLInfos FExecuteInfos;

        public TSQLForInfo()
        {
            SQLType = TSQLType.stFor;
        }

        public string VarCode
        {
            get
            {
                return FVarCode;
            }
        }

        public TSQLInfo InExprInfo
        {
            get
            {
                return FInExprInfo;
            }
        }

        public TSQLInfos ExecuteInfos
        {
            get
            {
                return FExecuteInfos;
            }
        }

        /// <summary>
        /// The loop variable must be declared before the loop. The in-expression and the body are
        /// compiled, then the in-expression's kind is checked. With a select or view source the
        /// loop variable must be gdRecord, while an expression source puts no type rule on it.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            BRITETIXHelper.VerifyRefCode(FVarCode, "变量");
            IGSPVariable gVar = AModel.FindVar(FVarCode);
            if (gVar == null)
                BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}没有定义", FVarCode));
            FInExprInfo.Compile(AModel, AVarList);
            FExecuteInfos.Compile(AModel, AVarList);
            if (FInExprInfo.SQLType != TSQLType.stSelect && FInExprInfo.SQLType != TSQLType.stCreateView && FInExprInfo.SQLType != TSQLType.stExpression)
                BRITETIXException.BRITETIXErrorFmt(string.Format("For语句的In表达式[{0}]不支持", FInExprInfo.GetSQLText()));
            if (FInExprInfo.SQLType == TSQLType.stSelect || FInExprInfo.SQLType == TSQLType.stCreateView)
            {
                if (gVar.DataType != TGSPDataTypes.gdRecord)
                    BRITETIXException.BRITETIXErrorFmt(string.Format("变量{0}必须是记录类型", FVarCode));
            }
        }

        public override string GetSQLText(int AIndent)
        {
            string sResult;
            string sDefaultExpr = FInExprInfo.GetSQLText(0);
            if (!TSQLParser.IsSingleWordExpr(sDefaultExpr))
                sDefaultExpr = BRITETIXHelper.IncludeBracketPair(sDefaultExpr);
            string sExecutes = FExecuteInfos.GetSQLText(AIndent + 2);
            if (FExecuteInfos.Count > 1)
                sExecutes = GSPSQLParser.Indent(AIndent) + "(\r\n" + sExecutes + "\r\n" + GSPSQLParser.Indent(AIndent) + ')';
            sResult = GSPSQLParser.Indent(AIndent) + "for " + '@' + FVarCode + " in " +
                      sDefaultExpr + " do\r\n" + sExecutes;
            return sResult;
        }
    }

    /// <summary>
    /// Loop-control leaf with no validation; it renders only its keyword.
    /// </summary>
    public class TSQLBreakInfo : TSQLInfo
    {
        public TSQLBreakInfo()
        {
            SQLType = TSQLType.stBreak;
        }

        public override string GetSQLText(int AIndent = 0)
        {
            string sResult = GSPSQLParser.Indent(AIndent) + "Break";
            return sResult;
        }
    }

    /// <summary>
    /// Loop-control leaf with no validation; it renders only its keyword.
    /// </summary>
    public class TSQLContinueInfo : TSQLInfo
    {
        public TSQLContinueInfo()
        {
            SQLType = TSQLType.stContinue;
        }

        public override string GetSQLText(int AIndent = 0)
        {
            string sResult = GSPSQLParser.Indent(AIndent) + "Continue";
            return sResult;
        }
    }

    /// <summary>
    /// Chain of if-then branches rendered with "else" between them. Each branch holds and renders
    /// its own content.
    /// </summary>
    public class TSQLIfThenInfos : TSQLInfo
    {
        private List<TSQLIfThenInfo> FList;

        public int Count
        {
            get
            {
                int iResult = FList.Count;
                return iResult;
            }
        }

        public TSQLIfThenInfo this[int AIndex]
        {
            get
            {
                return FList[AIndex];
            }
        }

        public TSQLIfThenInfos()
        {
            FList = new List<TSQLIfThenInfo>();
            SQLType = TSQLType.stIf;
        }

        internal void Add(TSQLIfThenInfo AInfo)
        {
            FList.Add(AInfo);
        }

        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            for (int i = 0; i < Count; i++)
                this[i].Compile(AModel, AVarList);
        }

        /// <summary>
        /// Branches are joined by "else". Every joined branch except the last follows "else " on
        /// the same line, and the last one starts on a fresh line after "else ". With three
        /// branches the text is b0, "\r\nelse " b1, then "\r\nelse \r\n" b2. With two branches, the
        /// second one counts as the last.
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult;
            if (Count == 0)
                sResult = "";
            else
            {
                sResult = this[0].GetSQLText(AIndent);
                for (int i = 1; i < Count; i++)
                {
                    string s = this[i].GetSQLText(AIndent);
                    if (i == Count - 1)
                        sResult = sResult + "\r\n" + GSPSQLParser.Indent(AIndent) + "else \r\n" + s;
                    else
                        sResult = sResult + "\r\n" + GSPSQLParser.Indent(AIndent) + "else " + s;
                }
            }
            return sResult;
        }
    }

    /// <summary>
    /// Group of create-table statements joined by "union" lines when rendered. Every statement in
    /// the group must target the same database.
    /// </summary>
    public class TSQLCreateTableInfos : TSQLInfo
    {
        private List<TSQLCreateTableInfo> FList;

        public int Count
        {
            get
            {
                int iResult = FList.Count;
                return iResult;
            }
        }

        public TSQLCreateTableInfo this[int AIndex]
        {
            get
            {
                return FList[AIndex];
            }
        }

        public TSQLCreateTableInfos()
        {
            this.FList = new List<TSQLCreateTableInfo>();
            SQLType = TSQLType.stCreateTable;
        }

        public void Add(TSQLCreateTableInfo AInfo)
        {
            FList.Add(AInfo);
        }

        public override string GetSQLText(int AIndent)
        {
            string sResult;
            if (Count == 0)
                sResult = "";
            else
            {
                sResult = this[0].GetSQLText(AIndent);
                for (int i = 1; i < Count; i++)
                {
                    sResult += "\r\n" + GSPSQLParser.Indent(AIndent) + "union\r\n" + this[i].GetSQLText(AIndent);
                }
            }
            return sResult;
        }

        /// <summary>
        /// The first entry is compiled and its database name taken as the reference. Each later
        /// entry is compiled and compared with it through ToLower, so "DB1" and "db1" pass while ""
        /// and "DB1" are reported.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            this[0].Compile(AModel, AVarList);
            string sDatabaseName = this[0].DatabaseName;
            for (int i = 1; i < Count; i++)
            {
                this[i].Compile(AModel, AVarList);
                if (!this[i].DatabaseName.ToLower().Equals(sDatabaseName.ToLower()))
                    BRITETIXException.BRITETIXError("CreateTable语句组数据库名必须相同");
            }
        }
    }

    /// <summary>
    /// Create-table statement with table properties, then either field definitions or a select
    /// source, plus optional attribute lines.
    /// </summary>
    public class TSQLCreateTableInfo : TSQLTableInfo
    {
        /// <summary>
        /// Key-value pairs separated by ';'. They are rendered inside ":[…]" after the table name.
        /// </summary>
        internal BRITETIXKeyValueItems FTablePropDefs;
        private TSQLFieldInfos FFieldDefs;
        internal TSQLSelectInfos FSelectInfos;
        private TGSPTableKind FTableKind;
        private string FDisplayName = string.Empty;
        private string FAliasName = string.Empty;
        private string FCatalog = string.Empty;
        private int FPrimaryKeyMinVal;
        private string FExtData = string.Empty;
        private bool FCommandDisable;
        private bool FRowRefEnable;
        private string FKeyValueMacroFriendTableNames = string.Empty;

        public TSQLCreateTableInfo()
        {
            FTablePropDefs = new BRITETIXKeyValueItems(null, ';');
            FFieldDefs = new TSQLFieldInfos();
            // A minimum of 1 is the value GetSQLText leaves out, so a fresh node renders no
            // PrimaryKeyMinVal line.
            FPrimaryKeyMinVal = 1;
            FTableKind = TGSPTableKind.tkNormalTable;
            SQLType = TSQLType.stCreateTable;
        }

        public BRITETIXKeyValueItems TablePropDefs { get { return FTablePropDefs; } }

        public TSQLFieldInfos FieldDefs { get { return FFieldDefs; } }

        public TSQLSelectInfos SelectInfos { get { return FSelectInfos; } }

        public TGSPTableKind TableKind
        {
            get
            {
                return FTableKind;
            }
            set
            {
                FTableKind = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return FDisplayName;
            }
            set
            {
                FDisplayName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string AliasName
        {
            get
            {
                return FAliasName;
            }
            set
            {
                FAliasName = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public string Catalog
        {
            get
            {
                return FCatalog;
            }
            set
            {
                FCatalog = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public int PrimaryKeyMinVal
        {
            get
            {
                return FPrimaryKeyMinVal;
            }
            set
            {
                FPrimaryKeyMinVal = value;
            }
        }

        public string ExtData
        {
            get
            {
                return FExtData;
            }
            set
            {
                FExtData = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        public bool CommandDisable
        {
            get
            {
                return FCommandDisable;
            }
            set
            {
                FCommandDisable = value;
            }
        }

        public bool RowRefEnable
        {
            get
            {
                return FRowRefEnable;
            }
            set
            {
                FRowRefEnable = value;
            }
        }

        public string KeyValueMacroFriendTableNames
        {
            get
            {
                return FKeyValueMacroFriendTableNames;
            }
            set
            {
                FKeyValueMacroFriendTableNames = string.IsNullOrEmpty(value) ? "" : value.Trim();
            }
        }

        /// <summary>
        /// FFieldDefs is created in the constructor and never reassigned, so only its count is
        /// tested. Field definitions and the select are each compiled when present.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            if (FFieldDefs.Count > 0)
                FFieldDefs.Compile(AModel, AVarList);
            if (FSelectInfos != null)
                FSelectInfos.Compile(AModel, AVarList);
        }

        /// <summary>
        /// Adds the properties after the table name only when there are any, e.g.
        /// "T:[&lt;props&gt;]".
        /// </summary>
        private string FullTableName()
        {
            string sResult = SQLTable;
            if (FTablePropDefs.Count > 0)
                sResult = sResult + ":[" + FTablePropDefs.AsString + ']';
            return sResult;
        }

        /// <summary>
        /// The header is "Create PropTable" for tkPropTable and "Create Table" otherwise. Each
        /// attribute gets its own line only when it differs from its default (empty, false, or 1
        /// for PrimaryKeyMinVal). Field definitions follow at two deeper; when there are none, the
        /// select source is rendered instead, so field definitions take precedence.
        /// </summary>
        public override string GetSQLText(int AIndent)
        {
            string sResult;
            if (TableKind == TGSPTableKind.tkPropTable)
                sResult = GSPSQLParser.Indent(AIndent) + "Create PropTable " + FullTableName() + "\r\n";
            else
                sResult = GSPSQLParser.Indent(AIndent) + "Create Table " + FullTableName() + "\r\n";
            if (!string.IsNullOrEmpty(FDisplayName))
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "DisplayName " + FDisplayName + "\r\n";
            if (!string.IsNullOrEmpty(FAliasName))
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "AliasName " + FAliasName + "\r\n";
            if (!string.IsNullOrEmpty(FCatalog))
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "Catalog " + FCatalog + "\r\n";
            if (!string.IsNullOrEmpty(FExtData))
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "ExtData " + FExtData + "\r\n";
            if (FPrimaryKeyMinVal != 1)
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "PrimaryKeyMinVal " + FPrimaryKeyMinVal.ToString() + "\r\n";
            if (FCommandDisable)
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "CommandDisable \r\n";
            if (FRowRefEnable)
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "RowRefEnable \r\n";
            if (!string.IsNullOrEmpty(FKeyValueMacroFriendTableNames))
                sResult = sResult + GSPSQLParser.Indent(AIndent) + "KeyValueMacroFriendTableNames " + FKeyValueMacroFriendTableNames + " \r\n";
            if (FFieldDefs.Count > 0)
                sResult += FFieldDefs.GetSelectFields(AIndent + 2);
            else if (FSelectInfos != null)
            {
                sResult = sResult + FSelectInfos.GetSQLText(AIndent);
            }
            return sResult;
        }
    }
}
