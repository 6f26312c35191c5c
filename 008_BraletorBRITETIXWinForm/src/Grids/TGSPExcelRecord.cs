using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    /// <summary>
    /// Excel记录
    /// </summary>
    public class TGSPExcelRecord
    {
        /// <summary>
        /// TGSPExcelField列表
        /// </summary>
        public IList<TGSPExcelField> list;

        /// <summary>
        /// 构造函数
        /// </summary>
        public TGSPExcelRecord()
        {
            // Starts empty; callers add one entry per imported column.
            this.list = new List<TGSPExcelField>();
        }
    }
    /// <summary>
    /// 要执行导入Excel单元格值事件的输出参数
    /// </summary>
    public class BRITETIXExecuteUpdateExcelFieldEventArgs : EventArgs
    {
        /// <summary>
        /// 字段
        /// </summary>
        public IGSPField Field { get; set; }
        /// <summary>
        /// 字段配置信息
        /// </summary>
        public GSPDBFieldSetting FieldSetting { get; set; }
        /// <summary>
        /// 字段值
        /// </summary>
        public string FieldValue { get; set; }
        /// <summary>
        /// 表示该事件是否已处理过，如果没处理，那么将调用单元格写值方法
        /// </summary>
        public bool Handled { get; set; }
    }
    /// <summary>
    /// 要执行导入Excel行值事件的输入参数
    /// </summary>
    public class BRITETIXBeforeInsertExcelRecordEventArgs : EventArgs
    {
        /// <summary>
        /// 插入位置的索引
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Excel记录
        /// </summary>
        public TGSPExcelRecord ExcelRecord { get; set; }
        /// <summary>
        /// 记录
        /// </summary>
        public IGSPRecord Record { get; set; }
        /// <summary>
        /// 是否可以插入该记录
        /// </summary>
        public bool CanInsert { get; set; }
    }
    /// <summary>
    /// 要执行导入Excel行值事件的输出参数
    /// </summary>
    public class BRITETIXExecuteInsertExcelRecordEventArgs : EventArgs
    {
        /// <summary>
        /// Excel记录
        /// </summary>
        public TGSPExcelRecord ExcelRecord { get; set; }
        /// <summary>
        /// 记录
        /// </summary>
        public IGSPRecord Record { get; set; }
        /// <summary>
        /// 表示该事件是否已处理过，如果没处理，那么将调用行赋值方法
        /// </summary>
        public bool Handled { get; set; }
    }
    /// <summary>
    /// 要执行导入Excel之前事件的输出参数
    /// </summary>
    public class BRITETIXExecuteBeforeImportExcelRecordsEventArgs : EventArgs
    {
        /// <summary>
        /// Excel的Sheet
        /// </summary>
        public C1.C1Excel.XLSheet Sheet { get; set; }
        /// <summary>
        /// 目标Grid
        /// </summary>
        public GSPDBGrid Grid { get; set; }
        /// <summary>
        /// Excel指定列
        /// </summary>
        public List<int> ColIndex { get; set; }
        /// <summary>
        /// 表头行数
        /// </summary>
        public int LastTitleRow { get; set; }
    }
    /// <summary>
    /// 矩形类
    /// </summary>
    public class Rect
    {
        /// <summary>
        /// 左边
        /// </summary>
        public int Left { get; set; }
        /// <summary>
        /// 右边
        /// </summary>
        public int Right { get; set; }
        /// <summary>
        /// 上边
        /// </summary>
        public int Top { get; set; }
        /// <summary>
        /// 下边
        /// </summary>
        public int Bottom { get; set; }
    }
    /// <summary>
    /// 字段信息
    /// </summary>
    public class TGSPFieldInfo
    {
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName { get; set; }
        /// <summary>
        /// 字段表达式
        /// </summary>
        public string DisplayExpr { get; set; }
        /// <summary>
        /// 字段索引
        /// </summary>
        public int FieldIndex { get; set; }
        /// <summary>
        /// 是否为关联字段
        /// </summary>
        public bool IsForeignKey { get; set; }
        /// <summary>
        /// 主表名称
        /// </summary>
        public string MasterTableName { get; set; }
        /// <summary>
        /// 主表字段名称
        /// </summary>
        public string MasterFieldName { get; set; }
        /// <summary>
        /// 主表字段索引
        /// </summary>
        public int MasterFieldIndex { get; set; }
        /// <summary>
        /// 字段配置信息
        /// </summary>
        public GSPDBFieldSetting FieldSetting { get; set; }
    }
}
