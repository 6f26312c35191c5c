/*
 * A data field that normally holds a stored value. While its DataIsNull state is set, it takes its
 * value from the field schema's expression parser instead. Assigning from another field, from GEP
 * data or from a raw object keeps the owner record's DataIsNull flag in step with the source. In
 * load mode, or on a record whose RecNo is -1, a null request only sets flags. At runtime on a
 * numbered record, the change goes through the normal value path. DoSetVariantValue switches
 * between the stored and expression states, rebuilding and evaluating the parser when the value
 * becomes null.
 */
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
	// 空引用数据字段
	public class TGSPNullExprDataField : TGSPExprFieldBase
    {
        // 重载Parser
        public override TGSPParser Parser
        {
            get
            {
                // Returns null while the field is valid and DataIsNull is false, because the
                // stored value is in use. Otherwise it returns the schema's parser.
                if (!IsInvalid && !DataIsNull)
                    return null;
                else
                    return TFieldSchema.Parser;
            }
        }

        // 构造函数
        public TGSPNullExprDataField(TGSPRecord AOwner, byte AIndex)
            : base(AOwner, AIndex)
        {
            // Matches the fkNullExprData kind under which TGSPFieldBuilder creates this class.
            FieldKind = TGSPFieldKind.fkNullExprData;
        }

        // 重载DoAssignData
        public override void DoAssignData(TGSPField AField)
        {
            // An invalid source field leaves this field unchanged.
            if (AField.IsInvalid)
                return;
            // A null source at runtime on a numbered record goes through DoSetDataIsNull. Any
            // other case copies the value and mirrors the source's DataIsNull state.
            if (AField.DataIsNull && Owner.RecNo != -1 && Table.Mode == TGSPMode.gmRuntime)
                DoSetDataIsNull();
            else
            {
                base.DoAssignData(AField);
                // 设置DataIsNull状态
                Owner.SetDataIsNullVal(TFieldSchema, AField.DataIsNull);
                // 不需要设置值本身，由于为null，设置是没有意义的
            }
        }
        // 重载ReBuildValue
        public override void ReBuildValue()
        {
            // While DataIsNull is set, the value is recomputed from the expression instead of
            // being rebuilt from stored data.
            if (DataIsNull)
                DoCalcExprValue();
            else
                base.ReBuildValue();
        }
        // 重载RefExist
        protected override bool RefExist()
        {
            // DataIsNull的时候才考虑输出错误
            return DataIsNull && TFieldSchema.Parser.VarCount > 0;
        }
        // 重载DoAssignData
        public override void DoAssignData(IGEPData AData)
        {
            // Follows the same rules as the field overload, using the GEP data's IsInvalid and
            // IsNull.
            if (AData.IsInvalid)
                return;
            if (AData.IsNull && Owner.RecNo != -1 && Table.Mode == TGSPMode.gmRuntime)
                DoSetDataIsNull();
            else
            {
                base.DoAssignData(AData);
                // 设置DataIsNull状态
                Owner.SetDataIsNullVal(TFieldSchema, AData.IsNull);
                // 不需要设置值本身，由于为null，设置是没有意义的
            }
        }
        // 重载CheckConstraint
        internal override void CheckConstraint(bool ACheckForeignKeyValue)
        {
            // After the base checks, error 7023 is reported when the Null status is set but
            // DataIsNull is not. Every null field of this kind must therefore also carry
            // DataIsNull.
            base.CheckConstraint(ACheckForeignKeyValue);
            if (BRITETIXHelper.DataStatusContains(DataStatus, TGSPFieldDataStatus.fdsNull)
                && !BRITETIXHelper.DataStatusContains(DataStatus, TGSPFieldDataStatus.fdsDataIsNull))
                BRITETIXException.BRITETIXFieldErrorFmt(string.Format("字段[{0}]Null状态和DataIsNull状态不匹配", FieldName), this, 7023);
        }
        // 重载DoAssignData
        public override void DoAssignData(object AValue)
        {
            // After storing any raw value, the owner's DataIsNull flag follows IsNull, so storing
            // null sets it and storing a value clears it.
            base.DoAssignData(AValue);
            // 设置DataIsNull状态
            Owner.SetDataIsNullVal(TFieldSchema, IsNull);
        }
        // 重载DoSetDataIsNull
        protected override void DoSetDataIsNull()
        {
            // In load mode, or on a record with RecNo -1, only the flag is set. Otherwise null is
            // written through DoSetData.
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
                Owner.SetDataIsNullVal(TFieldSchema, true);
            else
                DoSetData(null);
        }
        // 重载DoSetIsNull
        protected override void DoSetIsNull()
        {
            // Outside load mode on a numbered record, a request for Null becomes a DataIsNull
            // change rather than only a flag.
            if ((Owner.Table.Mode == TGSPMode.gmLoad) || (Owner.RecNo == -1))
                Owner.SetNullVal(TFieldSchema, true);
            else
                DoSetDataIsNull();
        }
        // 重载DoSetParserResultData
        protected override void DoSetParserResultData(IGEPData AData)
        {
            // Null results are ignored. The assertion requires that DataIsNull status was already
            // set before the result is stored.
            if (AData == null)
                return;
            BRITETIXDebug.Assert(BRITETIXHelper.DataStatusContains(DataStatus, TGSPFieldDataStatus.fdsDataIsNull), "");
            try
            {
                // Because of the finally block, the fdsDataIsNull status is added even if the base
                // store throws.
                base.DoSetParserResultData(AData);
            }
            finally
            {
                // 如果不包含该状态，加上，包含就是已经有了，不用处理
                IncludeDataStatus(TGSPFieldDataStatus.fdsDataIsNull);
            }
        }
        protected override void DoSetVariantValue(object AValue)
        {
        	// Preconditions: the model is in runtime mode, the record is numbered, and an update
        	// is in progress.
        	BRITETIXDebug.Assert((Owner.Table.Mode == TGSPMode.gmRuntime) && (Owner.RecNo != -1), "");
        	BRITETIXDebug.Assert(Context.InUpdate, "");
            bool FOldDataIsNull = DataIsNull;
            bool FNewDataIsNull = AValue == null; 
            // Example: DataIsNull is false and the value is null. The states differ, so the parser
            // is cleared, null is stored, the flag is set true, and the expression is evaluated.
            // If instead DataIsNull is true and the value is 5, the flag is cleared and no
            // evaluation runs.
            if (FNewDataIsNull == FOldDataIsNull)
            	base.DoSetVariantValue(AValue);
            else
            {
            	// DataIsNull发生变化
            	ClearParser();
            	base.DoSetVariantValue(AValue);
            	// The flag must be set before the Parser getter is read, which happens after this.
            	// While the field is valid and DataIsNull is false, that getter returns null and
            	// would fail the assertion.
            	Owner.SetDataIsNullVal(TFieldSchema, FNewDataIsNull);
            	if (FNewDataIsNull)
            	{
	                BuildParser();
	                // ResultData不为空则需要计算
	                TGSPParser FParser = Parser;
	                BRITETIXDebug.Assert(FParser != null, "");
	                // Evaluates against the owning record.
	                Owner.Evaluate(FParser, null);
	                // Stores the result. If NotifyUpdateField returns false, the field is queued
	                // in AfterUpdateFields instead.
	                DoSetParserResultData(FParser.ResultData);
	                // 总是在AfterUpdate中通知
	                if (!Context.ProviderCenter.NotifyUpdateField(this))
                		Context.ProviderCenter.AfterUpdateFields.Add(this);
            	}
            }
        }
	}
}
