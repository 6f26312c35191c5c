using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// internal use only
    /// </summary>
    public interface IGSPRecordParser
    {
        /// <summary>
        /// Built for one expression by IGSPTable.CreateRecordParser. The record is passed again on
        /// each evaluation.
        /// </summary>
        IGEPData Evaluate(IGSPRecord ARecord);
    }
}
