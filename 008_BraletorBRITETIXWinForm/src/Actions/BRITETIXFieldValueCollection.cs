using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 属性的集合类
    /// </summary>
    public class BRITETIXFieldValueCollection:CollectionBase<BRITETIXFieldValueItem>
    {
      
    }

    /// <summary>
    /// 属性的集合类元素
    /// </summary>
    [ToolboxItem(false),DesignTimeVisible(false)]
    public class BRITETIXFieldValueItem : Component
    {
        /// <summary>
        /// 获取或设置字段名
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// 获取或设置字段值
        /// </summary>
        public string FieldVal { get; set; }
    }
}
