using GeoPool;
using Braletor.GEP.Core.Data;
using Braletor.BRITETIX.Core.Geometry;
using Braletor.BRITETIX.Graph;
using Braletor.BRITETIX.Core.MIL.Handler;
using System.Windows.Forms;
using Autodesk.Revit.DB;

using DataType = Braletor.GEP.Core.Data.DataType;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// Base for pipe-shaped element handlers; it adds no members of its own, so all behaviour comes
    /// from ElementHandler.
    /// </summary>
    public class PipeBasedElementHandler : ElementHandler
    {
        
        public PipeBasedElementHandler()
        {
            
        }
    }
}
