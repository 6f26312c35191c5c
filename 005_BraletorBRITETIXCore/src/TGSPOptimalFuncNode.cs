/*
 * Pairs a parse-tree node with the condition indexes it belongs to. Exists does a linear search,
 * and AddCondIndex does not check for duplicates.
 */
using System.Collections.Generic;

using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPOptimalFuncNode
    {
        private IGEPNode FNode;

        private List<int> FCondIndexList;

        public IGEPNode Node
        {
            get { return FNode; }
        }

        public void AddCondIndex(int ACondIndex)
        {
            FCondIndexList.Add(ACondIndex);
        }

        public TGSPOptimalFuncNode(IGEPNode ANode)
        {
            BRITETIXDebug.Assert(ANode != null, "");
            FNode = ANode;
            FCondIndexList = new List<int>();
        }

        public bool Exists(int ACondIndex)
        {
            bool result = true;
            foreach (int VCondIndex in FCondIndexList)
            {
                if (VCondIndex == ACondIndex)
                {
                    return result;
                }
            }
            result = false;
            return result;
        }
    }
}
