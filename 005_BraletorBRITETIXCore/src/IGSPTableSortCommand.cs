/*
 * Persistent command recording a table sort as old and new ID arrays, plus the database and table
 * name.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPTableSortCommand : IGSPCommand, IGSPPersistent
    {
        int[] NewIDs { get; }
        int[] OldIDs { get; }
        string DatabaseName { get; }
        string TableName { get; }
    }
}
