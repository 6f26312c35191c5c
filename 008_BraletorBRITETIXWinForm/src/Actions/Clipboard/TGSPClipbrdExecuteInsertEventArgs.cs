using System;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer;

namespace Braletor.BRITETIX.WinForm.Actions.Clipboard
{
    /// <summary>
    /// Event data for one record inserted during a paste. Only Inserted can be changed, so a
    /// handler reports through it that it inserted the record itself.
    /// </summary>
    public class TGSPClipbrdExecuteInsertEventArgs : EventArgs
    {
        /// <summary>Rule of insert action (read-only)</summary>
        public BRITETIXClipbrdRule Rule { get; private set; }

        /// <summary>Data inserted (read-only)</summary>
        public IGSPRecord Record { get; private set; }

        /// <summary>Context of record inserting (read-only)</summary>
        public DataTransferContext Context { get; private set; }

        /// <summary>The value at the event should make sense, that the record has inserted (writable)</summary>
        public bool Inserted { get; set; }

        /// <summary>
        /// Inserted starts as false, meaning no handler has inserted the record yet.
        /// </summary>
        public TGSPClipbrdExecuteInsertEventArgs(IGSPRecord record, BRITETIXClipbrdRule rule, DataTransferContext context)
            : this(record, rule, context, false)
        { }

        public TGSPClipbrdExecuteInsertEventArgs(IGSPRecord record, BRITETIXClipbrdRule rule, DataTransferContext context, bool instered)
        {
            Record = record;
            Rule = rule;
            Context = context;
            Inserted = instered;
        }
    }
}
