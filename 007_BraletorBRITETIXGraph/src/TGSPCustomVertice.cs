/*
 * Models one vertex with two mirrored lists: Edges holds the targets of outgoing edges and
 * RefVertices the sources of incoming ones. AddEdge writes both sides, and the delete methods
 * update both sides unless the other vertex carries vsDelete, which lets batch removal leave
 * deleted vertices untouched. States is a bit set read and written by the graph and buffer code.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.BRITETIX.Graph
{
    public class TGSPCustomVertice
    {
        #region 属性
        public int EdgeCount
        {
            get
            {
                return Edges.Count;
            }
        }

        public int RefVerticeCount
        {
            get
            {
                return RefVertices.Count;
            }
        }

        public TGSPVerticeList Edges { get; private set; }

        public TGSPVerticeList EdgeList
        {
            get
            {
                return Edges;
            }
        }

        public TGSPVerticeList RefVertices { get; private set; }

        public TGSPVerticeState States { get; set; }

        /// <summary>
        /// Requires every bit of state to be present, so vsNone always matches.
        /// </summary>
        public bool ContainsState(TGSPVerticeState state)
        {
            return (States & state) == state;
        }

        /// <summary>
        /// XOR clears exactly the bits of state, and only when all of them are set.
        /// </summary>
        public void RemoveState(TGSPVerticeState state)
        {
            if (ContainsState(state))
            {
                States ^= state;
            }
        }

        public void AddState(TGSPVerticeState state)
        {
            States |= state;
        }

        public object Tag { get; set; }

        public virtual object Key { get; set; }
        #endregion

        public TGSPCustomVertice(object key)
        {
            Key = key;
            // Both lists come from overridable factories called from the constructor, before any
            // subclass constructor body runs.
            Edges = CreateEdges();
            RefVertices = CreateRefVertices();
            States = TGSPVerticeState.vsNone;
        }

        #region 功能
        // 创建边的存储集合
        protected virtual TGSPVerticeList CreateEdges()
        {
            return new TGSPVerticeList();
        }
        // 创建引用边的存储集合
        protected virtual TGSPVerticeList CreateRefVertices()
        {
            return new TGSPVerticeList();
        }

        // 删除指定索引的边
        public void DeleteEdge(int index)
        {
            TGSPCustomVertice oTo;      //边终点

            oTo = Edges[index];
            Edges.RemoveAt(index);
            // The target's back-reference is left alone when it is being batch-deleted; otherwise
            // the first matching entry in its RefVertices is removed.
            if ((oTo.States & TGSPVerticeState.vsDelete) != TGSPVerticeState.vsDelete)
            {
                oTo.RefVertices.Remove(this);
            }
        }

        // 删除引用边列表中指定索引的边
        /**
	* 该方法会将该边起点中指向的list中的索引对应的
	* 边也一并删除，因此不要轻易使用。
	*/
        public void DeleteRefVertice(int index)
        {
            TGSPCustomVertice oFrom;    //边起点
            oFrom = RefVertices[index];
            RefVertices.RemoveAt(index);
            if ((oFrom.States & TGSPVerticeState.vsDelete) != TGSPVerticeState.vsDelete)
            {
                oFrom.Edges.Remove(this);
            }
        }

        // 增加一条由本顶点指向目标顶点的边
        public void AddEdge(TGSPCustomVertice toVertice)
        {
            // No duplicate check: adding the same edge twice stores two entries on each side, and
            // each delete removes one.
            Edges.Add(toVertice);
            toVertice.AddRefVertice(this);
        }

        // 清除该顶点引用的所有节点
        /**
	* 清除该顶点引用的所有节点，注意仅仅清除该节点
	* 对目标节点的引用关系，而本节点被其他节点的引用关系不会被处理。
	*/
        public void ClearRefVertices()
        {
            for (int i = 0; i < RefVertices.Count; i++)
            {
                TGSPCustomVertice item = RefVertices[i] as TGSPCustomVertice;
                if (item != null)
                {
                    item.Edges.Remove(this);
                }
            }
            RefVertices.Clear();
        }

        /* 
         * 从当前顶点索引的边列表中删除指定的边。
         */
        public void RemoveEdge(TGSPCustomVertice toVertice)
        {
            if (Edges.Count == 0)
            {
                throw new EGSPGraphError(BRITETIXGraphUnits.SEdgeNotExist);
            }
            // An empty list and a missing target both raise EGSPGraphError; only the first
            // matching edge is removed.
            int i = Edges.IndexOf(toVertice);    //在边列表中的节点内容上进行查找
            if (i == -1)
            {
                throw new EGSPGraphError(BRITETIXGraphUnits.SEdgeNotExist);
            }
            Edges.RemoveAt(i);
            if ((toVertice.States & TGSPVerticeState.vsDelete) != TGSPVerticeState.vsDelete)
            {
                toVertice.RefVertices.Remove(this);
            }
        }

        // 判断从当前顶点出发到目标顶点是否有边
        public bool EdgeExist(TGSPCustomVertice toVertice)
        {
            return Edges.Contains(toVertice);
        }

        /// <summary>
        /// Tests for no links in either direction, which is what the graph's default
        /// DoCheckNeedRemove uses.
        /// </summary>
        public bool IsAlone()
        {
            return Edges.Count == 0 && RefVertices.Count == 0;
        }

        // 增加一条指向本顶点的边
        /// <summary>
        /// 增加一条指向本顶点的边 - 不允许外部调用
        /// </summary>
        /// <param name="vertice"></param>
        public void AddRefVertice(TGSPCustomVertice vertice)
        {
            RefVertices.Add(vertice);
        }

        /// <summary>
        /// 在边的终点插入新顶点，边的起点连接新顶点
        /// </summary>
        /// <param name="fromVertice">连接到本顶点的边的起点</param>
        /// <param name="index"></param>
        public void InsertRef(TGSPCustomVertice fromVertice, int index)
        {
            // fromVertice gets this appended to its Edges while the back-reference goes at
            // position index in RefVertices; List.Insert throws ArgumentOutOfRangeException when
            // index exceeds RefVerticeCount.
            fromVertice.Edges.Add(this);
            RefVertices.Insert(index, fromVertice);
        }

        public bool HasEdge()
        {
            return this.EdgeCount > 0;
        }

        #endregion
    }
}
