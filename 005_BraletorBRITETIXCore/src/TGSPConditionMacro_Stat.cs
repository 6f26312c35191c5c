/*
 * Computes one aggregate (sum, average, count, existence, uniqueness, maximum or minimum) over
 * what a condition macro covers, and exposes it through typed accessors. RefreshValue resets the
 * shared FValue, FIsNull and FIsInvalid state. A static macro then walks table records through
 * ForEachRecord and DoCalcStaticValue; otherwise the walk covers the providers referenced by the
 * macro's vertex, using DoCalcDynamicValue or the two unique helpers. Afterwards an empty max or
 * min becomes null and an average is divided by its number of non-null values. An exception during
 * the refresh marks the result invalid, and the accessors then reject it.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core {
/// <summary>
/// 表属性宏-统计值宏
/// </summary>
public class TGSPConditionMacro_Stat : TGSPConditionMacro {
    /// <summary>
    /// Running result for every statistic, kept as a double: counts and sums accumulate here,
    /// existence and uniqueness store 1 or 0, and an average holds the sum until RefreshValue
    /// divides it.
    /// </summary>
    private double FValue;
    /// <summary>
    /// Count is always a long integer and exist/unique are booleans. Otherwise integer and Int64
    /// fields keep their integer type except under average, which gives a double, as every other
    /// base type does. For example, a sum over an Int64 field is dtInt64 and an average over an
    /// integer field is dtDouble.
    /// </summary>
    public override TGSPDataType DataType {
        get {
            TGSPDataType Result;
            if ((FVarInfo.MacroDef.StatType == TGSPStatType.stCount))
                Result = TGSPDataType.dtLongInt;
            else if ((FVarInfo.MacroDef.StatType == TGSPStatType.stExist) || (FVarInfo.MacroDef.StatType == TGSPStatType.stUnique))
                Result = TGSPDataType.dtBoolean;
            else if ((FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger) && (FVarInfo.MacroDef.StatType != TGSPStatType.stAverage))
                Result = TGSPDataType.dtLongInt;
            else if ((FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInt64) && (FVarInfo.MacroDef.StatType != TGSPStatType.stAverage))
                Result = TGSPDataType.dtInt64;
            else Result = TGSPDataType.dtDouble;
            return Result;
        }
    }
    /// <summary>
    /// A null result yields an empty string rather than an error. The integer types round FValue
    /// with GrandSysUtils.Round before casting to int or long, and the boolean type prints "False"
    /// only for exactly 0.
    /// </summary>
    public override string AsString {
        get {
            string Result = "";
            if (FIsInvalid)
                BRITETIXException.BRITETIXError("数据值非法", 61);
            else if (!FIsNull) {
                switch (DataType) {
                    case TGSPDataType.dtLongInt:
                        Result = ((int)GrandSysUtils.Round(FValue)).ToString();
                        break;
                    case TGSPDataType.dtInt64:
                        Result = ((long)GrandSysUtils.Round(FValue)).ToString();
                        break;
                    case TGSPDataType.dtBoolean:
                        if (FValue == 0)
                            Result = "False";
                        else Result = "True";
                        break;
                    case TGSPDataType.dtDouble:
                        Result = Convert.ToString(FValue);
                        break;
                    default:
                        BRITETIXDebug.Assert(false, "");
                        break;
                } // switch
            } // if
            return Result;
        }
    }
    /// <summary>
    /// Readable for every numeric statistic, including count; exist and unique results raise an
    /// error instead, as do the null and invalid states.
    /// </summary>
    public override double AsFloat {
        get {
            double Result = 0;
            if (FIsInvalid)
                BRITETIXException.BRITETIXError("数据值非法", 61);
            else if (FIsNull)
                BRITETIXException.BRITETIXError("数据值非法", 79);
            else if ((FVarInfo.MacroDef.StatType == TGSPStatType.stExist) || (FVarInfo.MacroDef.StatType == TGSPStatType.stUnique))
                BRITETIXException.BRITETIXError("", 7005);
            else Result = FValue;
            return Result;
        }
    }
    /// <summary>
    /// Succeeds only when DataType is dtLongInt, which means count or a non-average statistic over
    /// an integer field; an Int64 or double result raises an error even when its value is whole.
    /// </summary>
    public override int AsInteger {
        get {
            int Result = 0;
            if (FIsInvalid)
                BRITETIXException.BRITETIXError("数据值非法", 61);
            else if (FIsNull)
                BRITETIXException.BRITETIXError("数据值非法", 79);
            else if (DataType == TGSPDataType.dtLongInt)
                Result = (int)GrandSysUtils.Round(FValue);
            else BRITETIXException.BRITETIXError("", 7005);
            return Result;
        }
    }
    /// <summary>
    /// Accepts both long-integer and Int64 results, so a count can also be read as Int64.
    /// </summary>
    public override long AsInt64 {
        get {
            long Result = 0;
            if (FIsInvalid)
                BRITETIXException.BRITETIXError("数据值非法", 61);
            else if (FIsNull)
                BRITETIXException.BRITETIXError("数据值非法", 79);
            else if ((DataType == TGSPDataType.dtLongInt) || (DataType == TGSPDataType.dtInt64))
                Result = (long)GrandSysUtils.Round(FValue);
            else BRITETIXException.BRITETIXError("", 7005);
            return Result;
        }
    }
    /// <summary>
    /// Only exist and unique produce booleans, and any non-zero FValue reads as true.
    /// </summary>
    public override bool AsBoolean {
        get {
            bool Result = false;
            if (FIsInvalid)
                BRITETIXException.BRITETIXError("数据值非法", 61);
            else if (FIsNull)
                BRITETIXException.BRITETIXError("数据值非法", 79);
            else if ((FVarInfo.MacroDef.StatType == TGSPStatType.stExist) || (FVarInfo.MacroDef.StatType == TGSPStatType.stUnique))
                Result = FValue != 0;
            else BRITETIXException.BRITETIXError("", 7005);
            return Result;
        }
    }
    public override bool IsNull {
        get {
            bool Result = FIsNull;
            return Result;
        }
    }
    public override bool IsInvalid {
        get {
            bool Result = FIsInvalid;
            return Result;
        }
    }

    public TGSPConditionMacro_Stat(TGSPRefConditionMacroInfo AVarInfo, string ACode, object[] AParamValues, bool AIsStatic)
        : base(AVarInfo, ACode, AParamValues, AIsStatic) {
        BRITETIXDebug.Assert(AVarInfo.MacroDef.StatType != TGSPStatType.stNone, "");
        // Max and min start out null because they have no value until a non-null input arrives.
        if ((AVarInfo.MacroDef.StatType == TGSPStatType.stMax) || (AVarInfo.MacroDef.StatType == TGSPStatType.stMin))
            FIsNull = true;
    }

    /// <summary>
    /// Folds one referenced provider into FValue. Null providers are skipped without advancing
    /// ACount, so averages and the first-value seeding of max and min see only non-null inputs:
    /// values 2, null and 4 end as sum 6 with ACount 2, which gives 3 once RefreshValue divides.
    /// Exist sets 1 and tells the caller to stop; unique is routed to the unique helpers instead of
    /// this method.
    /// </summary>
    private void DoCalcDynamicValue(TGSPCustomProvider AProvider, ref int ACount, ref bool AStopVisit) {
        if (AProvider.IsInvalid)
            BRITETIXException.BRITETIXError("数据值非法", 61);
        else if (AProvider.IsNull)
            return;
        switch (FVarInfo.MacroDef.StatType) {
            case TGSPStatType.stSum:
            case TGSPStatType.stAverage:
                FValue = GrandSysUtils.DoubleAdd(FValue, AProvider.AsFloat);
                break;
            case TGSPStatType.stCount:
                FValue++;
                break;
            case TGSPStatType.stExist:
                FValue = 1;
                AStopVisit = true;
                break;
            case TGSPStatType.stMax:
                if (ACount == 0)
                    FValue = AProvider.AsFloat;
                else FValue = Math.Max(FValue, AProvider.AsFloat);
                break;
            case TGSPStatType.stMin:
                if (ACount == 0)
                    FValue = AProvider.AsFloat;
                else FValue = Math.Min(FValue, AProvider.AsFloat);
                break;
            default:
                BRITETIXDebug.Assert(false, "");
                break;
        } // switch
        ACount++;
    }

    /// <summary>
    /// Record-based counterpart of DoCalcDynamicValue that reads the defined field from each
    /// record. AInfo carries the walk's state: an IntObj counter of non-null records for most
    /// statistics, or the list of values seen so far for unique. For unique, integer fields are
    /// compared as ints and every other type by its string value, and the first repeat sets FValue
    /// to 0 and stops the walk.
    /// </summary>
    private void DoCalcStaticValue(IGSPRecord ARecord, object AInfo, ref bool AStopVisit) {
        TGSPRecord vRecord = ARecord as TGSPRecord;
        if (vRecord.GetInvalidVal(FVarInfo.MacroDef.FieldSchema))
            BRITETIXException.BRITETIXError("数据值非法", 61);
        else if (vRecord.GetNullVal(FVarInfo.MacroDef.FieldSchema))
            return;
        switch (FVarInfo.MacroDef.StatType) {
            case TGSPStatType.stSum:
            case TGSPStatType.stAverage:
                FValue = GrandSysUtils.DoubleAdd(FValue, vRecord.GetFloatVal(FVarInfo.MacroDef.FieldSchema));
                break;
            case TGSPStatType.stCount:
                FValue++;
                break;
            case TGSPStatType.stExist:
                FValue = 1;
                AStopVisit = true;
                break;
            case TGSPStatType.stUnique:
                if (FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger) {
                    int vIValue = vRecord.GetIntegerVal(FVarInfo.MacroDef.FieldSchema);
                    List<int> vUnique = (List<int>)AInfo;
                    if (!vUnique.Contains(vIValue))
                        vUnique.Add(vIValue);
                    else {
                        FValue = 0;
                        AStopVisit = true;
                    }
                }
                else {
                    string vSValue = vRecord.GetStringVal(FVarInfo.MacroDef.FieldSchema);
                    List<string> vUnique = (List<string>)AInfo;
                    if (!vUnique.Contains(vSValue))
                        vUnique.Add(vSValue);
                    else {
                        FValue = 0;
                        AStopVisit = true;
                    }
                }
                break;
            case TGSPStatType.stMax:
                if (((IntObj)AInfo).Value == 0)
                    FValue = vRecord.GetFloatVal(FVarInfo.MacroDef.FieldSchema);
                else FValue = Math.Max(FValue, vRecord.GetFloatVal(FVarInfo.MacroDef.FieldSchema));
                break;
            case TGSPStatType.stMin:
                if (((IntObj)AInfo).Value == 0)
                    FValue = vRecord.GetFloatVal(FVarInfo.MacroDef.FieldSchema);
                else FValue = Math.Min(FValue, vRecord.GetFloatVal(FVarInfo.MacroDef.FieldSchema));
                break;
        }
        // Only the IntObj counter advances here; unique walks count their distinct values through
        // the list instead.
        if (AInfo is IntObj)
            ((IntObj)AInfo).Value += 1;
    }

    /// <summary>
    /// Adds each new integer value to the list, and the first repeat sets FValue to 0 and stops
    /// further visits.
    /// </summary>
    private void DoCalcUniqueIValue(TGSPCustomProvider AProvider, List<int> AUniqueHash, ref bool AStopVisit) {
        int vIValue = AProvider.AsInteger;
        if (!AUniqueHash.Contains(vIValue))
            AUniqueHash.Add(vIValue);
        else {
            FValue = 0;
            AStopVisit = true;
        }
    }

    /// <summary>
    /// String version of the same duplicate test, used for every non-integer field.
    /// </summary>
    private void DoCalcUniqueSValue(TGSPCustomProvider AProvider, List<string> AUniqueHash, ref bool AStopVisit) {
        string vSValue = AProvider.AsString;
        if (!AUniqueHash.Contains(vSValue))
            AUniqueHash.Add(vSValue);
        else {
            FValue = 0;
            AStopVisit = true;
        }
    }

    public override void RefreshValue() {
        FIsInvalid = false;
        FIsNull = false;
        List<string> vSUniqueHash = null;
        List<int> vIUniqueHash = null;
        // Unique starts at 1, meaning no duplicate has been seen yet, and only a repeat flips it
        // to 0; every other statistic starts from 0.
        if (FVarInfo.MacroDef.StatType != TGSPStatType.stUnique)
            FValue = 0;
        else {
            FValue = 1;
            if (FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger)
                vIUniqueHash = new List<int>();
            else vSUniqueHash = new List<string>();
        }
        int VCount = 0;
        try {
            if (IsStatic) {
                if (FVarInfo.MacroDef.StatType != TGSPStatType.stUnique) {
                    // IntObj wraps the count so the callback can update it through a shared
                    // object, and the total is read back once the walk ends.
                    IntObj vCount = new IntObj(VCount);
                    ForEachRecord(DoCalcStaticValue, vCount);
                    VCount = vCount.Value;
                }
                else if (FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger) {
                    ForEachRecord(DoCalcStaticValue, vIUniqueHash);
                    VCount = vIUniqueHash.Count;
                }
                else {
                    ForEachRecord(DoCalcStaticValue, vSUniqueHash);
                    VCount = vSUniqueHash.Count;
                }
            } else {
                // Reads the providers linked to this macro's vertex; if no vertex is found,
                // nothing is accumulated and VCount stays 0.
                TGSPProviderVertice vVertice = Table.Context.ProviderCenter.FindVertice(this);
                if (vVertice != null) {
                    bool vStopvisit = false;
                    if (FVarInfo.MacroDef.StatType != TGSPStatType.stUnique) {
                        int I = 0;
                        while (I < vVertice.RefVerticeCount) {
                            DoCalcDynamicValue(vVertice.RefVertices[I].Provider as TGSPCustomProvider, ref VCount, ref vStopvisit);
                            if (vStopvisit)
                                break;
                            I++;
                        }
                    }
                    else if (FVarInfo.MacroDef.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger) {
                        int I = 0;
                        while (I < vVertice.RefVerticeCount) {
                            DoCalcUniqueIValue(vVertice.RefVertices[I].Provider as TGSPCustomProvider, vIUniqueHash, ref vStopvisit);
                            if (vStopvisit)
                                break;
                            I++;
                        }
                        VCount = vIUniqueHash.Count;
                    }
                    else {
                        int I = 0;
                        while (I < vVertice.RefVerticeCount) {
                            DoCalcUniqueSValue(vVertice.RefVertices[I].Provider as TGSPCustomProvider, vSUniqueHash, ref vStopvisit);
                            if (vStopvisit)
                                break;
                            I++;
                        }
                        VCount = vSUniqueHash.Count;
                    }
                }
            }
            // With no non-null inputs, max and min become null, while sum, count, exist and unique
            // keep their starting values of 0, 0, 0 and 1, and average stays 0 because the
            // division is skipped. Otherwise average divides the sum by the count, so values 3 and
            // 6 give 9 over 2, which is 4.5.
            if (VCount == 0) {
                if ((FVarInfo.MacroDef.StatType == TGSPStatType.stMax) || (FVarInfo.MacroDef.StatType == TGSPStatType.stMin))
                    FIsNull = true;
            }
            else if (FVarInfo.MacroDef.StatType == TGSPStatType.stAverage)
                FValue /= VCount;
        } catch {
            // Any exception raised during the refresh lands here; FValue keeps whatever partial
            // value it had reached.
            FIsInvalid = true;
        }
    }
}
}
