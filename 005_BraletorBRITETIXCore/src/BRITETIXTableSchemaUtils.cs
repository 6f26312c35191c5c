/*
 * Checks and links the expression parsers used by table schemas, and builds the shared registry
 * that makes field schemas. The lazy FieldSchemaClassRegister getter fills a
 * TGSPFieldSchemaProvider with one BRITETIXFieldSchemaBuilder per field kind. BuildAssocInfos and
 * BuildOptimalNodes walk a parser's variable references and add a TGSPAssocInfo to each modifiable
 * field schema they reach. CheckAllowVarKinds decides, per kind of variable, whether a reference
 * is allowed for the table kind and evaluation mode, and reports an error for the first one that
 * is not. It recurses through condition macros using the CanFindRecord and CanFindTable path
 * tables. IsSimpleConstraintParser walks the parse tree to spot a single-variable constraint that
 * is fed straight into a provider function.
 */
using System;
using Braletor.GEP.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXTableSchemaUtils
    {
        public const int CMaxPrecision = 8;
        /// <summary>
        /// Built once by the FieldSchemaClassRegister getter and then shared by all callers; stays
        /// null until that getter first runs.
        /// </summary>
        private static TGSPFieldSchemaProvider GFieldSchemaClassRegister = null;

        public static TGSPFieldSchemaProvider FieldSchemaClassRegister
        {
            get{
                // Double-checked locking: this first test skips the lock once the registry exists,
                // and the second test inside the lock stops two threads that both saw null from
                // each building a registry.
                if (GFieldSchemaClassRegister == null)
                { // recheck in block (theadsafe)

                    lock (_lockObj)
                    {
                        if (GFieldSchemaClassRegister == null)
                        {
                            // The registry is filled in a local first and only published to the
                            // static field after every kind is registered, so a thread that passes
                            // the outer null test never sees a half-filled provider.
                            TGSPFieldSchemaProvider _GFieldSchemaClassRegister;

                            //创建一个注册类实例
                            _GFieldSchemaClassRegister = new TGSPFieldSchemaProvider();

                            // Eight kinds are registered, one builder each; Register rejects a
                            // kind that is already present, so each kind may appear here only
                            // once.
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkPrimaryKey));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkForeignKey));                            
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkNormalData));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkEnum));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkCalc));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkExpr));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkNullExprData));
                            _GFieldSchemaClassRegister.Register(new BRITETIXFieldSchemaBuilder(TGSPFieldKind.fkNestedTable));

                            GFieldSchemaClassRegister = _GFieldSchemaClassRegister;
                        }
                    }
                }

                return GFieldSchemaClassRegister;
            }
        }

        /// <summary>
        /// Adds back-references from field schemas to the schema definition ASchemaDef for every
        /// variable in the parser. A null parser does nothing. For a condition macro variable, the
        /// macro's own condition parser is also scanned, but only its parameter references are
        /// linked; its field references are not.
        /// </summary>
        public static void BuildAssocInfos(TGSPParser AParser, object ASchemaDef)
        {
            if (AParser == null)
            {
                return;
            }

            for (int I = 0; I < AParser.VarCount; I++)
            {
                // Every variable is linked first, including the condition macro reference itself,
                // before its inner parameters are looked at.
                BuildAssocInfos_DoBuildAssocInfo(AParser.VarInfos[I], ASchemaDef);
                if (AParser.VarInfos[I].RefVarType() == TGSPRefVarType.rvtConditionMacro)
                {
                    int J;
                    // The cast is based on the rvtConditionMacro check above, which identifies the
                    // info as a TGSPRefConditionMacroInfo.
                    TGSPConditionMacroDef VConditionMacroDef = (AParser.VarInfos[I] as TGSPRefConditionMacroInfo).MacroDef;
                    if (VConditionMacroDef.ConditionParser != null)
                    {
                        for (J = 0; J < VConditionMacroDef.ConditionParser.VarCount; J++)
                        {
                            if (VConditionMacroDef.ConditionParser.VarInfos[J].RefVarType() == TGSPRefVarType.rvtParam)
                            {
                                BuildAssocInfos_DoBuildAssocInfo(VConditionMacroDef.ConditionParser.VarInfos[J], ASchemaDef);
                            }
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Links one variable reference back to ASchemaDef. A parameter reference gets an
        /// association on its own field schema. In addition, every foreign key on the reference
        /// path gets an association that records the table and the foreign keys leading to it.
        /// Field schemas that report CanModify as false are skipped.
        /// </summary>
        private static void BuildAssocInfos_DoBuildAssocInfo(TGSPRefVarInfo AVarInfo, object ASchemaDef)
        {
            int I, J;
            TGSPAssocInfo VAssocInfo;

            if (AVarInfo is TGSPRefParamInfo)
            {

                //添加关联
                TGSPFieldSchema VFieldSchema = (AVarInfo as TGSPRefParamInfo).FieldSchema;
                if (VFieldSchema.CanModify())                
                {
                    VAssocInfo = new TGSPAssocInfo(ASchemaDef);
                    VAssocInfo.Assign(AVarInfo);
                    VFieldSchema.AssocInfos.Add(VAssocInfo);
                }
            }

            // ForeignKeys holds the chain of foreign keys the reference passes through. Take keys
            // [A, B, C]: for I = 2, C gets an association listing A and B; for I = 1, B gets one
            // listing A; for I = 0, A gets one with no keys.
            if (AVarInfo.ForeignKeyCount > 0)
            {
                for (I = AVarInfo.ForeignKeyCount - 1; I >= 0; I--)
                {
                    if ((AVarInfo.ForeignKeys[I] != null) && ((AVarInfo.ForeignKeys[I] as TGSPForeignKeyFieldSchema).CanModify()))
                    {
                        VAssocInfo = new TGSPAssocInfo(ASchemaDef);
                        // The association's table is the one owning the foreign key at position I,
                        // and the loop below adds the keys before it as the path.
                        VAssocInfo.TableSchema = AVarInfo.ForeignKeys[I].TableSchema as TGSPTableSchema;
                        for (J = 0; J < I; J++)
                        {
                            VAssocInfo.AddForeignKey(AVarInfo.ForeignKeys[J] as TGSPFieldSchema);
                        }
                        (AVarInfo.ForeignKeys[I] as TGSPForeignKeyFieldSchema).AssocInfos.Add(VAssocInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when ANode is a direct argument of a function or binary operator whose
        /// implementation is an IGSPFunction with OptimizeParamDataType false. A root node, any
        /// other kind of parent, or a callee that is not an IGSPFunction all give false.
        /// </summary>
        public static bool IsProviderFuncParam(IGEPNode ANode)
        {
            bool result = false;
            if (ANode.Parent == null)
            {
                return result;
            }

            IGSPFunction VGSPFunction;
            if (ANode.Parent.NodeType == TGEPNodeType.ntFunction)
            {
                VGSPFunction = (ANode.Parent as IGEPFunctionNode).Func as IGSPFunction;
                if (VGSPFunction == null)
                {
                    return result;
                }
                result = !VGSPFunction.OptimizeParamDataType;
            }
            else if (ANode.Parent.NodeType == TGEPNodeType.ntBinaryOperator)
            {
                VGSPFunction = (ANode.Parent as IGEPBinaryOperatorNode).Operator as IGSPFunction;
                if (VGSPFunction == null)
                {
                    return result;
                }
                result = !VGSPFunction.OptimizeParamDataType;
            }

            return result;
        }

        /// <summary>
        /// A parser counts as a simple constraint when it references exactly one variable and that
        /// variable is never a direct argument of a function for which IsProviderFuncParam is true.
        /// If the variable count is not 1, the result is false and AProviderFuncName stays empty.
        /// AProviderFuncName is only filled when the tree walk finds such a function; it then holds
        /// that function's token and the result is false.
        /// </summary>
        public static bool IsSimpleConstraintParser(TGSPParser AParser, out string AProviderFuncName)
        {
            bool result = (AParser.VarCount == 1);
            AProviderFuncName = "";
            if (!result)
            {
                return result;
            }

            IsSimpleConstraintParser_DoCheckNode(AParser.Root, ref AProviderFuncName, ref result);

            return result;
        }

        /// <summary>
        /// Depth-first walk that stops as soon as result turns false. Unary operators descend into
        /// their single child. Binary operators descend left, then right. Functions descend into
        /// their parameters in order. Other node types, such as constants, leave result unchanged.
        /// </summary>
        private static void IsSimpleConstraintParser_DoCheckNode(IGEPNode ANode, ref string AProviderFuncName, ref bool result)
        {
            if (ANode == null)
            {
                return;
            }

            switch (ANode.NodeType)
            {
                case TGEPNodeType.ntVar:

                    if (IsProviderFuncParam(ANode))
                    {
                        result = false;
                        // The parent's token names the provider function the caller reports
                        // through the out parameter.
                        AProviderFuncName = ANode.Parent.Token;
                        break;
                    }
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:

                    IsSimpleConstraintParser_DoCheckNode(ANode.LeftChild, ref AProviderFuncName, ref result);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:

                    IsSimpleConstraintParser_DoCheckNode(ANode.RightChild, ref AProviderFuncName, ref result);
                    break;
                case TGEPNodeType.ntBinaryOperator:

                    IsSimpleConstraintParser_DoCheckNode(ANode.LeftChild, ref AProviderFuncName, ref result);
                    // The right subtree is skipped once the left one has failed, so the first
                    // provider function found in left-to-right order is the one reported.
                    if (result)
                    {
                        IsSimpleConstraintParser_DoCheckNode(ANode.RightChild, ref AProviderFuncName, ref result);
                    }
                    break;
                case TGEPNodeType.ntFunction:

                    int I;
                    IGEPFunctionNode VFuncNode = ANode as IGEPFunctionNode;
                    for (I = 0; I < VFuncNode.ParamCount; I++)
                    {

                        IsSimpleConstraintParser_DoCheckNode(VFuncNode.Params[I], ref AProviderFuncName, ref result);
                        if (result == false)
                        {
                            break;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Clears AOptimalNodes and refills it from an analysis of AParser. Each reference returned
        /// by that analysis then links its field schema back to ASchemaDef when the schema can be
        /// modified. A null parser returns before the clear, so the collection keeps its previous
        /// content.
        /// </summary>
        public static void BuildOptimalNodes(TGSPParser AParser, object ASchemaDef, TGSPOptimalFuncNodes AOptimalNodes)
        {

            if (AParser == null)
            {
                return;
            }

            AOptimalNodes.Clear();

            int I;
            TGSPRefInfos VRefInfos = AOptimalNodes.AnalyzeParser(AParser);

            for (I = 0; I < VRefInfos.Count; I++)
            {

                TGSPAssocInfo VAssocInfo;

                //添加关联
                TGSPRefFieldInfo VRefFieldInfo = (TGSPRefFieldInfo)(VRefInfos[I]);
                if (VRefFieldInfo.FieldSchema.CanModify())
                {
                    VAssocInfo = new TGSPAssocInfo(ASchemaDef);
                    VAssocInfo.Assign(VRefFieldInfo);
                    VRefFieldInfo.FieldSchema.AssocInfos.Add(VAssocInfo);
                }
            }
        }


        /// <summary>
        /// Validates every variable the parser references and reports error "非法引用变量" with the
        /// variable's full code for the first one that is not allowed. Where the reference's path
        /// must end is decided by ATableSchema and AEvalOnRecord. Parameters are instead resolved
        /// against AParamTableSchema with AParamEvalOnRecord. AIsStaticExpr widens what may be
        /// referenced. AInSchema forbids key-value and row-ref macros. Inside a macro condition
        /// parser that is not static, only fields and parameters pass, because CanRefNonField is
        /// false there.
        /// </summary>
        public static void CheckAllowVarKinds(TGSPParser AParser, TGSPTableSchema ATableSchema, TGSPTableSchema AParamTableSchema, bool AEvalOnRecord, bool AParamEvalOnRecord, bool AIsStaticExpr, bool AInSchema)
        {

            if (AParser == null)
            {
                return;
            }

            bool bIsMacroCondParser = (AParser is TGSPMacroConditionParser);

            for (int I = 0; I < AParser.VarCount; I++)
            {

                bool bSuccess;
                TGSPRefVarInfo VVarInfo = AParser.VarInfos[I];
                // The path type is computed against ATableSchema for every variable, but the
                // parameter branch resolves its own path against AParamTableSchema instead.
                TGSPRefPathType VRefPathType = ATableSchema.AnalyzeRefPathType(VVarInfo);
                switch (VVarInfo.RefVarType())
                {
                    case TGSPRefVarType.rvtField:

                        bSuccess = CheckAllowVarKinds_CanFindRecord(VRefPathType, ATableSchema, AEvalOnRecord);
                        if (bSuccess)
                        {
                            // In a non-static macro condition, fields of expression, calculated or
                            // null-expression-data kind are rejected even when the path itself is
                            // allowed.
                            if (bIsMacroCondParser && !AIsStaticExpr)
                            {
                                if (((TGSPRefFieldInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkExpr
                                    || ((TGSPRefFieldInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkCalc
                                    || ((TGSPRefFieldInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
                                {
                                    bSuccess = false;
                                }
                            }
                        }
                        break;
                    case TGSPRefVarType.rvtConditionMacro:

                        bSuccess = CheckAllowVarKinds_CanRefNonField(AIsStaticExpr, bIsMacroCondParser);
                        if (bSuccess)
                        {
                            // Besides the path check, this recurses into the macro's own condition
                            // parser with the macro's table as the new context.
                            bSuccess = CheckAllowVarKinds_CheckConditionMacro((TGSPRefConditionMacroInfo)VVarInfo, VRefPathType, AEvalOnRecord, AParamTableSchema, AIsStaticExpr, AInSchema, ATableSchema);
                        }
                        break;
                    case TGSPRefVarType.rvtTableCustomMacro:

                        bSuccess = CheckAllowVarKinds_CanRefNonField(AIsStaticExpr, bIsMacroCondParser);
                        if (bSuccess)
                        {
                            bSuccess = CheckAllowVarKinds_CanFindTable(VRefPathType, AEvalOnRecord,ATableSchema);
                        }
                        break;
                    case TGSPRefVarType.rvtRecordCustomMacro:

                        bSuccess = CheckAllowVarKinds_CanRefNonField(AIsStaticExpr, bIsMacroCondParser);
                        if (bSuccess)
                        {
                            bSuccess = CheckAllowVarKinds_CanFindRecord(VRefPathType, ATableSchema, AEvalOnRecord);
                        }
                        break;
                    case TGSPRefVarType.rvtParam:

                        bSuccess = (AIsStaticExpr || bIsMacroCondParser);
                        if (bSuccess)
                        {
                            // A parameter needs a parameter table; with AParamTableSchema null the
                            // reference fails regardless of the other flags.
                            bSuccess = (AParamTableSchema != null) && CheckAllowVarKinds_CanFindRecord(AParamTableSchema.AnalyzeRefPathType(VVarInfo), AParamTableSchema, AParamEvalOnRecord);
                            if (bSuccess)
                            {
                                if (bIsMacroCondParser && !AIsStaticExpr)
                                {
                                    if (((TGSPRefParamInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkExpr
                                        || ((TGSPRefParamInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkCalc
                                        || ((TGSPRefParamInfo)VVarInfo).FieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
                                    {
                                        bSuccess = false;
                                    }
                                }
                            }
                        }
                        break;
                    case TGSPRefVarType.rvtKeyValueMacro:
                    case TGSPRefVarType.rvtRowRefMacro:

                        // All three conditions must hold: not inside a schema, a non-field
                        // reference is allowed, and the target table is reachable.
                        bSuccess = !AInSchema && CheckAllowVarKinds_CanRefNonField(AIsStaticExpr, bIsMacroCondParser) && CheckAllowVarKinds_CanFindTable(VRefPathType, AEvalOnRecord,ATableSchema);
                        break;
                    case TGSPRefVarType.rvtVariable:

                        // The second check is always true once AIsStaticExpr is true, so in effect
                        // variables are allowed only in static expressions.
                        bSuccess = (AIsStaticExpr && CheckAllowVarKinds_CanRefNonField(AIsStaticExpr, bIsMacroCondParser));
                        break;
                    case TGSPRefVarType.rvtModel:
                    case TGSPRefVarType.rvtDatabase:
                    case TGSPRefVarType.rvtTable:

                        bSuccess = AIsStaticExpr;
                        break;
                    case TGSPRefVarType.rvtRecord:

                        // A record reference also needs the expression to be evaluated on a
                        // record.
                        bSuccess = AIsStaticExpr && AEvalOnRecord;
                        break;
                    default:

                        bSuccess = false;
                        break;
                }

                if (!bSuccess)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("非法引用变量[{0}]", VVarInfo.FullCode), -1);
                }
            }
        }

        //判断是否为表设计期可以使用的变量类型
        private static bool CheckAllowVarKinds_CanFindRecord(TGSPRefPathType ARefPathType, TGSPTableSchema ATableSchema, bool AEvalOnRecord)
        {
            bool result;
            if (AEvalOnRecord || ATableSchema.TableKind == TGSPTableKind.tkPropTable)
            {
                result = (ARefPathType == TGSPRefPathType.rptSelf
                        || ARefPathType == TGSPRefPathType.rptSelfParent
                        || ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster
                        || ARefPathType == TGSPRefPathType.rptAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptNotAggregateMaster);

            }
            else if (ATableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                result = (ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster
                        || ARefPathType == TGSPRefPathType.rptAggregateMaster);
            }
            else
            {
                result = (ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster);
            }

            return result;
        }

        //判断是否为表设计期可以使用的变量类型
        private static bool CheckAllowVarKinds_CanFindTable(TGSPRefPathType ARefPathType, bool AEvalOnRecord, TGSPTableSchema ATableSchema)
        {
            bool result;

            if (AEvalOnRecord || ATableSchema.TableKind == TGSPTableKind.tkPropTable)
            {
                result = (ARefPathType == TGSPRefPathType.rptSelf
                        || ARefPathType == TGSPRefPathType.rptSelfParent
                        || ARefPathType == TGSPRefPathType.rptAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptNotAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster
                        || ARefPathType == TGSPRefPathType.rptSelfNest
                        || ARefPathType == TGSPRefPathType.rptSelfParentNest
                        || ARefPathType == TGSPRefPathType.rptAggregateMasterNest
                        || ARefPathType == TGSPRefPathType.rptNotAggregateMasterNest
                        || ARefPathType == TGSPRefPathType.rptPropTableNest
                        || ARefPathType == TGSPRefPathType.rptPropTableMasterNest
                        || ARefPathType == TGSPRefPathType.rptOtherTable);
            }
            else if (ATableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                result = (ARefPathType == TGSPRefPathType.rptSelf
                        || ARefPathType == TGSPRefPathType.rptAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptNotAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster
                        || ARefPathType == TGSPRefPathType.rptAggregateMasterNest
                        || ARefPathType == TGSPRefPathType.rptPropTableNest
                        || ARefPathType == TGSPRefPathType.rptPropTableMasterNest
                        || ARefPathType == TGSPRefPathType.rptOtherTable);
            }
            else
            {
                result = (ARefPathType == TGSPRefPathType.rptSelf
                        || ARefPathType == TGSPRefPathType.rptAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptNotAggregateMaster
                        || ARefPathType == TGSPRefPathType.rptPropTable
                        || ARefPathType == TGSPRefPathType.rptPropTableMaster
                        || ARefPathType == TGSPRefPathType.rptPropTableNest
                        || ARefPathType == TGSPRefPathType.rptPropTableMasterNest
                        || ARefPathType == TGSPRefPathType.rptOtherTable);
            }

            return result;
        }

        /// <summary>
        /// Reports an error itself when the macro's table is not reachable. It then validates the
        /// macro's condition parser against the macro's own table schema. For that inner check it
        /// forces evaluation on a record, and it passes the caller's AEvalOnRecord as the parameter
        /// evaluation mode. It returns true whenever it returns normally, so any failure shows up
        /// as an error from this method or from the recursion.
        /// </summary>
        private static bool CheckAllowVarKinds_CheckConditionMacro(TGSPRefConditionMacroInfo AVarInfo, TGSPRefPathType ARefPathType, bool AEvalOnRecord, TGSPTableSchema AParamTableSchema, bool AIsStaticExpr, bool AInSchema, TGSPTableSchema ATableSchema)
        {

            if (!CheckAllowVarKinds_CanFindTable(ARefPathType, AEvalOnRecord,ATableSchema))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("非法引用变量[{0}]", AVarInfo.FullCode), -1);
            }

            CheckAllowVarKinds(AVarInfo.MacroDef.ConditionParser, AVarInfo.TableSchema, AParamTableSchema, true, AEvalOnRecord, AIsStaticExpr, AInSchema);
            bool result = true;
            return result;
        }

        /// <summary>
        /// Only a non-static macro condition parser gives false; every other parser may reference
        /// non-field variables.
        /// </summary>
        private static bool CheckAllowVarKinds_CanRefNonField(bool AIsStaticExpr, bool bIsMacroCondParser)
        {
            bool result = (AIsStaticExpr || !bIsMacroCondParser);
            return result;
        }

        /// <summary>
        /// Guards the one-time creation in the FieldSchemaClassRegister getter. Its static
        /// initializer runs before any static member is used, so it is set before the getter can
        /// run.
        /// </summary>
        private static object _lockObj = new object();

        /// <summary>
        /// Factory for one field kind, chosen at construction. CreateInstance maps that kind to its
        /// concrete schema class and passes the owner collection through. A kind outside the eight
        /// handled here triggers a debug assertion and yields null.
        /// </summary>
        public class BRITETIXFieldSchemaBuilder : TGSPFieldSchemaProvider.IGSPFieldSchemaBuilder
        {
            private TGSPFieldKind _fieldKind;

            public TGSPFieldKind FieldKind
            {
                get{ return _fieldKind; }
            }

            public BRITETIXFieldSchemaBuilder(TGSPFieldKind fieldKind)
            {
                _fieldKind = fieldKind;
            }

            #region IGSPFieldSchemaBuilder 成员

            public TGSPFieldSchema CreateInstance(TGSPFieldSchemas owner)
            {
                switch (FieldKind)
                {
                    case TGSPFieldKind.fkPrimaryKey: return new TGSPPrimaryKeyFieldSchema(owner);
                    case TGSPFieldKind.fkForeignKey: return new TGSPForeignKeyFieldSchema(owner);
                    case TGSPFieldKind.fkNormalData: return new TGSPNormalDataFieldSchema(owner);
                    case TGSPFieldKind.fkEnum: return new TGSPEnumFieldSchema(owner);
                    case TGSPFieldKind.fkCalc: return new TGSPCalcFieldSchema(owner);
                    case TGSPFieldKind.fkExpr: return new TGSPExprFieldSchema(owner);
                    case TGSPFieldKind.fkNullExprData: return new TGSPNullExprDataFieldSchema(owner);
                    case TGSPFieldKind.fkNestedTable: return new TGSPNestedTableFieldSchema(owner);
                    default:
                        BRITETIXDebug.Assert(false, "未知的字段类型!");
                        return null;
                }
            }
            #endregion
        }
    }
}
