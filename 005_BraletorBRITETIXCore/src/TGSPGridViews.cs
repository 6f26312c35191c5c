/*
 * Keeps an ordered list of IGSPView objects with bounds-checked index access and removal.
 * Out-of-range indexes throw BRITETIXException with code 50. Remove throws code 52 for a null view
 * and 53 for one not in the list, otherwise deleting the first match by position. Add accepts null
 * and repeats unchecked, and AsArray builds a new copy on every read.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class TGSPGridViews
    {
        private List<IGSPView> FList;

        public IGSPView[] AsArray { get { return FList.ToArray(); } }

        public TGSPGridViews()
        {
            FList = new List<IGSPView>();
        }

        public int Count
        {
            get { return FList.Count; }
        }

        public IGSPView this[int AIndex]
        {
            get
            {
                // BRITETIXError always throws, so the return below is reached only for an index in
                // range.
                if (AIndex < 0 || AIndex >= this.FList.Count)
                {
                    BRITETIXException.BRITETIXError(string.Format("下标访问越界"), 50);
                }

                return this.FList[AIndex];
            }
        }

        public void Add(IGSPView AView)
        {
            this.FList.Add(AView);
        }

        public void Clear()
        {
            this.FList.Clear();
        }

        public void Delete(int AIndex)
        {
            if (AIndex < 0 || AIndex >= this.FList.Count)
            {
                BRITETIXException.BRITETIXError(string.Format("下标访问越界"), 50);
            }

            this.FList.RemoveAt(AIndex);
        }

        public void Remove(IGSPView AView)
        {
            if (AView == null)
            {
                BRITETIXException.BRITETIXError("对象为null", 52);
            }

            int index = FList.IndexOf(AView);
            if (index == -1)
            {
                BRITETIXException.BRITETIXError("对象不在列表中", 53);
            }

            // index comes from IndexOf and is in range, so Delete's own check passes.
            Delete(index);
        }
    }
}
