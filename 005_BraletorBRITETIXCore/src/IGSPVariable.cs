/*
 * A disposable variable with a code, a byte data type and a GEP value.
 */
using System;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPVariable : IDisposable
    {
        string Code { get; }
        IGEPData Value { get; }
        byte DataType { get; }
    }
}
