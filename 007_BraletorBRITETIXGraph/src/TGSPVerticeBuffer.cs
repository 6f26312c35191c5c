/*
 * Keeps a list of distinct vertices, using the vsInBuffer flag on each vertex rather than a search
 * to reject repeats. Because the flag lives on the vertex, a vertex held by one buffer is ignored
 * by Add on any other buffer until Delete, Remove or Clear on the first clears it.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Graph
{
    public class TGSPVerticeBuffer
    {
        public int Count
        {
            get
            {
                return List.Count;
            }
        }

        public TGSPCustomVertice this[int index]
        {
            get
            {
                return List[index];
            }
        }

        public TGSPVerticeObjectList List { get; private set; }

        public TGSPVerticeBuffer()
        {
            List = new TGSPVerticeObjectList();
        }

        public void Add(TGSPCustomVertice vertice)
        {
            if (vertice.ContainsState(TGSPVerticeState.vsInBuffer))
            {
                return;
            }

            vertice.AddState(TGSPVerticeState.vsInBuffer);
            List.Add(vertice);
        }

        public void Delete(int index)
        {
            TGSPCustomVertice item = List[index];
            item.RemoveState(TGSPVerticeState.vsInBuffer);
            List.RemoveAt(index);
        }

        public void Remove(TGSPCustomVertice vertice)
        {
            int copyIndex = List.IndexOf(vertice);
            if (copyIndex != -1)
            {
                Delete(copyIndex);
            }
        }

        /// <summary>
        /// Flags are cleared before the list is emptied, otherwise these vertices could never be
        /// added to a buffer again.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < List.Count; i++)
            {
                TGSPCustomVertice vertice = List[i];
                vertice.RemoveState(TGSPVerticeState.vsInBuffer);
            }
            List.Clear();
        }
    }
}
