/*
 * Keeps a process-wide map from data type code to factory class, filled by the static constructor
 * and read when each TGEPDataTypeCenter is built.
 */
using System;
using System.Collections.Generic;


namespace Braletor.GEP.Core {
    /// <summary>
    /// 数据类型中心工厂
    /// </summary>
    public class GEPDataFactoryTypeCenter {

        public static Dictionary<byte, Type> GDataFactoryCenter;

        /// <summary>
        /// The dictionary must exist before RegisterTypes runs, because those registration calls
        /// add to it; a static constructor runs once, before the class is first used.
        /// </summary>
        static GEPDataFactoryTypeCenter() {
            GDataFactoryCenter = new Dictionary<byte, Type>();
            GEPData.RegisterTypes();
            GEPListData.RegisterTypes();
        }

        /// <summary>
        /// 注册数据工厂
        /// </summary>
        /// <param name="dataType">数据生成工厂对应的数据类型</param>
        /// <param name="ADataFactoryClass">数据生成工厂的类</param>
        public static void RegisterDataFactory(byte dataType, Type ADataFactoryClass) {
            if (GDataFactoryCenter.ContainsKey(dataType)) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]已经注册", dataType);
            }
            GDataFactoryCenter.Add(dataType, ADataFactoryClass);
        }

        /// <summary>
        /// 取消注册数据工厂
        /// </summary>
        /// <param name="ADataType">数据生成工厂对应的数据类型</param>
        public static void UnRegisterDataFactory(byte ADataType) {
            // A code that maps to null also counts as unregistered.
            if (!GDataFactoryCenter.ContainsKey(ADataType) || GDataFactoryCenter[ADataType] == null) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]未注册", ADataType);
            }
            GDataFactoryCenter.Remove(ADataType);
        }

        /// <summary>
        /// 寻找数据生成工厂
        /// </summary>
        /// <param name="ADataType">数据类型</param>
        /// <returns>数据类型工厂</returns>
        public static Type FindDataFactory(byte ADataType) {
            // The Dictionary indexer throws KeyNotFoundException for an unregistered code rather
            // than returning null.
            Type ret = GDataFactoryCenter[ADataType];
            return ret;
        }
    }
}
