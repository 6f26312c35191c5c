/*
 * Defines the list of record rules and the field rule that maps one source expression onto one
 * target field. Both read and write their settings as XML, and both take part in the compile pass.
 * The record rule list records itself in the shared context and compiles each rule. A field rule
 * resolves its target field and source expression against the current source and target table
 * schemas, caching field indexes, foreign-key flags and master tables, and throws when a name or
 * expression does not fit.
 */
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule {

	using System;
	using Braletor.Common.Xml;
	using Braletor.BRITETIX.Core;

	public class BRITETIXRecordRules : System.Collections.Generic.List<BRITETIXRecordRule> {
		/// <summary>
		/// Writes one "o:RecordRule" child per rule, in list order.
		/// </summary>
		public void SaveToXML(IXMLNode node) {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].SaveToXML(node.AddChild("o:RecordRule"));
			}
		}

		/// <summary>
		/// Clears the list, then turns every child node into a rule whatever its element name, so
		/// order on load follows node order.
		/// </summary>
		public void LoadFromXML(IXMLNode node) {
			this.Clear();
			BRITETIXRecordRule ele;
			for (int i = 0; i < node.Childs.Count; i ++) {
				ele = new BRITETIXRecordRule();
				IXMLNode xchild = node.Childs[i];
				ele.LoadFromXML(xchild);
                this.Add(ele);
			}
		}

		internal void Compile(BRITETIXDataTransferRule.CompileContext context) {
			// Published before the rules compile so a field rule below can tell, through its type,
			// whether it belongs to extend record rules.
			context.RecordRules = this;
			for (int i = 0; i < Count; i++) {
				this[i].Compile(context);
			}
		}
	}

	/// <summary>
	/// Adds no members; only its type matters, since field rule errors test context.RecordRules
	/// against it to set the extend flag.
	/// </summary>
	public class BRITETIXExtendRecordRules : BRITETIXRecordRules {
	}

	/// <summary>
	/// Maps one source expression to one target field. Settings come from XML; the index,
	/// foreign-key and master-table members are not saved and are only filled by Compile.
	/// </summary>
	public class BRITETIXFieldRule {
		public const string SInvalidFieldName = "源表[{0}] 目标表[{1}] 非法字段名[{2}]";
		public const string SSourceExprIsNull = "源表[{0}] 目标表[{1}] 源表达式不能为空";
		public const string SSourceNotIsNestedTable = "源字段[{0}]不能为嵌套表字段";
		public const string SSourceExprIsNotInt = "源表达式[{0}]数据类型不是整型";
		protected string _sourceExpr;
        protected string _targetFieldName;
		private bool _isImportField = true;     // 是否导入字段
		private string _importCondition;        // 导入条件
		private bool _isOverrideField;
		private string _overrideCondition;      // 覆盖条件
		private bool _isMatchKeyField;			// 匹配关键字段
		private bool _isRequired;				// 是否为必须提供的字段
		/// <summary>
		/// Both indexes stay -1 until Compile, and the source index stays -1 after it when the
		/// expression is a custom variable or not a plain field name.
		/// </summary>
		private int _sourceFieldIndex = -1;     // 源字段位置
		private int _targetFieldIndex = -1;     // 目标字段位置
		private bool _targetFieldIsForeignKey;  // 目标字段是否是外键字段
		private bool _sourceFieldIsForeignKey;     // 源字段是否是外键字段
		/// <summary>
		/// Not touched by loading, saving or Compile; only the setter changes it.
		/// </summary>
		private int _targetForeignKeyValue;     // 目标外键字段的值（子表记录点击增加之后，对应的主表记录焦点在子表记录上面）
		private IGSPFieldSchema _targetFieldSchema;    // 目标字段
		private IGSPTableSchema _sourceMasterTableSchema; // 源表作为外键的主表
		private IGSPTableSchema _targetMasterTableSchema; // 目标表作为外键的主表
		private BRITETIXTargetTable _targetMasterTable;
		private BRITETIXSourceTable _sourceMasterTable;

        /// <summary>
        /// 源表达式，如果数据来源于源表字段，则为源表字段；如果来源于主表中的值（如当前外键指向的记录对应的某个值），则为"主源表全名&!外键字段全名!目标主表字段名"，如果该外键需要与主源表关联，则在key中置位指定匹配字段
        /// </summary>
        public string SourceExpr {
            get { return _sourceExpr; }
            set { _sourceExpr = value; }
        }

        /// <summary>
        /// 目标字段名
        /// </summary>
        public string TargetFieldName {
            get { return _targetFieldName; }
            set { _targetFieldName = value; }
        }

        /// <summary>
        /// 是否是导入字段
        /// </summary>
        public bool IsImportField {
            get { return _isImportField; }
            set { _isImportField = value; }
        }

        /// <summary>
        /// 字段导入条件
        /// </summary>
        public string ImportCondition {
            get { return _importCondition; }
            set { _importCondition = value; }
        }

        /// <summary>
        /// 是否是覆盖字段
        /// </summary>
        public bool IsOverrideField {
            get { return _isOverrideField; }
            set { _isOverrideField = value; }
        }

        /// <summary>
        /// 字段覆盖条件
        /// </summary>
        public string OverrideCondition {
            get { return _overrideCondition; }
            set { _overrideCondition = value; }
        }

        /// <summary>
        /// 是否为关键字段，用于匹配行
        /// </summary>
        public bool IsMatchKeyField {
            get { return _isMatchKeyField; }
            set { _isMatchKeyField = value; }
        }

        public bool IsRequired {
            get { return _isRequired; }
            set { _isRequired = value; }
        }

        /// <summary>
        /// 目标表字段名位置（索引号）
        /// </summary>
        public int TargetFieldIndex {
            get { return _targetFieldIndex; }
        }

        /// <summary>
        /// 源表字段位置（索引号）
        /// </summary>
        public int SourceFieldIndex {
            get { return _sourceFieldIndex; }
        }

		/// <summary>
		/// 源字段是否为外键
		/// </summary>
		public bool SourceFieldIsForeignKey {
			get { return _sourceFieldIsForeignKey; }
		}

		/// <summary>
		/// 目标字段是否为外键
		/// </summary>
		public bool TargetFieldIsForeignKey {
			get { return _targetFieldIsForeignKey; }
		}

		/// <summary>
		/// 获得目标字段，此字段必须有效
		/// </summary>
		public IGSPFieldSchema TargetFieldSchema {
			get { return _targetFieldSchema; }
		}

		/// <summary>
		/// 获得源表作为外键的主表
		/// </summary>
		public IGSPTableSchema SourceMasterTableSchema {
			get { return _sourceMasterTableSchema; }
		}

		/// <summary>
		/// 获得目标表作为外键的主表
		/// </summary>
		public IGSPTableSchema TargetMasterTableSchema {
			get { return _targetMasterTableSchema; }
		}

		/// <summary>
		/// 获得源表管理的主表
		/// </summary>
		public BRITETIXSourceTable SourceMasterTable {
			get { return _sourceMasterTable; }
		}

		/// <summary>
		/// 获得目标表管理的主表
		/// </summary>
		public BRITETIXTargetTable TargetMasterTable {
			get { return _targetMasterTable; }
		}

		/// <summary>
		/// 目标字段为外键时，目标外键字段的值，如果该值非空，则优先使用该值，这个字段是为方便记录插入时，
		/// 动态维护相关主表记录焦点
		/// </summary>
		public int TargetForeignKeyValue {
			get { return _targetForeignKeyValue; }
			set { _targetForeignKeyValue = value; }
		}

		/// <summary>
		/// Attributes are optional; a missing one keeps the current value, so an absent
		/// a:IsImportField leaves the default true.
		/// </summary>
		public void LoadFromXML(IXMLNode node) {
			if (node.Attributes["a:SourceExpr"] != null) {
				this._sourceExpr = node.Attributes["a:SourceExpr"].AsString;
			}
			if (node.Attributes["a:TargetFieldName"] != null) {
				this._targetFieldName = node.Attributes["a:TargetFieldName"].AsString;
			}
			if (node.Attributes["a:IsImportField"] != null) {
				this._isImportField = node.Attributes["a:IsImportField"].AsBoolean;
			}
			if (node.Attributes["a:ImportCondition"] != null) {
				this._importCondition = node.Attributes["a:ImportCondition"].AsString;
			}
			if (node.Attributes["a:IsOverrideField"] != null) {
				this._isOverrideField = node.Attributes["a:IsOverrideField"].AsBoolean;
			}
			if (node.Attributes["a:OverrideCondition"] != null) {
				this._overrideCondition = node.Attributes["a:OverrideCondition"].AsString;
			}
			if (node.Attributes["a:IsMatchKeyField"] != null) {
				this._isMatchKeyField = node.Attributes["a:IsMatchKeyField"].AsBoolean;
			}
			if (node.Attributes["a:IsRequired"] != null) {
				this._isRequired = node.Attributes["a:IsRequired"].AsBoolean;
			}
		}

		/// <summary>
		/// Writes all eight settings every time; the compiled members are left out and rebuilt by
		/// Compile.
		/// </summary>
		public void SaveToXML(IXMLNode node) {
			node.Attributes["a:SourceExpr"].AsString = this._sourceExpr;
			node.Attributes["a:TargetFieldName"].AsString = this._targetFieldName;
			node.Attributes["a:IsImportField"].AsBoolean = this._isImportField;
			node.Attributes["a:ImportCondition"].AsString = this._importCondition;
			node.Attributes["a:IsOverrideField"].AsBoolean = this._isOverrideField;
			node.Attributes["a:OverrideCondition"].AsString = this._overrideCondition;
			node.Attributes["a:IsMatchKeyField"].AsBoolean = this._isMatchKeyField;
			node.Attributes["a:IsRequired"].AsBoolean = this._isRequired;
		}

		/// <summary>
		/// Expects context.SourceTable, context.TargetTable, context.TableRule and
		/// context.RecordRule to be set for the rule being compiled; the resolved members are
		/// overwritten on each call.
		/// </summary>
		internal void Compile(BRITETIXDataTransferRule.CompileContext context) {
			// Set first so each exception below carries this field rule.
			context.FieldRule = this;
			//处理目标字段
			IGSPFieldSchema targetField = context.TargetTable.TableSchema.FieldSchemas.Find(this._targetFieldName);
			_targetFieldSchema = targetField;
			// An unknown target field name stops compilation with BRITETIXFieldRuleException.
			if (targetField == null) {
				throw new BRITETIXFieldRuleException(string.Format(SInvalidFieldName, context.SourceTable.FullName, context.TargetTable.FullName, this._targetFieldName),
					context.FieldRule, context.RecordRule, context.TableRule, context.RecordRules is BRITETIXExtendRecordRules);
			}
			this._targetFieldIndex = targetField.Index;
			this._targetFieldIsForeignKey = targetField.FieldKind == TGSPFieldKind.fkForeignKey;
			// A foreign-key target takes its master table schema from the foreign key field schema
			// and looks up the matching target table; any other kind clears both so a recompile
			// does not keep stale values.
			if (targetField.FieldKind == TGSPFieldKind.fkForeignKey) {
				this._targetMasterTableSchema = (targetField as IGSPForeignKeyFieldSchema).MasterTableSchema;
				_targetMasterTable = context.TargetTables.Find(_targetMasterTableSchema);
			}
            else {
				this._targetMasterTableSchema = null;
				this._targetMasterTable = null;
			}

			//处理源表达式
			if (string.IsNullOrEmpty(this._sourceExpr)) {
				throw new BRITETIXFieldRuleException(string.Format(SSourceExprIsNull, context.SourceTable.FullName, context.TargetTable.FullName, this._targetFieldName),
					context.FieldRule, context.RecordRule, context.TableRule, context.RecordRules is BRITETIXExtendRecordRules);
			}
			IGSPFieldSchema sourceField;
			string sourceExpr = this._sourceExpr;
			// A leading '&' marks a constructed foreign key field, a leading '?' ("?" or "??") a
			// custom variable, and anything else a plain source field name.
			if (sourceExpr[0] == '&') { // 构造的外键字段
				// For example "&DeptID" is looked up as "DeptID" and must be a foreign key field,
				// "?x" yields no source field, and "Name" is looked up directly.
				sourceExpr = this._sourceExpr.Substring(1);
				sourceField = context.SourceTable.TableSchema.FieldSchemas.Find(sourceExpr);
				// The constructed form must name a foreign key field; any other kind is
				// rejected.
				if (sourceField == null || sourceField.FieldKind != TGSPFieldKind.fkForeignKey) {
					throw new BRITETIXFieldRuleException(string.Format(SInvalidFieldName, context.SourceTable.FullName, context.TargetTable.FullName, this._targetFieldName),
					context.FieldRule, context.RecordRule, context.TableRule, context.RecordRules is BRITETIXExtendRecordRules);
				}
			}
			else if (sourceExpr[0]=='?'){ //自定义变量
                sourceField = null;
            }
			else{
				// A plain expression that matches no field is not an error here; sourceField is
				// null and the expression is only checked further when the target is a foreign
				// key.
				sourceField = context.SourceTable.TableSchema.FieldSchemas.Find(sourceExpr);
			}
			// Nested-table source fields are rejected with a plain BRITETIXException carrying no
			// rule objects.
			if (sourceField != null && sourceField.FieldKind == TGSPFieldKind.fkNestedTable) {
				throw new BRITETIXException(string.Format(SSourceNotIsNestedTable, sourceField.FieldName));
			}
			if (sourceField != null) {
				this._sourceFieldIndex = sourceField.Index;
				this._sourceFieldIsForeignKey = sourceField.FieldKind == TGSPFieldKind.fkForeignKey;
			}
			else {
				this._sourceFieldIndex = -1;
				this._sourceFieldIsForeignKey = false;
			}
			// Source master table data is resolved only for foreign-key sources and cleared
			// otherwise.
			if (_sourceFieldIsForeignKey) {
				this._sourceMasterTableSchema = (sourceField as IGSPForeignKeyFieldSchema).MasterTableSchema;
				_sourceMasterTable = context.SourceTables.Find(_sourceMasterTableSchema);
			}
            else {
				this._sourceMasterTableSchema = null;
				this._sourceMasterTable = null;
			}

            // A foreign-key target needs a source expression that checks as a long integer in the
            // source schema; custom variables skip the check. The stored expression is passed
            // whole, including any leading '&'.
            if (_targetFieldIsForeignKey && SourceExpr[0] != '?' && !context.SourceTable.TableSchema.CheckExpr(_sourceExpr, TGSPDataType.dtLongInt)) {
			    throw new BRITETIXException(String.Format(SSourceExprIsNotInt, _sourceExpr));
			}
		}
	}

}
