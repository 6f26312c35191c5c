/*
 * Adds a bottom elevation to the metadata of 条基单元 elements. After base collection, it calls
 * GetRevitGeometry and reads the element's model bounding box. It then writes the box's lowest Z,
 * scaled by GeometryUtils.FT2MM, as the "底标高" parameter in millimetres. StripFootingUnitRegistrar
 * unregisters on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;
    using Autodesk.Revit.UI;

    //条基单元
    public class 条基单元ElementTypeHandler : ElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            base.CollectionEdoMetadata(eData);
            GetRevitGeometry(eData.Element_D);
            // A null view asks Revit for the model bounding box; the result can be null, and then
            // no elevation is written.
            BoundingBoxXYZ box = eData.Element_D.get_BoundingBox(null);
            if (box != null)
            {
                object bottomHeight = box.Min.Z * GeometryUtils.FT2MM;
                RevitPropertySet.Instance.ReplaceParameter("底标高", bottomHeight, 11, "mm");
            }

        }
    }
}

public partial class StripFootingUnitRegistrar : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.条基单元ElementTypeHandler _registry;

    private void UnregisterStripFoundationUnitHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterStripFoundationUnitHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
