/*
 * Ordered list of the table settings of one grid setting. Stream load and save write a count
 * followed by each item, and compile and teardown pass over all items.
 */
using System.Collections.Generic;
using System.IO;
using Braletor.BRITETIX.WinForm;
using Braletor.Common.IO;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 表格设置集合
    /// </summary>
    public class GSPDBTableSettings : List<GSPDBTableSetting>
    {
        #region 属性

        /// <summary>
        /// Set only by Compile; it stays false until Compile runs and is not updated when rows are
        /// added or removed afterwards.
        /// </summary>
        public bool HasHeaderOrTotalRow
        {
            get;
            private set;
        }

        public GSPDBGridSetting GridSetting
        {
            get;
            private set;
        }
        #endregion

        #region 方法

        public GSPDBTableSettings(GSPDBGridSetting gridSetting)
        {
            this.GridSetting = gridSetting;
        }

        /// <summary>
        /// 从数据流中加载
        /// </summary>
        /// <param name="stream">数据流</param>
        public void LoadFromStream(Stream stream)
        {
            int count = StreamHelper.ReadIntFromStream(stream);
            this.Clear();
            for (int i = 0; i < count; i++) 
            {
                // Each new item sizes its field settings from the grid setting's current column
                // count, so columns must be loaded before this.
                GSPDBTableSetting item = new GSPDBTableSetting(this);
                item.LoadFromStream(stream);
                Add(item);
            }
        }

        /// <summary>
        /// 保存到数据流
        /// </summary>
        /// <param name="stream">数据流</param>
        public void SaveToStream(Stream stream)
        {
            StreamHelper.WriteIntToStream(stream, Count);
            for (int i = 0; i < Count; i++)
            {
                this[i].SaveToStream(stream);
            }
        }

        public void Compile() 
        {
            HasHeaderOrTotalRow = false;
            for (int i = 0; i < Count; i++) 
            {
                this[i].Compile();
                // Counts header and total rows even for items that skipped compiling because no
                // table is bound; e.g. a first item with none and a second with two header rows
                // end with true.
                HasHeaderOrTotalRow = HasHeaderOrTotalRow || this[i].HasHeaderRow || this[i].HasTotalRow;
            }
        }

        public void ClearCompileInfo() 
        {
            for (int i = 0; i < Count; i++)
            {
                this[i].ClearCompileInfo();
            }
        }
        #endregion
    }  
}
