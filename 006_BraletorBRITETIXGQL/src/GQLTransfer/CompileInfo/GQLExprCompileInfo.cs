/*
 * Wraps GQL expressions together with the parser that translates them, and groups them into lists
 * for assignments, update fields, group-by items, joins and master-table references. Each
 * GQLExprCompileInfo builds its GQLExprParser in its constructor from the full context: model,
 * tables, parameter stack, temp tables and table map. Translate later stores the parser's
 * GetTransExpr output in TransExpr. The list classes create one entry per statement or field, call
 * Translate on every entry and then join the entries' TransExpr values into one string.
 * GQLMasterRefCompileInfos works apart from these and merges reference paths into one entry per
 * foreign-key step and parent path.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Fields;

namespace Braletor.BRITETIX.GQL.GQLTransfer.CompileInfo
{
    /// <summary>
    /// One expression and its translation; the parser exists from construction, so Translate needs
    /// only the table map and result table name.
    /// </summary>
    internal class GQLExprCompileInfo
    {
        public virtual string FOrginExpr
        {
            get;
            set;
        }

        public GQLExprParser Parser
        {
            get;
            private set;
        }

        public virtual string TransExpr
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null when there is no parser, otherwise the parser's own event.
        /// </summary>
        public GQLAnalyzeVarCodeEvent OnAnalyzeVarCode
        {
            get
            {
                if (Parser == null)
                    return null;
                else
                    return Parser.OnAnalyzeVarCode;
            }
        }

        public GQLExprCompileInfo(string AExpr, GQLReturnType AReturnType, IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter,
            string ACurTableName, string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable,
            GQLParamStackHash AParams, Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            FOrginExpr = AExpr;
            // The two false arguments are fixed for every entry built this way, and ASender is the
            // statement object that owns the expression.
            Parser = new GQLExprParser(AExpr, AReturnType, ACurTableName, AParamTableName, ABizModel, AModelScriptsCenter, ACurTable, AParamTable,
                AParams, ATempTables, ATableMap, false, false, ACondMacroLevel, ASender, AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode);
        }

        /// <summary>
        /// Only ATableMap and AResultTableName reach the parser; the result replaces any earlier
        /// TransExpr.
        /// </summary>
        public virtual void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit = false)
        {
            TransExpr = Parser.GetTransExpr(ATableMap, AResultTableName);
        }
    }

    /// <summary>
    /// An assignment "var = expr" whose expression is parsed with the rtBit return type.
    /// </summary>
    internal class GQLAssignVarCompileInfo : GQLExprCompileInfo
    {
        public string VarCode
        {
            get;
            set;
        }

        public override string FOrginExpr
        {
            get
            {
                return VarCode + " = " + base.FOrginExpr;
            }
            set
            {
                base.FOrginExpr = value;
            }
        }

        /// <summary>
        /// The same split applies to the translation: base Translate writes only the parser output
        /// through the setter, and the getter adds the var code passed through
        /// TransferUtils.Bracket plus " = " in front of it.
        /// </summary>
        public override string TransExpr
        {
            get
            {
                return TransferUtils.Bracket(VarCode) + " = " + base.TransExpr;
            }
            set
            {
                base.TransExpr = value;
            }
        }

        public GQLAssignVarCompileInfo(string AVarCode, string AExpr, IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName,
            string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable,
            GQLParamStackHash AParams, Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
             TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
            : base(AExpr, GQLReturnType.rtBit, ABizModel, AModelScriptsCenter, ACurTableName, AParamTableName, ACurTable, AParamTable,
                AParams, ATempTables, ATableMap, ACondMacroLevel, ASender, AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode)
        {
            VarCode = AVarCode;
        }
    }

    /// <summary>
    /// Base list type; subclass constructors create _list, while the parameterless constructor
    /// leaves it null, which Count and the indexer treat as empty.
    /// </summary>
    internal class GQLExprCompileInfos
    {
        protected List<GQLExprCompileInfo> _list;

        public string TransExpr
        {
            get;
            set;
        }

        public int Count
        {
            get
            {
                if (_list == null)
                    return 0;
                else
                    return _list.Count;
            }
        }

        public GQLExprCompileInfo this[int index]
        {
            get
            {
                // An index past the end yields null instead of throwing.
                if (_list == null || index >= _list.Count)
                    return null;
                else
                    return _list[index];
            }
        }

        public GQLExprCompileInfos()
        {
        }

        public GQLExprCompileInfos(TGQLExprStatements AExprInfos, GQLReturnType AReturnType,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName,
            string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            _list = new List<GQLExprCompileInfo>();
            for (int i = 0; i <= AExprInfos.Count - 1; i++)
            {
                // Each statement supplies the Expression and is also passed on as the sender for
                // its own entry.
                GQLExprCompileInfo AExprInfo = new GQLExprCompileInfo(AExprInfos[i].Expression, AReturnType, ABizModel,
                    AModelScriptsCenter, ACurTableName, AParamTableName, ACurTable, AParamTable, AParams, ATempTables,
                    ATableMap, ACondMacroLevel, AExprInfos[i], AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode);
                _list.Add(AExprInfo);
            }
        }

        public virtual void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit = false)
        {
            // All entries are translated first; the joined string is built only afterwards.
            for (int i = 0; i <= Count - 1; i++)
            {
                this[i].Translate(ATableMap, AResultTableName, AToBit);
            }

            TransExpr = "";
            for (int i = 0; i <= Count - 1; i++)
            {
                TransExpr = TransExpr + ',' + this[i].TransExpr;
            }
            TransExpr = TransExpr.Substring(1);
        }
    }

    /// <summary>
    /// List of assignment entries; its indexer returns them typed as GQLAssignVarCompileInfo.
    /// </summary>
    internal class GQLAssignVarCompileInfos : GQLExprCompileInfos
    {
        public new GQLAssignVarCompileInfo this[int index]
        {
            get
            {
                return base[index] as GQLAssignVarCompileInfo;
            }
        }

        /// <summary>
        /// One entry per assign statement, taking the var code from VarCode and the expression from
        /// Value.Expression.
        /// </summary>
        public GQLAssignVarCompileInfos(TGQLAssignVarStatements AAssignVarInfos,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName, string AParamTableName,
            IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            _list = new List<GQLExprCompileInfo>();
            for (int i = 0; i <= AAssignVarInfos.Count - 1; i++)
            {
                GQLAssignVarCompileInfo AExprInfo = new GQLAssignVarCompileInfo(AAssignVarInfos[i].VarCode, AAssignVarInfos[i].Value.Expression, ABizModel, AModelScriptsCenter, ACurTableName,
                    AParamTableName, ACurTable, AParamTable, AParams, ATempTables, ATableMap,
                    ACondMacroLevel, AAssignVarInfos[i], AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode);
                _list.Add(AExprInfo);
            }
        }

        /// <summary>
        /// Same shape for update fields: the field name takes the place of the var code, so each
        /// piece reads as the bracketed field name, " = ", then the translated expression.
        /// </summary>
        public GQLAssignVarCompileInfos(TGQLUpdateFields AUpdateFields,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName, string AParamTableName,
            IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            _list = new List<GQLExprCompileInfo>();
            for (int i = 0; i <= AUpdateFields.Count - 1; i++)
            {
                GQLAssignVarCompileInfo AExprInfo = new GQLAssignVarCompileInfo(AUpdateFields[i].FieldName, AUpdateFields[i].Expression, ABizModel, AModelScriptsCenter, ACurTableName,
                    AParamTableName, ACurTable, AParamTable, AParams, ATempTables, ATableMap, ACondMacroLevel, AUpdateFields[i], AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode);
                _list.Add(AExprInfo);
            }
        }

        public override void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit = false)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                // Passes true for AToBit whatever the caller gave.
                this[i].Translate(ATableMap, AResultTableName, true);
            }

            TransExpr = "";
            for (int i = 0; i <= Count - 1; i++)
            {
                // Each entry's TransExpr getter already contains the bracketed name and " = ", so
                // the result is a comma-separated list of assignments; the same at-least-one-entry
                // rule holds.
                TransExpr = TransExpr + ',' + this[i].TransExpr;
            }
            TransExpr = TransExpr.Substring(1);
        }
    }

    /// <summary>
    /// A group-by item; Translate only forwards to the base.
    /// </summary>
    internal class GQLGroupByCompileInfo : GQLExprCompileInfo
    {
        public override void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit)
        {
            base.Translate(ATableMap, AResultTableName, AToBit);
        }

        public GQLGroupByCompileInfo(string AExpr, GQLReturnType AReturnType,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName,
            string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
            : base(AExpr, AReturnType, ABizModel, AModelScriptsCenter, ACurTableName,
            AParamTableName, ACurTable, AParamTable, AParams, ATempTables, ATableMap, ACondMacroLevel,
            ASender, AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode)
        {
        }
    }

    internal class GQLGroupByCompileInfos : GQLExprCompileInfos
    {
        public GQLGroupByCompileInfos(TGQLExprStatements AExprInfos,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName, string AParamTableName,
            IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            _list = new List<GQLExprCompileInfo>();
            for (int i = 0; i <= AExprInfos.Count - 1; i++)
            {
                // Group-by items are parsed with the rtAny return type.
                GQLGroupByCompileInfo AExprInfo = new GQLGroupByCompileInfo(AExprInfos[i].Expression, GQLReturnType.rtAny,
                    ABizModel, AModelScriptsCenter, ACurTableName, AParamTableName, ACurTable, AParamTable, AParams,
                    ATempTables, ATableMap, ACondMacroLevel, AExprInfos[i], AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode);
                _list.Add(AExprInfo);
            }
        }
    }

    /// <summary>
    /// A join condition parsed with the rtBoolean return type; FJoin holds the text placed before
    /// the translated condition.
    /// </summary>
    internal class GQLJoinCompileInfo : GQLExprCompileInfo
    {
        internal string FJoin;

        public GQLJoinCompileInfo(string AJoin, string AExpr,
            IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName,
            string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
            : base(AExpr, GQLReturnType.rtBoolean, ABizModel, AModelScriptsCenter, ACurTableName, AParamTableName,
            ACurTable, AParamTable, AParams, ATempTables, ATableMap, ACondMacroLevel, ASender, AMapInfos, ASimplifyExpr, AOnAnalyzeVarCode)
        {
            FJoin = AJoin;
        }
    }

    /// <summary>
    /// Keeps the whole context in fields so that join conditions can be added one at a time through
    /// Add after construction, each with the same context.
    /// </summary>
    internal class GQLJoinCompileInfos : GQLExprCompileInfos
    {
        private TGQLObject FSender;
        private TGQLMapInfos FMapInfos;
        private IGSPModel FBizModel;
        private GQLModelScriptsCenter FModelScriptsCenter;
        private string FCurTableName;
        private string FParamTableName;
        private IGSPTable FCurTable;
        private IGSPTable FParamTable;
        private GQLParamStackHash FParams;
        private Hashtable FTempTables;
        private GQLTableRelationMap FTableMap;
        private int FCondMacroLevel;
        private bool FSimplifyExpr;
        private GQLAnalyzeVarCodeEvent FOnAnalyzeVarCode;

        public new GQLJoinCompileInfo this[int index]
        {
            get
            {
                return base[index] as GQLJoinCompileInfo;
            }
        }

        public GQLJoinCompileInfos(IGSPModel ABizModel, GQLModelScriptsCenter AModelScriptsCenter, string ACurTableName,
            string AParamTableName, IGSPTable ACurTable, IGSPTable AParamTable, GQLParamStackHash AParams,
            Hashtable ATempTables, GQLTableRelationMap ATableMap, int ACondMacroLevel,
            TGQLObject ASender, TGQLMapInfos AMapInfos, bool ASimplifyExpr, GQLAnalyzeVarCodeEvent AOnAnalyzeVarCode)
        {
            FBizModel = ABizModel;
            FModelScriptsCenter = AModelScriptsCenter;
            FCurTableName = ACurTableName;
            FParamTableName = AParamTableName;
            FCurTable = ACurTable;
            FParamTable = AParamTable;
            FParams = AParams;
            FTempTables = ATempTables;
            FTableMap = ATableMap;
            FCondMacroLevel = ACondMacroLevel;
            FSender = ASender;
            FMapInfos = AMapInfos;
            _list = new List<GQLExprCompileInfo>();
            FSimplifyExpr = ASimplifyExpr;
            FOnAnalyzeVarCode = AOnAnalyzeVarCode;
        }

        /// <summary>
        /// The TGQLSelectJoin is passed on as the sender of the new entry.
        /// </summary>
        public void Add(TGQLSelectJoin AJoinInfo, string AJoin, string AExpr)
        {
            GQLJoinCompileInfo AExprInfo = new GQLJoinCompileInfo(AJoin, AExpr,
                FBizModel, FModelScriptsCenter, FCurTableName, FParamTableName, FCurTable, FParamTable, FParams,
                FTempTables, FTableMap, FCondMacroLevel, AJoinInfo, FMapInfos, FSimplifyExpr, FOnAnalyzeVarCode);
            _list.Add(AExprInfo);
        }

        public override void Translate(GQLTableRelationMap ATableMap, string AResultTableName, bool AToBit = false)
        {
            for (int i = 0; i <= Count - 1; i++)
            {
                this[i].Translate(ATableMap, AResultTableName, false);
            }

            TransExpr = "";
            for (int i = 0; i <= Count - 1; i++)
            {
                // Joins FJoin and the condition with no separator, so any spacing or keywords must
                // already be in FJoin. With no entries TransExpr stays "", since there is no
                // Substring step here.
                TransExpr = TransExpr + this[i].FJoin + this[i].TransExpr;
            }
        }
    }

    /// <summary>
    /// One step in a chain of master-table references: ForeignKey in CurTableName points to
    /// MasterPrimaryKey of MasterTableName.
    /// </summary>
    internal class GQLMasterRefCompileInfo
    {
        private List<string> _fields;

        internal string MasterPrimaryKey
        {
            get;
            set;
        }

        /// <summary>
        /// Every reference-path prefix, from the first key up to this key, that was merged into
        /// this entry; RefPathExists compares against these.
        /// </summary>
        internal List<List<string>> Paths
        {
            get;
            set;
        }

        public string ForeignKey
        {
            get;
            set;
        }

        public bool ForeignKeyRequired
        {
            get;
            set;
        }

        public string CurTableName
        {
            get;
            set;
        }

        public string MasterTableName
        {
            get;
            set;
        }

        public int RefFieldCount
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null for an index outside the field list.
        /// </summary>
        public string this[int index]
        {
            get
            {
                if (_fields == null || index < 0 || index >= _fields.Count)
                    return null;
                else
                    return _fields[index];
            }
        }

        public GQLMasterRefCompileInfo()
        {
            _fields = new List<string>();
            Paths = new List<List<string>>();
        }
    }

    /// <summary>
    /// Builds GQLMasterRefCompileInfo entries for one level of several reference paths, reusing an
    /// entry when a path reaches the same key through the same parents.
    /// </summary>
    internal class GQLMasterRefCompileInfos
    {
        private List<GQLMasterRefCompileInfo> _list;

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }

        public GQLMasterRefCompileInfos()
        {
            _list = new List<GQLMasterRefCompileInfo>();
        }

        public GQLMasterRefCompileInfo this[int index]
        {
            get
            {
                return _list[index];
            }
        }

        /// <summary>
        /// True only when the step at index and every earlier step are required. Example:
        /// RefRequired [true, false, true] with index 2 gives true for the step itself, then false
        /// at i = 1, so the result is false; index 0 gives true.
        /// </summary>
        private bool ForeignKeyRequired(GQLMasterRefParserInfo refInfo, int index)
        {
            if (index == 0)
            {
                return refInfo.RefRequired[0];
            }

            bool result = refInfo.RefRequired[index];
            if (result == true)
            {
                for (int i = index - 1; i >= 0; i--)
                {
                    result = refInfo.RefRequired[i];
                    if (result == false)
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Checks whether any stored path has the same first index keys as refInfo.RefPath,
        /// compared case-insensitively. At index 0 the inner loop does not run, so any entry with
        /// at least one path matches.
        /// </summary>
        private bool RefPathExists(GQLMasterRefCompileInfo compileInfo, GQLMasterRefParserInfo refInfo, int index)
        {
            if (compileInfo == null || compileInfo.Paths.Count == 0)
                return false;

            bool result = false;
            for (int i = 0; i < compileInfo.Paths.Count; i++)
            {
                result = true;
                for (int j = 0; j < index; j++)
                {
                    if (!string.Equals(compileInfo.Paths[i][j], refInfo.RefPath[j], StringComparison.OrdinalIgnoreCase))
                    {
                        result = false;
                        break;
                    }
                }
                if (result)
                    return result;
            }
            return result;
        }

        public void Add(string tableName, GQLMasterRefParserInfo refInfo, int index)
        {
            // A path too short to have a key at this level adds nothing.
            if (refInfo.RefPath.Count <= index)
                return;

            int i = -1;
            for (int pos = 0; pos < Count; pos++)
            {
                // An entry is reused only if both its foreign key and its parent path match, so
                // the same key reached through different parents gets separate entries. Example:
                // at index 1, the paths ["A","B"] and ["C","B"] produce two "B" entries.
                if (string.Equals(this[pos].ForeignKey, refInfo.RefPath[index], StringComparison.OrdinalIgnoreCase) && RefPathExists(this[pos], refInfo, index))
                {
                    i = pos;
                    break;
                }
            }

            GQLMasterRefCompileInfo refInfoCompileInfo;
            if (i != -1)
                refInfoCompileInfo = this[i];
            else
            {
                refInfoCompileInfo = new GQLMasterRefCompileInfo();
                refInfoCompileInfo.ForeignKey = refInfo.RefPath[index];
                // The required flag, table names and key are set only when the entry is created;
                // paths merged in later do not change them.
                refInfoCompileInfo.ForeignKeyRequired = ForeignKeyRequired(refInfo, index);
                refInfoCompileInfo.MasterTableName = refInfo.RefTableName[index];
                refInfoCompileInfo.MasterPrimaryKey = refInfo.RefTablePrimaryKey[index];
                // The first level starts from tableName; deeper levels start from the master table
                // of the previous level.
                if (index == 0)
                    refInfoCompileInfo.CurTableName = tableName;
                else
                    refInfoCompileInfo.CurTableName = refInfo.RefTableName[index - 1];

                _list.Add(refInfoCompileInfo);
            }

            // The prefix RefPath[0..index] is appended even if an identical prefix is already
            // stored.
            List<string> refPath = new List<string>();
            for (int j = 0; j <= index; j++)
            {
                refPath.Add(refInfo.RefPath[j]);
            }

            refInfoCompileInfo.Paths.Add(refPath);
        }

        public void Build(string tableName, List<GQLMasterRefParserInfo> refInfos, int index)
        {
            // Build replaces any earlier content; null refInfos leaves the list empty.
            _list.Clear();
            if (refInfos != null)
            {
                foreach (GQLMasterRefParserInfo refInfo in refInfos)
                {
                    this.Add(tableName, refInfo, index);
                }
            }
        }
    }
}
