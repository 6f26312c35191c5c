/*
 * Defines the event arguments raised around a data transfer (progress, per-table start, record
 * matching, insert, override, expression-field update and error), plus a rollback exception.
 * Inputs are fixed at construction. The decision properties (MatchedRecord, Handled, NeedOverride,
 * InsertIndex, CanInsert, CanOverride, Expr, HandleType) keep public setters, so a handler can
 * change them after the args are built.
 */
namespace Braletor.BRITETIX.WinForm.Actions.Transfer {

	using System;
	using Braletor.BRITETIX.Core;

	/// <summary>
	/// Stores both counts exactly as passed, with no range check, so a current value above the
	/// maximum is kept as is.
	/// </summary>
	public class DataTransferProgressChangedEventArgs : EventArgs {
		public int CurrentProgress { get; private set; }
		public int MaximumProgress { get; private set; }

		public DataTransferProgressChangedEventArgs(int currentProgress, int maximumProgress) {
			this.CurrentProgress = currentProgress;
			this.MaximumProgress = maximumProgress;
		}
	}

	public class DataTransferTransferTableEventArgs : EventArgs {
		public IGSPView SourceView { get; private set; }
		public IGSPTable TargetTable { get; private set; }

		public DataTransferTransferTableEventArgs(IGSPView sourceView, IGSPTable targetTable) {
			this.SourceView = sourceView;
			this.TargetTable = targetTable;
		}
	}

	/// <summary>
	/// The short constructor leaves SourceRecord and MatchedRecord null and both flags false; only
	/// the full constructor sets a source record.
	/// </summary>
	public class BRITETIXDataTransferMatchRecordEventArgs : EventArgs {
		public IGSPView SourceView { get; private set; }
        //在数据转换的时候,记录转换过来的数据
		public IGSPRecord SourceRecord { get; private set; }
        /// <summary>
        /// 我转到那个表
        /// </summary>
		public IGSPTable TargetTable { get; private set; }
        /// <summary>
        /// 匹配到那一行记录
        /// </summary>
		public IGSPRecord MatchedRecord { get; set; }
		/// <summary>
		/// Handled and NeedOverride start false unless the full constructor passes true; both, like
		/// MatchedRecord, can be set by a handler.
		/// </summary>
		public bool Handled { get; set; }
		public bool NeedOverride { get; set; }

		public BRITETIXDataTransferMatchRecordEventArgs(IGSPView sourceView, IGSPTable targetTable)
			: this(sourceView, null, targetTable, null, false, false) {
		}

		public BRITETIXDataTransferMatchRecordEventArgs(IGSPView sourceView, IGSPRecord sourceRecord, IGSPTable targetTable, IGSPRecord matchedRecord, bool handled, bool needOverride) {
			this.SourceRecord = sourceRecord;
			this.SourceView = sourceView;
			this.TargetTable = targetTable;
			this.MatchedRecord = matchedRecord;
			this.Handled = handled;
			this.NeedOverride = needOverride;
		}
	}

	public class BRITETIXDataTransferBeforeInsertEventArgs : EventArgs {
		/// <summary>
		/// DataTransferContext is a struct, so this holds a copy made when the args are built;
		/// later changes to the caller's context do not reach it.
		/// </summary>
		public DataTransferContext Context { get; private set; }
		public IGSPRecord Record { get; private set; }
		public int InsertIndex { get; set; }
		public bool CanInsert { get; set; }
		
		/// <summary>
		/// Defaults InsertIndex to 0 and CanInsert to true, so an insert stays allowed unless a
		/// handler clears the flag.
		/// </summary>
		public BRITETIXDataTransferBeforeInsertEventArgs(DataTransferContext context, IGSPRecord record)
			: this(context, record, 0, true) {
		}

		public BRITETIXDataTransferBeforeInsertEventArgs(DataTransferContext context, IGSPRecord record, int insertIndex, bool canInsert) {
			this.CanInsert = canInsert;
			this.InsertIndex = insertIndex;
			this.Context = context;
			this.Record = record;
		}
	}

	public class BRITETIXDataTransferAfterInsertEventArgs : EventArgs {
		public DataTransferContext Context { get; private set; }
		public IGSPRecord Record { get; private set; }

		public BRITETIXDataTransferAfterInsertEventArgs(DataTransferContext context, IGSPRecord record) {
			this.Context = context;
			this.Record = record;
		}
	}

	public class TGSPDataTransferBeforeOverrideEventArgs : EventArgs {
		public DataTransferContext Context { get; private set; }
		public IGSPRecord Record { get; private set; }
		public bool CanOverride { get; set; }

		/// <summary>
		/// CanOverride starts at whatever default the caller passes; a handler may flip it.
		/// </summary>
		public TGSPDataTransferBeforeOverrideEventArgs(DataTransferContext context, IGSPRecord record, bool defaultCanOverride) {
			this.Context = context;
			this.Record = record;
			this.CanOverride = defaultCanOverride;
		}
	}

	public class TGSPDataTransferAfterOverrideEventArgs : EventArgs {
		public DataTransferContext Context { get; private set; }
		public IGSPRecord Record { get; private set; }

		public TGSPDataTransferAfterOverrideEventArgs(DataTransferContext context, IGSPRecord record) {
			this.Context = context;
			this.Record = record;
		}
	}

	public class TGSPDataTransferBeforeUpdateExprFieldEventArgs : EventArgs {
		public IGSPField SourceField { get; private set; }
		public IGSPField TargetField { get; private set; }
		public string Expr { get; set; }

		/// <summary>
		/// Leaves Expr null; the three-argument form seeds it with a default expression that a
		/// handler may replace.
		/// </summary>
		public TGSPDataTransferBeforeUpdateExprFieldEventArgs(IGSPField sourceField, IGSPField targetField) : this(sourceField, targetField, null) {
		}

		public TGSPDataTransferBeforeUpdateExprFieldEventArgs(IGSPField sourceField, IGSPField targetField, string defaultExpr) {
			this.SourceField = sourceField;
			this.TargetField = targetField;
			this.Expr = defaultExpr;
		}
	}

	public class TGSPDataTransferErrorEventArgs : EventArgs {
		public DataTransferErrorType ErrorType { get; private set; }
		public int ErrorCode { get; private set; }
		public DataTransferContext Context { get; private set; }
		public DataTransferErrorAction HandleType { get; set; }

		/// <summary>
		/// Defaults HandleType to htRollback when the caller gives no other action.
		/// </summary>
		public TGSPDataTransferErrorEventArgs(DataTransferErrorType errorType, int errorCode, DataTransferContext context)
			: this(errorType, errorCode, context, DataTransferErrorAction.htRollback) {
		}

		public TGSPDataTransferErrorEventArgs(DataTransferErrorType errorType, int errorCode, DataTransferContext context, DataTransferErrorAction defaultHandleType) {
			this.ErrorType = errorType;
			this.ErrorCode = errorCode;
			this.Context = context;
			this.HandleType = defaultHandleType;
		}
	}

	/// <summary>
	/// Formats message with args before passing it on, so "Table [{0}]" with argument "A" becomes
	/// "Table [A]"; a placeholder without a matching argument makes string.Format throw
	/// FormatException.
	/// </summary>
	public class BRITETIXRollbackException : BRITETIXException {
		public BRITETIXRollbackException(string message, int errorCode, params object[] args)
			: base(string.Format(message, args), errorCode) {
		}
	}
}
