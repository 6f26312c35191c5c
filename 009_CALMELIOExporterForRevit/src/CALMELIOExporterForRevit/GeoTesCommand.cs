namespace CALMELIOExporterForRevit
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    [Journaling(JournalingMode.UsingCommandData), Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public partial class GeoTesCommand : IExternalCommand
    {
        /// <summary>
        /// Starts at -1, before any choice is made; this file shows no Execute.
        /// </summary>
        private static int gWatchWhich = -1;

        /// <summary>
        /// Like GeoAutomationTesCommand, a test command off the ribbon: it changes nothing.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet data)
        {
            return Result.Succeeded;
        }

    }
}
