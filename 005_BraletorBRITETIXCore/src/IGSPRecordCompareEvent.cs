/*
 * Callback that compares two records and returns less, equal or greater.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPRecordCompareEvent
    {
        TGSPCompareResult OnRecordCompare(IGSPRecord ARecord1, IGSPRecord ARecord2);
    }
}
