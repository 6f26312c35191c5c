/*
 * Factories that create each typed data object and decide whether a value of their type may be
 * assigned to another type. Each factory exposes a static DataType code, which
 * GEPData.RegisterTypes uses as the registry key, and SupportDataType returns that same code from
 * an instance. MatchDataType answers for a target code: dmtExact for the factory's own type,
 * dmtAssign where conversion is allowed, and dmtNone otherwise, while the null and unknown
 * factories accept every target exactly. TGEPDataTypeCenter.MatchDataType finds the source type's
 * factory and asks it about the target.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core {
    #region TGEPCustomDataFactory

    /// <summary>
    /// 数据生成工厂的基类
    /// </summary>
    public abstract class TGEPCustomDataFactory : IGEPDataFactory {
        /// <summary>
        /// 创建数据
        /// </summary>
        /// <returns>数据</returns>
        public abstract IGEPData CreateData();

        /// <summary>
        /// 匹配数据类型
        /// </summary>
        /// <param name="AAssignTo">目标类型</param>
        /// <returns>匹配类型</returns>
        public abstract TGEPDataMatchType MatchDataType(byte AAssignTo);

        /// <summary>
        /// 支持的数据类型
        /// </summary>
        /// <returns>数据类型</returns>
        public abstract byte SupportDataType();
    }


    #endregion

    #region 空数据

    /// <summary>
    /// 空数据的工厂
    /// </summary>
    public class TGEPNullDataFactory : TGEPCustomDataFactory {

        /// <summary>
        /// Code 1, also the key under which this factory is registered.
        /// </summary>
        public static byte DataType {
            get {
                byte nullData = 1;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPNullData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            // Any target code, even one that is not registered, matches exactly, so a null value
            // fits every parameter type.
            TGEPDataMatchType ret = TGEPDataMatchType.dmtExact;
            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 整数数据

    /// <summary>
    /// 整数数据的工厂
    /// </summary>
    public class TGEPIntegerDataFactory : TGEPCustomDataFactory {

        /// <summary>
        /// Code 10, matching TGEPIntegerData.DataType.
        /// </summary>
        public static byte DataType {
            get {
                byte nullData = 10;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPIntegerData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            // An integer may be assigned to Int64 (17), float (11) or datetime (14) as dmtAssign;
            // a target of 12 (string) gives dmtNone, so an integer cannot fill a string parameter.
            if (AAssignTo == 10) {
                ret = TGEPDataMatchType.dmtExact;
            } else if (AAssignTo == 17 ||
                AAssignTo == 11 ||
                AAssignTo == 14) {
                ret = TGEPDataMatchType.dmtAssign;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 64位整数数据

    /// <summary>
    /// 64位整数数据的工厂
    /// </summary>
    public class TGEPInt64DataFactory : TGEPCustomDataFactory {

        /// <summary>
        /// Code 17, matching TGEPInt64Data.DataType.
        /// </summary>
        public static byte DataType {
            get {
                byte nullData = 17;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPInt64Data();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            if (AAssignTo == 17) {
                ret = TGEPDataMatchType.dmtExact;
            } else {
                // A new list is built on every call; targets 11 (float) and 14 (datetime) give
                // dmtAssign, while 10 (integer) is not listed, so an Int64 value is never assigned
                // to an integer here.
                List<byte> matchTypes = new List<byte>();
                matchTypes.Add(11);
                matchTypes.Add(14);
                if (matchTypes.Contains(AAssignTo)) {
                    ret = TGEPDataMatchType.dmtAssign;
                } else {
                    ret = TGEPDataMatchType.dmtNone;
                }
            }


            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region  浮点数数据

    /// <summary>
    /// 浮点数数据的工厂
    /// </summary>
    public class TGEPFloatDataFactory : TGEPCustomDataFactory {

        public static byte DataType {
            get {
                byte nullData = 11;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPFloatData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            // Float and datetime accept each other: target 14 is dmtAssign here, and the datetime
            // factory answers target 11 the same way.
            if (AAssignTo == 11) {
                ret = TGEPDataMatchType.dmtExact;
            } else if (AAssignTo == 14) {
                ret = TGEPDataMatchType.dmtAssign;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 日期时间数据

    /// <summary>
    /// 日期时间数据的工厂
    /// </summary>
    public class TGEPDatetimeDataFactory : TGEPCustomDataFactory {

        public static byte DataType {
            get {
                byte nullData = 14;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPDatetimeData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            // Datetime converts only to float (11); integer and Int64 targets give dmtNone, even
            // though TGEPDatetimeData has an AsInteger getter.
            if (AAssignTo == 14) {
                ret = TGEPDataMatchType.dmtExact;
            } else if (AAssignTo == 11) {
                ret = TGEPDataMatchType.dmtAssign;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 字符串数据

    /// <summary>
    /// 字符串数据的工厂
    /// </summary>
    public class TGEPStringDataFactory : TGEPCustomDataFactory {

        public static byte DataType {
            get {
                byte nullData = 12;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPStringData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            // The string, boolean, interface and blob factories each accept only their own code.
            if (AAssignTo == 12) {
                ret = TGEPDataMatchType.dmtExact;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 布尔数据

    /// <summary>
    /// 布尔数据的工厂
    /// </summary>
    public class TGEPBooleanDataFactory : TGEPCustomDataFactory {

        public static byte DataType {
            get {
                byte nullData = 13;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPBooleanData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            if (AAssignTo == 13) {
                ret = TGEPDataMatchType.dmtExact;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 接口数据

    /// <summary>
    /// 接口数据的工厂
    /// </summary>
    public class TGEPInterfaceDataFactory : TGEPCustomDataFactory {

        public static byte DataType {
            get {
                byte nullData = 15;
                return nullData;
            }
        }

        public override IGEPData CreateData() {
            IGEPData retData = new TGEPInterfaceData();
            return retData;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            if (AAssignTo == 15) {
                ret = TGEPDataMatchType.dmtExact;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 二进制数据

    /// <summary>
    /// 二进制数据的工厂
    /// </summary>
    public class TGEPBlobDataFactory : TGEPCustomDataFactory {
        /// <summary>
        /// Creates an empty blob, whose bytes are set only through Assign.
        /// </summary>
        public override IGEPData CreateData() {
            IGEPData ret = new TGEPBlobData();
            return ret;
        }

        public static byte DataType {
            get {
                byte nullData = 18;
                return nullData;
            }
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            TGEPDataMatchType ret;
            if (AAssignTo == 18) {
                ret = TGEPDataMatchType.dmtExact;
            } else {
                ret = TGEPDataMatchType.dmtNone;
            }

            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

    #region 兼容旧核心的Unknown类型

    /// <summary>
    /// Factory for type code 0, registered along with the others; it creates no data object and
    /// matches every target exactly.
    /// </summary>
    public class TGEPUnknownDataFactory : TGEPCustomDataFactory {
        public static byte DataType {
            get {
                byte ret = 0;
                return ret;
            }
        }

        public override IGEPData CreateData() {
            // Returns null, so there is no data object of type 0 to create.
            IGEPData ret = null;
            return ret;
        }

        public override TGEPDataMatchType MatchDataType(byte AAssignTo) {
            // Like the null factory, this accepts every target code.
            TGEPDataMatchType ret = TGEPDataMatchType.dmtExact;
            return ret;
        }

        public override byte SupportDataType() {
            return DataType;
        }
    }

    #endregion

}
