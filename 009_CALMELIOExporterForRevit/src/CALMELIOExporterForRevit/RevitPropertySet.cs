/*
 * Keeps one shared map, ordered by key, from parameter name to a stored value, a type code and a
 * unit string; it is filled from Revit parameters and read back by name. AddParameter converts a
 * Revit parameter according to its storage type and passes it to ReplaceParameter, which inserts a
 * new entry or overwrites an existing one in place. ReplaceParameter_Elev can later replace a
 * stored level name with that level's height. Each lookup searches the map and compares the result
 * with the head node, which the map returns when a key is absent. Clear empties the map; until
 * then, entries from earlier calls remain and are replaced only by entries with the same name.
 */
using System;
using System.Collections.Generic;
using cliext;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;


namespace CALMELIOExporterForRevit
{
    // 存储Collector收集的A3DModelObject的 属性信息（名称--值）
    // 该类为单态模式
    // 虽然可以声明本类的引用，但对其所作的改变会影响该类唯一实例
    public class RevitPropertySet : IDisposable
    {
        //存储的链表
    private readonly PropertyMap m_mapProp;

    // 单态模式声明部分
    private static RevitPropertySet s_pThis; // the instance of this class

    /// <summary>
    /// The static constructor runs once, before first use, so Instance always returns the same
    /// object and every caller shares one map.
    /// </summary>
    static RevitPropertySet()
    {
        if (s_pThis == null)
        s_pThis = new RevitPropertySet(); // create singleton instance
    }

    /// <summary>
    /// Holds the result of the most recent lookup or walk; every method below overwrites it, so it
    /// means nothing between calls.
    /// </summary>
    private TreeIterator2 iter_mapProp;

    private RevitPropertySet()
    {
        m_mapProp = new PropertyMap();
    }

        /// <summary>
        /// 公开一个全局静态访问方法，通过这个全局方法可以来访问类的实例
        /// </summary>
        public static RevitPropertySet Instance { get { return s_pThis; } }

        // 清除链表中的数据
        public void Clear() { m_mapProp.clear(); }

