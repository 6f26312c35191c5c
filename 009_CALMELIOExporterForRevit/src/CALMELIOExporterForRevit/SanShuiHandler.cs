/*
 * An empty handler subclass whose processing comes entirely from ElementHandler.
 */
using Autodesk.Revit.DB;
using RevitAPI = Autodesk.Revit;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    public class 散水ElementTypeHandler : ElementHandler
    {
    }
}
