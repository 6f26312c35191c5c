using System;

namespace GeoPool
{
    /// <summary>
    /// Element types of the export model. The numbers are the ElementTypeIDs of the configuration
    /// (ElementType table), which 009 casts to this enum: SpecialtyID * 1000 + n, n counting the kinds
    /// of one specialty from 1 (so the MEP specialties 6..11 lie in 6000..11199). One member per
    /// handler kind of 009, named after its handler class.
    /// </summary>
    public enum ElementTypeEnum
    {
        ELE_UNKNOWN = 0,
        // 1 土建
        保温墙 = 1001,
        保温墙单元 = 1002,
        保温层 = 1003,
        压顶 = 1004,
        台阶 = 1005,
        后浇带 = 1006,
        圈梁 = 1007,
        地沟 = 1008,
        地沟单元 = 1009,
        坡道 = 1010,
        垫层 = 1011,
        基坑土方 = 1012,
        基坑灰土回填 = 1013,
        基坑灰土回填单元 = 1014,
        基槽土方 = 1015,
        基槽灰土回填 = 1016,
        基槽灰土回填单元 = 1017,
        基础梁 = 1018,
        墙 = 1019,
        墙垛 = 1020,
        墙洞 = 1021,
        壁龛 = 1022,
        大开挖土方 = 1023,
        大开挖灰土回填 = 1024,
        大开挖灰土回填单元 = 1025,
        天井 = 1026,
        天窗 = 1027,
        屋面 = 1028,
        带形洞 = 1029,
        带行窗 = 1030,
        平整场地 = 1031,
        建筑面积 = 1032,
        成孔芯模 = 1033,
        房间 = 1034,
        挑檐 = 1035,
        散水 = 1036,
        条基单元 = 1037,
        条形基础 = 1038,
        板带 = 1039,
        板洞 = 1040,
        构造柱 = 1041,
        柱 = 1042,
        柱墩 = 1043,
        柱帽 = 1044,
        栏杆扶手 = 1045,
        栏板 = 1046,
        桩 = 1047,
        桩承台 = 1048,
        桩承台单元 = 1049,
        梁 = 1050,
        楼梯 = 1051,
        楼梯井 = 1052,
        独基单元 = 1053,
        独立基础 = 1054,
        现浇板 = 1055,
        直形梯段 = 1056,
        窗 = 1057,
        筏板基础 = 1058,
        老虎窗 = 1059,
        螺旋板 = 1060,
        过梁 = 1061,
        连梁 = 1062,
        门 = 1063,
        门联窗 = 1064,
        阳台 = 1065,
        集水坑 = 1066,
        雨蓬 = 1067,
        预制板 = 1068,
        预埋件 = 1069,
        飘窗 = 1070,
        // 3 粗装修
        吊顶 = 3001,
        墙裙 = 3002,
        墙面 = 3003,
        天棚 = 3004,
        楼地面 = 3005,
        踢脚 = 3006,
        // 4 幕墙
        嵌板 = 4001,
        幕墙 = 4002,
        竖挺 = 4003,
        // 6 给排水
        Fixture = 6001,
        PipeAttachment = 6002,
        PipeDevice = 6003,
        Valve = 6004,
        WaterOtherEnts = 6005,
        WaterPipe = 6006,
        WaterPipeLink = 6007,
        // 7 采暖燃气
        FuelGasDevice = 7001,
        HeatOtherEnts = 7002,
        HeatingDevice = 7003,
        HeatingOtherDevice = 7004,
        HeatingPipeAttachment = 7005,
        HeatingPipes = 7006,
        HeatingPipesLink = 7007,
        HeatingValve = 7008,
        // 8 电气
        BusPipe = 8001,
        CablePipe = 8002,
        CablePipeLink = 8003,
        Distribution = 8004,
        ElectricalEquipment = 8005,
        ElectricalOtherEnts = 8006,
        LightDevice = 8007,
        LightningProtection = 8008,
        SwitchDevice = 8009,
        电线导管 = 8010,
        // 9 消防
        FireAttachment = 9001,
        FireCablePipePipe = 9002,
        FireDevice = 9003,
        FireDistribution = 9004,
        FireElectPipe = 9005,
        FireElectricPipeLink = 9006,
        FireHydrant = 9007,
        FireOtherEnts = 9008,
        FirePipeLink = 9009,
        FireProtection = 9010,
        FireServicePipe = 9011,
        FireSprinkler = 9012,
        FireValve = 9013,
        // 10 通风空调
        VentPipeLink = 10001,
        VentWaterPipeParts = 10002,
        VentilationDevice = 10003,
        VentilationParts = 10004,
        VentilationPipe = 10005,
        VentilationWaterPipe = 10006,
        VentilationWaterPipeLink = 10007,
        WindOtherEnts = 10008,
        // 11 智控弱电
        WeakCurrentCablePipe = 11001,
        WeakCurrentDevice = 11002,
        WeakCurrentPipe = 11003,
        WeakCurrentPipeLink = 11004,
        WeakCurrentUtensi = 11005,
        WeakDistribution = 11006,
        // 20 场地
        地形 = 20001,
        场地构件 = 20002,
        施工机械 = 20003,
        材料和构件堆场 = 20004,
        // 100 未分类: auxiliary axes and other model-level objects
        CALMELIO3_Model_Category = 100001,
    }

    /// <summary>
    /// Relation of an EDO in a parent/child pair (curtain wall and its panels, ...).
    /// </summary>
    public static class EDOElementType
    {
        public const int PARENT_ELEMENT = 1;
        public const int CHILE_ELEMENT = 2;
    }

    /// <summary>
    /// Value type of an EDO attribute, as the writer library takes it (the GEP data type codes of the
    /// configuration's ValueType column).
    /// </summary>
    public enum I_ValueType
    {
        IVT_INTEGER = 10,
        IVT_DOUBLE = 11,
        IVT_STRING = 12,
        IVT_BOOL = 13,
    }

    /// <summary>
    /// Opaque handle of the writer library (model, file, building, floor).
    /// </summary>
    internal struct _IW_STRUCT
    {
    }

    /// <summary>
    /// One attribute of an element type: its definition from the configuration and the value
    /// computed for the current element.
    /// </summary>
    public class stElementTypeProp
    {
        public string name;
        public string displayName;
        public UInt64 valueType;
        public string unit;
        public string expression;
        public string value;
        public int displayIndex;
        public bool isSystem;
        public bool isGCL;
        public bool isGuiGe;
        public bool isSegmentFilterField;
        public bool isBillFilterField;
        public bool isEnableSum;
        public bool isExport = true;

        public void SetVaule(string strValue)
        {
            value = strValue;
        }
    }
}
