/*
 * Holds the filter rows of a grid setting. Each row keeps one cell per column, and each cell keeps
 * a caption, editor name, merge ID and format, written to and read back from a binary stream in a
 * fixed order. Compiling a cell decides whether its caption is plain text or an expression. For an
 * expression it builds a parser whose RefreshValue event goes to the grid setting, which raises
 * FilterCellRefreshed for that cell. Rows get as many cells as the grid setting has columns when
 * they are built, so column settings must be in place before rows are created or loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using Braletor.BRITETIX.WinForm;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表格带过滤功能的行单元格
    /// </summary>
    public class GSPDBFilterCell
    {
        /// <summary>
        /// Position of this cell in its row, found by a linear search on each read; it is -1 once
        /// the cell has been removed from the row.
        /// </summary>
        public int Index
        {
            get
            {
                return Owner.Cells.IndexOf(this);
            }
        }

        /// <summary>
        /// 值是否为纯字符串
        /// </summary>
        public bool IsLabel 
        { 
            get; 
            private set; 
        }        

        /// <summary>
        /// 标题
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// 编辑器名称
        /// </summary>
        public string EditorName 
        {
            get;
            set;
        }

        /// <summary>
        /// 合并ID
        /// </summary>
        public int MergeID
        {
            get;
            set;
        }

        /// <summary>
        /// Reads the column setting at the cell's own position, so it relies on cell positions
        /// matching column positions one to one.
        /// </summary>
        public bool IsFixedCol
        {
            get
            {
                return GridSetting.ColSettings[Index].IsFixedCol;
            }
        }

        /// <summary>
        /// 格式
        /// </summary>
        public GSPDBCellFormat CellFormat
        {
            get;
            set;
        }

        /// <summary>
        /// 行单元格解析器
        /// </summary>
        public GSPDBGridSettingParser Parser
        {
            get;
            private set;
        }

        public GSPDBGridSetting GridSetting
        {
            get
            {
                return Owner.GridSetting;
            }
        }

        /// <summary>
        /// 所属过滤行
        /// </summary>
        public GSPDBFilterRow Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts with empty caption and editor name and a fresh format; MergeID stays 0 and no
        /// parser exists until Compile runs.
        /// </summary>
        public GSPDBFilterCell(GSPDBFilterRow row)
		{
			Owner = row;
			
			Caption = string.Empty;
			EditorName = string.Empty;			
            CellFormat = new GSPDBCellFormat();
		}

        /// <summary>
        /// Called by the parser when its value changes; passes the cell to the grid setting so
        /// FilterCellRefreshed subscribers can act on it.
        /// </summary>
        private void OnRefreshValue(object sender, RefreshValueEventArgs e)
        {
			  GridSetting.RefreshFilterCell(this);
        }

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            // Field order must match SaveToStream exactly: caption, editor name, merge ID, then
            // the format block.
            Caption = StreamHelper.ReadStrFromStream(stream);
            EditorName = StreamHelper.ReadStrFromStream(stream);
            MergeID = StreamHelper.ReadIntFromStream(stream);
            CellFormat.LoadFromStream(stream);
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="stream">数据流</param>
        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteStrToStream(stream, Caption);
            StreamHelper.WriteStrToStream(stream, EditorName);
            StreamHelper.WriteIntToStream(stream, MergeID);
            CellFormat.SaveToStream(stream);
        }

        public void Compile()
        {
            // Unhook and dispose any parser from an earlier compile first, so recompiling never
            // leaves an old parser still raising refreshes for this cell.
            if (Parser != null)
            {
                Parser.RefreshValue -= new RefreshValueEventHandler(this.OnRefreshValue);
                Parser.Dispose();
                Parser = null;
            }

            // A label caption is shown as it is and gets no parser.
            IsLabel = ConfigurationHelper.TextIsLabel(Caption);

            if (!IsLabel)
            {
                // The first character is dropped as the expression marker and surrounding spaces
                // are trimmed; e.g. a non-label caption of "xA + B " gives the expression "A + B".
                String captionExpr = Caption.Substring(1).Trim();//分隔符

                Parser = new GSPDBGridSettingParser(GridSetting, captionExpr, null);
                Parser.RefreshValue += new RefreshValueEventHandler(this.OnRefreshValue);

            }
        }

        /// <summary>
        /// Releases the parser the same way Compile does, leaving IsLabel at its last computed
        /// value.
        /// </summary>
        public void ClearCompileInfo()
        {
            if (Parser != null)
            {
                Parser.RefreshValue -= new RefreshValueEventHandler(this.OnRefreshValue);
                Parser.Dispose();
                Parser = null;
            }
        }
    }

    /// <summary>
    /// 表格带过滤功能的行
    /// </summary>
    public class GSPDBFilterRow
    {
        /// <summary>
        /// 行高
        /// </summary>
        public int RowHeight
        {
            get;
            set;
        }

        /// <summary>
        /// 单元格集合
        /// </summary>
        public CollectionBase<GSPDBFilterCell> Cells
        {
            get;
            private set;
        }

        /// <summary>
        /// 单元格个数
        /// </summary>
        public int CellCount
        {
            get
            {
                return Cells.Count;
            }
        }

        /// <summary>
        /// 根据索引获取单元格对象
        /// <param name="index">索引</param>
        /// <returns></returns>
        /// </summary>
        public GSPDBFilterCell this[int index]
        {
            get
            {
                return Cells[index];
            }
        }

        /// <summary>
        /// 根据标题获取过滤单元格
        /// </summary>
        /// <param name="caption">标题</param>
        /// <returns></returns>
        public GSPDBFilterCell this[string caption]
        {
            get
            {
                // Case-insensitive match; the first cell whose caption matches wins, and null
                // comes back when none does.
                foreach (GSPDBFilterCell cell in Cells)
                {
                    if (string.Compare(cell.Caption, caption, true) == 0)
                        return cell;
                }
                return null;
            }
        }

        public GSPDBGridSetting GridSetting
        {
            get;
            private set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="settings">所属设置对象</param>
        public GSPDBFilterRow(GSPDBGridSetting settings)
        {
            // One cell per current column; this does not follow later changes to the column count,
            // which SetCellCount adjusts.
            this.GridSetting = settings;
            Cells = new CollectionBase<GSPDBFilterCell>();
            for (int i = 0; i < settings.ColSettings.Count; i++)
            {
                Cells.Add(new GSPDBFilterCell(this));
            }
            // Default height used when nothing is loaded.
            RowHeight = 20;
        }

        public void Compile()
        {
            for (int i = 0; i < CellCount; i++)
            {
                this[i].Compile();
            }
        }

        public void ClearCompileInfo()
        {
            for (int i = 0; i < CellCount; i++)
            {
                this[i].ClearCompileInfo();
            }
        } 

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            // Only the height and the cells already present are read; the stream carries no cell
            // count, so the row must already have as many cells as when it was saved.
            RowHeight = StreamHelper.ReadIntFromStream(stream);
            for (int i = 0; i < CellCount; i++)
            {
                this[i].LoadFromStream(stream);
            }
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="stream">数据流</param>
        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, RowHeight);
            for (int i = 0; i < CellCount; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        /// <summary>
        /// 设置单元格个数
        /// </summary>
        /// <param name="count">单元格个数</param>
        public void SetCellCount(int count)
        {
            // Growing appends blank cells at the end; shrinking removes from the last cell
            // backwards, e.g. going from 5 to 3 removes positions 4 then 3, releasing each cell's
            // parser and handler before removal.
            if (count == Cells.Count)
                return;
            int oldCount = Cells.Count;
            if (count > oldCount)
            {
                for (int i = oldCount; i < count; i++)
                {
                    Cells.Add(new GSPDBFilterCell(this));
                }
            }
            else
            {
                for (int i = oldCount - 1; i >= count; i--)
                {
                    Cells[i].ClearCompileInfo();
                    Cells.RemoveAt(i);
                }
            }
        }

    }

    /// <summary>
    /// 表格带过滤功能的行集合
    /// </summary>
    public class GSPDBFilterRows : List<GSPDBFilterRow>
    {
        public GSPDBGridSetting GridSetting { get; private set; }

        public GSPDBFilterRows(GSPDBGridSetting gridSetting)
        {
            GridSetting = gridSetting;
        }

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            // Rows are rebuilt, not updated: the list is cleared and each new row, already sized
            // to the current column count, is added before it reads its own data.
            int count = StreamHelper.ReadIntFromStream(stream);
            Clear();
            for (int i = 0; i < count; i++)
            {
                GSPDBFilterRow row = new GSPDBFilterRow(GridSetting);
                Add(row);
                row.LoadFromStream(stream);
            }
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="stream">数据流</param>
        public void SaveToStream(Stream stream)
        {
            // Row count comes first so LoadFromStream knows how many rows to rebuild.
            StreamHelper.WriteIntToStream(stream, Count);
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        public void Compile()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].Compile();
            }
        }

        public void ClearCompileInfo()
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].ClearCompileInfo();
            }
        } 
    }  
}
