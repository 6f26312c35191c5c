using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Base of the provider values (types 30..35): the value is a field or macro provider, set
	/// through AsPointer, and is read live from it. Null and invalid follow the provider; no
	/// provider reads as null.
	/// </summary>
	public abstract class TGEPProviderData : TGEPCustomData
	{
		protected TGSPCustomProvider FValue;

		public override void Assign( IGEPData ASource )
		{
			base.Assign( ASource );
			// Only provider values can be assigned; any other raises error 13.
			if ( ASource is TGEPProviderData )
			{
				AsPointer = ASource.AsPointer;
				return;
			}
			BRITETIXException.BRITETIXError( "表达式结果数据类型非法", 13 );
		}

		public override void ClearData()
		{
			FValue = null;
		}

		public override object AsPointer
		{
			get { return FValue; }
			set
			{
				FValue = ( TGSPCustomProvider )value;
				FIsAssigned = true;
			}
		}

		public override object AsInterface
		{
			get { return AsPointer; }
			set { AsPointer = value; }
		}

		// The value of the provider, by its base type.
		public override object AsVariant
		{
			get { return IsNull ? null : FValue.AsVariant; }
			set { base.AsVariant = value; }
		}

		// A null value reads as ""; an invalid one raises error 81.
		public override string AsString
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? "" : FValue.AsString;
			}
		}

		public override bool IsNull
		{
			get { return FValue == null || FValue.IsNull; }
			set { base.IsNull = value; }
		}

		public override bool IsInvalid
		{
			get { return FValue != null && FValue.IsInvalid; }
			set { base.IsInvalid = value; }
		}
	}

	/// <summary>
	/// Provider value for a string, data type 32.
	/// </summary>
	public class TGEPSProviderData : TGEPProviderData
	{
		public override byte DataType
		{
			get { return 32; }
		}
	}

	/// <summary>
	/// Provider value for a boolean, data type 33. A null value reads as false.
	/// </summary>
	public class TGEPBProviderData : TGEPProviderData
	{
		public override bool AsBoolean
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? false : FValue.AsBoolean;
			}
		}

		public override byte DataType
		{
			get { return 33; }
		}
	}
}
