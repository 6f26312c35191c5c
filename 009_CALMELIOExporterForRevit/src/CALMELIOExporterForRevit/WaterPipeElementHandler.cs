/*
 * Further subclasses PipeBasedElementHandler; its constructor only chains to the base
 * parameterless constructor and adds nothing.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using GeoPool;
using Braletor.BRITETIX.Graph;
using System.Windows.Forms;

namespace CALMELIOExporterForRevit
{
    public class WaterPipeElementHandler : PipeBasedElementHandler
    {
        public WaterPipeElementHandler()
            : base()
        {
        }
    }
}
