/*
 * Wraps an IGSPField and forwards the Boolean, float, integer and string reads to it; AsVariant
 * returns the field's Value. The field's own invalid and null state is folded into IsInvalid and
 * IsNull. Null reads give false, 0, an empty string or null.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPFieldData : TGEPCustomData
	{
		/** 存储数据 */
		IGSPField FValue;

		override public void Assign( IGEPData ASource )
		{
			base.Assign( ASource );

			// Only a source with type code 54 is accepted, through its AsInterface value; other
			// types report error 13.
			if ( ASource.DataType == DataType )
			{
				AsInterface = ASource.AsInterface;
				return;
			}
			BRITETIXException.BRITETIXError( "表达式结果数据类型非法", 13 );
		}

		override public void ClearData()
		{
			IsNull = true;
		}

		override public bool AsBoolean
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

		override public double AsFloat
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? 0 : FValue.AsFloat;
			}
		}

		override public int AsInteger
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				return IsNull ? 0 : FValue.AsInteger;
			}
		}

		override public object AsInterface
		{
			get
			{
				return FValue;
			}

			set
			{
				if ( value == null )
				{
					FValue = null;
				}
				else
				{
					// A non-null value that is not an IGSPField leaves FValue null, and the data
					// is marked null before error 92 is reported.
					if ( ( FValue = value as IGSPField ) == null )
					{
						IsNull = true;
						BRITETIXException.BRITETIXError( "参数必须是IGEPData类型", 92 );
					}
				}
				IsNull = value == null;
			}
		}

		override public string AsString
		{
			get
			{
				string vTempValue = string.Empty;
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				else if ( IsNull )
				{
					vTempValue = "";
				}
				else
				{
					vTempValue = FValue.AsString;
				}
				return vTempValue;
			}
		}

		override public object AsVariant
		{
			get
			{
			    object vTempValue = null;
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				else if ( IsNull )
				{
					vTempValue = null;
				}
				else
				{
					// The variant comes from the field's Value property.
					vTempValue = FValue.Value;
				}
				return vTempValue;
			}
		}

		override public byte DataType
		{
			get { return 54; }
		}

		override public bool IsInvalid
		{
			get
			{
				// The wrapped field's invalid flag counts only while a field is held.
				return FIsInvalid || ( FValue != null && FValue.IsInvalid );
			}
		}

		override public bool IsNull
		{
			get
			{
				return FIsNull || FValue.IsNull;
			}

			set
			{
				base.IsNull = value;
				if ( value )
				{
					FValue = null;
				}
			}

		}
	}
}
