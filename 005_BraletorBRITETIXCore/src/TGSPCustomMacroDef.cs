/*
 * Defines a table's custom macros and the collection that holds them. Each setter first asks the
 * owning collection whether the schema may change, then normalises the value and announces the
 * schema change; changes to Code and AliasCode also free the owner's code hash. Compile turns
 * ValueExpr into a parser and optimisation nodes, and evaluates a constant expression straight
 * away. ClearCompileData undoes that work so the next Compile parses the expression again. The
 * collection creates each item as a TGSPCustomMacroDef, checks macro codes and aliases against the
 * table's fields and constants, and maps exception IDs to macro-specific schema errors.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 自定义宏定义: a named numeric expression of a table. A macro whose expression uses a
    /// parameter ('?field') is evaluated per record; any other is evaluated once per table.
    /// </summary>
    public class TGSPCustomMacroDef : TGSPSchemaDef, IGSPCustomMacroDef
    {
        private string FDescription = string.Empty;
        private string FValueExpr = string.Empty;
        private string FExtData = string.Empty;
        private string FRemark = string.Empty;
        private string FAliasCode = string.Empty;
        private TGSPParser FParser;
        private TGSPOptimalFuncNodes FOptimalNodes = new TGSPOptimalFuncNodes();
        private bool FCompiled;

        public TGSPCustomMacroDef(TGSPSchemaDefs AOwner)
            : base(AOwner)
        {
        }

        public override string Code
        {
            get { return FCode; }
            set
            {
                // CheckCanModify runs before anything else, so a schema that may not change
                // refuses the value before it is even normalised.
                FOwner.CheckCanModify();
                // Null, empty and blank values all become the empty string; for example "  M1 " is
                // stored as "M1". The reference-code check below runs only on non-empty text.
                string LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!string.IsNullOrEmpty(LValue))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCode(LValue, "自定义宏代码");
                    }
                    catch (Exception E)
                    {
                        // A failed check goes to HandleException with ID 20. In
                        // TGSPCustomMacroDefs that reports the checker's own message as a table
                        // schema error.
                        FOwner.HandleException(20, this, E.Message, E);
                    }
                }
                FCode = LValue;
                // The code has changed, so the owner's code hash is freed before the change is
                // announced.
                FOwner.FreeCodeHash();
                FOwner.OnSchemaChanged();
            }
        }

        public override string AliasCode
        {
            get { return FAliasCode; }
            set
            {
                FOwner.CheckCanModify();
                string LValue = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!string.IsNullOrEmpty(LValue))
                {
                    try
                    {
                        // Aliases are checked with VerifyRefCodeEx, not the VerifyRefCode used for
                        // Code. An empty alias is stored without any check.
                        BRITETIXHelper.VerifyRefCodeEx(LValue, "自定义宏别名");
                    }
                    catch (Exception E)
                    {
                        FOwner.HandleException(20, this, E.Message, E);
                    }
                }
                FAliasCode = LValue;
                FOwner.FreeCodeHash();
                FOwner.OnSchemaChanged();
            }
        }

        public string Description
        {
            get { return FDescription; }
            set
            {
                FOwner.CheckCanModify();
                FDescription = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }

        public string ValueExpr
        {
            get { return FValueExpr; }
            set
            {
                FOwner.CheckCanModify();
                FValueExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }

        public string ExtData
        {
            get { return FExtData; }
            set
            {
                FOwner.CheckCanModify();
                // Unlike Description and ValueExpr, this text is not trimmed. Only null becomes
                // empty, so surrounding whitespace is kept; Remark works the same way.
                FExtData = value ?? "";
                FOwner.OnSchemaChanged();
            }
        }

        public string Remark
        {
            get { return FRemark; }
            set
            {
                FOwner.CheckCanModify();
                FRemark = value ?? "";
                FOwner.OnSchemaChanged();
            }
        }

        /// <summary>
        /// A parameter in the expression makes it a record macro.
        /// </summary>
        public TGSPCustomMacroType CustomMacroType
        {
            get
            {
                // Any '?' anywhere in the text counts. For example, '?Qty*2' gives a record macro
                // and '1+2' gives a table macro.
                return FValueExpr.IndexOf('?') >= 0 ? TGSPCustomMacroType.cmtRecordCustomMacro
                    : TGSPCustomMacroType.cmtTableCustomMacro;
            }
        }

        public TGSPParser Parser
        {
            get { return FParser; }
        }

        public TGSPOptimalFuncNodes OptimalFuncNodes
        {
            get { return FOptimalNodes; }
        }

        public bool Compiled
        {
            get { return FCompiled; }
        }

        internal void ClearCompileData()
        {
            // With FCompiled false, the next Compile no longer returns early and parses ValueExpr
            // afresh.
            FParser = null;
            FOptimalNodes.Clear();
            FCompiled = false;
        }

        /// <summary>
        /// Parses the expression against the table. While a custom macro it refers to (itself in
        /// a cycle) is not compiled yet, the macro stays uncompiled; the model compiles the macros
        /// again until none is left (BRITETIXModelUtils.DoCompileCustomMacroDefs).
        /// </summary>
        public override void Compile()
        {
            // A compiled macro is not parsed again until ClearCompileData resets it.
            if (FCompiled)
                return;
            if (string.IsNullOrEmpty(FValueExpr))
            {
                BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("自定义宏[{0}]表达式不能为空", Code), TableSchema, 5028);
            }
            bool onRecord = CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro;
            TGSPParser parser = null;
            // AssignParser receives FValueExpr by reference, so it may rewrite the stored text.
            // The parser comes back through a ref that starts as null, the requested result type
            // is double, and the record flag comes from the '?' test above.
            TableSchema.AssignParser(ref FValueExpr, TGSPDataType.dtDouble, null, true, ref parser, onRecord);
            // If any referenced macro is still uncompiled, the new parser is discarded. FParser
            // and FCompiled keep their previous values, so a later pass has to parse the
            // expression again.
            for (int i = 0; i < parser.VarCount; i++)
            {
                TGSPRefCustomMacroInfo info = parser.VarInfos[i] as TGSPRefCustomMacroInfo;
                if (info != null && !info.MacroDef.Compiled)
                    return;
            }
            FParser = parser;
            // With no variables the value is constant, so it is evaluated once here with a null
            // argument; for example, '2*3' is computed at compile time.
            if (FParser.VarCount == 0)
            {
                FParser.Evaluate(null);
            }
            else
            {
                // Otherwise, association infos are built from the parser, and optimisation nodes
                // are added to FOptimalNodes.
                BRITETIXTableSchemaUtils.BuildAssocInfos(FParser, this);
                BRITETIXTableSchemaUtils.BuildOptimalNodes(FParser, this, FOptimalNodes);
            }
            FCompiled = true;
        }

        /// <summary>
        /// The rename handlers rewrite the stored expression text directly. They skip
        /// CheckCanModify and OnSchemaChanged, and they leave compile data untouched.
        /// </summary>
        internal void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            FValueExpr = TableSchema.TransExprRenameCustomMacro(FValueExpr, ANewCode, ASourceMacroDef, null);
        }

        internal void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            FValueExpr = TableSchema.TransExprRenameField(FValueExpr, ANewFieldName, ASourceField, null);
        }

        internal void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            FValueExpr = TableSchema.TransExprRenameTable(FValueExpr, ANewFullName, ASourceTable, null);
        }
    }

    /// <summary>
    /// 自定义宏定义集
    /// </summary>
    public class TGSPCustomMacroDefs : TGSPSchemaDefs, IGSPCustomMacroDefs
    {
        /// <summary>
        /// The tag starts as a boxed integer zero, not null.
        /// </summary>
        private object FTag = 0;

        public TGSPCustomMacroDefs(TGSPTableSchema AOwner)
            : base(AOwner)
        {
        }

        public object Tag
        {
            get { return FTag; }
            set { FTag = value; }
        }

        public new TGSPCustomMacroDef this[int AIndex]
        {
            // The cast relies on items being made by CreateSchemaDef, which creates only
            // TGSPCustomMacroDef.
            get { return (TGSPCustomMacroDef)base[AIndex]; }
        }

        protected override TGSPSchemaDef CreateSchemaDef()
        {
            return new TGSPCustomMacroDef(this);
        }

        public TGSPCustomMacroDef Insert(int AIndex = -1)
        {
            // DoInsert returns the index of the new item; the default of -1 is passed to it
            // unchanged.
            return this[DoInsert(AIndex)];
        }

        public void ClearCompileData()
        {
            for (int i = 0; i < Count; i++)
                this[i].ClearCompileData();
        }

        /// <summary>
        /// A code must not clash with a field name or alias, nor with a constant.
        /// </summary>
        protected override void CheckUniqueCode()
        {
            // For each macro, the code and any non-empty alias are looked up among the table's
            // field names and aliases, then checked against constants. This loop compares macros
            // only with fields and constants, not with each other.
            for (int i = 0; i < Count; i++)
            {
                TGSPCustomMacroDef def = this[i];
                if (FOwner.FieldSchemas.FindObj(def.Code) != null)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("自定义宏代码[{0}]与字段或字段别名重名", def.Code), FOwner, 5060);
                }
                if (!string.IsNullOrEmpty(def.AliasCode) && FOwner.FieldSchemas.FindObj(def.AliasCode) != null)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("自定义宏别名[{0}]与字段或字段别名重名", def.AliasCode), FOwner, 5061);
                }
                FOwner.CheckConflictWithConst(def.Code, "自定义宏代码[{0}]与字段或字段别名重名", 5058, true);
                if (!string.IsNullOrEmpty(def.AliasCode))
                {
                    FOwner.CheckConflictWithConst(def.AliasCode, "自定义宏别名[{0}]与字段或字段别名重名", 5059, true);
                }
            }
        }

        public override void HandleException(int AExceptionID, TGSPSchemaDef ASchemaDef, string exception = "", Exception ex = null)
        {
            // IDs 10, 11 and 12 get macro-specific wording for an empty code and for a code or
            // alias repeated among macros. ID 20 passes on the message caught in the Code and
            // AliasCode setters. Any other ID goes to the base handler.
            switch (AExceptionID)
            {
                case 10:
                    BRITETIXException.BRITETIXTableSchemaError("自定义宏代码不能为空", FOwner, 5020, ex);
                    break;
                case 11:
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("自定义宏代码[{0}]与其它自定义宏代码或别名重复", ASchemaDef.Code), FOwner, 5021, ex);
                    break;
                case 12:
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("自定义宏别名[{0}]与其它自定义宏代码或别名重复", ASchemaDef.AliasCode), FOwner, 5022, ex);
                    break;
                case 20:
                    BRITETIXException.BRITETIXTableSchemaError(exception, FOwner, -1, ex);
                    break;
                default:
                    base.HandleException(AExceptionID, ASchemaDef, exception, ex);
                    break;
            }
        }

        /// <summary>
        /// The interface members return the same objects as the typed indexer and Insert.
        /// </summary>
        IGSPCustomMacroDef IGSPCustomMacroDefs.this[int AIndex]
        {
            get { return this[AIndex]; }
        }

        IGSPCustomMacroDef IGSPCustomMacroDefs.Insert(int AIndex)
        {
            return Insert(AIndex);
        }
    }
}
