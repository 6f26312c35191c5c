/*
 * Maps each macro to its condition association info, keyed by that info's own Macro. Adding the
 * same macro twice throws.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;

    public class TGSPAffectCondMacros : Dictionary<TGSPMacro, TGSPMacroCondAssocInfo>
    {
        internal void Add(TGSPMacroCondAssocInfo AAssocInfo)
        {
            base.Add(AAssocInfo.Macro, AAssocInfo);
        }
    }
}
