/*
 * Hosts a native filter grid inside a WinForms control and lays out one current record per bound
 * data source as an editable form. Bind attaches this control as an observer of every source and
 * pairs each source's current record with the matching record setting. It then registers cell
 * triggers, copies the layout and options to the native grid, and fits column widths before row
 * heights. Native notifications arrive through the IGrandFilterGridCallBack members and go to the
 * Do* handlers, which do nothing until a complete Bind sets _EventEnabled, _Loaded and _Active
 * together. UnBind, ReBind, the Active property and any record change on a source tear this state
 * down and rebuild it.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Braletor.BRITETIX;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// GSP富表格控件。
    /// </summary>
    /// <remarks>
    /// 该控件使用FILTERGRID控件进行显示数据内容的富表格控件。<br/>
    /// </remarks> 
    /// <example>
    /// 使用GSPDBRecordGrid的实例<br/>
    /// [C#]<br/>
    /// private Braletor.BRITETIX.WinForm.Grids.GSPDBRecordGrid _Grid; //GSP富表格控件，用于显示数据与设计表格。<br/>
    /// //创建富表格控件<br/>
    /// _Grid = new Braletor.BRITETIX.WinForm.Grids.GSPDBRecordGrid;<br/>
    /// _Grid.DataSourceList.Add(_Client1MasterDataSource);<br/>
    /// //加载设计文件<br/>
    /// _Grid.LoadFromFile(@"..\..\..\算法实现\Grid.britetix"); <br/>
    /// //加载模板文件<br/>
    /// _Grid.GridSetting.TemplateFile = "模板文件"; <br/>
    /// //把表格添加到panel控件上显示<br/>
    /// panel_ControlHost.Controls.Add(_Grid); <br/>    ///
    /// </example>
    [Designer("Braletor.BRITETIX.Design.GSPDBRecordGridDesigner")]
    [ToolboxItem(true)]
    [DesignTimeVisible(true)]
    [ToolboxBitmap(typeof(DataGrid))]
    public class GSPDBRecordGrid : GSPDBCustomGrid, IGrandFilterGridCallBack, IGSPDataSourceObserver, IGSPViewObserver, IGrandFilterGridEvents
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GSPDBRecordGrid()
            : base()
        {
            // One entry per bound source. Its position is the index that GetRecord uses, that Bind
            // uses for RecordSettings, and that GetModelProvider uses for a field setting's
            // DataSourceID.
            _DataSourceList = new DataSourceCollection();
            // Holds the current record of each source in DataSourceList order while bound. UnBind
            // empties it, and it stays empty when any source has no current record.
            _Records = new List<IGSPRecord>();
            // RegisterExprs fills these trigger lists and UnRegisterExprs disposes and empties
            // them, so each Bind starts from empty lists.
            _CellVisibleTriggers = new List<BRITETIXRecordCellVislbleTrigger>();
            _MacroTriggers = new List<BRITETIXRecordCellEvaluatorTrigger>();
            _FieldTriggers = new List<BRITETIXRecordCellFieldTrigger>();

            // The mask panel fills the control. Bind hides it only at the end of a complete bind,
            // and UnBind or an empty source shows it again.
            _MaskPanel = new Panel();
            _MaskPanel.Dock = DockStyle.Fill;
        }
        private DataSourceCollection _DataSourceList;
        private IList<IGSPRecord> _Records;
        private IList<BRITETIXRecordCellVislbleTrigger> _CellVisibleTriggers;
        private IList<BRITETIXRecordCellEvaluatorTrigger> _MacroTriggers;
        private IList<BRITETIXRecordCellFieldTrigger> _FieldTriggers;
        private Panel _MaskPanel;

        /// <summary>
        /// Re-entrancy flag for row-height work. While it is true, RefreshDisplayRow returns at
        /// once and DoRowHeightsChanged does not copy native heights back into the setting, so
        /// heights the code sets itself are not taken as user resizing.
        /// </summary>
        private bool _RowHeightChanging;
        internal bool RowHeightChanging
        {
            get { return _RowHeightChanging; }
            set { _RowHeightChanging = value; }
        }

        #region 重载方法
        /// <summary>
        /// 创建表格控件。
        /// </summary>
        protected override void CreateNativeGrid()
        {
            // Creation happens only once: an existing native grid is kept, which lets Bind call
            // this on every activation.
            if (NativeGrid != null)
                return;
            // The grid is created with a zero parent handle, and ParentWindow below attaches it to
            // this control's window. The CallBack and Events hooks route the native grid's
            // notifications into this object.
            NativeGrid = GrandGridFactory.Instance.CreateFilterGrid((IntPtr)0);
            NativeGrid.CallBack = this;
            NativeGrid.Events = this;
            NativeGrid.ParentWindow = this.Handle;
            NativeGrid.SetBounds(0, 0, this.Width, this.Height);
            // Without an image list the native grid gets IntPtr.Zero instead of a handle.
            if (_ImageList == null)
                NativeGrid.ImageListHandle = IntPtr.Zero;
            else
                NativeGrid.ImageListHandle = _ImageList.Handle;
        }

        /// <summary>
        /// 释放表格资源。
        /// </summary>
        /// <param name="disposing">是否显式调用。</param>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose on a live control deactivates it. That runs UnBind, which
            // detaches from every source in DataSourceList, so the list must still be filled at
            // that point and is cleared only afterwards.
            if (disposing && !IsDisposed)
            {
                this.Active = false;
                this.DataSourceList.Clear();
            }
            // The hooks are cleared on both the disposing and the finalizer path, so the native
            // grid no longer calls back into this object.
            if (NativeGrid != null)
            {
                NativeGrid.Events = null;
                NativeGrid.CallBack = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// 重新绑定。
        /// </summary>
        /// <param name="ARebuildDataSource"></param>
        /// <param name="ARebuildGridSetting"></param>
        protected override void GMRebind(bool ARebuildDataSource, bool ARebuildGridSetting)
        {
            // Both flags are ignored. Every rebind is a full UnBind and Bind through ReBind, which
            // does nothing while the control is inactive.
            ReBind();
        }

        /// <summary>
        /// 创建表格处理器。
        /// </summary>
        /// <returns></returns>
        protected override GSPDBCustomGridHandler CreateGridHandler()
        {
            // The cell handlers below cast settings from GridHandler.GetFieldSetting to
            // GSPDBRecordFieldSetting, and they depend on the handler and setting types created
            // here.
            return new GSPDBRecordGridHandler(this);
        }

        /// <summary>
        /// 创建表格配置处理器。
        /// </summary>
        /// <returns></returns>
        protected override Settings.GSPDBCustomGridSetting CreateGridSetting()
        {
            return new Settings.GSPDBRecordGridSetting();
        }

        /// <summary>
        /// 控件激活时过程。
        /// </summary>
        protected override void DoActive()
        {
            // Activation runs a full Bind. DoDeactive undoes it with UnBind followed by
            // GridSetting.Deactive, the same pair the Active setter uses.
            Bind();
        }

        /// <summary>
        /// 控件取消激活时过程。
        /// </summary>
        protected override void DoDeactive()
        {
            UnBind();
            _GridSetting.Deactive();
        }

        /// <summary>
        /// 获取数据提供器。
        /// </summary>
        /// <returns></returns>
        protected override BRITETIXModelProvider GetModelProvider()
        {
            // The setting of the current cell decides which source supplies the provider. Its
            // DataSourceID indexes DataSourceList, so a cell bound with DataSourceID 1 uses the
            // second source.
            GSPDBRecordFieldSetting lvFieldSetting = (GSPDBRecordFieldSetting)this.GridHandler.GetFieldSetting(this.Col, this.Row);
            if (lvFieldSetting == null)
            {
                // A cell with no field setting falls back to the first source, and an empty source
                // list yields null.
                if (DataSourceList.Count > 0)
                    return DataSourceList[0].DataSource.ModelProvider;
                else
                    return null;
            }
            else
                return DataSourceList[lvFieldSetting.DataSourceID].DataSource.ModelProvider;
        }

        /// <summary>
        /// 获取数据源。
        /// </summary>
        /// <returns></returns>
        protected override GSPDBDataSource GetDataSource()
        {
            // The state handlers built in Bind take their source from here, so they follow the
            // first source. The result is null when no source is bound.
            if (DataSourceList.Count == 0)
                return null;
            else
                return DataSourceList[0].DataSource;
        }
        #endregion

        #region 公共方法
        /// <summary>
        /// 允许通过控制来更新GridSetting。
        /// </summary>
        public virtual void ActivateGridSetting()
        {
        }

        /// <summary>
        /// 绑定。
        /// </summary>
        public virtual void Bind()
        {
            // CreateNativeGrid returns early when the grid already exists, so ParentWindow is set
            // again here to attach an existing grid to the current Handle.
            this.CreateNativeGrid();
            NativeGrid.ParentWindow = this.Handle;
            // The load state and scroll position are captured before anything changes, so the
            // finally block can restore the view when an already loaded grid is bound again.
            // ReBind clears _Loaded first, so during a ReBind its own finally does the restoring
            // instead.
            bool lvPreLoaded = _Loaded;
            int lvOldLeft = NativeGrid.LeftCol;
            int lvOldTop = NativeGrid.TopRow;
            try
            {
                // 绑定后Records一定会有数据
                this._Loaded = false;

                // Observers are attached once per bind cycle. The flag stops a second Bind without
                // an UnBind in between from attaching this control to the same source twice.
                if (!_DataSourceAttached)
                {
                    for (int i = 0; i < DataSourceList.Count; i++)
                        DataSourceList[i].DataSource.AttachObserver(this);
                    _DataSourceAttached = true;
                }
                // Each source is activated in list order, and the first one without a current
                // record stops the bind.
                for (int i = 0; i < DataSourceList.Count; i++)
                {
                    DataSourceList[i].DataSource.Active();
                    // Empty-source path: triggers and records are dropped, the grid shrinks to
                    // zero rows and the mask shows. _Active becomes true while _Loaded and
                    // _EventEnabled stay false, so the control counts as active but every guarded
                    // handler stays silent. Returning inside try still runs the finally block.
                    if (DataSourceList[i].DataSource.CurrentRecord == null)
                    {
                        _EventEnabled = false;
                        UnRegisterExprs();
                        this._Records.Clear();
                        this._Active = true;
                        this._Loaded = false;
                        this.GridSetting.Active();
                        this.BindGridOptions();
                        this.GridSetting.DesignState = true;
                        this._MaskPanel.Visible = true;
                        NativeGrid.RowCount = 0;
                        NativeGrid.FixedRows = 0;
                        NativeGrid.Invalidate();
                        NativeGrid.CancelEditor();
                        return;
                    }
                }

                // Records are collected only after every source has been activated, and record i
                // goes to RecordSettings[i]. RecordSettings therefore needs at least as many
                // entries as DataSourceList.
                GridSetting.Active();
                for (int i = 0; i < DataSourceList.Count; i++)
                    _Records.Add(DataSourceList[i].DataSource.CurrentRecord);
                GridSetting.DesignState = true;
                for (int i = 0; i < _Records.Count; i++)
                    GridSetting.RecordSettings[i].BRITETIXRecord = _Records[i];
                // Events stay disabled while triggers, layout and options are applied, so the
                // guards ignore callbacks the native grid raises during these steps. The three
                // flags are switched on together only after this work is done.
                OnBeginBind();
                //绑定控件
                _EventEnabled = false;
                GridSetting.DesignState = false;
                RegisterExprs();
                BindGridSetting();
                BindGridOptions();
                _EventEnabled = true;
                _Active = true;
                _Loaded = true;
                this.NativeGrid.CancelEditor();
                Visible = true;
                Enabled = true;

                // create state hanlder
                if (_EnableStateHandler != null)
                    _EnableStateHandler.Rebuild(GetDataSource(), _EnableExpr);
                else
                    this.CreateEnableStateHandler();

                // Each state handler is rebuilt against the first source with its expression when
                // it already exists, and created otherwise. The enable handler above follows the
                // same rule.
                if (_VisibleStateHandler != null)
                    _VisibleStateHandler.Rebuild(GetDataSource(), _VisibleExpr);
                else
                    this.CreateVisibleStateHandler();

                if (_ReadonlyStateHandler != null)
                    _ReadonlyStateHandler.Rebuild(GetDataSource(), _ReadonlyExpr);
                else
                    this.CreateReadonlyStateHandler();

                // Widths are fitted first because SetGridDisplayColWidths stores the fitted widths
                // in GridSetting, and SetGridDisplayRowHeights measures wrapped text at
                // GridSetting.GetColWidths. Heights are therefore computed for the final widths.
                RefreshDisplayCol(-1);
                RefreshDisplayRow(-1);
                this.NativeGrid.Invalidate();
               
                // The default cell is chosen only when the grid was not loaded before this call,
                // which includes every ReBind.
                if (lvPreLoaded == false)
                    SelectDefCell();
                this._MaskPanel.Visible = false;
                OnEndBind();
            }
            finally
            {
                // When a loaded grid is bound again, the old top row and left column are restored
                // and the current cell is reapplied. This happens even when the bind returned
                // early or threw.
                if (lvPreLoaded == true)
                {
                    NativeGrid.TopRow = lvOldTop;
                    NativeGrid.LeftCol = lvOldLeft;
                    NativeGrid.SetColRow(this.Col, this.Row);
                }
            }
        }

        /// <summary>
        /// 重新绑定
        /// </summary>
        public void ReBind()
        {
            // Does nothing while the control is inactive, so an observer notification on a
            // deactivated grid does not rebuild it.
            if (!_Active)
                return;
            int lvOldTop = NativeGrid.TopRow;
            int lvOldLeft = NativeGrid.LeftCol;
            // Clearing _Loaded before Bind makes Bind treat this as a first load and select the
            // default cell. The finally block then restores the scroll position saved here.
            this._Loaded = false;
            this._EventEnabled = false;
            try
            {
                UnBind();
                Bind();
            }
            finally
            {
                NativeGrid.LeftCol = lvOldLeft;
                NativeGrid.TopRow = lvOldTop;
                NativeGrid.SetColRow(this.Col, this.Row);
                this.NativeGrid.CancelEditor();
                NativeGrid.Invalidate();
            }
        }

        /// <summary>
        /// 取消绑定
        /// </summary>
        public virtual void UnBind()
        {
            // Events are switched off first, so notifications raised while observers and triggers
            // are removed reach no handler logic.
            _EventEnabled = false;
            // Detaching is tied to the flag that Bind sets, so a second UnBind does not detach the
            // same observers again.
            if (_DataSourceAttached)
            {
                for (int i = 0; i < DataSourceList.Count; i++)
                    DataSourceList[i].DataSource.DetachObserver(this);
                _DataSourceAttached = false;
            }
            UnRegisterExprs();
            if (_Records != null)
                _Records.Clear();
            // Leaves the control in the same state as the empty-source path in Bind: design state
            // on, not active, not loaded, and the mask visible.
            GridSetting.DesignState = true;
            _Active = false;
            _Loaded = false;
            _MaskPanel.Visible = true;
            foreach (BRITETIXRecordCellVislbleTrigger trigger in _CellVisibleTriggers)
                trigger.Dispose();
            _CellVisibleTriggers.Clear();

            foreach (BRITETIXRecordCellFieldTrigger trigger in _FieldTriggers)
                trigger.Dispose();
            _FieldTriggers.Clear();
        }
        #endregion

        #region 私有方法
        private void BindGridSetting()
        {
            // With no records, the native grid keeps the size that the empty-source path or an
            // earlier bind gave it.
            if (_Records.Count == 0)
                return;

            // Counts are copied before heights and widths because the loops below run to RowCount
            // and ColCount, which read back the native grid's new counts.
            NativeGrid.RowCount = GridSetting.RowCount;
            NativeGrid.ColCount = GridSetting.ColCount;
            NativeGrid.FixedRows = GridSetting.FixedRows;
            NativeGrid.FixedCols = GridSetting.FixedCols;
            NativeGrid.FixedEditRows = GridSetting.FixedEditRows;
            NativeGrid.FixedEditCols = GridSetting.FixedEditCols;

            for (int i = 0; i < RowCount; i++)
                NativeGrid.SetRowHeights(i, GridSetting.GetRowHeights(i));

            for (int i = 0; i < ColCount; i++)
                NativeGrid.SetColWidths(i, GridSetting.GetColWidths(i));
        }

        /// <summary>
        /// Each boolean in the setting maps to one option bit. The bit is set with IncludeOption or
        /// IncludeOptionEx when true and removed with the Declude variants when false, so an option
        /// from an earlier bind cannot linger.
        /// </summary>
        private void BindGridOptions()
        {
            NativeGrid.IsTree = GridSetting.ShowAsTree;
            if (GridSetting.Editing)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goEditing);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goEditing);
            if (GridSetting.VertLine)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goVertLine);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goVertLine);
            if (GridSetting.HorzLine)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goHorzLine);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goHorzLine);
            if (!HasOption(NativeGrid.Options, TGridOptions.goHorzLine) && !HasOption(NativeGrid.Options, TGridOptions.goVertLine))
                NativeGrid.GridLineWidth = 0;
            else
                NativeGrid.GridLineWidth = 1;
            if (GridSetting.RowSizing)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goRowSizing);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goRowSizing);
            if (GridSetting.ColSizing)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goColSizing);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goColSizing);
            if (GridSetting.ColMoving)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goColMoving);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goColMoving);
            if (GridSetting.AlwaysShowEditor)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goAlwaysShowEditor);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goAlwaysShowEditor);
            if (GridSetting.RangeSelect)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goRangeSelect);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goRangeSelect);
            if (GridSetting.AllowSelectRow)
                NativeGrid.OptionExs = IncludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectRow);
            else
                NativeGrid.OptionExs = DecludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectRow);
            if (GridSetting.AllowSelectCol)
                NativeGrid.OptionExs = IncludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectCol);
            else
                NativeGrid.OptionExs = DecludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectCol);
            if (GridSetting.AllowSelectAll)
                NativeGrid.OptionExs = IncludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectAll);
            else
                NativeGrid.OptionExs = DecludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goAllowSelectAll);
            if (GridSetting.MultiSelection)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goMultiSelection);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goMultiSelection);
            if (GridSetting.AutoThemeAdapt)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goAutoThemeAdapt);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goAutoThemeAdapt);
            if (GridSetting.ReturnKeyAsTab)
                NativeGrid.OptionExs = IncludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goReturnKeyAsTab);
            else
                NativeGrid.OptionExs = DecludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goReturnKeyAsTab);
            if (GridSetting.CellFilling)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goRangeFilling);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goRangeFilling);
            if (GridSetting.FixedCellEvent)
                NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goFixedCellEvent);
            else
                NativeGrid.Options = DecludeOption(NativeGrid.Options, TGridOptions.goFixedCellEvent);
            if (GridSetting.HideEditOnExit)
                NativeGrid.OptionExs = IncludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goHideEditOnExit);
            else
                NativeGrid.OptionExs = DecludeOptionEx(NativeGrid.OptionExs, TGridOptionExs.goHideEditOnExit);
            if (GridSetting.BorderStyle)
                NativeGrid.BorderStyle = TBorderStyle.bsSingle;
            else
                NativeGrid.BorderStyle = TBorderStyle.bsNone;
            // Flat rendering is the inverse of the 3D flag.
            NativeGrid.Flat = !GridSetting.Allow3DStyle;
            NativeGrid.UseBlendColor = GridSetting.UseBlendColor;
            // The byte casts keep only the low 8 bits, so margins are expected in the range 0 to
            // 255; a margin of 300 would reach the grid as 44.
            NativeGrid.CellHorzMargin = (byte)GridSetting.LeftMargin;
            NativeGrid.CellVertMargin = (byte)GridSetting.TopMargin;
            NativeGrid.GridLineWidth = GridSetting.GridLineWidth;
            // Colors are converted with ColorTranslator.ToOle into the OLE color integers that the
            // native grid properties take.
            NativeGrid.GridLineColor = ColorTranslator.ToOle(GridSetting.GridLineColor);
            NativeGrid.Color = ColorTranslator.ToOle(GridSetting.GridColor);
            NativeGrid.BoundLineColor = ColorTranslator.ToOle(GridSetting.BoundLineColor);
            // goAdjustLiberty is switched on regardless of the setting.
            NativeGrid.Options = IncludeOption(NativeGrid.Options, TGridOptions.goAdjustLiberty);
        }

        private void RegisterExprs()
        {
            // Earlier triggers are cleared first, so registering twice never leaves two triggers
            // on one cell.
            UnRegisterExprs();
            for (int i = 0; i < _Records.Count; i++)
            {
                // Null records are skipped. For a non-null record, its table's model is preferred
                // over the table itself as the dependency object.
                if (_Records[i] != null)
                {
                    // 防止子表的外键都会被注册到主表的依赖列表中
                    if (_Records[i].Table.Model != null)
                        _RefBRITETIXObjects.Add(_Records[i].Table.Model);
                    else
                        _RefBRITETIXObjects.Add(_Records[i].Table);
                }
            }
          
            // Every field setting gets a visibility trigger, and label settings get nothing more.
            for (int i = 0; i < GridSetting.FieldSettings.Count; i++)
            {
                GSPDBRecordFieldSetting lvFieldSetting = GridSetting.FieldSettings[i];
                _CellVisibleTriggers.Add(new BRITETIXRecordCellVislbleTrigger(this, lvFieldSetting));
                if (lvFieldSetting.IsLabel == false)
                {
                    // For each variable, a FieldIndex of -1 marks an expression variable, which
                    // becomes an evaluator trigger unless the record reports IsAlone. Any other
                    // index selects a field schema of the variable's table. For example, a cell
                    // with one -1 variable and one field variable that has two non-null foreign
                    // keys yields one evaluator trigger and three field triggers.
                    for (int j = 0; j < lvFieldSetting.VarCount; j++)
                    {
                        int lvFieldIndex = lvFieldSetting.VarInfos[j].FieldIndex;
                        if (lvFieldIndex == -1)
                        {
                            if (lvFieldSetting.BRITETIXRecord.IsAlone() == false)
                                _MacroTriggers.Add(new BRITETIXRecordCellEvaluatorTrigger(
                                    this, lvFieldSetting.ColNo, lvFieldSetting.RowNo, lvFieldSetting.BRITETIXRecord.RegisterExpr(lvFieldSetting.VarCodes[j])));
                        }
                        else
                        {
                            IGSPVarInfo lvVarInfo = lvFieldSetting.VarInfos[j];
                            IGSPFieldSchema lvFieldSchema = lvVarInfo.TableSchema.FieldSchemas[lvFieldIndex];
                            // The last argument tells the trigger whether the variable has foreign
                            // keys. Each non-null foreign key then gets its own trigger for the
                            // same cell.
                            _FieldTriggers.Add(new BRITETIXRecordCellFieldTrigger(this, lvFieldSetting.ColNo, lvFieldSetting.RowNo, lvFieldSchema, lvVarInfo.ForeignKeyCount != 0));
                            for (int index = 0; index < lvVarInfo.ForeignKeyCount; index++)
                            {
                                if (lvVarInfo.GetForeignKeys(index) != null)
                                    _FieldTriggers.Add(new BRITETIXRecordCellFieldTrigger(
                                        this, lvFieldSetting.ColNo, lvFieldSetting.RowNo, lvVarInfo.GetForeignKeys(index), lvVarInfo.ForeignKeyCount != 0));
                            }
                        }
                    }
                }
            }
        }

        private void UnRegisterExprs()
        {
            // Each list is disposed before it is cleared so no disposed trigger stays referenced.
            // The dependency objects collected by RegisterExprs are dropped at the end.
            for (int i = 0; i < _MacroTriggers.Count; i++)
                _MacroTriggers[i].Dispose();
            _MacroTriggers.Clear();

            for (int i = 0; i < _FieldTriggers.Count; i++)
                _FieldTriggers[i].Dispose();
            _FieldTriggers.Clear();
            for (int i = 0; i < _CellVisibleTriggers.Count; i++)
                _CellVisibleTriggers[i].Dispose();
            _CellVisibleTriggers.Clear();
            _RefBRITETIXObjects.Clear();
        }

        private void SelectDefCell()
        {
            // Scans column by column and from top to bottom within each column, stopping at the
            // first focusable cell. With focusable cells at (0,3) and (1,0), the cell (0,3) wins.
            // When no cell is focusable, the current cell is left as it is.
            for (int c = 0; c < ColCount; c++)
            {
                for (int r = 0; r < RowCount; r++)
                {
                    if (GetCellFocusable(c, r))
                    {
                        NativeGrid.SetColRow(c, r);
                        this.NativeGrid.CancelEditor();
                        return;
                    }
                }
            }
        }

        private void SetGridDisplayRowHeights(int ARow)
        {
            string lvValue;
            // -1 means every row, and each row is then handled by the single-row path below.
            if (ARow == -1)
            {
                for (int i = 0; i < RowCount; i++)
                    SetGridDisplayRowHeights(i);
                return;
            }
            int lvCol, lvHeight;
            // The height starts at the configured value and grows to the tallest text among the
            // columns that fit rows to content, measured at each column's width in GridSetting.
            // For example, a configured 20 with measured heights 18 and 35 gives 35. This path
            // never sets a row below its configured height.
            int[] lvCols = GridSetting.SuitRowHeightCols();
            lvHeight = GridSetting.GetRowHeights(ARow);
            for (int i = 0; i < lvCols.Length; i++)
            {
                lvCol = lvCols[i];
                lvValue = GetCellValue(lvCol, ARow);
                lvHeight = System.Math.Max(lvHeight, CalcRowNodeHeight(lvCol, ARow, GridSetting.GetColWidths(lvCol), lvValue));
            }
            // The height is written only when it changes, with row-height events paused so the
            // write is not handled as a user resize.
            if (GetRowHeights(ARow) != lvHeight)
            {
                _PauseRowHeightsChangedEvents = true;
                try
                {
                    SetRowHeights(ARow, lvHeight);
                }
                finally
                {
                    _PauseRowHeightsChangedEvents = false;
                }
            }
        }

        private void AdjustRowHeights()
        {
            // The flag is set here as well, so DoRowHeightsChanged does not copy the zero heights
            // written below back into GridSetting.
            _RowHeightChanging = true;
            try
            {
                for (int r = 0; r < RowCount; r++)
                {
                    bool lvRowNoVisible = true;
                    for (int c = 0; c < ColCount; c++)
                    {
                        // A row stays as it is only if at least one cell has an edit field or a
                        // display expression and is visible. Rows where all such cells are hidden,
                        // or that have no such cell at all, get height 0; other rows keep their
                        // height.
                        if (!string.IsNullOrEmpty(GridSetting.Cells(c, r).EditFieldName) || !string.IsNullOrEmpty(GridSetting.Cells(c, r).DisplayExpr))
                        {
                            if (GridSetting.Cells(c, r).Visible)
                            {
                                lvRowNoVisible = false;
                                break;
                            }
                        }
                    }
                    if (lvRowNoVisible == true)
                    {
                        SetRowHeights(r, 0);
                    }
                }
            }
            finally
            {
                _RowHeightChanging = false;
            }
        }

        private void RefreshDisplayRow(int ARow)
        {
            // Returns at once while another row-height update is running, so height changes made
            // by SetRowHeights cannot recurse back here.
            if (_RowHeightChanging)
                return;
            try
            {
                _RowHeightChanging = true;
                // Content-based heights come first and collapsing comes second, so a row without
                // visible bound cells ends at 0 even if its text was measured taller.
                SetGridDisplayRowHeights(ARow);
                AdjustRowHeights();
            }
            finally
            {
                _RowHeightChanging = false;
            }
        }

        private void SetGridDisplayColWidths(int ACol)
        {
            string lvValue;
            // -1 means only the columns that fit width to content, not every column.
            if (ACol == -1)
            {
                int[] lvCols = GridSetting.SuitColWidthCols();
                for (int i = 0; i < lvCols.Length; i++)
                    SetGridDisplayColWidths(lvCols[i]);
                return;
            }
            int lvRow, lvWidth;
            // The width starts at the column's origin width and grows to the widest cell text in
            // any row. The result is stored in GridSetting even when the native width already
            // matches.
            lvWidth = GridSetting.GetOriginColWidths(ACol);
            for (int i = 0; i < RowCount; i++)
            {
                lvRow = i;
                lvValue = GetCellValue(ACol, lvRow);
                lvWidth = System.Math.Max(lvWidth, CalcRowNodeWidth(ACol, lvRow, lvValue));
            }
            GridSetting.SetColWidths(ACol, lvWidth);
            // The native grid is written only when the width changes, with column-width events
            // paused.
            if (GetColWidths(ACol) != lvWidth)
            {
                _PauseColWidthChangedEvents = true;
                try
                {
                    SetColWidths(ACol, lvWidth);
                }
                finally
                {
                    _PauseColWidthChangedEvents = false;
                }
            }
        }

        /// <summary>
        /// 调整列宽过程。
        /// </summary>
        /// <param name="ACol"></param>
        protected override void DoAdjustColWidths(int ACol)
        {
            // Nothing is adjusted until a setting exists.
            if (GridSetting == null)
                return;
            //调整不能再调用resize事件

            int i;
            IList<int> lvColNos = new List<int>();
            IList<int> lvColWidth = new List<int>();
            IList<int> lvMinColWidth = new List<int>();

            // Both flags are saved and restored rather than cleared, so a call nested inside
            // RefreshDisplayCol keeps the outer flag set. While _ColWidthChanging is set,
            // PartColWidthsChanged ignores native width notifications caused by this work.
            bool lvOldChanging = _ColWidthChanging;
            _ColWidthChanging = true;
            try
            {
                bool lvOldPauseColWidthChangedEvents = _PauseColWidthChangedEvents;
                _PauseColWidthChangedEvents = true;
                try
                {
                    // Each column adds one entry to each list. Fit columns add their origin width,
                    // a minimum of MinColWidth when positive or else the origin width, and their
                    // number in lvColNos. All other columns add their current width as both width
                    // and minimum.
                    for (i = 0; i < this.ColCount; i++)
                    {
                        if (GridSetting.GetColStyles(i) == BRITETIXCellSuitType.cstFitColWidth)
                        {
                            if (GridSetting.GetMinColWidths(i) > 0)
                                lvMinColWidth.Add(GridSetting.GetMinColWidths(i));
                            else
                                lvMinColWidth.Add(GridSetting.GetOriginColWidths(i));
                            
                            lvColWidth.Add(GridSetting.GetOriginColWidths(i));
                            lvColNos.Add(i);
                        }
                        else
                        {
                            lvColWidth.Add(GridSetting.GetColWidths(i));
                            lvMinColWidth.Add(GridSetting.GetColWidths(i));
                        }
                    }
                    // The lists go to AdjustFitColWidths together with ACol. Afterwards each
                    // column's native width is read back as its zoom width.
                    AdjustFitColWidths(this, lvColWidth, lvMinColWidth, lvColNos, ACol);
                    for (i = 0; i < this.ColCount; i++)
                    {
                        GridSetting.SetColZoomWidths(i, GetColWidths(i));
                        // Origin widths are updated only for the column passed in and for fit
                        // columns, taken from lvColWidth after AdjustFitColWidths has run.
                        if ((i == ACol) || (GridSetting.GetColStyles(i) == BRITETIXCellSuitType.cstFitColWidth))
                            GridSetting.SetOriginColWidths(i, lvColWidth[i]);
                    }
                }
                finally
                {
                    _PauseColWidthChangedEvents = lvOldPauseColWidthChangedEvents;
                }
            }
            finally
            {
                _ColWidthChanging = lvOldChanging;
            }
        }

        private void RefreshDisplayCol(int ACol)
        {
            // Uses the same re-entrancy pattern as RefreshDisplayRow: content widths are fitted
            // first, then the fit pass runs across all columns.
            if (_ColWidthChanging)
                return;
            _ColWidthChanging = true;
            try
            {
                SetGridDisplayColWidths(ACol);
                DoAdjustColWidths(-1);
            }
            finally
            {
                _ColWidthChanging = false;
            }
        }

        /// <summary>
        /// 获取编辑器值过程。
        /// </summary>
        /// <param name="ACol"></param>
        /// <param name="ARow"></param>
        /// <param name="AValue">返回的EditText</param>
        protected override void DoGetEditText(int ACol, int ARow, ref string AValue)
        {
            // The inplace editor's mask character is set before the base class fills the edit
            // text. Password fields get '*', and other fields get a null character, which shows
            // plain text.
            Settings.GSPDBCustomFieldSetting lvSetting = _GridHandler.GetFieldSetting(ACol, ARow);
            if (NativeGrid.InplaceEditor != null)
            {
                if (((GSPDBRecordFieldSetting)lvSetting).IsPasswordChar)
                    NativeGrid.InplaceEditor.PasswordChar = "*";
                else
                    NativeGrid.InplaceEditor.PasswordChar = "\0";
            }
            base.DoGetEditText(ACol, ARow, ref AValue);
        }

        /// <summary>
        /// 移动前事件处理过程。
        /// </summary>
        /// <param name="AOldCurrent"></param>
        /// <param name="ANewCurrent"></param>
        /// <param name="AMoveReason"></param>
        /// <param name="ACanMove"></param>
        protected override void DoBeforeMoveCurrent(TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove)
        {
            // Guard shared by the handlers below. All three flags are true only after Bind has
            // completed, so notifications during binding, unbinding or the empty-source state are
            // ignored.
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            OnBeforeMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason, ref ACanMove);
        }

        /// <summary>
        /// 列移动事件处理过程。
        /// </summary>
        /// <param name="AFromIndex"></param>
        /// <param name="AToIndex"></param>
        protected override void DoColMoved(int AFromIndex, int AToIndex)
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            // Keeps the setting's column order in step with a column the user dragged in the
            // native grid.
            GridSetting.MoveCol(AFromIndex, AToIndex);
        }

        /// <summary>
        /// 列宽变化事件处理过程。
        /// </summary>
        /// <param name="AGridPart"></param>
        /// <param name="ACol"></param>
        protected override void DoColWidthsChanged(TGridPart AGridPart, int ACol)
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            switch (AGridPart)
            {
                case TGridPart.gpBody:
                    NativeGrid.GetColWidths(ACol);
                    break;
                case TGridPart.gpFooter:
                    NativeGrid.FooterGrid.GetColWidths(ACol);
                    break;
                case TGridPart.gpHeader:
                    NativeGrid.HeaderGrid.GetColWidths(ACol);
                    break;
            }
            // A change to a content-fit column reruns the fit for all columns. Any other column is
            // adjusted as the changed column, so its new width becomes its origin width. The
            // column-width event is raised afterwards in both cases.
            if (GridSetting.GetColStyles(ACol) == BRITETIXCellSuitType.cstSuitColWidth)
                DoAdjustColWidths(-1);
            else
                DoAdjustColWidths(ACol);
            this.OnColWidthChanged(ACol);
        }

        /// <summary>
        /// 实际显示的数据。
        /// </summary>
        /// <param name="ACol"></param>
        /// <param name="ARow"></param>
        /// <param name="AIsHide">是否隐藏</param>
        /// <returns>返回显示值。</returns>
        protected override string DoGetCellDisplayValue(int ACol, int ARow, out bool AIsHide)
        {
            // AIsHide is set to false first, so every early return leaves it defined. A grid that
            // is not ready returns an empty string.
            AIsHide = false;
            if (!(_EventEnabled && _Loaded && _Active))
                return "";

            GSPDBRecordFieldSetting lvFieldSetting = (GSPDBRecordFieldSetting)this.GridHandler.GetFieldSetting(ACol, ARow);
            // A field setting marked invisible hides the cell. A cell with no field setting goes
            // to the base class.
            if (lvFieldSetting != null && !lvFieldSetting.Visible)
            {
                AIsHide = true;
                return string.Empty;
            }
            return base.DoGetCellDisplayValue(ACol, ARow, out AIsHide);
        }

        /// <summary>
        /// 初始化各个单元格属性。
        /// </summary>
        /// <param name="ACol"></param>
        /// <param name="ARow"></param>
        /// <param name="ACellAttrs"></param>
        /// <param name="ACellAttribute"></param>
        protected override void DoGetCellAttr(int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;

            GSPDBRecordFieldSetting lvFieldSetting = (GSPDBRecordFieldSetting)this.GridHandler.GetFieldSetting(ACol, ARow);
            // The steps run in a fixed order: the cell format, then the merge ID, then rule-based
            // attributes, then blanking of hidden cells. The base class runs last on the combined
            // result.
            InitCellAttribute(lvFieldSetting.CellFormat, ACellAttrs, ACellAttribute);
            if (HasAttribute(ACellAttrs, TCellAttributes.caMergeID))
                ACellAttribute.MergeID = (uint)lvFieldSetting.MergeID;
            DoGetCellAttrByRule(ACol, ARow, ACellAttrs, ACellAttribute);
            // 将隐藏的列的竖线、斜线等等都隐藏，显示为空白。
            // 同时将背景色设置为底色。
            // 将字段类型设为String。修复 GR-16250
            if (!lvFieldSetting.Visible)
            {
                ACellAttribute.RightLine = 0;
                ACellAttribute.BottomLine = 0;
                ACellAttribute.Diagonal = 0;
                ACellAttribute.AntiDiagonal = 0;
                ACellAttribute.BackColor = NativeGrid.Color;
                ACellAttribute.DataType = TCellDataType.cdtString;
            }
            base.DoGetCellAttr(ACol, ARow, ACellAttrs, ACellAttribute);
        }

        /// <summary>
        /// 行高变化事件处理过程。
        /// </summary>
        /// <param name="ARow"></param>
        protected override void DoRowHeightsChanged(int ARow)
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            // Only user-driven changes are copied into GridSetting and refitted, while changes
            // made with _RowHeightChanging set skip that step. OnRowHeightChanged is raised in
            // both cases.
            if (!_RowHeightChanging)
            {
                this.GridSetting.SetRowHeights(ARow, NativeGrid.GetRowHeights(ARow));
                RefreshDisplayRow(ARow);
            }
            this.OnRowHeightChanged(ARow);
        }

        /// <summary>
        /// 大小变化事件处理过程。
        /// </summary>
        protected override void DoResize()
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            // A resize refits every column to the new control width.
            if (GridSetting == null)
                return;
            //控件大小变化事件
            this.DoAdjustColWidths(-1);
        }

        /// <summary>
        /// 查询只读事件处理过程。
        /// </summary>
        /// <param name="ACol">当前的列</param>
        /// <param name="ARow">当前的行</param>
        /// <param name="AReadonly">是否只读</param>
        protected override void DoQueryReadonly(int ACol, int ARow, ref bool AReadonly)
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            GSPDBRecordFieldSetting lvFieldSetting = (GSPDBRecordFieldSetting)_GridHandler.GetFieldSetting(ACol, ARow);
            // Hidden cells are forced read-only and skip the base check.
            if (lvFieldSetting != null && !lvFieldSetting.Visible)
            {
                AReadonly = true;
                return;
            }
            base.DoQueryReadonly(ACol, ARow, ref AReadonly);
        }

        /// <summary>
        /// 退出事件处理过程。
        /// </summary>
        protected override void DoExit()
        {
            if (!(_EventEnabled && _Loaded && _Active))
                return;
            //模态窗体，按tab的时候会引起exit操作进一步引起操作系统相关的问题。
            Form ActiveForm = Form.ActiveForm;
            if (ActiveForm == null || (ActiveForm != null && ActiveForm.Modal))
                return;
            //当前有验证的时候，直接返回
            if (this._Validating)
                return;
            // Exit handling reaches the base class only when a non-modal form is active and no
            // validation is in progress.
            base.DoExit();
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// 和GSPDBRecordGrid绑定的数据源列表。
        /// </summary>
        [Category("BRITETIX")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public DataSourceCollection DataSourceList
        {
            // The collection is created once in the constructor and never replaced, and the
            // Content serialization attribute makes designers write out its items.
            get { return _DataSourceList; }
        }

        /// <summary>
        /// 持久化样式
        /// </summary>
        [Category("BRITETIX")]
        public PersistentStyle PersistentStyle
        {
            get
            {
                return GridSetting.PersistentStyle;
            }
            set
            {
                // Passes through to GridSetting, and assigning an equal value does nothing.
                if (GridSetting.PersistentStyle == value)
                    return;
                GridSetting.PersistentStyle = value;
            }
        }

        /// <summary>
        /// 待持久化的值
        /// </summary>
        [Category("BRITETIX")]
        public string PersistentValue
        {
            get { return GridSetting.PersistentValue; }
            set
            {
                // Uses the same equality short-circuit as PersistentStyle.
                if (GridSetting.PersistentValue == value)
                    return;
                GridSetting.PersistentValue = value;
            }
        }

        /// <summary>
        /// 表格设置对象。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new GSPDBRecordGridSetting GridSetting
        {
            // A typed view of the base setting. The cast holds because CreateGridSetting returns a
            // GSPDBRecordGridSetting.
            get { return (GSPDBRecordGridSetting)_GridSetting; }
        }

        /// <summary>
        /// 隐藏控件，设成Visible为false也可以隐藏。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Active
        {
            get { return _Active; }
            set
            {
                // Assigning the current value does nothing. True runs Bind, and false runs UnBind
                // and GridSetting.Deactive in the same way as DoDeactive.
                if (_Active == value)
                    return;
                if (value)
                    this.Bind();
                else
                {
                    UnBind();
                    GridSetting.Deactive();
                }
            }
        }

        /// <summary>
        /// 列数
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 动态设置可以增加列数但不能减少列数。
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int ColCount
        {
            get
            {
                // Reads and writes go straight to the native grid, and BindGridSetting replaces
                // the count with GridSetting.ColCount on the next bind.
                return NativeGrid.ColCount;
            }
            set
            {
                NativeGrid.ColCount = value;
            }
        }

        /// <summary>
        /// 行数
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// 动态设置可以增加行数但不能减少行数。
        /// </remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int RowCount
        {
            get
            {
                // Also forwarded to the native grid, and the next bind replaces it with
                // GridSetting.RowCount.
                return NativeGrid.RowCount;
            }
            set
            {
                NativeGrid.RowCount = value;
            }
        }

        /// <summary>
        /// 固定行数。
        /// </summary>
        public new int FixedRows
        {
            // Hides the base member and always reports 0, whatever the native grid holds.
            get { return 0; }
        }

        /// <summary>
        /// 固定可编辑行数。
        /// </summary>
        public new int FixedEditRows
        {
            // Also fixed at 0.
            get { return 0; }
        }

        /// <summary>
        ///  固定列数
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FixedCols
        {
            get
            {
                // Forwarded to the native grid, and BindGridSetting replaces it with
                // GridSetting.FixedCols on the next bind.
                return NativeGrid.FixedCols;
            }
            set
            {
                NativeGrid.FixedCols = value;
            }
        }

        /// <summary>
        /// 固定可编辑列数。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int FixedEditCols
        {
            get
            {
                return NativeGrid.FixedEditCols;
            }
            set
            {
                NativeGrid.FixedEditCols = value;
            }
        }
        #endregion

        #region 表格结构相关属性和函数
        /// <summary>
        /// 返回当前行的IGSPRecord对象
        /// </summary>
        /// <param name="ARow"></param>
        /// <returns></returns>
        /// <remarks>
        /// 如果是父子表，请先移动当前行到当前表格行，然后用GetRecord方法获得当前行绑定的记录。<br/>
        /// 对于单个数据源的，直接返回数据源的CurrentRecord.
        /// </remarks>
        public IGSPRecord GetRecord(int ARow)
        {
            // ARow is a position in DataSourceList, not a grid row. With two sources, GetRecord(1)
            // returns the second source's current record and GetRecord(2) throws.
            if (DataSourceList.Count > ARow)
                return DataSourceList[ARow].DataSource.CurrentRecord;
            else
                throw new Exception("Parameter overflow.");
        }
        #endregion

        #region GridControlkeyholder


        /// <summary>
        /// Active。
        /// </summary>
        public override bool ActiveState
        {
            get
            {
                // Reading uses the base state, while writing goes through Active, so assigning it
                // binds or unbinds.
                return base.ActiveState;
            }
            set
            {
                Active = value;
            }
        }
        #endregion
        #region IGrandFilterGridCallBack 成员
        /// <summary>
        /// These callback members forward native notifications to the Do* handlers. Most of them
        /// drop the grid part argument, so header, body and footer are handled alike.
        /// </summary>
        void IGrandFilterGridCallBack.PartBeforeDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string AItems, ref string ASelItem)
        {
            DoBeforeDropDownListSelected(ACol, ARow, AItems, ref ASelItem);
        }

        void IGrandFilterGridCallBack.PartBeforeMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason, ref bool ACanMove)
        {
            DoBeforeMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason, ref ACanMove);
        }

        void IGrandFilterGridCallBack.PartColMoved(TGridPart AGridPart, int AFromIndex, int AToIndex)
        {
            DoColMoved(AFromIndex, AToIndex);
        }

        void IGrandFilterGridCallBack.PartColWidthsChanged(TGridPart AGridPart, int ACol)
        {
            // Width notifications caused by the code's own width changes are ignored while
            // _ColWidthChanging is set. This keeps DoColWidthsChanged from re-entering
            // DoAdjustColWidths.
            if (_ColWidthChanging)
                return;
            DoColWidthsChanged(AGridPart, ACol);
        }

        /// <summary>
        /// 单击事件处理过程。
        /// </summary>
        /// <param name="AGridPart"></param>
        public void PartClick(TGridPart AGridPart)
        {
            // Unlike the other callback members, this one is public instead of an explicit
            // interface implementation.
            DoClick();
        }

        void IGrandFilterGridCallBack.PartDblClick(TGridPart AGridPart)
        {
            DoDoubleClick();
        }

        void IGrandFilterGridCallBack.PartDropDownListSelected(TGridPart AGridPart, int ACol, int ARow, string ASelItem)
        {
            DoDropDownListSelected(ACol, ARow, ASelItem);
        }

        void IGrandFilterGridCallBack.PartEditButtonClick(TGridPart AGridPart, int ACol, int ARow)
        {
            DoEditButtonClick(ACol, ARow);
        }

        void IGrandFilterGridCallBack.PartExit(TGridPart AGridPart)
        {
            DoExit();
        }

        void IGrandFilterGridCallBack.PartFillChanged(TGridPart AGridPart, TGridRect ASrcRect, TGridRect ADesRect)
        {
            DoFillChanged(ASrcRect, ADesRect);
        }

        void IGrandFilterGridCallBack.PartGetDropDownList(TGridPart AGridPart, int ACol, int ARow, IStringList AItems, ref uint ADropDownRows)
        {
            DoGetDropDownList(ACol, ARow, AItems, ref ADropDownRows);
        }

        void IGrandFilterGridCallBack.PartGetTreeViewList(TGridPart AGridPart, int ACol, int ARow, ITreeNodes AItems)
        {
            DoGetTreeViewList(ACol, ARow, AItems);
        }

        void IGrandFilterGridCallBack.PartGetEditText(TGridPart AGridPart, int ACol, int ARow, ref string AValue)
        {
            // Edit text is supplied only once the grid is loaded and active, and _EventEnabled is
            // not checked here.
            if (!Loaded || !_Active)
                return;
            DoGetEditText(ACol, ARow, ref AValue);
        }

        void IGrandFilterGridCallBack.PartKeyDown(TGridPart AGridPart, ref short Key, TShiftStates Shift)
        {
            DoKeyDown(ref Key, Shift);
        }

        void IGrandFilterGridCallBack.PartKeyPress(TGridPart AGridPart, ref char Key)
        {
            DoKeyPress(ref Key);
        }

        void IGrandFilterGridCallBack.PartKeyUp(TGridPart AGridPart, ref short Key, TShiftStates Shift)
        {
            DoKeyUp(ref Key, Shift);
        }

        void IGrandFilterGridCallBack.PartMouseDown(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
        {
            // Pixel coordinates are turned into a column and row. Both start at -1 and are passed
            // on as MouseToCell leaves them.
            int lvCol = -1, lvRow = -1;
            NativeGrid.MouseToCell(X, Y, ref lvCol, ref lvRow);
            // 因为富表格MouseToCell方法有BUG，返回的列和行与表格右下点的位置实际不相同
            // 此处先不做调整，直接将鼠标位置下的列和行发给脚本

            DoMouseDown(Button, Shift, X, Y, lvCol, lvRow);
        }

        void IGrandFilterGridCallBack.PartMouseUp(TGridPart AGridPart, TMouseButton Button, TShiftStates Shift, int X, int Y)
        {
            // Uses the same conversion as PartMouseDown.
            int lvCol = -1, lvRow = -1;
            NativeGrid.MouseToCell(X, Y, ref lvCol, ref lvRow);
            // 因为富表格MouseToCell方法有BUG，返回的列和行与表格右下点的位置实际不相同
            // 此处先不做调整，直接将鼠标位置下的列和行发给脚本
            DoMouseUp(Button, Shift, X, Y, lvCol, lvRow);
        }

        /// <summary>
        /// The move itself is forwarded without a guard, while DoBeforeMoveCurrent applies the
        /// event guard before a move.
        /// </summary>
        void IGrandFilterGridCallBack.PartMoveCurrent(TGridPart AGridPart, TGridCoord AOldCurrent, TGridCoord ANewCurrent, TMoveReason AMoveReason)
        {
            DoMoveCurrent(AOldCurrent, ANewCurrent, AMoveReason);
        }

        void IGrandFilterGridCallBack.PartQueryCellAttr(TGridPart AGridPart, int ACol, int ARow, TCellAttributes ACellAttrs, ICellAttribute ACellAttribute)
        {
            DoQueryCellAttr(ACol, ARow, ACellAttrs, ACellAttribute);
        }

        void IGrandFilterGridCallBack.PartQueryCellValue(TGridPart AGridPart, int ACol, int ARow, ref string AValue)
        {
            DoQueryCellValue(ACol, ARow, ref AValue);
        }

        void IGrandFilterGridCallBack.PartQueryColWidthsChanged(TGridPart AGridPart, int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange)
        {
            DoQueryColWidthsChanged(ACol, AOldWidth, ANewWidth, ref ACanChange);
        }

        void IGrandFilterGridCallBack.PartQueryEditHide(TGridPart AGridPart, int ACol, int ARow, string AEditText, ref bool ACanHide, bool AShowErrDialog)
        {
            // A nested query that arrives while one is being handled returns at once and leaves
            // ACanHide unchanged. The finally block clears the flag even when validation throws.
            if (_InQueryEditHide)
                return;
            _InQueryEditHide = true;
            try
            {
                DoQueryEditHide(ACol, ARow, AEditText, ref ACanHide, AShowErrDialog);
            }
            finally
            {
                _InQueryEditHide = false;
            }
        }

        void IGrandFilterGridCallBack.PartQueryEditorMode(TGridPart AGridPart, int ACol, int ARow, ref bool ACanShow, short AChar)
        {
            // The typed character AChar is not passed on.
            DoQueryEditorMode(ACol, ARow, ref ACanShow);
        }

        void IGrandFilterGridCallBack.PartQueryEditStyle(TGridPart AGridPart, int ACol, int ARow, ref TEditStyle AEditStyle)
        {
            DoQueryEditStyle(ACol, ARow, ref AEditStyle);
        }

        void IGrandFilterGridCallBack.PartQueryHasBrother(TGridPart AGridPart, int ARow, ref bool AHasBrother, out bool AHandled)
        {
            DoQueryHasBrother(ARow, ref AHasBrother, out AHandled);
        }

        void IGrandFilterGridCallBack.PartQueryReadonly(TGridPart AGridPart, int ACol, int ARow, ref bool AReadonly)
        {
            DoQueryReadonly(ACol, ARow, ref AReadonly);
        }

        void IGrandFilterGridCallBack.PartQueryRowLevel(TGridPart AGridPart, int ARow, ref byte ALevel)
        {
            DoQueryRowLevel(ARow, ref ALevel);
        }

        void IGrandFilterGridCallBack.PartQueryRowParent(TGridPart AGridPart, int ARow, ref int AParentRow, ref bool AHandled)
        {
            DoQueryRowParent(ARow, ref AParentRow, ref AHandled);
        }

        void IGrandFilterGridCallBack.PartResize(TGridPart AGridPart)
        {
            DoResize();
        }

        void IGrandFilterGridCallBack.PartRowHeightsChanged(TGridPart AGridPart, int ARow)
        {
            DoRowHeightsChanged(ARow);
        }

        void IGrandFilterGridCallBack.PartTopLeftChanged(TGridPart AGridPart)
        {
            DoTopLeftChanged();
        }

        void IGrandFilterGridCallBack.PartUpdateRowExpanded(TGridPart AGridPart, int ARow, bool AExpanded)
        {
            DoUpdateRowExpanded(ARow, AExpanded);
        }

        void IGrandFilterGridCallBack.GridDoVertBarChanged(bool AShow, ref bool AHandled)
        {
            DoVertBarChanged(AShow, ref AHandled);
        }

        /// <summary>
        /// Header drawing is left to the native grid, and AHandled is not changed.
        /// </summary>
        void IGrandFilterGridCallBack.HeaderGridDrawCell(int ACol, int ARow, TGridRect ARect, TGridDrawStates AState, ref bool AHandled)
        {
        }
        #endregion

        #region BRITETIXViewObserver 成员

        /// <summary>
        /// 在绑定的记录要发生改变时调用此方法。
        /// </summary>
        /// <param name="oldRecord">原先的记录。</param>
        /// <param name="newRecord">即将改变到的新记录。</param>
        /// <param name="allowChange">记录改变是否允许通过。</param>
        /// <remarks>
        /// Viewer通过重载此方法以及与记录相关的一些事件处理器，以实现对记录改变的检查，
        /// 从而模拟对记录状态的控制。<br/>
        /// 如果你的Viewer要使用这个方法，必须保证：<br/>
        ///  1. 对于多视图绑定到相同记录的情况，一个或多个参与者需要完成记录的检查功能。<br/>
        ///  2. 如果多个参与者完成记录的的检查功能，那么这些参与者的AllowChange逻辑需要完全一致。<br/>
        ///     （Viewer在进行记录的刷新时调用AllowChange方法，仅检查得到的结果，不做修改）<br/>
        /// </remarks>
        public void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange)
        {
        }

        /// <summary>
        /// 在绑定的记录已经发生改变后调用此方法。
        /// </summary>
        /// <remarks>
        /// Viewer通过重载此方法以及与记录相关的一些事件处理器，以实现对记录改变的检查，
        /// 从而模拟对记录状态的控制。<br/>
        /// 如果你的Viewer要使用这个方法，必须保证：<br/>
        ///  1. 对于多视图绑定到相同记录的情况，一个或多个参与者需要完成记录的检查功能。<br/>
        ///  2. 如果多个参与者完成记录的的检查功能，那么这些参与者的AllowChange逻辑需要完全一致。<br/>
        ///     （Viewer在进行记录的刷新时调用AllowChange方法，仅检查得到的结果，不做修改）<br/>
        /// </remarks>
        /// <param name="record">已经改变到的新记录。</param>
        public void OnAfterRecordChange(IGSPRecord record)
        {
            // Any change of a bound record rebuilds the whole grid, because Bind derives the
            // records, triggers and layout from the current records.
            if (_Active)
                ReBind();
        }

        /// <summary>
        /// 光标移动时调用此方法
        /// </summary>
        /// <param name="cursor"></param>
        public void OnAfterCursorChange(int cursor)
        {
        }

        /// <summary>
        /// 数据表插入记录
        /// </summary>
        /// <param name="AView"></param>
        /// <param name="AIndex"></param>
        public void OnInsertRecord(IGSPView AView, int AIndex)
        {
            // Insert, delete and move notifications are ignored, because the grid shows only the
            // current record of each source.
            ;
        }

        /// <summary>
        /// 数据表删除记录
        /// </summary>
        /// <param name="AView"></param>
        /// <param name="ARecord"></param>
        public void OnDeleteRecord(IGSPView AView, IGSPRecord ARecord)
        {
            ;
        }

        /// <summary>
        /// 数据表移动记录
        /// </summary>
        /// <param name="AView"></param>
        /// <param name="AFromIndex"></param>
        /// <param name="AToIndex"></param>
        public void OnMoveRecord(IGSPView AView, int AFromIndex, int AToIndex)
        {
            ;
        }

        /// <summary>
        /// 字段修改
        /// </summary>
        /// <param name="AView"></param>
        /// <param name="AField"></param>
        public void OnUpdateField(IGSPView AView, IGSPField AField)
        {
            // A field value change only repaints; layout, row heights and column widths are not
            // recomputed.
            NativeGrid.Invalidate();
        }

        /// <summary>
        /// 数据源刷新
        /// </summary>
        /// <param name="AView"></param>
        public void OnRebuild(IGSPView AView)
        {
            // A source rebuild likewise only repaints.
            NativeGrid.Invalidate();
        }

        /// <summary>
        /// 异常
        /// </summary>
        /// <param name="AExceptObject"></param>
        public void OnException(Exception AExceptObject)
        {
            // Exceptions reported by sources are not handled here.
            ;
        }

        /// <summary>
        /// 开始更新
        /// </summary>
        public void OnBeginUpdate()
        {
            ;
        }

        /// <summary>
        /// 更新结束
        /// </summary>
        public void OnEndUpdate()
        {
            ;
        }
        #endregion

        #region IGrandFilterGridEvents 成员

        /// <summary>
        /// The events interface is registered in CreateNativeGrid. Only OnGetEditMask has a body,
        /// which forwards to this control's OnGetEditMask; every other event does nothing.
        /// </summary>
        void IGrandFilterGridEvents.OnClick()
        {
        }

        void IGrandFilterGridEvents.OnColumnMoved(int AFromIndex, int AToIndex)
        {
        }

        void IGrandFilterGridEvents.OnColWidthsChanged(int ACol)
        {
        }

        void IGrandFilterGridEvents.OnDblClick()
        {
        }

        void IGrandFilterGridEvents.OnDrawColSizingLine(int ASizingPos)
        {
        }

        void IGrandFilterGridEvents.OnDrawRowSizingLine(int ASizingPos)
        {
        }

        void IGrandFilterGridEvents.OnDropDownListSelected(int ACol, int ARow, string ASelItem)
        {
        }

        void IGrandFilterGridEvents.OnEditButtonClick(int ACol, int ARow)
        {
        }

        void IGrandFilterGridEvents.OnEditorModeChanged()
        {
        }

        void IGrandFilterGridEvents.OnGetEditMask(int ACol, int ARow, ref string AValue)
        {
            this.OnGetEditMask(ACol, ARow, ref AValue);
        }

        void IGrandFilterGridEvents.OnGetEditText(int ACol, int ARow, ref string AValue)
        {
        }

        void IGrandFilterGridEvents.OnInplaceEditChanged(int ACol, int ARow, string AText)
        {
        }

        void IGrandFilterGridEvents.OnKeyPress(ref short Key)
        {
        }

        void IGrandFilterGridEvents.OnQueryCellValue(int ACol, int ARow, ref string AValue)
        {
        }

        void IGrandFilterGridEvents.OnQueryColWidthsChanged(int ACol, int AOldWidth, int ANewWidth, ref bool ACanChange)
        {
        }

        void IGrandFilterGridEvents.OnQueryEditHide(int ACol, int ARow, string AEditText, ref bool ACanHide)
        {
        }

        void IGrandFilterGridEvents.OnQueryEditorMode(int ACol, int ARow, ref bool ACanShow, short AChar)
        {
        }

        void IGrandFilterGridEvents.OnQueryEditStyle(int ACol, int ARow, ref TEditStyle AEditStyle)
        {
        }

        void IGrandFilterGridEvents.OnQueryListStyle(int ACol, int ARow, ref TListBoxStyle AListStyle, ref int AItemHeight)
        {
        }

        void IGrandFilterGridEvents.OnQueryReadOnly(int ACol, int ARow, ref bool AReadOnly)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowChange(int ARow, ref bool ACanChange)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowExpanded(int ARow, ref bool AExpanded)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowHeightsChanged(int ARow, int AOldHeight, int ANewHeight, ref bool ACanChange)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowLevel(int ARow, ref byte ALevel)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowParent(int ARow, ref int AParentRow, ref bool AHandled)
        {
        }

        void IGrandFilterGridEvents.OnQueryRowStyle(int ARow, ref TRowStyle ARowStyle)
        {
        }

        void IGrandFilterGridEvents.OnQuerySpecRegion(int X, int Y, ref bool ASpec)
        {
        }

        void IGrandFilterGridEvents.OnQueryVectorGraphCellHeight(int ACol, int ARow, ref int ACellHeight)
        {
        }

        void IGrandFilterGridEvents.OnQueryVectorGraphCellWidth(int ACol, int ARow, ref int ACellWidth)
        {
        }

        void IGrandFilterGridEvents.OnResize()
        {
        }

        void IGrandFilterGridEvents.OnRowHeightsChanged(int ARow)
        {
        }

        void IGrandFilterGridEvents.OnRowMoved(int AFromIndex, int AToIndex)
        {
        }

        void IGrandFilterGridEvents.OnSelectCell(int ACol, int ARow, ref bool ACanSelect)
        {
        }

        void IGrandFilterGridEvents.OnTopLeftChanged()
        {
        }

        void IGrandFilterGridEvents.OnUpdateCellValue(int ACol, int ARow, string AValue)
        {
        }

        void IGrandFilterGridEvents.OnUpdateRowExpanded(int ARow, bool AExpanded)
        {
        }

        void IGrandFilterGridEvents.OnCreateHeaderGrid()
        {
        }

        void IGrandFilterGridEvents.OnCreateFooterGrid()
        {
        }
        #endregion
    }
}
