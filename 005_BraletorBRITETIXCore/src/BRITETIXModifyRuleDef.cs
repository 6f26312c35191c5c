using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
#if false // TGSPRuleType is declared in Types.cs
    public enum TGSPRuleType { grtSimpleConstraint, grtTableConstraint, grtRecordConstraint };
#endif
    public class TGSPModifyRuleDef : TGSPRuleDef
    {
        /* Public methods */
        public void Compile_DoCheckRuleType(TGSPRefPathType ARefPathType, ref TGSPRuleType ARuleType) {
            switch (TableSchema.TableKind) {
                case TGSPTableKind.tkNormalTable:
                case TGSPTableKind.tkPropTable:
                    if ((ARefPathType == TGSPRefPathType.rptSelf)
                        || (ARefPathType == TGSPRefPathType.rptSelfParent)
                        || (ARefPathType == TGSPRefPathType.rptAggregateMaster)
                        || (ARefPathType == TGSPRefPathType.rptNotAggregateMaster)) {
                            ARuleType = TGSPRuleType.grtRecordConstraint;
                    }
                    break;
                case TGSPTableKind.tkNestedTable:
                    if ((ARefPathType == TGSPRefPathType.rptSelf)
                        || (ARefPathType == TGSPRefPathType.rptSelfParent)
                        || (ARefPathType == TGSPRefPathType.rptNotAggregateMaster)) {
                            ARuleType = TGSPRuleType.grtRecordConstraint;
                    }
                    break;
                default:
                    break;
            }
        }
        public override void Compile() {
            base.Compile();
            BRITETIXDebug.Assert(FParser != null);
            // Starts as table level; any record-level reference raises it, and simple is chosen
            // only at the end.
            FRuleType = TGSPRuleType.grtTableConstraint;
            int i;
            TGSPFieldKind fieldKind;
            TGSPRefVarInfo varInfo, varInfo2;
            // Only a rule with exactly one variable can become simple.
            bool isSimpleExpr = FParser.VarCount == 1;
            string outMsg;

            // 分析整条rule用到的所有变量对这些变量的规则进行分析
            for (i = 0; i < FParser.VarCount; i++) {
                varInfo = FParser.VarInfos[i];
                switch (varInfo.RefVarType()) {
                    case TGSPRefVarType.rvtField: // 字段
                        // 取该字段
                        fieldKind = (varInfo as TGSPRefFieldInfo).FieldSchema.FieldKind;
                        TGSPRefPathType refPathType = TableSchema.AnalyzeRefPathType(varInfo);
                        Compile_DoCheckRuleType(refPathType, ref FRuleType);
                        // A field on another path or a calculated, expression or null-expression
                        // field rules out a simple constraint.
                        if ((refPathType != TGSPRefPathType.rptSelf)
                            || (fieldKind == TGSPFieldKind.fkCalc) || (fieldKind == TGSPFieldKind.fkExpr) || (fieldKind == TGSPFieldKind.fkNullExprData)) {
                                isSimpleExpr = false;
                        }
                        break;
                    case TGSPRefVarType.rvtConditionMacro: // 宏也要遍历取值
                        isSimpleExpr = false;
                        TGSPParser macroParser = (varInfo as TGSPRefConditionMacroInfo).MacroDef.ConditionParser;
                        if (macroParser != null) {
                            for (int j = 0; j < macroParser.VarCount; ++j) {
                                varInfo2 = macroParser.VarInfos[j];
                                if (varInfo2.RefVarType() == TGSPRefVarType.rvtParam) {
                                    Compile_DoCheckRuleType(TableSchema.AnalyzeRefPathType(varInfo2), ref FRuleType);
                                    // This break only leaves the macro variable loop; the check
                                    // below then leaves the outer loop.
                                    if (FRuleType == TGSPRuleType.grtRecordConstraint) { // 如果是记录约束则直接跳出来
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case TGSPRefVarType.rvtTableCustomMacro:
                        isSimpleExpr = false;
                        break;
                    case TGSPRefVarType.rvtRecordCustomMacro: // 记录宏
                        isSimpleExpr = false;
                        Compile_DoCheckRuleType(TableSchema.AnalyzeRefPathType(varInfo), ref FRuleType);
                        break;
                    default:
                        BRITETIXDebug.Assert(false);
                        break;
                }
                // Record level is the highest kind, so the remaining variables are not examined;
                // isSimpleExpr may then be left unset by them.
                if (FRuleType == TGSPRuleType.grtRecordConstraint) {
                    break;
                }
            }
            if (isSimpleExpr) {
                // A simple rule has its parser replaced by a condition parser and gets no
                // association or optimisable nodes.
                if (BRITETIXTableSchemaUtils.IsSimpleConstraintParser(FParser, out outMsg)) {
                    FRuleType = TGSPRuleType.grtSimpleConstraint;
                    TableSchema.AssignConditionParser(ref FConstraint, ref FParser, IsStaticExpr(), TableSchema);
                }
            }

            if (FRuleType != TGSPRuleType.grtSimpleConstraint) {
                BRITETIXTableSchemaUtils.BuildAssocInfos(FParser, this);
                BRITETIXTableSchemaUtils.BuildOptimalNodes(FParser, this, FOptimalNodes);
            }
        }

        /* Public properties */
        public TGSPRuleType RuleType {
            get {
                return FRuleType;
            }
        }
        public override TGSPOptimalFuncNodes OptimalFuncNodes {
            get {
                TGSPOptimalFuncNodes result = FOptimalNodes;
                return result;
            }
        }

        /* Private properties */
        private TGSPRuleType FRuleType;
        private TGSPOptimalFuncNodes FOptimalNodes;
        public TGSPModifyRuleDef(TGSPRuleDefs AOwner) : base(AOwner)
        {
            FOptimalNodes = new TGSPOptimalFuncNodes();
        }
        protected override bool IsStaticExpr() {
            bool result = false; // 不是静态需要判断
            return result;
        }
    }
}
