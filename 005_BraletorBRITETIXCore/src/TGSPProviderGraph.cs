///<summary>数据源计算依赖关系图</summary>
namespace Braletor.BRITETIX.Core {
    using Braletor.BRITETIX.Graph;
    using Braletor.Common;

    /// <summary>数据源Provider依赖关系图结点</summary>
    public class TGSPProviderGraph : TGSPCustomGraph {

        /// <summary>
        /// The owner supplies the refresh-buffer lock count, the removal callback, and the lock for
        /// that callback.
        /// </summary>
        private TGSPProviderCenter FOwner;
        /// <summary>
        /// Collects vertices whose references or incoming edges changed; each override adds to it
        /// only while the owner's LockRefreshBufferCount is zero.
        /// </summary>
        private TGSPVerticeBuffer FRefreshBuffer;

        /// <summary>刷新缓冲</summary>
        public TGSPVerticeBuffer RefreshBuffer {
            get { return FRefreshBuffer; }
        }

        public TGSPProviderGraph(TGSPProviderCenter AOwner) {
            FRefreshBuffer = new TGSPVerticeBuffer();
            FOwner = AOwner;
        }

        /// <summary>创建顶点</summary>
        /// <param name="AKey">任意类型</param>
        /// <returns>创建的顶点</returns>
        protected override TGSPCustomVertice CreateVertice(object AKey) {
            // Every key must be a TGSPCustomProvider; any other key makes this cast throw
            // InvalidCastException.
            return new TGSPProviderVertice((TGSPCustomProvider)AKey);
        }

        /// <summary>添加边</summary>
        /// <param name="AFromKey">可空</param>
        /// <param name="AToKey">非空</param>
        public void AddEdge(TGSPCustomProvider AFromKey, TGSPCustomProvider AToKey) {
            // Both endpoints are created on demand, so adding an edge never needs a separate
            // AddVertice call first.
            TGSPProviderVertice toVertice = Find(AToKey);
            if (toVertice == null)
                toVertice = AddVertice(AToKey);
            // A null source records a null reference on the target instead of an edge; because
            // DoAddEdge is not reached, the target is queued here directly.
            if (AFromKey == null) {
                toVertice.AddRefVertice(null);
                if (FOwner.LockRefreshBufferCount == 0) {
                    FRefreshBuffer.Add(toVertice);
                }
            } else {
                TGSPProviderVertice fromVertice = Find(AFromKey);
                if (fromVertice == null)
                    fromVertice = AddVertice(AFromKey);
                // The override of DoAddEdge below queues the target vertex.
                DoAddEdge(fromVertice, toVertice);
            }
        }

        /// <summary>添加顶点</summary>
        /// <param name="AProvider">数据源</param>
        /// <returns>添加的顶点</returns>
        public TGSPProviderVertice AddVertice(TGSPCustomProvider AProvider) {
            TGSPProviderVertice result = base.AddVertice((object)AProvider) as TGSPProviderVertice;
            return result;
        }

        public override void ClearRefVertices(TGSPCustomVertice AVertice) {
            // The vertex is queued before its references are cleared.
            if (FOwner.LockRefreshBufferCount == 0)
                FRefreshBuffer.Add(AVertice);
            base.ClearRefVertices(AVertice);
        }

        protected override void DoAddEdge(TGSPCustomVertice AFromVertice, TGSPCustomVertice AToVertice) {
            base.DoAddEdge(AFromVertice, AToVertice);
            if (FOwner.LockRefreshBufferCount == 0) {
                FRefreshBuffer.Add(AToVertice);
            }
        }

