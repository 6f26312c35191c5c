/*
 * Stores a directed graph as vertex objects keyed in HashTable and offers edge editing, cascading
 * removal, topological sorting and cycle detection. Each edge is recorded twice, in the source's
 * Edges and in the target's RefVertices, and the removal code relies on both sides matching. Batch
 * removal marks vertices vsDelete, strips their links from neighbours, and repeats on any
 * neighbour that DoCheckNeedRemove now accepts, so isolated vertices disappear in a cascade.
 * Sorting is a depth-first post-order walk driven by the vsVisited and vsOutput flags on each
 * vertex, which are cleared again before the sort returns or throws. Subclasses supply vertices
 * through CreateVertice and can override the virtual Do methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Braletor.Common;

namespace Braletor.BRITETIX.Graph
{
    /// <summary>
    /// tsdRefBy walks outgoing Edges; tsdRef walks incoming RefVertices.
    /// </summary>
    public enum TGSPTopoSortDirection
    {
        tsdRefBy, tsdRef
    }
    public abstract class TGSPCustomGraph
    {
        protected abstract TGSPCustomVertice CreateVertice(object key);

        public BraletorHashtable HashTable { get; private set; }

        #region 功能
        public TGSPCustomGraph()
        {
            HashTable = new BraletorHashtable();
        }

        /// <summary>
        /// Both keys must already exist, or VerticeByKey throws EGSPGraphError; adding the same
        /// edge twice stores it twice.
        /// </summary>
        public virtual void AddEdge(object fromKey, object toKey)
        {
            DoAddEdge(this.VerticeByKey(fromKey), this.VerticeByKey(toKey));
        }

        public void AddEdge(TGSPCustomVertice fromVertice, TGSPCustomVertice toVertice)
        {
            DoAddEdge(fromVertice, toVertice);
        }

        /// <summary>
        /// The vertex is built by the subclass's CreateVertice and registered under its Key through
        /// DoAddVertice.
        /// </summary>
        public TGSPCustomVertice AddVertice(object key)
        {
            TGSPCustomVertice vertice = CreateVertice(key);
            DoAddVertice(vertice);
            return vertice;
        }

        #region BatchRemoveVertices 相关方法

        /// <summary>
        /// Collects the distinct live vertices that have an edge into any vertex being removed. The
        /// vsRef flag keeps each vertex to one entry across all removed vertices and is cleared
        /// before returning, so the flag is free for the next caller.
        /// </summary>
        private TGSPVerticeObjectList BatchRemoveVertices_DoGetRefVertices(TGSPVerticeObjectList removeVertices)
        {
            TGSPVerticeObjectList refVertices = new TGSPVerticeObjectList();
            for (int i = 0; i < removeVertices.Count; i++)
            {
                TGSPCustomVertice vertice = removeVertices[i];
                for (int j = 0; j < vertice.RefVerticeCount; j++)
                {
                    TGSPCustomVertice refVertice = vertice.RefVertices[j];
                    if (refVertice != null &&
                       !refVertice.ContainsState(TGSPVerticeState.vsDelete) && !refVertice.ContainsState(TGSPVerticeState.vsRef))
                    {
                        refVertice.AddState(TGSPVerticeState.vsRef);
                        refVertices.Add(refVertice);
                    }
                }
            }

            for (int i = 0; i < refVertices.Count; i++)
            {
                refVertices[i].RemoveState(TGSPVerticeState.vsRef);
            }

            return refVertices;
        }

        /// <summary>
        /// Same as the collector above but for the targets of the removed vertices' outgoing edges,
        /// with vsRefBy as the de-duplication flag.
        /// </summary>
        private TGSPVerticeObjectList BatchRemoveVertices_DoGetRefByVertices(TGSPVerticeObjectList removeVertices)
        {
            TGSPVerticeObjectList refByVertices = new TGSPVerticeObjectList();
            for (int i = 0; i < removeVertices.Count; i++)
            {
                TGSPCustomVertice vertice = removeVertices[i];
                for (int j = 0; j < vertice.EdgeCount; j++)
                {
                    TGSPCustomVertice refByVertice = vertice.Edges[j];
                    if (!refByVertice.ContainsState(TGSPVerticeState.vsDelete) && !refByVertice.ContainsState(TGSPVerticeState.vsRefBy))
                    {
                        refByVertice.AddState(TGSPVerticeState.vsRefBy);
                        refByVertices.Add(refByVertice);
                    }
                }
            }

            if (refByVertices != null)
            {
                for (int i = 0; i < refByVertices.Count; i++)
                {
                    refByVertices[i].RemoveState(TGSPVerticeState.vsRefBy);
                }
            }

            return refByVertices;
        }

        /// <summary>
        /// Creates the list lazily so the caller can test it for null to see whether another round
        /// is needed.
        /// </summary>
        private void BatchRemoveVertices_AddToRemoveList(ref TGSPVerticeObjectList removeVertices, TGSPCustomVertice vertice)
        {
            if (DoCheckNeedRemove(vertice))
            {
                if (removeVertices == null)
                {
                    removeVertices = new TGSPVerticeObjectList();
                }
                removeVertices.Add(vertice);
            }
        }

        /// <summary>
        /// One round of cascading removal: vertices is the caller's top-level list, which gathers
        /// every vertex removed in later rounds, and removeVertices is the set handled in this
        /// round.
        /// </summary>
        private void BatchRemoveVertices_DoBatchRemoveVertices(TGSPVerticeObjectList vertices, TGSPVerticeObjectList removeVertices)
        {
            TGSPVerticeObjectList removeVertices2 = null;

            //标记待删顶点
            for (int i = 0; i < removeVertices.Count; i++)
            {
                // vsDelete must be set before neighbours are adjusted: DeleteEdge and
                // DeleteRefVertice leave a flagged vertex's own lists untouched, and the
                // collectors skip flagged vertices.
                removeVertices[i].AddState(TGSPVerticeState.vsDelete);
            }

            //处理引用当前顶点的释放列表项
            TGSPVerticeObjectList refVertices = BatchRemoveVertices_DoGetRefVertices(removeVertices);
            if (refVertices != null)
            {
                for (int i = 0; i < refVertices.Count; i++)
                {
                    TGSPCustomVertice vertice = refVertices[i];

                    //调整边,
                    for (int j = vertice.EdgeCount - 1; j >= 0; j--)
                    {
                        if (vertice.Edges[j].ContainsState(TGSPVerticeState.vsDelete))
                        {
                            vertice.DeleteEdge(j);
                        }
                    }

                    // 检查并添加删除列表
                    BatchRemoveVertices_AddToRemoveList(ref removeVertices2, vertice);
                }
            }

            // 处理当前顶点引用的释放列表项
            refVertices = BatchRemoveVertices_DoGetRefByVertices(removeVertices);
            if (refVertices != null)
            {
                for (int i = 0; i < refVertices.Count; i++)
                {
                    TGSPCustomVertice vertice = refVertices[i];

                    //调整引用列表项
                    int j;
                    for (j = vertice.RefVerticeCount - 1; j >= 0; j--)
                    {
                        if (vertice.RefVertices[j] != null &&
                            vertice.RefVertices[j].ContainsState(TGSPVerticeState.vsDelete))
                        {
                            DoDeleteRefVertice(vertice, j);
                        }
                    }

                    // 检查并添加删除列表
                    BatchRemoveVertices_AddToRemoveList(ref removeVertices2, vertice);
                }
            }

            //递归释放所有符合释放条件的顶点
            if (removeVertices2 != null)
            {
                BatchRemoveVertices_DoBatchRemoveVertices(vertices, removeVertices2);
                vertices.AppendFrom(removeVertices2);
            }
        }

        #endregion

        /// <summary>
        /// Removes the given vertices plus every vertex the cascade adds to the same list, then
        /// calls DoBeforeRemoveVertices with the full list before deleting their keys from
        /// HashTable; by then surviving vertices no longer link to the removed ones.
        /// </summary>
        public void BatchRemoveVertices(TGSPVerticeObjectList vertices)
        {
            BatchRemoveVertices_DoBatchRemoveVertices(vertices, vertices);
            DoBeforeRemoveVertices(vertices);

            //从顶点列表中删除待删顶点
            for (int i = 0; i < vertices.Count; i++)
            {
                HashTable.Remove(vertices[i].Key);
            }
        }

        /// <summary>
        /// Sorts every vertex along outgoing edges only to trigger cycle detection, returning the
        /// CircularRefKey of the first cycle found or null when there is none; with A→B→A and the
        /// search starting at A, B leads back to A and A's key is returned.
        /// </summary>
        public object CheckCircularRef()
        {
            object result = null;

            try
            {
                TGSPCustomVertice[] buffers = new TGSPCustomVertice[HashTable.Count];

                HashTable.Values.CopyTo(buffers, 0);

                List<TGSPCustomVertice> sorted = new List<TGSPCustomVertice>();

                DoTopoSort(buffers, sorted, TGSPTopoSortDirection.tsdRefBy, false);
            }
            catch (EGSPGraphCircularRefError e)
            {
                result = e.CircularRefKey;
            }

            return result;
        }

        /**
        * 清除指定顶点的所有引用关系，一般的使用时机是在重新设置顶点的父节点时首先调用
        * 以保证树型结构的正确性。清除引用关系时，如果出现了游离节点，那么游离的节点将
        * 被自动删除掉.
        *
        * @param vertice 要清除引用关系的节点。
        * @see #batchRemoveVertices()
        */
        public virtual void ClearRefVertices(TGSPCustomVertice vertice)
        {
            TGSPVerticeObjectList oMessNodes = new TGSPVerticeObjectList();  //存储需要检查和删除的节点列表。

            //加入到自己引用节点到检查列表
            int i;
            TGSPCustomVertice v;
            for (i = 0; i < vertice.RefVerticeCount; i++)
            {
                v = vertice.RefVertices[i];
                if (v != null && !v.ContainsState(TGSPVerticeState.vsRef))
                {
                    v.AddState(TGSPVerticeState.vsRef);
                    oMessNodes.Add(v);
                }
            }

            //将自己添加到待删除列表
            if (!vertice.ContainsState(TGSPVerticeState.vsRef))
            {
                oMessNodes.Add(vertice);
            }

            // Flags are cleared before DoCheckNeedRemove runs so the shared vsRef bit is not left
            // set on any vertex.
            for (i = 0; i < oMessNodes.Count; i++)
            {
                oMessNodes[i].RemoveState(TGSPVerticeState.vsRef);
            }

            // 清除自己引用的节点
            vertice.ClearRefVertices();
            // Only candidates that DoCheckNeedRemove accepts once the incoming links are cut get
            // removed; vertice keeps its outgoing edges, so by default it stays while it still
            // points somewhere.
            TGSPVerticeObjectList removeList = new TGSPVerticeObjectList();
            for (int j = 0; j < oMessNodes.Count; j++)
            {
                if (DoCheckNeedRemove(oMessNodes[j]))
                {
                    if (removeList == null)
                    {
                        removeList = new TGSPVerticeObjectList();
                    }
                    removeList.Add(oMessNodes[j]);
                }
            }

            if (removeList != null)
            {
                BatchRemoveVertices(removeList);
            }
        }

        /// <summary>
        /// Passes every registered vertex to DoBeforeRemoveVertices and then empties HashTable; the
        /// vertices' own edge lists are not changed.
        /// </summary>
        public void Clear()
        {
            TGSPVerticeObjectList vertices = new TGSPVerticeObjectList();
            foreach (object obj in this.HashTable.Values)
            {
                vertices.Add(obj as TGSPCustomVertice);
            }

            DoBeforeRemoveVertices(vertices);
            HashTable.Clear();
        }

        /// <summary>
        /// Looks the key up with Find and does nothing when no vertex has it.
        /// </summary>
        public void ClearRefVertices(int key)
        {
            TGSPCustomVertice vertice = Find(key);

            if (vertice != null)
            {
                ClearRefVertices(vertice);
            }
        }

        /// <summary>
        /// A missing key raises EGSPGraphError from VerticeByKey and a missing edge raises it from
        /// the vertex; no cascading removal follows.
        /// </summary>
        public void RemoveEdge(object fromKey, object toKey)
        {
            DoRemoveEdge(this.VerticeByKey(fromKey), this.VerticeByKey(toKey));
        }

        /// <summary>
        /// A key with no vertex is ignored; otherwise the vertex goes through the cascade of
        /// BatchRemoveVertices.
        /// </summary>
        public void RemoveVertice(int key)
        {
            TGSPCustomVertice vertice = Find(key);

            if (vertice != null)
            {
                RemoveVertice(vertice);
            }
        }

        /// <summary>
        /// 删除Vertice并检查需要删除的Vertice
        /// </summary>
        /// <param name="vertice"></param>
        public void RemoveVertice(TGSPCustomVertice vertice)
        {
            TGSPVerticeObjectList vertices = new TGSPVerticeObjectList();
            vertices.Add(vertice);
            BatchRemoveVertices(vertices);
        }

        #endregion

        /// <summary>
        /// Throws EGSPGraphError for an unknown key instead of returning false.
        /// </summary>
        public bool EdgeExist(object fromKey, object toKey)
        {
            return this.VerticeByKey(fromKey).EdgeExist(this.VerticeByKey(toKey));
        }

        /// <summary>
        /// Returns null for an unknown key; VerticeByKey is the throwing variant.
        /// </summary>
        public TGSPCustomVertice Find(object key)
        {
            if (HashTable.ContainsKey(key))
            {
                return HashTable[key] as TGSPCustomVertice;
            }
            return null;
        }

        public void GetEdgeKeys(object key, List<object> edgeKeys)
        {
            // An unknown key throws before the list is touched; an existing list is cleared and
            // refilled with the outgoing edge targets' keys in edge order.
            TGSPCustomVertice vertice = this.VerticeByKey(key);
            if (edgeKeys == null)
            {
                edgeKeys = new List<object>();
            }
            else
            {
                edgeKeys.Clear();
            }
            if (vertice.Edges != null)
            {
                for (int i = 0; i < vertice.Edges.Count; i++)
                {
                    edgeKeys.Add(vertice.Edges[i].Key);
                }
            }
        }

        public object[] GetEdgeKeys(object key)
        {
            List<object> retKeys = new List<object>();
            GetEdgeKeys(key, retKeys);
            return retKeys.ToArray();
        }

        public bool HasEdge(object key)
        {
            return this.VerticeByKey(key).HasEdge();
        }

        /// <summary>
        /// True when the vertex has neither outgoing nor incoming edges.
        /// </summary>
        public bool IsAlone(object key)
        {
            return this.VerticeByKey(key).IsAlone();
        }

        /// <summary>
        /// 合并另一个图到当前图中
        /// </summary>
        /// <param name="source">源图对象</param>
        public void Merge(TGSPCustomGraph source)
        {
            // Stops with EGSPGraphError at the first key already present; keys added earlier in
            // the loop remain in this graph.
            foreach (object key in source.HashTable.Keys)
            {
                if (HashTable.ContainsKey(key))
                {
                    throw new EGSPGraphError("已经具有指定键值的节点");
                }
                HashTable.Add(key, source.HashTable[key]);
            }
        }

        /// <summary>
        /// 合并另一个图到当前图中
        /// </summary>
        /// <param name="sourceNodes">源图的顶点集合</param>
        public void Merge(TGSPCustomVertice[] sourceNodes)
        {
            // Each vertex is registered under its own Key, with the same duplicate check as the
            // graph overload.
            foreach (TGSPCustomVertice vertice in sourceNodes)
            {
                if (HashTable.ContainsKey(vertice.Key))
                {
                    throw new EGSPGraphError("已经具有指定键值的节点");
                }
                HashTable.Add(vertice.Key, vertice);
            }
        }

        /// <summary>
        /// Starts a depth-first search from each input vertex not yet visited, appending vertices
        /// to output in post-order. The finally block clears vsVisited and vsOutput on every output
        /// vertex even when a cycle error escapes, and the searches' catch blocks clear vertices
        /// still on the path, so no flag leaks into the next sort.
        /// </summary>
        protected void DoTopoSort(IList<TGSPCustomVertice> input, IList<TGSPCustomVertice> output, TGSPTopoSortDirection direction, bool ignoreCircularRef)
        {
            try
            {
                for (int i = 0; i < input.Count; i++)
                {
                    TGSPCustomVertice item = input[i];
                    if (!item.ContainsState(TGSPVerticeState.vsVisited))
                    {
                        switch (direction)
                        {
                            case TGSPTopoSortDirection.tsdRefBy:
                                DoTopoSearch_RefBy(item, output, ignoreCircularRef);
                                break;
                            case TGSPTopoSortDirection.tsdRef:
                            default:
                                DoTopoSearch_Ref(item, output, ignoreCircularRef);
                                break;
                        }

                    }
                }
            }
            finally
            {
                for (int i = 0; i < output.Count; i++)
                {
                    output[i].RemoveState(TGSPVerticeState.vsVisited);
                    output[i].RemoveState(TGSPVerticeState.vsOutput);
                }
            }
        }

        /// <summary>
        /// 深度优先拓扑查找
        /// </summary>
        /// <param name="vertice"></param>
        /// <param name="outVertices"></param>
        private void DoTopoSearch_RefBy(TGSPCustomVertice vertice, IList<TGSPCustomVertice> outVertices, bool ignoreCircularRef)
        {
            // A vertex is output only after all its edge targets, so A→B→C started at A outputs C,
            // B, A; a target that is visited but not yet output lies on the current path, which
            // means a cycle.
            vertice.AddState(TGSPVerticeState.vsVisited);

            if (vertice.Edges != null)
            {
                try
                {
                    // Edges are walked from last to first, so with A→B and A→C added in that
                    // order, C is output before B.
                    for (int i = vertice.Edges.Count - 1; i >= 0; i--)
                    {
                        if (!vertice.Edges[i].ContainsState(TGSPVerticeState.vsVisited))
                        {
                            DoTopoSearch_RefBy(vertice.Edges[i], outVertices, ignoreCircularRef);
                        }
                        else if (!vertice.Edges[i].ContainsState(TGSPVerticeState.vsOutput) && !ignoreCircularRef)
                        {
                            throw new EGSPGraphCircularRefError(BRITETIXGraphUnits.SCircularRef, vertice.Edges[i].Key, vertice.Key);
                        }
                    }
                }
                catch (Exception ex)
                {
                    vertice.RemoveState(TGSPVerticeState.vsVisited);
                    throw ex;
                }
            }

            vertice.AddState(TGSPVerticeState.vsOutput);
            outVertices.Add(vertice);
        }

        /// <summary>
        /// Mirror of DoTopoSearch_RefBy over RefVertices, walked first to last with null entries
        /// skipped, so a vertex is output after every vertex that has an edge into it.
        /// </summary>
        private void DoTopoSearch_Ref(TGSPCustomVertice vertice, IList<TGSPCustomVertice> outVertices, bool ignoreCircularRef)
        {
            vertice.AddState(TGSPVerticeState.vsVisited);

            if (vertice.RefVerticeCount > 0)
            {
                try
                {
                    for (int i = 0; i < vertice.RefVerticeCount; i++)
                    {
                        TGSPCustomVertice item = vertice.RefVertices[i];
                        if (item != null)
                        {
                            if (!item.ContainsState(TGSPVerticeState.vsVisited))
                            {
                                DoTopoSearch_Ref(item, outVertices, ignoreCircularRef);
                            }
                            else if (!item.ContainsState(TGSPVerticeState.vsOutput) && !ignoreCircularRef)
                            {
                                throw new EGSPGraphCircularRefError(BRITETIXGraphUnits.SCircularRef, item.Key, vertice.Key);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    vertice.RemoveState(TGSPVerticeState.vsVisited);
                    throw ex;
                }
            }

            vertice.AddState(TGSPVerticeState.vsOutput);
            outVertices.Add(vertice);
        }

        // 把指定顶点输出方向的节点进行拓扑排序，排序中不能有循环
        /// <summary>
        /// 把指定顶点可到达的点进行拓扑
        /// </summary>
        /// <param name="inputKey">指定的顶点</param>
        /// <param name="outputKeys"></param>
        /// <param name="direction"></param>
        /// <param name="ignoreCircularRef"></param>
        public void TopoSort(object inputKey, IList outputKeys, TGSPTopoSortDirection direction = TGSPTopoSortDirection.tsdRefBy, bool ignoreCircularRef = false)
        {
            TopoSort(new object[] { inputKey }, outputKeys, direction, ignoreCircularRef);
        }

        /// <summary>
        /// Every key is resolved before sorting, so an unknown key throws EGSPGraphError with
        /// nothing sorted; outputKeys is cleared only after DoTopoSort succeeds, so a
        /// circular-reference error leaves it unchanged.
        /// </summary>
        public void TopoSort(IList inputKeys, IList outputKeys, TGSPTopoSortDirection direction = TGSPTopoSortDirection.tsdRefBy, bool ignoreCircularRef = false)
        {
            List<TGSPCustomVertice> inputNodes = new List<TGSPCustomVertice>();
            List<TGSPCustomVertice> outputNodes = new List<TGSPCustomVertice>();

            for (int i = 0; i < inputKeys.Count; i++)
            {
                TGSPCustomVertice node = this.Find(inputKeys[i]);   //查找获得标记的节点.
                if (node == null)
                {
                    throw new EGSPGraphError(BRITETIXGraphUnits.SInputVerticeNotExist);
                }
                inputNodes.Add(node);
            }

            DoTopoSort(inputNodes, outputNodes, direction, ignoreCircularRef);

            //将结果复制到out参数.
            outputKeys.Clear();
            for (int i = 0; i < outputNodes.Count; i++)
            {
                outputKeys.Add(outputNodes[i].Key);
            }
        }

        /// <summary>
        /// 把所有顶点进行拓扑
        /// </summary>
        /// <param name="outputKeys"></param>
        /// <param name="direction"></param>
        /// <param name="ignoreCircularRef"></param>
        public void TopoSort(IList outputKeys, TGSPTopoSortDirection direction = TGSPTopoSortDirection.tsdRefBy, bool ignoreCircularRef = false)
        {
            // Sorts every registered vertex, starting in the order HashTable enumerates its
            // values.
            List<TGSPCustomVertice> inputNodes = new List<TGSPCustomVertice>();
            List<TGSPCustomVertice> outputNodes = new List<TGSPCustomVertice>();

            foreach (object obj in HashTable.Values)
            {
                inputNodes.Add(obj as TGSPCustomVertice);
            }

            DoTopoSort(inputNodes, outputNodes, direction, ignoreCircularRef);

            //将结果复制到out参数.
            outputKeys.Clear();
            for (int i = 0; i < outputNodes.Count; i++)
            {
                outputKeys.Add(outputNodes[i].Key);
            }
        }

        /// <summary>
        /// Throws EGSPGraphError with the key in its message when no vertex matches.
        /// </summary>
        protected TGSPCustomVertice VerticeByKey(object key)
        {
            TGSPCustomVertice vertice = Find(key);
            if (vertice == null)
            {
                throw new EGSPGraphError(string.Format(BRITETIXGraphUnits.SVerticeNotExist, key));
            }
            return vertice;
        }

        /// <summary>
        /// Called by batch removal for each back-reference to a deleted vertex, with indices
        /// supplied from the end of RefVertices backwards.
        /// </summary>
        protected virtual void DoDeleteRefVertice(TGSPCustomVertice vertice, int index)
        {
            vertice.DeleteRefVertice(index);
        }

        /// <summary>
        /// Called by BatchRemoveVertices and Clear just before keys leave HashTable; the base does
        /// nothing.
        /// </summary>
        protected virtual void DoBeforeRemoveVertices(TGSPVerticeObjectList vertices)
        {

        }

        /// <summary>
        /// 指定的顶点是否应该被自动删除
        /// </summary>
        /// <param name="vertice">目标顶点</param>
        /// <returns>True-应该删除，False-不应该删除</returns>
        public virtual bool DoCheckNeedRemove(TGSPCustomVertice vertice)
        {
            // Decides both the removal cascade and which candidates ClearRefVertices removes.
            return vertice.IsAlone();
        }

        protected virtual void DoRemoveEdge(TGSPCustomVertice fromVertice, TGSPCustomVertice toVertice)
        {
            fromVertice.RemoveEdge(toVertice);
        }

        /// <summary>
        /// 在图中添加一条边
        /// </summary>
        /// <param name="fromVertice">边的起点</param>
        /// <param name="toVertice">边的终点</param>
        protected virtual void DoAddEdge(TGSPCustomVertice fromVertice, TGSPCustomVertice toVertice)
        {
            fromVertice.AddEdge(toVertice);
        }


        protected virtual void DoAddVertice(TGSPCustomVertice vertice)
        {
            HashTable.Add(vertice.Key, vertice);
        }
    }
}
