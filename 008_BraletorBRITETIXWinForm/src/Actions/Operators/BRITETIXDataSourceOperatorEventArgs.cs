using System;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    #region 依赖事件

    /// <summary>
    /// 日志命令 事件参数
    /// </summary>
    public class DSLogCommandEventArgs : EventArgs
    {
        /// <summary>
        /// 模型信息
        /// </summary>
        public IGSPModel Model { get; private set; }

        /// <summary>
        /// DSLogCommandEventArgs 构造函数
        /// </summary>
        /// <param name="model">模型信息</param>
        public DSLogCommandEventArgs(IGSPModel model) : base()
        {
            // Carries the model to log handlers; the model is fixed at construction.
            this.Model = model;
        }
    }

    /// <summary>
    /// DSCanOperateEventArgs 用于声明 插入 拷贝 剪切 的相关事件的事件参数
    /// </summary>
    /// <typeparam name="T">相应操作对象的类型</typeparam>
    public class DSCanOperateEventArgs<T> : EventArgs
    {
        /// <summary>
        /// 相应操作对象 只读
        /// </summary>
        public T Target { get; private set; }

        /// <summary>
        /// 是否允许操作 默认为true
        /// </summary>
        public Boolean IsAllow { get; set; }

        /// <summary>
        /// DSCanOperateEventArgs 构造函数 声明 插入的相关事件的事件参数
        /// </summary>
        /// <param name="t">相应操作对象</param>
        public DSCanOperateEventArgs(T t) : base()
        {
            // IsAllow starts true, so a handler must set it to false explicitly to refuse the
            // operation.
            this.Target = t;
            this.IsAllow = true;
        }
    }

    /// <summary>
    /// DSCanInsertEventArgs 用于声明 插入的相关事件的事件参数
    /// </summary>
    public class DSCanInsertEventArgs : DSCanOperateEventArgs<Int32>
    {
        /// <summary>
        /// 执行插入操作的视图
        /// </summary>
        public IGSPView View { get; private set; }

        /// <summary>
        /// 插入位置 true插入到节点之前 false插入到节点之后
        /// </summary>
        public Boolean Before { get; private set; }

        /// <summary>
        /// 插入方式 共有3种方式 1 插入兄弟节点 2 插入父节点 3 插入子节点
        /// </summary>
        public InsertMethod Method { get; private set; }

        /// <summary>
        /// DSCanInsertEventArgs 构造函数 声明 插入的相关事件的事件参数
        /// </summary>
        /// <param name="view">视图</param>
        /// <param name="rowNo">行号</param>
        /// <param name="before">true插入到节点之前 false插入到节点之后</param>
        /// <param name="method">1 插入兄弟节点 2 插入父节点 3 插入子节点</param>
        public DSCanInsertEventArgs(IGSPView view, Int32 rowNo, Boolean before, InsertMethod method)
            : base(rowNo)
        {
            // Target holds the row number passed to the base constructor; View, Before and Method
            // describe where and how the insert goes.
            this.View = view;
            this.Before = before;
            this.Method = method;
        }

        /// <summary>
        /// 插入方式 共有3种方式
        /// </summary>
        [Serializable]
        public enum InsertMethod
        {
            /// <summary>
            ///  插入兄弟节点 
            /// </summary>
            Sibling,
            /// <summary>
            /// 插入父节点 
            /// </summary>
            Parent,
            /// <summary>
            /// 插入子节点 
            /// </summary>
            Child
        }
    }

    /// <summary>
    /// TGSPDataSourceBeforeOperateEventArgs 用于声明 操作前的相关事件的事件参数
    /// </summary>
    public class TGSPDataSourceBeforeOperateEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// 相应操作对象 只读
        /// </summary>
        public IGSPRecord Record { get; private set; }

        /// <summary>
        /// 相应操作对象RowNo
        /// </summary>
        public Int32 RowNo { get; private set; }

        /// <summary>
        /// TGSPDataSourceBeforeOperateEventArgs 构造函数 空构造函数
        /// <br/>声明 操作前的相关事件的事件参数
        /// </summary>
        public TGSPDataSourceBeforeOperateEventArgs()
            : base()
        { }

        /// <summary>
        /// TGSPDataSourceBeforeOperateEventArgs 构造函数
        /// <br/>声明 操作前的相关事件的事件参数
        /// </summary>
        public TGSPDataSourceBeforeOperateEventArgs(IGSPRecord record, Int32 rowNo)
            : base()
        {
            this.Record = record;
            this.RowNo = rowNo;
        }
    }


    /// <summary>
    /// TGSPDataSourceAfterOperateEventArgs 用于声明 操作后的相关事件的事件参数
    /// </summary>
    public class TGSPDataSourceAfterOperateEventArgs : EventArgs
    {
        /// <summary>
        /// Settable only through the constructor; null when built with the empty constructor.
        /// </summary>
        public IGSPRecord Record { get; private set; }

        /// <summary>
        /// TGSPDataSourceAfterOperateEventArgs 构造函数 空构造函数
        /// <br/>声明 操作后的相关事件的事件参数
        /// </summary>
        public TGSPDataSourceAfterOperateEventArgs()
            : base()
        { }

        /// <summary>
        /// TGSPDataSourceAfterOperateEventArgs 构造函数
        /// <br/>声明 操作后的相关事件的事件参数
        /// </summary>
        /// <param name="record">记录</param>
        public TGSPDataSourceAfterOperateEventArgs(IGSPRecord record)
            : base()
        {
            this.Record = record;
        }
    }

    /// <summary>
    /// TGSPDataSourceCanCutCopyEventArgs 用于声明 剪切 拷贝前的相关事件的事件参数
    /// </summary>
    public class TGSPDataSourceCanCutCopyEventArgs : DSCanOperateEventArgs<Int32[]>
    {
        /// <summary>
        /// 剪贴板规则 用于设置字段是否可读等
        /// </summary>
        public BRITETIXClipbrdRule ClipbrdRule { get; private set; }

        /// <summary>
        /// TGSPDataSourceCanCutCopyEventArgs 构造函数
        /// </summary>
        /// <param name="rowNoArray">行号数组</param>
        /// <param name="clipbrdRule">剪贴板规则 用于设置字段是否可读等</param>
        public TGSPDataSourceCanCutCopyEventArgs(Int32[] rowNoArray, BRITETIXClipbrdRule clipbrdRule) : base(rowNoArray)
        {
            this.ClipbrdRule = clipbrdRule;
        }
    }

    /// <summary>
    /// TGSPDataSourceConfirmModifyKeyValEventArgs 用于声明 确认修改键值 的相关事件的事件参数
    /// </summary>
    public class TGSPDataSourceConfirmModifyKeyValEventArgs : EventArgs
    {
        /// <summary>
        /// Null when built with the empty constructor.
        /// </summary>
        public IGSPRecord Record { get; private set; }

        /// <summary>
        /// TGSPDataSourceConfirmModifyKeyValEventArgs 构造函数 空构造函数
        /// <br/>声明 确认修改键值 的相关事件的事件参数
        /// </summary>
        public TGSPDataSourceConfirmModifyKeyValEventArgs()
            : base()
        { }

        /// <summary>
        /// TGSPDataSourceConfirmModifyKeyValEventArgs 构造函数
        /// <br/>声明 确认修改键值 的相关事件的事件参数
        /// </summary>
        /// <param name="record">记录</param>
        public TGSPDataSourceConfirmModifyKeyValEventArgs(IGSPRecord record)
            : base()
        {
            this.Record = record;
        }
    }

    /// <summary>
    /// TGSPDataSourceQueryForeignKeyValEventArgs 用于声明 查询关联记录和关联字段 的相关事件的事件参数
    /// </summary>
    public class TGSPDataSourceQueryForeignKeyValEventArgs : EventArgs
    {
        public IGSPRecord Record { get; private set; }
        public Int32 RowNo { get; private set; }
        /// <summary>
        /// Handlers set IsDone to report that the lookup has been handled; the other two properties
        /// are fixed at construction.
        /// </summary>
        public Boolean IsDone { get; set; }

        /// <summary>
        /// TGSPDataSourceQueryForeignKeyValEventArgs 构造函数 空构造函数
        /// <br/>声明 查询关联记录和关联字段 的相关事件的事件参数
        /// </summary>
        public TGSPDataSourceQueryForeignKeyValEventArgs()
            : base()
        { }

        /// <summary>
        /// TGSPDataSourceQueryForeignKeyValEventArgs 构造函数
        /// <br/>声明 查询关联记录和关联字段 的相关事件的事件参数
        /// </summary>
        /// <param name="record">指定行</param>
        /// <param name="rowNo">关联表记录行号</param>
        /// <param name="isDone">是否已处理</param>
        public TGSPDataSourceQueryForeignKeyValEventArgs(IGSPRecord record, Int32 rowNo, Boolean isDone)
            : base()
        {
            this.Record = record;
            this.RowNo = rowNo;
            this.IsDone = isDone;
        }
    }

    /// <summary>
    /// 定义构建数据转换规则之后发生的事件
    /// </summary>
    public class TGSPAfterBuildDataTransferRuleEventArgs:EventArgs {
        /// <summary>
        /// 剪贴板规则，用于设置转换过程中相关字段是否可读等
        /// </summary>
        public BRITETIXClipbrdRule ClipbrdRule { get; private set; }
        /// <summary>
        /// 数据表
        /// </summary>
        public IGSPModel SubModel { get; private set; }
        /// <summary>
        /// 转化规则
        /// </summary>
        public BRITETIXDataTransferRule DataTransferRule { get; private set; }
        /// <summary>
        /// 构建数据转换规则后发生的事件
        /// </summary>
        public TGSPAfterBuildDataTransferRuleEventArgs() { }
        /// <summary>
        /// 创建构建数据转换规则后发生的事件
        /// </summary>
        /// <param name="clipbrdRule">规则</param>
        /// <param name="subModel">数据</param>
        /// <param name="dataTransferRule">转换规则</param>
        public TGSPAfterBuildDataTransferRuleEventArgs(BRITETIXClipbrdRule clipbrdRule, IGSPModel subModel, BRITETIXDataTransferRule dataTransferRule) {
            this.ClipbrdRule = clipbrdRule;
            this.SubModel = subModel;
            this.DataTransferRule = dataTransferRule;
        }
    }

    #endregion
}
