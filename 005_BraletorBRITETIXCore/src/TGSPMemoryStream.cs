using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Memory stream that holds model and table snapshots (origin data kept while in design).
    /// </summary>
    public class TGSPMemoryStream : MemoryStream
    {
    }
}
