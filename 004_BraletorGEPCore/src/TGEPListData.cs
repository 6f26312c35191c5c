/*
 * Defines the data factories for the seven list types and registers them by type code. Each
 * factory pairs a fixed byte code with the class it creates. Its MatchDataType reports whether a
 * value of its type fits where another type code is expected: as dmtExact, as dmtAssign, or as
 * dmtNone. GEPListData.RegisterTypes records each of these factories in GEPDataFactoryTypeCenter
 * under its code. IsNullConstListItem is the shared test that the boolean and string list parsers
 * use to spot null constants inside list text.
 */
using System;


namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Null list data factory
    //---------------------------------------------------------------------------------
    public class TGEPNullListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                // RegisterTypes uses these codes as registry keys, so the seven list codes in this
                // file are all different from each other.
                byte Result = 2;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            // Each call creates a new, empty null list.
            IGEPData Result = new TGEPNullListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;

            // The null list matches exactly the five typed lists and itself, so it can stand in
            // for any of them. It does not match the interface list.
            if (AAssignTo == TGEPNullListDataFactory.DataType
                || AAssignTo == TGEPIntegerListDataFactory.DataType
                || AAssignTo == TGEPFloatListDataFactory.DataType
                || AAssignTo == TGEPDatetimeListDataFactory.DataType
                || AAssignTo == TGEPStringListDataFactory.DataType
                || AAssignTo == TGEPBooleanListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;

            return Result;
        }

        //============================================
        // Check if supported data types 
        //============================================
        public override byte SupportDataType()
        {
            return DataType;

        }
    }

    //---------------------------------------------------------------------------------
    // Integer list data factory
    //---------------------------------------------------------------------------------
    public class TGEPIntegerListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 20;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPIntegerListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // An integer list fits a float or datetime list as dmtAssign, but never a string or
            // boolean list.
            if (AAssignTo == TGEPIntegerListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else if (AAssignTo == TGEPFloatListDataFactory.DataType || AAssignTo == TGEPDatetimeListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtAssign;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }
    }

    //---------------------------------------------------------------------------------
    // Float list data factory
    //---------------------------------------------------------------------------------
    public class TGEPFloatListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 21;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPFloatListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // A float list fits a datetime list, but not an integer list.
            if (AAssignTo == TGEPFloatListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else if (AAssignTo == TGEPDatetimeListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtAssign;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }

    }

    //---------------------------------------------------------------------------------
    // Datetime list data factory
    //---------------------------------------------------------------------------------
    public class TGEPDatetimeListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 24;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPDatetimeListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // Datetime and float lists are assignable to each other. This is consistent with the
            // datetime list functions, which read and write their items as floats.
            if (AAssignTo == TGEPDatetimeListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else if (AAssignTo == TGEPFloatListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtAssign;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }

    }

    //---------------------------------------------------------------------------------
    // String list data factory
    //---------------------------------------------------------------------------------
    public class TGEPStringListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 22;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPStringListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // A string list matches only itself.
            if (AAssignTo == TGEPStringListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }

    }

    //---------------------------------------------------------------------------------
    // Boolean list data factory
    //---------------------------------------------------------------------------------
    public class TGEPBooleanListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 23;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPBooleanListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // A boolean list matches only itself; no other list type is assignable to it here.
            if (AAssignTo == TGEPBooleanListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }

    }

    //---------------------------------------------------------------------------------
    // Item list data factory
    //---------------------------------------------------------------------------------
    public class TGEPInterfaceListDataFactory : TGEPCustomDataFactory
    {
        //============================================
        // Type constrct
        //============================================
        public static byte DataType
        {
            get
            {
                byte Result = 25;
                return Result;
            }
        }

        //============================================
        // Create data
        //============================================
        public override IGEPData CreateData()
        {
            IGEPData Result = new TGEPInterfaceListData();
            return Result;
        }

        //============================================
        // Check if match data type
        //============================================
        public override TGEPDataMatchType MatchDataType(byte AAssignTo)
        {
            TGEPDataMatchType Result;
            // An interface list matches only itself, so no typed or null list converts to or from
            // it through this factory.
            if (AAssignTo == TGEPInterfaceListDataFactory.DataType)
                Result = TGEPDataMatchType.dmtExact;
            else
                Result = TGEPDataMatchType.dmtNone;
            return Result;
        }

        //============================================
        // Check if supported data types
        //============================================
        public override byte SupportDataType()
        {
            return DataType;
        }

    }

    //---------------------------------------------------------------------------------
    // Global routines
    //---------------------------------------------------------------------------------
    public class GEPListData
    {
        public const String SInvalidStrList = "非法字符串列表[%s]";
        public const String SInvalidDatetimeList = "非法日期型列表[%s]";
        public const String SNullListCannotAddValue = "空类别不能添加值";

        //============================================
        // Check if an item is a NULL list
        //============================================
        public static bool IsNullConstListItem(String AItem)
        {
            bool Result;
            // Items shorter than four characters are rejected before any GEPUtils test. For
            // example, "" gives false, which is why the boolean parser tests for an empty item
            // separately.
            if (AItem.Length < 4)
            {
                Result = false;
            }
            else
            {
                // An item is null if any of the seven GEPUtils null-constant tests accepts it. So
                // a typed null constant of any type, such as a boolean null inside a string list,
                // still parses as a null item.
                Result = GEPUtils.IsNullConst(AItem) || GEPUtils.IsNullIntegerConst(AItem) || GEPUtils.IsNullInt64Const(AItem)
                    || GEPUtils.IsNullFloatConst(AItem) || GEPUtils.IsNullBooleanConst(AItem) || GEPUtils.IsNullDatetimeConst(AItem)
                        || GEPUtils.IsNullStringConst(AItem);
            }
            return Result;
        }

        //============================================
        // Register new create handle as class
        //============================================
        public static void RegisterTypes()
        {
            // Each factory class, not an instance, is keyed by its DataType code in
            // GEPDataFactoryTypeCenter; the seven list factories in this file are all registered
            // here.
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPNullListDataFactory.DataType, typeof(TGEPNullListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPIntegerListDataFactory.DataType, typeof(TGEPIntegerListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPFloatListDataFactory.DataType, typeof(TGEPFloatListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPDatetimeListDataFactory.DataType, typeof(TGEPDatetimeListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPStringListDataFactory.DataType, typeof(TGEPStringListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPBooleanListDataFactory.DataType, typeof(TGEPBooleanListDataFactory));
            GEPDataFactoryTypeCenter.RegisterDataFactory(TGEPInterfaceListDataFactory.DataType, typeof(TGEPInterfaceListDataFactory));
        }


    }
}
