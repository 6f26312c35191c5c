/*
 * Describes one data table bound into a grid: where its data comes from, its per-column field
 * settings, edit rules, extra header and total rows, optional virtual data set links and extended
 * properties. The live data objects (view, table, cross view, tag) are held only in memory.
 * Everything else is written to and read from a binary stream in one fixed field order. Compile
 * runs only when a table is bound; it compiles field settings, header rows, total rows and finally
 * the rules against the table schema, and ClearCompileInfo releases the same parts. Clone saves
 * the setting to a memory stream and loads it into a new instance with the same owner.
 */
using System;
using System.IO;
using System.Collections;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.Core;
using Braletor.Common.IO;


namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表格项定义
    /// </summary>
	public class GSPDBTableSetting
    {
        #region 内部字段
        private IGSPView _view;
        private IGSPView _crossView;
        #endregion

        #region 属性
        /// <summary>
        /// 所属数据库
        /// </summary>
        public IGSPDatabase Database
        {
            get
            {
                // Null when the grid setting's tag is null or is not a database object.
                return GridSetting.Tag == null ? null : GridSetting.Tag as IGSPDatabase;
            }
        }

        /// <summary>
        /// 缺省行高
        /// </summary>
        public int DefRowHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 字段定义
        /// </summary>
        public GSPDBFieldSettings FieldSettings 
        { 
			get; 
			private set; 
		}

        /// <summary>
        /// 扩展属性定义
        /// </summary>
        public BRITETIXExtPropDefs ExtPropDefs
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否定义了表头行
        /// </summary>
        public bool HasHeaderRow
        {
            get
            {
                return HeaderRows.Count > 0;
            }
        }

        /// <summary>
        /// 是否定义了统计行
        /// </summary>
        public bool HasTotalRow
        {
            get
            {
                return TotalRows.Count > 0;
            }
        }

        /// <summary>
        /// 数据来源数据库名称
        /// </summary>
        public string RefDatabaseName
        {
            get;
            set;
        }

        /// <summary>
        /// 数据来源表名
        /// </summary>
        public string RefTableName
        {
            get;
            set;
        }

        /// <summary>
        /// 数据来源Schema名称.表名
        /// </summary>
        public string RefFullName
        {
            get
            {
                // Database and table names are joined with a dot when a database name is set, e.g.
                // "D" and "T" give "D.T"; with an empty or null database name the table name alone
                // is returned.
                if (!string.IsNullOrEmpty(RefDatabaseName))
                    return RefDatabaseName + "." + RefTableName;
                else
                    return RefTableName;
            }
        }

        /// <summary>
        /// 编辑规则
        /// </summary>
        public GSPDBGridRules Rules
        {
			get; 
			private set; 
        }

        /// <summary>
        /// 表格表结构定义
        /// </summary>
        public IGSPTableSchema TableSchema 
        {
            get
            {
                return (Table == null) ? null : Table.TableSchema;
            }
        }

        /// <summary>
        /// 表格表对象
        /// </summary>
        public IGSPTable Table 
        { 
            get;
            set;
        }

        /// <summary>
        /// 表格视图
        /// </summary>
        public IGSPView View 
        {
            get
            {
                return _view;
            }
            set
            {
                // Setting a view also rebinds Table to the view's table, and clearing the view
                // clears Table; assigning Table directly leaves the view as it was.
                _view = value;
                if (value == null)
                {
                    Table = null;
                }
                else
                    Table = value.Table;
            }
        }

        /// <summary>
        /// 交叉表格表结构定义
        /// </summary>
        public IGSPTableSchema CrossTableSchema 
        {
            get
            {
                return (CrossTable != null) ? CrossTable.TableSchema : null;
            }
        }

        /// <summary>
        /// 交叉表格表对象
        /// </summary>
        public IGSPTable CrossTable 
        { 
            get;
            set;
        }

        /// <summary>
        /// 交叉表格视图
        /// </summary>
        public IGSPView CrossView
        {
            get
            {
                return _crossView;
            }
            set
            {
                // Same pairing as View: CrossTable follows the cross view's table.
                _crossView = value;
                if (value == null)
                {
                    CrossTable = null;
                }
                else
                    CrossTable = value.Table;
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// 表头行个数
        /// </summary>
        public int HeaderRowCount
        {
            get
            {
                return HeaderRows.Count;
            }
        }

        /// <summary>
        /// 统计行个数
        /// </summary>
        public int TotalRowCount
        {
            get
            {
                return TotalRows.Count;
            }
        }

        /// <summary>
        /// 扩展表头行集合
        /// </summary>
        public CollectionBase<GSPDBHeaderRowFieldSettings> HeaderRows
        {
            get;
            private set;
        }

        /// <summary>
        /// 扩展统计行集合
        /// </summary>
        public CollectionBase<GSPDBTotalRowFieldSettings> TotalRows
        {
            get;
            private set;
        }

        /// <summary>
        /// 是否已定制虚拟数据集
        /// </summary>
        public bool CustomDataSource
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集关联上级视图名
        /// </summary>
        public string MasterViewName
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集关联本级字段
        /// </summary>
        public string SelfFieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集关联上级视图字段
        /// </summary>
        public string MasterFieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集主键字段名
        /// </summary>
        public string PrimaryKeyFieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集父键字段名
        /// </summary>
        public string ParentKeyFieldName
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集是否树型关联
        /// </summary>
        public bool IsTree
        {
            get;
            set;
        }

        /// <summary>
        /// 虚拟数据集是否上级视图驱动的树
        /// </summary>
        public bool IsTreeWithMasterView
        {
            get;
            set;
        }

        /// <summary>
        /// 统计样式
        /// </summary>
        public GSPDBTotalStyle TotalStyle 
        { 
            get;
            set;
        }

        /// <summary>
        /// Reset to false at the start of each Compile that has a bound table; not written to the
        /// stream.
        /// </summary>
        public bool NeedExpandTotalExpr
        {
            get;
            set;
        }

        /// <summary>
        /// Set on copies made by Clone before they load their data; not written to the stream.
        /// </summary>
        public bool CloneFlag
        {
            get;
            set;
        }

        /// <summary>
        /// 获取设置对象
        /// </summary>
        public GSPDBGridSetting GridSetting
        {
            get
            {
                return Owner.GridSetting;
            }
        }
        
        /// <summary>
        /// 表格项拥有者
        /// </summary>
        public GSPDBTableSettings Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// 索引
        /// </summary>
        public int Index
        {
            get
            {
                // Linear search in the owner list; -1 for a setting, such as a fresh clone, that
                // has not been added to it.
                return Owner.IndexOf(this);
            }
        }

        #endregion

        #region public
        public GSPDBTableSetting(GSPDBTableSettings owner)
        {
            // The owner must already have a grid setting, because field settings are sized from
            // its column count below.
            Owner = owner;

            this.RefDatabaseName = string.Empty;
            this.RefTableName = string.Empty;

            this.MasterViewName = string.Empty;
            this.SelfFieldName = string.Empty;
            this.MasterFieldName = string.Empty;
            this.PrimaryKeyFieldName = string.Empty;
            this.ParentKeyFieldName = string.Empty;
            
            DefRowHeight = 18;
            Rules = new GSPDBGridRules();
            FieldSettings = new GSPDBFieldSettings(this);
            // One field setting per current column, so columns must exist before a table setting
            // is created or loaded.
            FieldSettings.SetCount(owner.GridSetting.ColSettings.Count);

            TotalRows = new CollectionBase<GSPDBTotalRowFieldSettings>();
            HeaderRows = new CollectionBase<GSPDBHeaderRowFieldSettings>();

            ExtPropDefs = new BRITETIXExtPropDefs();
            
			// Tree linking is on by default for both flags.
			IsTree = true;
			IsTreeWithMasterView = true;
        }

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            // Read order must match SaveToStream field by field; the table name comes before the
            // database name.
            RefTableName = StreamHelper.ReadStrFromStream(stream);
            RefDatabaseName = StreamHelper.ReadStrFromStream(stream);
            DefRowHeight = StreamHelper.ReadIntFromStream(stream);
            CustomDataSource = StreamHelper.ReadBoolFromStream(stream);
            MasterViewName = StreamHelper.ReadStrFromStream(stream);
            SelfFieldName = StreamHelper.ReadStrFromStream(stream);
            MasterFieldName = StreamHelper.ReadStrFromStream(stream);
            PrimaryKeyFieldName = StreamHelper.ReadStrFromStream(stream);
            ParentKeyFieldName = StreamHelper.ReadStrFromStream(stream);
            IsTree = StreamHelper.ReadBoolFromStream(stream);
            IsTreeWithMasterView = StreamHelper.ReadBoolFromStream(stream);
            // The style is stored as its integer value and cast back.
            TotalStyle = (GSPDBTotalStyle)StreamHelper.ReadIntFromStream(stream);
            Rules.LoadFromStream(stream);
            FieldSettings.LoadFromStream(stream);

            // Header rows are rebuilt: the count is read, the list cleared, then each new row
            // loads itself and is appended.
            int count = StreamHelper.ReadIntFromStream(stream);
            this.HeaderRows.Clear();
            for (int i = 0; i < count; i++)
            {
                GSPDBHeaderRowFieldSettings item = new GSPDBHeaderRowFieldSettings(this);
                item.LoadFromStream(stream);
                HeaderRows.Add(item);
            }

            // Total rows follow the same count-then-items pattern.
            int count1 = StreamHelper.ReadIntFromStream(stream);
            this.TotalRows.Clear();
            for (int i = 0; i < count1; i++)
            {
                GSPDBTotalRowFieldSettings item = new GSPDBTotalRowFieldSettings(this);
                item.LoadFromStream(stream);
                TotalRows.Add(item);
            }
            ExtPropDefs.LoadFromStream(stream);
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="stream">数据流</param>
        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteStrToStream(stream, RefTableName);
            StreamHelper.WriteStrToStream(stream, RefDatabaseName);
            StreamHelper.WriteIntToStream(stream, DefRowHeight);
            StreamHelper.WriteBoolToStream(stream, CustomDataSource);
            StreamHelper.WriteStrToStream(stream, MasterViewName);
            StreamHelper.WriteStrToStream(stream, SelfFieldName);
            StreamHelper.WriteStrToStream(stream, MasterFieldName);
            StreamHelper.WriteStrToStream(stream, PrimaryKeyFieldName);
            StreamHelper.WriteStrToStream(stream, ParentKeyFieldName);
            StreamHelper.WriteBoolToStream(stream, IsTree);
            StreamHelper.WriteBoolToStream(stream, IsTreeWithMasterView);
            StreamHelper.WriteIntToStream(stream, (int)TotalStyle);
            Rules.SaveToStream(stream);
            FieldSettings.SaveToStream(stream);
            // A count precedes each row list so LoadFromStream can rebuild it.
            StreamHelper.WriteIntToStream(stream, HeaderRows.Count);
            for (int i = 0; i < HeaderRows.Count; i++) 
            {
                HeaderRows[i].SaveToStream(stream);
            }
            StreamHelper.WriteIntToStream(stream, TotalRows.Count);
            for (int i = 0; i < TotalRows.Count; i++)
            {
                TotalRows[i].SaveToStream(stream);
            }
            ExtPropDefs.SaveToStream(stream);
        }

        public void Compile() 
        {
            // With no bound table nothing is compiled, and NeedExpandTotalExpr keeps its previous
            // value.
            if (Table == null)
                return;
            NeedExpandTotalExpr = false;
            FieldSettings.Compile();
            foreach (GSPDBHeaderRowFieldSettings extRow in HeaderRows) 
            {
                extRow.Compile();
            }
            foreach (GSPDBTotalRowFieldSettings totalRow in TotalRows) 
            {
                totalRow.Compile();
            }
            // Rules compile last, against the schema and table of the bound table.
            Rules.Compile(this, TableSchema, Table);
        }

        /// <summary>
        /// Unlike Compile, this does not check for a bound table, so it also runs on settings that
        /// were never compiled.
        /// </summary>
        public void ClearCompileInfo() 
        {
            FieldSettings.ClearCompileInfo();
            foreach (GSPDBHeaderRowFieldSettings extRow in HeaderRows)
            {
                extRow.ClearCompileInfo();
            }
            foreach (GSPDBTotalRowFieldSettings totalRow in TotalRows)
            {
                totalRow.ClearCompileInfo();
            }
            foreach (GSPDBGridRule rule in Rules)
            {
                rule.ClearCompileInfo();
            }
        }

		public GSPDBTableSetting Clone()
		{
			// The copy goes through the binary format, so only streamed fields carry over; View,
			// Table, CrossView, CrossTable, Tag and NeedExpandTotalExpr stay unset in the copy.
			using (MemoryStreamEx MemStream = new MemoryStreamEx())
			{
                this.SaveToStream(MemStream);
				MemStream.Flush();
				// Rewind so the new setting reads from the first byte written.
				MemStream.Position = 0;
                // The copy shares the owner but is not added to the owner's list here.
                GSPDBTableSetting newTable = new GSPDBTableSetting(Owner);
                newTable.CloneFlag = true;
				newTable.LoadFromStream(MemStream);
				return newTable;
			}
		}
        #endregion
    }  
}
