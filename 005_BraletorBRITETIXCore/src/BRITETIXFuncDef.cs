/*
 * Defines expression functions for the GEP engine. A base class fixes their catalog and two flags,
 * another base handles single-argument value conversion, and further functions read a field's
 * display text or walk chains of foreign-key fields. Each function pairs MatchParam, which gives
 * an exact match only for the accepted argument count and type codes, with DoExecute, which calls
 * the base first and then writes into AResult. Arguments with type code 54 are read as IGSPField
 * interfaces and the other accepted codes as TGSPProvider pointers, so both forms of a field work.
 * AsExpression, Lookup and the two record functions return an empty string or false for null or
 * unsuitable arguments.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Root of the platform functions. It sets a fixed catalog name and defaults
	/// OptimizeParamDataType to false and SafeInDynamicExpr to true; subclasses override these as
	/// needed.
	/// </summary>
	public abstract class TGSPFunc : TGEPCustomFunction, IGSPFunction
	{
		public override string Catalog
		{
			get { return "平台函数"; }
		}

		public virtual bool OptimizeParamDataType
		{
			get { return false; }
		}

		public virtual bool SafeInDynamicExpr
		{
			get { return true; }
		}

		protected TGSPFunc()
		{
			//无需初始化
		} 
	}

	public abstract class TGEPProviderValueFunc : TGSPFunc
	{
		/// <summary>
		/// Accepts exactly one argument carrying one of seven type codes. A single code-54 argument
		/// matches exactly, while two arguments of any type give no match. The four As* converters
		/// and AsExpression share this rule.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
		{
			TGEPDataMatchType _result;
			if (AParamCount == 1)
			{
				if (AParams[0].DataType == 30 || AParams[0].DataType == 31
					|| AParams[0].DataType == 34 || AParams[0].DataType == 33 
					|| AParams[0].DataType == 32 || AParams[0].DataType == 54 
					|| AParams[0].DataType == 55)
					_result = TGEPDataMatchType.dmtExact;
				else
					_result = TGEPDataMatchType.dmtNone;
			}
			else
				_result = TGEPDataMatchType.dmtNone;

			return _result;
		}

		protected TGEPProviderValueFunc()
		{
			//无需初始化
		}
	}

    /// <summary>
    /// AsString
    /// </summary>
    public class TGEPAsStringFunc : TGEPProviderValueFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            // The conversion is delegated entirely to the argument node's own AsString.
            AResult.AsString = AParams[0].AsString;
        }

        public override string Name
        {
            get { return "AsString"; }
        }

        public override byte ResultDataType
        {
            get { return 12; }
        }
    }

    /// <summary>
    /// AsInteger
    /// </summary>
    public class TGEPAsIntegerFunc : TGEPProviderValueFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            AResult.AsInteger = AParams[0].AsInteger;
        }

        public override string Name
        {
            get { return "AsInteger"; }
        }

        public override byte ResultDataType
        {
            get { return 10; }
        }
    }

    /// <summary>
    /// AsFloat
    /// </summary>
    public class TGEPAsFloatFunc : TGEPProviderValueFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            AResult.AsFloat = AParams[0].AsFloat;
        }

        public override string Name
        {
            get { return "AsFloat"; }
        }

        public override byte ResultDataType
        {
            get { return 11; }
        }
    }

    /// <summary>
    /// AsBoolean
    /// </summary>
    public class TGEPAsBooleanFunc : TGEPProviderValueFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            AResult.AsBoolean = AParams[0].AsBoolean;
        }

        public override string Name
        {
            get { return "AsBoolean"; }
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }
    }

    /// <summary>
    /// AsExpression(AProvider: TGSPCustomProvider): string
    /// </summary>
    public class TGEPAsExprFunc : TGEPProviderValueFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            // Code 55 passes MatchParam but always produces an empty string, without reading the
            // argument.
            if (AParams[0].DataType == 55)
            {
                AResult.AsString = "";
                return;
            }

            if (AParams[0].DataType == 54)
            {
                // 兼容字段接口
                IGSPField _fieldIntf = (IGSPField)AParams[0].AsInterface;
                AResult.AsString = _fieldIntf == null ? "" : _fieldIntf.Expression;
            }
            else
            {
                // 兼容字段对象和表达式类对象
                TGSPProvider _provider = (TGSPProvider)AParams[0].AsPointer;
                if (_provider == null)
                {
                    AResult.AsString = "";
                    return;
                }
                AResult.AsString = _provider.Expression;
            }
        }

        public override string Name
        {
            get { return "AsExpression"; }
        }

        public override byte ResultDataType
        {
            get { return 12; }
        }
    }

    public class TGEPLookupFunc : TGSPFunc
    {
        /// <summary>
        /// The result starts as the field's raw text. For a lookup field it is replaced by the
        /// DisplayText of the first pick item whose PickResult matches case-insensitively. For
        /// example, raw "m" with an item whose PickResult is "M" and DisplayText "Male" gives
        /// "Male". With no match the raw text stays.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            TGSPField _field;
            if (AParams[0].DataType == 54)
            {
                _field = ModelIntf2Obj.ImplObjOf((IGSPField)AParams[0].AsInterface);
            }
            else
            {
                TGSPProvider _provider = (TGSPProvider)AParams[0].AsPointer;
                // A pointer that is not a field, or a null pointer, yields an empty result.
                if (_provider != null && _provider.ProviderType == TGSPProviderType.ptField)
                    _field = (TGSPField)_provider;
                else
                    _field = null;
            }
            if (_field == null)
            {
                AResult.AsString = "";
                return;
            }

            AResult.AsString = _field.AsString;
            if (_field.FieldSchema.IsLookupField())
            {
                IGSPPickItemList _items = _field.PickList;
                for (int i = 0; i < _items.Count; i++)
                {
                    if (_items[i].PickResult.ToLower().Equals(_field.AsString.ToLower()))
                    {
                        AResult.AsString = (_items[i]).DisplayText;
                        return;
                    }
                }
            }
        }

        public override string Name
        {
            get { return "Lookup"; }
        }

        public override byte ResultDataType
        {
            get { return 12; }
        }

        /// <summary>
        /// Accepts the same codes as the value functions except 55.
        /// </summary>
        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
        {
            TGEPDataMatchType _result;

            if (AParamCount == 1)
            {
                if (AParams[0].DataType == 30 || AParams[0].DataType == 31
                    || AParams[0].DataType == 34 || AParams[0].DataType == 33
                    || AParams[0].DataType == 32 || AParams[0].DataType == 54)
                    _result = TGEPDataMatchType.dmtExact;
                else
                    _result = TGEPDataMatchType.dmtNone;
            }
            else
                _result = TGEPDataMatchType.dmtNone;

            return _result;
        }
    }

    /// <summary>
    /// IsChildRecord(AField: IGSPField; ARecordID: longint): boolean;
    /// </summary>
    public class TGEPIsChildRecordFunc : TGSPFunc
    {
        /// <summary>
        /// Starts at the given foreign-key field and compares its integer value with the requested
        /// ID. It then moves to the field at the same index on each MasterRecord until a match is
        /// found or there is no master. For a field holding 7 whose master's field holds 3, a call
        /// with ID 3 fails the first check and succeeds on the second.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            AResult.AsBoolean = false;
            // A null ID gives false without looking at the field.
            if (AParams[1].IsNull)
                return;
            int _tempRecordId = AParams[1].AsInteger;

            // 取字段接口
            TGSPForeignKeyField _field;
            if (AParams[0].DataType == 54)
            {
                // 兼容字段接口
                IGSPField fieldIntf = (IGSPField)AParams[0].AsInterface;
                if (fieldIntf == null)
                    return;
                if (fieldIntf.FieldKind != TGSPFieldKind.fkForeignKey)
                    return;
                _field = (TGSPForeignKeyField)ModelIntf2Obj.ImplObjOf(fieldIntf);
            }
            else
            {
                // 兼容字段对象
                TGSPProvider _provider = (TGSPProvider)AParams[0].AsPointer;
                if (_provider != null && _provider.ProviderType == TGSPProviderType.ptField
                    && ((TGSPField) _provider).FieldKind == TGSPFieldKind.fkForeignKey)
                {
                    _field = (TGSPForeignKeyField) _provider;
                } 
                else
                    return;
            }
            // Only parent-key foreign keys are walked; any other foreign key gives false.
            if (!((TGSPForeignKeyFieldSchema)_field.FieldSchema).IsParentKey)
                return;

            // The index is captured because the loop replaces _field with the corresponding field
            // of each master record.
            int idx = _field.Index;
            while (_field != null)
            {
                // An invalid or null value on one level is not a match, but the walk still
                // continues upward.
                if (!_field.IsInvalid && !_field.IsNull && _field.AsInteger == _tempRecordId)
                {
                    AResult.AsBoolean = true;
                    return;
                }
                if (_field.MasterRecord == null)
                    _field = null;
                else
                    _field = (TGSPForeignKeyField) BRITETIXModelUtils.ProxyField(_field.MasterRecord, idx, false);
            }
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
        {
            TGEPDataMatchType _result;

            if (AParamCount == 2)
            {
                // Needs exactly two arguments: a field as code 30 or 54, then an ID as code 1, 10
                // or 30.
                if ((AParams[0].DataType == 30 || AParams[0].DataType == 54) &&
                    (AParams[1].DataType == 1 || AParams[1].DataType == 10 || AParams[1].DataType == 30))
                    _result = TGEPDataMatchType.dmtExact;
                else
                    _result = TGEPDataMatchType.dmtNone;
            }
            else
                _result = TGEPDataMatchType.dmtNone;

            return _result;
        }

        public override string Name
        {
            get { return "IsChildRecord"; }
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }
    }

    /// <summary>
    /// IsParentRecord(AField: IGSPField; AParentRecordId: longint): boolean;
    /// </summary>
    public class TGEPIsParentRecordFunc : TGSPFunc
    {
        /// <summary>
        /// Looks up the record with the given ID in the field's own table. It then walks up that
        /// record's chain through the same field index, looking for the ID of the record that owns
        /// the original field. For example, if the field's record has ID 5 and record 9's field
        /// holds 5, a call with 9 returns true on the first check.
        /// </summary>
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            AResult.AsBoolean = false;
            if (AParams[1].IsNull)
                return;
            int _tempRecordId = AParams[1].AsInteger;

            IGSPField _field;
            if (AParams[0].DataType == 54)
            {
                // 兼容字段接口
                _field = (IGSPField)AParams[0].AsInterface;
                if (_field == null)
                    return;
                if (_field.FieldKind != TGSPFieldKind.fkForeignKey)
                    return;
            }
            else
            {
                // 兼容字段对象
                TGSPProvider _provider = (TGSPProvider)AParams[0].AsPointer;
                if (_provider != null && _provider.ProviderType == TGSPProviderType.ptField
                    && ((TGSPField)_provider).FieldKind == TGSPFieldKind.fkForeignKey)
                    _field = (IGSPField)_provider;
                else
                    return;
            }

            if (!((TGSPForeignKeyFieldSchema)ModelIntf2Obj.ImplObjOf(_field).FieldSchema).IsParentKey)
                return;

            int _index = _field.Index;
            // An ID with no record in the table, or one that is not a TGSPRecord, gives false.
            TGSPRecord _parentRecord = _field.Owner.Table.FindByID(_tempRecordId) as TGSPRecord;
            if (_parentRecord == null)
                return;
            int _recordId = _field.Owner.ID;

            _field = _parentRecord[_index];
            while (_field != null)
            {
                if (!_field.IsInvalid && !_field.IsNull && (_field.AsInteger == _recordId))
                {
                    AResult.AsBoolean = true;
                    return;
                }
                // Moves up through the master record's indexer, and stops when the master is
                // missing or not a TGSPRecord.
                TGSPRecord _masterRecord = _field.MasterRecord as TGSPRecord;
                if (_masterRecord == null)
                    _field = null;
                else
                    _field = _masterRecord[_index];
            }
        }

        public override TGEPDataMatchType MatchParam(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams)
        {
            TGEPDataMatchType _result;

            if (AParamCount == 2)
            {
                if ((AParams[0].DataType == 30 || AParams[0].DataType == 54) &&
                    (AParams[1].DataType == 1 || AParams[1].DataType == 10 || AParams[1].DataType == 30))
                    _result = TGEPDataMatchType.dmtExact;
                else
                    _result = TGEPDataMatchType.dmtNone;
            }
            else
                _result = TGEPDataMatchType.dmtNone;

            return _result;
        }

        public override string Name
        {
            get { return "IsParentRecord"; }
        }

        public override byte ResultDataType
        {
            get { return 13; }
        }
    }
}
