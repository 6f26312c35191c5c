/*
 * Tracks which table rows a row-reference macro points at, and keeps those references correct as
 * rows are deleted, inserted or moved. TGSPRowRefMacro owns one TGSPRowRefParams list, built from
 * its var info and replaceable through the comma-separated AsString text. Each entry in the list
 * is a TGSPRowRefParam, either a single row or a range, numbered from 1, with 0 meaning
 * unassigned. Record edits pass from the macro to the list and then to each entry, and the macro
 * refreshes its expression only when some entry changed. ForEachRecord turns the entries into
 * table indexes, and the IGEPListData members forward to ListData.
 */
using System;
using Braletor.Common;
using Braletor.BRITETIX.Graph;
using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core {
/// <summary>
/// Ordered list of row references held by one TGSPRowRefMacro; entries reach the macro's var info
/// through FOwner to build their captions.
/// </summary>
public class TGSPRowRefParams {
    public TGSPRowRefMacro FOwner;

    public string AsString {
        // Prefixes every entry's text with a comma and then trims commas from both ends, so a row
        // 3 entry plus an unassigned entry give ",3,?" and then "3,?"; an empty list gives "".
        get {
            string Result = "";
            if (Count == 0)
                return "";
            else {
                for (int I = 0; I < Count; I++)
                    Result += ',' + this[I].GetAsString();
            }
            return Result.Trim(new char[]{','});
        }
        // Replaces the whole list: the text is split on commas, empty pieces are skipped, and a
        // piece containing ':' becomes a range, so "2,,5:8,?" yields row 2, rows 5 to 8 and one
        // unassigned row.
        set {
            // Clearing first means the old entries are gone even when the new text holds no usable
            // piece, which leaves Count at 0.
            FList.Clear();
            TStringDynArray vRowRefParams = BRITETIXHelper.ExtractDelimitedStrings(value, ',');
            foreach (string vParam in (List<string>)vRowRefParams) {
                if (!string.IsNullOrEmpty(vParam))
                    SetAsString_BuildRowRefRange(vParam, vParam.Contains(":"));
            }
        }
    }
    public int Count {
        get {
            return FList.Count;
        }
    }
    /// <summary>
    /// The index is 0-based into FList; an index outside the list trips the debug assertion before
    /// List indexing throws ArgumentOutOfRangeException.
    /// </summary>
    public TGSPRowRefParam this[int AIndex] {
        get {
            BRITETIXDebug.Assert((AIndex >= 0) && (AIndex < FList.Count), "");
            return FList[AIndex];
        }
    }

    /// <summary>
    /// Sums each entry's own count, where a single row adds 1, or 0 when unassigned; rows covered
    /// by overlapping entries are counted once per entry.
    /// </summary>
    public int RefRowCount {
        get {
            int Result = 0;
            for (int I = 0; I < Count; I++)
                Result += this[I].RefRowCount;
            return Result;
        }
    }
    /// <summary>
    /// Internal so that TGSPRowRefParam.Index can locate an entry; the order here is the order used
    /// for AsString, captions and record visits.
    /// </summary>
    internal List<TGSPRowRefParam> FList = new List<TGSPRowRefParam>();
    /// <summary>
    /// Starts the list with one entry: an AToRowNo of -1 selects a single-row reference (where an
    /// AFromRowNo of -1 becomes unassigned), and any other value selects a range from AFromRowNo to
    /// AToRowNo.
    /// </summary>
    public TGSPRowRefParams(TGSPRowRefMacro AOwner, int AFromRowNo, int AToRowNo) {
        FOwner = AOwner;
        TGSPRowRefParam VParam;
        if (AToRowNo == -1)
            VParam = new TGSPSingleRowRefParam(this, AFromRowNo);
        else VParam = new TGSPRangeRowRefParam(this, AFromRowNo, AToRowNo);
        FList.Add(VParam);
    }

    /// <summary>
    /// Every entry is notified even after one reports a change, because each must shift its own row
    /// numbers; the result is true if any entry changed.
    /// </summary>
    public bool OnDeleteRecord(List<int> ARowNos) {
        bool Result = false;
        for (int I = 0; I < Count; I++) {
            if (this[I].OnDeleteRecord(ARowNos))
                Result = true;
        }
        return Result;
    }

    public bool OnInsertRecord(int ARowNo) {
        bool Result = false;
        for (int I = 0; I < Count; I++) {
            if (this[I].OnInsertRecord(ARowNo))
                Result = true;
        }
        return Result;
    }

    /// <summary>
    /// Visits entries from last to first; like the other handlers it never stops early and reports
    /// whether any entry changed.
    /// </summary>
    public bool OnMoveRecord(int AFromRowNo, int AToRowNo) {
        bool Result = false;
        for (int I = Count - 1; I >= 0; I--) {
            if (this[I].OnMoveRecord(AFromRowNo, AToRowNo))
                Result = true;
        }
        return Result;
    }

    /// <summary>
    /// Parses one piece of AsString text and appends it. With a colon, the text before the first
    /// ':' is the start row and the rest is the end row, so "5:8" gives 5 and 8; the assertion
    /// requires text on both sides. "?" is tested before any conversion because Convert.ToInt32
    /// would throw a FormatException on it; it becomes an unassigned single row.
    /// </summary>
    public void SetAsString_BuildRowRefRange(string ARowRefParam, bool AColonExist) {
        if (string.IsNullOrEmpty(ARowRefParam) || string.IsNullOrEmpty(ARowRefParam.Trim()))
            return;
        ARowRefParam = ARowRefParam.Trim();
        TGSPRowRefParam VRowRefParam;
        if (AColonExist) {
            int vIndex = ARowRefParam.IndexOf(':');
            BRITETIXDebug.Assert((vIndex != 0) && (vIndex != ARowRefParam.Length - 1), "");
            VRowRefParam = new TGSPRangeRowRefParam(this, Convert.ToInt32(ARowRefParam.Substring(0, vIndex)), Convert.ToInt32(ARowRefParam.Substring(vIndex + 1)));
        } else if (ARowRefParam.Equals("?"))
            VRowRefParam = new TGSPSingleRowRefParam(this, -1);
        else VRowRefParam = new TGSPSingleRowRefParam(this, Convert.ToInt32(ARowRefParam));
        FList.Add(VRowRefParam);
    }
}

/// <summary>
/// Base for one entry of a TGSPRowRefParams. FromRowNo and ToRowNo are 1-based and inclusive, and a
/// FromRowNo of 0 marks the reference as unassigned; the three On... handlers adjust the row
/// numbers after record edits.
/// </summary>
public abstract class TGSPRowRefParam {
    internal TGSPRowRefParams FOwner;

    /// <summary>
    /// Position in the owner's list, found by a linear search; it is -1 if the entry is no longer
    /// in FList.
    /// </summary>
    public int Index {
        get {
            BRITETIXDebug.Assert(FOwner != null, "");
            int Result = FOwner.FList.IndexOf(this);
            return Result;
        }
    }
    public abstract int FromRowNo { get; }
    public abstract int ToRowNo { get; }
    public abstract int RefRowCount { get; }
    public abstract string Caption { get; }

    public TGSPRowRefParam(TGSPRowRefParams AOwner) {
        BRITETIXDebug.Assert(AOwner != null, "");
        FOwner = AOwner;
    }

    public abstract string GetAsString();

    /// <summary>
    /// Accepts only text that BRITETIXHelper.IsInteger allows and whose value is at least 1, since
    /// row numbers start at 1; "0" or "-2" are reported through BRITETIXErrorFmt together with the
    /// offending text.
    /// </summary>
    public int ConvertRowNo(string AValue) {
        if (!BRITETIXHelper.IsInteger(AValue))
            BRITETIXException.BRITETIXErrorFmt(string.Format("行引用参数[{0}]非法", AValue), -1);
        int Result = Convert.ToInt32(AValue);
        if (Result <= 0)
            BRITETIXException.BRITETIXErrorFmt(string.Format("行引用参数[{0}]非法", AValue), -1);
        return Result;
    }

    public bool IsValid() {
        // Row 0 is the unassigned marker, so any other FromRowNo counts as valid.
        bool Result = FromRowNo != 0;
        return Result;
    }

    /// <summary>
    /// Inclusive test: with FromRowNo 3 and ToRowNo 5, rows 3, 4 and 5 match, and an unassigned
    /// entry matches nothing.
    /// </summary>
    public bool MatchRef(int ARowNo) {
        bool Result = IsValid() && (ARowNo >= FromRowNo) && (ARowNo <= ToRowNo);
        return Result;
    }

    public string GetFieldName() {
        // Walks from the entry to its list, then to the macro and its var info, to get the field
        // name that prefixes each caption.
        string Result = FOwner.FOwner.FVarInfo.FieldName;
        return Result;
    }

    public abstract bool OnInsertRecord(int ARowNo);
    public abstract bool OnDeleteRecord(List<int> ARowNos);
    public abstract bool OnMoveRecord(int AFromIndex, int AToIndex);
}

/// <summary>
/// Macro whose value comes from chosen rows of a table. FRefRows holds the row references and
/// ListData serves the list values; the IGEPListData members below only forward to ListData.
/// </summary>
public class TGSPRowRefMacro : TGSPTableMacro, IGEPListData {
    public TGSPRefRowRefMacroInfo FVarInfo;
    private TGSPRowRefParams FRefRows;
    public TGSPRowRefParams RefRows {
        get {
            return FRefRows;
        }
    }
    public TGSPTableMacroListData ListData { get; private set; }
    public override TGSPFieldSchema ValueFieldSchema {
        get {
            TGSPFieldSchema Result = FVarInfo.ValueFieldSchema;
            return Result;
        }
    }

    /// <summary>
    /// Uses the table set on the base provider when there is one; otherwise it falls back to the
    /// table that owns the value field's schema, which requires ValueFieldSchema to be set.
    /// </summary>
    public override TGSPTable Table {
        get {
            TGSPTable vTable = base.Table;
            if (vTable == null) {
                BRITETIXDebug.Assert(FVarInfo.ValueFieldSchema != null, "");
                vTable = (TGSPTable)FVarInfo.ValueFieldSchema.TableSchema.OwnerIntf;
            }
            return vTable;
        }
    }

    /// <summary>
    /// Needs at least one reference. Each entry's caption gets the ref-path prefix, and the results
    /// are joined with ", ": with RefPath "T" and captions "A3" and "A5" the result is "T.A3,
    /// T.A5", and with no RefPath it is "A3, A5".
    /// </summary>
    public override string ProviderCaption {
        get {
            BRITETIXDebug.Assert(FRefRows.Count > 0, "");
            string Result = GetProviderCaption_GetRefPath(FVarInfo) + RefRows[0].Caption;
            for (int I = 1; I < FRefRows.Count; I++)
                Result += ", " + GetProviderCaption_GetRefPath(FVarInfo) + RefRows[I].Caption;
            return Result;
        }
    }

    public override string Code {
        get {
            // Defined only for exactly one reference; the code is that entry's caption, without
            // any ref path.
            BRITETIXDebug.Assert(FRefRows.Count == 1, "");
            string Result = RefRows[0].Caption;
            return Result;
        }
    }

    public override TGSPDataType DataType {
        get {
            TGSPDataType Result = FVarInfo.ValueFieldSchema.DataType;
            return Result;
        }
    }
    public TGSPRowRefMacro(TGSPRefRowRefMacroInfo AVarInfo, bool AIsStatic) {
        ProviderType = TGSPProviderType.ptRowRefMacro;
        FVarInfo = AVarInfo;
        IsStatic = AIsStatic;
        // Builds the reference list from the var info's FromRowNo and ToRowNo, so a ToRowNo of -1
        // yields one single-row reference.
        FRefRows = new TGSPRowRefParams(this, FVarInfo.FromRowNo, FVarInfo.ToRowNo);
        ListData = new TGSPTableMacroListData(this);
    }

    /// <summary>
    /// Row numbers are 1-based while Table is indexed from 0, so a reference from row 2 to row 4
    /// visits Table[1], Table[2] and Table[3]. Unassigned entries are skipped, and rows in
    /// overlapping entries are visited once per entry. A callback that sets vStopVisit ends the
    /// whole walk, not just the current entry.
    /// </summary>
    public override void ForEachRecord(MatchRecord ACallBack, object AInfo) {
        bool vStopVisit = false;
        int vRecNo;
        for (int I = 0; I < FRefRows.Count; I++) {
            if (RefRows[I].FromRowNo != 0) {
                for (vRecNo = RefRows[I].FromRowNo - 1; vRecNo < RefRows[I].ToRowNo; vRecNo++) {
                    ACallBack(Table[vRecNo], AInfo, ref vStopVisit);
                    if (vStopVisit)
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the dependent expression only when some reference actually shifted or was cleared;
    /// the insert and move handlers below follow the same pattern.
    /// </summary>
    public bool OnDeleteRecord(List<int> ARowNos) {
        bool Result = FRefRows.OnDeleteRecord(ARowNos);
        if (Result)
            DoRefreshExpr();
        return Result;
    }

    public bool OnInsertRecord(int ARecNo) {
        bool Result = FRefRows.OnInsertRecord(ARecNo);
        if (Result)
            DoRefreshExpr();
        return Result;
    }

    public bool OnMoveRecord(int AFromRecNo, int AToRecNo) {
        bool Result = FRefRows.OnMoveRecord(AFromRecNo, AToRecNo);
        if (Result)
            DoRefreshExpr();
        return Result;
    }

    /// <summary>
    /// Returns the ref path with a trailing dot, so "T" gives "T.", or returns "" when no path is
    /// set, so that callers can prefix captions directly.
    /// </summary>
    public string GetProviderCaption_GetRefPath(TGSPRefRowRefMacroInfo AVarInfo) {
        string Result;
        if (string.IsNullOrEmpty(AVarInfo.RefPath))
            Result = "";
        else Result = AVarInfo.RefPath + '.';
        return Result;
    }

    /// <summary>
    /// Recomputes the list values; Count and the Get... accessors below read whatever this last
    /// produced.
    /// </summary>
    public override void RefreshValue() {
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

/// <summary>
/// One-row reference in which FromRowNo and ToRowNo are both FRowNo; an FRowNo of 0 means
/// unassigned and is shown as "?" in the text and as the field name plus '?' in the caption.
/// </summary>
public class TGSPSingleRowRefParam : TGSPRowRefParam {
    private int FRowNo;
    public override int FromRowNo {
        get {
            return FRowNo;
        }
    }
    public override int ToRowNo {
        get {
            return FRowNo;
        }
    }
    public override int RefRowCount {
        get {
            int Result;
            if (FRowNo == 0)
                Result = 0;
            else Result = 1;
            return Result;
        }
    }
    public override string Caption {
        get {
            string Result;
            if (!IsValid())
                Result = GetFieldName() + '?';
            else Result = GetFieldName() + FRowNo;
            return Result;
        }
    }
    public TGSPSingleRowRefParam(TGSPRowRefParams AOwner, int ARowNo)
        : base(AOwner) {
        // -1 is the incoming marker for an unset row and is stored as 0.
        if (ARowNo == -1)
            FRowNo = 0;
        else FRowNo = ARowNo;
    }

    public override string GetAsString() {
        string Result;
        if (!IsValid())
            Result = "?";
        else Result = FRowNo.ToString();
        return Result;
    }

    /// <summary>
    /// ARowNos are compared with the original vRowNo rather than the shifting FRowNo, and are
    /// scanned in ascending order. Each deleted row above the reference moves it up by one,
    /// deleting the row itself clears it, and the first larger number ends the scan. Row 7 with [2,
    /// 4, 9] becomes 5, and row 7 with [3, 7] becomes unassigned.
    /// </summary>
    public override bool OnDeleteRecord(List<int> ARowNos) {
        BRITETIXDebug.Assert(ARowNos != null, "");
        bool Result = false;
        if (FRowNo == 0)
            return Result;
        int vRowNo = FRowNo;
        foreach (int I in ARowNos) {
            if (I < vRowNo) {
                FRowNo--;
                Result = true;
            } else if (I == vRowNo) {
                FRowNo = 0;
                Result = true;
                break;
            } else break;
        }
        return Result;
    }

    /// <summary>
    /// An insert at or before the referenced row pushes it down: row 5 becomes 6 for an insert at 5
    /// but stays 5 for an insert at 6. Unassigned references never move.
    /// </summary>
    public override bool OnInsertRecord(int ARowNo) {
        bool Result = false;
        if (FRowNo == 0)
            return Result;
        if (ARowNo <= FRowNo) {
            FRowNo++;
            Result = true;
        }
        return Result;
    }

    /// <summary>
    /// Moving the referenced row itself carries the reference to AToRowNo. A row taken from above
    /// and dropped at or below it shifts the reference up by one, and a row taken from below and
    /// dropped at or above it shifts it down by one. With row 5: 5→2 gives 2, 2→7 gives 4, 8→3
    /// gives 6, and 2→4 leaves it at 5.
    /// </summary>
    public override bool OnMoveRecord(int AFromRowNo, int AToRowNo) {
        bool Result = false;
        if ((FRowNo == 0) || (AFromRowNo == AToRowNo))
            return Result;
        if (AFromRowNo == FRowNo) {
            FRowNo = AToRowNo;
            Result = true;
        } else if (AFromRowNo < FRowNo) {
            if (AToRowNo >= FRowNo) {
                FRowNo--;
                Result = true;
            }
        } else {
            if (AToRowNo <= FRowNo) {
                FRowNo++;
                Result = true;
            }
        }
        return Result;
    }
}
}
