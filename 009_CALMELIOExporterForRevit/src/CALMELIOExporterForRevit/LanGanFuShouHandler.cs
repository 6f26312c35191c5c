/*
 * Sets handrail section size properties for 栏杆扶手 elements. After base metadata collection, it
 * scans FamilyParameters for a construction-group parameter whose value string contains "50x50". A
 * match sets width and height to "50"; otherwise both stay "0", and both are written to
 * RevitPropertySet.Instance. RailingHandlerRelease unregisters on Dispose.
 */
namespace CALMELIOExporterForRevit
{
    using System;
    using System.Linq;
    using Autodesk.Revit.DB;
    using GeoPool;
    using CALMELIOExporterUtil;


    //栏杆扶手
    public class 栏杆扶手ElementTypeHandler : ElementHandler
    {
        protected override void CollectionEdoMetadata(ElementData eData)
        {
            base.CollectionEdoMetadata(eData);
            // These defaults remain when FamilyParameters is null or nothing matches.
            string height = "0", width = "0";
            if (eData.FamilyParameters != null)
            {
                foreach (Autodesk.Revit.DB.Parameter i in eData.FamilyParameters)
                {
                    if (i.Definition.ParameterGroup == BuiltInParameterGroup.PG_CONSTRUCTION)
                    {
                        // The ?. with == true skips parameters whose AsValueString returns null;
                        // the first match ends the scan.
                        if (i.AsValueString()?.Contains("50x50") == true)
                        {
                            height = "50";
                            width = height;
                            break;
                        }
                    }
                }

            }
            // Written whether or not a match was found, so an element without "50x50" gets 0 for
            // both.
            RevitPropertySet.Instance.ReplaceParameter("扶手截面宽度", width, 11, "mm");
            RevitPropertySet.Instance.ReplaceParameter("扶手截面高度", height, 11, "mm");
        }
    }
}

public partial class RailingHandlerRelease : System.IDisposable
{
    protected GeoPool.ElementTypeEnum _argType;
    protected CALMELIOExporterForRevit.栏杆扶手ElementTypeHandler _registry;

    private void UnregisterRailingHandler()
    {
        CALMELIOExporterForRevit.HandlerRegistry.Instance.UnregisterHandler(_argType);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            UnregisterRailingHandler();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
