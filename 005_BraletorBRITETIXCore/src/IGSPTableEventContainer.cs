namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPTableEventContainer
    {
        /// <summary>
        /// Table-level counterpart of IGSPRecordEventContainer, with the same before and after
        /// pairs for insert, delete and move.
        /// </summary>
        IGSPBeforeInsertTableEventList BeforeInsertEventList { get; }
        IGSPAfterInsertTableEventList AfterInsertEventList { get; }
        IGSPBeforeDeleteTableEventList BeforeDeleteEventList { get; }
        IGSPAfterDeleteTableEventList AfterDeleteEventList { get; }
        IGSPBeforeMoveTableEventList BeforeMoveEventList { get; }
        IGSPAfterMoveTableEventList AfterMoveEventList { get; }
    }
}
