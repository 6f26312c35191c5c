namespace CALMELIOExporterForRevit
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using Gep.Geometry;

    [Journaling(JournalingMode.UsingCommandData), Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public partial class GeoTesCommand : IExternalCommand
    {
        /// <summary>
        /// Starts at -1, before any choice is made; this file shows no Execute.
        /// </summary>
        private static int gWatchWhich = -1;

    }
}
