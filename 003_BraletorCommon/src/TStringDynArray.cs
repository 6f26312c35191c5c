/*
 * Extends the generic string list with a settable Delimiter property and adds no other behavior.
 */
using System.Collections.Generic;

namespace Braletor.Common
{
    public class TStringDynArray:List<string>
    {
        public string Delimiter
        {
            set;
            get;
        }

         public TStringDynArray() : base()
        {
        }
    }

}
