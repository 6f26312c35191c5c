/*
 * Plain sort data: sort index, ascending flag, base data type and column, with only the language's
 * default values.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
	#region GSPDBSortState
	[Serializable]
	public class GSPDBSortState
	{
		public int SortIndex{get;set;}
		public bool Asc {get;set;}
		public TGSPBaseDataType DataType {get;set;}
		public int Col { get; set; }
	}
	#endregion GSPDBSortState
}
