/*
 * Holds the definition of a data field beyond its base schema: whether it is required, an optional
 * lookup (a table, an inline list or SQL), a readonly expression and a default expression, each
 * kept as trimmed text. The setters call TableSchema.CheckCanModify first and
 * TableSchema.OnSchemaChanged last, while Assign writes straight into the fields without either
 * call. Compile turns the text into parsers: it dispatches on FLookupKind to one of the
 * Compile_CompileLookup* methods, then builds the readonly and default parsers, which CanModify
 * and the parser properties read afterwards. The rename hooks rewrite the stored text in place,
 * using the owning table schema for the field's own expressions and the lookup table schema for
 * the lookup expressions.
 */
using System;
using System.Linq;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class TGSPDataFieldSchema : TGSPFieldSchema
    {
        protected bool FRequired;
        /// <summary>
        /// Chooses which Compile_CompileLookup* method Compile runs; LookupTableSchema resolves a
        /// table only for lkTable.
        /// </summary>
        protected TGSPLookupKind FLookupKind;
        /// <summary>
        /// The six parsers below stay null until Compile, or the Compile_* method for their text,
        /// builds them, and ClearCompileData sets them back to null.
        /// </summary>
        protected TGSPParser FLookupDescriptionParser;
        protected TGSPParser FLookupResultParser;
        protected TGSPParser FLookupConditionParser;
        protected TGSPParser FLookupNullStrParser;
        protected TGSPParser FReadonlyParser;
        protected TGSPParser FDefaultExprParser;
        /// <summary>
        /// Filled only by Compile_CompileLookupList; entry i here is the display text paired with
        /// entry i of FLookupResults.
        /// </summary>
        protected TStringDynArray FLookupDisplayTexts;
        private TStringDynArray FLookupResults;

        /// <summary>
        /// Like the other text setters below, null becomes an empty string and surrounding
        /// whitespace is trimmed; only the text is stored, and DefaultExprParser keeps its old
        /// value until Compile runs again.
        /// </summary>
        public override string DefaultExpr
        {
            get { return FDefaultExpr; }
            set
            {
                TableSchema.CheckCanModify();
                FDefaultExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string ReadonlyExpr
        {
            get { return FReadonlyExpr; }
            set
            {
                TableSchema.CheckCanModify();
                FReadonlyExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override bool Required
        {
            get { return FRequired; }
            set
            {
                TableSchema.CheckCanModify();
                FRequired = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupTableName
        {
            get { return FLookupTableName; }
            set
            {
                TableSchema.CheckCanModify();
                // The length check runs on the raw value, before null is mapped to an empty string
                // and before trimming.
                BRITETIXHelper.CheckStrLenOverflow(value);
                FLookupTableName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupDescription
        {
            get { return FLookupDescription; }
            set
            {
                TableSchema.CheckCanModify();
                FLookupDescription = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupResult
        {
            get
            {
                var result = FLookupResult;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FLookupResult = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupCondition
        {
            get { return FLookupCondition; }
            set
            {
                TableSchema.CheckCanModify();
                FLookupCondition = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// Null until Compile_CompileLookupList first runs; a later compile clears and refills the
        /// same instance.
        /// </summary>
        public TStringDynArray LookupDisplayTexts_List { get { return FLookupDisplayTexts; } }

        public TStringDynArray LookupResults_List { get { return FLookupResults; } }

        public override string RequiredErrMsg
        {
            get
            {
                var result = FRequiredErrMsg;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FRequiredErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override TGSPLookupKind LookupKind
        {
            get { return FLookupKind; }
            set
            {
                TableSchema.CheckCanModify();
                FLookupKind = value;
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupList
        {
            get { return FLookupList; }
            set
            {
                TableSchema.CheckCanModify();
                // Line feeds are removed after trimming, so CRLF-separated entries become
                // CR-separated, which is the separator Compile_CompileLookupList splits on; for
                // example "1=A\r\n2=B" is stored as "1=A\r2=B".
                FLookupList = (string.IsNullOrEmpty(value) ? "" : value.Trim()).Replace("\n", "");
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupSQL
        {
            get
            {
                var result = FLookupSQL;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FLookupSQL = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string LookupNullStr
        {
            get { return FLookupNullStr; }
            set
            {
                TableSchema.CheckCanModify();
                FLookupNullStr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override TGSPParser ReadonlyParser { get { return FReadonlyParser; } }

        public override TGSPParser DefaultExprParser { get { return FDefaultExprParser; } }

        /// <summary>
        /// Returns null for every lookup kind except lkTable; for lkTable it reports error 8026
        /// when the table name is empty and 8004 when QueryTableSchema finds no table by that name.
        /// </summary>
        public override TGSPTableSchema LookupTableSchema
        {
            get
            {
                TGSPTableSchema result = null;
                if (FLookupKind == TGSPLookupKind.lkTable)
                {
                    if (string.IsNullOrEmpty(FLookupTableName))
                        BRITETIXException.BRITETIXFieldSchemaError("查询表名不能为空", this, 8026, null);
                    result = TableSchema.QueryTableSchema(FLookupTableName);
                    if (result == null)
                        BRITETIXException.BRITETIXFieldSchemaError("查询表名非法", this, 8004, null);
                }
                return result;
            }
        }

        public override TGSPParser LookupDescriptionParser { get { return FLookupDescriptionParser; } }

        public override TGSPParser LookupResultParser { get { return FLookupResultParser; } }

        public override TGSPParser LookupConditionParser { get { return FLookupConditionParser; } }

        public override TGSPParser LookupNullStrParser { get { return FLookupNullStrParser; } }

        /// <summary>
        /// The text fields start empty, so the getters return an empty string rather than null
        /// before any setter or Assign runs.
        /// </summary>
        protected string FRequiredErrMsg = string.Empty;
        protected string FLookupList = string.Empty;
        protected string FLookupSQL = string.Empty;
        protected string FLookupTableName = string.Empty;
        protected string FLookupDescription = string.Empty;
        protected string FLookupResult = string.Empty;
        protected string FLookupCondition = string.Empty;
        protected string FLookupNullStr = string.Empty;
        protected string FDefaultExpr = string.Empty;
        protected string FReadonlyExpr = string.Empty;

        /// <summary>
        /// New data fields start with the decimal type; the assignment goes through the virtual
        /// DataType property, so a subclass that overrides its setter can ignore it.
        /// </summary>
        public TGSPDataFieldSchema(TGSPSchemaDefs AOwner) : base(AOwner)
        {
            DataType = TGSPDataType.dtDecimal;
        }

        /// <summary>
        /// Base state is copied first; the fields below are copied only when the source is also a
        /// data field, and they are written directly, so no modify check or schema-changed
        /// notification happens. Parsers and the lookup list arrays are not copied, so the target
        /// needs Compile before they are used.
        /// </summary>
        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            if (ASource is TGSPDataFieldSchema)
            {
                FRequired = ASource.Required;
                FRequiredErrMsg = ASource.RequiredErrMsg;
                FLookupKind = ASource.LookupKind;
                FLookupList = ASource.LookupList;
                FLookupSQL = ASource.LookupSQL;
                FLookupTableName = ASource.LookupTableName;
                FLookupDescription = ASource.LookupDescription;
                FLookupResult = ASource.LookupResult;
                FLookupCondition = ASource.LookupCondition;
                FLookupNullStr = ASource.LookupNullStr;
                FReadonlyExpr = ASource.ReadonlyExpr;
                FDefaultExpr = ASource.DefaultExpr;
            }
        }

        /// <summary>
        /// Compiles FDefaultExpr against the owning table with the field's data type; AssignParser
        /// takes the text by reference and may rewrite the stored expression. A default whose
        /// parser has any variables is reported as error 8024.
        /// </summary>
        protected virtual void BuildDefaultExprParser()
        {
            TableSchema.AssignParser(ref FDefaultExpr, DataType, this, false, ref FDefaultExprParser);
            if ((FDefaultExprParser != null) && (FDefaultExprParser.VarCount != 0))
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("缺省值表达式{0}不能引用变量", FDefaultExpr), 
                    this, 8024, null);
        }

        /// <summary>
        /// The field counts as modifiable unless a readonly parser exists, has no variables, and
        /// its result is valid, non-null and true. For example, with no ReadonlyExpr the parser is
        /// null and the result is true; an expression with a variable also yields true here, since
        /// VarCount is not zero.
        /// </summary>
        public override bool CanModify()
        {
            bool result = (FReadonlyParser == null) || (FReadonlyParser.VarCount != 0) ||
                FReadonlyParser.ResultData.IsInvalid || FReadonlyParser.ResultData.IsNull ||
                    !FReadonlyParser.ResultData.AsBoolean;
            return result;
        }

        /// <summary>
        /// Compiles the lookup result against the lookup table rather than the owning table, typed
        /// as this field's data type; subclasses override it to choose another type.
        /// </summary>
        protected virtual void CheckLookupResultParser(TGSPTableSchema ALookupTableSchema)
        {
            ALookupTableSchema.AssignParser(ref FLookupResult, DataType, this, true, ref FLookupResultParser);
        }

        /// <summary>
        /// Drops every parser this class builds; the lookup list arrays and the stored text are
        /// kept.
        /// </summary>
        internal override void ClearCompileData()
        {
            base.ClearCompileData();
            FLookupNullStrParser = null;
            FLookupDescriptionParser = null;
            FLookupResultParser = null;
            FLookupConditionParser = null;
            FDefaultExprParser = null;
            FReadonlyParser = null;
        }

        /// <summary>
        /// Validates and compiles a table lookup: description and result must be non-empty (errors
        /// 8002 and 8003), then the description is compiled as a string and the result through
        /// CheckLookupResultParser, both against the lookup table. The condition is compiled
        /// against the lookup table with the owning table passed in as well, and a leading '='
        /// marks the null string as an expression.
        /// </summary>
        public void Compile_CompileLookupTable()
        {
            if (string.IsNullOrEmpty(FLookupDescription))
                BRITETIXException.BRITETIXFieldSchemaError("查询名称不能为空", this, 8002, null);
            if (string.IsNullOrEmpty(FLookupResult))
                BRITETIXException.BRITETIXFieldSchemaError("查询结果不能为空", this, 8003, null);

            // Resolved once and reused below; resolving reports error 8026 or 8004 when the table
            // name is empty or unknown.
            var AInternalMasterTableSchema = LookupTableSchema;
            AInternalMasterTableSchema.AssignParser(ref FLookupDescription, TGSPDataType.dtString, 
                this, true, ref FLookupDescriptionParser);
            CheckLookupResultParser(AInternalMasterTableSchema);
            // A lookup into the owning table itself is not added to RefTableNames; any other
            // lookup table name is recorded on each compile.
            if (AInternalMasterTableSchema != TableSchema)
            {
                TableSchema.RefTableNames.Add(FLookupTableName);
            }

            // Any exception from compiling the condition is reported again as error 8005, with its
            // message appended and the original kept as the inner exception.
            try
            {
                AInternalMasterTableSchema.AssignConditionParser(ref FLookupCondition, 
                    ref FLookupConditionParser, true, TableSchema);
            }
            catch (Exception e)
            {
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("查询表达式[{0}]非法" + e.Message, FLookupCondition),
                    this, 8005, e);
            }

            // A null string starting with '=' is an expression: the text after '=' is compiled as
            // a string against the owning table and written back with the '=' restored, because
            // AssignParser may rewrite it; "=abc" compiles "abc". Without '=' it stays literal
            // text and no parser is built.
            if (!string.IsNullOrEmpty(FLookupNullStr) && FLookupNullStr[0] == '=')
            {
                var s = FLookupNullStr.Substring(1);
                TableSchema.AssignParser(ref s, TGSPDataType.dtString, this, true, 
                    ref FLookupNullStrParser);
                FLookupNullStr = '=' + s;
            }
        }

        /// <summary>
        /// Parses FLookupList into pairs of stored value and display text, one pair per non-blank
        /// line. The arrays are reused and cleared first, so compiling twice does not append
        /// duplicate entries; an empty list is error 8027.
        /// </summary>
        public void Compile_CompileLookupList()
        {
            if (FLookupDisplayTexts != null)
                FLookupDisplayTexts.Clear();
            else
                FLookupDisplayTexts = new TStringDynArray();
            if (FLookupResults != null)
                FLookupResults.Clear();
            else
                FLookupResults = new TStringDynArray();
            if (string.IsNullOrEmpty(FLookupList))
                BRITETIXException.BRITETIXFieldSchemaError("查询列表不能为空", this, 8027, null);

            // Same '=' handling of the null string as in Compile_CompileLookupTable.
            if (!string.IsNullOrEmpty(FLookupNullStr) && FLookupNullStr.StartsWith("="))
            {
                var s = FLookupNullStr.Substring(1);
                TableSchema.AssignParser(ref s, TGSPDataType.dtString, this, true, 
                    ref FLookupNullStrParser);
                FLookupNullStr = '=' + s;
            }
            if (FLookupList.Length <= 0)
                return;
            string S;
            // A trailing '\r' is appended when missing so the loop below also closes the last
            // line; "1=Yes\r2=No" becomes "1=Yes\r2=No\r".
            if (FLookupList.EndsWith("\r"))
                S = FLookupList;
            else
                S = FLookupList + '\r';

            // i marks the start of the current line; each '\r' at j closes the segment from i to
            // j-1, which is trimmed and kept only if non-empty, so blank lines are skipped.
            int i = 0;
            for (int j = 0; j < S.Length; j++)
            {
                if (S[j] == '\r')
                {
                    string src = S.Substring(i, j - i).Trim();
                    if (!string.IsNullOrEmpty(src))
                        FLookupDisplayTexts.Add(src);
                    i = j + 1;
                }
            }

            // Splits each display text at its first '=': the trimmed part before it becomes the
            // stored value and the trimmed part after it replaces the display text. For example
            // "1=Yes" gives value "1" and text "Yes", "a=b=c" gives "a" and "b=c", and "Maybe"
            // with no '=' is both value and text.
            i = 0;
            while (i < FLookupDisplayTexts.Count)
            {
                string s;
                var pos = LookupDisplayTexts_List[i].IndexOf('=');
                if (pos == -1)
                {
                    s = LookupDisplayTexts_List[i];
                    FLookupResults.Add(s);
                }
                else
                {
                    s = LookupDisplayTexts_List[i].Substring(0, pos).Trim();
                    FLookupResults.Add(s);
                    LookupDisplayTexts_List[i] = LookupDisplayTexts_List[i].Substring(pos + 1).Trim();
                }
                // Each stored value must be assignable to the field's data type, else error 8028
                // names the offending value.
                if (!BRITETIXHelper.CanAssignTo(s, DataType))
                    BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("查询列表数据项[{0}]非法", s), 
                        this, 8028, null);
                ++i;
            }
        }

        /// <summary>
        /// Only the '=' form of the null string is compiled for an SQL lookup; the SQL text itself
        /// is not parsed here.
        /// </summary>
        public void Compile_CompileLookupSQL()
        {
            if (!string.IsNullOrEmpty(FLookupNullStr) && FLookupNullStr[0] == '=')
            {
                var s = FLookupNullStr.Substring(1);
                TableSchema.AssignParser(ref s, TGSPDataType.dtString, this, true, 
                    ref FLookupNullStrParser);
                FLookupNullStr = '=' + s;
            }

        }

        /// <summary>
        /// Resets the parser first so an emptied ReadonlyExpr leaves no parser from an earlier
        /// compile; a non-empty one is compiled as a boolean against the owning table, and any
        /// failure is reported again with code -1 and the original message.
        /// </summary>
        public void Compile_CompileReadonlyParser()
        {
            FReadonlyParser = null;
            if (!string.IsNullOrEmpty(FReadonlyExpr))
            {
                try
                {
                    TableSchema.AssignParser(ref FReadonlyExpr, TGSPDataType.dtBoolean, this, true, 
                        ref FReadonlyParser);
                }
                catch (Exception err)
                {
                    BRITETIXException.BRITETIXFieldSchemaError(err.Message, this, -1, err);
                }
            }
        }

        /// <summary>
        /// Resets the parser so an empty DefaultExpr leaves it null, then builds it through the
        /// virtual BuildDefaultExprParser so subclasses can change the type.
        /// </summary>
        public void Compile_CompileDefaultExprParser()
        {
            FDefaultExprParser = null;
            if (!string.IsNullOrEmpty(FDefaultExpr))
            {
                BuildDefaultExprParser();
            }
        }

        /// <summary>
        /// Order matters: base compile first, then the lookup check for the data type, then the
        /// lookup parsers are cleared and rebuilt for the current kind, then the readonly and
        /// default parsers, and last the required check, which reads the default parser built just
        /// before it.
        /// </summary>
        public override void Compile()
        {
            base.Compile();
            // Blob and table fields may only have lookup kind lkNone; any other kind is error
            // 8029.
            if ((DataType == TGSPDataType.dtBlob) || (DataType == TGSPDataType.dtTable))
            {
                if (FLookupKind != TGSPLookupKind.lkNone)
                    BRITETIXException.BRITETIXFieldSchemaError("当前数据类型不支持查询", this, 8029, null);
            }
            // Cleared for every kind, including lkNone, so parsers from a previous lookup kind do
            // not survive a change of kind.
            FLookupNullStrParser = null;
            FLookupDescriptionParser = null;
            FLookupResultParser = null;
            FLookupConditionParser = null;
            switch (FLookupKind)
            {
                case TGSPLookupKind.lkTable: 
                    this.Compile_CompileLookupTable();
                    break;
                case TGSPLookupKind.lkList: 
                    this.Compile_CompileLookupList();
                    break;
                case TGSPLookupKind.lkSQL: 
                    this.Compile_CompileLookupSQL();
                    break;
                case TGSPLookupKind.lkNone: 
                    break;
                // A value outside the four known kinds only trips the debug assertion.
                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
            this.Compile_CompileReadonlyParser();
            this.Compile_CompileDefaultExprParser();
            // On a property table a required field must have a default expression, which here
            // means a built default parser; otherwise error 8014.
            if ((TableSchema.TableKind == TGSPTableKind.tkPropTable) && FRequired && (FDefaultExprParser == null))
                BRITETIXException.BRITETIXFieldSchemaError("不能设置不允许为空", this, 8014, null);
        }

        public override bool IsLookupField()
        {
            bool result = FLookupKind != TGSPLookupKind.lkNone;
            return result;
        }

        /// <summary>
        /// Rewrites references to the renamed macro in the default and readonly text through the
        /// owning table, and in the lookup texts through the lookup table; the condition also gets
        /// the owning table. Any exception in the lookup part, including an empty or unknown lookup
        /// table name reported by LookupTableSchema, is swallowed, and rewrites already assigned
        /// before it stay.
        /// </summary>
        internal override void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            FDefaultExpr = TableSchema.TransExprRenameCustomMacro(FDefaultExpr, ANewCode, ASourceMacroDef);
            FReadonlyExpr = TableSchema.TransExprRenameCustomMacro(FReadonlyExpr, ANewCode, ASourceMacroDef);
            try
            {
                var LookupMasterTableSchema = LookupTableSchema;
                if (LookupMasterTableSchema != null)
                {
                    this.FLookupDescription = LookupMasterTableSchema.TransExprRenameCustomMacro(this.FLookupDescription,
                        ANewCode, ASourceMacroDef);
                    this.FLookupResult = LookupMasterTableSchema.TransExprRenameCustomMacro(this.FLookupResult,
                        ANewCode, ASourceMacroDef);
                    this.FLookupCondition = LookupMasterTableSchema.TransExprRenameCustomMacro(this.FLookupCondition,
                        ANewCode, ASourceMacroDef, TableSchema);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern as OnRenameCustomMacro for a renamed field; the lookup table name itself is
        /// also passed to DoTransTableName_RenameField, after the lookup table was resolved under
        /// its old name.
        /// </summary>
        internal override void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            FDefaultExpr = TableSchema.TransExprRenameField(FDefaultExpr, ANewFieldName, ASourceField);
            FReadonlyExpr = TableSchema.TransExprRenameField(FReadonlyExpr, ANewFieldName, ASourceField);
            try
            {
                var LookupMasterTableSchema = LookupTableSchema;
                if (LookupMasterTableSchema != null)
                {
                    TableSchema.DoTransTableName_RenameField(ASourceField, ANewFieldName, ref this.FLookupTableName);
                    this.FLookupDescription = LookupMasterTableSchema.TransExprRenameField(this.FLookupDescription,
                        ANewFieldName, ASourceField);
                    this.FLookupResult = LookupMasterTableSchema.TransExprRenameField(this.FLookupResult,
                        ANewFieldName, ASourceField);
                    this.FLookupCondition = LookupMasterTableSchema.TransExprRenameField(this.FLookupCondition,
                        ANewFieldName, ASourceField, TableSchema);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern for a renamed table; the lookup table schema is resolved from the old name
        /// before FLookupTableName is rewritten to the new one.
        /// </summary>
        internal override void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            FDefaultExpr = TableSchema.TransExprRenameTable(FDefaultExpr, ANewFullName, ASourceTable);
            FReadonlyExpr = TableSchema.TransExprRenameTable(FReadonlyExpr, ANewFullName, ASourceTable);
            try
            {
                var LookupMasterTableSchema = LookupTableSchema;
                if (LookupMasterTableSchema != null)
                {
                    TableSchema.DoTransTableName_RenameTable(ASourceTable, ANewFullName, ref this.FLookupTableName);
                    this.FLookupDescription = LookupMasterTableSchema.TransExprRenameTable(this.FLookupDescription,
                        ANewFullName, ASourceTable);
                    this.FLookupResult = LookupMasterTableSchema.TransExprRenameTable(this.FLookupResult,
                        ANewFullName, ASourceTable);
                    this.FLookupCondition = LookupMasterTableSchema.TransExprRenameTable(this.FLookupCondition,
                        ANewFullName, ASourceTable, TableSchema);
                }
            }
            catch
            {
            }
        }
    }
}
