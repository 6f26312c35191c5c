/*
 * Writes a bottom elevation for 条形基础lElementTypeHandler elements. After base metadata collection
 * and a GetRevitGeometry call, it multiplies the model bounding box's Min.Z by GeometryUtils.FT2MM
 * and replaces "底标高" with the result. StripFootingHandlerRelease unregisters the handler for
 * _argType on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;
    using Autodesk.Revit.UI;

    //条形基础
    public class 条形基础lElementTypeHandler : ElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            base.CollectionEdoMetadata(eData);
            GetRevitGeometry(eData.Element_D);
            BoundingBoxXYZ box = eData.Element_D.get_BoundingBox(null);
            if (box != null)
            {
                // Revit measures length in feet, and the sign carries through, so a box whose
                // Min.Z is -2 ft yields a negative elevation. The double is boxed to object for
                // ReplaceParameter.
                object bottomHeight = box.Min.Z * GeometryUtils.FT2MM;
                RevitPropertySet.Instance.ReplaceParameter("底标高", bottomHeight, 11, "mm");
            }

        }
    }
}

public partial class StripFootingHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.条形基础lElementTypeHandler _registry;

    private void UnregisterStripFootingHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStripFootingHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
