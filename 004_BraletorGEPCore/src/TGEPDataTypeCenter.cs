/*
 * A per-instance catalogue of data factories. The constructor takes a snapshot of the global
 * registry in GEPDataFactoryTypeCenter and creates one factory object for each registered class;
 * after that, Register and Unregister change only this instance. CreateData builds data through
 * the matching factory and stamps the current AnsiNulls setting on it, and MatchDataType passes
 * the question to the source type's factory.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core {
    /// <summary>
    /// 数据类型中心
    /// </summary>
    public class TGEPDataTypeCenter : IGEPDataTypeCenter {

        private Dictionary<byte, IGEPDataFactory> FFactorys;
        /// <summary>
        /// Copied into each data object when it is created; changing it later leaves existing data
        /// as they were.
        /// </summary>
        private bool FAnsiNulls;

        /// <summary>
        /// 抽象NULL独立
        /// </summary>
        public bool AnsiNulls {
            get {
                bool ret = FAnsiNulls;
                return ret;
            }
            set {
                FAnsiNulls = value;
            }
        }

        public TGEPDataTypeCenter() {
            FFactorys = new Dictionary<byte, IGEPDataFactory>(GEPDataFactoryTypeCenter.GDataFactoryCenter.Count);
            foreach (KeyValuePair<byte, Type> item in GEPDataFactoryTypeCenter.GDataFactoryCenter) {
                if (item.Value != null) {
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // factory class; entries registered as null stay null here.
                    FFactorys.Add(item.Key, (IGEPDataFactory)Activator.CreateInstance(item.Value));
                } else {
                    FFactorys.Add(item.Key, null);
                }
            }
        }

        /// <summary>
        /// 是否存在指定的数据类型
        /// </summary>
        /// <param name="ADataType">数据类型</param>
        /// <returns>存在</returns>
        public bool Exists(byte ADataType) {
            bool ret = FFactorys.ContainsKey(ADataType);
            return ret;
        }

        /// <summary>
        /// 建立指定类型的数据
        /// </summary>
        /// <param name="ADataType">数据类型</param>
        /// <returns>数据</returns>
        public IGEPData CreateData(byte ADataType) {
            IGEPData ret;
            if (!FFactorys.ContainsKey(ADataType)) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]未注册", ADataType);
            }
            ret = FFactorys[ADataType].CreateData();
            // The setting is copied at creation time, so each data object keeps the value the
            // center had when it was made.
            ret.AnsiNulls = FAnsiNulls;
            return ret;
        }

        /// <summary>
        /// 匹配数据类型
        /// </summary>
        /// <param name="ASourceDataType">源类型</param>
        /// <param name="ATargetDataType">目标类型</param>
        /// <returns>匹配类型</returns>
        public TGEPDataMatchType MatchDataType(byte ASourceDataType, byte ATargetDataType) {
            TGEPDataMatchType ret;
            if (!FFactorys.ContainsKey(ASourceDataType)) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]未注册", ASourceDataType);
            }
            // The source type decides: MatchDataType(10, 17) asks the integer factory about target
            // 17 and gets dmtAssign.
            ret = FFactorys[ASourceDataType].MatchDataType(ATargetDataType);
            return ret;
        }

        /// <summary>
        /// 注册数据
        /// </summary>
        /// <param name="AFactory">数据生成工厂</param>
        public void Register(IGEPDataFactory AFactory) {
            // A null factory yields code 0 only for the error message; a non-null factory supplies
            // its own code through SupportDataType.
            byte dTypeN = AFactory != null ? AFactory.SupportDataType() : (byte)0;
            if (AFactory != null && FFactorys.ContainsKey(dTypeN)) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]已经注册", dTypeN);
            }

            if (AFactory == null) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]对应的数据工厂不允许为空", dTypeN);
            }

            FFactorys.Add(dTypeN, AFactory);
        }

        /// <summary>
        /// 撤消一个登记
        /// </summary>
        /// <param name="ADataType">数据类型</param>
        public void Unregister(byte ADataType) {
            if (!FFactorys.ContainsKey(ADataType)) {
                GEPUtils.GEPErrorFmt("数据类型[{0}]未注册", ADataType);
            }
            FFactorys.Remove(ADataType);
        }
    }
}
