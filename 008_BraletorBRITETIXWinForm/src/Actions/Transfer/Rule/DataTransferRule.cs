/*
 * Holds a data transfer rule: the source tables, the target tables, and the table rules that map
 * one onto the other, along with exception types that carry the rule object at fault. Load reads
 * optional attributes and replaces all three collections from their child nodes. It then binds
 * each table rule to its source and target table by splitting the stored "database.table" names.
 * Save writes the same shape back under fixed a:, c: and o: prefixes. Compile stores the two
 * models and walks sources, targets and then table rules with one shared CompileContext; clearing
 * DesignState runs that same compile.
 */
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule {
    using System;
	using System.Collections.Generic;
	using System.ComponentModel.Design;
    using System.Data;
    using System.Windows.Forms;
    using Braletor.Common.Xml;
    using Braletor.BRITETIX.Core;

	/// <summary>
	/// Carries the source table involved; the two-argument constructor passes error code -1.
	/// </summary>
	public class BRITETIXSourceTableException : BRITETIXException {
		private BRITETIXSourceTable _sourceTable;

		public BRITETIXSourceTable SourceTable {
			get { return _sourceTable; }
		}

		public BRITETIXSourceTableException(string message, BRITETIXSourceTable table)
			: this(message, table, -1) {
		}

		public BRITETIXSourceTableException(string message, BRITETIXSourceTable table, int errorCode)
			: base(message, errorCode) {
			_sourceTable = table;
		}
	}

	public class BRITETIXTargetTableException : BRITETIXException {
		private BRITETIXTargetTable _targetTable;

		public BRITETIXTargetTable TargetTable {
			get { return _targetTable; }
		}

		/// <summary>
		/// Leaves TargetTable null and uses the base constructor without an error code; the other
		/// two constructors attach the table, with -1 when no code is given.
		/// </summary>
		public BRITETIXTargetTableException(string message)
			: base(message) {
		}

		public BRITETIXTargetTableException(string message, BRITETIXTargetTable table, int errorCode)
			: base(message, errorCode) {
			_targetTable = table;
		}

		public BRITETIXTargetTableException(string message, BRITETIXTargetTable table)
			: this(message, table, -1) {
		}
	}

	/// <summary>
	/// Carries the table rule involved; without an explicit code the error code is -1.
	/// </summary>
	public class BRITETIXTableRuleException : BRITETIXException {
		private BRITETIXTableRule _tableRule;

		public BRITETIXTableRule TableRule {
			get { return _tableRule; }
		}

		public BRITETIXTableRuleException(string message, BRITETIXTableRule tableRule)
			: this(message, tableRule, -1) {
		}

		public BRITETIXTableRuleException(string message, BRITETIXTableRule tableRule, int errorCode)
			: base(message, errorCode) {
			_tableRule = tableRule;
		}
	}

	public class BRITETIXRecordRuleException : BRITETIXException {
		private BRITETIXRecordRule _recordRule;
		private BRITETIXTableRule _tableRule;
		private bool _isExtendFieldRule;

		public BRITETIXRecordRule RecordRule {
			get { return _recordRule; }
		}

		/// <summary>
		/// Returns the same rule as RecordRule, but only when the exception was flagged as an
		/// extend record rule; otherwise null.
		/// </summary>
		public BRITETIXRecordRule OwnerRecordRule {
			get {
                if (this.IsExtendRecordRule) {
                    return _recordRule;
                }
                return null;
			}
		}

		public BRITETIXTableRule TableRule {
			get { return _tableRule; }
		}

		public bool IsExtendRecordRule {
			get { return _isExtendFieldRule; }
		}

		public BRITETIXRecordRuleException(string message, BRITETIXRecordRule recordRule, BRITETIXTableRule tableRule, bool isExtendFieldRule)
			: this(message, recordRule, tableRule, isExtendFieldRule, -1) {
		}

		public BRITETIXRecordRuleException(string message, BRITETIXRecordRule recordRule, BRITETIXTableRule tableRule, bool isExtendFieldRule, int errorCode)
			: base(message, errorCode) {
			_recordRule = recordRule;
			_tableRule = tableRule;
			_isExtendFieldRule = isExtendFieldRule;
		}
	}

	public class BRITETIXFieldRuleException : BRITETIXException {
		private BRITETIXFieldRule _fieldRule;
		private BRITETIXRecordRule _recordRule;
		private BRITETIXTableRule _tableRule;
		private bool _isExtendFieldRule;

		public BRITETIXFieldRule FieldRule {
			get { return _fieldRule; }
		}

		public BRITETIXRecordRule RecordRule {
			get { return _recordRule; }
		}

		/// <summary>
		/// Like the record-rule variant, gives back the record rule only for extend field rules and
		/// null otherwise, while RecordRule is returned regardless.
		/// </summary>
		public BRITETIXRecordRule OwnerRecordRule {
			get {
                if (this.IsExtendFieldRule) {
                    return _recordRule;
                }
                return null;
			}
		}

		public BRITETIXTableRule TableRule {
			get { return _tableRule; }
		}

		public bool IsExtendFieldRule {
			get { return _isExtendFieldRule; }
		}

		public BRITETIXFieldRuleException(string message, BRITETIXFieldRule fieldRule, BRITETIXRecordRule recordRule, BRITETIXTableRule tableRule, bool isExtendFieldRule)
			: this(message, fieldRule, recordRule, tableRule, isExtendFieldRule, -1) {
		}

		public BRITETIXFieldRuleException(string message, BRITETIXFieldRule fieldRule, BRITETIXRecordRule recordRule, BRITETIXTableRule tableRule, bool isExtendFieldRule, int errorCode)
			: base(message, errorCode) {
			_fieldRule = fieldRule;
			_recordRule = recordRule;
			_tableRule = tableRule;
			_isExtendFieldRule = isExtendFieldRule;
		}
	}

	/// <summary>
	/// Carries both the record-level rule and its table rule; the short constructor passes error
	/// code -1.
	/// </summary>
	public class BRITETIXRecordLevelRuleException : BRITETIXException {
		private BRITETIXRecordLevelRule _recordLevelRule;
		private BRITETIXTableRule _tableRule;

		public BRITETIXRecordLevelRule RecordLevelRule {
			get { return _recordLevelRule; }
		}

		public BRITETIXTableRule TableRule {
			get { return _tableRule; }
		}

		public BRITETIXRecordLevelRuleException(string message, BRITETIXRecordLevelRule recordLevelRule, BRITETIXTableRule tableRule)
			: this(message, recordLevelRule, tableRule, -1) {
		}

		public BRITETIXRecordLevelRuleException(string message, BRITETIXRecordLevelRule recordLevelRule, BRITETIXTableRule tableRule, int errorCode)
			: base(message, errorCode) {
			_recordLevelRule = recordLevelRule;
			_tableRule = tableRule;
		}
	}

	/// <summary>
	/// 数据转换规则
	/// </summary>
	public class BRITETIXDataTransferRule {
        /// <summary>
        /// 数据转换基本数据结构的版本号，不具备向下兼容。
        /// </summary>
		internal const string CGSPDataTransferVersion = "2.0.1";
		/// <summary>
		/// Format string filled with the offending "database.table" full name when a table rule
		/// cannot be bound after loading.
		/// </summary>
		public const string SInvalidTableFullName = "非法表名[{0}]";
        /// <summary>
        /// 加载过程中读取的数据规则的版本号，主要用于区分旧格式转换。
        /// </summary>
		internal static string GDataVersion;

		private IGSPModel _sourceModel;
		private IGSPModel _targetModel;
		private BRITETIXSourceTables _sourceTables;
		private BRITETIXTargetTables _targetTables;
		private BRITETIXTableRules _tableRules;
		private string _name;
		/// <summary>
		/// Starts true; it is changed only through the DesignState setter, which compiles before
		/// clearing it.
		/// </summary>
		private bool _designState = true;
		private bool _checkTargetTableName = true;
		private bool _checkSourceTableName = true;

		/// <summary>
		/// The table rule collection is given this rule as its owner at construction.
		/// </summary>
		public BRITETIXDataTransferRule() {
			_sourceTables = new BRITETIXSourceTables();
			_targetTables = new BRITETIXTargetTables();
			_tableRules = new BRITETIXTableRules(this);
		}

		/// <summary>
		/// 规则的名字
		/// </summary>
		public string Name {
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// 表示该转换规则是否被编译过
		/// </summary>
		public bool DesignState {
			get { return _designState; }
			// Setting true only stores the flag. Setting false compiles with the stored models
			// first and stores the flag afterwards, so if Compile throws the flag keeps its old
			// value.
			set {
				if (value) {
                    _designState = value; 
				}
				else {
					// Uses the models held in SourceModel and TargetModel, so those must be
					// assigned before DesignState is set to false.
					Compile(_sourceModel, _targetModel);
				    _designState = value; 
				}
			}
		}

		/// <summary>
		/// 源模型
		/// </summary>
		public IGSPModel SourceModel {
			get { return _sourceModel; }
			set { _sourceModel = value; }
		}

		/// <summary>
		/// 目标模型
		/// </summary>
		public IGSPModel TargetModel {
			get { return _targetModel; }
			set { _targetModel = value; }
		}

		/// <summary>
		/// 源表集合
		/// </summary>
		public BRITETIXSourceTables SourceTables {
			get { return _sourceTables; }
		}

		/// <summary>
		/// 目标表集合
		/// </summary>
		public BRITETIXTargetTables TargetTables {
			get { return _targetTables; }
		}

		/// <summary>
		/// 表规则集合
		/// </summary>
		public BRITETIXTableRules TableRules {
			get { return _tableRules; }
		}

		/// <summary>
		/// 是否检查源表的连接名和表名是否有变更
		/// </summary>
		public bool CheckSourceTableName {
			get { return _checkSourceTableName; }
			set { _checkSourceTableName = value; }
		}

		/// <summary>
		/// 是否检查目标表的连接名和表名是否有变更
		/// </summary>
		public bool CheckTargetTableName {
			get { return _checkTargetTableName; }
			set { _checkTargetTableName = value; }
		}

		/// <summary>
		/// 从文件中加载规则
		/// </summary>
		/// <param name="filepath"></param>
		public void LoadFromFile(string filepath) {
            IXMLDocument doc = XMLUtils.Create(true);
			doc.LoadFromFile(filepath);
			LoadFromXML(doc.DocumentElement);
		}

		/// <summary>
		/// 保存规则到文件中
		/// </summary>
		/// <param name="filename"></param>
		public void SaveToFile(string filename) {
			IXMLDocument doc = XMLUtils.Create(true);
			// Builds a fresh "o:DataTransferRule" element and fills it through the node overload
			// before the document is written out.
			IXMLNode node = doc.CreateElement("o:DataTransferRule");
			SaveToXML(node);
			doc.SaveToFile(filename);
		}

		/// <summary>
		/// 从XML对象中加载规则
		/// </summary>
		/// <param name="doc"></param>
		public void LoadFromXML(IXMLDocument doc) {
			LoadFromXML(doc.DocumentElement);
		}

		/// <summary>
		/// 保存规则到XML对象中
		/// </summary>
		/// <param name="doc"></param>
		public void SaveToXML(IXMLDocument doc) {
		    // Reuses an existing root by dropping its children and renaming it to
		    // "DataTransferRule", without the o: prefix that SaveToFile uses; otherwise a new
		    // element of that name is created, and the rule is then written into the document
		    // element.
		    if (doc.DocumentElement != null) {
		        doc.DocumentElement.Childs.Clear();
                doc.DocumentElement.Name = "DataTransferRule";
            }
		    else {
                doc.CreateElement("DataTransferRule");
            }
			SaveToXML(doc.DocumentElement);
		}

		/// <summary>
		/// 从XML节点中加载规则
		/// </summary>
		/// <param name="node"></param>
		public void LoadFromXML(IXMLNode node) {
            //存有数据库的结点的版本号
            if (node.Attributes["a:Version"] != null) {
                GDataVersion = node.Attributes["a:Version"].AsString;
            }
			// Every attribute is optional: a missing one keeps the value already in the field, so
			// loading into a used instance can carry over old flags and name.
			if (node.Attributes["a:CheckSourceTableName"] != null) {
				_checkSourceTableName = node.Attributes["a:CheckSourceTableName"].AsBoolean;
			}
			if (node.Attributes["a:CheckTargetTableName"] != null) {
				_checkTargetTableName = node.Attributes["a:CheckTargetTableName"].AsBoolean;
			}
			if (node.Attributes["Name"] != null) {
				_name = node.Attributes["Name"].AsString;
			}
            IXMLNode xSrcTables = node.Childs["o:SourceTables"];
            // Each collection is cleared before its child node is looked at, so a missing node
            // leaves it empty rather than keeping earlier content.
            this._sourceTables.Clear();
            if (xSrcTables != null) {
                this._sourceTables.LoadFromXML(xSrcTables);
            }

            IXMLNode xTargetTables = node.Childs["o:TargetTables"];
			this._targetTables.Clear();
			if (xTargetTables != null) {
				this._targetTables.LoadFromXML(xTargetTables);
			}
			else {
				this._targetTables.Clear();
			}

            IXMLNode xTableRules = node.Childs["o:TableRules"];
			this._tableRules.Clear();
			if (xTableRules != null) {
				this._tableRules.LoadFromXML(xTableRules);
			}

			//为表规则设置源表和目标表
            int p;
            string strDatabaseName;
            string strTableName;
			// Binding runs only after all three collections are loaded, so a failure here leaves
			// the tables and rules already replaced. Names split at the first '.':
			// "Sales.Order.Items" gives database "Sales" and table "Order.Items"; a name with no
			// '.' makes IndexOf return -1 and Substring throw ArgumentOutOfRangeException.
			foreach (BRITETIXTableRule rule in this._tableRules) {
				p = rule.SourceTableFullName.IndexOf('.');
				strDatabaseName = rule.SourceTableFullName.Substring(0, p);
				strTableName = rule.SourceTableFullName.Substring(p+1);
				rule.SourceTable = this.FindSourceTable(strDatabaseName, strTableName);
				// A rule naming a table that is not in the loaded list stops the load with
				// BRITETIXTableRuleException.
				if (rule.SourceTable == null) {
					throw new BRITETIXTableRuleException(
						string.Format(SInvalidTableFullName, rule.SourceTableFullName),
						rule
						);
				}
				// The target name is split the same way only after the source table was found, so
				// a rule bad on both sides reports its source name.
				p = rule.TargetTableFullName.IndexOf('.');
				strDatabaseName = rule.TargetTableFullName.Substring(0, p);
				strTableName = rule.TargetTableFullName.Substring(p+1);
				rule.TargetTable = this.FindTargetTable(strDatabaseName, strTableName);
				if (rule.TargetTable == null) {
					throw new BRITETIXTableRuleException(
						string.Format(SInvalidTableFullName, rule.TargetTableFullName),
						rule
					);
				}
			}
		}

		/// <summary>
		/// 保存规则到XML节点中
		/// </summary>
		/// <param name="node"></param>
		public void SaveToXML(IXMLNode node) {
			// Clearing the children first lets the same node be saved to repeatedly without
			// duplicating the three collection nodes.
			node.Childs.Clear();
			node.Attributes["Name"].AsString = _name;
			node.Attributes["xmlns:a"].AsString = "attribute";
			node.Attributes["xmlns:c"].AsString = "collection";
			node.Attributes["xmlns:o"].AsString = "object";
			// Always writes the current version constant, not GDataVersion, so a rule loaded from
			// an older file is saved with the current version number.
			node.Attributes["a:Version"].AsString = BRITETIXDataTransferRule.CGSPDataTransferVersion;
			node.Attributes["a:CheckSourceTableName"].AsBoolean = _checkSourceTableName;
			node.Attributes["a:CheckTargetTableName"].AsBoolean = _checkTargetTableName;

			// Children are written in the order source tables, target tables, table rules; loading
			// finds them by name.
			this._sourceTables.SaveToXML(node.AddChild("o:SourceTables"));
			this._targetTables.SaveToXML(node.AddChild("o:TargetTables"));
			this._tableRules.SaveToXML(node.AddChild("o:TableRules"));
		}

        #region 方法

		/// <summary>
		/// Renames every source table whose database name matches oldName under an ordinal,
		/// case-insensitive comparison, so "erp" also matches "ERP".
		/// </summary>
		public void RenameSourceDatabaseName(string oldName, string newName)
		{
			for (int i = 0; i < this.SourceTables.Count; i++) {
				if (string.Equals(this.SourceTables[i].DatabaseName, oldName, StringComparison.OrdinalIgnoreCase)) {
					this.SourceTables[i].DatabaseName = newName;
				}
			}
		}

		/// <summary>
		/// Same as the source variant, applied to the target tables.
		/// </summary>
		public void RenameTargetDatabaseName(string oldName, string newName)
		{
			for (int i = 0; i < this.TargetTables.Count; i++) {
				if (String.Equals(this.TargetTables[i].DatabaseName, oldName, StringComparison.OrdinalIgnoreCase)) {
					this.TargetTables[i].DatabaseName = newName;
				}
			}
		}

		/// <summary>
		/// 清空数据
		/// </summary>
		public void ClearData()
		{
			// Table rules are cleared along with both table collections, so no rule keeps pointing
			// at a removed table.
			this._tableRules.Clear();
			this._sourceTables.Clear();
			this._targetTables.Clear();
		}

        /// <summary>
        /// 删除指定源表
        /// </summary>
        /// <param name="index"></param>
        public void DeleteSourceTable(int index)
        {
			// Removes the table, then every table rule whose SourceTable is that table under ==;
			// the loop runs from the end so RemoveAt does not shift entries that are still to be
			// checked.
			BRITETIXSourceTable sourceTable = this.SourceTables[index];
			this.SourceTables.Remove(sourceTable);
			for (int i = this.TableRules.Count - 1; i >= 0; i--) {
                if (this.TableRules[i].SourceTable == sourceTable) {
                    this.TableRules.RemoveAt(i);
                }
			}
        }

        /// <summary>
        /// 删除指定目标表
        /// </summary>
        /// <param name="index"></param>
        public void DeleteTargetTable(int index)
        {
            // Mirrors DeleteSourceTable for target tables and the rules bound to them.
            BRITETIXTargetTable targetTable = this.TargetTables[index];
            this.TargetTables.Remove(targetTable);
			for (int i = this.TableRules.Count - 1; i >= 0; i--) {
				if (this.TableRules[i].TargetTable == targetTable) {
					this.TableRules.RemoveAt(i);
				}
			}
        }

        /// <summary>
        /// 根据指定数据库，和表名，查找源表
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public BRITETIXSourceTable FindSourceTable(string databaseName, string tableName) {
            // Delegates to the collection; LoadFromXML relies on a null result to reject an
            // unbound table rule.
            return this._sourceTables.Find(databaseName, tableName);
        }

        /// <summary>
        /// 根据指定数据库，和表名，查找目标表
        /// </summary>
        /// <param name="databaseName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public BRITETIXTargetTable FindTargetTable(string databaseName, string tableName) {
            return this._targetTables.Find(databaseName, tableName);
        }

        #endregion

        #region Compile
        /// <summary>
        /// State passed down one compile pass. Compile fills the model, collection and check-flag
        /// members. The remaining members hold the item being compiled at each level; the record
        /// rule list and the field rule set RecordRules and FieldRule themselves, so a field rule
        /// can read the table, record rules and table rule it sits in.
        /// </summary>
        internal class CompileContext {
            public IGSPModel SourceModel { get; set; }
            public IGSPModel TargetModel { get; set; }

            public BRITETIXSourceTables SourceTables { get; set; }
            public BRITETIXTargetTables TargetTables { get; set; }
            public BRITETIXTableRules TableRules { get; set; }
            public bool CheckSourceTableName { get; set; }
            public bool CheckTargetTableName { get; set; }

            public BRITETIXTargetTable TargetTable { get; set; }
            public BRITETIXSourceTable SourceTable { get; set; }
            public BRITETIXDataTransferRule TransferRule { get; set; }

            public BRITETIXTableRule TableRule { get; set; }
            public BRITETIXFieldRules FieldRules { get; set; }
            public BRITETIXFieldRule FieldRule { get; set; }
            public BRITETIXRecordRules RecordRules { get; set; }
            public BRITETIXRecordRule RecordRule { get; set; }
        }

        /// <summary>
        /// 对模型和规则进行预处理
        /// </summary>
        /// <param name="src"></param>
        /// <param name="target"></param>
        public void Compile(IGSPModel src, IGSPModel target) {
            // The models are stored before compiling so a later DesignState change recompiles
            // against the same pair; this method itself does not change DesignState.
            _sourceModel = src;
            _targetModel = target;

			CompileContext context = new CompileContext() {
				SourceModel = _sourceModel,
				TargetModel = _targetModel,
				SourceTables = _sourceTables,
				TargetTables = _targetTables,
				TableRules = _tableRules,
				CheckSourceTableName = _checkSourceTableName,
				CheckTargetTableName = _checkTargetTableName
			};

			// Order is sources, targets, then table rules; field rule compilation later looks up
			// master tables in the SourceTables and TargetTables the context carries.
			context.TransferRule = this;
            this._sourceTables.Compile(context);
            this._targetTables.Compile(context);
			this._tableRules.Compile(context);
        }
        #endregion

	}
}
