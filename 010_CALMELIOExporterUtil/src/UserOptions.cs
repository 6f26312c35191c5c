/*
 * Holds export settings as static values shared by the whole process. The triangulation factor
 * starts at 0.1, and the Brep flag starts as false.
 */
using Autodesk.Revit.DB;

namespace CALMELIOExporterUtil
{
    public class UserOptions
    {
        static double m_TriangulationFactor = 0.1;
        static public double TriangulationFactor
        {
            get { return m_TriangulationFactor;  }
            set { m_TriangulationFactor = value; }
        }

        static public bool LogEnable { get; set; }

        static public bool ExportAxisGrid { get; set; }

        static bool m_bUseBrep = false;
        static public bool UseBrepConstruction
        {
            get { return m_bUseBrep;  }
            set { m_bUseBrep = value; }
        }
    }
}
