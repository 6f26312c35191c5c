/*
 * Plain list of vertices used for each vertex's Edges and RefVertices.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Graph
{
    public class TGSPVerticeList : List<TGSPCustomVertice>
    {
    }
}
