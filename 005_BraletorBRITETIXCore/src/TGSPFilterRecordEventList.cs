/*
 * Keeps a list of record-filter handlers tied to one view, and asks that view to filter again each
 * time a handler is attached or detached through the overridden methods. Handlers passed as
 * interfaces are wrapped in a new delegate over their OnFilterRecord method, then sent to the
 * delegate overloads.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPFilterRecordEventList : TGSPDelegateEventList<BRITETIXFilterRecordEvent>, IGSPFilterRecordEventList
    {
        private TGSPView FView;

        public override void Attach(BRITETIXFilterRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            base.Attach(AEvent, ADescription, AIgnoreInUndoRedo);
            // This runs after base.Attach, so the new filter pass already includes the handler
            // just added.
            FView.OnFilter();
        }

        public TGSPFilterRecordEventList(TGSPView AView)
        {
            BRITETIXDebug.Assert(AView != null, "");
            FView = AView;
        }

        public override void Detach(BRITETIXFilterRecordEvent AEvent)
        {
            base.Detach(AEvent);
            FView.OnFilter();  // Update all filtered ibtables.
        }

        #region IGSPFilterRecordEventList 成员

        public void Attach(IGSPFilterRecordEvent AEvent, string ADescription = "", bool AIgnoreInUndoRedo = false)
        {
            Attach(new BRITETIXFilterRecordEvent(AEvent.OnFilterRecord), ADescription, AIgnoreInUndoRedo);
        }

        public void Detach(IGSPFilterRecordEvent AEvent)
        {
            // A new delegate is built on each call. By .NET delegate equality, it equals an
            // earlier one over the same object and method.
            Detach(new BRITETIXFilterRecordEvent(AEvent.OnFilterRecord));
        }

        public bool Exist(IGSPFilterRecordEvent AEvent)
        {
            return base.Exist(new BRITETIXFilterRecordEvent(AEvent.OnFilterRecord));
        }
        #endregion
    }
}
