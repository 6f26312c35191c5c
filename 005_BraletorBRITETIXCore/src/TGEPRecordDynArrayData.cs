/*
 * Holds a List<TGSPRecord> under type code 62, set and read through AsPointer. Assigning null
 * marks the data null, and marking it null drops the list.
 */
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPRecordDynArrayData : TGEPCustomData
	{
		/// <summary>
		/// 存储数据
		/// </summary>
		private List< TGSPRecord > FValue;

		public override void Assign( IGEPData ASource )
		{
			base.Assign( ASource );

			// Only a source with code 62 is taken, and its AsPointer value becomes this list; any
			// other type reports error 13.
			if ( ASource.DataType == 62 )
			{
				AsPointer = ASource.AsPointer;
				return;
			}
			BRITETIXException.BRITETIXError( "表达式结果数据类型非法", 13 );
		}

		public override void ClearData()
		{
			IsNull = true;
		}

		public override object AsPointer
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = ( List< TGSPRecord > )value;
				IsNull = value == null;
			}
		}

		public override byte DataType
		{
			get { return 62; }
		}

		public override bool IsNull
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
