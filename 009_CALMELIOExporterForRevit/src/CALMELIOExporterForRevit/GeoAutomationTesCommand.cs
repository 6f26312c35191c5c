/*
 * A Revit external command whose Execute does no work and always returns Succeeded, so running it
 * leaves the model unchanged.
 */
namespace CALMELIOExporterForRevit
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class GeoAutomationTesCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet data)
        {
            return Result.Succeeded;
        }
    }
}
