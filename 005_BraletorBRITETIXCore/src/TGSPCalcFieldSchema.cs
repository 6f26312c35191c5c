/*
 * Defines a field whose value comes from an expression held as text rather than from stored input.
 * Compile runs the base checks, has the owning table schema build a parser for the expression into
 * FParser, and then takes one of two paths. An expression with no variables is evaluated once.
 * Otherwise association info and optimal function nodes are built from the parser.
 * ClearCompileData drops the parser and empties the node list, so Parser reads null until the next
 * Compile. The rename hooks rewrite the stored expression text through the table schema when a
 * macro, field or table it names is renamed.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPCalcFieldSchema : TGSPFieldSchema, IGSPCalcFieldSchema, IGSPFieldSchema
    {
        /// <summary>
        /// Expression text. The setter stores "" for null or empty input and trims anything else,
        /// so "  a+b " is kept as "a+b"; the rename hooks below write it directly, without
        /// CheckCanModify or OnSchemaChanged.
        /// </summary>
        private string FCalcExpr = string.Empty;

        private bool FCalcResultApplyUpdateEnabled;

        private TGSPParser FParser;

        /// <summary>
        /// Created once in the constructor and afterwards only cleared, never replaced, so
        /// OptimalFuncNodes does not return null for this class.
        /// </summary>
        private TGSPOptimalFuncNodes FOptimalNodes;

        public string CalcExpr
        {
            get
            {
                return this.FCalcExpr;
            }
            set
            {
                TableSchema.CheckCanModify();
                this.FCalcExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public bool CalcResultApplyUpdateEnabled
        {
            get
            {
                return this.FCalcResultApplyUpdateEnabled;
            }
            set
            {
                TableSchema.CheckCanModify();
                this.FCalcResultApplyUpdateEnabled = value;
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// Always reads false for calculated fields, and the setter discards its value without
        /// notifying a schema change; CalcResultApplyUpdateEnabled is the separate flag this class
        /// keeps.
        /// </summary>
        public override bool ApplyUpdateEnabled 
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        public override TGSPParser Parser
        {
            get
            {
                return this.FParser;
            }
        }

        public override TGSPOptimalFuncNodes OptimalFuncNodes
        {
            get
            {
                return this.FOptimalNodes;
            }
        }

        public TGSPCalcFieldSchema(TGSPSchemaDefs AOwner) : base(AOwner)
        {
            // Goes through the DataType setter, and the base constructor left the type as
            // dtLongInt, so the reset path runs: precision becomes 2, StrLength 0, IgnoreZero and
            // CaseSensitive false, TrimSpace true.
            this.DataType = TGSPDataType.dtDecimal;
            this.FApplyUpdateEnabled = false;
            this.FOptimalNodes = new TGSPOptimalFuncNodes();
            this.FieldKind = TGSPFieldKind.fkCalc;
        }

        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            // Expression and flag are copied only when the source is also a calculated field; for
            // any other source they keep their current values. base.Assign has already notified
            // the schema change.
            if (ASource as TGSPCalcFieldSchema != null)
            {
                this.FCalcExpr = ((IGSPCalcFieldSchema)ASource).CalcExpr;
                this.FCalcResultApplyUpdateEnabled = ((TGSPCalcFieldSchema)ASource).CalcResultApplyUpdateEnabled;
            }
        }

        /// <summary>
        /// Unlike the abstract base declaration, a calculated field always reports that it can be
        /// modified.
        /// </summary>
        public override bool CanModify()
        {
            bool result = true;
            return result;
        }

        internal override void ClearCompileData()
        {
            base.ClearCompileData();
            this.FParser = null;
            this.FOptimalNodes.Clear();
        }

        public override void Compile()
        {
            base.Compile();
            // FCalcExpr is passed by reference, so AssignParser may rewrite the stored expression
            // text, and the built parser comes back through FParser.
            TableSchema.AssignParser(ref this.FCalcExpr, this.DataType, this, false, ref this.FParser,true);
            if (this.FParser == null)
            {
                BRITETIXException.BRITETIXFieldSchemaError("未定义计算表达式", this, 8017, null);
            }
            // An expression with no variables is evaluated once with a null argument and
            // compilation stops here, so association info and optimal nodes are not built for it.
            if (this.FParser.VarCount == 0)
            {
                this.FParser.Evaluate(null);
                return;
            }
            BRITETIXTableSchemaUtils.BuildAssocInfos(this.FParser, this);
            BRITETIXTableSchemaUtils.BuildOptimalNodes(this.FParser, this, this.FOptimalNodes);
        }

        /// <summary>
        /// Each rename hook replaces the whole stored expression with the rewritten text returned
        /// by the table schema.
        /// </summary>
        internal override void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            this.FCalcExpr = TableSchema.TransExprRenameCustomMacro(this.FCalcExpr, ANewCode, ASourceMacroDef, null);
        }

        internal override void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            this.FCalcExpr = TableSchema.TransExprRenameField(this.FCalcExpr, ANewFieldName, ASourceField, null);
        }

        internal override void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            this.FCalcExpr = TableSchema.TransExprRenameTable(this.FCalcExpr, ANewFullName, ASourceTable, null);
        }
    }
}
