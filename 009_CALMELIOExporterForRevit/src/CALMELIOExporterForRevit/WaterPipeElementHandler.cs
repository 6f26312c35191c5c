using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using GeoPool;
using Braletor.GEP.Core.Data;
using Braletor.BRITETIX.Core.Geometry;
using Braletor.BRITETIX.Graph;
using Braletor.BRITETIX.Core.MIL.Handler;
using System.Windows.Forms;
using DataType = Braletor.GEP.Core.Data.DataType;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// Water pipe handler; it only chains to the pipe base constructor and adds nothing, so it
    /// behaves exactly like PipeBasedElementHandler.
    /// </summary>
    public class WaterPipeElementHandler : PipeBasedElementHandler
    {
        public WaterPipeElementHandler()
            : base()
        {
        }
    }
}
