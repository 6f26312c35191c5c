/*
 * Adds variables, finds them by code and removes them, and exposes a GEP engine.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPVariableRegister
    {
        IGSPVariable Add(string ACode, byte ADataType);
        IGSPVariable Find(string ACode);
        IGEPEngine GEPEngine { get; }
        void Remove(IGSPVariable AVar);
    }
}
