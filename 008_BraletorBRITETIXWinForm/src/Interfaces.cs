using System;
using System.ComponentModel;
using Braletor.BRITETIX.Core;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;
using Braletor.BRITETIX.WinForm.Grids;
using Braletor.BRITETIX.WinForm.Actions.Transfer;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.Common.Xml;
#if !NET4
#endif

namespace Braletor.BRITETIX.WinForm
{
#if false // also declared in BRITETIXSubModel.cs, its only user
    public delegate void BeforeSwitchToRuntimeHandler(object sender, IGSPModel model);
#endif

    #region Event delegates
    public delegate void ENavClickEventHandler(object sender, NavButton button);
    public delegate void BRITETIXBuildChildEventHandler(object sender, BRITETIXBuildChildEventArgs e);
    public delegate void GSPDSVQueryVarValueEventHandler(object sender, GSPDSVQueryVarValueEventArgs e);
    public delegate void GSPDSVRefreshValueEventHandler(object sender, GSPDSVRefreshValueEventArgs e);
    public delegate void BRITETIXLogCommandEventHandler(object sender, BRITETIXLogCommandEventArgs e);
    public delegate void BRITETIXParseDSVarCodeEventHandler(object sender, BRITETIXParseDSVarCodeEventArgs e);
    public delegate void BRITETIXQueryHasChildrenEventHandler(object sender, BRITETIXQueryHasChildrenEventArgs e);
    public delegate void BRITETIXQueryImageIndexEventHandler(object sender, BRITETIXQueryImageIndexEventArgs e);
    #endregion

    #region IGSPComponent
    public interface IGSPComponent : IDisposable
    {        
        string Name { get; }

        IGSPComponent Owner { get; set; }

        BRITETIXComponentCollection Childs { get; }

        bool ActiveState { get; set; }

        bool Actived { get; }
        
        void Active();
        
        void Deactive();

        /// <summary>
        /// 重新构造
        /// </summary>
        void Rebuild();
    }
    #endregion

    #region IGSPControl
    public interface IGSPControl : IGSPComponent, IDisposable
    {
        GSPDBDataSource DataSource { get; }

        void SetEnableState(bool value);

        void SetReadOnlyState(bool value);

        void SetVisibleState(bool  value);

        void SetDisplayText(string value);

        /// <summary>
        /// 切换记录前触发，可由此参数取消记录切换
        /// </summary>
        /// <param name="oldRecord">切换前的记录</param>
        /// <param name="newRecord">切换后的记录</param>
        /// <param name="allowChange">允许切换记录，缺省为true；如果设置成false，则会取消记录切换</param>
        void OnBeforeRecordChange(Braletor.BRITETIX.Core.IGSPRecord oldRecord, Braletor.BRITETIX.Core.IGSPRecord newRecord, ref bool allowChange);

        void OnAfterRecordChange(Braletor.BRITETIX.Core.IGSPRecord record);
    }
    #endregion

    #region IGSPComponentStateSetter
    public interface IGSPComponentStateSetter
    {
        void SetState(string propName, bool value);
    }
    #endregion

    #region IGSPDataSource
    public delegate void RecordChangingEventHandler(object sender, RecordChangingEventArgs e);
    public delegate void RecordChangeEventHandler(object sender, RecordChangeEventArgs e);

    /// <summary>
    /// 切换树节点光标的方式
    /// </summary>
    [Serializable]
    public enum CursorMoveKind
    {
        Auto,       // 弱自动方式，若当前位置的父节点不存在，则自动向上移动；若所有祖先节点都不存在，则自动向下移动，
                    // 如果自动向上移动后，下节点有节点存在，则自动向下移动；若所有后代节点都不存在，则自动向上移动
        KeepCursor  // 保持原来位置
    }

    /// <summary>
    /// 关系枚举
    /// </summary>
    [Serializable]
    public enum RowRelation
    {
        None = 0,
        Same = 1,
        EqualLevel = 2,
        MasterDetail = 3,
        DetailMaster = 4
    }
    #region IGSPDataSource接口
    public interface IGSPSubject
    {
        void AttachObserver(IGSPDataSourceObserver observer);

        void DetachObserver(IGSPDataSourceObserver observer);
    }

    public interface IGSPDataSource : IGSPViewObserver, IGSPSubject, IDisposable
    {
        //移动记录
        event RecordChangingEventHandler RecordChanging;
        event RecordChangeEventHandler RecordChanged;

        bool IsFirst { get; }
        bool IsLast { get; }
        void First();
        void Prior();
        void Next();
        void Last();

        CursorMoveKind CursorMoveKind { get; set; }

        AssocInfoCollection AssocInfos { get; }

