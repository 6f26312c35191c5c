/*
 * Keeps the list of record cell settings for one record grid setting, and each cell it creates is
 * owned by this collection. Compile, ClearCompileInfo, save and load each visit every item in
 * index order. No item count is written to the stream, so LoadFromStream only reads into items
 * that already exist. The list must therefore hold the same number of cells, in the same order, as
 * when the data was saved.
 */
using System.IO;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class GSPDBRecordFieldSettings : GSPDBCustomFieldSettings<GSPDBRecordFieldSetting>
    {
        #region property
        public GSPDBRecordGridSetting GridSetting { get; private set; }
        #endregion
        public GSPDBRecordFieldSettings(GSPDBRecordGridSetting gridSetting)
        {
            GridSetting = gridSetting;
        }

        #region method
        /// <summary>
        /// 清除编译信息
        /// </summary>
        public void ClearCompileInfo()
        {
            for (int i = 0; i < Count; i++)
                this[i].ClearCompileInfo();
        }
        /// <summary>
        /// 编译
        /// </summary>
        public void Compile()
        {
            for (int i = 0; i < Count; i++)
                this[i].Compile();
        }
        /// <summary>
        /// 插入新的单元设置
        /// </summary>
        /// <param name="index">插入位置</param>
        /// <returns>创建的单元设置</returns>
        public GSPDBRecordFieldSetting Insert(int index)
        {
            // The new setting points back to this collection, which gives it access to GridSetting
            // for its position and data source.
            GSPDBRecordFieldSetting tmpCellSetting = new GSPDBRecordFieldSetting(this);
            // An index of -1 appends the new setting; any other value inserts it at that position.
            if (index == -1)
                Add(tmpCellSetting);
            else
                Insert(index, tmpCellSetting);
            return tmpCellSetting;
        }
        /// <summary>
        /// 从流中载入数据
        /// </summary>
        /// <param name="stream">流</param>
        public void LoadFromStream(Stream stream)
        {
            // Each item reads its own fields in turn. If there are fewer items than were saved,
            // the extra data is left unread.
            for (int i = 0; i < Count; i++)
            {
                this[i].LoadFromStream(stream);
            }
        }
        /// <summary>
        /// 保存数据到流
        /// </summary>
        /// <param name="stream">流</param>
        public void SaveToStream(Stream stream)
        {
            for (int i = 0; i < Count; i++)
                this[i].SaveToStream(stream);
        }
        #endregion
    }
}
