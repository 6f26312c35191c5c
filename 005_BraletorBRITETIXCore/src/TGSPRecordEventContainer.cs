/*
 * Holds a record's six event lists, one before and one after each of insert, delete and move. Each
 * list is created once in the constructor and never reassigned, so none is ever null. Each list
 * object is returned both through a public property typed as the concrete list and through an
 * explicit IGSPRecordEventContainer property typed as the matching interface. Handlers attached
 * through either path therefore share one list.
 */
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    public class TGSPRecordEventContainer : IGSPRecordEventContainer
    {
        private TGSPBeforeInsertRecordEventList FOnBeforeInsertRecord;
        private TGSPAfterInsertRecordEventList FOnAfterInsertRecord;
        private TGSPBeforeDeleteRecordEventList FOnBeforeDeleteRecord;
        private TGSPAfterDeleteRecordEventList FOnAfterDeleteRecord;
        private TGSPBeforeMoveRecordEventList FOnBeforeMoveRecord;
        private TGSPAfterMoveRecordEventList FOnAfterMoveRecord;
        public TGSPBeforeDeleteRecordEventList BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteRecord; }
        }

        public TGSPAfterDeleteRecordEventList AfterDeleteEventList
        {
            get { return FOnAfterDeleteRecord; }
        }

        public TGSPBeforeInsertRecordEventList BeforeInsertEventList
        {
            get { return FOnBeforeInsertRecord; }
        }

        public TGSPAfterInsertRecordEventList AfterInsertEventList
        {
            get { return FOnAfterInsertRecord; }
        }

        public TGSPBeforeMoveRecordEventList BeforeMoveEventList
        {
            get { return FOnBeforeMoveRecord; }
        }

        public TGSPAfterMoveRecordEventList AfterMoveEventList
        {
            get { return FOnAfterMoveRecord; }
        }

        /// <summary>
        /// Every list is created here because the getters return the fields directly and never
        /// create them on demand.
        /// </summary>
        public TGSPRecordEventContainer()
        {
            FOnBeforeInsertRecord = new TGSPBeforeInsertRecordEventList();
            FOnAfterInsertRecord = new TGSPAfterInsertRecordEventList();
            FOnBeforeDeleteRecord = new TGSPBeforeDeleteRecordEventList();
            FOnAfterDeleteRecord = new TGSPAfterDeleteRecordEventList();
            FOnBeforeMoveRecord = new TGSPBeforeMoveRecordEventList();
            FOnAfterMoveRecord = new TGSPAfterMoveRecordEventList();
        }

        /// <summary>
        /// Explicit implementations keep these interface-typed properties out of the class's public
        /// surface, where only the concrete-typed properties above appear.
        /// </summary>
        IGSPBeforeInsertRecordEventList IGSPRecordEventContainer.BeforeInsertEventList
        {
            get { return FOnBeforeInsertRecord; }
        }

        IGSPAfterInsertRecordEventList IGSPRecordEventContainer.AfterInsertEventList
        {
            get { return FOnAfterInsertRecord; }
        }

        IGSPBeforeDeleteRecordEventList IGSPRecordEventContainer.BeforeDeleteEventList
        {
            get { return FOnBeforeDeleteRecord; }
        }

        IGSPAfterDeleteRecordEventList IGSPRecordEventContainer.AfterDeleteEventList
        {
            get { return FOnAfterDeleteRecord; }
        }

        IGSPBeforeMoveRecordEventList IGSPRecordEventContainer.BeforeMoveEventList
        {
            get { return FOnBeforeMoveRecord; }
        }

        IGSPAfterMoveRecordEventList IGSPRecordEventContainer.AfterMoveEventList
        {
            get { return FOnAfterMoveRecord; }
        }
    }
}