        ViewNodeCollection ViewNodes { get; }

        RowNodeCollection RowNodes { get; }

        int Cursor { get; set; }

        /// <summary>
        /// 当前视图节点
        /// </summary>
        ViewNode CurrentViewNode { get; }

        /// <summary>
        /// 当前逻辑行所包含的记录,当树节点光标改变时，可以触发OnBeforeRecordChange和OnAfterRecordChange函数
        /// </summary>
        IGSPRecord CurrentRecord { get; set; }

        bool CanMoveTo(IGSPRecord record);

        /// <summary>
        /// 绑定视图，同时绑定所有的关联关系
        /// </summary>
        void Bind();

        /// <summary>
        /// 解除视图绑定，同时解除所有的关联关系
        /// </summary>
        void UnBind();

        /// <summary>
        /// 重建视图，会销毁ViewNodes和RowNodes后重新构造
        /// </summary>
        void Rebuild();

        void ResetCursor();
    }
    #endregion

    #region IGSPDataSourceObserver
    public interface IGSPDataSourceObserver
    {
        void OnBeforeRecordChange(IGSPRecord oldRecord, IGSPRecord newRecord, ref bool allowChange);

        void OnAfterRecordChange(IGSPRecord record);

        void OnAfterCursorChange(int cursor);
    }
    #endregion
    #endregion
    #region IGSPDisplayExprList
    public interface IGSPDisplayExprOwner
    {
        void OnDisplayExprChanged(BRITETIXDisplayExprItem item);
    }

    public interface IGSPDisplayExprList 
    {
        IGSPDisplayExprOwner Owner { get; }

        BRITETIXDisplayExprItem this[int index] { get; set; }

    }

    #endregion

    #region IGSPGridObserver

    public interface IGSPGridObserver
    {
        void OnBeginBindRecords();

        void OnEndBindRecords();
    }

    #endregion

    #region IGSPRuleMatcher
    public interface IGSPRuleMatcher
    {
        IGSPDataSource DataSource { get; }

        bool MatchRejectDeleteRule(int row, int isTree);

        bool MatchRejectInsertRule(IGSPView view, int row, int before, int isTree, int level);

        bool MatchRejectInsertChildRule(IGSPView view, int row, int before, int isTree);

        bool MatchRejectMoveRule(int row, int isTree, int moveUp, int includeChild);

        bool MatchRejectLevelRule(int row, int isTree, int levelUp, int fixPos);
    }
    #endregion

    # region IPersistentable
    [Serializable]
    public enum PersistentStyle
    {
        psFromDFM,
        psFromFile
    }

    public interface IPersistentable
    {
        PersistentStyle PersistentStyle { get; set; }
        string PersistentValue { get; set; }

    }
    #endregion

    #region interface IGSPParamOwner

    public interface IGSPParamOwner
    {
        void OnParamChanged(GSPDBParam param);

    }
    #endregion

    [Flags]
    public enum NavigateBtnKind
    {
        [Description("第一条")]
        nbFirst = 0,
        [Description("上一条")]
        nbPrior = 1,
        [Description("下一条")]
        nbNext = 2,
        [Description("最后一条")]
        nbLast = 4,
        [Description("插入")]
        nbInsert = 8,
        [Description("删除")]
        nbDelete = 16,
        [Description("编辑")]
        nbEdit = 32,
        [Description("提交修改")]
        nbPost = 64,
        [Description("取消修改")]
        nbCancel = 128,
        [Description("刷新")]
        nbRefresh = 256
    }

    [Serializable]
    public enum UpdateReason
    {
        /// <summary>
        /// 记录切换
        /// </summary>
        RecordChanged,
        /// <summary>
        /// 数据源改变
        /// </summary>
        DataSoruceChanged
    }

    #region BRITETIXTreeNode

#if false // also declared in GSPDBTreeView.cs, its user
    /// <summary>
    /// 节点移动方向
    /// </summary>
    public enum BRITETIXTreeNodeMoveDirection
    {
        /// <summary>
        /// 向上
        /// </summary>
        Up = -1,

        /// <summary>
        /// 向下
        /// </summary>
        Down = 1
    }
#endif

    /// <summary>
    /// 视图节点宏触发类型
    /// </summary>
    public enum BRITETIXViewNodeMacroTriggerKind
    {
        /// <summary>
        /// 标题
        /// </summary>
        gvnmtkCaption,

        /// <summary>
        /// 非选中图标索引
        /// </summary>
        gvnmtkImageIndex,

        /// <summary>
        /// 选中图标索引
        /// </summary>
        gvnmtkSelectedImageIndex
    }
    #endregion
}
