/*
 * Carries the settings for one view: tree flags, the view and its master view, and the key field
 * names. Every property is an unchecked auto-property.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 视图设置信息
    /// </summary>
    public class ViewInfo
    {
        public bool IsTree { get; set; }

        /// <summary>
        /// Set independently of IsTree, because the class does not tie the two flags together.
        /// </summary>
        public bool IsTreeWithMasterView { get; set; }

        public IGSPView View { get; set; }

        public IGSPView MasterView { get; set; }

        /// <summary>
        /// Left null until assigned, since no default is given; the same holds for the other
        /// field-name strings.
        /// </summary>
        public String ForeignKeyFieldName { get; set; }
        /// <summary>
        /// 主表记录的字段名
        /// </summary>
        public String MasterPrimaryKeyFieldName { get; set; }

        public String PrimaryKeyFieldName { get; set; }
        /// <summary>
        /// 用作树形关系时将父节点与子节点相关联的字段
        /// </summary>
        public String ParentKeyFieldName { get; set; }
        /// <summary>
        /// 是否是默认视图,即画布上所显示的视图
        /// </summary>
        public Boolean IsDefault { get; set; }
    }
}
