/*
 * Exposes a condition macro without a statistic as a list of values: RefreshValue rebuilds
 * ListData, and every IGEPListData member forwards to it.
 */
using System;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core {
public class TGSPConditionMacro_List : TGSPConditionMacro, IGEPListData {
    public TGSPTableMacroListData ListData { get; private set; }
    /// <summary>
    /// The element type is the data type of the field named in the macro definition.
    /// </summary>
    public override TGSPDataType DataType {
        get {
            TGSPDataType Result = FVarInfo.MacroDef.FieldSchema.DataType;
            return Result;
        }
    }
    /// <summary>
    /// An empty list after the last refresh makes the macro null; it never reports itself invalid.
    /// </summary>
    public override bool IsNull {
        get {
            bool Result = ListData.Count == 0;
            return Result;
        }
    }
    public override bool IsInvalid {
        get {
            bool Result = false;
            return Result;
        }
    }

    public TGSPConditionMacro_List(TGSPRefConditionMacroInfo AVarInfo, string ACode, object[] AParamValues, bool AIsStatic)
        : base(AVarInfo, ACode, AParamValues, AIsStatic) {
        // Only definitions whose statistic type is stNone may use this list form;
        // TGSPConditionMacro_Stat asserts the opposite condition.
        BRITETIXDebug.Assert(AVarInfo.MacroDef.StatType == TGSPStatType.stNone, "");
        ListData = new TGSPTableMacroListData(this);
    }

    public override void RefreshValue() {
        // After this call, Count, IsNull and the Get... accessors reflect the freshly built list.
        ListData.Refresh();
    }

    public int Count {
        get {
            return ListData.Count;
        }
    }

    public bool GetNullValues(int AIndex) {
        return ListData.GetNullValues(AIndex);
    }

    public bool GetInvalidValues(int AIndex) {
        return ListData.GetInvalidValues(AIndex);
    }

    public int GetIntegerValues(int AIndex) {
        return ListData.GetIntegerValues(AIndex);
    }

    public long GetInt64Values(int AIndex) {
        return ListData.GetInt64Values(AIndex);
    }

    public double GetFloatValues(int AIndex) {
        return ListData.GetFloatValues(AIndex);
    }

    public string GetStringValues(int AIndex) {
        return ListData.GetStringValues(AIndex);
    }

    public bool GetBooleanValues(int AIndex) {
        return ListData.GetBooleanValues(AIndex);
    }

    public object GetPointerValues(int AIndex) {
        return ListData.GetPointerValues(AIndex);
    }

    public object GetInterfaceValues(int AIndex) {
        return ListData.GetInterfaceValues(AIndex);
    }

    public object GetValues(int AIndex) {
        return ListData.GetValues(AIndex);
    }

    public bool Sorted { get; set; }

    public void Add(object AValue) {
        ListData.Add(AValue);
    }

    public void Clear() {
        ListData.Clear();
    }

    public void Sort(bool AAscend) {
        ListData.Sort(AAscend);
    }

    public void CopyFrom(IGEPListData ASource, int AFromIndex, int ACount) {
        ListData.CopyFrom(ASource, AFromIndex, ACount);
    }

    public bool ValueExisted(object AValue) {
        return ListData.ValueExisted(AValue);
    }
}
}
