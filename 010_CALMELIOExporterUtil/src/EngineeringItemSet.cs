/*
 * Plain data holders: ElementItem carries naming, code and family fields plus a group reference,
 * ElementItemGroup is a named, numbered list of items, and ElementItemGroupList is a list of item
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CALMELIOExporterUtil;

namespace CALMELIOExporterUtil
{
    public class ElementItem
    {
        public string Name { get; set; }//文件标准构件名称

        public string Code { get; set; }//工程量清单编码

        public Int32 TypeId { get; set; }//清单匹配类别编码

        public string GroupName { get ; set; }

        public string FamilyName { get; set; }//族名称
        public string FamilyType { get; set; }//类型名称
        public string FamilySpec { get; set; }//专业_构件
        /// <summary>
        /// An ordinary property; adding an item to an ElementItemGroup does not set it.
        /// </summary>
        public ElementItemGroup Group { get; set; }
    }

    public class ElementItemGroup : List<ElementItem>
    {
        public string Name { get; set; }
        public Int32 Id { get; set; }
    }

    public class ElementItemGroupList : List<List<ElementItem>>
    {
       
    }
}
