/*
 * Subclasses ElementHandler with an empty parameterless constructor, adding no fields or behavior
 * of its own.
 */
using GeoPool;
using Braletor.BRITETIX.Graph;
using System.Windows.Forms;
using Autodesk.Revit.DB;


namespace CALMELIOExporterForRevit
{
    public class PipeBasedElementHandler : ElementHandler
    {
        
        public PipeBasedElementHandler()
        {
            
        }
    }
}
