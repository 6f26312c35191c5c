/*
 * Registers each basic type code with its factory class in the global registry;
 * GEPDataFactoryTypeCenter's static constructor calls RegisterTypes once, right after it creates
 * the registry dictionary.
 */
using Braletor.Common;


namespace Braletor.GEP.Core {
    /// <summary>
    /// 登记数据类型
    /// </summary>
    public class GEPData {
        /// <summary>
        /// 登记数据类型
        /// </summary>
        public static void RegisterTypes() {
            //登记基本数据对应的工厂
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPNullDataFactory.DataType, typeof(TGEPNullDataFactory));
            // Each key comes from the factory's own static DataType, so the codes stay in step
            // with the factories; registering a code twice reports an error in
            // RegisterDataFactory.
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPIntegerDataFactory.DataType, typeof(TGEPIntegerDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPInt64DataFactory.DataType, typeof(TGEPInt64DataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPFloatDataFactory.DataType, typeof(TGEPFloatDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDatetimeDataFactory.DataType, typeof(TGEPDatetimeDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPStringDataFactory.DataType, typeof(TGEPStringDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPBooleanDataFactory.DataType, typeof(TGEPBooleanDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPInterfaceDataFactory.DataType, typeof(TGEPInterfaceDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPBlobDataFactory.DataType, typeof(TGEPBlobDataFactory));
            // Code 0 is registered too, so every data type center built from the registry includes
            // the unknown factory.
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPUnknownDataFactory.DataType, typeof(TGEPUnknownDataFactory));
        }
    }

}
