using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 状态转换标志
    /// </summary>
    public enum BRITETIXTreeNodeState
    {
        /// <summary>
        /// 空标志
        /// </summary>
        tnsEmpty=0,
        /// <summary>
        /// 展开标志
        /// </summary>
        tnsExpanded,
        /// <summary>
        /// 选中标志
        /// </summary>
        tnsChecked,
        /// <summary>
        /// 选中标志
        /// </summary>
        tnsGrayed
    }
    /// <summary>
    /// 节点移动的方向
    /// </summary>
    public enum BRITETIXTreeNodeMoveDirection
    {
        /// <summary>
        /// 在兄弟节点中向上移动
        /// </summary>
        MoveUp=-1,
        /// <summary>
        /// 无动作
        /// </summary>
        MoveNone = 0,
        /// <summary>
        /// 在兄弟节点中向下移动
        /// </summary>
        MoveDown = 1
    }
    /// <summary>
    /// 树形数据源控件。基于<see cref="System.Windows.Forms.TreeView"/>
    /// </summary>
    [ToolboxBitmap(typeof(System.Windows.Forms.TreeView))]
    public class GSPDBTreeView : TreeView, IGSPControl, IGSPComponent, IGSPViewObserver, IGSPDataSourceObserver, IGSPRuleMatcher, IGSPComponentStateSetter, IGSPDisplayExprOwner
    {
        /// <summary>
        /// mark -展开
        /// </summary>
        public const int CExpandMark=1;
        /// <summary>
        /// 勾选标志
        /// </summary>
        public const int CCheckedMark=2;
        /// <summary>
        /// 灰色状态标志
        /// </summary>
        public const int CGrayedMark=4;
        /// <summary>
        /// 非法节点
        /// </summary>
        public const string CInvalidDisplayTxt = "Invalid";
        /// <summary>
        /// 根节点名称key
        /// </summary>
        public const string CRootNameKey="RootNode";

        private BRITETIXControlHandler _controlHandler;
        /// <summary>
        /// 激活标志
        /// </summary>
        private bool _actived;
        /// <summary>
        /// 是否在绑定数据
        /// </summary>
        private bool _inBinding;
        /// <summary>
        /// 是否在释放数据
        /// </summary>
        private bool _inUnBinding;
        /// <summary>
        /// 是否需要重载
        /// </summary>
        private bool _needRebuild;
        /// <summary>
        /// 是否有根节点
        /// </summary>
        private bool _hasRootNode;
        /// <summary>
        /// 是否同步光标
        /// </summary>
        private bool _inSyncCursor;
        /// <summary>
        /// 默认展开
        /// </summary>
        private bool _defultExpanded;
        /// <summary>
        /// 数据源已经被关联
        /// </summary>
        private bool _dataSourceAttached;
        /// <summary>
        /// 正在恢复状态
        /// </summary>
        private bool _inRestoreState;
        /// <summary>
        /// 状态缓存
        /// </summary>
        private BRITETIXTreeViewState _state;
        /// <summary>
        /// 树所应用的数据源
        /// </summary>
        private GSPDBDataSource _dataSource;
        /// <summary>
        /// 绑定的显示表达式列表
        /// </summary>
        private BRITETIXDisplayExprList<BRITETIXTreeViewDisplayExprItem> _displayExprList;
        /// <summary>
        /// 根节点的名称
        /// </summary>
        private string _rootNodeName;
        /// <summary>
        /// 更新锁计数器
        /// </summary>
        private int _updateCount;
        /// <summary>
        /// 所有者
        /// </summary>
        private IGSPComponent _owner;
        /// <summary>
        /// 子组件集合
        /// </summary>
        private BRITETIXComponentCollection _childs;
        /// <summary>
        /// 绑定视图事件
        /// </summary>
        public event EventHandler OnAfterBindView;

        /// <summary>
        /// 恢复状态后的事件
        /// </summary>
        public event EventHandler OnAfterRestoreState;

        /// <summary>
        /// 日志事件
        /// </summary>
        public event BRITETIXLogCommandEventHandler OnLogCommandEx;

        /// <summary>
        /// 触发获取图标Index事件
        /// </summary>
        public event BRITETIXQueryImageIndexEventHandler OnQueryImageIndex;

        /// <summary>
        /// 查询hashchildren事件
        /// </summary>
        public event BRITETIXQueryHasChildrenEventHandler OnQueryHasChildren;

        /// <summary>
        /// 创建孩子事件
        /// </summary>
        public event BRITETIXBuildChildEventHandler OnBuildChildren;

        /// <summary>
        /// 缺省构造函数
        /// </summary>
        public GSPDBTreeView():this(null)
        {
        }

		private bool _autoFetchCommand = true;
        /// <summary>
        /// 构造<see cref="GSPDBTreeView"/>的新实例
        /// </summary>
        /// <param name="owner"></param>
        public GSPDBTreeView(IGSPComponent owner)
        {
           ((IGSPComponent)this).Owner = owner;
            _controlHandler = new BRITETIXControlHandler(this);
            _displayExprList = new BRITETIXDisplayExprList<BRITETIXTreeViewDisplayExprItem>(this);
            HideSelection = false;
            FullRowSelect = true;
            _autoFetchCommand = true;
            _state = new BRITETIXTreeViewState();
        }

        /// <summary>
        /// 掺悟该对象
        /// <param name="disposing">是否掺悟</param>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnBind();
                _state.Clear();
                _displayExprList = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 节点集合
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        new public TreeNodeCollection Nodes
        {
            get { return base.Nodes; }
        }

        /// <summary>
        /// 显示控制-可见性
        /// </summary>
        [Description("获取或设置可见性表达式"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string VisibleExpr
        {
            get { return _controlHandler.VisibleExpr; }
            set { _controlHandler.VisibleExpr = value; }
        }

        /// <summary>
        /// 显示控制-可用性
        /// </summary>
        [Description("获取或设置可用性表达式"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string EnableExpr
        {
            get { return _controlHandler.EnableExpr; }
            set { _controlHandler.EnableExpr = value; }
        }

        /// <summary>
        /// 显示控制-只读性
        /// </summary>
        [Description("获取或设置只读性表达式"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string ReadonlyExpr
        {
            get { return _controlHandler.ReadOnlyExpr; }
            set { _controlHandler.ReadOnlyExpr = value; }
        }

        /// <summary>
        /// 获取或设置是否有根节点
        /// </summary>
        [Description("获取或设置是否有根节点"),
        Browsable(true),
        Category("BRITETIX"),
        DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool HasRootNode
        {
            get { return _hasRootNode; }
            set
            {
                if (value == _hasRootNode) return;
                _hasRootNode = value;
                if (Actived)
                    Rebuild();
            }
        }

        /// <summary>
        /// 获取或设置是否默认节点展开
        /// </summary>
        [Description("获取或设置是否默认节点展开状态"),
        Browsable(true),
        Category("BRITETIX"),
        DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DefultExpanded
        {
            get { return _defultExpanded; }
            set { _defultExpanded = value; }
        }

        /// <summary>
        /// 获取或设置根节点的名称
        /// </summary>
        [Description("获取或设置根节点名称"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string RootNodeName
        {
            get { return _rootNodeName; }
            set
            {
                _rootNodeName = value;
                Rebuild();
            }
        }
        
        /// <summary>
        /// 绑定的显示表达式列表
        /// </summary>
        [Description("设置显示表达式列表"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public BRITETIXDisplayExprList<BRITETIXTreeViewDisplayExprItem> DisplayExprList
        {
            get { return _displayExprList; }
        }

        /// <summary>
        /// 获取是否已经激活绑定
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Actived
        {
            get { return _actived; }
        }
        
        /// <summary>
        /// 获取或设置要绑定的数据源
        /// </summary>
        [Description("获取或设置数据源"),
        Browsable(true),
        Category("BRITETIX"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public GSPDBDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource == value) return;
                // The observer leaves the old source here; Rebuild attaches it to the new one.
                if (Actived)
                    UnBind();
                DetachDataSourceEvents();
                _dataSource = value;
                AttachDataSourceEvents();
                _controlHandler.DataSource = value;
                if (Actived)
                    Rebuild();
            }
        }

        /// <summary>
        /// 获取或设置选中的节点
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new BRITETIXTreeNode SelectedNode
        {
            get { return base.SelectedNode as BRITETIXTreeNode; }
            set { base.SelectedNode = value; }
        }
        #region base
        private void DebugPrint()
        {
            for (int i = 0; i < _dataSource.RowNodes[0].RecordIntf.FieldCount; i++)
            {
            }
            foreach (RowNode rn in _dataSource.RowNodes)
            {
                IGSPRecord r = rn.RecordIntf;
                for (int i = 0; i < r.FieldCount; i++)
                {
                    IGSPField f = r.GetFields(i);
                    if (f.DataType != TGSPDataType.dtBlob && !r.GetIsNullOf(i))
                    {
                        object o=null;
                        switch (f.DataType)
                        {
                            case TGSPDataType.dtString:
                                o =r.GetAsStringOf(i);
                                break;
                            case TGSPDataType.dtBlob:
                                o = r.GetValueOf(i);
                                break;
                            case TGSPDataType.dtText:
                                o =r.GetValueOf(i).ToString();
                                break;
                            case TGSPDataType.dtLongInt:
                                o =r.GetAsIntegerOf(i).ToString();
                                break;
#if false // 005 has no GUID type
                            case TGSPDataType.dtGUID:
                                o =r.GetValueOf(i).ToString();
                                break;
#endif
                            case TGSPDataType.dtBoolean:
                                o = r.GetAsBooleanOf(i).ToString();
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Keeps SelectedNode matched to the data source cursor. The node is found by flat
        /// pre-order position, so this only lines up while the tree holds every row in RowNodes
        /// order.
        /// </summary>
        private void SyncCursor()
        {
            if (_updateCount > 0)
                return;
            if (_inSyncCursor)
                return;
            // Setting SelectedNode raises OnBeforeSelect and OnAfterSelect, which write the cursor
            // back; this flag stops that from re-entering, and OnBeforeSelect also skips its
            // CanMoveTo check while it is set.
            _inSyncCursor = true;
            try
            {
                int newPosition;
                if (_dataSource.Cursor == -1)
                {
                    newPosition = -1;
                }
                else if (this.HasRootNode)
                {
                    // The root node takes flat index 0, so cursor 3 maps to node index 4.
                    newPosition = _dataSource.Cursor + 1;
                }
                else
                {
                    newPosition = _dataSource.Cursor;
                }
                // GetNodeCount(true) counts nested nodes as well; an out of range or -1 position
                // leaves the selection unchanged rather than clearing it.
                if (newPosition >= 0 && newPosition < this.GetNodeCount(true))
                    SelectedNode = GetNodeAt(newPosition);
            }
            finally
            {
                _inSyncCursor = false;
            }
        }

        /// <summary>
        /// Walks the tree in pre-order and returns the node at the given flat position, counting
        /// collapsed children too; returns null when index is past the end.
        /// </summary>
        private BRITETIXTreeNode GetNodeAt(int index)
        {
            int cur = 0;
            foreach (BRITETIXTreeNode node in this.Nodes)
            {
                if (cur == index) return node;
                cur++;
                BRITETIXTreeNode ret = FindChild(node, index, ref cur);
                if (ret != null) return ret;
            }
            return null;
        }

        /// <summary>
        /// currentIndex is shared across the whole walk through ref, so the count carries on from
        /// one subtree into the next.
        /// </summary>
        private BRITETIXTreeNode FindChild(BRITETIXTreeNode node, int index, ref int currentIndex)
        {
            foreach (BRITETIXTreeNode childNode in node.Nodes)
            {
                if (currentIndex == index) return childNode;
                currentIndex++;
                BRITETIXTreeNode theNode = FindChild(childNode, index, ref currentIndex);
                if (theNode != null)
                    return theNode;
            }
            return null;
        }

        /// <summary>
        /// 重新绑定数据
        /// </summary>
        /// <remarks>用于数据表重新绑定后得到通知同步视图</remarks>
        public void ReBindRecords()
        {
            _state.Selected = true;
            _dataSource.Active();
            SaveState();
            BindRecords();
            RestoreState();
            _state.Selected = false;
        }

        private BRITETIXTreeNode FindTreeNode(IGSPRecord iBRITETIXRecord)
        {
            TreeNode find = null;
            if (HasRootNode)
            {
                find = FindTreeNode(Nodes[0] as BRITETIXTreeNode, iBRITETIXRecord);
            }
            else
            {
                foreach (TreeNode node in Nodes)
                {
                    find = FindTreeNode(node as BRITETIXTreeNode, iBRITETIXRecord);
                    if (find != null)
                        break;
                }
            }
            return find as BRITETIXTreeNode;
        }

        private BRITETIXTreeNode FindTreeNode(BRITETIXTreeNode parentNode, IGSPRecord iBRITETIXRecord)
        {
            if (parentNode.BRITETIXRecord == iBRITETIXRecord) return parentNode;
            foreach (TreeNode node in parentNode.Nodes)
            {
                BRITETIXTreeNode find= FindTreeNode(node as BRITETIXTreeNode, iBRITETIXRecord);
                if (find != null)
                    return find;
            }
            return null;
        }
        private void DoLogCommand(IGSPModel model, IGSPField field,  string oldVal, string newValue)
        {
            if (_autoFetchCommand)
            {
                _controlHandler.LogCommand();
            }
            else if (OnLogCommandEx != null)
            {
                IGSPCommand cmd = model.FetchCommand();
                if (cmd != null)
                    OnLogCommandEx(this, new BRITETIXLogCommandEventArgs(cmd, field, oldVal, newValue));
            }
        }

        private void DoQueryImageIndex(int nodeIndex, IGSPRecord record, ref int imageIndex, ref int selectedIndex)
        {
            if (null != OnQueryImageIndex)
            {
                BRITETIXQueryImageIndexEventArgs e = new BRITETIXQueryImageIndexEventArgs(record, nodeIndex, imageIndex, selectedIndex);
                OnQueryImageIndex(this, e);
                imageIndex = e.ImageIndex;
                selectedIndex = e.SelectedIndex;
            }
        }

        private void DoQueryHasChildren(int nodeIndex, IGSPRecord record, ref bool hasChildren)
        {
            if(null != OnQueryHasChildren)
            {
                BRITETIXQueryHasChildrenEventArgs e = new BRITETIXQueryHasChildrenEventArgs(record, nodeIndex);
                e.HasChildren = hasChildren;
                OnQueryHasChildren(nodeIndex, e);
                hasChildren = e.HasChildren;
            }
        }

        private void DoItemsQueryHasChildren()
        {
            if (OnQueryHasChildren == null)
                return;
            int index = 0;
            foreach (BRITETIXTreeNode node in this.Nodes)
            {
                QueryHasChildren(node, ref index);
            }
        }

        /// <summary>
        /// Each node's flat index is matched to RowNodes[index - rootCount]. A row asks handlers
        /// about children only when it is last or the next row is not exactly one DisplayLevel
        /// deeper, i.e. when it has no loaded children.
        /// </summary>
        private void QueryHasChildren(BRITETIXTreeNode node, ref int index)
        {
            bool hasChildren;
            int rootCount;
            if (_hasRootNode)
                rootCount = 1;
            else
                rootCount = 0;
            if (index >= rootCount)
            {
                // The last-row check comes first because of short-circuit evaluation; otherwise
                // RowNodes[index - rootCount + 1] would run off the end.
                if (index - rootCount == _dataSource.RowNodes.Count - 1 ||
                     _dataSource.RowNodes[index - rootCount].DisplayLevel != _dataSource.RowNodes[index - rootCount + 1].DisplayLevel - 1)
                {
                    hasChildren = false;
                    DoQueryHasChildren(index, (_dataSource.RowNodes[index - rootCount] as RowNode).RecordIntf, ref hasChildren);
                    node.HasChildren = hasChildren;
                }
            }
            // The index goes up for every node, the root included, so it stays in step with the
            // flat row order while recursing.
            index++;
            foreach (BRITETIXTreeNode subNode in node.Nodes)
            {
                QueryHasChildren(subNode, ref index);
            }
        }

        private void DoOnChange()
        {
            if (SelectedNode == null)
            {
                if (_state.Selected != null)
                    OnAfterSelect(new TreeViewEventArgs(SelectedNode));
            }
            else
            {
                if (_state.Selected == null || SelectedNode.BRITETIXRecord != _state.SelectedRecord)
                    OnAfterSelect(new TreeViewEventArgs(SelectedNode));
            }

        }

        private void DoSetNeedRebuild()
        {
            _needRebuild = true;
        }
        #endregion
        #region ==========TreeView========
        /// <summary>
        /// Maps a node to the first row that shows its record; null for the root node, which
        /// shows no record.
        /// </summary>
        private RowNode FindRowNode(TreeNode node)
        {
            RowNode rn;
            IList<int> rows = _dataSource.RowNodes.FindRows((node as BRITETIXTreeNode).BRITETIXRecord);
            if (rows.Count == 0)
                rn = null;
            else
            {
                rn = _dataSource.RowNodes[rows[0]];
            }
            return rn;
        }


        private IGSPField FindField(TreeNode node)
        {

            RowNode rn = FindRowNode(node);
            IGSPField field;
            // The display expression picked is the one at the same position as the row's view
            // node; only field expressions give an editable field, and the first variable code
            // names it.
            if (rn == null || !DisplayExprList[DataSource.ViewNodes.IndexOf(rn.ViewNode)].IsField)
                field = null;
            else
            {
                field = (node as BRITETIXTreeNode).BRITETIXRecord.FindField(((BRITETIXTreeViewDisplayExprItem)DisplayExprList[_dataSource.ViewNodes.IndexOf(rn.ViewNode)]).VarInfos[0].VarCode);
            }
            return field;
        }

        /// <summary>
        /// Climbs to the nearest ancestor above the given level. For a node at level 3 and level 1
        /// it returns the level 0 ancestor; it returns null when the node is already above the
        /// level or the climb runs past the top.
        /// </summary>
        private TreeNode GetParentNode(TreeNode node, int level)
        {
            if (node.Level < level)
                return null;
            while (node != null && node.Level >= level)
            {
                node = node.Parent;
            }
            return node;
        }

        /// <summary>
        /// 移动节点的位置。由用户拖放开始。
        /// </summary>
        /// <param name="node"></param>
        /// <param name="direction"></param>
        public void MoveUpDownNode(TreeNode node, BRITETIXTreeNodeMoveDirection direction)
        {
            TreeNode parent = node.Parent;
            int index = -1; TreeNodeCollection list = null;
            if (parent == null)
            {
                list = this.Nodes;
            }
            else
            {
                list = parent.Nodes;
            }
            index = list.IndexOf(node);
            int nextIndex = index + (int)direction;
            if (nextIndex < 0 || nextIndex >= list.Count) return;
            list.RemoveAt(index);
            list.Insert(index + (int)direction, node);
            // Selecting the moved node goes through OnAfterSelect, which makes its record current
            // before the table move.
            SelectedNode = node as BRITETIXTreeNode;
            RowNode rn = FindRowNode(node);
            int viewIndex = _dataSource.ViewNodes.IndexOf(rn.ViewNode);
            IGSPRecord rd = (node as BRITETIXTreeNode).BRITETIXRecord;
            // Both positions are record numbers in the row's own table, so the swap partner is the
            // record next to it by RecNo, not necessarily its tree sibling.
            _dataSource.ViewNodes[viewIndex].TableIntf.Move(rd.RecNo, rd.RecNo + (int)direction);
            // Passing null field and values logs the move as a command on the table's model with
            // no field change.
            DoLogCommand(_dataSource.ViewNodes[viewIndex].TableIntf.Model, null, null, null);
        }

        /// <summary>
        /// 按照级别展开树节点
        /// </summary>
        /// <param name="level">展开到指定级别，级别为根节点的子级别</param>
        public void ExpandToLevel(int level)
        {
            if (HasRootNode)
            {
                this.Nodes[0].Expand();
            }
            else
            {
                // The level goes through a Message so the same code as the CM.EXPAND handler runs;
                // WParam holds the deepest level kept open.
                Message msg = new Message();
                msg.WParam = new IntPtr(level);
                GMExpand(msg);
            }
        }

        /// <summary>
        /// Opens nodes above maxLevel and closes those at or below it; -1 means no limit, so the
        /// whole subtree opens.
        /// </summary>
        private void ExpandNode(TreeNode nd, int maxLevel)
        {
            if (maxLevel == -1)
                maxLevel = int.MaxValue;
            if (nd.Level >= maxLevel)
            {
                nd.Collapse();
                return;
            }
            nd.Expand();
            foreach (TreeNode subNode in nd.Nodes)
            {
                ExpandNode(subNode, maxLevel);
            }
        }

        /// <summary>
        /// Only nodes at or below maxLevel are closed; the levels above are left as they are.
        /// </summary>
        private void CollapseNode(TreeNode nd, int maxLevel)
        {
            if (nd.Level >= maxLevel)
            {
                nd.Collapse();
                return;
            }
            foreach (TreeNode subNode in nd.Nodes)
            {
                CollapseNode(subNode, maxLevel);
            }
        }
        private void GMCollapse(Message msg)
        {
            BeginUpdate();
            try
            {
                int level = msg.WParam.ToInt32();
                foreach (TreeNode node in Nodes)
                {
                    this.CollapseNode(node, level);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        private void GMCollapseAll()
        {
            BeginUpdate();
            try
            {
                CollapseAll();
            }
            finally
            {
                EndUpdate();
            }
        }

        private void GMExpand(Message msg)
        {
            BeginUpdate();
            try
            {
                int level = msg.WParam.ToInt32();
                foreach (TreeNode node in Nodes)
                {
                    this.ExpandNode(node, level);
                }
            }
            finally
            {
                EndUpdate();
            }

        }

        /// <summary>
        /// The first ExpandAll and EndUpdate pair runs outside try on purpose, as the comment above
        /// says, and the second pair in try/finally is what guarantees the lock is released.
        /// </summary>
        private void GMExpandAll()
        {   //考虑到bug产生的原因不明，这里解释一下。ExpandAll前做了BeginUpdate，但后面不代EndUpdate.
            //而是在新作一个BeginUpdate后面代EndUpdate。这样做虽然动作多了点，但是可以排除掉keyup事件处理
            //里面异常时未执行到的EndUpdate的情况。
            BeginUpdate();
            ExpandAll();
            EndUpdate();
            BeginUpdate();
            try
            {
                ExpandAll();
                
            }
            finally
            {
                EndUpdate();
            }
        }

        private void GMFirst()
        {
            if (Nodes.Count > 0)
            {
                SelectedNode = Nodes[0] as BRITETIXTreeNode;
            }
        }

        /// <summary>
        /// 获取与该节点同层的最后一个节点下的最后一个节点（传入第一个顶层节点即得整棵树的最后一个节点）
        /// </summary>
        /// <param name="parent">起始节点参数</param>
        /// <returns></returns>
        public TreeNode GetLastNode(TreeNode parent)
        {
            TreeNode last = null,temp=null;
            if (Nodes.Count > 0)
            {
               temp = parent;
               for(last= temp.NextNode; last != null; last = temp.NextNode)
               {
                   temp = last;
               }
               for (last= temp.LastNode; last != null; last = temp.LastNode)
               {
                   temp = last;
               }
            }
            else
            {
                temp = null;
            }
            return temp;
        }

        private void GMLast()
        {
            if (Nodes.Count > 0)
            {
                SelectedNode = GetLastNode(Nodes[0]) as BRITETIXTreeNode;
            }
        }

        private void GMNext()
        {
            if (SelectedNode == null)
                return;
            TreeNode next = SelectedNode.NextNode;
            if (next != null)
                SelectedNode = next as BRITETIXTreeNode;
        }

        private void GMPrev()
        {
            if (SelectedNode == null)
                return;

            TreeNode prev = SelectedNode.PrevNode;
            if (prev != null)
                SelectedNode = prev as BRITETIXTreeNode;
        }

        private void GMQueryCollapse(ref Message msg)
        {
            if (SelectedNode != null && SelectedNode.FirstNode != null)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = new IntPtr(0);
            }
        }

        private void GMQueryCollapseAll(ref Message msg)
        {
            msg.Result = new IntPtr(1);
        }

        private void GMQueryExpand(ref Message msg)
        {
            if (SelectedNode != null && SelectedNode.FirstNode != null)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = new IntPtr(0);
            }
        }

        private void GMQueryExpandAll(ref Message msg)
        {
            msg.Result = new IntPtr(1);
        }

        private void GMQueryFirst(ref Message msg)
        {
            // Set to 1 while the selection is anywhere other than the first node, i.e. moving to
            // the first node would change something.
            if (Nodes.Count > 0 && !Nodes[0].IsSelected)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = IntPtr.Zero;
            }
        }

        private void GMQueryLast(ref Message msg)
        {
            // Set to 1 while the selection is anywhere other than the final node, i.e. moving to
            // the last node would change something.
            if (Nodes.Count > 0 && GetLastNode(Nodes[0]) != SelectedNode)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = new IntPtr(0);
            }
        }

        private void GMQueryNext(ref Message msg)
        {
            if (SelectedNode != null && SelectedNode.NextNode != null)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = new IntPtr(0);
            }
        }

        private void GMQueryPrev(ref Message msg)
        {
            // Result is only set when a previous sibling exists; otherwise it keeps whatever value
            // it came in with.
            if (SelectedNode != null && SelectedNode.PrevNode != null)
            {
                msg.Result = new IntPtr(1);
            }
        }

        private void GMQuerySelectAll(ref Message msg)
        {
            if (CheckBoxes)
            {
                msg.Result = new IntPtr(1);
            }
            else
            {
                msg.Result = new IntPtr(0);
            }
        }

        private void SelectNode(BRITETIXTreeNode node)
        {
            node.Checked = true;
            foreach (BRITETIXTreeNode childNode in node.Nodes)
            {
                SelectNode(childNode);
            }
        }

        private void GMSelectAll()
        {
            if (CheckBoxes)
            {
                foreach (BRITETIXTreeNode node in Nodes)
                {
                    this.SelectNode(node);
                }
            }
        }

        /// <summary>
        /// 窗体消息标准处理
        /// </summary>
        /// <param name="message"></param>
        protected override void WndProc(ref Message message)
        {
            switch (message.Msg)
            {
                // Background erase is skipped completely and the base handler is never called for
                // it.
                case (int)CM.ERASEBKGND:
                    return;
                // The custom CM messages are answered here and not passed on to the native
                // control; query messages report through Result whether that command can run now.
                case (int)CM.FIRST:
                    GMFirst();
                    return;
                case (int)CM.PRIOR:
                    GMPrev();
                    return;
                case (int)CM.NEXT:
                    GMNext();
                    return;
                case (int)CM.LAST:
                    GMLast();
                    return;
                case (int)CM.SELECTALL:
                    GMSelectAll();
                    return;
                case (int)CM.EXPAND:
                    GMExpand(message);
                    return;
                case (int)CM.COLLAPSE:
                    GMCollapse(message);
                    return;
                case (int)CM.EXPANDALL:
                    GMExpandAll();
                    return;
                case (int)CM.COLLAPSEALL:
                    GMCollapseAll();
                    return;
                case (int)CM.QUERY_FIRST:
                    GMQueryFirst(ref message);
                    return;
                case (int)CM.QUERY_PRIOR:
                    GMQueryPrev(ref message);
                    return;
                case (int)CM.QUERY_NEXT:
                    GMQueryNext(ref message);
                    return;
                case (int)CM.QUERY_LAST:
                    GMQueryLast(ref message);
                    return;
                case (int)CM.QUERY_SELECTALL:
                    GMQuerySelectAll(ref message);
                    return;
                case (int)CM.QUERY_EXPAND:
                    GMQueryExpand(ref message);
                    return;
                case (int)CM.QUERY_COLLAPSE:
                    GMQueryCollapse(ref message);
                    return;
                case (int)CM.QUERY_EXPANDALL:
                    GMQueryExpandAll(ref message);
                    return;
                case (int)CM.QUERY_COLLAPSEALL:
                    GMQueryCollapseAll(ref message);
                    return;
            }
            base.WndProc(ref message);
        }

        /// <summary>
        /// 执行鼠标点击事件
        /// </summary>
        /// <param name="e">鼠标事件参数</param>
        public void PerformNodeClick(TreeNodeMouseClickEventArgs e)
        {
            OnNodeMouseClick(e);
        }
        private void BindView()
        {
            // Does nothing until both the wrapper and its inner data source are set, which leaves
            // the tree unchanged.
            if (_dataSource==null||_dataSource.DataSource == null)
                return;
            _dataSource.Active();
            _displayExprList.Compile(_dataSource);
            // The observer is attached only once per bind; UnBind clears the flag so the next bind
            // attaches again.
            if (!_dataSourceAttached)
            {
                ((IGSPSubject)_dataSource.DataSource).AttachObserver(this);
                _dataSourceAttached = true;
            }
            // The state is saved before the nodes are rebuilt so BindRecords can restore expand,
            // check and selection onto the new nodes by record.
            SaveState();
            //触发重绑
            BindRecords();
            _controlHandler.DataSource = _dataSource;
            if (OnAfterBindView != null)
                OnAfterBindView(this, EventArgs.Empty);
        }
        private void BindRecords()
        {
            _inBinding = true;
            try
            {
                BeginUpdate();
                ClearNodes();
                int parentLevel;
                int imageIndex, selectedIndex;
                int nodecountadd;
                TreeNode parentNode;
                if (HasRootNode)
                {
                    parentNode = new BRITETIXTreeNode(this, this.RootNodeName);
                    this.Nodes.Add(parentNode);
                    imageIndex = ImageIndex;
                    selectedIndex = SelectedImageIndex;
                    DoQueryImageIndex(0, null, ref imageIndex, ref selectedIndex);
                    parentNode.ImageIndex = imageIndex;
                    parentNode.SelectedImageIndex = selectedIndex;
                    // With a root node the real rows hang one level below it, so the start level
                    // is -1 and the image index passed to handlers is shifted by -1 through
                    // nodecountadd.
                    parentLevel = -1;
                    nodecountadd = -1;
                }
                else
                {
                    parentNode = null;
                    parentLevel = 0;
                    nodecountadd = 0;
                }
                for (int i = 0; i < DataSource.RowNodes.Count; i++)
                {
                    RowNode rd = _dataSource.RowNodes[i];
                    BRITETIXTreeNode node = new BRITETIXTreeNode(this);
                    node.BRITETIXRecord = rd.RecordIntf;
                    node.BuildTrigger(DisplayExprList[DataSource.ViewNodes.IndexOf(rd.ViewNode)]);
                    // Rows arrive flattened in display order. parentNode is the node added last
                    // and parentLevel its level, so each row is a sibling (same level), a child
                    // (deeper level) or climbs back up through GetParentNode (shallower level).
                    if (parentLevel == rd.DisplayLevel)//类型:同级节点
                    {
                        if (parentNode == null || parentNode.Parent == null)
                            Nodes.Add(node);
                        else
                            parentNode.Parent.Nodes.Add(node);
                    }
                    else if (parentLevel < rd.DisplayLevel)//类型:下级节点
                    {
                        if (parentNode == null)
                            Nodes.Add(node);
                        else
                            parentNode.Nodes.Add(node);
                    }
                    else//类型:上级节点
                    {
                        // With a root node every tree level is one deeper than DisplayLevel, so
                        // the search climbs to DisplayLevel + 1. For DisplayLevel 0 it stops at
                        // level 0, the root, and the row is added under it.
                        if (_hasRootNode)
                            parentNode = GetParentNode(parentNode, rd.DisplayLevel + 1);
                        else
                            parentNode = GetParentNode(parentNode, rd.DisplayLevel);
                        if (parentNode != null)
                            parentNode.Nodes.Add(node);
                        else
                            Nodes.Add(node);
                    }
                    parentNode = node;
                    imageIndex = parentNode.ImageIndex;
                    selectedIndex = parentNode.SelectedImageIndex;
                    // The event index is the row's position in the tree's flat order: with a root
                    // node row i sits at node index i, and the event gets i - 1.
                    DoQueryImageIndex(i + nodecountadd, rd.RecordIntf, ref imageIndex, ref selectedIndex);
                    parentNode.ImageIndex = imageIndex;
                    parentNode.SelectedImageIndex = selectedIndex;
                    // parentLevel takes rd.Level while the comparisons above use rd.DisplayLevel,
                    // so sibling, child and climb decisions rely on the two agreeing for each row.
                    parentLevel = rd.Level;
                }
            }
            finally
            {
                // These steps sit in finally so the redraw lock taken by BeginUpdate is always
                // released and _inBinding is always cleared, even when building a node throws part
                // way through.
                RestoreState();
                DoItemsQueryHasChildren();
                EndUpdate();
                // SyncCursor runs after EndUpdate so the selection is set on a painted tree; it
                // returns early while _updateCount is above zero, so a bind that runs inside a
                // data source rebuild leaves the cursor unsynced until the matching end.
                SyncCursor();
                // _inBinding is cleared before DoOnChange so the OnAfterSelect it raises is not
                // swallowed by the binding guard and does reach the data source.
                _inBinding = false;
                DoOnChange();
            }
        }

        /// <summary>
        /// Releases children first, depth first, then the node itself; nodes that are not
        /// BRITETIXTreeNode are skipped.
        /// </summary>
        private void DisposeNode(BRITETIXTreeNode tn)
        {
            for (int i = 0; i < tn.Nodes.Count; i++)
            {
                TreeNode n = tn.Nodes[i];
                if (n is BRITETIXTreeNode)
                    DisposeNode(n as BRITETIXTreeNode);
            }
            tn.Dispose();
        }
        private void ClearNodes()
        {
            for (int i = 0; i < Nodes.Count; i++)
            {
                TreeNode n = Nodes[i];
                if (n is BRITETIXTreeNode)
                    DisposeNode(n as BRITETIXTreeNode);
            }
            Nodes.Clear();
        }

        private void UnBind()
        {
            // The observer is detached before the nodes go so no data source notice arrives while
            // the tree is half torn down.
            if (_dataSource != null && _dataSourceAttached)
            {
                ((IGSPSubject)_dataSource.DataSource).DetachObserver(this);
                _dataSourceAttached = false;
            }
            _inUnBinding = true;
            try
            {
                BeginUpdate();
                ClearNodes();
            }
            finally
            {
                EndUpdate();
                _inUnBinding = false;
            }
        }

        /// <summary>
        /// 触发错做控件之前事件
        /// </summary>
        /// <param name="e">树视图控件错做事件参数</param>
        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            // Children are built on demand only for a node marked HasChildren that has none loaded
            // yet; a handler asking for ReBuild reloads every record with state kept.
            if (!e.Cancel && ((BRITETIXTreeNode)e.Node).HasChildren && e.Node.FirstNode == null)
            {
                if (OnBuildChildren != null)
                {
                    BRITETIXBuildChildEventArgs args = new BRITETIXBuildChildEventArgs(((BRITETIXTreeNode)e.Node).BRITETIXRecord, e.Node.Index, false);
                    OnBuildChildren(this, args);
                    if (args.ReBuild)
                        ReBindRecords();
                }
            }
        }

        /// <summary>
        /// 执行标签编辑后保存数据变化
        /// </summary>
        /// <param name="e"></param>
        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            // A null Label means the text was left unchanged and a matching label means no edit,
            // so neither writes to the field or logs anything.
            if (e.CancelEdit || e.Label == null ||
                String.Compare(e.Label, e.Node.Text) == 0)
                return;
            e.Node.Text = e.Label;
            string oldValue = null;
            IGSPField g = FindField(e.Node);
            // Calculated fields store the edit as their expression and other fields as their
            // value; the old text goes into the logged command.
            if (g.FieldKind == TGSPFieldKind.fkCalc)
            {
                oldValue = g.Expression;
                g.Expression = e.Label;
            }
            else
            {
                oldValue = g.AsString;
                g.AsString = e.Label;
            }
            if (g.Record.Table.Model != null)
                DoLogCommand(g.Record.Table.Model, g , oldValue, e.Label);
        }

        /// <summary>
        /// 标签编辑的时候对是否允许编辑的判断
        /// </summary>
        /// <param name="e">导航事件参数</param>
        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            IGSPField g = FindField(e.Node);
            // Editing is allowed only on nodes tied to a writable field through a field display
            // expression.
            e.CancelEdit = g == null || g.Readonly;
            base.OnBeforeLabelEdit(e);
        }

        /// <summary>
        /// 节点改变之前，判断是否可以移动
        /// </summary>
        /// <param name="e"></param>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Moves made by the control itself, during binding, unbinding or restoring state, skip
            // the data source check and the base event.
            if (_inBinding || _inUnBinding||_inRestoreState)
                return;
            if (e.Node != null)
            {
                try
                {
                    if (!_inSyncCursor && DataSource != null)
                        e.Cancel = !_dataSource.DataSource.CanMoveTo(((BRITETIXTreeNode)e.Node).BRITETIXRecord);
                }
                catch (Exception ex)
                {
                    // When CanMoveTo throws, the message is shown and the move is refused instead
                    // of passing the exception up.
                    MsgBox.PromptDlg(ex.Message);
                    e.Cancel = true;
                    return;
                }
            }
            base.OnBeforeSelect(e);
        }

        /// <summary>
        /// 节点改变之后，触发数据源的光标改变
        /// </summary>
        /// <param name="e">树型事件参数</param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            if (_inBinding || _inUnBinding||_inRestoreState)
                return;
            if (_dataSource != null && this._dataSourceAttached)
            {
                // Marked as syncing so the cursor-change notice this sets off does not reselect a
                // node in SyncCursor.
                _inSyncCursor = true;
                try
                {
                    if (e.Node == null)
                        _dataSource.CurrentRecord = null;
                    else
                        _dataSource.CurrentRecord = ((BRITETIXTreeNode)e.Node).BRITETIXRecord;
                }
                finally
                {
                    _inSyncCursor = false;
                }
            }
            base.OnAfterSelect(e);
        }

        private void AttachDataSourceEvents()
        {
            if (DataSource != null)
            {
                DataSource.BeforeRebuild += new EventHandler<CancelEventArgs>(OnDataSourceBeforeRebuild);
                DataSource.AfterRebuild += new EventHandler(OnDataSourceAfterRebuild);
                DataSource.BeforeDeactive += new EventHandler<CancelEventArgs>(OnDataSourceBeforeDeactive);
                DataSource.BeforeDispose += new EventHandler(OnDataSourceBeforeDispose);
            }
        }

        private void DetachDataSourceEvents()
        {
            if (DataSource != null)
            {
                DataSource.BeforeRebuild -= new EventHandler<CancelEventArgs>(OnDataSourceBeforeRebuild);
                DataSource.AfterRebuild -= new EventHandler(OnDataSourceAfterRebuild);
                DataSource.BeforeDeactive -= new EventHandler<CancelEventArgs>(OnDataSourceBeforeDeactive);
                DataSource.BeforeDispose -= new EventHandler(OnDataSourceBeforeDispose);
            }
        }

        private void OnDataSourceBeforeDispose(object sender, EventArgs e)
        {
            this.DataSource = null;
        }

        private void OnDataSourceBeforeDeactive(object sender, CancelEventArgs e)
        {
            this.Deactive();
        }

        /// <summary>
        /// Rebuild notices may nest; the tree rebuilds only when the last AfterRebuild matches the
        /// first BeforeRebuild.
        /// </summary>
        private void OnDataSourceAfterRebuild(object sender, EventArgs e)
        {
            _updateCount--;
            if (_updateCount == 0)
                Rebuild();
        }

        private void OnDataSourceBeforeRebuild(object sender, CancelEventArgs e)
        {
            _updateCount++;
        }
        #endregion
        #region IGSPControl 成员

        void IGSPControl.SetEnableState(bool value)
        {
            this.Enabled = value;
        }

        void IGSPControl.SetVisibleState(bool value)
        {
            this.Visible = value;
        }

        void IGSPControl.SetReadOnlyState(bool value)
        {
            LabelEdit = !value;
        }

        void IGSPControl.SetDisplayText(string value)
        {
        }

        void IGSPControl.OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {


        }

        void IGSPControl.OnAfterRecordChange(IGSPRecord record)
        {

        }

        /// <summary>
        /// 获取或设置只读性
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Readonly
        {
            get { return !LabelEdit; }
            set { LabelEdit = !value; }
        }
        #endregion
        #region 状态缓存-非公共方法
        /// <summary>
        /// Besides the selected record, a fallback record is kept: next sibling, then previous,
        /// then parent, used if the selected record is gone after a reload.
        /// </summary>
        private void SaveState()
        {
            TreeNode newSelected = null;
            _state.Clear();
            _state.Selected = SelectedNode;
            if (SelectedNode != null)
            {
                _state.SelectedRecord = SelectedNode.BRITETIXRecord;
                newSelected = SelectedNode.NextNode;
                if (newSelected == null)
                    newSelected = SelectedNode.PrevNode;
                if (newSelected == null)
                    newSelected = SelectedNode.Parent;
                if (newSelected != null)
                    _state.NextSelectedRecord = (newSelected as BRITETIXTreeNode).BRITETIXRecord;
            }
            foreach (BRITETIXTreeNode node in Nodes)
            {
                SaveState(node);
            }
        }

        private void SaveState(BRITETIXTreeNode oNode)
        {
            // Nodes are keyed by their record; the root node has no record and uses CRootNameKey
            // instead.
            object key;
            if (oNode.BRITETIXRecord == null)
                key = CRootNameKey;
            else
                key = oNode.BRITETIXRecord;
            // Mark bits: 1 expanded, 2 checked; so an expanded, checked node stores 3.
            int markValue = 0;
            if (oNode.IsExpanded)
                markValue += CExpandMark;
            if (oNode.Checked)
                markValue += CCheckedMark;

            if (!_state.ExpandMarks.ContainsKey(key))
            {
                _state.ExpandMarks.Add(key, markValue);
            }
            else
            {
                _state.ExpandMarks[key] = markValue;
            }
            foreach (BRITETIXTreeNode node in oNode.Nodes)
            {
                SaveState(node);
            }
        }
        private void RestoreState()
        {
            BeginUpdate();
            try
            {
                // The flag is set inside try so SelectedNode changes here reach neither the data
                // source nor CanMoveTo.
                _inRestoreState = true;
                foreach (BRITETIXTreeNode node in Nodes)
                {
                    RestoreState(node);
                }
            }
            finally
            {
                EndUpdate();
                _inRestoreState = false;
            }
            if (OnAfterRestoreState != null)
                OnAfterRestoreState(this, EventArgs.Empty);
        }

        private void RestoreState(BRITETIXTreeNode oNode)
        {
            object key = null;
            if (oNode.BRITETIXRecord == null)
                key = CRootNameKey;
            else
                key = oNode.BRITETIXRecord;

            // Comparing by record reference, a root node (null record) is selected when
            // SelectedRecord is also null.
            if (_state.SelectedRecord == oNode.BRITETIXRecord)
            {
                SelectedNode = oNode;
            }
            if (_state.ExpandMarks.ContainsKey(key))
            {
                int markValue = _state.ExpandMarks[key];
                if ((markValue & CExpandMark) == CExpandMark)
                {
                    oNode.Expand();
                }
                else
                {
                    oNode.Collapse(true);
                }
                if ((markValue & CCheckedMark) == CCheckedMark)
                {
                    oNode.Checked = true;
                }
                else
                {
                    oNode.Checked = false;
                }
            }
            else
            {
                // Nodes with no saved state expand when DefultExpanded is set; otherwise only
                // top-level nodes open and the rest collapse along with their subtrees.
                if (_defultExpanded)
                {
                    oNode.Expand();
                }
                else
                    if (oNode.Parent == null)
                        oNode.Expand();
                    else
                        oNode.Collapse(true);
                oNode.Checked = false;
            }
            foreach (BRITETIXTreeNode node in oNode.Nodes)
            {
                RestoreState(node);
            }
        }
        #endregion
        #region IGSPViewObserver 成员

        /// <summary>
        /// Insert, delete and move all turn into a full rebuild through one begin and end pair, so
        /// the reload happens in OnEndUpdate once the count is back to zero.
        /// </summary>
        void IGSPViewObserver.OnInsertRecord(IGSPView view, int index)
        {
            ((IGSPViewObserver)this).OnBeginUpdate();
            ((IGSPViewObserver)this).OnRebuild(null);
            ((IGSPViewObserver)this).OnEndUpdate();
        }

        void IGSPViewObserver.OnDeleteRecord(IGSPView view, IGSPRecord record)
        {
            ((IGSPViewObserver)this).OnBeginUpdate();
            ((IGSPViewObserver)this).OnRebuild(null);
            ((IGSPViewObserver)this).OnEndUpdate();
        }

        void IGSPViewObserver.OnMoveRecord(IGSPView view, int fromIndex, int toIndex)
        {
            ((IGSPViewObserver)this).OnBeginUpdate();
            ((IGSPViewObserver)this).OnRebuild(null);
            ((IGSPViewObserver)this).OnEndUpdate();
        }
        /// <summary>
        /// 字段变化不做处理
        /// </summary>
        /// <param name="view">BRITETIX View</param>
        /// <param name="field">BRITETIX 字段</param>
        void IGSPViewObserver.OnUpdateField(IGSPView view, IGSPField field)
        {

        }

        void IGSPViewObserver.OnRebuild(IGSPView view)
        {
            DoSetNeedRebuild();
        }

        void IGSPViewObserver.OnException(Exception excpt)
        {

        }

        void IGSPViewObserver.OnBeginUpdate()
        {
            _updateCount++;
        }

        /// <summary>
        /// Rebuild work waits until the outermost end. A handle is created first because rebinding
        /// and selection need the native tree; with no pending rebuild only the cursor is synced.
        /// </summary>
        void IGSPViewObserver.OnEndUpdate()
        {
            this._updateCount--;
            if (this._updateCount == 0)
            {
                if (this._needRebuild)
                {
                    this._needRebuild = false;
                    if (!IsHandleCreated) CreateHandle();
                    ReBindRecords();
                }
                else
                {
                    SyncCursor();
                }
            }
        }


        /////////////////////////////EndUpdate() 后不能再调用refresh()进行整体刷新，否则就是死锁的情况 
        ////////////////////////////因为整体刷新会导致此控件down的窗口执行SyncCursor()进行光标同步化
        ////////////////////////////但此时正在调用的Rebuild()方法还没有执行完毕，所以此控件正因光标的同步化而
        ////////////////////////////调用的Rebuild()方法无法执行。所以死锁！ 
        #endregion
        #region IGSPRuleMatcher 成员

        /// <summary>
        /// 获取数据源
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPDataSource IGSPRuleMatcher.DataSource
        {
            get { return DataSource == null ? null : DataSource.DataSource; }
        }

        bool IGSPRuleMatcher.MatchRejectDeleteRule(int row, int isTree)
        {
            return false;
        }

        bool IGSPRuleMatcher.MatchRejectInsertRule(IGSPView view, int row, int before, int isTree, int level)
        {
            return false;
        }

        bool IGSPRuleMatcher.MatchRejectInsertChildRule(IGSPView view, int row, int before, int isTree)
        {
            return false;
        }

        bool IGSPRuleMatcher.MatchRejectMoveRule(int row, int isTree, int moveUp, int includeChild)
        {
            return false;
        }

        bool IGSPRuleMatcher.MatchRejectLevelRule(int row, int isTree, int levelUp, int fixPos)
        {
            return false;
        }

        #endregion

        #region IGSPDataSourceObserver 成员

        void IGSPDataSourceObserver.OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        void IGSPDataSourceObserver.OnAfterRecordChange(IGSPRecord record)
        {
        }

        void IGSPDataSourceObserver.OnAfterCursorChange(int cursor)
        {
            SyncCursor();
        }

        #endregion

        #region IGSPDisplayExprOwner 成员

        void IGSPDisplayExprOwner.OnDisplayExprChanged(BRITETIXDisplayExprItem item)
        {
            if (Actived)
            {
                BindView();
            }
        }
        #endregion

        #region IGSPComponentStateSetter 成员

        /// <summary>
        /// Property names are matched without case; Readonly turns label editing off or on.
        /// </summary>
        void IGSPComponentStateSetter.SetState(string propertyName, bool value)
        {
            if (String.Compare(propertyName, "Enabled", true) == 0)
                this.Enabled = value;
            else if (String.Compare(propertyName, "Visible", true) == 0)
                this.Visible = value;
            else if (String.Compare(propertyName, "Readonly", true) == 0)
                this.LabelEdit = !value;
        }
        #endregion

        #region IGSPComponent 成员

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        IGSPComponent IGSPComponent.Owner
        {
            // With no owner set, the nearest parent control that is an IGSPComponent is used; the
            // control never reports itself as its own owner.
            get
            {
                IGSPComponent Owner = _owner;
                if (Owner == null && this.Parent != null)
                {
                    Control parent = this.Parent;
                    Owner = parent as IGSPComponent;

                    while (Owner == null && parent != null)
                    {
                        parent = parent.Parent;
                        Owner = parent as IGSPComponent;
                    }
                }
                return Owner == this ? null : Owner;
            }
            set
            {
                // Changing owner moves this control from the old owner's Childs to the new one's,
                // so it sits in only one collection at a time.
                if (value == _owner) return;
                if (_owner != null)
                    (_owner as IGSPComponent).Childs.Remove(this);
                if (value != null)
                    (value as IGSPComponent).Childs.Add(this);
                _owner = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        BRITETIXComponentCollection IGSPComponent.Childs
        {
            get
            {
                if (_childs == null)
                    _childs = new BRITETIXComponentCollection(this);
                return _childs;
            }
        }
        #endregion

        #region IComponent 成员

        [Browsable(true)]
        [Category("BRITETIX"), Description("获取或设置激活状态：仅用于设计时"),
        DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ActiveState
        {
            get
            {
                return Actived;
            }
            set
            {
                if (value)
                    Active();
                else
                    Deactive();
            }
        }

        #endregion

        #region IGSPComponent 成员

        /// <summary>
        /// 激活
        /// </summary>
        public void Active()
        {
            // Throws when no data source is set; activating twice does nothing, and _actived is
            // set only after binding works.
            if (_actived) return;
            if (DataSource == null)
            {
                throw new BRITETIXComponentException(this, string.Format("{0}的数据源没有设置!", this.Name), -1);
            }
            DataSource.Active();//激活绑定的数据源
            BindView();
            _actived = true;
        }

        /// <summary>
        /// 释放
        /// </summary>
        public void Deactive()
        {
            if (!_actived) return;
            UnBind();
            _actived = false;
        }

        /// <summary>
        /// 重新绑定显示值
        /// </summary>
        public void Rebuild()
        {
            // Rebuild does nothing until activated, so property setters may call it freely before
            // activation.
            if (!Actived) return;
            BindView();
        }

        /// <summary>
        /// 鼠标点击事件触发
        /// </summary>
        /// <param name="e">鼠标事件参数</param>
        protected override void OnMouseClick(MouseEventArgs e)
        {

            if (e.Button == MouseButtons.Right)
            {
                // The node under the point is looked up but not kept or selected.
                GetNodeAt(e.Location);
            }
            base.OnMouseClick(e);
        }
        #endregion
        /// <summary>
        /// 获取选择节点列表
        /// </summary>
        /// <returns></returns>
        public IGSPRecordList GetSelectedRecords()
        {
            IGSPRecordList list = BRITETIXEngine.Instance().CreateRecordList();
            foreach (BRITETIXTreeNode node in Nodes)
            {
                AppendSelectedRecords(node, list);
            }
            return list;
        }

        private void AppendSelectedRecords(BRITETIXTreeNode item, IGSPRecordList list)
        {
            // With check boxes the checked nodes count as selected, otherwise the single selected
            // node; the root node, which has no record, is never added.
            if (item.BRITETIXRecord != null)
                if (CheckBoxes && item.Checked ||
                    (!CheckBoxes && item.IsSelected))
                    list.Add(item.BRITETIXRecord);
            foreach (BRITETIXTreeNode node in item.Nodes)
                AppendSelectedRecords(node, list);
        }

        #region IGSPComponent 成员


        string IGSPComponent.Name
        {
            get { return this.Name; }
        }

        #endregion
}
}
