/*
 * Holds a List<TGSPDatabase> under type code 60, set and read through AsPointer. Assigning null
 * marks the data null, and marking it null drops the list.
 */
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core
{
	public class TGEPDatabaseDynArrayData : TGEPCustomData
	{
		/// <summary>
		/// 存储数据
		/// </summary>
		private List<TGSPDatabase> FValue;

		public override void Assign( IGEPData ASource )
		{
			base.Assign( ASource );

			// Only a source with code 60 is taken, and its AsPointer value becomes this list; any
			// other type reports error 13.
			if ( ASource.DataType == 60 )
			{
				AsPointer = ASource.AsPointer;
				return;
			}
			BRITETIXException.BRITETIXError( "表达式结果数据类型非法", 13 );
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
				// A non-null value of any other type makes this cast throw InvalidCastException.
				FValue = ( List<TGSPDatabase> )value;
				IsNull = value == null;
			}
		}

		public override byte DataType
		{
			get { return 60; }
		}
	}
}
