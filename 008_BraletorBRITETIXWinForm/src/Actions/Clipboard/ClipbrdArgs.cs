/*
 * Event argument types for clipboard copy and paste of model data. Each carries read-only context
 * fixed at construction, such as the clipboard rule, model, record, table or transfer context.
 * Some also carry settable members that a handler can change and the raiser can read back
 * afterwards. The shorter constructors fill defaults: paste allowed, no matched record, not
 * handled, no override, insert index 0 and insert allowed.
 */
using System;
using Braletor.BRITETIX.WinForm.Actions.Transfer;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    /// <summary>
    /// Pairs a row number with a format string that a handler may replace for that row.
    /// </summary>
    public class TGSPQueryClipbrdFmtStrEventArgs : EventArgs
    {
        public int RowNo { get; private set; }
        public String FmtStr { get; set; }

        public TGSPQueryClipbrdFmtStrEventArgs(int rowNo, string fmtStr)
        {
            RowNo = rowNo;
            FmtStr = fmtStr;
        }
    }

    /// <summary>
    /// Raised before a copy; it exposes only the model and the rule, with nothing for a handler to
    /// set.
    /// </summary>
    public class TGSPBeforeCopyToClipbrdEventArgs : EventArgs
    {
        public BRITETIXClipbrdRule Rule { get; private set; }

        public IGSPModel Model { get; private set; }

        public TGSPBeforeCopyToClipbrdEventArgs(IGSPModel model, BRITETIXClipbrdRule rule)
        {
            Model = model;
            Rule = rule;
        }
    }

    public class TGSPBeforePasteFromClipbrdEventArgs : EventArgs
    {
        public BRITETIXClipbrdRule Rule { get; private set; }

        public IGSPModel Model { get; private set; }

        public bool CanPaste { get; set; }

        /// <summary>
        /// Defaults CanPaste to true, so a handler must set it to false to stop the paste.
        /// </summary>
        public TGSPBeforePasteFromClipbrdEventArgs(IGSPModel model, BRITETIXClipbrdRule rule)
            : this(model, rule, true)
        {
        }

        public TGSPBeforePasteFromClipbrdEventArgs(IGSPModel model, BRITETIXClipbrdRule rule, bool canPaste)
        {
            Model = model;
            Rule = rule;
            CanPaste = canPaste;
        }
    }

    /// <summary>
    /// MatchedRecord, Handled and NeedOverride are the handler's outputs for matching SourceRecord
    /// against TargetTable.
    /// </summary>
    public class TGSPMatchRecordEventArgs : EventArgs
    {
        public BRITETIXClipbrdRule Rule { get; private set; }

        public IGSPRecord SourceRecord { get; private set; }

        public IGSPTable TargetTable { get; private set; }

        public DataTransfer DataTransfer { get; private set; }

        public IGSPRecord MatchedRecord { get; set; }

        public bool Handled { get; set; }

        public bool NeedOverride { get; set; }

        public TGSPMatchRecordEventArgs(IGSPTable targetTable, 
                    IGSPRecord sourceRecord, 
                    BRITETIXClipbrdRule rule, 
                    DataTransfer dataTransfer, 
                    IGSPRecord matchedRecord, 
                    bool handled, 
                    bool needOverride)
        {
            TargetTable = targetTable;
            SourceRecord = sourceRecord;
            Rule = rule;
            DataTransfer = dataTransfer;
            MatchedRecord = matchedRecord;
            Handled = handled;
            NeedOverride = needOverride;
        }

        /// <summary>
        /// Leaves MatchedRecord null and both flags false, so an unhandled event reports no match
        /// and no override.
        /// </summary>
        public TGSPMatchRecordEventArgs(IGSPTable targetTable, IGSPRecord sourceRecord, BRITETIXClipbrdRule rule, DataTransfer dataTransfer)
            : this(targetTable, sourceRecord, rule, dataTransfer, null, false, false)
        { 

        }
    }

    public class TGSPClipbrdBeforeInsertEventArgs : EventArgs
    {
        public BRITETIXClipbrdRule Rule { get; private set; }

        public IGSPRecord Record { get; private set; }

        public DataTransferContext Context { get; private set; }

        /// <summary>
        /// A handler may change the insert position; the three-argument constructor starts it at 0.
        /// </summary>
        public int InsertIndex { get; set; }

        public bool CanInsert { get; set; }

        public TGSPClipbrdBeforeInsertEventArgs(IGSPRecord record,
            BRITETIXClipbrdRule rule,
            DataTransferContext context,
            int insertIndex,
            bool canInsert)
        {
            Record = record;
            Rule = rule;
            Context = context;
            InsertIndex = insertIndex;
            CanInsert = canInsert;
        }

        /// <summary>
        /// Starts InsertIndex at 0 and CanInsert at true, so an insert goes ahead unless a handler
        /// vetoes it.
        /// </summary>
        public TGSPClipbrdBeforeInsertEventArgs(IGSPRecord record,
            BRITETIXClipbrdRule rule,
            DataTransferContext context)
            :this(record, rule, context, 0, true)
        { 
        }



    }

    /// <summary>
    /// Carries the same record, rule and context as the before-insert arguments, but nothing
    /// writable.
    /// </summary>
    public class TGSPClipbrdAfterInsertEventArgs : EventArgs
    { 
        public BRITETIXClipbrdRule Rule { get; private set; }

        public IGSPRecord Record { get; private set; }

        public DataTransferContext Context { get; private set; }

        public TGSPClipbrdAfterInsertEventArgs(IGSPRecord record,
            BRITETIXClipbrdRule rule,
            DataTransferContext context)
        {
            Record = record;
            Rule = rule;
            Context = context;
        } 
    }
}