        // 替换或新增参数
        public void ReplaceParameter(string name, object value, Byte dataType, string sUnit)
        {
            // find returns the head (end) node when the name is absent, so comparing with a node
            // built from _Myhead detects a missing key.
            TreeIterator2 iter = m_mapProp.find(name);
            TreeIterator2 nil;
            nil._Mynode = m_mapProp._Myhead;
            iter_mapProp = iter;
            TreeIterator2 iterNil = nil;
            if (iter_mapProp.equal_to(ref iterNil))
            {
                stProperty prop = new stProperty(name, value, dataType, sUnit);
                GenericPair<TreeIterator2, bool> bret = null;
                // A new name gets a fresh stProperty inserted under that name.
                m_mapProp.insert(ref bret, PropertyMap.make_value(name, prop));
            }
            else
            {
                // An existing entry is updated in place, so its key stays and no second entry with
                // the same name appears.
                iter_mapProp._Mynode._Value.second.data = value;
                iter_mapProp._Mynode._Value.second.dataType = dataType;
                iter_mapProp._Mynode._Value.second.sUnit = sUnit;
            }
        }
        // 新增或替换一个Revit参数：长度、面积、体积由英尺换成毫米（mm、mm2、mm3），其他数值不变，元素Id（如标高）取其显示文字
        public void AddParameter(Autodesk.Revit.DB.Parameter parameter)
        {
            string name = parameter.Definition.Name;
            switch (parameter.StorageType)
            {
                // Type codes used here are 10 for integers, 11 for doubles and 12 for text.
                case Autodesk.Revit.DB.StorageType.Integer:
                    ReplaceParameter(name, parameter.AsInteger(), 10, "");
                    break;
                case Autodesk.Revit.DB.StorageType.Double:
                    switch (parameter.Definition.ParameterType)
                    {
                        case Autodesk.Revit.DB.ParameterType.Length:
                            // Revit stores these values in feet; area scales by 304.8² = 92903.04
                            // and volume by 304.8³, so 2 square feet becomes 185806.08 mm2.
                            ReplaceParameter(name, parameter.AsDouble() * CALMELIOExporterUtil.GeometryUtils.FT2MM, 11, "mm");
                            break;
                        case Autodesk.Revit.DB.ParameterType.Area:
                            ReplaceParameter(name, parameter.AsDouble() * 92903.04, 11, "mm2");
                            break;
                        case Autodesk.Revit.DB.ParameterType.Volume:
                            ReplaceParameter(name, parameter.AsDouble() * 2.8316846592e+07, 11, "mm3");
                            break;
                        default:
                            // Other double types keep Revit's internal value and get no unit.
                            ReplaceParameter(name, parameter.AsDouble(), 11, "");
                            break;
                    }
                    break;
                case Autodesk.Revit.DB.StorageType.String:
                    ReplaceParameter(name, parameter.AsString(), 12, "");
                    break;
                default:
                    // Remaining storage types, such as element ids like a level, are stored as
                    // display text, which ReplaceParameter_Elev can later resolve.
                    ReplaceParameter(name, parameter.AsValueString(), 12, "");
                    break;
            }
        }
        /// <summary>
        /// Turns an existing text entry that names a level into that level's height in mm; entries
        /// that are missing, null or not type 12 are left unchanged.
        /// </summary>
        public void ReplaceParameter_Elev(string name)
        {
            TreeIterator2 iter = m_mapProp.find(name);
            TreeIterator2 nil;
            nil._Mynode = m_mapProp._Myhead;
            iter_mapProp = iter;
            TreeIterator2 iterNil = nil;
            if (iter_mapProp.equal_to(ref iterNil)==false && iter_mapProp._Mynode._Value.second.data != null && iter_mapProp._Mynode._Value.second.dataType == 12)
            {
                string sValue = iter_mapProp._Mynode._Value.second.data.ToString();
                // For "Level: Level 1" the text after the last colon is " Level 1", which is
                // trimmed to "Level 1"; with no colon, or a colon at position 0, the whole string
                // is kept.
                int index = sValue.LastIndexOf(":");
                if (index > 0) sValue = sValue.Substring(index + 1);
                sValue = sValue.Trim();
                double dValue = App.Manager.GetLevelHeight(sValue);
                iter_mapProp._Mynode._Value.second.data = dValue;
                iter_mapProp._Mynode._Value.second.dataType = 11;
                iter_mapProp._Mynode._Value.second.sUnit = "mm";
            }
        }
        // 获取参数项列表（包括元素本身的参数和元素类型中参数）
        public PropertyMap parameterMap { get { return m_mapProp; } }
        /// <summary>
        /// Reports 0 when the key is absent, a code that no stored entry uses.
        /// </summary>
        public void GetValueType(string key,ref Byte ADataType)
        {
            TreeIterator2 iter = m_mapProp.find(key);
            TreeIterator2 nil;
            nil._Mynode = m_mapProp._Myhead;
            iter_mapProp = iter;
            TreeIterator2 iterNil = nil;
            if (iter_mapProp.equal_to(ref iterNil) == false)
            {
                ADataType = iter_mapProp._Mynode._Value.second.dataType;
            }
            else
            {
                ADataType = 0;
            }
        }
        // 获取数值
        public void GetValue(string key, ref object data)
        {
            TreeIterator2 iter = m_mapProp.find(key);
            TreeIterator2 nil;
            nil._Mynode = m_mapProp._Myhead;
            iter_mapProp = iter;
            TreeIterator2 iterNil = nil;
            if (iter_mapProp.equal_to(ref iterNil) == false)
            {
                data = iter_mapProp._Mynode._Value.second.data;
            }
            else
            {
                data = null;
            }
        }
        // 获取数值和数据类型
        public void GetValueAndType(string key, ref object data, ref Byte ADataType, ref string sUnit)
        {
            TreeIterator2 iter = m_mapProp.find(key);
            TreeIterator2 nil;
            nil._Mynode = m_mapProp._Myhead;
            iter_mapProp = iter;
            TreeIterator2 iterNil = nil;
            if (iter_mapProp.equal_to(ref iterNil) == false)
            {
                data = iter_mapProp._Mynode._Value.second.data;
                ADataType = iter_mapProp._Mynode._Value.second.dataType;
                sUnit = iter_mapProp._Mynode._Value.second.sUnit;
            }
            else
            {
                // On a missing key, data becomes null and the unit empty, while ADataType keeps
                // whatever value the caller passed in.
                data = null;
                sUnit = "";
            }
        }

        // 获取数值和数据类型(字典格式,统一用MM为单位)
        public void GetValueAndValueTypeDic(ref Dictionary<string, Object> ValueDic_mm)
        {
            // The walk starts at the head's left link, the leftmost node with the smallest key,
            // and next_node advances in key order until the head is reached again.
            TreeIterator2 first;
            first._Mynode = m_mapProp._Myhead._Left;
            iter_mapProp = first;
            while (true)
            {
                TreeIterator2 iterNil;
                iterNil._Mynode = m_mapProp._Myhead;
                if (iter_mapProp.equal_to(ref iterNil))
                    break;
                // Adds or overwrites keys in the caller's dictionary without clearing it; values
                // are copied as stored, so only entries converted on insert are in mm.
                ValueDic_mm[iter_mapProp._Mynode._Value.first] = iter_mapProp._Mynode._Value.second.data;
                iter_mapProp._Mynode = iter_mapProp._Mynode.next_node();
            }
        }

        public void ShutdownHook()
        {
        }

        // implement the IDisposable::Dispose
        protected virtual void Dispose(System.Boolean disposing)
        {
            // Disposing releases the map of the single shared instance, which Instance keeps
            // returning.
            if (disposing)
            {
                ((IDisposable)m_mapProp).Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    } // end of RevitPropertySet class
} // end of CALMELIOExporterForRevit namespace
