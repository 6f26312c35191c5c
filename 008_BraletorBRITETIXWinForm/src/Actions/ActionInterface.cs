/*
 * Declares the contracts through which actions work with UI elements and with execution
 * strategies, plus enums for tree insert, collapse and expand choices. IActionAdapter lets an
 * action ask an element for property names and values and listen to its Click and CheckedChanged
 * events. It also offers SpecialUpdateProperty as a first attempt at updating a property.
 * IActionHandler pairs a match test with three hooks named for the stages around an action's work.
 */
using System;
using System.Windows.Forms;

namespace Braletor.BRITETIX.WinForm.Actions
{
    #region interface IActionAdapter
    /// <summary>
    /// 动作属性枚举类型
    /// </summary>
    public enum ActionProperties
    {
        Visible,
        Text,
        CheckState,
        Enabled,
        CheckOnClick,
        ShortcutKeyDisplayString,
        Image,
        ToolTipText
    }

    /// <summary>
    /// 动作适配器接口
    /// </summary>
    public interface IActionAdapter
    {
        /// <summary>
        /// 获取适配器的标准属性，属性名：Visible,Text,CheckState,Enabled 
        /// </summary>
        string GetPropertyName(ActionProperties proName);

        event EventHandler Click;

        event EventHandler CheckedChanged;  

        /// <summary>
        /// 获取指定属性的值
        /// </summary>
        object GetPropertyValue(ActionProperties proName);

        /// <summary>
        /// 有些特殊动作需要设置特殊属性,比如 Action需要显示下拉箭头，那么需要将Style设成DropDown，这已经超出了IActionAdapter的范畴,
        /// 将导致IActionAdapter不够通用，于是设这么一个方法来调用一次，如果返回false则调用标准方法来更新
        /// </summary>
        bool SpecialUpdateProperty(ActionProperties propertyName, object value);
    }
    #endregion

    #region interface IActionHandler
    /// <summary>
    /// actoin 的执行方式接口，比如插入一个记录，可以使用异步方式也可以使用同步方式
    /// </summary>
    public interface IActionHandler
    {
        bool IsMatch(Action action);

        void BeforeWorking(Action action);

        /// <summary>
        /// Unlike the other three members, this hook receives an ActionEventArgs instead of the
        /// Action.
        /// </summary>
        void BeforeExecute(ActionEventArgs action);

        void AfterExecute(Action action);
    }
    #endregion

    #region 编辑动作枚举
    /// <summary>
    /// britetix 树形结构中，插入时支持的类型
    /// </summary>
    [Serializable]
    public enum BRITETIXInsertKind
    {
        /// <summary>
        /// gikInsert is 0, so it is the value of any default-initialized BRITETIXInsertKind.
        /// </summary>
        gikInsert,
        gikAppend,
        gikCurrentLevelAppend,
        gikInsertChild,
        gikInsertParent
    }
    #endregion

    #region 收缩动作枚举
    /// <summary>
    /// gsp树形结构中，收缩支持的类型
    /// </summary>
    [Serializable]
    public enum BRITETIXCollapseType
    {
        /// <summary>
        /// getCollapseCurRow here and getExpandCurRow below are 0 and thus the defaults of their
        /// enums.
        /// </summary>
        getCollapseCurRow,
        getCollapseAll
    }
    #endregion

    #region 展开动作枚举
    /// <summary>
    /// gsp树形结构中，展开支持的类型
    /// </summary>
    [Serializable]
    public enum BRITETIXExpandType
    {
        getExpandCurRow,
        getExpandAll
    }
    #endregion



}
