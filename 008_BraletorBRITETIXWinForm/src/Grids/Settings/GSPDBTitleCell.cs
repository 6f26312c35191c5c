/*
 * Cell of a grid title row: it holds a caption, merge ID and format and saves and loads them in
 * that order. On Compile it turns a non-label caption into an expression parser. When that parser
 * reports a new value, the cell asks the grid setting, reached through its row and that row's
 * owner, to raise TitleCellRefreshed. Unlike filter cells it stores no editor name, and new cells
 * are centred horizontally.
 */
using System;
using System.IO;
using Braletor.BRITETIX.WinForm;
using Braletor.Common.IO;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表格标题行单元格
    /// </summary>
    public class GSPDBTitleCell
    {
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
		/// 合并ID
		/// </summary>
		public int MergeID
		{
			get;
			set;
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
        /// 行属性项解析器
        /// </summary>
        public GSPDBGridSettingParser Parser
        {
            get;
            private set;
        }

        /// <summary>
        /// 所属标题行
        /// </summary>
        public GSPDBTitleRow Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// 单行单元格的列索引编号
        /// </summary>
        public int Index
        {
            get
            {
                // Linear search in the row; -1 if the cell is no longer in it.
                return Owner.Cells.IndexOf(this);
            }
        }

        public GSPDBGridSetting GridSetting
        {
            get
            {
                return Owner.Owner.GridSetting;
            }
        }

        public GSPDBTitleCell(GSPDBTitleRow row)
		{
			Owner = row;
            CellFormat = new GSPDBCellFormat();
            // Title cells default to centred text.
            CellFormat.HorzAlignment = BRITETIXHorzAlignment.haCenter;
            Caption = string.Empty;
		}

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            Caption = StreamHelper.ReadStrFromStream(stream);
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
            StreamHelper.WriteIntToStream(stream, MergeID);
            CellFormat.SaveToStream(stream);
        }

        public void Compile()
        {
            // Release any earlier parser before deciding afresh, so repeated compiles do not stack
            // handlers.
            if (Parser != null)
            {
                Parser.RefreshValue -= new RefreshValueEventHandler(this.OnRefreshValue);
                Parser.Dispose();
                this.Parser = null;
            }

            IsLabel = ConfigurationHelper.TextIsLabel(Caption);

            if (!IsLabel)
            {
                // Drops the first character and trims the rest, as filter cells do.
                string captionExpr = Caption.Substring(1).Trim();//分隔符

                Parser = new GSPDBGridSettingParser(GridSetting, captionExpr, null);
                Parser.RefreshValue += new RefreshValueEventHandler(this.OnRefreshValue);
            }
        }

        /// <summary>
        /// Routed through the row's owner to reach the grid setting that raises TitleCellRefreshed.
        /// </summary>
        private void OnRefreshValue(object sender, RefreshValueEventArgs e)
        {
			Owner.Owner.GridSetting.RefreshTitleCell(this);
        }

        /// <summary>
        /// Leaves IsLabel at its last computed value.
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
}
