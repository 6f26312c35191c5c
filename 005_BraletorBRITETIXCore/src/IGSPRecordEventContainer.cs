/*
 * Groups six record-level event lists: a before list and an after list for each of insert, delete
 * and move. Handlers for each operation and phase are kept separate.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRecordEventContainer
    {
        IGSPBeforeInsertRecordEventList BeforeInsertEventList { get; }
        IGSPAfterInsertRecordEventList AfterInsertEventList { get; }
        IGSPBeforeDeleteRecordEventList BeforeDeleteEventList { get; }
        IGSPAfterDeleteRecordEventList AfterDeleteEventList { get; }
        IGSPBeforeMoveRecordEventList BeforeMoveEventList { get; }
        IGSPAfterMoveRecordEventList AfterMoveEventList { get; }
    }
}
