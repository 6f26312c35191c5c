/*
 * Wraps a plain list of reference infos that grows only through Add and empties through Clear.
 * Duplicates are kept, in the order they were added. The indexer checks its range only with a
 * debug assert; otherwise the list's own range check applies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPRefInfos
    {
        /* Public properties */
        public int Count {
            get {
                return FList.Count;
            }
        }
        public TGSPRefInfo this[int AIndex] {
            get {
                BRITETIXDebug.Assert((AIndex >= 0) && (AIndex < FList.Count));
                return FList[AIndex];
            }
        }
        //添加VarInfo，FList是一个List<TGSPRefInfo>
        public void Add(TGSPRefInfo ARefInfo) {
            FList.Add(ARefInfo);
        }
        //清空FList
        public void Clear() {
            FList.Clear();
        }

        private List<TGSPRefInfo> FList;
        public TGSPRefInfos() {
            FList = new List<TGSPRefInfo>();
        }
    }
}
