/*
 * Record list built on List<IGSPRecord> whose indexer and GetRecordArray hand back TGSPRecord. The
 * hiding members apply only when the static type is TGSPRecordList; through a List<IGSPRecord>
 * reference the base members run instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /**
     * 记录列表
     */
    public class TGSPRecordList : List<IGSPRecord>, IGSPRecordList
    {
        public TGSPRecordList()
        {
        }

        /// <summary>
        /// AddRange copies the items in order; a null argument throws ArgumentNullException from
        /// List.
        /// </summary>
        public TGSPRecordList(ICollection<IGSPRecord> ARecords)
            : this()
        {
            this.AddRange(ARecords);
        }

        public TGSPRecordList(TGSPRecordList AList)
            : this()
        {
            this.AddRange(AList);
        }

        public TGSPRecordList(IGSPRecord[] ARecords)
            : this()
        {
            this.AddRange(ARecords);
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside 0..Count-1; an element that is not
        /// a TGSPRecord throws InvalidCastException.
        /// </summary>
        public new TGSPRecord this[int AIndex]
        {
            get
            {
                TGSPRecord result = null;
                if (AIndex >= 0 && AIndex < Count)
                {
                    result = (TGSPRecord)base[AIndex];
                }

                return result;
            }
        }

        /// <summary>
        /// The element is removed first and then inserted, so toIndex is its final position.
        /// Example: [A,B,C,D] with Move(0,2) gives [B,C,A,D], and Move(3,1) gives [A,D,B,C]. Either
        /// index out of range throws BRITETIXException with code -1.
        /// </summary>
        public void Move(int fromIndex, int toIndex)
        {
            if (fromIndex == toIndex)
            {
                return;
            }

            if (fromIndex < 0 || fromIndex >= this.Count)
            {
                BRITETIXException.BRITETIXError("下标访问越界");
            }
            if (toIndex < 0 || toIndex >= this.Count)
            {
                BRITETIXException.BRITETIXError("下标访问越界");
            }

            if (fromIndex != toIndex)
            {
                if (toIndex < 0 || toIndex >= this.Count)
                {
                    throw new Exception(string.Format(
                        "List index out of bounds {0}", toIndex));
                }

                IGSPRecord item = base[fromIndex];
                RemoveAt(fromIndex);
                Insert(toIndex, item);
            }
        }

        public TGSPRecord[] GetRecordArray()
        {
            TGSPRecord[] result = new TGSPRecord[this.Count];

            int i = 0;
            foreach (IGSPRecord eachRecord in this)
            {
                // Uses as, so an element that is not a TGSPRecord leaves null at its position
                // instead of throwing.
                result[i++] = eachRecord as TGSPRecord;
            }

            return result;
        }

        public void Delete(int AIndex)
        {
            // No BRITETIX range check here; RemoveAt throws ArgumentOutOfRangeException for a bad
            // index.
            RemoveAt(AIndex);
        }

        public new void Remove(IGSPRecord ARecord)
        {
            // Removes the first equal element and discards List.Remove's bool, so a record not in
            // the list is ignored.
            base.Remove(ARecord);
        }
    }
}
