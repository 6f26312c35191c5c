/*
 * Wraps another IGEPData object and forwards the Boolean, float, integer, string and variant reads
 * to it, so this value follows whatever the wrapped object currently holds. The wrapped object's
 * own invalid and null flags are folded into IsInvalid and IsNull. Null reads give false, 0, an
 * empty string or null.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPDataIntfData : TGEPCustomData
	{
		/** 存储数据 */
		IGEPData FValue;

		override public void Assign( IGEPData ASource )
		{
			base.Assign( ASource );
			// Only a source whose DataType is also 55 is taken, through its AsInterface value; any
			// other type reports error 13.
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
					// A non-null value that is not an IGEPData leaves FValue null, and the data is
					// marked null before error 92 is reported.
					if ( ( FValue = value as IGEPData ) == null )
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
				string vTempValue = null;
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
				Object vTempValue = null;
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
					vTempValue = FValue.AsVariant;
				}
				return vTempValue;
			}
		}

		override public byte DataType
		{
			get { return 55; }
		}

		override public bool IsInvalid
		{
			get
			{
				// The data is invalid when its own flag is set or when the wrapped object reports
				// itself invalid. While no wrapped object is held, only the data's own flag
				// counts.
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
