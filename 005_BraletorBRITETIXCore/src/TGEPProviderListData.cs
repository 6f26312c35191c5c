/*
 * Abstract base for list data that keeps no items itself. The list lives in Values, another
 * IGEPListData set by Assign or AsPointer, and every IGEPListData member is passed straight to it.
 * Subclasses add the type code and the typed reads, and AsString joins the item strings with a
 * comma and a space.
 */
using System;

using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	//IGEPListData IGEPProviderData 无法同时声明字段FValue，只能选择其一。

	public abstract class TGEPProviderListData : TGEPCustomData, IGEPListData
	{
		protected IGEPListData Values { get; set; }

		override public void Assign( IGEPData ASource )
		{
			base.Assign( ASource );
			// Any list source becomes the item list whatever its type code, and a non-list source
			// sets Values to null.
			if ( ASource.IsList )
			{
				Values = ( IGEPListData )ASource;
			}
			else
			{
				Values = null;
			}
		}

		#region IGEPData
		/// <summary>
		/// The body is empty, so clearing the data leaves Values and its items untouched.
		/// </summary>
		override public void ClearData()
		{
		}

		override public Object AsPointer
		{
			set
			{
				Values = ( IGEPListData )value;
				// AsInterface forwards here, so setting either property marks the data as
				// assigned.
				FIsAssigned = true;
			}
			get
			{
				return Values;
			}
		}

		override public Object AsInterface
		{
			get
			{
				return AsPointer;
			}
			set
			{
				AsPointer = value;
			}
		}

		override public string AsString
		{
			get
			{
				if ( IsInvalid )
				{
					BRITETIXException.BRITETIXError( "数据值非法", 81 );
				}
				string vTmp = "";

				if ( IsNull )
				{
					vTmp = "";
				}
				else if ( Values.Count == 0 )
				{
					vTmp = "";
				}
				else
				{
					vTmp = Values.GetStringValues( 0 );

					// Joining starts at index 1 so the separator falls only between items: items
					// a, b and c give "a, b, c". An empty or null list gives an empty string.
					for ( int i = 1; i < Values.Count; i++ )
					{
						vTmp = vTmp + ", " + Values.GetStringValues( i );
					}
				}
				return vTmp;
			}
		}

		override public bool IsList
		{
			get
			{
				return true;
			}
		}
		#endregion

		#region IGEPListData
		public int Count
		{
			get { return Values.Count; }
		}

		public bool GetNullValues( int AIndex )
		{
			return Values.GetNullValues( AIndex );
		}

		public bool GetInvalidValues( int AIndex )
		{
			return Values.GetInvalidValues( AIndex );
		}

		public int GetIntegerValues( int AIndex )
		{
			return Values.GetIntegerValues( AIndex );
		}

		public long GetInt64Values( int AIndex )
		{
			return Values.GetInt64Values( AIndex );
		}

		public double GetFloatValues( int AIndex )
		{
			return Values.GetFloatValues( AIndex );
		}

		public string GetStringValues( int AIndex )
		{
			return Values.GetStringValues( AIndex );
		}

		public bool GetBooleanValues( int AIndex )
		{
			return Values.GetBooleanValues( AIndex );
		}

		public Object GetPointerValues( int AIndex )
		{
			return Values.GetPointerValues( AIndex );
		}

		public Object GetInterfaceValues( int AIndex )
		{
			return Values.GetInterfaceValues( AIndex );
		}

		public Object GetValues( int AIndex )
		{
			return Values.GetValues( AIndex );
		}

		/// <summary>
		/// Sorted is stored on this object and is not passed to Values, unlike Sort.
		/// </summary>
		public bool Sorted
		{
			get; set;
		}

		public void Add( object AValue )
		{
			Values.Add( AValue );
		}

		public void Clear()
		{
			Values.Clear();
		}

		public void Sort( bool AAscend )
		{
			Values.Sort( AAscend );
		}

		public void CopyFrom( IGEPListData ASource, int AFromIndex, int ACount )
		{
			Values.CopyFrom( ASource, AFromIndex, ACount );
		}

		public bool ValueExisted( object AValue )
		{
			return Values.ValueExisted( AValue );
		}
		#endregion
	}
}
