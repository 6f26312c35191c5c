using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// " Revit to Tuba command
    /// A class is needed for each command in a Revit plug-in.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class Command : IExternalCommand
    {
        /// <summary>
        /// the core handle of export as calmelio
        /// </summary>
        /// <param name="commandData"></param>
        /// <param name="message"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet data)
        {
            // This document is fetched but not passed to the manager, which reaches the model only
            // through commandData.
            Document doc = commandData.Application.ActiveUIDocument.Document;
            
            // The whole export is handed to App.Manager; commandData goes by ref and null fills
            // the first argument.
            App.Manager.Handle(null, ref commandData);
            // Success is reported whatever the export did, unless Handle throws.
            return Result.Succeeded;
        }
    }
}
