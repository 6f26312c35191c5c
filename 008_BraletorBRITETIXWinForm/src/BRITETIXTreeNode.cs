using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Messages GSPDBTreeView answers in WndProc: the navigation and expand commands, and a query
    /// for each that reports in Result whether it can run. ERASEBKGND is the system message.
    /// </summary>
    public enum CM
    {
        ERASEBKGND = 0x0014,
        FIRST = 0x0400 + 1,
        PRIOR,
        NEXT,
        LAST,
        SELECTALL,
        EXPAND,
        COLLAPSE,
        EXPANDALL,
        COLLAPSEALL,
        QUERY_FIRST,
        QUERY_PRIOR,
        QUERY_NEXT,
        QUERY_LAST,
        QUERY_SELECTALL,
        QUERY_EXPAND,
        QUERY_COLLAPSE,
        QUERY_EXPANDALL,
        QUERY_COLLAPSEALL
    }

    /// <summary>
    /// A tree node that shows one record. Its text and image indexes come from the display
    /// expressions of the record's view and follow the record through triggers.
    /// </summary>
    public class BRITETIXTreeNode : TreeNode, IDisposable
    {
        private List<BRITETIXTreeViewMacroTrigger> _triggers = new List<BRITETIXTreeViewMacroTrigger>();

        public BRITETIXTreeNode(GSPDBTreeView tree)
        {
            this.Tree = tree;
        }

        public BRITETIXTreeNode(GSPDBTreeView tree, string text)
            : base(text)
        {
            this.Tree = tree;
        }

        public GSPDBTreeView Tree { get; private set; }

        public IGSPRecord BRITETIXRecord { get; set; }

        /// <summary>
        /// Set when the node has children that are not loaded yet.
        /// </summary>
        public bool HasChildren { get; set; }

        /// <summary>
        /// Builds the caption and image index triggers of the item's expressions on the record.
        /// A node without a record, or an empty expression, gets no trigger.
        /// </summary>
        public void BuildTrigger(BRITETIXDisplayExprItem item)
        {
            FreeTriggers();
            if (BRITETIXRecord == null || item == null)
                return;
            AddTrigger(item.DisplayExpr, BRITETIXViewNodeMacroTriggerKind.gvnmtkCaption);
            BRITETIXTreeViewDisplayExprItem treeItem = item as BRITETIXTreeViewDisplayExprItem;
            if (treeItem != null)
            {
                AddTrigger(treeItem.ImageIndexExpr, BRITETIXViewNodeMacroTriggerKind.gvnmtkImageIndex);
                AddTrigger(treeItem.SelectedImageIndexExpr, BRITETIXViewNodeMacroTriggerKind.gvnmtkSelectedImageIndex);
            }
        }

        private void AddTrigger(string expr, BRITETIXViewNodeMacroTriggerKind kind)
        {
            if (string.IsNullOrEmpty(expr))
                return;
            _triggers.Add(new BRITETIXTreeViewMacroTrigger(this, BRITETIXRecord.RegisterExpr(expr), kind));
        }

        private void FreeTriggers()
        {
            foreach (BRITETIXTreeViewMacroTrigger trigger in _triggers)
            {
                IGSPExprEvaluator evaluator = trigger.ExprEvaluator;
                trigger.Dispose();
                Braletor.Common.GrandSysUtils.DisposeObject(evaluator, true);
            }
            _triggers.Clear();
        }

        public void Dispose()
        {
            FreeTriggers();
            BRITETIXRecord = null;
        }
    }

    /// <summary>
    /// A display expression of one view of the data source. Compile finds whether the expression
    /// is a single field of the view's table (IsField), with that field in VarInfos.
    /// </summary>
    public class BRITETIXDisplayExprItem
    {
        private string _displayExpr = string.Empty;

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPDisplayExprList List { get; internal set; }

        [DefaultValue(""), Category("BRITETIX")]
        public string DisplayExpr
        {
            get { return _displayExpr; }
            set
            {
                _displayExpr = value ?? string.Empty;
                DoChanged();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsField { get; private set; }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<IGSPVarInfo> VarInfos { get; private set; } = new List<IGSPVarInfo>();

        public virtual void Compile(IGSPTable table)
        {
            VarInfos.Clear();
            IsField = false;
            if (table == null || string.IsNullOrEmpty(_displayExpr.Trim()))
                return;
            IGSPVarInfo info = table.AnalyzeVarCode(_displayExpr.Trim());
            if (info != null)
            {
                IsField = true;
                VarInfos.Add(info);
            }
        }

        protected void DoChanged()
        {
            if (List != null && List.Owner != null)
                List.Owner.OnDisplayExprChanged(this);
        }
    }

    /// <summary>
    /// A tree view display expression, with the expressions of the node's image indexes.
    /// </summary>
    public class BRITETIXTreeViewDisplayExprItem : BRITETIXDisplayExprItem
    {
        private string _imageIndexExpr = string.Empty;
        private string _selectedImageIndexExpr = string.Empty;

        [DefaultValue(""), Category("BRITETIX")]
        public string ImageIndexExpr
        {
            get { return _imageIndexExpr; }
            set
            {
                _imageIndexExpr = value ?? string.Empty;
                DoChanged();
            }
        }

        [DefaultValue(""), Category("BRITETIX")]
        public string SelectedImageIndexExpr
        {
            get { return _selectedImageIndexExpr; }
            set
            {
                _selectedImageIndexExpr = value ?? string.Empty;
                DoChanged();
            }
        }
    }

    /// <summary>
    /// The display expressions of a control, one per view node of its data source, in the order
    /// of the data source's ViewNodes.
    /// </summary>
    public class BRITETIXDisplayExprList<T> : Collection<T>, IGSPDisplayExprList where T : BRITETIXDisplayExprItem
    {
        public BRITETIXDisplayExprList(IGSPDisplayExprOwner owner)
        {
            this.Owner = owner;
        }

        public IGSPDisplayExprOwner Owner { get; private set; }

        BRITETIXDisplayExprItem IGSPDisplayExprList.this[int index]
        {
            get { return this[index]; }
            set { this[index] = (T)value; }
        }

        public void Compile(GSPDBDataSource dataSource)
        {
            for (int i = 0; i < Count; i++)
            {
                IGSPTable table = null;
                if (dataSource != null && i < dataSource.ViewNodes.Count)
                    table = dataSource.ViewNodes[i].TableIntf;
                this[i].Compile(table);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            item.List = this;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            item.List = this;
            base.SetItem(index, item);
        }
    }

    /// <summary>
    /// What GSPDBTreeView keeps across a rebind: the expand and check marks of each record, the
    /// selected node and record, and the record to select if the selected one is gone.
    /// </summary>
    public class BRITETIXTreeViewState
    {
        public Dictionary<object, int> ExpandMarks { get; private set; } = new Dictionary<object, int>();

        /// <summary>
        /// The node SaveState found selected; ReBindRecords sets true before a rebind and false after it.
        /// </summary>
        public object Selected { get; set; }

        public IGSPRecord SelectedRecord { get; set; }

        public IGSPRecord NextSelectedRecord { get; set; }

        public void Clear()
        {
            ExpandMarks.Clear();
            Selected = null;
            SelectedRecord = null;
            NextSelectedRecord = null;
        }
    }
}
