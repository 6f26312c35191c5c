/*
 * Describes one cell of a record grid. The cells sit in the owner grid's FieldSettings list in
 * row-major order with ColCount cells per row, so row, column and table index are all derived from
 * the cell's list position. DataSourceID selects which RecordSettings entry supplies the record,
 * table and reference name. Compile builds an optional parser for the visibility condition. Stream
 * persistence appends DataSourceID and IsPasswordChar after the base class data, and both load and
 * save use that same order.
 */
using System;
using System.IO;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class GSPDBRecordFieldSetting : GSPDBCustomFieldSetting
    {
        #region property
        public GSPDBRecordFieldSettings Owner { get; private set; }
        /// <summary>
        /// 单元行号
        /// </summary>
        public int RowNo
        {
            // Row is the list position divided by ColCount; for example, with ColCount 3, position
            // 7 is row 2. A ColCount of 0 throws DivideByZeroException.
            get
            {
                int idx = RecordGridSetting._fieldSettings.IndexOf(this);
                return idx / RecordGridSetting.ColCount;
            }
        }

        /// <summary>
        /// 单元列号
        /// </summary>
        public int ColNo
        {
            get
            {
                // Column is the position modulo ColCount; for example, position 7 with ColCount 3
                // gives column 1. A cell missing from the list gives -1.
                int index = RecordGridSetting.FieldSettings.IndexOf(this);
                return index % RecordGridSetting.ColCount;
            }
        }

        /// <summary>
        /// 是否显示
        /// </summary>
        public bool Visible { get; set; }

        private string _visibleCondition = string.Empty;
        /// <summary>
        /// 条件表达式
        /// </summary>
        public string VisibleCondition
        {
            get { return _visibleCondition; }
            set { _visibleCondition = value; }
        }

        /// <summary>
        /// 流程条件编译器
        /// </summary>
        public GSPDBGridSettingParser VisibleConditionParser { get; private set; }

        /// <summary>
        /// 记录集索引
        /// </summary>
        public int DataSourceID { get; set; }

        /// <summary>
        /// 是否密码样式
        /// </summary>
        public bool IsPasswordChar { get; set; }

        /// <summary>
        /// 网格设置
        /// </summary>
        public override GSPDBCustomGridSetting CustomGridSetting
        {
            get { return Owner.GridSetting; }
        }

        public GSPDBRecordSetting RecordSetting
        {
            get
            {
                // Returns null only when there are no record settings. Otherwise DataSourceID must
                // be a valid index into RecordSettings.
                if (Owner.GridSetting.RecordSettings.Count == 0)
                    return null;
                else
                    return Owner.GridSetting.RecordSettings[DataSourceID];
            }
        }


        public GSPDBRecordGridSetting RecordGridSetting
        {
            get { return Owner.GridSetting; }
        }

        /// <summary>
        /// 单元索引
        /// </summary>
        public override int Index
        {
            get { return RecordGridSetting.FieldSettings.IndexOf(this); }
        }

        /// <summary>
        /// 单元显示数据类型
        /// </summary>
        public override int DisplayExprDataType
        {
            get
            {
                if (Owner.GridSetting.DesignState)
                    throw new BRITETIXConfigurationException(Strings.SNeedRunState);
                // Throws in design state. At run time a cell without a display parser reports 12,
                // and one with a parser reports that parser's result type.
                return DisplayParser == null ? 12 : DisplayParser.Parser.ResultDataType;
            }
        }
        #endregion

        #region method
        public void Assign(GSPDBRecordFieldSetting AFieldSetting)
        {
            // Copies by saving the source to a memory stream and loading it back, so only the
            // persisted values are copied and Owner stays unchanged.
            using (MemoryStreamEx ms = new MemoryStreamEx())
            {
                AFieldSetting.SaveToStream(ms);
                ms.Position = 0;
                this.LoadFromStream(ms);
            }
        }

        /// <summary>
        /// 清除编译信息
        /// </summary>
        public override void ClearCompileInfo()
        {
            // Restores the defaults IsLabel false and Visible true, and releases any compiled
            // condition parser.
            base.ClearCompileInfo();
            IsLabel = false;
            Visible = true;
            if (VisibleConditionParser != null)
            {
                VisibleConditionParser.Dispose();
                VisibleConditionParser = null;
            }
        }

        /// <summary>
        /// 编译
        /// </summary>
        public override void Compile()
        {
            // The previous condition parser is disposed first, so a recompile never keeps a parser
            // for an old condition.
            if (VisibleConditionParser != null)
            {
                VisibleConditionParser.Dispose();
                VisibleConditionParser = null;
            }
            try
            {
                IsLabel = false;
                base.Compile();
                string condition = ConfigurationHelper.TrimExpression(_visibleCondition);
                // A blank condition leaves no parser. When a data source exists, the parser is
                // bound to that record's table; otherwise it gets a null table.
                if (!string.IsNullOrEmpty(condition))
                    if (BRITETIXRecord == null)
                        VisibleConditionParser = new GSPDBGridSettingParser(Owner.GridSetting, condition, null);
                    else
                        VisibleConditionParser = new GSPDBGridSettingParser(Owner.GridSetting, condition, BRITETIXRecord.Table);
            }
            catch
            {
                // When the grid ignores invalid cells, a compile error is swallowed and the cell
                // can be left without a condition parser.
                if (!Owner.GridSetting.IgnoreInvalidCell)
                    throw;
            }
        }
        #endregion

        public GSPDBRecordFieldSetting(GSPDBRecordFieldSettings owner)
        {
            Owner = owner;
            Visible = true;
        }

        protected override bool DesignMode
        {
            get { return Owner.GridSetting.DesignState; }
        }

        protected override void OnRefreshValue(object sender, RefreshValueEventArgs e)
        {
            // Only a record grid owner is refreshed; any other owner type is ignored.
            GSPDBRecordGrid recordGird = e.Parser.GridSetting.Owner as GSPDBRecordGrid;
            if (recordGird != null)
            {
                recordGird.Refresh();
            }
        }
        public IGSPRecord BRITETIXRecord
        {
            get
            {
                if (Owner.GridSetting.RecordSettings.Count == 0)
                    return null;
                else
                    return Owner.GridSetting.RecordSettings[DataSourceID].BRITETIXRecord;
            }
        }

        public override void LoadFromStream(Stream AStream)
        {
            base.LoadFromStream(AStream);
            // Read in the same order that SaveToStream writes, after the base class data.
            DataSourceID = StreamHelper.ReadIntFromStream(AStream);
            IsPasswordChar = StreamHelper.ReadBoolFromStream(AStream);
        }

        protected override string RefFullName
        {
            // Indexes RecordSettings without the empty-list check that RecordSetting performs, so
            // a matching entry must exist.
            get { return Owner.GridSetting.RecordSettings[DataSourceID].RefFullName; }
        }

        public override void SaveToStream(Stream AStream)
        {
            base.SaveToStream(AStream);
            StreamHelper.WriteIntToStream(AStream, DataSourceID);
            StreamHelper.WriteBoolToStream(AStream, IsPasswordChar);
        }

        public override IGSPTable Table
        {
            get
            {
                if (BRITETIXRecord == null)
                    return null;
                else
                    return BRITETIXRecord.Table;
            }
        }

        protected override int TableIndex
        {
            get
            {
                // Uses the same position divided by ColCount as RowNo.
                int idx = RecordGridSetting.FieldSettings.IndexOf(this);
                return idx / RecordGridSetting.ColCount;
            }
        }
		
        public override IGSPTableSchema TableSchema
        {
            get
            {
                if (Table == null)
                    return null;
                else
                    return Table.TableSchema;
            }
        }
    }
}
