/*
 * Expression field: a null-expression field marked fkExpr whose default expression and lookup
 * result are compiled as strings whatever the field's data type, and which offers no optimal
 * function nodes and adds nothing to the calculation-field graph.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPExprFieldSchema : TGSPNullExprDataFieldSchema
    {
        /// <summary>
        /// The getter resolves to the null-expression base, which returns false; the setter still
        /// runs the modify check and the base setter.
        /// </summary>
        public override bool Required
        {
            get
            {
                return base.Required;
            }
            set
            {
                TableSchema.CheckCanModify();
                base.Required = value;
                TableSchema.OnSchemaChanged();
            }
        }

        /// <summary>
        /// Returns null instead of the base class's node list.
        /// </summary>
        public override TGSPOptimalFuncNodes OptimalFuncNodes
        {
            get
            {
                TGSPOptimalFuncNodes result = null;
                return result;
            }
        }

        public TGSPExprFieldSchema(TGSPSchemaDefs AOwner) : base(AOwner)
        {
            FieldKind = TGSPFieldKind.fkExpr;
        }

        public override void BuildCalcFieldSchemaGraph(TGSPCalcFieldSchemaGraph AGraph)
        {
        }

        /// <summary>
        /// Unlike the base version, compiles as a string and evaluates the parser right after the
        /// variable check.
        /// </summary>
        protected override void BuildDefaultExprParser()
        {
            TableSchema.AssignParser(ref FDefaultExpr, TGSPDataType.dtString, this, false, ref FDefaultExprParser);
            if ((FDefaultExprParser != null) && (FDefaultExprParser.VarCount != 0))
                BRITETIXException.BRITETIXFieldSchemaErrorFmt(string.Format("缺省值表达式{0}不能引用变量", FDefaultExpr), 
                    this, 8024, null);
            FDefaultExprParser.Evaluate();
        }

        protected override void CheckLookupResultParser(TGSPTableSchema ALookupTableSchema)
        {
            ALookupTableSchema.AssignParser(ref FLookupResult, TGSPDataType.dtString, this, true, ref FLookupResultParser);
        }

        protected override void CheckNullExpr()
        {
            // A null expression is allowed here as long as the field is not required.
            if (Required && !string.IsNullOrEmpty(NullExpr))
                BRITETIXException.BRITETIXFieldSchemaError("当前字段已经设为不允许为空，空值表达式无效", this, 8013, null);
        }
    }
}
