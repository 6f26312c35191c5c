/*
 * Describes the kinds of reference an expression can make, such as fields, parameters, variables,
 * models, databases, tables, records and several macro kinds, and turns those descriptions into
 * live providers. Each TGSPRefVarInfo subclass reports its kind through RefVarType, and
 * BRITETIXRefVarUtils.DoRefVarByVarInfo uses that kind to pick a resolver. A macro resolver builds
 * a code, reuses a macro with that code on the target table, or creates and registers a new one.
 * The resolved provider is then related to the requesting provider in the context's provider
 * center. The schema graph classes build vertices keyed by field schemas, macro definitions and
 * modify-rule definitions.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Pairs a field schema, a statistic type and an optional condition parser, and keeps a code
    /// string that identifies the macro. The code is built from the upper-cased field name, the
    /// parser's expression (empty when there is no parser) and the stat type.
    /// </summary>
    public class TGSPConditionMacroDef
    {
        public string Code { get { return FCode; } }
        public TGSPMacroConditionParser ConditionParser { get { return FConditionParser; } }
        public TGSPFieldSchema FieldSchema { get { return FFieldSchema; } }
        public TGSPStatType StatType { get { return FStatType; } }

        private TGSPMacroConditionParser FConditionParser;
        private TGSPFieldSchema FFieldSchema;
        private TGSPStatType FStatType;
        private string FCode = string.Empty;

        public TGSPConditionMacroDef(TGSPFieldSchema AFieldSchema, TGSPStatType AStatType,
            TGSPMacroConditionParser AConditionParser)
        {
            FFieldSchema = AFieldSchema;
            FStatType = AStatType;
            FConditionParser = AConditionParser;
            string condition = (FConditionParser == null) ? "" : FConditionParser.Expression;
            FCode = BRITETIXCommon.MergeConditionMacroCode(AFieldSchema.FieldName.ToUpper(), condition, AStatType);
        }

        /// <summary>
        /// True only when a parser exists and it declares at least one parameter; with no parser
        /// the macro has no parameters.
        /// </summary>
        public bool HasParam()
        {
            return (FConditionParser == null) ? false : FConditionParser.ParamCount > 0;
        }

        /// <summary>
        /// Asks the parser for a null-constant translation of its condition. With no parser, or
        /// with an empty or null answer, Code is left untouched and false is returned; otherwise
        /// Code is rebuilt from the translated condition and true is returned.
        /// </summary>
        public bool TransNullConst()
        {
            bool result = false;
            if (FConditionParser == null)
                return result;
            string condition = FConditionParser.TransNullConst();
            if (!string.IsNullOrEmpty(condition))
            {
                result = true;
                FCode = BRITETIXCommon.MergeConditionMacroCode(FFieldSchema.FieldName, condition, FStatType);
            }
            return result;
        }
    }

    /// <summary>
    /// Base description of a named reference: VarCode is the name, RefPath an optional qualifying
    /// path, and DataType a byte code that some subclass constructors set to a fixed value of their
    /// own.
    /// </summary>
    public class TGSPRefVarInfo : TGSPRefInfo
    {
        public string VarCode { get { return FVarCode; } set { FVarCode = value; } }
        public string RefPath { get { return FRefPath; } set { FRefPath = value; } }
        public byte DataType { get { return FDataType; } set { FDataType = value; } }
        public virtual string FullCode
        {
            get
            {
                // Joins path and name with a dot. For example, RefPath "Tab" and VarCode "Amt"
                // give "Tab.Amt"; with an empty RefPath only "Amt" is returned.
                return string.IsNullOrEmpty(FRefPath) ? FVarCode : FRefPath + '.' + FVarCode;
            }
        }

        private string FVarCode = string.Empty;
        private string FRefPath = string.Empty;
        private byte FDataType;

        public TGSPRefVarInfo()
        {
        }

        /// <summary>
        /// Copies the base fields first, then path, name and data type only when the source is also
        /// a TGSPRefVarInfo; any other TGSPRefInfo contributes only what the base Assign copies.
        /// </summary>
        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefVarInfo)
            {
                FRefPath = (AVarInfo as TGSPRefVarInfo).FRefPath;
                FVarCode = (AVarInfo as TGSPRefVarInfo).FVarCode;
                FDataType = (AVarInfo as TGSPRefVarInfo).DataType;
            }
        }

        /// <summary>
        /// Kind tag that DoRefVarByVarInfo uses to choose a resolver. The base returns rvtUnknown,
        /// which that dispatcher treats as unsupported.
        /// </summary>
        public virtual TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtUnknown;
            return result;
        }
    }

    public class TGSPRefModelInfo : TGSPRefVarInfo
    {
        public TGSPModel Model { get { return FModel; } }

        private TGSPModel FModel;

        /// <summary>
        /// Same layering as the base Assign: the model is copied only from another
        /// TGSPRefModelInfo. The database, table, record, field and parameter descriptions follow
        /// the same pattern.
        /// </summary>
        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefModelInfo)
                FModel = (AVarInfo as TGSPRefModelInfo).FModel;
        }

        public TGSPRefModelInfo()
        {
            // Fixed data type code for model references; the database, table and record
            // descriptions set their own codes the same way.
            DataType = 50;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtModel;
            return result;
        }
    }

    public class TGSPRefDatabaseInfo : TGSPRefVarInfo
    {
        public TGSPDatabase Database { get { return FDatabase; } }

        private TGSPDatabase FDatabase;

        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefDatabaseInfo)
                FDatabase = (AVarInfo as TGSPRefDatabaseInfo).FDatabase;
        }

        public TGSPRefDatabaseInfo()
        {
            DataType = 51;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtDatabase;
            return result;
        }
    }

    public class TGSPRefTableInfo : TGSPRefVarInfo
    {
        public TGSPTable Table { get { return FTable; } }

        private TGSPTable FTable;

        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefTableInfo)
                FTable = (AVarInfo as TGSPRefTableInfo).FTable;
        }

        public TGSPRefTableInfo()
        {
            DataType = 52;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtTable;
            return result;
        }
    }

    public class TGSPRefRecordInfo : TGSPRefVarInfo
    {
        public TGSPRecord RecordIntf { get { return FRecord; } }

        private TGSPRecord FRecord;

        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefRecordInfo)
                FRecord = (AVarInfo as TGSPRefRecordInfo).FRecord;
        }

        public TGSPRefRecordInfo()
        {
            DataType = 53;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtRecord;
            return result;
        }
    }

    /// <summary>
    /// Its FieldSchema.Index selects the field provider on the resolved record in
    /// DoRefVarByVarInfo_DoRefField.
    /// </summary>
    public class TGSPRefFieldInfo : TGSPRefVarInfo
    {
        public TGSPFieldSchema FieldSchema { get { return FFieldSchema; } set { FFieldSchema = value; } }

        private TGSPFieldSchema FFieldSchema;

        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefFieldInfo)
                FFieldSchema = (AVarInfo as TGSPRefFieldInfo).FFieldSchema;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtField;
            return result;
        }

        public TGSPRefFieldInfo()
        {
        }
    }

    /// <summary>
    /// Describes a condition parameter. DoRefVarByVarInfo_DoRefConditionMacro resolves a record for
    /// each parameter and reads the value through FieldSchema, choosing the getter by the schema's
    /// base data type.
    /// </summary>
    public class TGSPRefParamInfo : TGSPRefVarInfo
    {
        public TGSPFieldSchema FieldSchema { get { return FFieldSchema; } set { FFieldSchema = value; } }
        public int Index { get { return FIndex; } set { FIndex = value; } }
        /// <summary>
        /// Prefixes the inherited full code with '?', so RefPath "T" and VarCode "X" give "?T.X".
        /// </summary>
        public override string FullCode { get { return '?'.ToString() + base.FullCode; } }

        private TGSPFieldSchema FFieldSchema;
        private int FIndex;

        public override void Assign(TGSPRefInfo AVarInfo)
        {
            base.Assign(AVarInfo);
            if (AVarInfo is TGSPRefParamInfo)
            {
                FFieldSchema = (AVarInfo as TGSPRefParamInfo).FFieldSchema;
                FIndex = (AVarInfo as TGSPRefParamInfo).FIndex;
            }
        }

        public override TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtParam;
            return result;
        }

        public TGSPRefParamInfo()
        {
        }
    }

    /// <summary>
    /// Reference to a condition macro. Its resolver and TransNullConst both read MacroDef without a
    /// null check.
    /// </summary>
    public class TGSPRefConditionMacroInfo : TGSPRefVarInfo
    {
        public TGSPConditionMacroDef MacroDef { get { return FMacroDef; } }

        private TGSPConditionMacroDef FMacroDef;

        public TGSPRefConditionMacroInfo(TGSPConditionMacroDef AMacroDef)
        {
            FMacroDef = AMacroDef;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtConditionMacro;
            return result;
        }

        /// <summary>
        /// Delegates to the definition and, only on success, copies the rebuilt Code into VarCode
        /// so that the reference name follows the new code.
        /// </summary>
        public bool TransNullConst()
        {
            bool result = FMacroDef.TransNullConst();
            if (result)
                VarCode = FMacroDef.Code;
            return result;
        }
    }

    /// <summary>
    /// FieldName, FromRowNo and ToRowNo (-1 meaning unset) are turned into the macro code by
    /// DoRefVarByVarInfo_DoRefRowRefMacro.
    /// </summary>
    public class TGSPRefRowRefMacroInfo : TGSPRefVarInfo
    {
        public string FieldName { get { return FFieldName; } set { FFieldName = value; } }
        public int FromRowNo { get { return FFromRowNo; } set { FFromRowNo = value; } }
        public int ToRowNo { get { return FToRowNo; } set { FToRowNo = value; } }
        public TGSPFieldSchema ValueFieldSchema { get { return FValueFieldSchema; } set { FValueFieldSchema = value; } }

        private string FFieldName = string.Empty;
        private int FFromRowNo;
        private int FToRowNo;
        private TGSPFieldSchema FValueFieldSchema;

        public override TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtRowRefMacro;
            return result;
        }

        public TGSPRefRowRefMacroInfo()
        {
        }
    }

    /// <summary>
    /// VarCode is the key looked up in the table's code-field index when this macro is resolved.
    /// </summary>
    public class TGSPRefKeyValueMacroInfo : TGSPRefVarInfo
    {
        public TGSPFieldSchema ValueFieldSchema { get { return FValueFieldSchema; } set { FValueFieldSchema = value; } }

        private TGSPFieldSchema FValueFieldSchema;

        public override TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtKeyValueMacro;
            return result;
        }

        public TGSPRefKeyValueMacroInfo()
        {
        }
    }

    public class TGSPRefCustomMacroInfo : TGSPRefVarInfo
    {
        public TGSPParser Parser
        {
            get
            {
                // Read from the definition on each access; a null parser fails the debug assertion
                // rather than being built here.
                TGSPParser result = FCustomMacroDef.Parser;
                BRITETIXDebug.Assert(result != null);
                return result;
            }
        }

        public TGSPCustomMacroDef MacroDef { get { return FCustomMacroDef; } }

        private TGSPCustomMacroDef FCustomMacroDef;

        public TGSPRefCustomMacroInfo(TGSPCustomMacroDef ACustomMacroDef)
        {
            // The definition must be non-null, because RefVarType and Parser read it without
            // further checks.
            BRITETIXDebug.Assert(ACustomMacroDef != null);
            FCustomMacroDef = ACustomMacroDef;
        }

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result;
            // cmtTableCustomMacro maps to a table-level macro; every other custom macro type maps
            // to a record-level one.
            if (FCustomMacroDef.CustomMacroType == TGSPCustomMacroType.cmtTableCustomMacro)
                result = TGSPRefVarType.rvtTableCustomMacro;
            else
                result = TGSPRefVarType.rvtRecordCustomMacro;
            return result;
        }
    }

    public class TGSPRefVariableInfo : TGSPRefVarInfo
    {
        public string ExtCode { get { return FExtCode; } set { FExtCode = value; } }

        /// <summary>
        /// Appends ExtCode after the inherited path and name. For example, RefPath "T", VarCode "X"
        /// and ExtCode "E" give "T.X.E"; an empty ExtCode adds nothing.
        /// </summary>
        public override string FullCode
        {
            get
            {
                string result = base.FullCode;
                if (!string.IsNullOrEmpty(FExtCode))
                    result += '.' + FExtCode;
                return result;
            }
        }

        private string FExtCode = string.Empty;

        override public TGSPRefVarType RefVarType()
        {
            TGSPRefVarType result = TGSPRefVarType.rvtVariable;
            return result;
        }

        public TGSPRefVariableInfo()
        {
        }
    }

    /// <summary>
    /// Static resolvers that turn a reference description into a provider, relative to a record or,
    /// when no record is given, to a table.
    /// </summary>
    public class BRITETIXRefVarUtils
    {
        /// <summary>
        /// With no record, the table resolves the master record; otherwise the record resolves it,
        /// so the same description works from either starting point.
        /// </summary>
        private static TGSPRecord DoRefVarByVarInfo_GetRefRecord(TGSPRefInfo AVarInfo, TGSPRecord ARefRecord, TGSPTable ARefTable)
        {
            TGSPRecord result;
            if (ARefRecord == null)
                result = ARefTable.GetMasterRecordObj(AVarInfo);
            else
                result = ARefRecord.GetMasterRecordObj(AVarInfo as TGSPRefVarInfo);
            return result;
        }

        /// <summary>
        /// Same choice as for records: the table resolves the reference when no record is given,
        /// otherwise the record does.
        /// </summary>
        public static TGSPTable DoRefVarByVarInfo_GetRefTable(TGSPRefInfo AVarInfo, TGSPRecord ARefRecord, TGSPTable ARefTable)
        {
            TGSPTable result;
            if (ARefRecord == null)
                result = ARefTable.GetRefTable(AVarInfo);
            else
                result = ARefRecord.GetRefTable(AVarInfo);
            return result;
        }

        /// <summary>
        /// Returns null when no record can be resolved; otherwise it returns the field provider at
        /// the schema's index on that record.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefField(TGSPRefFieldInfo AVarInfo, TGSPRecord ARefRecord,
            TGSPTable ARefTable)
        {
            TGSPProvider result;
            TGSPRecord record = DoRefVarByVarInfo_GetRefRecord(AVarInfo, ARefRecord, ARefTable);
            if (record == null)
                result = null;
            else
                result = record.FieldObjs(AVarInfo.FieldSchema.Index);
            return result;
        }

        /// <summary>
        /// Builds the condition macro code from the current parameter values, then reuses a macro
        /// with that code on the referenced table or creates and registers one. The parameter array
        /// is handed to a newly created macro; on every other path it is released in the finally
        /// block.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefConditionMacro(TGSPRefConditionMacroInfo AVarInfo,
            TGSPRecord ARefRecord, TGSPTable ARefTable, bool AIsStatic)
        {
            TGSPProvider result = null;
            TGSPTable table;
            TGSPRecord dataRecord;
            TGSPFieldSchema fieldSchema;
            object[] paramValues = null;
            // Set once paramValues has been passed to a new macro, which stops the finally block
            // from releasing it.
            bool couldFreeParamValues = false;
            int i;
            string str, condition;

            TGSPMacroConditionParser condParser = AVarInfo.MacroDef.ConditionParser;
            try
            {
                // Without parameters the expression text is used directly; with parameters, values
                // must be bound before the expression is read.
                if (condParser == null)
                    condition = "";
                else if (condParser.ParamCount == 0)
                    condition = condParser.Expression;
                else
                {
                    paramValues = new object[condParser.ParamCount];
                    for (i = 0; i < condParser.ParamCount; i++)
                    {
                        // Each parameter resolves its own record. If none is found, or the value
                        // is invalid or null, that slot stays null.
                        dataRecord = DoRefVarByVarInfo_GetRefRecord(condParser.ParamInfos[i], ARefRecord, ARefTable);
                        if (dataRecord != null)
                        {
                            fieldSchema = condParser.ParamInfos[i].FieldSchema;
                            if (dataRecord.GetInvalidVal(fieldSchema) || dataRecord.GetNullVal(fieldSchema))
                                paramValues[i] = null;
                            else
                            {
                                switch (fieldSchema.BaseDataType)
                                {
                                    case TGSPBaseDataType.bdtInteger:
                                        {
                                            paramValues[i] = dataRecord.GetIntegerVal(fieldSchema);
                                            break;
                                        }
                                    case TGSPBaseDataType.bdtInt64:
                                        {
                                            paramValues[i] = dataRecord.GetInt64Val(fieldSchema);
                                            break;
                                        }
                                    case TGSPBaseDataType.bdtBoolean:
                                        {
                                            // Booleans are passed as numbers: true becomes 2 and
                                            // false becomes 1.
                                            if (dataRecord.GetBooleanVal(fieldSchema))
                                                paramValues[i] = 2;
                                            else
                                                paramValues[i] = 1;
                                            break;
                                        }
                                    case TGSPBaseDataType.bdtFloat:
                                    // Date-time values go through the float getter, the same as
                                    // floats.
                                    case TGSPBaseDataType.bdtDatetime:
                                        {
                                            paramValues[i] = dataRecord.GetFloatVal(fieldSchema);
                                            break;
                                        }
                                    case TGSPBaseDataType.bdtString:
                                        {
                                            str = dataRecord.GetStringVal(fieldSchema);
                                            // An empty string leaves the slot null, the same as a
                                            // null value.
                                            if (str.Length > 0)
                                                paramValues[i] = str;
                                            break;
                                        }
                                    default:
                                        // Any other base data type is not expected here; the slot
                                        // stays null if execution continues.
                                        BRITETIXDebug.Assert(false);
                                        break;
                                }
                            }
                        }
                    }
                    // Values are bound only while Expression is read and are cleared in the
                    // finally block, so the parser's value list is emptied even if reading throws.
                    condParser.ParamValues = new List<object>(paramValues);
                    try
                    {
                        condition = condParser.Expression;
                    }
                    finally
                    {
                        condParser.ParamValues.Clear();
                    }
                }
                // The merged code is the lookup key, so the same field, resolved condition and
                // stat type share one macro per table. A change in a parameter value gives a
                // different code and therefore a different macro.
                string code = BRITETIXCommon.MergeConditionMacroCode(AVarInfo.MacroDef.FieldSchema.FieldName, condition,
                    AVarInfo.MacroDef.StatType);
                table = DoRefVarByVarInfo_GetRefTable(AVarInfo, ARefRecord, ARefTable);
                // With no table, null is returned; paramValues is still released by the finally
                // block.
                if (table == null)
                    return result;
                if (table.ConditionMacros != null)
                    result = table.ConditionMacros.Find(code);
                if (result == null)
                {
                    TGSPConditionMacro macro;
                    // A stat type other than stNone gives a statistic macro; stNone gives a list
                    // macro.
                    if (AVarInfo.MacroDef.StatType != TGSPStatType.stNone)
                        macro = new TGSPConditionMacro_Stat(AVarInfo, code, paramValues, AIsStatic);
                    else
                        macro = new TGSPConditionMacro_List(AVarInfo, code, paramValues, AIsStatic);
                    couldFreeParamValues = true;
                    result = macro;
                    table.RegisterConditionMacro(macro);
                    // Non-static macros are attached to the value fields of every record; static
                    // macros are instead added to the provider center and computed at once.
                    if (!macro.IsStatic)
                        macro.ForEachRecord(table.AttachRecordValueFieldsToTableMacro, macro);
                    else
                    {
                        table.Context.ProviderCenter.AddProvider(macro);
                        macro.RefreshValue();
                    }
                }
            }
            finally
            {
                if (!couldFreeParamValues && paramValues != null)
                    BRITETIXConditionParser.FreeParamValues(condParser, paramValues);
            }
            return result;
        }

        /// <summary>
        /// Table custom macros live in the table's CustomMacros hash, keyed by the table itself,
        /// and are found by the definition's Code. A missing macro is created, stored, given a
        /// parser and, when static, registered in the provider center and refreshed.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefTableCustomMacro(TGSPRefCustomMacroInfo AVarInfo,
            TGSPRecord ARefRecord, TGSPTable ARefTable, bool AIsStatic)
        {
            TGSPProvider result = null;
            TGSPTable customMacroHolderTable = DoRefVarByVarInfo_GetRefTable(AVarInfo, ARefRecord, ARefTable);
            if (customMacroHolderTable == null)
                return result;
            // A freshly created hash is empty, so the lookup is skipped and a new macro is always
            // built.
            if (customMacroHolderTable.CustomMacros == null)
                customMacroHolderTable.CustomMacros = new TGSPCustomMacroHashTable();
            else
            {
                TGSPMacros macros = customMacroHolderTable.CustomMacros.Find(customMacroHolderTable);
                if (macros != null)
                    result = macros.Find(AVarInfo.MacroDef.Code);
            }
            if (result == null)
            {
                TGSPTableCustomMacro tableCustomMacro = new TGSPTableCustomMacro(AVarInfo.MacroDef, AIsStatic);
                result = tableCustomMacro;
                // An entry for this table may already exist without this macro, so the macro is
                // appended; otherwise a new table macro list holding it is stored.
                if (customMacroHolderTable.CustomMacros.ContainsKey(customMacroHolderTable))
                    customMacroHolderTable.CustomMacros[customMacroHolderTable].Add(tableCustomMacro);
                else
                    customMacroHolderTable.CustomMacros.Add(customMacroHolderTable,
                        new TGSPTableMacros(customMacroHolderTable, tableCustomMacro, false));
                tableCustomMacro.BuildParser();
                if (AIsStatic)
                {
                    // The macro is added only if the provider center holds no vertex for it yet,
                    // and it is refreshed after that.
                    if (customMacroHolderTable.Context.ProviderCenter.FindVertice(tableCustomMacro) == null)
                        customMacroHolderTable.Context.ProviderCenter.AddProvider(tableCustomMacro);
                    tableCustomMacro.RefreshValue();
                }
            }
            return result;
        }

        /// <summary>
        /// Same flow as the table variant, but the macro is keyed by the resolved record in its
        /// table's hash and looked up by VarCode instead of the definition's Code.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefRecordCustomMacro(TGSPRefCustomMacroInfo AVarInfo,
            TGSPRecord ARefRecord, TGSPTable ARefTable, bool AIsStatic)
        {
            TGSPProvider result = null;
            TGSPRecord dataRecord = DoRefVarByVarInfo_GetRefRecord(AVarInfo, ARefRecord, ARefTable);
            // When no record resolves, null is returned and nothing is created.
            if (dataRecord == null)
                return result;
            if (dataRecord.Table.CustomMacros == null)
                dataRecord.Table.CustomMacros = new TGSPCustomMacroHashTable();
            else
            {
                TGSPMacros macros = dataRecord.Table.CustomMacros.Find(dataRecord);
                if (macros != null)
                    result = macros.Find(AVarInfo.VarCode);
            }
            if (result == null)
            {
                TGSPRecordCustomMacro recordCustomMacro = new TGSPRecordCustomMacro(AVarInfo.MacroDef, AIsStatic);
                result = recordCustomMacro;
                if (dataRecord.Table.CustomMacros.ContainsKey(dataRecord))
                    dataRecord.Table.CustomMacros[dataRecord].Add(recordCustomMacro);
                else
                {
                    // For the first custom macro of this record, a new per-record collection is
                    // created and stored under the record.
                    TGSPRecordCustomMacros recordCustomMacros = new TGSPRecordCustomMacros(dataRecord);
                    recordCustomMacros.Add(recordCustomMacro);
                    dataRecord.Table.CustomMacros.Add(dataRecord, recordCustomMacros);
                }
                recordCustomMacro.BuildParser();
                if (AIsStatic)
                {
                    if (dataRecord.Context.ProviderCenter.FindVertice(recordCustomMacro) == null)
                        dataRecord.Context.ProviderCenter.AddProvider(recordCustomMacro);
                    recordCustomMacro.RefreshValue();
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the macro code from the field name and row bounds, where -1 means unset, then
        /// reuses or creates the table's row reference macro.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefRowRefMacro(TGSPRefRowRefMacroInfo AVarInfo,
            TGSPRecord ARefRecord, TGSPTable ARefTable, bool AIsStatic)
        {
            TGSPProvider result = null;
            string code;
            // For example, with field "AMT": both bounds -1 give "AMT?", From 3 with To -1 gives
            // "AMT3", and From 2 with To 5 gives "AMT2:AMT5".
            if ((AVarInfo.FromRowNo == -1) && (AVarInfo.ToRowNo == -1))
                code = string.Format("{0}?", AVarInfo.FieldName);
            else if (AVarInfo.ToRowNo == -1)
                code = string.Format("{0}{1}", AVarInfo.FieldName, AVarInfo.FromRowNo);
            else
                code = string.Format("{0}{1}:{2}{3}", AVarInfo.FieldName, AVarInfo.FromRowNo, AVarInfo.FieldName,
                    AVarInfo.ToRowNo);
            TGSPTable table = DoRefVarByVarInfo_GetRefTable(AVarInfo, ARefRecord, ARefTable);
            if (table == null)
                return result;
            // A new collection is empty, so the lookup is skipped.
            if (table.RowRefMacros == null)
                table.RowRefMacros = new TGSPTableMacros(table, false);
            else
                result = table.RowRefMacros.Find(code);
            if (result == null)
            {
                int tmpInt = table.TableSchema.FieldSchemas.IndexOf(AVarInfo.FieldName);
                // The field named by the reference must exist in the table schema.
                BRITETIXDebug.Assert(tmpInt != -1);
                TGSPRowRefMacro macro = new TGSPRowRefMacro(AVarInfo, AIsStatic);
                result = macro;
                table.RowRefMacros.Add(macro);
                // Attachment or registration follows the same static/non-static split as condition
                // macros.
                if (!macro.IsStatic)
                    macro.ForEachRecord(table.AttachRecordValueFieldsToTableMacro, macro);
                else
                {
                    table.Context.ProviderCenter.AddProvider(macro);
                    macro.RefreshValue();
                }
            }
            return result;
        }

        /// <summary>
        /// Finds or creates the table's key-value macro for VarCode. A new macro is bound to the
        /// first record that the index on the key-value definition's code field returns for that
        /// key. It is always attached to record value fields, whatever AIsStatic is.
        /// </summary>
        private static TGSPProvider DoRefVarByVarInfo_DoRefKeyValueMacro(TGSPRefKeyValueMacroInfo AVarInfo,
            TGSPRecord ARefRecord, TGSPTable ARefTable, bool AIsStatic)
        {
            TGSPProvider result = null;
            TGSPTable table = DoRefVarByVarInfo_GetRefTable(AVarInfo, ARefRecord, ARefTable);
            if (table == null)
                return result;
            if (table.KeyValueMacros == null)
                table.KeyValueMacros = new TGSPTableMacros(table, false);
            else
                result = table.KeyValueMacros.Find(AVarInfo.VarCode);
            if (result == null)
            {
                TGSPKeyValueMacroDef keyValueMacroDef = (TGSPKeyValueMacroDef)table.TableSchema.KeyValueMacroDef;
                BRITETIXDebug.Assert(keyValueMacroDef.CodeFieldIndex != -1);
                TGSPIndexFile indexFile = table.IndexFiles.Find(keyValueMacroDef.CodeFieldIndex);
                BRITETIXDebug.Assert(indexFile != null);
                // The first record matching the key becomes the macro's source record.
                TGSPRecord record = indexFile.VarFind(AVarInfo.VarCode).Records[0];
                BRITETIXDebug.Assert(record != null);
                TGSPKeyValueMacro keyValueMacro = new TGSPKeyValueMacro(AVarInfo, ModelIntf2Obj.ImplObjOf(record), AIsStatic);
                result = keyValueMacro;
                table.KeyValueMacros.Add(keyValueMacro);
                keyValueMacro.ForEachRecord(table.AttachRecordValueFieldsToTableMacro, keyValueMacro);
            }
            return result;
        }

        /// <summary>
        /// Picks a resolver by RefVarType and then, when a user is given, records a relation from
        /// the result to that user in the context's provider center.
        /// </summary>
        public static TGSPProvider DoRefVarByVarInfo(TGSPTable ARefTable, TGSPRecord ARefRecord,
            TGSPRefVarInfo AVarInfo, TGSPProvider AUser, bool AIsStatic)
        {
            BRITETIXDebug.Assert(AVarInfo != null);
            TGSPProvider result;
            if (AVarInfo.VarCode.Equals('?'.ToString())) // 引用的是全局变量 ? 
                result = null;
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtField)
                result = DoRefVarByVarInfo_DoRefField((TGSPRefFieldInfo)AVarInfo, ARefRecord, ARefTable);
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtTableCustomMacro)
                result = DoRefVarByVarInfo_DoRefTableCustomMacro((TGSPRefCustomMacroInfo)AVarInfo, ARefRecord,
                    ARefTable, AIsStatic);
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtRecordCustomMacro)
                result = DoRefVarByVarInfo_DoRefRecordCustomMacro((TGSPRefCustomMacroInfo)AVarInfo, ARefRecord,
                    ARefTable, AIsStatic);
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtConditionMacro)
                result = DoRefVarByVarInfo_DoRefConditionMacro((TGSPRefConditionMacroInfo)AVarInfo, ARefRecord,
                    ARefTable, AIsStatic);
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtRowRefMacro)
                result = DoRefVarByVarInfo_DoRefRowRefMacro((TGSPRefRowRefMacroInfo)AVarInfo, ARefRecord,
                    ARefTable, AIsStatic);
            else if (AVarInfo.RefVarType() == TGSPRefVarType.rvtKeyValueMacro)
                result = DoRefVarByVarInfo_DoRefKeyValueMacro((TGSPRefKeyValueMacroInfo)AVarInfo, ARefRecord,
                    ARefTable, AIsStatic);
            else
            {
                // Any other kind is unsupported here and yields null; this includes rvtUnknown and
                // the model, database, table, record, parameter and variable kinds.
                result = null;
                BRITETIXDebug.Assert(false);
            }
            // For a field-to-field reference, the relation is skipped when the using field is a
            // calculated or null-expression field with a parser. It is kept only while the context
            // is loading to runtime and calculated-field refreshes are not being ignored.
            if ((result != null) && (AUser != null) && (result.ProviderType == TGSPProviderType.ptField) && (AUser.ProviderType == TGSPProviderType.ptField))
            {
                if ((((TGSPField)AUser).FieldKind == TGSPFieldKind.fkCalc) || (((TGSPField)AUser).FieldKind == TGSPFieldKind.fkNullExprData))
                {
                    if (((TGSPField)AUser).Parser != null)
                    {
                        if (!ARefTable.Context.InLoadToRuntime || ARefTable.Context.IgnoreRefreshCalcField)
                            return result;
                    }
                }
            }
            if (AUser != null) ARefTable.Context.ProviderCenter.AddRelation(result, AUser);
            return result;
        }

        /// <summary>
        /// Table-based entry point: with no record, records and tables are resolved from ARefTable.
        /// </summary>
        public static TGSPProvider RefVarByVarInfo(TGSPTable ARefTable, TGSPRefVarInfo AVarInfo,
            TGSPProvider AUser, bool AIsStatic)
        {
            BRITETIXDebug.Assert(ARefTable != null);
            TGSPProvider result = DoRefVarByVarInfo(ARefTable, null, AVarInfo, AUser, AIsStatic);
            return result;
        }

        /// <summary>
        /// Record-based entry point: the record's own table supplies the context used for the
        /// relation.
        /// </summary>
        public static TGSPProvider RefVarByVarInfo(TGSPRecord ARefRecord, TGSPRefVarInfo AVarInfo,
            TGSPProvider AUser, bool AIsStatic)
        {
            BRITETIXDebug.Assert(ARefRecord != null);
            TGSPProvider result = DoRefVarByVarInfo(ARefRecord.Table, ARefRecord, AVarInfo, AUser, AIsStatic);
            return result;
        }
    }

    /// <summary>
    /// Schema-level vertex that collects reference descriptions. The indexer returns the vertex at
    /// the given edge position, or null when that edge is not a TGSPSchemaRefVertice.
    /// </summary>
    public class TGSPSchemaRefVertice : TGSPCustomVertice
    {
        public int RefInfoCount { get { return FRefInfos.Count; } }
        public IList<TGSPRefInfo> RefInfos { get { return FRefInfos; } }
        public TGSPSchemaRefVertice this[int AIndex]
        {
            get
            {
                return Edges[AIndex] as TGSPSchemaRefVertice;
            }
        }

        private IList<TGSPRefInfo> FRefInfos;

        public void AddRefInfo(TGSPRefInfo ARefInfo)
        {
            FRefInfos.Add(ARefInfo);
        }

        public TGSPSchemaRefVertice(object AKey) : base(AKey)
        {
            FRefInfos = new List<TGSPRefInfo>();
        }
    }

    public class TGSPSchemaRefGraph : TGSPCustomGraph
    {
        public TGSPSchemaRefGraph()
        {
        }

        /// <summary>
        /// Four key types are supported; any other fails the debug assertion and produces null.
        /// </summary>
        protected override TGSPCustomVertice CreateVertice(Object AKey)
        {
            TGSPCustomVertice result;
            if (AKey is TGSPFieldSchema)
                result = new TGSPFieldSchemaVertice(AKey as TGSPFieldSchema);
            else if (AKey is TGSPConditionMacroDef)
                result = new TGSPConditionMacroDefVertice(AKey as TGSPConditionMacroDef);
            else if (AKey is TGSPCustomMacroDef)
                result = new TGSPCustomMacroDefVertice(AKey as TGSPCustomMacroDef);
            else if (AKey is TGSPModifyRuleDef)
                result = new TGSPModifyRuleDefVertice(AKey as TGSPModifyRuleDef);
            else
            {
                result = null;
                BRITETIXDebug.Assert(false);
            }
            return result;
        }

        public TGSPSchemaRefVertice Find(Int32 AKey)
        {
            // The as-cast yields null for any result that is not a TGSPSchemaRefVertice.
            return base.Find(AKey) as TGSPSchemaRefVertice;
        }
    }

    /// <summary>
    /// Keeps the key a second time as a typed field schema; the other vertex subclasses do the same
    /// for their definitions.
    /// </summary>
    public class TGSPFieldSchemaVertice : TGSPSchemaRefVertice
    {
        public TGSPFieldSchema FieldSchema { get { return FFieldSchema; } }

        private TGSPFieldSchema FFieldSchema;

        public TGSPFieldSchemaVertice(TGSPFieldSchema AKey) : base(AKey)
        {
            FFieldSchema = AKey;
        }
    }

    public class TGSPConditionMacroDefVertice : TGSPSchemaRefVertice
    {
        public TGSPConditionMacroDef MacroDef { get { return FMacroDef; } }

        private TGSPConditionMacroDef FMacroDef;

        public TGSPConditionMacroDefVertice(TGSPConditionMacroDef AKey) : base(AKey)
        {
            FMacroDef = AKey;
        }
    }

    public class TGSPCustomMacroDefVertice : TGSPSchemaRefVertice
    {
        public TGSPCustomMacroDef MacroDef { get { return FMacroDef; } }

        private TGSPCustomMacroDef FMacroDef;

        public TGSPCustomMacroDefVertice(TGSPCustomMacroDef AKey) : base(AKey)
        {
            FMacroDef = AKey;
        }
    }

    public class TGSPModifyRuleDefVertice : TGSPSchemaRefVertice
    {
        public TGSPModifyRuleDef RuleDef { get { return FRuleDef; } }

        private TGSPModifyRuleDef FRuleDef;

        public TGSPModifyRuleDefVertice(TGSPModifyRuleDef AKey) : base(AKey)
        {
            FRuleDef = AKey;
        }
    }
}
