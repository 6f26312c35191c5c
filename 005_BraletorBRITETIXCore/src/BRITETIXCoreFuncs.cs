/*
 * Defines an expression function that returns the table owning a record, a field or a field
 * provider, and a class that registers it with many other platform functions in the function
 * factory center. When the function is called, MatchParam first checks the argument: it accepts
 * exactly one parameter of an allowed type. DoExecute then reads that one argument and chooses a
 * branch from its data type. Registration starts when Initialization runs. It calls the static
 * RegisterTypes, which adds one generic factory per function class in a fixed order.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;
using System.Collections.Generic;
namespace Braletor.BRITETIX.Core
{
    public class TGEPGetTableFunc : TGSPFunc
    {
        /// <summary>
        /// Reads only AParams[0], so at least one parameter must be present; MatchParam admits only
        /// single-parameter calls. Branches are tried in order: record, then field, then a raw
        /// provider pointer, and the first match returns.
        /// </summary>
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            if ((AParams[0].DataType == TGSPDataTypes.BRITETIX_RECORD))
            {
                // A record argument whose interface is null produces a null result rather than an
                // exception.
                TGSPRecord ARec = (TGSPRecord)(AParams[0].AsInterface);
                if ((ARec == null))
                {
                    AResult.IsNull = true;
                    return;
                }
                AResult.AsInterface = ARec.Table;
                return;
            }
            if ((AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD))
            {
                // Same null handling as the record branch, but the result is the field's Owner
                // instead of a Table.
                IGSPField AField = ((IGSPField)(AParams[0].AsInterface));
                if ((AField == null))
                {
                    AResult.IsNull = true;
                    return;
                }
                AResult.AsInterface = AField.Owner;
                return;
            }
            // Any other accepted type, including the numeric codes checked in MatchParam, is read
            // as a pointer and treated as a provider.
            TGSPProvider AProvider = ((TGSPProvider)(AParams[0].AsPointer));
            // Only providers of type ptField have an owner here. A null pointer, or a provider of
            // any other type, falls through to the null result at the end.
            if (((AProvider != null)
                        && (AProvider.ProviderType == TGSPProviderType.ptField)))
            {
                // The provider is cast to TGSPField to reach Owner, which is valid because its
                // ProviderType was just checked.
                AResult.AsInterface = ((TGSPField)(AProvider)).Owner;
                return;
            }
            AResult.IsNull = true;
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            if ((AParamCount == 1))
            {
                // Accepts the raw type codes 30 to 34 alongside the field and record types. Any
                // other type, or a parameter count other than one, returns dmtNone.
                if (((AParams[0].DataType == 30)
                            || ((AParams[0].DataType == 31)
                            || ((AParams[0].DataType == 34)
                            || ((AParams[0].DataType == 33)
                            || ((AParams[0].DataType == 32)
                            || ((AParams[0].DataType == TGSPDataTypes.BRITETIX_FIELD)
                            || (AParams[0].DataType == TGSPDataTypes.BRITETIX_RECORD))))))))
                {
                    return TGEPDataMatchType.dmtExact;
                }
            }
            return TGEPDataMatchType.dmtNone;
        }

        public override string Name
        {
            get
            {
                return "GetTable";
            }
        }

        /// <summary>
        /// Declares the provider type for every branch, whether the owner came from a record, a
        /// field or a field provider.
        /// </summary>
        public override byte ResultDataType
        {
            get
            {
                return TGSPDataTypes.BRITETIX_PROVIDER;
            }
        }
    }
    /// <summary>
    /// Its Initialization method, required by IGSPInitialization, triggers the static
    /// RegisterTypes.
    /// </summary>
    public class BRITETIXFuncClasses : IGSPInitialization
    {
        public const string SGSPFuncCatalog = "平台函数";
        /// <summary>
        /// Each line creates a new generic factory for one function class and passes it to the
        /// static TGEPFunctionFactoryCenter, so the registration is shared by all callers.
        /// </summary>
        public static void RegisterTypes()
        {
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsChildRecordFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsParentRecordFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPHasDetailRecordFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPHasChildRecordFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPHasBrotherRecordFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAsStringFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAsIntegerFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAsFloatFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAsBooleanFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAsExprFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPLookupFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDataIsNullFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPExtStatusFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEvalExprFunc>()); // A 计算字符表达式

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFindDatabaseFunc>()); //  D 按库标识查库
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFindTableFunc>()); // E 查找数据表 
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFindRecordFunc>()); // F 查找数据记录 
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFindFieldFunc>()); // G 查找数据字段
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecordFunc>()); // I 获取记录
            // Registers the TGEPGetTableFunc class defined above in this file.
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetTableFunc>()); // J 获取表
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetPrimaryKeyNameFunc>()); // K 获取主键名称
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecordCountFunc>()); // L 获取记录条数
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetTableNameFunc>()); // M 获取表名
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetTableTagFunc>()); // N 获取表标识
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCanDeleteFunc>());

            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecordIDFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecordTagFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecnoFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRecordIsLeafFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPRecordIsRootFunc>());
            TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPGetRecordLevelFunc>());
        }

        #region IGSPInitialization 成员
        /// <summary>
        /// Instance entry point for the initialization interface. It delegates to the static method
        /// so that registration can also be run without an instance.
        /// </summary>
        public void Initialization()
        {
            RegisterTypes();
        }
        #endregion

    }
}