        public override bool DoCheckNeedRemove(TGSPCustomVertice AVertice) {
            // A vertex is dropped when IsAlone holds, or when it has no edges and its provider is
            // one of the four macro types; a non-macro provider with no edges is kept unless it is
            // alone.
            bool result = AVertice.IsAlone() ||
                (!AVertice.HasEdge() &&
                ((AVertice as TGSPProviderVertice).Provider.ProviderType == TGSPProviderType.ptConditionMacro ||
                (AVertice as TGSPProviderVertice).Provider.ProviderType == TGSPProviderType.ptCustomMacro ||
                (AVertice as TGSPProviderVertice).Provider.ProviderType == TGSPProviderType.ptRowRefMacro ||
                (AVertice as TGSPProviderVertice).Provider.ProviderType == TGSPProviderType.ptKeyValueMacro));
            return result;
        }

        protected override void DoRemoveEdge(TGSPCustomVertice AFromVertice, TGSPCustomVertice AToVertice) {
            base.DoRemoveEdge(AFromVertice, AToVertice);
            if (FOwner.LockRefreshBufferCount == 0) {
                FRefreshBuffer.Add(AToVertice);
            }
            //From没有任何Edge，From本身是Macro，则跟着删掉
            TGSPVerticeObjectList vertices = null;
            // Both endpoints are gathered into one list so BatchRemoveVertices runs once, even
            // when source and target both qualify.
            if (DoCheckNeedRemove(AFromVertice)) {
                vertices = new TGSPVerticeObjectList();
                vertices.Add(AFromVertice);
            }
            if (DoCheckNeedRemove(AToVertice)) {
                if (vertices == null)
                    vertices = new TGSPVerticeObjectList();
                vertices.Add(AToVertice);
            }
            if (vertices != null)
                BatchRemoveVertices(vertices);
        }

        protected override void DoDeleteRefVertice(TGSPCustomVertice AVertice, int AIndex) {
            base.DoDeleteRefVertice(AVertice, AIndex);
            if (FOwner.LockRefreshBufferCount == 0) {
                FRefreshBuffer.Add(AVertice);
            }
        }

        protected override void DoBeforeRemoveVertices(TGSPVerticeObjectList AVertices) {
            int i;
            // The owner is told about each provider before its vertex goes, unless no callback is
            // set or LockOnRemoveProvider is non-zero.
            if (FOwner.OnRemoveProvider != null && FOwner.LockOnRemoveProvider == 0) {
                for (i = 0; i < AVertices.Count; i++) {
                    FOwner.OnRemoveProvider((AVertices[i] as TGSPProviderVertice).Provider);
                }
            }
            if (FOwner.LockRefreshBufferCount == 0) {
                // Walking backward lets Delete(i) remove an entry without shifting the entries
                // still to be checked.
                i = FRefreshBuffer.Count - 1;
                for (; i >= 0; i--) {
                    // Vertices marked vsDelete are purged so the buffer never refers to removed
                    // vertices.
                    if (FRefreshBuffer[i].ContainsState(TGSPVerticeState.vsDelete))
                        FRefreshBuffer.Delete(i);
                }
            }
        }

        /// <summary>拓扑排序</summary>
        /// <param name="AInput">输入</param>
        /// <param name="AOutput">输出</param>
        /// <param name="ADirection">排序方向</param>
        public void TopoSort(TGSPVerticeObjectList AInput, TGSPVerticeObjectList AOutput, TGSPTopoSortDirection ADirection) {
            DoTopoSort(AInput, AOutput, ADirection, false);
        }

        /// <summary>查找Provider结点</summary>
        /// <param name="AProvider">查找用数据源</param>
        /// <returns>返回结点</returns>
        public TGSPProviderVertice Find(TGSPCustomProvider AProvider) {
            TGSPProviderVertice result = base.Find((object)AProvider) as TGSPProviderVertice;
            return result;
        }

        /// <summary>
        /// Overload that starts from a single provider and returns providers rather than vertices.
        /// </summary>
        public void TopoSort(TGSPCustomProvider AInput, TGSPProviderObjectList AOutputKeys, TGSPTopoSortDirection ADirection) {
            base.TopoSort(AInput, AOutputKeys, ADirection, false);
        }
    }
}
