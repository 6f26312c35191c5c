/*
 * Adds a handler whose metadata collection first runs the base collection, then writes a 底标高 value
 * from the element's bounding box, logs a GUID-identified parameter when present, adds a rule
 * entry and rebuilds eData.Rules from the shared property set; a disposable holder unregisters the
 * _argType handler from HandlerRegistry.
 */
using System;
using Autodesk.Revit.DB;
using RevitAPI = Autodesk.Revit;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    public class 天棚ElementTypeHandler : ElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            base.CollectionEdoMetadata(eData);

            //取得天棚类型实例的几何数据，以收集标高,以实例的bounding box来推测
            GetRevitGeometry(eData.Element_D);
            BoundingBoxXYZ boundBox = eData.Element_D.get_BoundingBox(null);
            // No bounding box means no 底标高 entry; the rest of the method still runs.
            if (boundBox != null)
            {
                // Revit's internal feet times 304.8 give millimetres: a Min.Z of -0.5 ft becomes
                // -152.4 mm.
                double doubleVariable = (boundBox.Min.Z) * 304.8;
                System.Object objectToSet = doubleVariable;
                RevitPropertySet.Instance.ReplaceParameter("底标高", objectToSet, 11, "mm");
            }

            // get_Parameter returns null when the element has no parameter with this GUID; the
            // value found is used only for the debug output below.
            Parameter parameterOffset = eData.Element_D.get_Parameter(new Guid(Consts.STR_PGUID_FAMILYSLAB_STRUCT_OFFSET));
            if (parameterOffset != null)
            {
                RevitUtilities.Instance.DebugInformation(String.Format("parameterOffset.AsDouble = {0}", parameterOffset.AsDouble()));
                RevitUtilities.Instance.DebugInformation(String.Format("parameterOffset.AsValueString = {0}", parameterOffset.AsValueString()));
                RevitUtilities.Instance.DebugInformation(String.Format("parameterOffset.AsString = {0}", parameterOffset.AsString()));
                RevitUtilities.Instance.DebugInformation(String.Format("parameterOffset.Name = {0}", parameterOffset.Definition.Name));
            }

            eData.Rules.IgeDataRules_Add_Element(eData.ElType.ElTypeEnum, eData.Element_D.Category.Name, eData.Element_D.Name, "RevitBuitInParameter");

            // Runs after the ReplaceParameter call above; eData.Rules is then reassigned to the
            // object returned by RevitPropertyToIgeDataRulesConvert.
            RevitPropertySet.Instance.ElementConvertRevitPropertySetToCollectionOfIgeDataRulesElement(false);
            eData.Rules = RevitPropertySet.Instance.RevitPropertyToIgeDataRulesConvert();
        }
    }
}

public partial class DoorHandlerHolder : IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.天棚ElementTypeHandler _registry;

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
