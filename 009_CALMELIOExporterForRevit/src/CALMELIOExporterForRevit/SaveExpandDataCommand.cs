/*
 * A Revit external command whose Execute does no work and reports Succeeded; in manual transaction
 * mode it opens no transaction, so the document stays unchanged.
 */
namespace CALMELIOExporterForRevit
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class SaveExpandDataCommand : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet data)
        {
            
            return Result.Succeeded;
        }
    }
}
