/*
 * Bundles the names, records, fields, value, Excel row and state that describe one step of a data
 * transfer. Being a struct, it is copied each time it is assigned or passed, including into event
 * arguments.
 */
namespace Braletor.BRITETIX.WinForm.Actions.Transfer {

    using System;
    using Braletor.BRITETIX.Core;

    [Serializable]
    public struct DataTransferContext {
		public string SourceTableName { get; set; }
		public string TargetTableName { get; set; }
		public IGSPRecord SourceRecord { get; set; }
		public IGSPRecord TargetRecord { get; set; }
		public string SourceExpr { get; set; }
		public string TargetFieldName { get; set; }
		public IGSPField SourceField { get; set; }
		public object SourceValue { get; set; }
		public IGSPField TargetField { get; set; }
		public bool ExtendRecordFlag { get; set; }
		public int ExcelRowNo { get; set; }
		public string ExcelFieldName { get; set; }
		public DataTransferState State { get; set; }
	}

}
