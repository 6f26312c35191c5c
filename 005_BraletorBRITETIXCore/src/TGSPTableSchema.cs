/*
 * Stores the design of one table (its fields, custom macros, constants, rule sets and key-value
 * macro settings) and moves it between design, load and runtime modes. Setters work only in design
 * mode. Leaving design mode compiles the schema. Entering runtime registers this table with its
 * master and friend tables, and leaving runtime removes those links. PreCompile fills the
 * foreign-key lists and primary-key cache that compilation and path resolution read, and Compile
 * does not call it. Dotted reference paths are resolved into a target table plus a chain of
 * foreign keys, and the rename handlers rewrite those paths when a table, field or custom macro is
 * renamed.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.Common.IO;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Mutable design state lives in the fields below. The derived lists and cross-table links are
    /// not kept in step by the setters. PreCompile, Compile and the SetMode_ helpers rebuild them,
    /// so they are only meaningful after those steps have run.
    /// </summary>
    public class TGSPTableSchema : IGSPTableSchema
    {
        #region private property or field.

        /// <summary>
        /// Owner passed to the constructor and never replaced. OwnerIntf casts it to
        /// IGSPTableSchemaOwner. Table casts it to TGSPTable when no owner field schema exists, so
        /// the object must support whichever cast its callers use.
        /// </summary>
        private object FOwner;
        /// <summary>
        /// Starts in gmDesign, which is the only mode CheckCanModify accepts. Only the Mode setter
        /// changes it, and it does so last, after all transition work has finished.
        /// </summary>
        private TGSPMode FMode = TGSPMode.gmDesign;
        private string FNameSpace = string.Empty;
        private string FName = string.Empty;
        private string FAliasName = string.Empty;
        private string FDisplayName = string.Empty;
        private string FCatalog = string.Empty;
        private string FRemark = string.Empty;
        private string FExtData = string.Empty;
        /// <summary>
        /// Holds table reference paths separated by ';'. Compile_BuildKeyValueMacroFriendInfos
        /// parses them into FKeyValueMacroFriendInfos. The rename handlers rewrite entries in place
        /// and write this field directly rather than through the property setter.
        /// </summary>
        private string FKeyValueMacroFriendTableNames = string.Empty;
        private TGSPTableSchemaExtPropDefs FExtPropDefs = null;
        private Boolean FCommandEnable = false;
        private Boolean FApplyUpdateEnabled = false;

        /// <summary>
        /// 添加行设置ID起始值
        /// </summary>
        private int FPKMinVal = 0;

        /// <summary>
        /// Created in the constructor and owned by this schema. The integer index lists below store
        /// positions in this collection, so they are valid only while the field order matches the
        /// order at the time they were built.
        /// </summary>
        private TGSPFieldSchemas FFieldSchemas = null;
        private TGSPCustomMacroDefs FCustomMacroDefs = null;
        private TGSPKeyValueMacroDef FKeyValueMacroDef = null;
        /// <summary>
        /// Internal rather than private, so other types in the assembly can reach the table
        /// constants without going through the ConstDefs property.
        /// </summary>
        internal TGSPTableConstDefs FConstDefs = null;
        /// <summary>
        /// The five rule collections are created once in the constructor with this schema as their
        /// owner. Clear empties them and Compile compiles each one. The insert, modify and
        /// read-only rules also feed per-field or per-table index lists during compilation.
        /// </summary>
        private TGSPRuleDefs FInsertRuleDefs = null;
        private TGSPRuleDefs FDeleteRuleDefs = null;
        private TGSPRuleDefs FMoveRuleDefs = null;
        private TGSPModifyRuleDefs FModifyRuleDefs = null;
        private TGSPReadonlyRuleDefs FReadonlyRuleDefs = null;
        private bool FRowRefEnable = false;
        /// <summary>
        /// 外键字段（包括父键和明细外键）
        /// </summary>
        private List<TGSPForeignKeyFieldSchema> FForeignKeyFields = null;

        /// <summary>
        ///  父键
        /// </summary>
        private List<TGSPForeignKeyFieldSchema> FParentKeyFields = null;

        /// <summary>
        /// 明细表外键字段
        /// </summary>
        private List<TGSPForeignKeyFieldSchema> FDetailTableForeignKeyFields = null;

        /// <summary>
        /// 替换动态值有关的字段
        /// </summary>
        private List<TGSPFieldSchema> FTransParserFields = null;

        /// <summary>
        /// Collects names of other tables referenced by compiled expressions and friend lists.
        /// PreCompile clears it. AnalyzeRefTable and Compile_BuildKeyValueMacroFriendInfos then add
        /// to it, and names from other databases are prefixed with the database name.
        /// </summary>
        private IList<string> FRefTableNames = null;
        private List<int> FNestedTableFields = new List<int>(); //明细字段索引列表
        private List<int> FExprFields = new List<int>(); //公式字段列表 
        private List<int> FDefaultExprFields = new List<int>();     //有默认值表达式的字段
        private List<int> FInsertRulesRefForeignKeyFields = new List<int>();    //【当前数据集联动赋值/计算 和 带出字段显示】使用的外键
        /// <summary>
        /// Stays null until assigned through MasterTableSchemas. IsMasterTable treats null as "not
        /// a master", and ParseRefPath_ParseRefTable treats it as an empty list.
        /// </summary>
        private TGSPTableSchemas FMasterTableSchemas = null;
        /// <summary>
        /// Built by Compile only when friend table names are set. ClearCompileData resets it to
        /// null, and Compile_BuildKeyValueMacroFriendInfos asserts it is null before rebuilding, so
        /// it has to be cleared between two compiles.
        /// </summary>
        private TGSPRefInfos FKeyValueMacroFriendInfos = null;
        /// <summary>
        /// Filled by other tables rather than this one: each friend table adds itself here when it
        /// enters runtime. Entries are removed when that table leaves runtime, and the list is set
        /// back to null once it is empty.
        /// </summary>
        private TGSPTableSchemas FKeyValueMacroFriendByTableSchemas = null;
        /// <summary>
        /// Total byte size of one record. InitFieldClassInfo computes it as the sum of every
        /// field's data-kind size.
        /// </summary>
        private int FRecordDataSize = 0;
        /// <summary>
        /// Reset to zero in PreCompile. Otherwise it changes only through the public setter, which
        /// does not call CheckCanModify.
        /// </summary>
        private int FParamConditionMacroDefCount = 0;

        private TGSPRecordEventContainer FRecordEventContainer = null;
        private TGSPFieldEventContainer FFieldEventContainer = null;

        /// <summary>
        /// Protected so that derived schemas can set or read the cached primary key directly.
        /// CheckPrimaryKey fills it and ClearCompileData empties it.
        /// </summary>
        protected TGSPFieldSchema FPKSchema = null;
        /// <summary>
        /// Starts as a boxed integer zero. Nothing in this class reads it, and callers may store
        /// any object here in any mode.
        /// </summary>
        private object FTag = ((int)(0));

        #endregion
        #region public property

        /// <summary>
        /// The getter returns the stored, already-trimmed value.
        /// </summary>
        public virtual string NameSpace
        {

            get { return FNameSpace; }
            set
            {
                // CheckCanModify runs first, so changing the namespace outside design mode is
                // rejected before any validation takes place.
                CheckCanModify();
                String Str = string.Empty;
                // A null value and a blank value are both stored as an empty string. An empty
                // namespace skips validation and makes FullName and FullAliasName fall back to the
                // bare names.
                Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!(string.IsNullOrEmpty(Str)))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCodeEx(Str, "命名空间");
                    }
                    catch (Exception E)
                    {
                        // Any validation failure is rewrapped as a table-schema error that carries
                        // this schema and keeps the original exception as the inner exception.
                        BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
                    }
                }
                FNameSpace = Str;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// The getter returns the stored, already-trimmed name.
        /// </summary>
        public virtual string Name
        {
            get
            {
                string Result = FName;
                return Result;
            }
            set
            {
                string Str = string.Empty;
                // Here the value is trimmed before CheckCanModify runs, whereas the other setters
                // check the mode first. Unlike the namespace and alias setters, the name is
                // validated with VerifyRefCode rather than VerifyRefCodeEx.
                Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                CheckCanModify();
                if (!(string.IsNullOrEmpty(Str)))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCode(Str, "表名");
                    }
                    catch (System.Exception E)
                    {
                        BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
                    }
                }
                FName = Str;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// The qualified name that other tables use to reference this one. Rename compares it
        /// case-insensitively, and the rename helpers search reference paths for it as a substring.
        /// </summary>
        public String FullName
        {

            get
            {
                string Result;
                // With NameSpace "sys" and Name "Dept", the result is "sys:Dept". With an empty
                // namespace, the result is just "Dept".
                if (string.IsNullOrEmpty(NameSpace))
                {
                    Result = Name;
                }
                else
                {
                    Result = string.Format("{0}:{1}", NameSpace, Name);
                }
                return Result;
            }

            set
            {
                // Splits at the first colon only. For example, " sys : Dept " is trimmed, the
                // colon is found at index 4, and the result is NameSpace "sys" and Name "Dept".
                // Each part then goes through its own setter, so both the mode check and
                // validation apply.
                string Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                int N = Str.IndexOf(':');
                if (N == -1)
                {
                    NameSpace = "";
                    Name = Str;
                }
                else
                {
                    NameSpace = Str.Substring(0, N).Trim();
                    Name = Str.Substring(N + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Returns an empty string whenever there is no alias, even if a namespace is set.
        /// Otherwise the alias is qualified with the same namespace that Name uses.
        /// </summary>
        public string FullAliasName
        {
            get
            {
                string Result;
                if (string.IsNullOrEmpty(FAliasName))
                {
                    Result = "";
                }
                else if (string.IsNullOrEmpty(FNameSpace))
                {
                    Result = FAliasName;
                }
                else
                {
                    Result = string.Format("{0}:{1}", FNameSpace, FAliasName);
                }
                return Result;
            }
            set
            {
                // Writing this property also rewrites NameSpace. Setting "a:b" therefore changes
                // FullName as well as the alias, and a value without a colon clears the namespace.
                string Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                int N = Str.IndexOf(':');
                if (N == -1)
                {
                    NameSpace = "";
                    AliasName = Str;
                }
                else
                {
                    NameSpace = Str.Substring(0, N).Trim();
                    AliasName = Str.Substring(N + 1).Trim();
                }
            }
        }

        public virtual string DisplayName
        {
            get
            {
                string Result = FDisplayName;
                return Result;
            }
            set
            {
                CheckCanModify();
                // Trims the value and limits its length with CheckStrLenOverflow. Unlike the name
                // setters, it does not apply identifier validation.
                string Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                BRITETIXHelper.CheckStrLenOverflow(Str);
                FDisplayName = Str;
                OnSchemaChanged();
            }
        }

        public virtual string AliasName
        {
            get
            {
                string Result = FAliasName;
                return Result;
            }
            set
            {
                CheckCanModify();
                // An empty alias is accepted and disables the alias match in QueryTableSchema. A
                // non-empty alias must pass VerifyRefCodeEx.
                string Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                if (!(string.IsNullOrEmpty(Str)))
                {
                    try
                    {
                        BRITETIXHelper.VerifyRefCodeEx(Str, "表别名");
                    }
                    catch (Exception E)
                    {
                        BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
                    }
                }
                FAliasName = Str;
                OnSchemaChanged();
            }
        }

        public virtual string Catalog
        {
            get
            {
                string Result = FCatalog;
                return Result;
            }
            set
            {
                CheckCanModify();

                // Uses the same trimming and length check as DisplayName.
                string Str = string.IsNullOrEmpty(value) ? "" : value.Trim();
                BRITETIXHelper.CheckStrLenOverflow(Str);
                FCatalog = Str;
                OnSchemaChanged();
            }
        }

        public string Remark
        {
            get
            {
                string Result = FRemark;
                return Result;
            }
            set
            {
                // Unlike most string setters here, the value is stored exactly as given: no
                // trimming, no length check, and null is kept as null.
                CheckCanModify();
                FRemark = value;
                OnSchemaChanged();
            }
        }

        public string ExtData
        {
            get
            {
                return FExtData;
            }
            set
            {
                // Stored without trimming or validation, the same as Remark.
                CheckCanModify();
                FExtData = value;
                OnSchemaChanged();
            }
        }

        public BRITETIXExtPropDefs ExtPropDefs
        {
            get
            {
                return FExtPropDefs;
            }
        }

        /// <summary>
        /// Reads and writes the same FPKMinVal as PKMinVal and applies the same rules. Negative
        /// values are reported as an error, and zero is allowed.
        /// </summary>
        public int PrimaryKeyMinVal
        {
            get
            {
                int Result = FPKMinVal;
                return Result;
            }
            set
            {
                CheckCanModify();
                if (value < 0)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(
                      "非法主键ID起始值[{0}]，起始值必须>=0", value), this, 5015);
                }
                FPKMinVal = value;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// Only the mode check guards this flag. No other member of this class reads it.
        /// </summary>
        public bool ApplyUpdateEnabled
        {
            get
            {
                return FApplyUpdateEnabled;
            }
            set
            {
                CheckCanModify();
                FApplyUpdateEnabled = value;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// 键值宏友元表名列表
        /// </summary>
        public string KeyValueMacroFriendTableNames
        {
            get
            {
                return FKeyValueMacroFriendTableNames;
            }
            // Only trims the value. The entries are not resolved until Compile, so a bad table
            // name shows up as a compile error rather than as an error from this setter.
            set
            {
                CheckCanModify();
                FKeyValueMacroFriendTableNames = string.IsNullOrEmpty(value) ? "" : value.Trim();
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// The rule collections are exposed without a mode check. Changes made through them bypass
        /// CheckCanModify, so they rely on the collections' own checks.
        /// </summary>
        public TGSPRuleDefs InsertRuleDefs
        {
            get
            {
                return FInsertRuleDefs;
            }
        }

        public TGSPRuleDefs DeleteRuleDefs
        {
            get
            {
                return FDeleteRuleDefs;
            }
        }

        public TGSPRuleDefs MoveRuleDefs
        {
            get
            {
                return FMoveRuleDefs;
            }
        }

        public TGSPModifyRuleDefs ModifyRuleDefs
        {
            get
            {
                return FModifyRuleDefs;
            }
        }

        public TGSPReadonlyRuleDefs ReadonlyRuleDefs
        {
            get
            {
                return FReadonlyRuleDefs;
            }
        }

        /// <summary>
        /// Remains null until PreCompile's CheckPrimaryKey runs, and ClearCompileData sets it back
        /// to null. In design mode, GetPrimaryKeyFieldSchema and PrimaryKey scan the fields instead
        /// of reading this value.
        /// </summary>
        public TGSPFieldSchema PKSchema
        {
            get
            {
                return FPKSchema;
            }
        }

        /// <summary>
        /// Same storage and same rules as PrimaryKeyMinVal.
        /// </summary>
        public int PKMinVal
        {
            get
            {
                return FPKMinVal;
            }
            set
            {
                CheckCanModify();
                if (value < 0)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(
                      "非法主键ID起始值[{0}]，起始值必须>=0", value), this, 5015);
                }
                FPKMinVal = value;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// Built by PreCompile in field order, one entry per field of kind fkForeignKey. Before
        /// PreCompile runs, this list is empty, so IsDirectMasterTable finds only the nested-table
        /// link.
        /// </summary>
        public List<TGSPForeignKeyFieldSchema> ForeignKeyFields
        {
            get
            {
                return FForeignKeyFields;
            }
        }

        /// <summary>
        /// The subset of ForeignKeyFields whose master table is this table, i.e. keys that point
        /// back to the same table.
        /// </summary>
        public List<TGSPForeignKeyFieldSchema> ParentKeyFields
        {
            get
            {
                return FParentKeyFields;
            }
        }

        /// <summary>
        /// Filled by other schemas. Each detail table adds its foreign keys here when it enters
        /// runtime and removes them when it leaves runtime.
        /// </summary>
        public List<TGSPForeignKeyFieldSchema> DetailTableForeignKeyFields
        {
            get
            {
                return FDetailTableForeignKeyFields;
            }
        }

        /// <summary>
        /// Filled by Compile_BuildTransParserFields and not cleared by PreCompile.
        /// </summary>
        public List<TGSPFieldSchema> TransParserFields
        {
            get
            {
                return this.FTransParserFields;
            }
        }

        /// <summary>
        /// 参数型条件宏个数
        /// </summary>
        public int ParamConditionMacroDefCount
        {
            get
            {
                return FParamConditionMacroDefCount;
            }
            // Has no mode check. PreCompile resets the count to zero.
            set
            {
                FParamConditionMacroDefCount = value;
            }
        }

        /// <summary>
        /// 明细字段索引列表
        /// </summary>
        public List<int> NestedTableFields
        {
            get
            {
                return this.FNestedTableFields;
            }
        }

        /// <summary>
        /// 公式字段索引列表
        /// </summary>
        public List<int> ExprFields
        {
            get
            {
                return this.FExprFields;
            }
        }

        /// <summary>
        /// 有默认值表达式的字段索引列表
        /// </summary>
        public List<int> DefaultExprFields
        {
            get
            {
                return this.FDefaultExprFields;
            }
        }

        /// <summary>
        /// Positions of foreign-key fields, rebuilt by CompileInsertRuleDefs on every compile.
        /// </summary>
        public List<int> InsertRulesRefForeignKeyFields
        {
            get
            {
                return this.FInsertRulesRefForeignKeyFields;
            }
        }

        /// <summary>
        /// 字段个数
        /// </summary>
        public byte FieldCount
        {
            get
            {
                // Casting to byte keeps only the low 8 bits in C#'s default unchecked context, so
                // 256 fields would read as 0 and 300 fields as 44.
                byte Result = (byte)(((int)(FFieldSchemas.Count)));
                return Result;
            }
        }

        #endregion

        /// <summary>
        /// 引用表名列表
        /// </summary>
        public IList<string> RefTableNames
        {
            get
            {
                return FRefTableNames;
            }
        }

        /// <summary>
        /// 键值宏友元表详细信息
        /// </summary>
        public TGSPRefInfos KeyValueMacroFriendInfos
        {
            get
            {
                return this.FKeyValueMacroFriendInfos;
            }
        }

        /// <summary>
        /// 键值宏友远为某张表
        /// </summary>
        public TGSPTableSchemas KeyValueMacroFriendByTableSchemas
        {
            get
            {
                return FKeyValueMacroFriendByTableSchemas;
            }
        }

        /// <summary>
        /// The public transition point between modes. Going from design to runtime passes through
        /// load, and going from runtime to design passes through load in reverse. Each hop runs its
        /// own helper.
        /// </summary>
        public TGSPMode Mode
        {
            get
            {
                return FMode;
            }
            set
            {
                // Setting the current mode again does nothing, so the transition helpers never run
                // twice for the same state.
                if (FMode == value)
                {
                    return;
                }
                // Leaving design mode always compiles, through DoDesignToLoad, even when the
                // target is runtime. If Compile fails, FMode keeps its old value because it is
                // assigned only at the end.
                if (FMode == TGSPMode.gmDesign)
                {
                    DoDesignToLoad();
                    if (value == TGSPMode.gmRuntime)
                    {
                        SetMode_DoLoadToRuntime();
                    }
                }
                else if (FMode == TGSPMode.gmLoad)
                {
                    if (value == TGSPMode.gmDesign)
                    {
                        SetMode_DoLoadToDesign();
                    }
                    else
                    {
                        SetMode_DoLoadToRuntime();
                    }
                }
                else if (FMode == TGSPMode.gmRuntime)
                {
                    // Leaving runtime first unlinks this table from its masters and friend tables.
                    // Only if the target is design does it also clear compile data.
                    SetMode_DoRuntimeToLoad();
                    if (value == TGSPMode.gmDesign)
                    {
                        SetMode_DoLoadToDesign();
                    }
                }
                // Fields switch mode after the table-level work and before FMode changes. While
                // the transition runs, FMode still holds the old mode, so CheckCanModify and
                // GetPrimaryKeyFieldSchema act as they did in the old mode.
                for (int I = 0; I < FieldSchemas.Count; I++)
                {
                    FieldSchemas[I].SetMode(value);
                }
                FMode = value;
            }
        }

        /// <summary>
        /// 记录集某行数据需要的空间
        /// </summary>
        public int RecordDataSize
        {
            // Set by InitFieldClassInfo at the end of Compile. It stays zero until the first
            // successful compile.
            get
            {
                return FRecordDataSize;
            }
        }

        /// <summary>
        /// 记录事件容器
        /// </summary>
        public TGSPRecordEventContainer RecordEventContainer
        {
            get
            {
                return FRecordEventContainer;
            }
        }

        public TGSPFieldEventContainer FieldEventContainer
        {
            get
            {
                return FFieldEventContainer;
            }
        }


        /// <summary>
        ///  附加信息
        /// </summary>
        public object Tag
        {
            get
            {
                return FTag;
            }
            set
            {
                FTag = value;
            }
        }


        #region 属性

        /// <summary>
        /// The base schema always reports a normal table. AnalyzeRefPathType, the path parsers and
        /// IsDirectMasterTable branch on this value for nested and property tables, which supply
        /// their own TableKind.
        /// </summary>
        public virtual TGSPTableKind TableKind
        {
            get
            {
                return TGSPTableKind.tkNormalTable;
            }
        }

        /// <summary>
        /// The constructor sets this flag to true, so new schemas start with commands enabled.
        /// </summary>
        public virtual Boolean CommandEnable
        {
            get
            {
                Boolean Result = FCommandEnable;
                return Result;
            }
            set
            {
                CheckCanModify();
                FCommandEnable = value;
                OnSchemaChanged();
            }
        }

        /// <summary>
        /// A design-time flag with a mode check. Nothing in this class reads it.
        /// </summary>
        public bool RowRefEnable
        {
            get
            {
                return FRowRefEnable;
            }
            set
            {
                CheckCanModify();
                FRowRefEnable = value;
                OnSchemaChanged();
            }
        }

        #endregion

        /// <summary>
        /// 主键名
        /// </summary>
        public string PrimaryKey
        {
            // In design mode this scans the fields and returns the first primary key, so a schema
            // with two primary keys still returns a name. In other modes it returns the name of
            // the PreCompile result, or an empty string if no primary key was found.
            get
            {
                string Result;
                if (FMode == TGSPMode.gmDesign)
                {
                    foreach (TGSPFieldSchema Field in FieldSchemas)
                    {
                        if (Field.FieldKind == TGSPFieldKind.fkPrimaryKey)
                        {
                            Result = Field.FieldName;
                            return Result;
                        }
                    }
                    Result = "";
                }
                else
                {
                    if (FPKSchema == null)
                    {
                        Result = "";
                    }
                    else
                    {
                        Result = FPKSchema.FieldName;
                    }
                }
                return Result;
            }
        }

        /// <summary>
        /// 主键字段下标
        /// </summary>
        public int PrimaryKeyFieldIndex
        {
            // Returns -1 when no primary key is found. Otherwise it returns the Index the field
            // itself reports, using the same mode-dependent lookup as GetPrimaryKeyFieldSchema.
            get
            {
                int Result;
                TGSPFieldSchema PKElement = GetPrimaryKeyFieldSchema();
                if (PKElement == null)
                {
                    Result = -1;
                }
                else
                {
                    Result = PKElement.Index;
                }
                return Result;
            }
        }

        /// <summary>
        /// The getter returns the field collection created in the constructor and never replaced.
        /// </summary>
        public TGSPFieldSchemas FieldSchemas
        {
            get
            {
                TGSPFieldSchemas Result = FFieldSchemas;
                return Result;
            }
        }

        public TGSPCustomMacroDefs CustomMacroDefs
        {
            get
            {
                return FCustomMacroDefs;
            }
        }

        /// <summary>
        /// 键值宏
        /// </summary>
        public IGSPKeyValueMacroDef KeyValueMacroDef
        {
            get
            {
                return FKeyValueMacroDef;
            }
        }

        public TGSPTableConstDefs ConstDefs
        {
            get
            {
                return FConstDefs;
            }
        }

        /// <summary>
        /// 主表列表。主表包括：
        /// 1. 父表
        /// 2. 带属性的主键表列表
        /// 当Mode=gmDesign时，不包含属性表
        /// </summary>
        public TGSPTableSchemas MasterTableSchemas
        {
            get
            {
                return FMasterTableSchemas;
            }
            // No mode check is done and the list is not copied. The caller's TGSPTableSchemas
            // instance becomes the one that IsMasterTable and path parsing read.
            set
            {
                FMasterTableSchemas = value;
            }
        }

        /// <summary>
        /// 主表结构列表，同MasterTableSchemas。属性带属性的表的原表
        /// </summary>
        public IGSPTableSchema[] MasterTableSchemasArray
        {
            // Reports an error in design mode and returns null when no list has been assigned. The
            // explicit IGSPTableSchema.MasterTableSchemas below instead returns an empty array and
            // does not check the mode.
            get
            {
                if (FMode == TGSPMode.gmDesign)
                {
                    BRITETIXException.BRITETIXTableSchemaError("当前操作不允许在设计期执行", this, 43, null);
                }
                if (FMasterTableSchemas == null)
                    return null;
                else
                    return FMasterTableSchemas.ToArray();
            }
        }

        /// <summary>
        /// Always null in this class. Table, Rename, AnalyzeRefPathType and the path parsers test
        /// it to tell whether a schema hangs off a field of another table.
        /// </summary>
        public virtual IGSPFieldSchema OwnerFieldSchema
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Every owned collection receives this schema as its owner. The friend-table lists, the
        /// master list and the primary-key cache start out null.
        /// </summary>
        public TGSPTableSchema(object AOwner = null)
        {
            FOwner = AOwner;
            //初始化数据
            FCommandEnable = true;
            FFieldSchemas = new TGSPFieldSchemas(this);
            FForeignKeyFields = new List<TGSPForeignKeyFieldSchema>();
            FParentKeyFields = new List<TGSPForeignKeyFieldSchema>();
            FDetailTableForeignKeyFields = new List<TGSPForeignKeyFieldSchema>();
            FTransParserFields = new List<TGSPFieldSchema>();
            FCustomMacroDefs = new TGSPCustomMacroDefs(this);
            FKeyValueMacroDef = new TGSPKeyValueMacroDef(this);
            FConstDefs = new TGSPTableConstDefs(this);
            FInsertRuleDefs = new TGSPRuleDefs(this);
            FDeleteRuleDefs = new TGSPRuleDefs(this);
            FMoveRuleDefs = new TGSPRuleDefs(this);
            FModifyRuleDefs = new TGSPModifyRuleDefs(this);
            FReadonlyRuleDefs = new TGSPReadonlyRuleDefs(this);
            FExtPropDefs = new TGSPTableSchemaExtPropDefs(this);
            FPKSchema = null;
            // Reference names collect here during AnalyzeRefTable and friend-table compilation.
            FRefTableNames = new Braletor.Collections.StringList(true);
            FRecordEventContainer = new TGSPRecordEventContainer();
            FFieldEventContainer = new TGSPFieldEventContainer();
        }

        /// <summary>
        /// Reached through the owner interface. A null owner makes this throw
        /// NullReferenceException, and a model of another type yields null because of the "as"
        /// cast.
        /// </summary>
        public TGSPModel Model
        {
            get
            {
                return OwnerIntf.Model as TGSPModel;
            }
        }

        /// <summary>
        /// 字段或者表的所有者。注意：依赖于Mode的取值，有可能是TGSPModel或者TGSPDatabase
        /// </summary>
        public object Owner
        {
            get
            {
                return FOwner;
            }
        }

        /// <summary>
        /// A direct cast, so an owner that does not implement IGSPTableSchemaOwner throws
        /// InvalidCastException on first use. Model, Database and all path lookups go through this
        /// property.
        /// </summary>
        public IGSPTableSchemaOwner OwnerIntf
        {
            get
            {
                return (IGSPTableSchemaOwner)FOwner;
            }
        }

        /// <summary>
        /// Null when the owner has no database or the database is not a TGSPDatabase.
        /// CheckConflictWithConst, Rename and the path helpers each handle the null case
        /// separately.
        /// </summary>
        public TGSPDatabase Database
        {
            get
            {
                return OwnerIntf.Database as TGSPDatabase;
            }
        }

        /// <summary>
        /// A schema with an owner field returns null. Otherwise the owner is cast directly to
        /// TGSPTable, which throws if the owner is some other object.
        /// </summary>
        public TGSPTable Table
        {
            get
            {
                if (OwnerFieldSchema != null)
                {
                    return null;
                }
                else
                {
                    return (TGSPTable)Owner;
                }
            }
        }

        /// <summary>
        /// 分析引用路径的引用类型
        /// </summary>
        /// <param name="ARefInfo"></param>
        /// <returns></returns>
        public TGSPRefPathType AnalyzeRefPathType(TGSPRefInfo ARefInfo)
        {
            // Classifies a resolved path from the target table of ARefInfo and its foreign-key
            // chain. A null slot in ForeignKeys marks a hop that has no foreign key of its own,
            // such as a nested table's parent link or a property table.
            TGSPRefPathType Result;
            // The path ends at this very table. With no foreign keys it is a plain self reference.
            // With any foreign keys it reaches this table through a key that points back to it.
            if (ARefInfo.TableSchema == this)
            {
                if (ARefInfo.ForeignKeyCount == 0)
                {
                    Result = TGSPRefPathType.rptSelf;
                }
                else
                {
                    Result = TGSPRefPathType.rptSelfParent;
                }
            }
            else if (ARefInfo.TableSchema.TableKind == TGSPTableKind.tkPropTable)
            {
                // Any path whose target is a property table falls in one class, whatever its
                // foreign keys are.
                Result = TGSPRefPathType.rptPropTable;
            }
            else if (ARefInfo.TableSchema.TableKind == TGSPTableKind.tkNestedTable)
            {
                // A nested-table target reached without any hop, for example a bare nested field
                // name.
                if (ARefInfo.ForeignKeyCount == 0)
                {
                    Result = TGSPRefPathType.rptSelfNest;
                }
                else if (ARefInfo.ForeignKeys[0] != null)
                {
                    // The first hop is a real foreign key. If the nested table belongs to this
                    // table, the path goes from a self parent into its own detail. Otherwise the
                    // key's Aggregate flag decides the class.
                    if (ARefInfo.TableSchema.OwnerFieldSchema.TableSchema == this)
                    {
                        Result = TGSPRefPathType.rptSelfParentNest;
                    }
                    else if (ARefInfo.ForeignKeys[0].Aggregate)
                    {
                        Result = TGSPRefPathType.rptAggregateMasterNest;
                    }
                    else
                    {
                        Result = TGSPRefPathType.rptNotAggregateMasterNest;
                    }
                }
                else if (ARefInfo.ForeignKeyCount == 1)
                {
                    // A single null hop means the path entered the nested table's parent without a
                    // key. The class then depends on whether that parent is a property table.
                    if (ARefInfo.TableSchema.OwnerFieldSchema.TableSchema.TableKind == TGSPTableKind.tkPropTable)
                    {
                        Result = TGSPRefPathType.rptPropTableNest;
                    }
                    else
                    {
                        Result = TGSPRefPathType.rptAggregateMasterNest;
                    }
                }
                else if (ARefInfo.ForeignKeys[1].TableSchema.TableKind == TGSPTableKind.tkPropTable)
                {
                    // With a null first hop and more hops, the second key's target decides: a
                    // property table gives its own class, and anything else counts as an aggregate
                    // master nest.
                    Result = TGSPRefPathType.rptPropTableMasterNest;
                }
                else
                {
                    Result = TGSPRefPathType.rptAggregateMasterNest;
                }
            }
            else if (ARefInfo.ForeignKeyCount == 0)
            {
                // Another non-nested table reached directly, without any foreign key.
                Result = TGSPRefPathType.rptOtherTable;
            }
            else if (ARefInfo.ForeignKeys[0] != null)
            {
                // For non-nested targets, a real first key is classified by its Aggregate flag.
                if (ARefInfo.ForeignKeys[0].Aggregate)
                {
                    Result = TGSPRefPathType.rptAggregateMaster;
                }
                else
                {
                    Result = TGSPRefPathType.rptNotAggregateMaster;
                }
            }
            else if (ARefInfo.ForeignKeyCount == 1)
            {
                // A lone null hop, which is how a property table or a nested table's parent is
                // entered, is treated as an aggregate master.
                Result = TGSPRefPathType.rptAggregateMaster;
            }
            else if (ARefInfo.ForeignKeys[1].TableSchema.TableKind == TGSPTableKind.tkPropTable)
            {
                // A null first hop followed by a key into a property table. Every other longer
                // chain falls through to aggregate master.
                Result = TGSPRefPathType.rptPropTableMaster;
            }
            else
            {
                Result = TGSPRefPathType.rptAggregateMaster;
            }
            return Result;
        }

        /// <summary>
        /// Tables in this schema's database are recorded by FullName alone. Others get a database
        /// prefix: table "sys:Dept" in database "Main" is recorded as "Main.sys:Dept". Both a null
        /// Database here and a null database on the argument lead to a null dereference when the
        /// names differ.
        /// </summary>
        public void AnalyzeRefTable_DoAddRefName(TGSPTableSchema ATableSchema)
        {

            if (ATableSchema.Database == this.Database)
            {
                RefTableNames.Add(ATableSchema.FullName);
            }
            else
            {
                string RefName = string.Format("{0}.{1}", ATableSchema.Database.Name, ATableSchema.FullName);
                RefTableNames.Add(RefName);
            }
        }

        /// <summary>
        /// 分析编译引用表列表
        /// </summary>
        /// <param name="AParser"></param>
        public void AnalyzeRefTable(TGSPParser AParser)
        {
            // Records the tables that a compiled expression reads, other than this table. A null
            // parser is allowed and records nothing.
            if (AParser == null)
            {
                return;
            }

            for (int varIndex = 0; varIndex < AParser.VarCount; varIndex++)
            {
                TGSPRefVarInfo VarInfo = AParser.VarInfos[varIndex];
                // Variables on this table add nothing here, although their condition macros are
                // still followed below.
                if (VarInfo.TableSchema != this)
                {
                    // Nested tables are not recorded by their own name. They are still reached
                    // through the master tables of their foreign keys.
                    if (VarInfo.TableSchema.TableKind != TGSPTableKind.tkNestedTable)
                    {
                        AnalyzeRefTable_DoAddRefName(VarInfo.TableSchema);
                    }
                    // Each real foreign key along the path adds its master table. Null hops, such
                    // as a nested table's parent link or a property table, are skipped.
                    for (int I = 0; I < VarInfo.ForeignKeyCount; I++)
                    {
                        if (VarInfo.ForeignKeys[I] != null)
                        {
                            AnalyzeRefTable_DoAddRefName((TGSPTableSchema)(object)VarInfo.ForeignKeys[I].MasterTableSchema);
                        }
                    }
                }
                // The condition macro's parser is analysed by the table that owns the variable.
                // Its references are therefore added to that table's RefTableNames, which is this
                // table only when the variable is local.
                if (VarInfo.RefVarType() == TGSPRefVarType.rvtConditionMacro)
                {
                    VarInfo.TableSchema.AnalyzeRefTable(((TGSPRefConditionMacroInfo)VarInfo).MacroDef.ConditionParser);
                }
            }
        }

        /// <summary>
        /// A null source is ignored. Any other source must be a TGSPTableSchema, because the cast
        /// is unchecked and throws otherwise.
        /// </summary>
        public void Assign(IGSPTableSchema ASource)
        {
            if (ASource == null)
            {
                return;
            }
            Assign((TGSPTableSchema)((object)ASource));
        }

        /// <summary>
        /// Copies the source by serialising it to an in-memory stream and reading it back into this
        /// schema, so no object is shared with the source.
        /// </summary>
        public void Assign(TGSPTableSchema ASource)
        {
            CheckCanModify();
            using (StreamReaderWriter Reader = new StreamReaderWriter(new TGSPMemoryStream()))
            {
                // The source is written out before Clear runs. That order keeps Assign(this)
                // working, since clearing first would erase the data being copied.
                BRITETIXModelStreamBuilder.Write(Reader, ASource);
                Reader.Position = 0;
                // Clear removes the fields, macros, constants and rules before reading. Properties
                // such as names and flags are overwritten by whatever the stream builder reads.
                Clear();
                BRITETIXModelStreamBuilder.Read(Reader, this);
            }
            OnSchemaChanged();
        }

        /// <summary>
        /// Parses an expression for a field or the table, checks which kinds of variables it may
        /// use, records the tables it references, and returns the parser only if its result type
        /// can be assigned to AAcceptDataType. AExpr may be rewritten in place.
        /// </summary>
        public void AssignParser(ref string AExpr, TGSPDataType AAcceptDataType, TGSPFieldSchema AFieldSchema, Boolean AIsStaticExpr, ref TGSPParser AParser, bool AEvalOnRecord = true)
        {
            TGSPParser Parser = null;
            try
            {
                // A blank or whitespace-only expression creates no parser, and AParser ends as
                // null. A null AExpr throws inside the try block and is reported like any other
                // parse failure.
                if (!string.IsNullOrEmpty(AExpr.Trim()))
                {
                    Parser = TGSPParserFactory.CreateParser(AExpr, AIsStaticExpr, false, this, null);
                    if (Parser != null)
                    {
                        // If TransNullConst returns a non-empty rewritten expression, it replaces
                        // AExpr and is parsed again. The parser that is kept therefore matches the
                        // text stored back into the caller's variable.
                        string NewExpr = Parser.TransNullConst();
                        if (!string.IsNullOrEmpty(NewExpr))
                        {
                            AExpr = NewExpr;
                            Parser = null;
                            Parser = TGSPParserFactory.CreateParser(AExpr, AIsStaticExpr, false, this, null);
                        }
                    }
                    // The variable-kind check and reference analysis run on the final parser, so
                    // referenced tables are recorded even if the type check below then fails.
                    BRITETIXTableSchemaUtils.CheckAllowVarKinds(Parser, this, this, AEvalOnRecord, AEvalOnRecord, AIsStaticExpr, true);
                    AnalyzeRefTable(Parser);
                }
                // AParser is cleared only after parsing succeeds, and set only when the result
                // type is assignable. A failed type check therefore leaves the caller without a
                // parser.
                AParser = null;
                if (Parser != null)
                {
                    if (!BRITETIXHelper.CanAssignTo(Parser.ResultDataType, AAcceptDataType))
                    {
                        BRITETIXException.BRITETIXError("表达式结果数据类型非法", 13);
                    }
                    AParser = Parser;
                }
            }
            catch (Exception E)
            {
                // Errors are attributed to the field when one is given, and to the table
                // otherwise. In both cases the original exception is kept as the inner exception.
                if (AFieldSchema != null)
                {
                    BRITETIXException.BRITETIXFieldSchemaError(E.Message, AFieldSchema, -1, E);
                }
                else
                {
                    BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
                }
            }
        }

        /// <summary>
        /// 分配条件表达式解析实例
        /// </summary>
        /// <param name="AExpr">条件</param>
        /// <param name="AParser">解析实例</param>
        /// <param name="AIsStaticExpr"></param>
        /// <param name="AParamTableSchema"></param>
        public void AssignConditionParser(ref string AExpr, ref TGSPParser AParser, Boolean AIsStaticExpr, TGSPTableSchema AParamTableSchema)
        {
            // Unlike AssignParser, this method has no try block, so parse and check failures reach
            // the caller unwrapped. A blank but non-empty expression is also passed on to the
            // filter parser.
            AParser = null;
            if (!(string.IsNullOrEmpty(AExpr)))
            {
                AParser = TGSPParserFactory.CreateFilterParser(AExpr, AIsStaticExpr, false, this, AParamTableSchema);

                BRITETIXTableSchemaUtils.CheckAllowVarKinds(AParser, this, AParamTableSchema, true, true, AIsStaticExpr, true);


                AnalyzeRefTable(AParser);

                //表达式中动态值替换为null
                string NullExpression = AParser.TransNullConst();
                // When dynamic values are replaced with null, only AExpr is updated. The returned
                // parser stays the one built from the original text.
                if (!string.IsNullOrEmpty(NullExpression))
                {
                    AExpr = NullExpression;
                }
            }
        }

        /// <summary>
        /// 构造计算字段图
        /// </summary>
        /// <param name="AGraph"></param>
        public void BuildCalcFieldSchemaGraph(TGSPCalcFieldSchemaGraph AGraph)
        {
            // Delegates to every field in list order, and each field adds its own dependencies to
            // the shared graph.
            for (int I = 0; I < FFieldSchemas.Count; I++)
            {
                FieldSchemas[I].BuildCalcFieldSchemaGraph(AGraph);
            }
        }

        /// <summary>
        /// 检查结构是否可修改
        /// </summary>
        public void CheckCanModify()
        {
            // Every design-time setter and structural operation calls this check first. In load or
            // runtime mode it reports an error, so a compiled schema can only change after the
            // Mode setter has moved it back to design.
            if (FMode != TGSPMode.gmDesign)
            {
                BRITETIXException.BRITETIXTableSchemaError("当前操作只能在设计期执行", this, 45, null);
            }
        }

        /// <summary>
        /// 检查是否引起与表常量冲突
        /// </summary>
        /// <param name="ACode"></param>
        /// <param name="AErrMsg"></param>
        /// <param name="AErrCode"></param>
        /// <param name="AIncludeTableConst"></param>
        public void CheckConflictWithConst(string ACode, string AErrMsg, int AErrCode, Boolean AIncludeTableConst)
        {
            // AErrMsg must be a format string with a {0} placeholder, which receives ACode. Table
            // constants are checked only when AIncludeTableConst is true. Database and model
            // constants are always checked, provided the table has a database.
            if (AIncludeTableConst && FConstDefs.IndexOf(ACode) != -1)
            {
                BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(AErrMsg, ACode), this, AErrCode);
            }
            // Without a database only the table-level check can run, so a schema that has no
            // database is never checked against model constants.
            TGSPDatabase ADatabase = Database;
            if (ADatabase != null)
            {
                if (ADatabase.ConstDefs.IndexOf(ACode) != -1)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(AErrMsg, ACode), this, AErrCode);
                }
                if (ADatabase.Model.ConstDefs.IndexOf(ACode) != -1)
                {
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(AErrMsg, ACode), this, AErrCode);
                }
            }
        }

        /// <summary>
        /// 检查表达式是否合法
        /// </summary>
        /// <param name="AExpr"></param>
        /// <param name="AResultDataType"></param>
        /// <returns></returns>
        public Boolean CheckExpr(string AExpr, TGSPDataType AResultDataType)
        {
            // Returns false for a blank expression, for any failure during parsing or checking,
            // and for a result type that cannot be assigned. A null AExpr throws here, before the
            // try block.
            Boolean Result = false;
            if (string.IsNullOrEmpty(AExpr.Trim()))
            {
                return Result;
            }
            try
            {
                // Parsed as a static expression, and every check flag is passed as true.
                TGSPParser Parser = TGSPParserFactory.CreateParser(AExpr, true, false, this, null);
                BRITETIXTableSchemaUtils.CheckAllowVarKinds(Parser, this, this, true, true, true, true);
                Result = BRITETIXHelper.CanAssignTo(Parser.ResultDataType, AResultDataType);
            }
            catch
            {
            }
            return Result;
        }

        /// <summary>
        /// 根据表达式获取数据类型。
        /// 主要用于创建计算或公式字段。
        /// </summary>
        /// <param name="AExpr"></param>
        /// <returns></returns>
        public TGSPDataType AnalyzeDataType(string AExpr)
        {
            // Reports an error for a blank expression. The data type comes from the parse tree's
            // root node, and no variable-kind check is made, unlike CheckExpr.
            TGSPDataType Result;
            string Expr = AExpr.Trim();
            if (string.IsNullOrEmpty(Expr))
            {
                BRITETIXException.BRITETIXError("无效表达式，表达式不能为空", -1);
            }
            TGSPParser Parser = TGSPParserFactory.CreateParser(Expr, true, false, this, null);
            Result = BRITETIXHelper.TransDataType(Parser.Root.DataType);
            return Result;
        }

        /// <summary>
        /// Called first inside Compile's try block. The base version checks nothing, so a derived
        /// schema can override it to reject foreign keys before anything is compiled.
        /// </summary>
        protected virtual void CheckForeignKey()
        {
        }

        /// <summary>
        /// Requires exactly one field of kind fkPrimaryKey and caches it in FPKSchema.
        /// </summary>
        protected virtual void CheckPrimaryKey()
        {
            // Cleared before the scan so that no reference from an earlier PreCompile survives if
            // the fields have changed.
            FPKSchema = null;
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                if (FieldSchemas[I].FieldKind == TGSPFieldKind.fkPrimaryKey)
                {
                    if (FPKSchema == null)
                    {
                        FPKSchema = FieldSchemas[I];
                    }
                    else
                    {
                        // On finding a second primary key, the cache is emptied before reporting,
                        // so no half-valid key is left behind.
                        FPKSchema = null;
                        BRITETIXException.BRITETIXTableSchemaError("主键字段只能有一个", this, 5008, null);
                    }
                }
            }
            // Also reached when the schema has no fields at all.
            if (FPKSchema == null)
            {
                BRITETIXException.BRITETIXTableSchemaError("未定义主键", this, 5043, null);
            }
        }

        /// <summary>
        /// 清空结构
        /// </summary>
        public void Clear()
        {
            // Empties fields, custom macros, constants and all five rule sets. It does not touch
            // names, flags, the key-value macro definition, extended properties or derived lists.
            CheckCanModify();
            FieldSchemas.Clear();
            CustomMacroDefs.Clear();
            ConstDefs.Clear();
            InsertRuleDefs.Clear();
            DeleteRuleDefs.Clear();
            MoveRuleDefs.Clear();
            ModifyRuleDefs.Clear();
            ReadonlyRuleDefs.Clear();
        }

        /// <summary>
        /// 清除编译产生的数据
        /// </summary>
        public void ClearCompileData()
        {
            // Undoes what Compile and PreCompile cached: the primary-key reference, key-value and
            // custom macro compile data, friend infos, and each field's compile data. The index
            // and foreign-key lists stay until the next PreCompile clears them.
            FPKSchema = null;
            KeyValueMacroDef.ClearCompileData();
            CustomMacroDefs.ClearCompileData();
            FKeyValueMacroFriendInfos = null;
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].ClearCompileData();
            }
        }

        /// <summary>
        /// 构建默认值表达式的字段索引列表
        /// </summary>
        public void Compile_BuildDefaultExprFields()
        {
            // Rebuilt from scratch on each compile. For example, if only the fields at positions 1
            // and 4 have a DefaultExprParser, the list becomes [1, 4].
            FDefaultExprFields.Clear();
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                if (FieldSchemas[I].DefaultExprParser != null)
                {
                    FDefaultExprFields.Add(I);
                }
            }
        }

        /// <summary>
        /// 构建替换动态的相关的字段列表
        /// </summary>
        public void Compile_BuildTransParserFields()
        {
            // Collects fields whose expression uses a condition macro that takes parameters.
            // Fields without a parser are skipped.
            FTransParserFields.Clear();

            foreach (TGSPFieldSchema FieldSchema in FFieldSchemas)
            {
                TGSPParser Parser = FieldSchema.Parser;
                if (Parser == null)
                {
                    continue;
                }
                for (int I = 0; I < Parser.VarCount; I++)
                {
                    if (Parser.VarInfos[I] is TGSPRefConditionMacroInfo)
                    {
                        if (((TGSPRefConditionMacroInfo)Parser.VarInfos[I]).MacroDef.HasParam())
                        {
                            FTransParserFields.Add(FieldSchema);
                            // The break adds each field at most once, even if its expression uses
                            // several parameterised condition macros.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 建立键值宏友元表信息
        /// </summary>
        public void Compile_BuildKeyValueMacroFriendInfos()
        {
            // Nothing is built when no friend names are set, and FKeyValueMacroFriendInfos then
            // stays null.
            TStringDynArray Names = new TStringDynArray();
            if (string.IsNullOrEmpty(FKeyValueMacroFriendTableNames))
            {
                return;
            }
            // Requires that compile data was cleared since the previous build. A second Compile
            // without ClearCompileData in between would trip this assertion.
            BRITETIXDebug.Assert(FKeyValueMacroFriendInfos == null, "");
            FKeyValueMacroFriendInfos = new TGSPRefInfos();
            try
            {
                // "A;B" yields two names, and each is resolved relative to this table without
                // raising an error.
                Names.AddRange(BRITETIXHelper.ExtractDelimitedStrings(FKeyValueMacroFriendTableNames, ';'));
                for (int I = 0; I < Names.Count; I++)
                {
                    string TempName = Names[I];
                    TGSPRefInfo TempRefInfo = null;
                    if (!string.IsNullOrEmpty(TempName))
                    {
                        TempRefInfo = GetRefPath(TempName, false, false);
                    }
                    // A blank name, an unresolvable name, or a name that resolves back to this
                    // table is reported as an illegal friend table.
                    if ((TempRefInfo == null) || (TempRefInfo.TableSchema == this))
                    {
                        BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(
                          "共享键值宏表[{0}]非法", TempName), this, 5053);
                    }
                    else if (string.IsNullOrEmpty(TempRefInfo.TableSchema.FKeyValueMacroDef.CodeFieldName))
                    {
                        BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format(
                          "表[{0}]没有定义键值宏", TempRefInfo.TableSchema.FullName), this, 5054);
                    }
                    // The resolved friend is also recorded in FRefTableNames using the text as
                    // written, not normalised by database the way AnalyzeRefTable_DoAddRefName
                    // does it.
                    FKeyValueMacroFriendInfos.Add(TempRefInfo);
                    if (!string.IsNullOrEmpty(TempName))
                    {
                        FRefTableNames.Add(TempName);
                    }
                }
            }
            catch
            {
                // On any failure the partly built list is dropped before the exception is
                // rethrown, so the assertion above holds on the next attempt.
                FKeyValueMacroFriendInfos = null;
                throw;
            }
        }

        /// <summary>
        /// Runs when the schema leaves design mode. It assumes PreCompile has already filled the
        /// foreign-key lists and primary key, because this method does not call it.
        /// </summary>
        public void Compile()
        {
            //判断是否有字段
            if (FieldSchemas.Count == 0)
            {
                // This check sits outside the try block, so a schema with no fields reports the
                // error without running ClearCompileData.
                BRITETIXException.BRITETIXTableSchemaError("字段未定义", this, 5041, null);
            }
            // Steps run in a fixed order: constants and extended properties first, then fields,
            // then macros and rules. The derived lists that read field parsers come after
            // FieldSchemas.Compile, and the record layout comes last.
            try
            {
                //检查外主键
                this.CheckForeignKey();
                // 编译常量
                ConstDefs.Compile();

                // 编译属性
                this.ExtPropDefs.Compile();
                FieldSchemas.Compile();
                CompileKeyValueMacroDef();
                CompileCustomMacroDefs();
                CompileInsertRuleDefs();
                CompileDeleteRuleDefs();
                CompileMoveRuleDefs();
                CompileModifyRuleDefs();
                CompileReadonlyRuleDefs();

                // 构建默认值表达式的字段索引列表
                Compile_BuildDefaultExprFields();

                // 建立键值宏友元表信息
                Compile_BuildKeyValueMacroFriendInfos();
                // 构建替换动态的相关的字段列表
                Compile_BuildTransParserFields();

                // Runs after everything else so that record offsets are computed from fields that
                // are already compiled.
                InitFieldClassInfo();
            }
            catch
            {
                // Any failure discards all compile results before the exception is rethrown, so
                // the schema is never left half compiled.
                ClearCompileData();
                throw;
            }
        }

        /// <summary>
        /// Links each read-only rule to the fields it affects. The rule's field-constraint parser
        /// is evaluated once per field, with that field as input.
        /// </summary>
        protected void CompileReadonlyRuleDefs()
        {
            ReadonlyRuleDefs.Compile();
            for (int I = 0; I < ReadonlyRuleDefs.Count; I++)
            {
                TGSPReadonlyRuleDef ADef = ReadonlyRuleDefs[I] as TGSPReadonlyRuleDef;
                TGSPFieldConstraintParser Parser = ADef.FieldConstraintParser;
                if (Parser != null)
                {
                    for (int index = 0; index < FieldSchemas.Count; index++)
                    {
                        Parser.Evaluate(FieldSchemas[index]);
                        IGEPData data = Parser.ResultData;
                        // A field is linked only when the result is valid, non-null and true. An
                        // invalid or null result counts as "does not apply".
                        if (!data.IsInvalid && !data.IsNull && data.AsBoolean)
                        {
                            BRITETIXHelper.AppendIntegerArray<TGSPReadonlyRuleDef>(ADef, FieldSchemas[index].AffectReadonlyRules, true);
                        }
                    }
                }
                else
                {
                    // A rule without a field constraint applies to every field of the table.
                    for (int index = 0; index < FieldSchemas.Count; index++)
                    {
                        BRITETIXHelper.AppendIntegerArray<TGSPReadonlyRuleDef>(ADef, FieldSchemas[index].FAffectReadonlyRules, true);
                    }
                }
            }
        }

        protected void CompileCustomMacroDefs()
        {
            CustomMacroDefs.Compile();
        }

        protected void CompileKeyValueMacroDef()
        {
            KeyValueMacroDef.Compile();
        }

        protected void CompileConstDefs()
        {
            ConstDefs.Compile();
        }

        protected void CompileDeleteRuleDefs()
        {
            DeleteRuleDefs.Compile();
        }

        /// <summary>
        /// Collects, for every insert rule, the foreign keys through which its field references
        /// reach other tables. Each rule is expected to carry a parser once InsertRuleDefs.Compile
        /// has run.
        /// </summary>
        protected void CompileInsertRuleDefs()
        {
            InsertRuleDefs.Compile();
            FInsertRulesRefForeignKeyFields.Clear();
            for (int I = 0; I < InsertRuleDefs.Count; I++)
            {
                // The list is rebuilt on each compile because it is cleared above.
                TGSPParser Parser = InsertRuleDefs.FList[I].Parser;

                for (int J = 0; J < Parser.VarCount; J++)
                {
                    TGSPRefVarInfo VarInfo = Parser.VarInfos[J];
                    // Only field references whose first hop is a real foreign key count.
                    // ForeignKeys[0] is the key on this table where the path starts, and its field
                    // Index is what gets stored.
                    if (VarInfo.RefVarType() == TGSPRefVarType.rvtField && VarInfo.ForeignKeyCount > 0
                        && VarInfo.ForeignKeys[0] != null)
                    {
                        BRITETIXHelper.AppendIntegerArray<int>(VarInfo.ForeignKeys[0].Index, FInsertRulesRefForeignKeyFields, true);
                    }
                }
            }
        }

        /// <summary>
        /// Every variable in a simple modify constraint is cast to a field reference and asserted
        /// to belong to this table. The rule is then linked to each field it reads.
        /// </summary>
        protected void CompileModifyRuleDefs()
        {
            ModifyRuleDefs.Compile();
            foreach (TGSPModifyRuleDef DefEntry in ModifyRuleDefs.SimpleConstraints)
            {
                for (int I = 0; I < DefEntry.Parser.VarCount; I++)
                {
                    TGSPRefFieldInfo RefFieldInfo = (TGSPRefFieldInfo)DefEntry.Parser.VarInfos[I];
                    BRITETIXDebug.Assert(RefFieldInfo.TableSchema == this, "");
                    BRITETIXHelper.AppendIntegerArray<TGSPModifyRuleDef>(DefEntry, RefFieldInfo.FieldSchema.FAffectModifyRules, true);
                }
            }
        }

        protected void CompileMoveRuleDefs()
        {
            MoveRuleDefs.Compile();
        }

        /// <summary>
        /// Splits a path on '.' and sets the delimiter so callers can rejoin it with string.Join.
        /// For example, "Main.~Dept.Name" gives ["Main", "~Dept", "Name"]. An empty segment, as in
        /// "a..b", is reported as an illegal path.
        /// </summary>
        public TStringDynArray CreateRefNameList(string ARefPath)
        {
            TStringDynArray Result = new TStringDynArray();

            int I;
            List<string> Strs = BRITETIXHelper.ExtractDelimitedStrings(ARefPath, '.');
            Result.Delimiter = ".";
            for (I = 0; I < Strs.Count; I++)
            {
                Result.Add(Strs[I]);
                if (string.IsNullOrEmpty(Result[I]))
                {
                    Result = null;
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(string.Format("代码[{0}]引用路径非法", ARefPath), this, 5039);
                }
            }
            return Result;
        }

        /// <summary>
        /// The base action for leaving design mode is a full Compile. Derived schemas can override
        /// it.
        /// </summary>
        protected virtual void DoDesignToLoad()
        {
            Compile();
        }

        /// <summary>
        /// 从外键引用路径中进行更名
        /// </summary>
        /// <param name="ASourceField"></param>
        /// <param name="ANewFieldName"></param>
        /// <param name="AVarInfo"></param>
        /// <param name="ARefPath"></param>
        /// <returns></returns>
        public Boolean DoTransRefPath_RenameField_DoTransForeignKeyField(TGSPFieldSchema ASourceField, string ANewFieldName, TGSPRefInfo AVarInfo, ref string ARefPath)
        {
            // Rewrites a path whose foreign-key step names the renamed field. Only foreign-key
            // fields can match, and only paths that the resolver mapped through at least one key.
            Boolean Result = false;
            // The substring test is a cheap filter. "~Dep" also matches inside "~Dept", so the
            // real decision is the field identity check further down.
            if (ASourceField.FieldKind != TGSPFieldKind.fkForeignKey || AVarInfo.ForeignKeyCount == 0 ||
              ARefPath.IndexOf('~' + ASourceField.FieldName) == -1)
            {
                return Result;
            }
            // A single-segment path such as "~Manager" names a key on this table directly.
            if (ARefPath.IndexOf('.') == -1)
            {
                if (FieldSchemas.FindObj(ARefPath.Substring(1).Trim()) == ASourceField)
                {
                    ARefPath = '~' + ANewFieldName;
                    Result = true;
                }
            }
            else
            {
                TGSPTableSchema CurrTableSchema;
                // LastDatabase is taken from the path's target table and is not updated during the
                // walk. Plain table names are always looked up there.
                TGSPDatabase LastDatabase = AVarInfo.TableSchema.Database;
                CurrTableSchema = this;
                Boolean IsNestTable = (AVarInfo.TableSchema.TableKind == TGSPTableKind.tkNestedTable);

                TStringDynArray RefNames = CreateRefNameList(ARefPath);
                int J, RefDBNameIndex, RefNameCount;
                // A leading database name is skipped, because only table and key segments move the
                // walk.
                if (OwnerIntf.IsValidDatabaseName(RefNames[0]))
                {
                    RefDBNameIndex = 1;
                }
                else
                {
                    RefDBNameIndex = 0;
                }
                RefNameCount = RefNames.Count - 1;
                // A path into a nested table ends with the owning field's name, compared
                // case-insensitively. That last segment is not a table or key, so it is left out
                // of the walk.
                if (IsNestTable && AVarInfo.TableSchema.OwnerFieldSchema.FieldName.ToLower().Equals(RefNames[RefNameCount].ToLower()))
                {
                    RefNameCount--;
                }
                for (J = RefDBNameIndex; J <= RefNameCount; J++)
                {
                    // A plain segment switches the current table by name. A '~' segment is a
                    // foreign key in the current table.
                    if (RefNames[J][0] != '~')
                    {
                        if (LastDatabase != null)
                        {
                            TGSPTable FindTableResult = LastDatabase.Tables.Find(RefNames[J]);
                            BRITETIXDebug.Assert(FindTableResult != null, "");
                            CurrTableSchema = FindTableResult.TableSchema;
                        }
                    }
                    else
                    {
                        // Every '~' segment must name a foreign-key field in the current table.
                        // After the identity check, the walk moves on to that key's master table.
                        TGSPFieldSchema Element = CurrTableSchema.FieldSchemas.FindObj(RefNames[J].Substring(1).Trim());
                        BRITETIXDebug.Assert(!(Element == null), "");
                        if (Element == ASourceField)
                        { /*向Code应用路径中填充字段*/
                            RefNames[J] = '~' + ANewFieldName;
                            Result = true;
                        }
                        // Renaming Manager to Boss in the path "~Dept.~Manager" replaces only the
                        // segment whose field is the renamed one. Dept's own key segment is left
                        // unchanged.
                        CurrTableSchema = ((TGSPForeignKeyFieldSchema)Element).MasterTableSchema;
                    }
                }
                // The path is rejoined only when something changed, so unchanged paths keep their
                // original spacing and case.
                if (Result)
                {
                    ARefPath = string.Join(RefNames.Delimiter, RefNames.ToArray());
                }
            }
            return Result;
        }

        /// <summary>
        /// 明细表代码中的字段更名
        /// </summary>
        /// <param name="ASourceField"></param>
        /// <param name="ANewFieldName"></param>
        /// <param name="AVarInfo"></param>
        /// <param name="ARefPath"></param>
        /// <returns></returns>
        public Boolean DoTransRefPath_RenameField_DoTransNestedField(TGSPFieldSchema ASourceField, string ANewFieldName, TGSPRefInfo AVarInfo, ref string ARefPath)
        {
            // Applies only when the renamed field is the nested-table field that owns the path's
            // target table, and the path is non-empty.
            Boolean Result = ASourceField.FieldKind == TGSPFieldKind.fkNestedTable && AVarInfo.TableSchema.TableKind == TGSPTableKind.tkNestedTable &&
              AVarInfo.TableSchema.OwnerFieldSchema == ASourceField && !string.IsNullOrEmpty(ARefPath);
            if (!Result)
            {
                return Result;
            }
            // Because a nested table is entered through its owner field, the owner field's name is
            // the final path segment. "Lines" becomes the new name, and "Orders.Lines" becomes
            // "Orders.NewLines".
            if (ARefPath.IndexOf('.') == -1)
            {
                ARefPath = ANewFieldName;
            }
            else
            {
                TStringDynArray RefNames = CreateRefNameList(ARefPath);
                RefNames[RefNames.Count - 1] = ANewFieldName;
                ARefPath = string.Join(RefNames.Delimiter, RefNames.ToArray());
            }
            return Result;
        }

        /// <summary>
        /// 引用路径中更名
        /// </summary>
        /// <param name="ASourceField"></param>
        /// <param name="ANewFieldName"></param>
        /// <param name="AVarInfo"></param>
        /// <param name="ARefPath"></param>
        /// <returns></returns>
        protected Boolean DoTransRefPath_RenameField(TGSPFieldSchema ASourceField, string ANewFieldName, TGSPRefInfo AVarInfo, ref string ARefPath)
        {
            // The nested-field rewrite is tried only when the foreign-key rewrite made no change,
            // because of the short-circuit "or".
            Boolean Result = DoTransRefPath_RenameField_DoTransForeignKeyField(ASourceField, ANewFieldName, AVarInfo, ref ARefPath) ||
              DoTransRefPath_RenameField_DoTransNestedField(ASourceField, ANewFieldName, AVarInfo, ref ARefPath);
            return Result;
        }

        /// <summary>
        /// 替换：代码中的表重命名操作
        /// </summary>
        /// <param name="ASourceTable">源表名</param>
        /// <param name="ANewFullName"></param>
        /// <param name="AVarInfo"></param>
        /// <param name="ARefPath"></param>
        /// <returns></returns>
        protected Boolean DoTransRefPath_RenameTable(TGSPTableSchema ASourceTable, string ANewFullName, TGSPRefInfo AVarInfo, ref string ARefPath)
        {
            // Rewrites the first plain segment of a path that resolves to the renamed table. The
            // rest of the path is kept.
            Boolean Result = false;
            // The substring test on the old FullName filters paths cheaply. The table identity
            // comparison below makes the real decision, so Rename must run this before changing
            // its own name.
            if (string.IsNullOrEmpty(ARefPath) || ARefPath.IndexOf(ASourceTable.FullName) == -1)
            {
                return Result;
            }
            if (ARefPath.IndexOf('.') == -1)
            {
                // A lone name that is not a foreign key is replaced only if the resolver mapped it
                // to the renamed table.
                if (AVarInfo.TableSchema == ASourceTable && ARefPath[0] != '~')
                {
                    ARefPath = ANewFullName;
                    Result = true;
                }
            }
            else
            {
                TStringDynArray RefNames;
                TGSPTableSchema CurrTableSchema;
                TGSPDatabase LastDatabase = AVarInfo.TableSchema.Database;
                CurrTableSchema = this;

                RefNames = CreateRefNameList(ARefPath);
                int J, RefDBNameIndex, RefNameCount;
                if (OwnerIntf.IsValidDatabaseName(RefNames[0]))
                {
                    RefDBNameIndex = 1;
                }
                else
                {
                    RefDBNameIndex = 0;
                }
                // 填充值：RefName
                RefNameCount = RefNames.Count - 1;
                TGSPTableSchema ParentTableSchema = AVarInfo.TableSchema; //父表结构
                // As with field renames, the trailing owner-field segment of a nested-table path
                // is excluded from the walk.
                if (ParentTableSchema.TableKind == TGSPTableKind.tkNestedTable
                    && ParentTableSchema.OwnerFieldSchema.FieldName.ToLower().Equals(RefNames[RefNameCount].ToLower()))
                {
                    RefNameCount--;
                }
                for (J = RefDBNameIndex; J <= RefNameCount; J++)
                {
                    if (RefNames[J][0] != '~')
                    {
                        // Without a database, plain table segments cannot be looked up, so they
                        // are skipped and the current table does not change.
                        if (LastDatabase == null)
                        {
                            continue;
                        }
                        TGSPTable FindTableResult = LastDatabase.Tables.Find(RefNames[J]);
                        BRITETIXDebug.Assert(FindTableResult != null, "");
                        CurrTableSchema = FindTableResult.TableSchema;
                        // The loop stops at the first match, so only the first occurrence of the
                        // table in a path is rewritten.
                        if (CurrTableSchema == ASourceTable)
                        {
                            RefNames[J] = ANewFullName;
                            Result = true;
                            break;
                        }
                    }
                    else
                    { //如果是外键取出外键表
                        // Foreign-key segments only move the walk to the master table. They are
                        // never renamed here.
                        TGSPFieldSchema Element = CurrTableSchema.FieldSchemas.FindObj(RefNames[J].Substring(1).Trim());
                        BRITETIXDebug.Assert(!(Element == null), "");
                        CurrTableSchema = ((TGSPForeignKeyFieldSchema)Element).MasterTableSchema;
                    }
                }
                if (Result)
                {
                    ARefPath = string.Join(RefNames.Delimiter, RefNames.ToArray());
                }
            }
            return Result;
        }

        /// <summary>
        /// Resolves the name with GetRefPath, which is called with its default of raising an error
        /// when the name cannot be resolved. The rewrite then runs on the resolved path.
        /// </summary>
        public Boolean DoTransTableName_RenameField(TGSPFieldSchema ASourceField, string ANewFieldName, ref string ATableName)
        {
            Boolean Result;
            TGSPRefInfo RefInfo = GetRefPath(ATableName, false);
            Result = DoTransRefPath_RenameField(ASourceField, ANewFieldName, RefInfo, ref ATableName);
            return Result;
        }

        /// <summary>
        /// The table-rename counterpart of DoTransTableName_RenameField. It resolves the name the
        /// same way, raising an error on failure.
        /// </summary>
        public Boolean DoTransTableName_RenameTable(TGSPTableSchema ASourceTable, string ANewFullName, ref string ATableName)
        {
            Boolean Result;
            TGSPRefInfo RefInfo = GetRefPath(ATableName, false);
            Result = DoTransRefPath_RenameTable(ASourceTable, ANewFullName, RefInfo, ref ATableName);
            return Result;
        }

        /// <summary>
        /// 查找字段
        /// </summary>
        /// <param name="AFieldName"></param>
        /// <returns></returns>
        public IGSPFieldSchema FindFieldSchema(string AFieldName)
        {
            // A plain name is looked up in this table. A dotted name walks foreign keys: in
            // "~Dept.~Manager.Name", each leading '~' step moves to that key's master table, and
            // the last segment is looked up there.
            IGSPFieldSchema Result;
            if (AFieldName.IndexOf('.') == -1)
            {
                Result = FFieldSchemas.Find(AFieldName);
            }
            else
            {
                Result = null;
                TStringDynArray RefNames = new TStringDynArray();
                RefNames.AddRange(BRITETIXHelper.ExtractDelimitedStrings(AFieldName, '.'));
                int I;
                TGSPTableSchema CurrTableSchema = this;
                for (I = 0; I < RefNames.Count; I++)
                { //对每一个名字进行验证
                    // The walk stops at the first segment without a leading '~'. Any later plain
                    // segments are ignored except the last one.
                    if (string.IsNullOrEmpty(RefNames[I]) || RefNames[I][0] != '~')
                    {
                        break;
                    }
                    // If a foreign-key segment does not exist, the lookup returns null rather than
                    // reporting an error.
                    TGSPFieldSchema Field = CurrTableSchema.FieldSchemas.FindObj(RefNames[I].Substring(1));
                    if (Field == null) //字段验证不通过
                    {
                        return null;
                    }
                    BRITETIXDebug.Assert(Field.FieldKind == TGSPFieldKind.fkForeignKey, "");
                    CurrTableSchema = (TGSPTableSchema)(((IGSPForeignKeyFieldSchema)Field).MasterTableSchema as TGSPTableSchema);
                }
                // The final lookup uses the last segment as written, including any leading '~'.
                Result = CurrTableSchema.FieldSchemas.FindObj(RefNames[(RefNames.Count - 1)]);
            }
            return Result;
        }

        /// <summary>
        /// 查找外键
        /// </summary>
        /// <param name="AMasterTableName"></param>
        /// <returns></returns>
        public IGSPForeignKeyFieldSchema FindForeignKey(string AMasterTableName)
        {
            // Resolves the name the way QueryTableSchema does, then returns the first foreign key
            // in field order that targets that table. It returns null if the name does not resolve
            // or no key matches.
            IGSPForeignKeyFieldSchema Result = null;
            TGSPTableSchema tableSchema = this.QueryTableSchema(AMasterTableName);
            if (tableSchema == null)
            {
                return Result;
            }

            // Scans FieldSchemas rather than ForeignKeyFields, so it also works in design mode
            // before PreCompile has run.
            foreach (TGSPFieldSchema item in this.FieldSchemas)
            {
                if ((item.FieldKind == TGSPFieldKind.fkForeignKey) && ((item as TGSPForeignKeyFieldSchema).MasterTableSchema == tableSchema))
                {
                    Result = (IGSPForeignKeyFieldSchema)item;
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// 取得当前结构中主键
        /// </summary>
        /// <returns></returns>
        public TGSPFieldSchema GetPrimaryKeyFieldSchema()
        {
            // Outside design mode it trusts the value cached by CheckPrimaryKey. In design mode it
            // scans the fields and returns the first primary key, or null.
            TGSPFieldSchema Result;
            if (FMode != TGSPMode.gmDesign)
            {
                Result = FPKSchema;
            }
            else
            {
                foreach (TGSPFieldSchema item in FieldSchemas)
                {
                    if (item.FieldKind == TGSPFieldKind.fkPrimaryKey)
                    {
                        Result = item;
                        return Result;
                    }
                }
                Result = null;
            }
            return Result;
        }

        /// <summary>
        /// 初始化字段类别引用路径信息
        /// </summary>
        public void InitFieldClassInfo()
        {
            // Lays out one record. Each field's data starts where the previous field's data ended,
            // and the running total becomes RecordDataSize.
            FRecordDataSize = 0;
            foreach (TGSPFieldSchema Info in FieldSchemas)
            {
                Info.InitFieldClassInfo();
                // If the three fields' data kinds are worth 8, 4 and 12, their offsets are 0, 8
                // and 12, and RecordDataSize ends at 24.
                Info.DataOffset = FRecordDataSize;
                FRecordDataSize += (int)(BRITETIXFieldHelper.DataKindOf(Info));
                if (Info.FieldKind == TGSPFieldKind.fkExpr)
                {
                    // For a formula field that ends at byte 24, ExprOffset is 20, which is the
                    // last four bytes of that field's space.
                    Info.ExprOffset = FRecordDataSize - 4;//4表示type类型
                }
            }
        }

        /// <summary>
        /// Asks whether this table is a direct master of the named table by checking the relation
        /// from the detail side. An unknown name gives false.
        /// </summary>
        public Boolean IsDirectDetailTable(string ADetailTableName)
        {
            Boolean Result;
            TGSPTableSchema DetailTableSchema = QueryTableSchema(ADetailTableName);
            if (DetailTableSchema == null)
            {
                Result = false;
            }
            else
            {
                Result = DetailTableSchema.IsDirectMasterTable(this);
            }
            return Result;
        }

        /// <summary>
        /// An empty or unresolvable name gives false and does not report an error.
        /// </summary>
        public Boolean IsDirectMasterTable(string AMasterTableName)
        {
            Boolean Result;
            if (string.IsNullOrEmpty(AMasterTableName))
            {
                Result = false;
            }
            else
            {
                TGSPTableSchema MasterTableSchema = QueryTableSchema(AMasterTableName);
                if (MasterTableSchema == null)
                {
                    Result = false;
                }
                else
                {
                    Result = IsDirectMasterTable(MasterTableSchema);
                }
            }
            return Result;
        }

        /// <summary>
        /// 判断当前表是指定表的直接主表吗？包括父表， 带属性的表的原表
        /// </summary>
        /// <param name="AMasterTableSchema"> 主表</param>
        /// <returns>如果是直接的主表返回true </returns>
        public Boolean IsDirectMasterTable(TGSPTableSchema AMasterTableSchema)
        {
            // True when AMasterTableSchema is reached from this table in one step, either as the
            // parent of this nested table or as the target of one of its foreign keys.
            Boolean Result;
            // A nested table's parent counts as a direct master even though no foreign-key field
            // exists for that link.
            if (this.TableKind == TGSPTableKind.tkNestedTable
                && this.OwnerFieldSchema.TableSchema == AMasterTableSchema)
            {   //明细表的父键
                Result = true;
            }
            else
            {
                // Uses the list built by PreCompile, so before PreCompile only the nested-parent
                // case can give true.
                for (int I = 0; I < FForeignKeyFields.Count; I++)
                {
                    if (ForeignKeyFields[I].MasterTableSchema == AMasterTableSchema)
                    {
                        Result = true;
                        return Result;
                    }
                }
                Result = false;
            }
            return Result;
        }

        /// <summary>
        /// 判断当前表是指定表的直接主表吗
        /// </summary>
        /// <param name="AMasterTableName"></param>
        /// <returns></returns>
        public Boolean IsMasterTable(string AMasterTableName)
        {
            // Checks membership in the assigned master list, which can be wider than the direct
            // foreign keys checked by IsDirectMasterTable. A missing list or an empty name gives
            // false.
            Boolean Result;
            if (string.IsNullOrEmpty(AMasterTableName) || FMasterTableSchemas == null)
            {
                Result = false;
            }
            else
            {
                TGSPTableSchema MasterTableSchema = QueryTableSchema(AMasterTableName);
                if (MasterTableSchema == null)
                {
                    Result = false;
                }
                else
                {
                    Result = (FMasterTableSchemas.IndexOf(MasterTableSchema) != -1);
                }
            }
            return Result;
        }

        /// <summary>
        /// 判断当前表是指定表的直接主表吗
        /// </summary>
        /// <param name="AMasterTableSchema"></param>
        /// <returns></returns>
        public Boolean IsMasterTable(TGSPTableSchema AMasterTableSchema)
        {
            // Same membership test as the name overload, without the name lookup.
            Boolean Result;
            if (FMasterTableSchemas == null)
            {
                Result = false;
            }
            else
            {
                Result = (FMasterTableSchemas.IndexOf(AMasterTableSchema) != -1);
            }
            return Result;
        }

        /// <summary>
        /// Delegates to every field in list order.
        /// </summary>
        public void MarkOriginFieldName()
        {
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].MarkOriginFieldName();
            }
        }

        public void ClearOriginFieldName()
        {
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].ClearOriginFieldName();
            }
        }

        /// <summary>
        /// Propagates a custom macro rename to every field and every custom macro of this table.
        /// Each of them rewrites its own expressions.
        /// </summary>
        public virtual void OnRenameCustomMacro(TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].OnRenameCustomMacro(ASourceMacroDef, ANewCode);
            }
            for (int I = 0; I < FCustomMacroDefs.Count; I++)
            {
                FCustomMacroDefs[I].OnRenameCustomMacro(ASourceMacroDef, ANewCode);
            }
        }

        /// <summary>
        /// 关键[QT800003034] 表修改名称后友元表的相关引用也需要做出修改
        /// </summary>
        /// <param name="ASourceField"></param>
        /// <param name="ANewFieldName"></param>
        public void OnRenameField_DoTransFriendTableName(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            // Rewrites each friend table entry whose path steps through the renamed foreign-key
            // field.
            TStringDynArray Names = new TStringDynArray();
            if (string.IsNullOrEmpty(FKeyValueMacroFriendTableNames))
            {
                return;
            }
            Names.AddRange(BRITETIXHelper.ExtractDelimitedStrings(FKeyValueMacroFriendTableNames, ';'));
            //查找匹配的原字段
            int I;
            Boolean Changed = false;
            for (I = 0; I < Names.Count; I++)
            {
                string S = Names[I];
                // Each entry is resolved with an error raised on failure, so one unresolvable
                // friend name stops the whole rename.
                if (DoTransTableName_RenameField(ASourceField, ANewFieldName, ref S))
                {
                    Names[I] = S;
                    Changed = true;
                }
            }
            // The list is rejoined with ';' only when an entry changed. It is written to the field
            // directly, which bypasses the setter's mode check and trimming.
            if (Changed)
            {
                FKeyValueMacroFriendTableNames = string.Join(";", Names.ToArray());
            }
        }

        /// <summary>
        /// Field rename propagation runs in this order: fields, custom macros, friend table paths,
        /// and finally this table's own key-value macro settings.
        /// </summary>
        public virtual void OnRenameField(TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            int I = 0;

            for (; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].OnRenameField(ASourceField, ANewFieldName);
            }

            I = 0;
            for (; I < FCustomMacroDefs.Count; I++)
            {
                FCustomMacroDefs[I].OnRenameField(ASourceField, ANewFieldName);
            }

            // Friend paths are rewritten before the key-value macro names, but the two steps do
            // not depend on each other.
            OnRenameField_DoTransFriendTableName(ASourceField, ANewFieldName);

            // Key-value macro field names are compared case-insensitively and updated only when
            // the renamed field belongs to this table.
            if (ASourceField.TableSchema == this)
            {
                if (this.KeyValueMacroDef.CodeFieldName.ToLower().Equals(ASourceField.FieldName.ToLower()))
                {
                    this.KeyValueMacroDef.CodeFieldName = ANewFieldName;
                }

                if (this.KeyValueMacroDef.DescriptionFieldName.ToLower().Equals(ASourceField.FieldName.ToLower()))
                {
                    this.KeyValueMacroDef.DescriptionFieldName = ANewFieldName;
                }

                if (this.KeyValueMacroDef.ValueFieldName.ToLower().Equals(ASourceField.FieldName.ToLower()))
                {
                    this.KeyValueMacroDef.ValueFieldName = ANewFieldName;
                }
            }
        }

        /// <summary>
        /// 关键[QT800003034] 表修改名称后友元表的相关引用也需要做出修改
        /// </summary>
        /// <param name="ASourceTable"></param>
        /// <param name="ANewFullName"></param>
        public void OnRenameTable_DoTransFriendTableName(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            // The table-rename counterpart of the friend-list rewrite above. It has the same
            // split, resolve and rejoin steps, and also writes the field directly.
            List<string> Names = new List<string>();
            if (string.IsNullOrEmpty(FKeyValueMacroFriendTableNames))
            {
                return;
            }
            Names.AddRange(BRITETIXHelper.ExtractDelimitedStrings(FKeyValueMacroFriendTableNames, ';'));
            //查找匹配的原字段
            int I;
            Boolean Changed = false;
            for (I = 0; I < Names.Count; I++)
            {
                string S = Names[I];
                if (DoTransTableName_RenameTable(ASourceTable, ANewFullName, ref S))
                {
                    Names[I] = S;
                    Changed = true;
                }
            }
            if (Changed)
            {
                FKeyValueMacroFriendTableNames = string.Join(";", Names.ToArray());
            }
        }

        /// <summary>
        /// Called on every table of the model by Rename, before the renamed table changes its own
        /// name.
        /// </summary>
        public virtual void OnRenameTable(TGSPTableSchema ASourceTable, string ANewFullName)
        {
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].OnRenameTable(ASourceTable, ANewFullName);
            }
            for (int I = 0; I < FCustomMacroDefs.Count; I++)
            {
                FCustomMacroDefs[I].OnRenameTable(ASourceTable, ANewFullName);
            }
            // 关键[QT800003034] 表修改名称后友元表的相关引用也需要做出修改
            OnRenameTable_DoTransFriendTableName(ASourceTable, ANewFullName);
        }

        public void OnSchemaChanged()
        {
        }

        /// <summary>
        /// True when the code names a field of the given table or a record-level custom macro on
        /// it. In other words, the variable needs a particular row of that table. Table-level
        /// macros and constants give false.
        /// </summary>
        public Boolean ParseRefPath_NeedRefPath(TGSPTableSchema ATableSchema, string AVarCode)
        {
            Boolean Result = ATableSchema.FieldSchemas.IndexOf(AVarCode) != -1;
            if (!Result)
            {
                int CustomMacroDefsIndex = ATableSchema.CustomMacroDefs.IndexOf(AVarCode);
                if ((CustomMacroDefsIndex != -1) && ((ATableSchema.CustomMacroDefs[CustomMacroDefsIndex].CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro)))
                {
                    Result = true;
                }
            }
            return Result;
        }

        /// <summary>
        /// Takes one foreign-key step. The named field must exist in the current table and be a
        /// foreign key. The key is then appended to the path, and the path moves to its master
        /// table.
        /// </summary>
        public Boolean ParseRefPath_ParseRefForeignKey(string AFieldName, TGSPRefInfo ARefInfo, ref string AErrMsg, ref int AErrCode)
        {
            Boolean Result = false;
            TGSPFieldSchema FieldSchema = ARefInfo.TableSchema.FieldSchemas.FindObj(AFieldName);
            if (FieldSchema == null)
            {
                AErrMsg = string.Format("代码[{0}]不是外键字段", AFieldName);
                AErrCode = 5009;
                return Result;
            }
            if (FieldSchema.FieldKind != TGSPFieldKind.fkForeignKey)
            {
                AErrMsg = string.Format("代码[{0}]不是外键字段", AFieldName);
                AErrCode = 5009;
                return Result;
            }
            // The key is recorded before the master table is checked. A failed lookup below still
            // leaves the key in ARefInfo.
            ARefInfo.AddForeignKey(FieldSchema);
            ARefInfo.TableSchema = (FieldSchema as TGSPForeignKeyFieldSchema).MasterTableSchema;
            //主表结构为空时按主表名查找
            Result = ARefInfo.TableSchema != null;
            if (!Result)
            {
                // When the key has no resolved master schema, the master is looked up by table
                // name in this table's database. If that fails too, the method returns false
                // without setting an error message.
                TGSPTable MasterTable = Table.Database.FindTable((FieldSchema as TGSPForeignKeyFieldSchema).MasterTableName);
                if (MasterTable == null)
                {
                    Result = false;
                }
                else
                {
                    ARefInfo.TableSchema = MasterTable.TableSchema;
                    Result = true;
                }
            }
            return Result;
        }

        /// <summary>
        /// Adds the single link from ABaseTableSchema to AMasterTableSchema: either a null slot
        /// when the base is nested under the master, or the one foreign key pointing to the master.
        /// </summary>
        public Boolean ParseRefPath_SetUniqueForeignKey(TGSPTableSchema ABaseTableSchema,TGSPTableSchema AMasterTableSchema, TGSPRefInfo ARefInfo)
        {
            Boolean Result;
            int I;
            Boolean FHandled = false;
            Result = false;
            //ABaseTableSchema 与 AMasterTableSchema 主表存在直接关系(外键关系、明细主表关系)
            if ((ABaseTableSchema.TableKind == TGSPTableKind.tkNestedTable)
                && (ABaseTableSchema.OwnerFieldSchema.TableSchema == AMasterTableSchema))
            {
                // A nested table's link to its parent has no key field, so a null slot stands for
                // it.
                ARefInfo.AddForeignKey(null);
                FHandled = true;
            }
            for (I = 0; I < ABaseTableSchema.ForeignKeyFields.Count; I++)//ABaseTableSchema 中的指向AMasterTableSchema的外键
            {
                if (ABaseTableSchema.ForeignKeyFields[I].MasterTableSchema == AMasterTableSchema)
                {
                    // A second way to reach the same master, such as a nested link plus a key or
                    // two keys, makes the link ambiguous, and false is returned.
                    if (FHandled)
                    {
                        return Result;
                    }
                    ARefInfo.AddForeignKey(ABaseTableSchema.ForeignKeyFields[I]);
                    FHandled = true;
                }
            }
            // The caller has already checked that the master is direct, so some link must have
            // been found.
            BRITETIXDebug.Assert(FHandled, "");
            Result = true;
            return Result;
        }

        /// <summary>
        /// Builds the chain of tables from the current table to a master table that is named
        /// without keys, and adds one link per hop. The target must appear in the current table's
        /// master list and differ from the current table.
        /// </summary>
        public Boolean ParseRefPath_ParseRefTable(TGSPTableSchema ARefTableSchema, TGSPRefInfo ARefInfo, string ARefPath, ref string AErrMsg, ref int AErrCode)
        {
            Boolean Result = false;
            TGSPTableSchema BaseTableSchema = ARefInfo.TableSchema;
            if (ARefTableSchema == BaseTableSchema)
            {
                AErrMsg = string.Format("代码[{0}]引用路径非法", ARefPath);
                AErrCode = 5039;
                return Result;
            }
            int I;
            // A table with no master list cannot reach any other table by name.
            if (BaseTableSchema.MasterTableSchemas == null)
                I = -1;
            else
                I = BaseTableSchema.MasterTableSchemas.IndexOf(ARefTableSchema);
            if (I == -1)
            {
                AErrMsg = string.Format("代码[{0}]引用路径非法", ARefPath);
                AErrCode = 5039;
                return Result;
            }
            // Chain example: base Order has the master list [Customer, Region], and Customer's own
            // master list contains Region. The chain is then Order, Customer, Region.
            TGSPTableSchemas Tables = new TGSPTableSchemas();
            Tables.Add(BaseTableSchema);
            int MasterIndex = I;
            // Only masters listed before the target can become intermediate steps, and only if the
            // target is among their own masters.
            for (I = 0; I < MasterIndex; I++)
            {//将位于引用表之前、以引用表为主表的表依次加入链表
                if (BaseTableSchema.MasterTableSchemas[I].IsMasterTable(ARefTableSchema))
                {
                    Tables.Add(BaseTableSchema.MasterTableSchemas[I]);
                }
            }
            Tables.Add(ARefTableSchema);

            // Each table must reach the next one in a single step, or the path is reported as not
            // unique.
            for (I = 0; I <= Tables.Count - 2; I++)
            {//相邻表之间必须是直接的主从关系
                if (!Tables[I].IsDirectMasterTable(Tables[I + 1]))
                {
                    AErrMsg = string.Format("代码[{0}]引用路径不唯一", ARefPath);
                    AErrCode = 5013;
                    return Result;
                }
            }
            // A direct link that skips a step, for example Order having its own key to Region,
            // would give a second route, so it is also reported as not unique.
            for (I = 0; I <= Tables.Count - 3; I++)
            { //不相邻的表之间不能存在直接的主从关系
                for (int J = I + 2; J < Tables.Count; J++)
                {
                    if (Tables[I].IsDirectMasterTable(Tables[J]))
                    {
                        AErrMsg = string.Format("代码[{0}]引用路径不唯一", new string[] { ARefPath });
                        AErrCode = 5013;
                        return Result;
                    }
                }
            }
            // Hops are added in chain order, so ForeignKeys[0] is always the step out of the
            // starting table.
            for (I = 0; I <= Tables.Count - 2; I++)
            { //为相邻表设置唯一的外键
                if (!ParseRefPath_SetUniqueForeignKey(Tables[I], Tables[I + 1], ARefInfo))
                {
                    return Result;
                }
            }
            // The target is set only after every hop has succeeded.
            ARefInfo.TableSchema = ARefTableSchema;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Handles one segment of a multi-segment path. A leading '~' means a foreign-key step.
        /// Otherwise the segment names a nested-table field of the current table, or another table
        /// in the current table's database.
        /// </summary>
        public Boolean ParseRefPath_HandleRefName(string ARefName, TGSPRefInfo ARefInfo, string ARefPath, ref string AErrMsg, ref int AErrCode)
        {
            Boolean Result;
            // For example, in "~ModelTable1.ModelTable.~Concept", the first and last segments are
            // keys and the middle one is a table.
            if (ARefName[0] == '~')
            {  //外键，例如~ModelTable1.ModelTable.~Concept
                Result = ParseRefPath_ParseRefForeignKey(ARefName.Substring(1).Trim(), ARefInfo, ref AErrMsg, ref AErrCode);
            }
            else
            {
                Result = false;
                //如果名字指向的是明细字段
                TGSPTableSchema TableSchema;
                // Nested-table field names are checked before table names, so a field and a table
                // with the same name resolve to the field.
                TGSPFieldSchema ElementField = ARefInfo.TableSchema.FieldSchemas.FindObj(ARefName);
                if (ElementField != null && ElementField.FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    // A field or record-level macro of a nested table cannot be reached through
                    // its owner field in a path, so the segment is rejected.
                    if ((ARefInfo is TGSPRefVarInfo) && ParseRefPath_NeedRefPath(ElementField.NestedTableSchema, ((TGSPRefVarInfo)ARefInfo).VarCode))
                    {
                        AErrMsg = string.Format("代码[{0}]引用路径非法", ARefName);
                        AErrCode = 5039;
                        return Result;
                    }
                    ARefInfo.TableSchema = ElementField.NestedTableSchema;
                }
                else
                {//如果名字指向的是表，或者是伴随属性表
                    TGSPDatabase ADatabase;
                    // Tables are looked up in the database of the current step's table, not in
                    // this schema's database. This lets a path continue inside another database.
                    ADatabase = ARefInfo.TableSchema.Database;
                    if (ADatabase == null)
                        TableSchema = null;
                    else
                        TableSchema = OwnerIntf.QueryTableSchema(ADatabase.Name, ARefName) as TGSPTableSchema;
                    if (TableSchema == null)
                    {
                        AErrMsg = string.Format("代码[{0}]引用路径非法", ARefPath);
                        AErrCode = 5039;
                        return Result;
                    }
                    // Named tables must be reachable through a unique chain of direct masters.
                    // ParseRefPath_ParseRefTable sets the error message when they are not.
                    if (!ParseRefPath_ParseRefTable(TableSchema, ARefInfo, ARefPath, ref AErrMsg, ref AErrCode))
                    { //解析表，判断是否是有直系关系的，是则加入到ReFinfo
                        return Result;
                    }
                }
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// 处理单个引用名
        /// </summary>
        /// <param name="ADatabase"></param>
        /// <param name="ARefName"></param>
        /// <param name="ARefInfo"></param>
        /// <param name="AForceMasterCheck"></param>
        /// <param name="ARefPath"></param>
        /// <param name="AErrMsg"></param>
        /// <param name="AErrCode"></param>
        public void ParseRefPath_HandleSingleRefName(IGSPDatabase ADatabase, string ARefName, TGSPRefInfo ARefInfo, Boolean AForceMasterCheck, string ARefPath, ref string AErrMsg, ref int AErrCode)
        {
            // Handles a path that has only one segment left. The segment may name a table, a
            // foreign key of the current table, a nested-table field, or the parent of this nested
            // table.
            TGSPTableSchema TableSchema;
            if (ADatabase != null)
            {
                TableSchema = OwnerIntf.QueryTableSchema(ADatabase.Name, ARefName) as TGSPTableSchema;
            }
            else
            {
                // With no database, a nested schema can still name its parent table. The path then
                // moves to the parent with a null link and no key.
                if ((OwnerFieldSchema != null) && (((TGSPTableSchema)OwnerFieldSchema.TableSchema).OwnerIntf.IsSelfName(ARefName)))
                {
                    ARefInfo.TableSchema = OwnerFieldSchema.TableSchema as TGSPTableSchema;
                    ARefInfo.AddForeignKey(null);//指向自己没有外键
                    return;
                }
                else
                {
                    TableSchema = null;
                }
            }
            // If the name is not a table, it is treated as a foreign key or a nested-table field
            // of the current table.
            if (TableSchema == null)
            {
                // The return value is ignored here. Errors reach the caller through AErrMsg, which
                // ParseRefPath checks.
                if (ARefName[0] == '~')
                {
                    ParseRefPath_ParseRefForeignKey(ARefName.Substring(1).Trim(), ARefInfo, ref AErrMsg, ref AErrCode);
                    return;
                }
                // Anything else that is not a nested-table field is an illegal path.
                TGSPFieldSchema FieldSchema = ARefInfo.TableSchema.FieldSchemas.FindObj(ARefName);
                if ((FieldSchema == null) || (FieldSchema.FieldKind != TGSPFieldKind.fkNestedTable))
                {
                    AErrMsg = string.Format("代码[{0}]引用路径非法", ARefPath);
                    AErrCode = 5039;
                    return;
                }
                if ((ARefInfo is TGSPRefVarInfo) && ParseRefPath_NeedRefPath(FieldSchema.NestedTableSchema, ((TGSPRefVarInfo)ARefInfo).VarCode))
                {
                    AErrMsg = string.Format("代码[{0}]引用路径非法", ARefName);
                    AErrCode = 5039;
                    return;
                }
                ARefInfo.TableSchema = FieldSchema.NestedTableSchema;
                return;
            }
            // Without a forced master check, or when the variable does not need a particular row,
            // the named table is simply accepted as the target and no keys are recorded.
            if (!AForceMasterCheck || ((ARefInfo is TGSPRefVarInfo) && (!ParseRefPath_NeedRefPath(TableSchema, ((TGSPRefVarInfo)ARefInfo).VarCode))))
            {
                ARefInfo.TableSchema = TableSchema;
                return;
            }
            // Ordinary tables need a unique chain of direct masters from the current table.
            if (TableSchema.TableKind != TGSPTableKind.tkPropTable)
            {
                ParseRefPath_ParseRefTable(TableSchema, ARefInfo, ARefPath, ref AErrMsg, ref AErrCode);
                return;
            }
            // A property table is entered directly and gets a null link slot in place of a key.
            ARefInfo.TableSchema = TableSchema;
            ARefInfo.AddForeignKey(null);
        }

        public void ParseRefPath_HandleMultiRefName(IGSPDatabase ADatabase, List<string> ARefNames, TGSPRefInfo ARefInfo, ref string AErrMsg, ref int AErrCode, string ARefPath)
        {
            // Called only with two or more segments. ParseRefPath has already removed any leading
            // database or self name.
            BRITETIXDebug.Assert((ARefNames.Count >= 2), "");  //无效代码引用路径
            TGSPTableSchema TableSchema;
            if (ADatabase != null)
            {
                TableSchema = this.OwnerIntf.QueryTableSchema(ADatabase.Name, ARefNames[0]) as TGSPTableSchema;
            }
            else
            {
                TableSchema = null;
            }
            {
                // A leading property table is removed from the caller's list. The rest of the path
                // is then walked from that table.
                if ((TableSchema != null) && (TableSchema.TableKind == TGSPTableKind.tkPropTable))
                { //首个名字是属性表
                    ARefInfo.TableSchema = TableSchema;
                    ARefInfo.AddForeignKey(null); //属性表无自己的外键引用
                    ARefNames.RemoveAt(0);
                }
            }
            // Segments are applied in order, and each one updates the target table and may add
            // hops.
            for (int I = 0; I < ARefNames.Count; I++)
            {
                //根据每个引用名，更新ARefInfo.TableSchema的引用结构和ForeignKeys的外键
                if (!(ParseRefPath_HandleRefName(ARefNames[I], ARefInfo, ARefPath, ref AErrMsg, ref AErrCode)))
                {
                    return;
                }

                //ARefInfo当前表类型为明细表。则一定为最后一个数据  错误提示：引用路径非法
                if (ARefInfo.TableSchema.TableKind == TGSPTableKind.tkNestedTable && I != ARefNames.Count - 1 )
                {
                    // A nested table may only be the last step, because its owner field name
                    // closes the path.
                    AErrMsg = string.Format("代码[{0}]引用路径非法", ARefPath);
                    AErrCode = 5039;
                    return;
                }
            }
        }

        public Boolean ParseRefPath(string ARefPath, TGSPRefInfo ARefInfo, Boolean AForceMasterCheck, ref string AErrMsg, ref int AErrCode)
        {
            // Starts from this table with no hops and clears any old error. The return value only
            // reports whether an error message was set.
            AErrMsg = "";
            AErrCode = -1;
            ARefInfo.TableSchema = this;
            Boolean Result;

            // A single-segment path that names this table leaves ARefInfo pointing here with no
            // hops.
            if (ARefPath.IndexOf('.') == -1) //如果无下级.
            {
                if (!OwnerIntf.IsSelfName(ARefPath))
                {
                    ParseRefPath_HandleSingleRefName(Database, ARefPath, ARefInfo, AForceMasterCheck, ARefPath, ref AErrMsg, ref AErrCode);
                }
            }
            else
            {
                //Code引用路径
                TStringDynArray RefNames = CreateRefNameList(ARefPath);

                //数据库存在
                IGSPDatabase ADatabase = OwnerIntf.QueryDatabase(RefNames[0]);
                // A leading database name is removed and used as the search database. Without one,
                // this table's database is used: "Main.Customer" becomes ["Customer"] searched in
                // Main, if Main names a database.
                if (ADatabase != null)
                {
                    RefNames.RemoveAt(0);
                }
                else
                {
                    ADatabase = this.Database;
                }
                //如果是自身的表就去除掉
                if ((ADatabase == Database) && OwnerIntf.IsSelfName(RefNames[0]))
                {
                    // A leading name of this table is dropped only within this table's own
                    // database. For example, "Orders.~Customer" in table Orders is walked as
                    // "~Customer".
                    RefNames.RemoveAt(0);
                }

                // If nothing remains, for instance "Main.Orders" written from Orders itself, the
                // path resolves to this table with no hops.
                if (RefNames.Count == 1)
                {
                    ParseRefPath_HandleSingleRefName(ADatabase, RefNames[0], ARefInfo, AForceMasterCheck, ARefPath, ref AErrMsg, ref AErrCode);
                }
                else if (RefNames.Count > 1)
                {
                    ParseRefPath_HandleMultiRefName(ADatabase, RefNames, ARefInfo, ref AErrMsg, ref AErrCode, ARefPath);

                }

            }

            // Success means that no helper set an error message.
            Result = string.IsNullOrEmpty(AErrMsg);
            return Result;

        }

        /// <summary>
        /// 解析引用路径
        /// </summary>
        /// <param name="ARefPath"></param>
        /// <param name="AForceMasterCheck"></param>
        /// <returns></returns>
        public TGSPRefInfo GetRefPath(string ARefPath, Boolean AForceMasterCheck = false, Boolean ARaiseException=true)
        {
            // Wraps ParseRefPath with a fresh TGSPRefInfo. On failure it returns null, and it also
            // reports the parser's error and code unless ARaiseException is false.
            TGSPRefInfo Result;
            string ErrMsg = string.Empty;
            int ErrCode = 0;
            Result = new TGSPRefInfo();
            if (!ParseRefPath(ARefPath, Result, AForceMasterCheck, ref ErrMsg, ref ErrCode))
            {
                Result = null;
                if (ARaiseException)
                {
                    BRITETIXException.BRITETIXTableSchemaError(ErrMsg, this, ErrCode, null);
                }
            }
            return Result;
        }

        /// <summary>
        /// 分析变量代号
        /// </summary>
        /// <param name="AVarCode"></param>
        /// <returns></returns>
        public TGSPRefVarInfoEx ParseVarCode(string AVarCode)
        {
            // Splits a variable code into a variable name and an optional reference path. Unlike
            // GetRefPath, it never reports an error and signals failure with null.
            TGSPRefVarInfoEx Result;
            string ErrMsg = string.Empty;
            int ErrCode = 0;

            BRITETIXDebug.Assert(!(string.IsNullOrEmpty(AVarCode)), "");
            Result = new TGSPRefVarInfoEx(AVarCode);
            // A code with an empty variable part cannot be resolved, so null is returned.
            if (string.IsNullOrEmpty(Result.VarCode))
            {
                Result = null;
            }
            else if (string.IsNullOrEmpty(Result.RefPath))
            {
                Result.TableSchema = this;
            }
            else if (!ParseRefPath(Result.RefPath, Result, true, ref ErrMsg, ref ErrCode))
            {
                // Paths are parsed with the master check forced, so record-level variables on
                // other tables need a unique chain of keys.
                Result = null;
            }
            return Result;
        }

        public virtual void PreCompile(Boolean AIgnoreForeignKey)
        {
            // Resets every derived list that field classification fills, and rebuilds it from the
            // current fields. FTransParserFields and FDetailTableForeignKeyFields are left
            // untouched here.
            FForeignKeyFields.Clear();
            FParentKeyFields.Clear();
            FNestedTableFields.Clear();
            FExprFields.Clear();
            FRefTableNames.Clear();
            FParamConditionMacroDefCount = 0;
            ConstDefs.Compile(); ;
            
            // The field code hash is built before each field's PreCompile runs.
            FieldSchemas.BuildCodeHash();
            for (int I = 0; I < FieldSchemas.Count; I++)
            {
                FieldSchemas[I].PreCompile(AIgnoreForeignKey);
                switch (FieldSchemas[I].FieldKind)
                {
                    case TGSPFieldKind.fkForeignKey:
                        FForeignKeyFields.Add(FieldSchemas[I] as TGSPForeignKeyFieldSchema);
                        // A foreign key whose master is this same table is also listed as a parent
                        // key.
                        if ((FieldSchemas[I] as TGSPForeignKeyFieldSchema).MasterTableSchema == this)
                        {
                            FParentKeyFields.Add(FieldSchemas[I] as TGSPForeignKeyFieldSchema);
                        }
                        break;
                    // Formula, calculated and null-expression-data fields all go into ExprFields
                    // by position.
                    case TGSPFieldKind.fkExpr:
                    case TGSPFieldKind.fkCalc:
                    case TGSPFieldKind.fkNullExprData:
                        FExprFields.Add(I);
                        break;
                    case TGSPFieldKind.fkNestedTable:
                        FNestedTableFields.Add(I);
                        break;
                }
            }
            // The primary-key check comes last, after all fields have been precompiled. An error
            // here leaves the lists above already rebuilt.
            FCustomMacroDefs.BuildCodeHash();
            CheckPrimaryKey();
        }

        public void Rename(string ANewFullName)
        {
            // Renames the table and updates every reference to it across the model. An empty name,
            // or a name equal to the current one ignoring case, does nothing.
            CheckCanModify();
            TGSPModel AModel;
            TGSPDatabase ADatabase;
            int I, J;
            string TempNewFullName = string.IsNullOrEmpty(ANewFullName) ? "" : ANewFullName.Trim();
            // The comparison ignores case, so "sys:dept" counts as the same name as "sys:Dept" and
            // nothing is renamed.
            if (string.IsNullOrEmpty(TempNewFullName) || FullName.ToLower().Equals(TempNewFullName.ToLower()))
            {
                return;
            }
            // Split at the first colon, the same way the FullName setter does it. Both parts are
            // validated before any other table is touched.
            I = TempNewFullName.IndexOf(':');
            string NewNameSpace, NewName;
            if (I == -1)
            {
                NewNameSpace = "";
                NewName = TempNewFullName;
            }
            else
            {
                NewNameSpace = TempNewFullName.Substring(0, I).Trim();
                NewName = TempNewFullName.Substring(I + 1).Trim();
            }
            if (!(string.IsNullOrEmpty(NewNameSpace)))
            {
                try
                {
                    BRITETIXHelper.VerifyRefCodeEx(NewNameSpace, "命名空间");
                }
                catch (Exception E)
                {
                    BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
                }
            }
            try
            {
                BRITETIXHelper.VerifyRefCode(NewName, "表名");
            }
            catch (Exception E)
            {
                BRITETIXException.BRITETIXTableSchemaError(E.Message, this, -1, E);
            }
            // A schema that has never had a name has no references to rewrite, so it only gets its
            // new names.
            if (!string.IsNullOrEmpty(FullName))
            {
                ADatabase = Database;
                if (ADatabase != null)
                {
                    //数据库不为空
                    for (I = 0; I < ADatabase.Tables.Count; I++)
                    {
                        // Any table in the database whose full name or full alias matches the new
                        // name, ignoring case, blocks the rename. This includes this table's own
                        // alias.
                        if (ADatabase.Tables[I].FullName.ToLower().Equals(TempNewFullName.ToLower()) || ADatabase.Tables[I].FullAliasName.ToLower().Equals(TempNewFullName.ToLower()))
                        {
                            BRITETIXException.BRITETIXErrorFmt(string.Format("表名称[{0}]已存在", ANewFullName), -1);
                        }
                    }
                    // The model is precompiled before any rename handler runs, so the foreign-key
                    // lists used by the path walks are current.
                    AModel = ADatabase.Model;
                    ((IGSPModelInnerIntf)AModel).PreCompile();
                    // Every table of every database is notified while this table still has its old
                    // name. The rewrite helpers search for the old FullName and compare table
                    // identity, so the order matters.
                    for (I = 0; I < AModel.DatabaseCount; I++)
                    {
                        for (J = 0; J < AModel[I].Tables.Count; J++)
                        {
                            AModel[I].Tables[J].TableSchema.OnRenameTable(this, TempNewFullName);
                        }
                    }
                }
                else
                {
                    // With no database, only the owning table, or this table itself, is
                    // precompiled and notified.
                    TGSPTableSchema ATableSchema;
                    //数据库为空
                    if (OwnerFieldSchema != null)
                    {
                        ATableSchema = OwnerFieldSchema.TableSchema as TGSPTableSchema;
                    }
                    else
                    {
                        ATableSchema = this;
                    }
                    ATableSchema.PreCompile(false);
                    ATableSchema.OnRenameTable(this, TempNewFullName);
                }
            }

            // The new names go through the property setters, so both are validated again before
            // they are stored.
            this.NameSpace = NewNameSpace;
            this.Name = NewName;
        }

        public Boolean TransExprRenameCustomMacro_DoTransParser(TGSPParser AParser, TGSPCustomMacroDef ASourceMacroDef, string ANewCode)
        {
            // Renames references to a custom macro in an already parsed expression. A variable
            // matches only if its macro kind is the same as the source's kind and its code
            // matches, ignoring case.
            Boolean Result = false;
            //替换parser中的变量
            for (int J = 0; J < AParser.VarCount; J++)
            {
                TGSPRefVarInfo VarInfo = AParser.VarInfos[J];
                // Table-level and record-level macros are kept apart, so a record macro with the
                // same code as a table macro is never renamed by mistake.
                if (VarInfo.RefVarType() == TGSPRefVarType.rvtTableCustomMacro && ASourceMacroDef.CustomMacroType == TGSPCustomMacroType.cmtTableCustomMacro ||
                  VarInfo.RefVarType() == TGSPRefVarType.rvtRecordCustomMacro && ASourceMacroDef.CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro)
                {
                    if (ASourceMacroDef.Code.ToLower().Equals(VarInfo.VarCode.ToLower()))
                    {//匹配到来源自定义宏
                        VarInfo.VarCode = ANewCode; //重设它的自定义宏的代码
                        Result = true;
                    }
                }
            }
            return Result;
        }

        public string TransExprRenameCustomMacro(string AExpr, string ANewCode, TGSPCustomMacroDef ASourceMacroDef, TGSPTableSchema AParamTableSchema = null)
        {
            // Returns the expression unchanged when the old code does not occur in it, when
            // parsing fails, or when no variable matched. Otherwise it returns the parser's
            // expression text after the variable codes are updated.
            string Result = AExpr;
            // The substring filter is case-sensitive, while the parser match is not. A reference
            // written in different case from the macro code is therefore left unchanged.
            if (AExpr.IndexOf(ASourceMacroDef.Code) == -1)
            {
                return Result;
            }
            try
            {
                // Always parsed as a static expression. Parse errors are swallowed, so an
                // expression that no longer parses keeps its old text.
                TGSPParser Parser = TGSPParserFactory.CreateParser(AExpr, true, false, (TGSPTableSchema)this, AParamTableSchema);
                if (this.TransExprRenameCustomMacro_DoTransParser(Parser, ASourceMacroDef, ANewCode))
                {   //将编译器处理后的表达式替换原来的表达式
                    Result = Parser.Expression;
                }
            }
            catch
            {
            }
            return Result;
        }

        public Boolean TransExprRenameField_DoTransParser(TGSPParser AParser, TGSPFieldSchema ASourceField, string ANewFieldName)
        {
            // Updates every kind of reference to a renamed field in a parsed expression: field and
            // parameter variables, condition macros, including their inner conditions, and the
            // foreign-key or nested-field steps in each variable's path.
            Boolean Result = false;

            for (int J = 0; J < AParser.VarCount; J++)
            {
                TGSPRefVarInfo VarInfo = AParser.VarInfos[J];
                switch (VarInfo.RefVarType())
                {
                    case TGSPRefVarType.rvtField:
                        // Fields and parameters are matched by object identity and by owning
                        // table, never by name.
                        if ((VarInfo.TableSchema == ASourceField.TableSchema) && (((TGSPRefFieldInfo)VarInfo).FieldSchema == ASourceField))
                        {
                            VarInfo.VarCode = ANewFieldName;
                            Result = true;
                        }
                        break;
                    case TGSPRefVarType.rvtParam:
                        if ((VarInfo.TableSchema == ASourceField.TableSchema) && (((TGSPRefParamInfo)VarInfo).FieldSchema == ASourceField))
                        {
                            VarInfo.VarCode = ANewFieldName;
                            Result = true;
                        }
                        break;
                    // A condition macro's code is rebuilt from its field name, its condition
                    // expression and its statistic type.
                    case TGSPRefVarType.rvtConditionMacro:
                        {
                            TGSPRefConditionMacroInfo ConMacroInfo = (TGSPRefConditionMacroInfo)VarInfo;
                            // The macro's field name is replaced only when the macro's own field
                            // is the renamed one.
                            string NewFName = ConMacroInfo.MacroDef.FieldSchema.FieldName;
                            if ((VarInfo.TableSchema == ASourceField.TableSchema) && (ConMacroInfo.MacroDef.FieldSchema == ASourceField))
                            {
                                NewFName = ANewFieldName;
                                Result = true;
                            }
                            string NewExpr;
                            if (ConMacroInfo.MacroDef.ConditionParser == null)
                            {
                                NewExpr = "";
                            }
                            else
                            {
                                if (TransExprRenameField_DoTransParser(ConMacroInfo.MacroDef.ConditionParser, ASourceField, ANewFieldName))
                                {
                                    Result = true;
                                }
                                NewExpr = ConMacroInfo.MacroDef.ConditionParser.Expression;
                            }
                            // Result accumulates across the loop. Once any earlier variable has
                            // changed, each later condition macro also has its code rebuilt from
                            // its current parts.
                            if (Result)
                            {
                                ConMacroInfo.VarCode = BRITETIXCommon.MergeConditionMacroCode(NewFName, NewExpr, ConMacroInfo.MacroDef.StatType);
                            }
                            break;
                        }

                }

                // Every variable's path is checked too, so a field referenced through a renamed
                // foreign key changes even when the variable itself does not.
                string NewRefPath = VarInfo.RefPath ?? string.Empty;
                if (DoTransRefPath_RenameField(ASourceField, ANewFieldName, VarInfo, ref NewRefPath))
                {
                    VarInfo.RefPath = NewRefPath;
                    Result = true;
                }
            }

            return Result;
        }

        public string TransExprRenameField(string AExpr, string ANewFieldName, TGSPFieldSchema ASourceField, TGSPTableSchema AParamTableSchema = null)
        {
            // Uses the same filter-parse-rewrite pattern as TransExprRenameCustomMacro, with the
            // same case-sensitive prefilter and swallowed parse errors.
            string Result = AExpr;
            if (AExpr.IndexOf(ASourceField.FieldName) == -1)
            {
                return Result;
            }
            try
            {
                TGSPParser Parser = TGSPParserFactory.CreateParser(AExpr, true, false, this, AParamTableSchema);
                if (this.TransExprRenameField_DoTransParser(Parser, ASourceField, ANewFieldName))
                {   //将处理后的表达式赋值给原表达式
                    Result = Parser.Expression;
                }
            }
            catch
            { }
            return Result;
        }


        public Boolean TransExprRenameTable_DoTransParser(TGSPParser AParser, string ANewFullName, TGSPTableSchema ASourceTable)
        {
            // Rewrites table names in the paths of every variable and inside condition macros. A
            // macro's code is rebuilt only when something has changed so far.
            Boolean Result = false;

            for (int J = 0; J < AParser.VarCount; J++)
            {
                TGSPRefVarInfo VarInfo = AParser.VarInfos[J];
                //条件宏
                if (VarInfo.RefVarType() == TGSPRefVarType.rvtConditionMacro)
                {
                    TGSPRefConditionMacroInfo ConMacroInfo = (TGSPRefConditionMacroInfo)VarInfo;
                    string NewExpr;
                    if (ConMacroInfo.MacroDef.ConditionParser == null)
                    {
                        NewExpr = "";
                    }
                    else
                    {
                        if (TransExprRenameTable_DoTransParser(ConMacroInfo.MacroDef.ConditionParser, ANewFullName, ASourceTable))
                        {
                            Result = true;
                        }
                        NewExpr = ConMacroInfo.MacroDef.ConditionParser.Expression;
                    }
                    // As in the field rename, Result accumulates, so a rebuild can also happen for
                    // macros whose own condition did not change.
                    if (Result)
                    {
                        ConMacroInfo.VarCode = BRITETIXCommon.MergeConditionMacroCode(ConMacroInfo.MacroDef.FieldSchema.FieldName, NewExpr, ConMacroInfo.MacroDef.StatType);
                    }
                }

                // Path rewriting runs for every variable, including condition macros whose code
                // was just rebuilt.
                string NewRefPath = VarInfo.RefPath ?? string.Empty;
                if (this.DoTransRefPath_RenameTable(ASourceTable, ANewFullName, VarInfo, ref NewRefPath))
                {
                    VarInfo.RefPath = NewRefPath;
                    Result = true;
                }
            }
            return Result;
        }

        public string TransExprRenameTable(string AExpr, string ANewFullName, TGSPTableSchema ASourceTable, TGSPTableSchema AParamTableSchema = null)
        {
            // Uses the same case-sensitive prefilter and swallowed parse errors as the other
            // TransExprRename methods, here keyed on the old full name.
            string Result = AExpr;
            if (AExpr.IndexOf(ASourceTable.FullName) == -1)
            {
                return Result;
            }
            try
            {
                TGSPParser Parser = TGSPParserFactory.CreateParser(AExpr, true, false, this, AParamTableSchema);
                if (this.TransExprRenameTable_DoTransParser(Parser, ANewFullName, ASourceTable))
                {   //将编译器处理后的表达式替换原来的表达式
                    Result = Parser.Expression;
                }
            }
            catch
            { }
            return Result;
        }

        /// <summary>
        /// 当前表结构直接的明细表外键列表
        /// </summary>
        public IGSPForeignKeyFieldSchemaList DirectDetailTableForeignKeys
        {
            get
            {
                // Returns a new list on every call, so callers can change it without affecting the
                // table's own list.
                IGSPForeignKeyFieldSchemaList Result = new BRITETIXForeignKeyFieldSchemaList();
                for (int I = 0; I < FDetailTableForeignKeyFields.Count; I++)
                {
                    Result.Add(this.DetailTableForeignKeyFields[I]);
                }
                return Result;
            }
        }

        /// <summary>
        /// Creates the runtime links that other tables read. This table is added to each friend
        /// table's list, and each of its foreign keys is added to its master's list of detail keys.
        /// </summary>
        public void SetMode_DoLoadToRuntime()
        {
            int I;
            if (FKeyValueMacroFriendInfos != null)
            {
                for (I = 0; I < FKeyValueMacroFriendInfos.Count; I++)
                {
                    TGSPRefInfo RefInfo = KeyValueMacroFriendInfos[I];
                    // A friend table's list is created only when the first table refers to it.
                    if (RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas == null)
                    {
                        RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas = new TGSPTableSchemas();
                    }
                    RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas.Add(this);
                }
            }
            // Duplicates are not checked here. The Mode setter's equality test keeps a table from
            // entering runtime twice without leaving it in between.
            for (I = 0; I < FForeignKeyFields.Count; I++)
            {
                ForeignKeyFields[I].MasterTableSchema.DetailTableForeignKeyFields.Add(ForeignKeyFields[I]);
            }
        }

        /// <summary>
        /// Undoes SetMode_DoLoadToRuntime and also drops the links other tables made to this one.
        /// </summary>
        public void SetMode_DoRuntimeToLoad()
        {
            int I;
            TGSPForeignKeyFieldSchema ForeignKeyFieldSchema;

            //关键[QT800003034] 友元表被删除或者名称修改的时候会影响到
            if (FKeyValueMacroFriendInfos != null)
            {
                // Removes this table from each friend's list, and resets that list to null once it
                // is empty, so the friend sees the same state as before any link existed.
                for (I = 0; I < FKeyValueMacroFriendInfos.Count; I++)
                {
                    TGSPRefInfo RefInfo = KeyValueMacroFriendInfos[I];
                    if (RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas != null)
                    {
                        RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas.Remove(this);
                        if (RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas.Count == 0)
                        {
                            RefInfo.TableSchema.FKeyValueMacroFriendByTableSchemas = null;
                        }
                    }
                }
            }
            // Tables that named this one as a friend lose their entry here without being told.
            FKeyValueMacroFriendByTableSchemas = null;
            FDetailTableForeignKeyFields.Clear();
            for (I = 0; I < FForeignKeyFields.Count; I++)
            {
                ForeignKeyFieldSchema = ForeignKeyFields[I];
                // Only masters still in runtime are updated, because a master that has already
                // left runtime has cleared its own list of detail keys.
                if (ForeignKeyFieldSchema.MasterTableSchema.Mode == TGSPMode.gmRuntime)
                {
                    ForeignKeyFieldSchema.MasterTableSchema.DetailTableForeignKeyFields.Remove(ForeignKeyFieldSchema);
                }
            }
        }

        /// <summary>
        /// Returning to design mode only discards compile results. The lists built by PreCompile
        /// stay until the next PreCompile.
        /// </summary>
        public void SetMode_DoLoadToDesign()
        {
            ClearCompileData();
        }

        /// <summary>
        /// 根据表名来查找表结构
        /// </summary>
        /// <param name="ATableName"></param>
        /// <returns></returns>
        public TGSPTableSchema QueryTableSchema(string ATableName)
        {
            // Resolves a table name relative to this schema. It checks this table's own full name
            // or alias first, then asks the owner with an empty database name, and finally tries
            // the name as a reference path. It returns null rather than reporting an error.
            TGSPTableSchema Result;
            // Self-matching ignores case. The alias is tried only when one is set, because an
            // empty FullAliasName would otherwise match an empty name.
            if (ATableName.ToLower().Equals(this.FullName.ToLower()) || (!string.IsNullOrEmpty(this.AliasName) && ATableName.ToLower().Equals(this.FullAliasName.ToLower())))
            {
                Result = this;
            }
            else
            {
                Result = OwnerIntf.QueryTableSchema("", ATableName) as TGSPTableSchema;
                if (Result == null)
                {
                    // The reference-path fallback also accepts key paths such as "~Dept" and
                    // returns the table they lead to.
                    TGSPRefInfo RefInfo = GetRefPath(ATableName, false, false);
                    if (RefInfo != null)
                    {
                        Result = RefInfo.TableSchema;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// The new field is created by the collection from its kind. The "as" cast gives null if
        /// the collection returns some other implementation.
        /// </summary>
        public TGSPFieldSchema AddFieldSchema(TGSPFieldKind tBRITETIXFieldKind)
        {
            return FieldSchemas.Add(tBRITETIXFieldKind) as TGSPFieldSchema;
        }

        public void ChangeFieldKind(int I, TGSPFieldKind tBRITETIXFieldKind)
        {
            FieldSchemas.ChangeFieldKind(I, tBRITETIXFieldKind);
        }

        public TGSPFieldSchema FindFieldSchemaByName(String AFieldName)
        {
            return FieldSchemas.Find(AFieldName) as TGSPFieldSchema;
        }

        IGSPModel IGSPTableSchema.Model
        {
            get { return Model; }
        }

        IGSPExtPropDefs IGSPTableSchema.ExtPropDefs
        {
            get { return ExtPropDefs; }

        }


        IGSPFieldSchemas IGSPTableSchema.FieldSchemas
        {
            get { return FieldSchemas; }
        }

        IGSPCustomMacroDefs IGSPTableSchema.CustomMacroDefs
        {
            get { return CustomMacroDefs; }
        }

        IGSPConstDefs IGSPTableSchema.ConstDefs
        {
            get { return ConstDefs; }
        }

        IGSPRuleDefs IGSPTableSchema.InsertRuleDefs
        {
            get { return InsertRuleDefs; }
        }

        IGSPRuleDefs IGSPTableSchema.DeleteRuleDefs
        {
            get { return DeleteRuleDefs; }
        }

        IGSPRuleDefs IGSPTableSchema.MoveRuleDefs
        {
            get { return MoveRuleDefs; }
        }

        IGSPRuleDefs IGSPTableSchema.ModifyRuleDefs
        {
            get { return ModifyRuleDefs; }
        }

        IGSPReadonlyRuleDefs IGSPTableSchema.ReadonlyRuleDefs
        {
            get { return ReadonlyRuleDefs; }
        }

        /// <summary>
        /// The interface version never returns null and never checks the mode, unlike
        /// MasterTableSchemasArray.
        /// </summary>
        IGSPTableSchema[] IGSPTableSchema.MasterTableSchemas
        {
            get
            {
                if (MasterTableSchemas == null)
                    return new IGSPTableSchema[0];
                return MasterTableSchemas.ToArray();
            }
        }

        /// <summary>
        /// Exposes the same owner-based lookup through the interface. It is null for schemas that
        /// have an owner field.
        /// </summary>
        IGSPTable IGSPTableSchema.Table
        {
            get
            {
                return Table;
            }
        }

        IGSPRecordEventContainer IGSPTableSchema.RecordEventContainer
        {
            get
            {
                return RecordEventContainer;
            }
        }

        IGSPFieldEventContainer IGSPTableSchema.FieldEventContainer
        {
            get
            {
                return FieldEventContainer;
            }
        }

    }
}
