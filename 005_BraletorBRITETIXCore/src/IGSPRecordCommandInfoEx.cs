/*
 * Extends IGSPPersistent with a record's command info, a next record ID and a byte snapshot of the
 * record.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRecordCommandInfoEx : IGSPPersistent
    {
        int NextRecordID { get; }
        IGSPRecordCommandInfo RecordCommandInfo { get; }
        byte[] RecordMemento { get; }
    }
}
