/*
 * Persistent command for one field update: the record's command info, the field name, and the old
 * and new values as bytes.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPUpdateFieldCommand : IGSPCommand, IGSPPersistent
    {
        IGSPRecordCommandInfo RecordCommandInfo { get; }
        string FieldName { get; }
        byte[] NewValue { get; }
        byte[] OldValue { get; }
    }
}
