/*
 * Adds a layer-based handler that, after the base metadata collection, derives a 底标高 value from
 * the element's bounding box, plus a disposable holder that unregisters the _argType handler from
 * HandlerRegistry when disposed.
 */
using System;

using Autodesk.Revit.DB;
using RevitAPI = Autodesk.Revit;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    public class 墙面ElementTypeHandler : LayerBasedElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            // Runs first, so the 底标高 value written below comes after whatever the base collected.
            base.CollectionEdoMetadata(eData);

            //取得墙面类型实例的几何数据，以收集标高,以实例的bounding box来推测
            GetRevitGeometry(eData.Element_D);
            // With a null view Revit returns the model bounding box, or null if there is none, in
            // which case no elevation is written.
            BoundingBoxXYZ boundBox = eData.Element_D.get_BoundingBox(null);
            if (boundBox != null)
            {
                // Min.Z is in Revit's internal feet; multiplying by FT2MM gives the value stored
                // with the mm unit.
                RevitPropertySet.Instance.ReplaceParameter("底标高", boundBox.Min.Z * CALMELIOExporterUtil.GeometryUtils.FT2MM, 11, "mm");
            }
        }

    }
}

public partial class WallFinishHandlerHolder : IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.墙面ElementTypeHandler _registry;

    private void UnregisterElementType()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterElementType();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
