/*
 * Holds the vertex state flags, the circular-reference exception and static list helpers used by
 * the graph code. Each vertex carries its own TGSPVerticeState bits, so the algorithms mark and
 * unmark vertices in place instead of keeping side tables.
 */
using System;
using System.Linq;

namespace Braletor.BRITETIX.Graph
{
    /// <summary>
    /// Each member is a separate bit, so several states combine on one vertex; vsVisited and
    /// vsOutput live only for one topological sort, vsDelete marks vertices during batch removal,
    /// and vsRef and vsRefBy de-duplicate collected neighbours.
    /// </summary>
    [Flags]
    public enum TGSPVerticeState
    {
        vsNone = 0,
        vsOutput = 1,
        vsVisited = 2,
        vsDelete = 4,
        vsRef = 8,
        vsRefBy = 16,
        /// <summary>
        /// 已经在 vertice buffer 中，避免重复添加
        /// </summary>
        vsInBuffer = 32
    }

    /// <summary>
    /// Thrown by the depth-first searches when they reach a vertex that is visited but not yet
    /// output; CircularRefKey is that vertex's key and Key is the key of the vertex whose link led
    /// back to it.
    /// </summary>
    public class EGSPGraphCircularRefError : Exception
    {
        public object CircularRefKey { get; private set; }

        public object Key { get; private set; }

        public EGSPGraphCircularRefError(string message, object circularRefKey, object key)
            : base(message)
        {
            CircularRefKey = circularRefKey;
            Key = key;
        }
    }

    public class BRITETIXGraphUnits
    {
        public const string SVerticeExist = "顶点已存在";
        public const string SVerticeNotExist = "键值为[{0}]的顶点不存在";
        public const string SInputVerticeNotExist = "输入顶点不存在";
        public const string SEdgeNotExist = "边不存在";
        public const string SCircularRef = "循环引用";

        public static void SetVerticeListCapacity(TGSPVerticeList vList, int capacity)
        {
            vList.Capacity = capacity;
        }
        /// <summary>
        /// Grows by a quarter above 64, by 16 above 8 and by 4 otherwise: capacity 100 becomes 125,
        /// 32 becomes 48, and 0 becomes 4.
        /// </summary>
        public static void GrowVerticeList(TGSPVerticeList vList)
        {
            int delta;

            if (vList.Capacity > 64)
            {
                delta = vList.Capacity / 4;
            }
            else if (vList.Capacity > 8)
            {
                delta = 16;
            }
            else
            {
                delta = 4;
            }

            vList.Capacity = vList.Capacity + delta;
        }
        public static int IndexOfVertice(TGSPVerticeList vList, TGSPCustomVertice vertice)
        {
            return vList.IndexOf(vertice);
        }
        public static void NewVerticeList(ref TGSPVerticeList vList)
        {
            vList = new TGSPVerticeList();
        }
        public static int AddToVerticeList(TGSPVerticeList vList, TGSPCustomVertice vertice)
        {
            int count = vList.Count;

            if (count == vList.Capacity)
            {
                GrowVerticeList(vList);
            }

            {
                vList.Add(vertice);
                return vList.Count - 1;
            }
        }
        public static void InsertIntoVerticeList(TGSPVerticeList vList, TGSPCustomVertice vertice, int index)
        {
            vList.Insert(index, vertice);

        }
        public static void DeleteFromVerticeList(ref TGSPVerticeList vList, int index)
        {
            // An index outside 0..Count-1 is ignored rather than raising an exception.
            if (index < vList.Count && index >= 0)
            {
                vList.RemoveAt(index);
            }
        }

        public static int RemoveFromVerticeList(ref TGSPVerticeList vList, TGSPCustomVertice vertice)
        {
            int index = IndexOfVertice(vList, vertice);

            if (index != -1)
            {
                DeleteFromVerticeList(ref vList, index);
            }

            return index;
        }

        public static void PackVerticeList(TGSPVerticeList vList)
        {
            if (vList != null)
            {
                SetVerticeListCapacity(vList, vList.Count);
            }
        }

        public static void MoveArrayList(System.Collections.ArrayList list, int fromIndex, int toIndex)
        {
            // Inserting first shifts the original item right when the target is before it: moving
            // 3 to 1 in [a,b,c,d] gives [a,d,b,c,d], then removing index 4 gives [a,d,b,c]; moving
            // 0 to 2 gives [b,a,c,d].
            int realIndex = fromIndex <= toIndex ? fromIndex : (fromIndex + 1);

            object item1 = list[fromIndex];
            list.Insert(toIndex, item1);
            list.RemoveAt(realIndex);
        }

    }
}
