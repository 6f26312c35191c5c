/*
 * Extends IGEPNode with a function and parameter nodes, set per index through SetParams.
 */
using System;

namespace Braletor.GEP.Core
{
    public interface IGEPFunctionNode : IGEPNode
    {
        IGEPFunction Func { get; set; }

        int ParamCount { get; }

        IGEPNode[] Params { get; }

        void SetParams(int AIndex, IGEPNode ANode);
    }
}
