/*
 * Data field whose value comes from a null expression: Compile builds FParser from NullExpr with
 * the field's data type, evaluates it once when it has no variables, and otherwise builds
 * association info and optimal function nodes for it. Required reads as false here, and the rename
 * hooks extend the base rewrites to NullExpr.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPNullExprDataFieldSchema : TGSPDataFieldSchema, IGSPNullExprDataFieldSchema, IGSPFieldSchema
    {
        private bool FCalcResultApplyUpdateEnabled;
        private TGSPParser FParser;
        /// <summary>
        /// Created once in the constructor and cleared on each compile, so OptimalFuncNodes returns
        /// the same instance throughout.
        /// </summary>
        private TGSPOptimalFuncNodes FOptimalNodes;
        private string FNullExpr = string.Empty;
        private string FConstraintErrMsg = string.Empty;

        public string NullExpr
        {
            get
            {
                var result = FNullExpr;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FNullExpr = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public override string ConstraintErrMsg
        {
            get
            {
                var result = FConstraintErrMsg;
                return result;
            }
            set
            {
                TableSchema.CheckCanModify();
                FConstraintErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                TableSchema.OnSchemaChanged();
            }
        }

        public bool CalcResultApplyUpdateEnabled
        {
            get
            {
                return FCalcResultApplyUpdateEnabled;
            }
            set
            {
                TableSchema.CheckCanModify();
                FCalcResultApplyUpdateEnabled = value;
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// The getter returns false and the setter stores nothing; in runtime mode setting it is
        /// reported as error 42.
        /// </summary>
        public override bool Required
        {
            get
            {
                bool result = false;
                return result;
            }
            set
            {
                if (TableSchema.Mode == TGSPMode.gmRuntime)
                    BRITETIXException.BRITETIXFieldSchemaError("不允许该操作", this, 42, null);
            }
        }

        public override bool IsNullExprField { get { bool result = true; return result; } }


        public override TGSPParser Parser
        {
            get
            {
                TGSPParser result = FParser;
                return result;
            }
        }

        public override TGSPOptimalFuncNodes OptimalFuncNodes
        {
            get
            {
                TGSPOptimalFuncNodes result = FOptimalNodes;
                return result;
            }
        }

        public TGSPNullExprDataFieldSchema(TGSPSchemaDefs AOwner) : base(AOwner)
        {
            FOptimalNodes = new TGSPOptimalFuncNodes();
            FieldKind = TGSPFieldKind.fkNullExprData;
        }

        /// <summary>
        /// CalcResultApplyUpdateEnabled is read from the concrete source's private field, which
        /// this class can reach because the source is of the same type.
        /// </summary>
        public override void Assign(IGSPFieldSchema ASource)
        {
            base.Assign(ASource);
            if (ASource is TGSPNullExprDataFieldSchema)
            {
                FNullExpr = ((IGSPNullExprDataFieldSchema)ASource).NullExpr;
                FConstraintErrMsg = ((IGSPNullExprDataFieldSchema)ASource).ConstraintErrMsg;
                FCalcResultApplyUpdateEnabled = ((TGSPNullExprDataFieldSchema)ASource).FCalcResultApplyUpdateEnabled;
            }
        }

        /// <summary>
        /// Required resolves to the override in this class, which returns false; an empty null
        /// expression is error 8015. Subclasses can replace these rules.
        /// </summary>
        protected virtual void CheckNullExpr()
        {
            if (Required)
                BRITETIXException.BRITETIXFieldSchemaError("不能设置不允许为空", this, 8014, null);
            if (string.IsNullOrEmpty(FNullExpr))
                BRITETIXException.BRITETIXFieldSchemaError("空值表达式不允许为空", this, 8015, null);
        }

        /// <summary>
        /// Also clears the node list in place rather than replacing it.
        /// </summary>
        internal override void ClearCompileData()
        {
            base.ClearCompileData();
            FParser = null;
            FOptimalNodes.Clear();
        }

        /// <summary>
        /// Runs the base compile (lookup, readonly and default parsers) before checking and
        /// compiling the null expression, and resets FParser and the node list so a recompile
        /// starts clean; when a subclass allows an empty NullExpr, FParser stays null.
        /// </summary>
        public override void Compile()
        {
            base.Compile();
            CheckNullExpr();
            FParser = null;
            FOptimalNodes.Clear();
            if (!string.IsNullOrEmpty(FNullExpr))
            {
                TableSchema.AssignParser(ref FNullExpr, this.DataType, this, false, ref FParser);
                // A constant expression is evaluated once here; an expression with variables gets
                // association info and optimal nodes built into FOptimalNodes instead.
                if (FParser.VarCount == 0)
                    FParser.Evaluate();
                else
                {
                    BRITETIXTableSchemaUtils.BuildAssocInfos(FParser, this);
                    BRITETIXTableSchemaUtils.BuildOptimalNodes(FParser, this, FOptimalNodes);
                }
            }
        }

        internal override void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            base.OnRenameCustomMacro(ASourceMacroDef, ANewCode);
            this.FNullExpr = TableSchema.TransExprRenameCustomMacro(this.FNullExpr, ANewCode, ASourceMacroDef);
        }

        internal override void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            // Base rewrites run first, then NullExpr is rewritten through the owning table.
            base.OnRenameField(ASourceField, ANewFieldName);
            this.FNullExpr = TableSchema.TransExprRenameField(this.FNullExpr, ANewFieldName, ASourceField);
        }

        internal override void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            base.OnRenameTable(ASourceTable, ANewFullName);
            this.FNullExpr = TableSchema.TransExprRenameTable(this.FNullExpr, ANewFullName, ASourceTable);
        }

        /// <summary>
        /// Forwards to the virtual IsLookupField, so overrides apply through the interface too.
        /// </summary>
        bool IGSPFieldSchema.IsLookupField()
        {
            return IsLookupField();
        }
    }
}
