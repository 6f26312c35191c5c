/*
 * Exports 保温层 elements layer by layer. Handle fills the geometry cache when none is passed in,
 * collects the element's properties, then writes every cached body of each layer id from
 * LayersToSplit. InsulationLayerHandlerRelease unregisters the handler for _argType on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;

    //保温层
    public class 保温层ElementTypeHandler : LayerBasedElementHandler
    {

        public override bool Handle(ElementData eData, ref ElementGeometryCache bodies)
        {
            // A null cache is built here and assigned back through ref, so the caller's variable
            // holds the filled cache afterwards; a non-null cache is used without rebuilding.
            if (bodies == null)
            {
                bodies = new ElementGeometryCache();
                MakeBodiesOfLayers(eData, bodies);
            }

            this.m_bodies = bodies;

            cliext.LayerList layers = eData.LayersToSplit();
            HandleProperty(eData);
            // end wraps the tree's head node; the loop starts at _Myhead._Left and advances with
            // next_node until it reaches that head, visiting each layer id once.
            cliext.IntTreeIterator end = new cliext.IntTreeIterator();
            end._Mynode = layers._Myhead;
            cliext.IntTreeIterator i = new cliext.IntTreeIterator();
            for (i._Mynode = layers._Myhead._Left; !i.equal_to(ref end); i._Mynode = i._Mynode.next_node())
            {
                var node = i._Mynode;
                int layerId = node._Value;
                // Where GetLayeredGeometries returns null for a layer id, an empty list stands in
                // and that layer writes no body.
                foreach (var geo in bodies.GetLayeredGeometries((ulong)layerId) ?? new System.Collections.Generic.List<Geo>())
                {
                    WriteBody(geo);
                }
            }
            return true;
        }
    }

}

public partial class InsulationLayerHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.保温层ElementTypeHandler _registry;

    private void UnregisterInsulationLayerHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterInsulationLayerHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
