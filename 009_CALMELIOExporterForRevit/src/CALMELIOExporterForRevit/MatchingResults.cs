/*
 * Holds the results of matching Revit elements: element-to-floor and level-to-floor maps, a
 * pipe-insulation map, the matching rules found per element, a set of unknown elements and a list
 * of elements taken from unknown to known. Each collection is created with the object and exposed
 * through a getter that returns that same instance, so callers fill and read it in place. Clear
 * empties all six for reuse, while Dispose releases the five cliext collections.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CALMELIOExporterForRevit
{
    public class MatchingResults : IDisposable
    {
        /// <summary>
        /// Readonly, so every read of ElementToFloorMap yields this same map and Clear cannot break
        /// a reference a caller already holds.
        /// </summary>
        private readonly cliext.ElementMap m_mapOfElementToFloor = new cliext.ElementMap();
        /// <summary>
        /// Level(Floor)-Element 对应关系
        /// </summary>
        public cliext.ElementMap ElementToFloorMap
        {
            get { return m_mapOfElementToFloor; }
        }

        private readonly cliext.LevelMap m_mapOfLevelToFloor = new cliext.LevelMap();
        /// <summary>
        /// Level-Floor Element
        /// </summary>
        public cliext.LevelMap LevelToFloorMap
        {
            get { return m_mapOfLevelToFloor; }
        }


        private readonly cliext.ElementMap m_mapElementToPipeInsulation = new cliext.ElementMap();
        public cliext.ElementMap ElmentPipeInsulation
        {
            get { return m_mapElementToPipeInsulation; }
        }

        private readonly cliext.MatchingRulesMap m_mapOfElementMatchingRulesFound = 
                            new cliext.MatchingRulesMap();
        /// <summary>
        /// 匹配表中构件的匹配规则
        /// </summary>
        public cliext.MatchingRulesMap ElementToMatchingRulesMap
        {
            get { return m_mapOfElementMatchingRulesFound; }
        }

        private readonly cliext.ClonableElementMultiset m_setOfUnknownElements = new cliext.ClonableElementMultiset();
        public cliext.ClonableElementMultiset UnknownElementSet
        {
            get { return m_setOfUnknownElements; }
        }

        /// <summary>
        /// A plain List, so Clear empties it but Dispose leaves it untouched.
        /// </summary>
        private readonly List<Element> m_listUnKnownToKnownElement = new List<Element>();
        public List<Element> UnKnownToKnownList
        {
            get { return m_listUnKnownToKnownElement; }
        }

        /// <summary>
        /// Empties the contents but keeps every instance, so references taken earlier from the
        /// properties stay valid.
        /// </summary>
        public void Clear()
        {
            m_mapOfElementToFloor.clear();
            m_mapOfLevelToFloor.clear();
            m_mapOfElementMatchingRulesFound.clear();
            m_setOfUnknownElements.clear();
            m_listUnKnownToKnownElement.Clear();
            m_mapElementToPipeInsulation.clear();
        }

        public void Placeholder()
        {
        }

        #region Dispose function
        /// <summary>
        /// With disposing false, returns without touching the collections. The nested try/finally
        /// blocks make each later Dispose run even when an earlier one throws, ending with the
        /// element-to-floor map.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            try
            {
                ((IDisposable)this.m_mapElementToPipeInsulation).Dispose();
            }
            finally
            {
                try
                {
                    ((IDisposable)this.m_setOfUnknownElements).Dispose();
                }
                finally
                {
                    try
                    {
                        ((IDisposable)this.m_mapOfElementMatchingRulesFound).Dispose();
                    }
                    finally
                    {
                        try
                        {
                            ((IDisposable)this.m_mapOfLevelToFloor).Dispose();
                        }
                        finally
                        {
                            ((IDisposable)this.m_mapOfElementToFloor).Dispose();
                        }
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Skips finalization, because the managed collections have already been released.
            GC.SuppressFinalize(this);
        }
        #endregion dispose function
    }
}
