/*
 * Base for data that holds one object reference in FValue and keeps it in step with the null flag.
 * Setting AsInterface to null marks the data null, and setting IsNull to true drops the reference.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public abstract class TGEPCustomIntfData : TGEPCustomData
	{
		protected object FValue;

		override public void Assign( IGEPData ASource )
		{
			base.Assign( ASource );
			// Only a source whose DataType equals this subclass's code is copied; any other source
			// reports error 13.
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

		override public object AsInterface
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
				IsNull = value == null;
			}
		}

		override public bool IsNull
		{
			get
			{
				return base.IsNull;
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
