using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// One index-usable filter of a condition: a field (through RefInfo) compared with a constant
    /// or a parameter. A range has a From and/or a To bound; a bound taken from a parameter keeps
    /// the parameter's index, else -1.
    /// </summary>
    public class TGSPConditionOptimalInfo
    {
        public TGSPCompareType CompareType;
        public TGSPFieldSchema FieldSchema;
        public TGSPRefVarInfo RefInfo;
        public IGEPData FromValue;
        public bool FromEqual;
        public int FromParamIndex = -1;
        public IGEPData ToValue;
        public bool ToEqual;
        public int ToParamIndex = -1;
    }

    /// <summary>
    /// The filters of one AND branch, plus the nodes of the branch that no index can serve and
    /// that are evaluated on each candidate record.
    /// </summary>
    public class TGSPConditionOptimalInfos
    {
        private List<TGSPConditionOptimalInfo> FOptimalInfos = new List<TGSPConditionOptimalInfo>();
        private List<IGEPNode> FNotOptimalNodes = new List<IGEPNode>();

        public TGSPConditionOptimalInfo this[int AIndex]
        {
            get { return FOptimalInfos[AIndex]; }
        }

        public int OptimalInfoCount
        {
            get { return FOptimalInfos.Count; }
        }

        public List<IGEPNode> NotOptimalNodes
        {
            get { return FNotOptimalNodes; }
        }

        public int NotOptimalNodeCount
        {
            get { return FNotOptimalNodes.Count; }
        }

        public void AddOptimalInfo(TGSPConditionOptimalInfo AOptimalInfo)
        {
            FOptimalInfos.Add(AOptimalInfo);
        }

        public void AddNotOptimalNode(IGEPNode ANode)
        {
            FNotOptimalNodes.Add(ANode);
        }

        /// <summary>
        /// The latest filter on the same field reached through the same reference path, or null.
        /// </summary>
        public TGSPConditionOptimalInfo FindOptimalInfo(TGSPRefFieldInfo AFieldInfo)
        {
            for (int i = FOptimalInfos.Count - 1; i >= 0; i--)
            {
                TGSPConditionOptimalInfo info = FOptimalInfos[i];
                if (info.FieldSchema == AFieldInfo.FieldSchema && string.Compare(info.RefInfo.FullCode, AFieldInfo.FullCode, true) == 0)
                    return info;
            }
            return null;
        }
    }

    /// <summary>
    /// One TGSPConditionOptimalInfos per OR branch of a condition.
    /// </summary>
    public class TGSPConditionOptimalInfoContainer
    {
        private List<TGSPConditionOptimalInfos> FList = new List<TGSPConditionOptimalInfos>();

        public TGSPConditionOptimalInfos this[int AIndex]
        {
            get { return FList[AIndex]; }
        }

        public int Count
        {
            get { return FList.Count; }
        }

        public void Add(TGSPConditionOptimalInfos AOptimalInfos)
        {
            FList.Add(AOptimalInfos);
        }

        public void Clear()
        {
            FList.Clear();
        }
    }
}
