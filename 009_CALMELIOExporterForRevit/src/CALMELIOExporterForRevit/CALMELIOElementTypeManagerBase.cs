using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using GeoPool;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// Base of the element-type manager: the command data and the selected levels of one export
    /// session, the export kind (MEP, site), and the level elevations the handlers read.
    /// </summary>
    public abstract class CALMELIOElementTypeManagerBase : IDisposable
    {
        protected ExternalCommandData m_commandData;
        protected readonly cliext.LevelList m_levels = new cliext.LevelList();
        protected bool m_isMep;
        protected bool m_isSite;

        public bool IsMep
        {
            get { return m_isMep; }
            set { m_isMep = value; }
        }

        public bool IsSite
        {
            get { return m_isSite; }
            set { m_isSite = value; }
        }

        public abstract ulong HandlePerRule(Element e, CALMELIOElementTypeMatchingRule rule, ref ElementGeometryCache bodies);

        // 开始一次导出：记下命令数据
        public void Begin(ExternalCommandData commandData)
        {
            m_commandData = commandData;
        }

        // 结束导出：清除所选标高和规则的临时数据
        public void End()
        {
            m_levels.clear();
            App.Rules.ClearTmpData();
        }

        /// <summary>
        /// Elevation in millimetres (rounded to whole millimetres) of the document's level with
        /// this name; 0 when there is none.
        /// </summary>
        public double GetLevelHeight(string levelName)
        {
            Document document = m_commandData.Application.ActiveUIDocument.Document;
            foreach (Element element in new FilteredElementCollector(document).OfClass(typeof(Level)).ToElements())
            {
                if (element.Name == levelName)
                {
                    return Module1.GetElevationMeter((Level)element) * 1000.0;
                }
            }
            return 0.0;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_levels.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
