/*
 * Runs from Revit to open the metadata configuration dialog modally, after making sure App state
 * is initialized.
 */
using CALMELIOExporterUtil;

namespace CALMELIOExporterForRevit
{
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    
    /// <summary>
    /// "config command
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    [Journaling(JournalingMode.UsingCommandData)]
    public class ConfigCommand : IExternalCommand
    {        
        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData, ref string message, ElementSet data)
        {
            App.InitBRITETIX();
            // When the form's static reload flag is set, App is reinitialized and the manager's
            // expand data cleared, and the flag is reset so later runs skip this step.
            if (MetaConfigForm.isNeedReLoad)
            {
                App.reInitBRITETIX();
                MetaConfigForm.isNeedReLoad = false;
                App.Manager.ClearExpand();
                
            }
            // ShowDialog blocks until the form closes, and success is returned whatever the user
            // chose.
            MetaConfigForm form = new MetaConfigForm(App.Storage, commandData, out message, data, App.s_bIsChinese);
            form.ShowDialog();

            return Result.Succeeded;
        }
    }
}
