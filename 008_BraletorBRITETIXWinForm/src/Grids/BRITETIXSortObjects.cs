using System.Collections.Generic;
using System.Collections;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// Sort entry: a record, its key values as strings, and a tag that starts as 0.
    /// </summary>
    public class BRITETIXSortObject
    {
        public BRITETIXSortObject()
        {
            Values = new List<string>();
        }

        public Braletor.BRITETIX.Core.IGSPRecord BRITETIXRecord;
        public IList<string> Values;
        public object Tag = 0;
    }

    /// <summary>
    /// Typed indexer; storing anything other than a BRITETIXSortObject makes reads throw
    /// InvalidCastException.
    /// </summary>
    public class BRITETIXSortObjects : ArrayList
    {
        public new BRITETIXSortObject this[int index] { get { return (BRITETIXSortObject)(base[index]); }
        set { base[index] = value; } }
    }
}
