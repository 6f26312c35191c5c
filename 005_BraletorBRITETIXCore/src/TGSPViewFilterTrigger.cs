/*
 * Caches, for one record of a dynamic view, whether that record matches the view's filter. It
 * exposes the flag as a boolean provider that is never null or invalid. The view creates one
 * trigger per table record while triggers are in use, and DoFilter reads FValue to choose the
 * records it keeps. RefreshValue re-evaluates the match. Outside trigger building, a record that
 * starts matching marks the view for rebuild, and one that stops matching is queued for
 * extraction.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPViewFilterTrigger : TGSPProvider
    {
        private TGSPDynamicView FView;
        private TGSPRecord FRecord;
        /// <summary>
        /// The last match result, which the dynamic view's DoFilter reads directly.
        /// </summary>
        internal bool FValue;

        public TGSPDynamicView View
        {
            get
            {
                return FView;
            }
        }

        /// <summary>
        /// Context
        /// </summary>
        public override TGSPContext Context
        {
            get
            {
                TGSPContext RESULT = Table.Context;
                return RESULT;
            }
        }

        /// <summary>
        /// Database
        /// </summary>
        public override TGSPDatabase Database
        {
            get
            {
                TGSPDatabase RESULT = Table.Database;
                return RESULT;
            }
        }

        /// <summary>
        /// Table
        /// </summary>
        public override TGSPTable Table
        {
            get
            {
                // Context and Database are both reached through this table, which is the view's
                // table.
                TGSPTable RESULT = FView.Table;
                return RESULT;
            }
        }

        /// <summary>
        /// Code
        /// </summary>
        public override string Code
        {
            get
            {
                // Joins the table's full name, the record ID and a fixed suffix. For example,
                // table full name "Sales" and record ID 12 give "Sales.12.ViewTrigger".
                string RESULT = string.Format("{0}.{1}.ViewTrigger", Table.FullName, FRecord.ID);
                return RESULT;
            }
        }

        /// <summary>
        /// DataType
        /// </summary>
        public override TGSPDataType DataType
        {
            get
            {
                TGSPDataType RESULT = TGSPDataType.dtBoolean;
                return RESULT;
            }
        }
        
        /// <summary>
        /// AsBoolean
        /// </summary>
        public override bool AsBoolean
        {
            get
            {
                bool RESULT = FValue;
                return RESULT;
            }
        }

        /// <summary>
        /// IsNull
        /// </summary>
        public override bool IsNull
        {
            get
            {
                bool RESULT = false;
                return RESULT;
            }
        }

        /// <summary>
        /// IsInvalid
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                bool RESULT = false;
                return RESULT;
            }
        }

        /// <summary>
        /// ClearAssocInfos
        /// </summary>
        public override void ClearAssocInfos()
        {
            // Uses the view's filter parser with this record, the same pair that DoSetAssocInfos
            // uses.
            BRITETIXAssocInfoUtils.ClearAssocInfos(FView.FilterParser, FRecord, this);
        }

        public TGSPViewFilterTrigger(TGSPDynamicView AView, TGSPRecord ARecord)
        {
            // Must be created inside a context update, as the view arranges around trigger
            // creation.
            BRITETIXDebug.Assert(AView.Context.UpdateCount > 0, "");
            ProviderType = TGSPProviderType.ptViewFilterTrigger;
            FView = AView;
            FRecord = ARecord;
            BuildParser();
        }

        /// <summary>
        /// RefVarByVarInfo
        /// </summary>
        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            // Variables are resolved against this trigger's own record.
            TGSPProvider RESULT = BRITETIXRefVarUtils.RefVarByVarInfo(FRecord, AVarInfo, this, false);
            return RESULT;
        }

        protected override void DoSetAssocInfos()
        {
            BRITETIXAssocInfoUtils.SetAssocInfos(FView.FilterParser, FRecord, this);
        }

        /// <summary>
        /// Parser
        /// </summary>
        public override TGSPParser Parser
        {
            get
            {
                return FView.FilterParser;
            }
        }
        
        public override void RefreshValue()
        {
            bool B = false;
            BRITETIXDebug.Assert(FView.UpdateCount > 0, "");
            // A record with RecNo -1 is skipped, so its cached value stays as it was.
            if (FRecord.RecNo == -1)
            {
                return;
            }
            if (FView.FilterParser != null)
            {
                B = FRecord.Match(FView.FilterParser, null);
            }
            else
            {
                // With no parser, every record matches.
                B = true;
            }
            if (B != FValue)
            {
                FValue = B;
                // While the view builds its triggers, only the flag changes. DoFilter then reads
                // the fresh flags.
                if (!FView.InFilter)
                {
                    // A newly matching record needs a place in the list, so the whole view is
                    // marked for rebuild. A record that no longer matches is only queued for
                    // extraction.
                    if (FValue)
                    {
                        FView.NeedRebuild = true;
                    }
                    else
                    {
                        FView.ModifyBuffer.Add(FRecord, TGSPModifyViewKind.mvkExtractRecord);
                    }
                }
            }
        }
    }
}
