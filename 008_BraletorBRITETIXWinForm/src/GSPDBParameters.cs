/*
 * Holds the data-source components that wrap an engine table, along with a parameter list that
 * turns parameter text into evaluated values. BRITETIXTableProvider forwards record, search, sort
 * and expression calls to the table held in TableIntf. Its subclasses mainly differ in where that
 * table comes from: BRITETIXTable looks it up by name in a BRITETIXDatabase on activation,
 * BRITETIXTableProxy takes one assigned from outside, and BRITETIXTempTable creates an empty
 * temporary table and fills it from XML text or an XML file. Assigning or clearing TableIntf goes
 * together with Active, Deactive or Rebuild. BRITETIXParamVarCodeBuilder collects parameter
 * variable codes from an expression's tokens, and GSPDBParameters acts as a minimal component so
 * it can be the sender when its values are translated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;


namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 参数变量代码构造器
    /// </summary>
    internal class BRITETIXParamVarCodeBuilder
    {
        //保存用到的参数变量
        private System.Collections.ArrayList _varCodes = null;
        /// <summary>
        /// Parser for one Execute run; it is set before parsing and cleared in the finally block,
        /// so the builder holds no parser afterwards.
        /// </summary>
        private Braletor.GEP.Core.IGEPParser _parser = null;

        /// <summary>
        /// 判断宏表达式([0.3][3])是否存在条件，如：
        /// 宏表达式:[a.c=Fields.DataView.URL][a.c]
        /// a.c=Fields.DataView.URL 为条件，为True条件成立表达式返回［a.c],
        ///                                 条件不成立返回""
        /// </summary>
        public static bool ExtractMacroCondition(string macroCode, out string condition)
        {
            bool result = false;
            // Returns false with an empty condition when '[' is missing (IndexOf gives -1) or sits
            // at index 0 or 1, so a macro needs at least two characters before its first bracket.
            int p1 = macroCode.IndexOf('[');
            if (p1 <= 1)
            {
                condition = "";
                return result;
            }

            // The last ']' closes the condition, so nested brackets stay inside it; e.g.
            // "ab[x[1]]" gives p1 = 2, p2 = 7 and condition "x[1]".
            int p2 = macroCode.LastIndexOf(']');
            if (p2 < p1)
            {
                condition = "";
                return result;
            }
            // Takes the text strictly between the brackets and trims it; e.g. "ab[ c ]" gives
            // Substring(3, 3) = " c ", which becomes "c".
            condition = macroCode.Substring(p1 + 1, p2 - p1 - 1).Trim();
            result = true;
            return result;
        }

        /// <summary>
        /// Runs one parse of expr with a fresh builder and parser, and returns the variable codes
        /// that DoTransToken collected while the parser rebuilt the expression.
        /// </summary>
        public static System.Collections.ArrayList Execute(string expr)
        {
            System.Collections.ArrayList result;
            Braletor.GEP.Core.IGEPParser parser = Core.BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            BRITETIXParamVarCodeBuilder builder = new BRITETIXParamVarCodeBuilder();
            try
            {
                builder._varCodes = new System.Collections.ArrayList();
                builder._parser = parser;
                // The '[' ']' pair is registered as an ignore-code delimiter and '{' '}' as a
                // comment delimiter before the expression is set, so both apply to this parse.
                builder._parser.RegisterIgnoreCodeDelimiter('[', ']');
                builder._parser.RegisterCommentDelimiter('{', '}');
                builder._parser.SetExpression(expr, null, null, null, null, null);
                // GetExpression passes each token to DoTransToken.OnTransToken, which appends to
                // this builder's _varCodes.
                builder._parser.GetExpression(new DoTransToken { Builder = builder }, null);
                // The list is copied to a local before the finally block clears the field, so the
                // caller still receives it.
                result = builder._varCodes;
            }
            finally
            {
                builder._varCodes = null;
                // The parser is disposed even when parsing throws, in which case the exception
                // reaches the caller and no list is returned.
                Braletor.Common.GrandSysUtils.DisposeObject(parser, true);
                builder._parser = null;
            }

            return result;
        }
        /// <summary>
        /// Returns null for an empty or whitespace-only expression rather than an empty list, and a
        /// null expr throws on Trim. Otherwise it calls the static Execute, which uses its own
        /// builder and not this instance's fields.
        /// </summary>
        public System.Collections.ArrayList ExtractParamVarCode(string expr)
        {
            System.Collections.ArrayList result = null;
            if (expr.Trim() == "")
            {
                return result;
            }

            result = Execute(expr);
            return result;
        }

        /// <summary>
        /// Token callback handed to the parser; Builder must be set before parsing, because
        /// OnTransToken writes into that builder's _varCodes.
        /// </summary>
        public class DoTransToken : Braletor.GEP.Core.IGEPTransTokenEvent
        {
            internal BRITETIXParamVarCodeBuilder Builder;
            public void OnTransToken(Braletor.GEP.Core.IGEPNode node,
                                     ref string token,
                                     object info)
            {
                string expr;
                System.Collections.ArrayList varCodes2;

                BRITETIXParamVarCodeBuilder builder = Builder;

                // A token that begins with '?' is recorded directly, while any other token adds
                // codes only when it carries a bracketed condition.
                if (token.StartsWith("?"))
                {
                    // The leading "?" is stripped and the rest is kept as the variable code.
                    builder._varCodes.Add(token.Substring(1));
                }
                else
                {
                    // The condition is parsed again through ExtractParamVarCode, so codes inside a
                    // condition are added by recursion; a blank condition returns null and adds
                    // nothing, and the token itself is left unchanged.
                    if (ExtractMacroCondition(token, out expr))
                    {
                        varCodes2 = builder.ExtractParamVarCode(expr);
                        if (varCodes2 != null)
                            builder._varCodes.AddRange(varCodes2);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Most members forward to TableIntf without a null check, so they need a table assigned.
    /// RecordCount, TableKind, TableSchema, FullName, FullAliasName and ViewIntf instead fall back
    /// to 0, tkNormalTable or null when there is no table.
    /// </summary>
    [ToolboxItem(false),
     DesignTimeVisible(false)]
    public class BRITETIXTableProvider : BRITETIXViewProvider
    {
        #region IGSPTable 成员

        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Core.IGSPRecord this[int index]
        {
            get
            {
                // The index goes straight to TableIntf.GetRecords, with no null or range check
                // here.
                return this.TableIntf.GetRecords(index);
            }
        }

        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int RecordCount
        {
            get
            {
                if (this.TableIntf == null) return 0;
                return this.TableIntf.RecordCount;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Core.TGSPTableKind TableKind
        {
            get
            {
                // With no table, the kind reports as a normal table rather than failing.
                if (this.TableIntf == null)
                    return Core.TGSPTableKind.tkNormalTable;
                return this.TableIntf.TableKind;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Core.IGSPTableSchema TableSchema
        {
            get
            {
                if (this.TableIntf == null)
                    return null;
                return this.TableIntf.TableSchema;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FullName
        {
            get
            {
                if (this.TableIntf != null)
                    return TableIntf.FullName;
                return null;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FullAliasName
        {
            get
            {
                if (this.TableIntf != null)
                    return TableIntf.FullAliasName;
                return null;
            }
        }
        #endregion

        #region IGSPView 成员

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Core.IGSPView ViewIntf
        {
            get
            {
                // Exposes the table as a view only when it implements IGSPView; otherwise the
                // as-cast gives null.
                if (this.TableIntf != null)
                    return this.TableIntf as Core.IGSPView;
                return null;
            }

            set
            {
                // The view always comes from TableIntf, so any assignment throws
                // NotSupportedException with this component's name.
                throw new NotSupportedException(string.Format("视图设置{0}的ViewIntf属性", Name));
            }
        }
        #endregion

        #region IGSPTable 成员

        /// <summary>
        /// A plain auto-property here; BRITETIXTableProxy overrides it to activate, deactivate and
        /// rebuild on assignment.
        /// </summary>
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Core.IGSPTable TableIntf
        {
            get;
            set;
        }
        #endregion

        #region 构造析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXTableProvider()
            : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">IGSPComponent,Component拥有者</param>
        public BRITETIXTableProvider(IGSPComponent owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Deactivates first, then disposes and clears any table still referenced. BRITETIXTable
        /// and BRITETIXTableProxy clear TableIntf before calling this, so their tables are not
        /// disposed here.
        /// </summary>
        protected override void OnDispose()
        {
            this.Deactive();
            if (TableIntf != null)
            {
                Braletor.Common.GrandSysUtils.DisposeObject(TableIntf, true);
                TableIntf = null;
            }
            base.OnDispose();
        }
        #endregion

        public override Core.IGSPRecord NewRecord()
        {
            // Record creation and editing pass straight through to TableIntf.
            return TableIntf.NewRecord();
        }

        public override Core.IGSPRecord NewRecord(string fieldNames,
                                                 object fieldValues)
        {
            return TableIntf.NewRecord(fieldNames, fieldValues);
        }

        public override int Insert(int index, Core.IGSPRecord record)
        {
            return TableIntf.Insert(index, record);
        }

        public override int Append(Core.IGSPRecord record)
        {
            return TableIntf.Append(record);
        }

        public void Append(Core.IGSPRecordList source)
        {
            TableIntf.Append(source);
        }

        /// <summary>
        /// 添加多条记录
        /// </summary>
        /// <param name="sources">添加的记录集合</param>
        public void Append(Core.IGSPRecord[] sources)
        {
            // The array is copied into a new engine record list so that all records go through the
            // list overload of TableIntf.Append in one call; an empty array appends an empty list,
            // and a null array throws on Length.
            Core.IGSPRecordList recordList = Core.BRITETIXEngine.Instance().CreateRecordList();

            for (int i = 0; i < sources.Length; i++)
            {
                recordList.Add(sources[i]);
            }
            TableIntf.Append(recordList);
        }

        public override void Delete(int index)
        {
            TableIntf.Delete(index);
        }

        public override void Remove(Core.IGSPRecord record)
        {
            TableIntf.Remove(record);
        }

        public override void Move(int fromIndex, int toIndex)
        {
            TableIntf.Move(fromIndex, toIndex);
        }

        public void Clear()
        {
            TableIntf.Clear();
        }

        public override Core.IGSPRecord Locate(string keyFields,
                                              object keyValues)
        {
            // Searches, lookups, seeks and sorting are answered by the underlying table with the
            // arguments unchanged.
            return TableIntf.Locate(keyFields, keyValues);
        }

        public override Core.IGSPRecord LocateEx(string condition,
                                               int fromIndex)
        {
            return TableIntf.LocateEx(condition, fromIndex);
        }

        public override object Lookup(string keyFields,
                                     object keyValues,
                                     string resultFields)
        {
            return TableIntf.Lookup(keyFields, keyValues, resultFields);
        }

        public override object LookupEx(string condition,
                                       string resultFields,
                                       int fromIndex)
        {
            return TableIntf.LookupEx(condition, resultFields, fromIndex);
        }

        public override int Seek(object keyValues, Core.TGSPSeekOption seekOption)
        {
            return TableIntf.Seek(keyValues, seekOption);
        }

        public override bool Seek(object keyValue, out int index, Core.TGSPSeekOption seekOption)
        {
            return TableIntf.Seek(keyValue, out index, seekOption);
        }

        public override void Sort(string fieldNames)
        {
            TableIntf.Sort(fieldNames);
        }

        public void Revert(Core.IGSPIntegerList ids)
        {
            TableIntf.Revert(ids);
        }

        /// <summary>
        /// 根据记录的编号取得相应的IGSPRecord对象。
        /// 前提条件：该IGSPTable对象实现了IGSPTableData接口。
        /// </summary>
        /// <param name="primaryKeyID">主键标识</param>
        /// <returns>找到的IGSPRecord对象。</returns>
        public Core.IGSPRecord FindByID(int primaryKeyID)
        {
            return TableIntf.FindByID(primaryKeyID);
        }

        public Braletor.GEP.Core.IGEPData EvalExpr(string expr)
        {
            // Expression evaluation, registration and variable analysis also go to the underlying
            // table.
            return TableIntf.EvalExpr(expr);
        }

        public Core.IGSPExprEvaluator RegisterExpr(string expr)
        {
            return TableIntf.RegisterExpr(expr);
        }

        public Core.IGSPVarInfo AnalyzeVarCode(string varCode)
        {
            return TableIntf.AnalyzeVarCode(varCode);
        }

        public Core.IGSPView CreateView(string filter,
                                        Core.BRITETIXFilterRecordEvent aOnFilterRecord = null)
        {
            // Views and record lists are created by the table, with the optional filter callback
            // passed through unchanged.
            return TableIntf.CreateView(filter, aOnFilterRecord);
        }

        public Core.IGSPView CreateStaticView(string filter,
                                              Core.BRITETIXFilterRecordEvent aOnFilterRecord = null)
        {
            return TableIntf.CreateStaticView(filter, aOnFilterRecord);
        }

        public Core.IGSPRecordList CreateRecordList(string filter,
                                                    Core.BRITETIXFilterRecordEvent aOnFilterRecord = null)
        {
            return TableIntf.CreateRecordList(filter, aOnFilterRecord);
        }
    }

    /// <summary>
    /// 定义一个GSPTable数据类
    /// </summary>
    [DefaultProperty("Database"),
     DesignTimeVisible(true),
     ToolboxBitmap(typeof(BRITETIXTable), "Components.BRITETIXTable.bmp"),
     ToolboxItem(true)]
    public class BRITETIXTable : BRITETIXTableProvider
    {
        /// <summary>
        /// Database that supplies the table; it changes only through the Database setter, so the
        /// event handlers stay attached to the current database.
        /// </summary>
        private BRITETIXDatabase _database;
        /// <summary>
        /// Name that OnActive looks up in the database.
        /// </summary>
        private string _tableName;

        #region IGSPClientTable 成员

        /// <summary>
        /// 获取或设置一个GSPDatabase数据集
        /// </summary>
        [Description(" 获取或设置数据库"),
         Category("BRITETIX"),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true)]
        public BRITETIXDatabase Database
        {
            get
            {
                return _database;
            }
            set
            {
                // Assigning the same database does nothing, which avoids detaching, reattaching
                // and rebuilding.
                if (value == this._database)
                {
                    return;
                }
                // Handlers move from the old database to the new one first, so the old database's
                // events no longer reach this table.
                this.DetachDatabaseEvents();
                this._database = value;
                this.AttachDatabaseEvents();
                // Clearing the database deactivates this table, while any other new database leads
                // to Rebuild.
                if (this._database == null)
                {
                    this.Deactive();
                    return;
                }
                this.Rebuild();
            }
        }

        /// <summary>
        /// 获取或设置一个Table表名
        /// </summary>
        [Description("获取或设置数据表名称"),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
         Browsable(true),
         TypeConverter("Braletor.BRITETIX.Design.BRITETIXTableNameTypeConverter," +
                       "Braletor.BRITETIX.Design"),
         Category("BRITETIX")]
        public override string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                if (value == _tableName)
                    return;
                // A new name leads to Rebuild, even when no Database is set yet.
                _tableName = value;
                Rebuild();
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override BRITETIXModelProvider Model
        {
            get
            {
                // Read from Database without a null check, so it throws while Database is unset.
                return Database.Model;
            }
        }
        #endregion

        #region 构造析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXTable()
            : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">IGSPComponent,Component拥有者</param>
        public BRITETIXTable(IGSPComponent owner)
            : base(owner)
        {
        }

        protected override void OnDispose()
        {
            // TableIntf is cleared, not disposed, before base.OnDispose runs, so the provider does
            // not dispose the table returned by Database.FindTable. Detaching the events stops the
            // database from calling back into a disposed component.
            this.Deactive();
            DetachDatabaseEvents();
            this.TableIntf = null;

            base.OnDispose();
        }
        #endregion

        protected override void OnBeforeActive(
            System.ComponentModel.CancelEventArgs e)
        {
            // Database is checked before TableName, and each failure throws
            // BRITETIXComponentException; the database is activated last, so it is active when
            // OnActive calls FindTable.
            base.OnBeforeActive(e);
            if (Database == null)
            {
                throw new BRITETIXComponentException(this, "Database属性未设置");
            }

            if (string.IsNullOrEmpty(TableName))
            {
                throw new BRITETIXComponentException(this, "TableName属性未设置");
            }

            Database.Active();
        }

        protected override void OnActive()
        {
            base.OnActive();
            if (TableIntf != null)
            {
                // A table left from an earlier activation belongs to the database, so only the
                // reference is dropped before it is looked up again.
                TableIntf = null;
            }

            this.TableIntf = Database.FindTable(this.TableName);
            // An unknown table name throws rather than leaving the component active with a null
            // table.
            if (this.TableIntf == null)
            {
                throw new BRITETIXComponentException(this,
                                                "TableName属性无效（数据库中找不到该表）!");
            }
        }

        #region 内部函数
        /// <summary>
        /// BeforeDeactive deactivates this table, AfterRebuild rebuilds it, and BeforeDispose
        /// clears Database.
        /// </summary>
        private void AttachDatabaseEvents()
        {
            if (_database != null)
            {
                _database.BeforeDeactive += OnDatabaseBeforeDeactive;
                _database.AfterRebuild += OnDatabaseAfterRebuild;
                _database.BeforeDispose += OnDatabaseBeforeDispose;
            }
        }

        private void DetachDatabaseEvents()
        {
            if (_database != null)
            {
                _database.BeforeDeactive -= OnDatabaseBeforeDeactive;
                _database.AfterRebuild -= OnDatabaseAfterRebuild;
                _database.BeforeDispose -= OnDatabaseBeforeDispose;
            }
        }

        private void OnDatabaseBeforeDeactive(object sender,
                                              CancelEventArgs e)
        {
            Deactive();
        }

        private void OnDatabaseAfterRebuild(object sender,
                                          EventArgs e)
        {
            Rebuild();
        }

        private void OnDatabaseBeforeDispose(object sender, EventArgs e)
        {
            // Assigning null runs the Database setter, which detaches these handlers and
            // deactivates this table before the database is disposed.
            Database = null;
        }
        #endregion
    }

    /// <summary>
    ///  定义一个GSPTableProxy数据类
    /// </summary>
    [DesignTimeVisible(true),
     ToolboxBitmap(typeof(BRITETIXTableProxy), "Components.BRITETIXTable.bmp"),
     ToolboxItem(true)]
    public class BRITETIXTableProxy : BRITETIXTableProvider
    {
        #region IGSPClientTableProxy 成员
        /// <summary>
        /// 获取或设置一个TableIntf
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Core.IGSPTable TableIntf
        {
            get
            {
                return base.TableIntf;
            }
            set
            {
                // Reassigning the same table does nothing.
                if (this.TableIntf == value)
                    return;
                // Deactive runs while the old table is still set, before null replaces it.
                if (value == null)
                    this.Deactive();
                base.TableIntf = value;
                // A non-null table activates the component at once, and Rebuild follows in both
                // cases.
                if (this.TableIntf != null)
                    this.Active();
                this.Rebuild();
            }
        }
        #endregion

        #region 构造析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXTableProxy() : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">IGSPComponent,Component拥有者</param>
        public BRITETIXTableProxy(IGSPComponent owner) : base(owner)
        {
        }
        #endregion

        protected override void OnBeforeActive(
            System.ComponentModel.CancelEventArgs e)
        {
            base.OnBeforeActive(e);
            // Activation requires an assigned table, because the proxy has no other way to obtain
            // one.
            if (TableIntf == null)
            {
                throw new BRITETIXComponentException(this, "TableIntf属性没有设置");
            }
        }

        protected override void OnDispose()
        {
            // Clearing through the setter deactivates the component and leaves base.OnDispose with
            // a null TableIntf, so the externally supplied table is not disposed.
            this.TableIntf = null;
            base.OnDispose();
        }
    }

    /// <summary>
    /// 临时数据表类
    /// </summary>
    [DesignTimeVisible(true),
     ToolboxBitmap(typeof(BRITETIXTempTable), "Components.BRITETIXTempTable.bmp"),
     ToolboxItem(true)]
    public class BRITETIXTempTable : BRITETIXTableProvider, IPersistentable
    {
        /// <summary>
        /// Holds XML text or a file path, depending on _persistentStyle; it starts empty, not null.
        /// </summary>
        private string _persistentValue = string.Empty;
        /// <summary>
        /// Chooses how OnActive loads data: psFromDFM reads PersistentValue as XML text, and any
        /// other style goes to the file branch.
        /// </summary>
        private PersistentStyle _persistentStyle = PersistentStyle.psFromFile;

        #region IPersistentable 成员
        /// <summary>
        /// 获取或设置临时表的持续数据类型
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(PersistentStyle.psFromFile),
         Description("获取或设置持久化方式"),
         Editor("Braletor.SmartPlatform.Design.TempTableStyleEditor," +
                       "Braletor.SmartPlatform.Design",
                       typeof(System.Drawing.Design.UITypeEditor))]
        public virtual PersistentStyle PersistentStyle
        {
            get
            {
                return _persistentStyle;
            }
            set
            {
                if (_persistentStyle == value)
                {
                    return;
                }

                // An active table is deactivated, switched and reactivated, so its data reloads
                // under the new style; an inactive table only stores the value.
                bool isActived = this.Actived;
                if (isActived)
                    Deactive();
                _persistentStyle = value;
                if (isActived)
                    Active();

            }
        }

        /// <summary>
        /// 获取或设置临时表持续值
        /// </summary>
        [Category("BRITETIX"),
         DefaultValue(null),
         Description("获取或设置持久化数据"),
         Editor("Braletor.BRITETIX.Design.TempTableEditor," +
                        "Braletor.BRITETIX.Design",
                        typeof(System.Drawing.Design.UITypeEditor))]
        public virtual string PersistentValue
        {
            get
            {
                return _persistentValue;
            }
            set
            {
                if (_persistentValue == value)
                {
                    return;
                }
                _persistentValue = value;

                // An inactive table only stores the new value, which OnActive reads on the next
                // activation.
                if (this.Actived)
                {
                    Rebuild();
                }
            }
        }

        /// <summary>
        /// 获取或设置持续文件路径名
        /// </summary>
        [Browsable(false),
         DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string FileName
        {
            get
            {
                // Gives PersistentValue only for psFromFile, so under any other style FileName is
                // null and the file branch of OnActive throws.
                if (_persistentStyle == WinForm.PersistentStyle.psFromFile)
                    return _persistentValue;
                return null;
            }
        }
        #endregion
        #region 构造析构函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public BRITETIXTempTable()
            : this(null)
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="owner">IGSPComponent,Component拥有者</param>
        public BRITETIXTempTable(IGSPComponent owner)
            : base(owner)
        {
        }
        #endregion

        protected override void OnActive()
        {
            base.OnActive();
            try
            {
                // Each activation starts from a new empty temporary table created by the engine,
                // which is then filled from XML.
                this.TableIntf = Core.BRITETIXEngine.Instance().CreateTempTable("",
                                                                      null,
                                                                      null);
                if (PersistentStyle == WinForm.PersistentStyle.psFromDFM)
                {
                    // An empty PersistentValue under psFromDFM leaves the table empty without
                    // error.
                    if (!string.IsNullOrEmpty(this.PersistentValue))
                    {
                        Braletor.Common.Xml.IXMLDocument doc
                            = Braletor.Common.Xml.XMLUtils.Create(true, true);
                        doc.XML = this.PersistentValue;
                        new Core.BRITETIXTableXMLReader("2.3.11",
                                              false).Read(doc, TableIntf);
                    }
                }
                else
                {
                    // The name is checked before the file's existence, and each failure raises
                    // BRITETIXComponentException naming this component.
                    if (string.IsNullOrEmpty(FileName))
                    {
                        throw new BRITETIXComponentException(this,
                                                        string.Format("{0}的FileName属性未设置!",
                                                        Name));
                    }
                    if (!System.IO.File.Exists(FileName))
                    {
                        throw new BRITETIXComponentException(this,
                                                        string.Format("{0}的FileName属性无效（{1}不存在）!",
                                                        Name,
                                                        FileName));
                    }

                    new Core.BRITETIXTableXMLReader("2.3.11",
                                               false).Read(FileName, TableIntf);
                }
            }
            catch
            {
                // Any failure, including the two checks above, clears TableIntf before rethrowing,
                // so a failed activation leaves no partly loaded table assigned.
                this.TableIntf = null;
                throw;
            }
        }
    }


    /// <summary>
    /// List of GSPDBParam that also implements IGSPComponent, so it can be passed as the sender to
    /// BRITETIXDataSourceVarHandler in TransValue. Its component members are minimal, and it always
    /// reports itself as active.
    /// </summary>
    public class GSPDBParameters : List<GSPDBParam>, IGSPComponent
    {
        private IGSPComponent _owner;
        /// <summary>
        /// Child collection created once, with this list as its owner, and never replaced.
        /// </summary>
        private BRITETIXComponentCollection _childs;

        /// <summary>
        /// The owner is stored directly here; only the Owner setter adds this list to an owner's
        /// Childs or removes it.
        /// </summary>
        public GSPDBParameters(IGSPComponent owner)
        {
            _owner = owner;
            _childs = new BRITETIXComponentCollection(this);
        }

        /// <summary>
        /// Linear search that returns the first parameter whose Code is equal by ordinary string
        /// equality, skipping null entries; returns null when nothing matches.
        /// </summary>
        public GSPDBParam Find(string code)
        {
            foreach (GSPDBParam dbp in this)
            {
                if (dbp != null && dbp.Code == code)
                {
                    return dbp;
                }
            }
            return null;
        }

        private bool TransDataSourceVarCode(IGSPComponent sender,
                                            string expr,
                                            out string transExpr)
        {
            // A blank expression returns true with expr unchanged. Otherwise the handler decides,
            // and on false transExpr still holds the original expr.
            transExpr = expr;
            if (expr.Trim() == "")
            {
                return true;
            }

            bool result;

            // The using block disposes the handler after its translated text has been read.
            using (BRITETIXDataSourceVarHandler handler = new BRITETIXDataSourceVarHandler(sender, expr, null, null, null))
            {
                result = handler.CanTransExpr;
                if (result)
                {
                    transExpr = handler.TransExpr;
                }
            }

            return result;
        }

        public static Braletor.GEP.Core.IGEPData CreateData(string value,
                                                          byte gepDataType)
        {
            // Parses value as an expression, evaluates it with no context and returns the parser's
            // Result; the finally block disposes the parser whether or not evaluation throws.
            Braletor.GEP.Core.IGEPParser parser = Core.BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
            try
            {
                parser.SetExpression(value, null, null, null, null, null);
                parser.Evaluate(null, null, null);
                return parser.Result;
            }
            finally
            {
                Braletor.Common.GrandSysUtils.DisposeObject(parser, true);
            }
        }

        /// <summary>
        ///  数据源变量置换,将参数列表的参数值用数据源中的变量替换
        /// </summary>
        public void TransValue()
        {
            string transValue = string.Empty;
            Braletor.GEP.Core.IGEPData newData = null;

            // Parameters get EvalTransValue in list order; the first one that cannot be translated
            // throws, leaving earlier parameters updated and later ones untouched.
            for (int i = 0; i < Count; i++)
            {
                // An empty or null value skips translation and is evaluated as it stands.
                if (string.IsNullOrEmpty(this[i].Value))
                {
                    newData = CreateData(this[i].Value, (byte)this[i].GEPDataType);
                    this[i].EvalTransValue = newData;
                }
                else
                {
                    // This list itself is passed as the sender for the translation.
                    if (!TransDataSourceVarCode(this, this[i].Value, out transValue))
                    {
                        // The message carries the parameter code and its untranslated value.
                        throw new System.Exception(string.Format("[参数[{0} = {1}]无法置换", this[i].Code, this[i].Value));
                    }

                    newData = CreateData(transValue, (byte)this[i].GEPDataType);
                    this[i].EvalTransValue = newData;
                }
            }
        }

        #region IGSPComponent 成员

        public string Name
        {
            get;
            set;
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IGSPComponent Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // The same owner does nothing; otherwise this list leaves the old owner's Childs
                // before joining the new one's.
                if (value == _owner)
                    return;
                if (_owner != null)
                    _owner.Childs.Remove(this);
                if (value != null)
                    value.Childs.Add(this);
                _owner = value;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BRITETIXComponentCollection Childs
        {
            get
            {
                return _childs;
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        bool IGSPComponent.Actived
        {
            // Always active: Active, Deactive and Rebuild do nothing, and ActiveState reads true
            // and ignores assignments.
            get { return true; }
        }

        void IGSPComponent.Active()
        {
        }

        void IGSPComponent.Deactive()
        {
        }

        bool IGSPComponent.ActiveState
        {
            get
            {
                return ((IGSPComponent)this).Actived;
            }
            set
            {
            }
        }

        void IGSPComponent.Rebuild()
        {
        }
        #endregion

        #region IDisposable 成员
        /// <summary>
        /// Dispose does nothing, so the parameters and the child collection keep their contents.
        /// </summary>
        public void Dispose()
        {
        }
        #endregion
    }
}
