/*
 * Ties together a full grid configuration: column settings, title rows, filter rows and table
 * settings, each created with a back-reference to this object, plus sorting, sort-arrow image and
 * total-row options. The constructor fills in default layout and behaviour flags. Compile,
 * ClearCompileInfo, stream load and stream save walk the four collections in one fixed order:
 * columns, titles, filters, tables. That order matters for loading, because filter rows and table
 * items size themselves from the column count. XML reading and writing go to separate reader and
 * writer classes. The internal Refresh methods turn cell and column notifications into the three
 * public events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表格配置定义
    /// </summary>
    public class GSPDBGridSetting : GSPDBCustomGridSetting
    {
        #region events

        /// <summary>
        /// Raised from RefreshCols, RefreshTitleCell and RefreshFilterCell, and only when a handler
        /// is attached.
        /// </summary>
        public event EventHandler<ColRefreshedEventArgs> ColRefreshed;
        public event EventHandler<TitleCellRefreshedEventArgs> TitleCellRefreshed;
        public event EventHandler<FilterRefreshedEventArgs> FilterCellRefreshed;

        #endregion

        #region 内部字段
        
        /// <summary>
        /// Internal, so other classes in this assembly can reach the collections directly; the
        /// public properties expose getters only.
        /// </summary>
        internal GSPDBColSettings FColSettings;
        
        internal GSPDBTitleRows FTitleRows;

        internal GSPDBFilterRows FFilterRows;

        internal GSPDBTableSettings FTableSettings;

        private bool FAllowSort;

        private string FSortFieldNames = string.Empty;

        private int FAscImageIndex;

        private int FDescImageIndex;

        private bool FTotalRowAtFooter;
        #endregion

        #region 属性

        /// <summary>
        /// 允许点击标题排序
        /// </summary>
        public bool AllowSort
        {
            get { return FAllowSort; }
            set{ FAllowSort = value; }
        }

        /// <summary>
        /// 默认排序字段
        /// </summary>
        public string SortFieldNames
        {
			get { return FSortFieldNames; }
            set{ FSortFieldNames = value; }
        }

        /// <summary>
        /// 获取ImageIndex对象（向上）获取相应的图片引用
        /// </summary>
        public int AscImageIndex
        {
            get { return FAscImageIndex; }
            set { FAscImageIndex = value; }
        }

        /// <summary>
        /// 获取ImageIndex对象（向下）获取相应的图片引用
        /// </summary>
        public int DescImageIndex
        {
            get { return FDescImageIndex; }
            set { FDescImageIndex = value; }
        }

        /// <summary>
        /// 统计行是否显示在尾部
        /// </summary>
        public bool TotalRowAtFooter
        {
            get { return FTotalRowAtFooter; }
            set { FTotalRowAtFooter = value; }
        }

        /// <summary>
        /// 列定义集合
        /// </summary>
        public GSPDBColSettings ColSettings
        {
            get { return FColSettings; }
        }

        /// <summary>
        /// 标题行集合
        /// </summary>
        public GSPDBTitleRows TitleRows
        {
            get { return FTitleRows; }
        }

        /// <summary>
        /// 带过滤功能的行集合
        /// </summary>
        public GSPDBFilterRows FilterRows
        {
            get { return FFilterRows; }
        }

        /// <summary>
        /// 表格项集合
        /// </summary>
        public GSPDBTableSettings TableSettings
        {
            get { return FTableSettings; }
        }

        protected override void DoLoadFromFile(string AFileName)
        {
            GSPDBGridSettingXMLReader.Read(AFileName, this);
        }

        protected override void DoLoadFromXML(IXMLDocument AXMLDoc)
		{
            GSPDBGridSettingXMLReader.Read(AXMLDoc, this);
		}

        protected override void DoSaveToXML(IXMLDocument AXMLDoc)
		{
            GSPDBGridSettingXMLWriter.Write(AXMLDoc, this);
		}

        protected override string GetSaveDialogDefaultExt()
        {
            string Result = "GSF";
            return Result;
        }

        protected override string GetSaveDialogFilter()
        {
            string Result = "GridSetting Files(*.GSF)|*.GSF";
            return Result;
        }
        #endregion

        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public GSPDBGridSetting()
            : base()
        {
            FColSettings = new GSPDBColSettings(this);
            FTitleRows = new GSPDBTitleRows(this);
            FFilterRows = new GSPDBFilterRows(this);
            FTableSettings = new GSPDBTableSettings(this);

            ExtPropDefs = new BRITETIXExtPropDefs();
            
            FixedCols = 1;
            FixedEditRows = 0;
            FixedEditCols = 0;
            LeftMargin = 2;
            RightMargin = 2;
            TopMargin = 2;
            BottomMargin = 2;
            GridLineWidth = 1;
            GridLineColor = GSPDBGridSettingConsts.CDefGridLineColor;
            GridColor = GSPDBGridSettingConsts.CDefGridColor;
            BoundLineColor = GSPDBGridSettingConsts.CDefBoundLineColor;
            InvalidValueLabel = "!非法值";
            // Both sort image indexes start at -1 rather than 0.
            FAscImageIndex = -1;
            FDescImageIndex = -1;

            Editing = true;
            VertLine = true;
            HorzLine = true;
            ColSizing = true;
            ColMoving = true;
            RangeSelect = true;
            AllowSelectRow = true;
            AllowSelectCol = true;
            AllowSelectAll = true;
            MultiSelection = true;
            AutoThemeAdapt = true;
            ShowFixedRow = true;
            Allow3DStyle = true;
            AllowCopyPaste = true;
            BorderStyle = true;
            UseBlendColor = true;
            FTotalRowAtFooter = true;
            DesignState = true;
            // Sets the base-class persistence mode to loading from file.
            this.PersistentStyle = PersistentStyle.psFromFile;
        }

        protected override void ClearCompileInfo()
        {
            // Teardown goes in the same order as Compile: columns, title rows, filter rows,
            // tables, then extended property definitions.
            FColSettings.ClearCompileInfo();
            FTitleRows.ClearCompileInfo();
            FFilterRows.ClearCompileInfo();
            FTableSettings.ClearCompileInfo();

            ExtPropDefs.ClearCompileInfo();
        }

        public override void ClearData()
        {
            FTitleRows.Clear();
            FFilterRows.Clear();
            FColSettings.Clear();
            FTableSettings.Clear();
        }

        /// <summary>
        /// Works on the first table setting only and returns when there is none or no table is
        /// bound to it. It then compiles every item of each header row and each total row, leaving
        /// field settings and rules alone.
        /// </summary>
        public void CompileExpandRow() 
        {
            if (FTableSettings.Count == 0)
            {
                return;
            }            
            GSPDBTableSetting tableSetting = TableSettings[0];
            if (tableSetting.Table == null)
                return;

            for (int i = 0; i < tableSetting.HeaderRowCount; i++)
            {
                for (int j = 0; j < tableSetting.HeaderRows[i].Count; j++)
                {
                    tableSetting.HeaderRows[i][j].Compile();
                }
            }
            for (int i = 0; i < tableSetting.TotalRowCount; i++)
            {
                for (int j = 0; j < tableSetting.TotalRows[i].Count; j++)
                {
                    tableSetting.TotalRows[i][j].Compile();
                }
            }
        }

        protected override void Compile()
        {
            FColSettings.Compile();
            FTitleRows.Compile();
            FFilterRows.Compile();
            FTableSettings.Compile();

            ExtPropDefs.Compile();
        }

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="AStream">数据流</param>
        public override void LoadFromStream(Stream AStream)
        {
            // Old columns are dropped before anything is read.
            if (FColSettings != null)
                FColSettings.Clear();
            base.LoadFromStream(AStream);
            // These five fields follow the base data in the same order SaveToStream writes them.
            FAllowSort = StreamHelper.ReadBoolFromStream(AStream);
            FSortFieldNames = StreamHelper.ReadStrFromStream(AStream);
            FAscImageIndex = StreamHelper.ReadIntFromStream(AStream);
            FDescImageIndex = StreamHelper.ReadIntFromStream(AStream);
            FTotalRowAtFooter = StreamHelper.ReadBoolFromStream(AStream);


            // Columns must be loaded before title, filter and table data, because new filter rows
            // and table items take their cell and field counts from ColSettings.Count when they
            // are built.
            FColSettings.LoadFromStream(AStream);
            FTitleRows.LoadFromStream(AStream);
            FFilterRows.LoadFromStream(AStream);
            FTableSettings.LoadFromStream(AStream);
        }

        /// <summary>
        /// Snapshots each column's current display width and position as its origin values, e.g. a
        /// column shown 80 wide at position 2 gets OriginWidth 80 and OriginIndex 2.
        /// </summary>
        protected override void LoadGridSetting()
        {
            for (int i = 0; i < FColSettings.Count; i++)
            {
                ColSettings[i].OriginWidth = ColSettings[i].DisplayWidth;
                ColSettings[i].OriginIndex = ColSettings[i].Index;
            }
             
        }

        public override void SaveToFile(string AFileName)
        {
            // Saving to a file goes through the XML writer, not the binary stream format.
            GSPDBGridSettingXMLWriter.Write(AFileName, this, false);
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="AStream">数据流</param>
        public override void SaveToStream(Stream AStream)
        {
            // Write order must mirror LoadFromStream: base data, the five own fields, then
            // columns, title rows, filter rows and tables.
            base.SaveToStream(AStream);
            StreamHelper.WriteBoolToStream(AStream, FAllowSort);
            StreamHelper.WriteStrToStream(AStream, FSortFieldNames);
            StreamHelper.WriteIntToStream(AStream, FAscImageIndex);
            StreamHelper.WriteIntToStream(AStream, FDescImageIndex);
            StreamHelper.WriteBoolToStream(AStream, FTotalRowAtFooter);


            FColSettings.SaveToStream(AStream);
            FTitleRows.SaveToStream(AStream);
            FFilterRows.SaveToStream(AStream);
            FTableSettings.SaveToStream(AStream);
        }

        /// <summary>
        /// Wraps the given columns in event arguments and raises ColRefreshed for them.
        /// </summary>
        internal void RefreshCols(IEnumerable<GSPDBColSetting> colSettings)
        {
            if (ColRefreshed != null)
            {
                ColRefreshed(this, new ColRefreshedEventArgs(colSettings));
            }
        }

        internal void RefreshTitleCell(GSPDBTitleCell titleCell)
        {
            if (TitleCellRefreshed != null)
            {
                TitleCellRefreshed(this, new TitleCellRefreshedEventArgs(titleCell));
            }
        }

        /// <summary>
        /// Called from a filter cell's OnRefreshValue when its parser reports a new value.
        /// </summary>
        internal void RefreshFilterCell(GSPDBFilterCell filterCell) 
        {
            if (FilterCellRefreshed != null)
            {
                FilterCellRefreshed(this, new FilterRefreshedEventArgs(filterCell));
            }
        }
        #endregion
    }
}
