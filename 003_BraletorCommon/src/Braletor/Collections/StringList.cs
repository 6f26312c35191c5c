/*
 * A plain string list; the constructor's sorted flag has no effect.
 */
using System;
using System.Collections.Generic;

namespace Braletor.Collections
{
    public class StringList : List<string>
    {
        public StringList(Boolean sorted = true) : base()
        {

        }
    }
}
