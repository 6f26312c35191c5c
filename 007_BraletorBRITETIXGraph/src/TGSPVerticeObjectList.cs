/*
 * List of vertices used for batch removal and related collections, plus a generic subclass with a
 * typed indexer.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Graph
{
    public class TGSPVerticeObjectList : List<TGSPCustomVertice>
    {
        /// <summary>
        /// 将oRemoveVertices数组中的所有元素附加到自身
        /// </summary>
        /// <param name="oRemoveVertices"></param>
        public void AppendFrom(TGSPVerticeObjectList oRemoveVertices)
        {
            this.AddRange(oRemoveVertices);
        }

    }

    public class TGSPVerticeObjectList<T> : TGSPVerticeObjectList
        where T : TGSPCustomVertice
    {
        /// <summary>
        /// Hides the base indexer, so it applies only through a TGSPVerticeObjectList&lt;T&gt;
        /// reference; the getter returns null for an element that is not a T.
        /// </summary>
        public new T this[int index]
        {
            get
            {
                return base[index] as T;
            }
            set
            {
                base[index] = value;
            }
        }
    }
}
