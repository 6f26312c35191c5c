/*
 * Declares one class of compile-time constants: labels for kinds of named item, numeric bases that
 * split error codes into bands, and specific error codes paired with Chinese message texts. Each
 * CGSP*BaseErrorCode marks the start of a band. The CEC* codes under each section header take
 * values just above the matching base; for example, the table codes 4001 to 4034 sit above
 * CGSPTableBaseErrorCode (4000). Many messages are composite format strings with {0}, {1} or {2}
 * placeholders, so the caller supplies names, positions or values when formatting. Nothing here
 * holds state or needs calls in a set order.
 */
namespace Braletor.BRITETIX.Core {
/// <summary>
/// Every member is a const, and consts are implicitly static, so code reads them as
/// BRITETIXStrings.Name without creating an instance. C# copies const values into each assembly
/// compiled against them. A changed code or text therefore reaches another assembly only when that
/// assembly is recompiled.
/// </summary>
public class BRITETIXStrings {
	/// <summary>
	/// Labels for kinds of named item: model, database, namespace, table, field, key-value macro
	/// code, custom macro code and alias, custom macro and constant code. None has a placeholder,
	/// so each can be shown or joined as it stands.
	/// </summary>
	public const string SModelName = "模型名";
	public const string SModelAliasName = "模型别名";
	public const string SDatabaseName = "数据库名";
	public const string SDatabaseAliasName = "数据库别名";
	public const string SNameSpace = "命名空间";
	public const string STableName = "表名";
	public const string STableAliasName = "表别名";
	public const string SFieldName = "字段名";
	public const string SFieldAliasName = "字段别名";
	public const string SKeyValueMacroCode = "键值宏代码";
	public const string SCustomMacroCode = "自定义宏代码";
	public const string SCustomMacroAliasCode = "自定义宏别名";
	public const string SCustomMacro = "自定义宏";
	public const string SConstCode = "常量代码";
	///<summary>TGSPBaseErrorCode = 0;不定义错误码（<1000）</summary>
	///<summary>TGSPModelErrorCode</summary>
	public const int CGSPBaseErrorCode = 0;
	/// <summary>
	/// The bases rise unevenly: 1000, 2000, then 4000 to 10000 in steps of 1000, then 12000, 13000
	/// and 14000. The distance to the next base is the room left for a band; for example, 2000 up
	/// to 4000 leaves 2000 values for database schema codes.
	/// </summary>
	public const int CGSPModelBaseErrorCode = 1000;
	public const int CGSPDatabaseBaseErrorCode = 2000;
	public const int CGSPTableBaseErrorCode = 4000;
	public const int CGSPTableSchemaBaseErrorCode = 5000;
	public const int CGSPRecordBaseErrorCode = 6000;
	public const int CGSPFieldBaseErrorCode = 7000;
	public const int CGSPFieldSchemaBaseErrorCode = 8000;
	public const int CGSPIndexFileBaseErrorCode = 9000;
	public const int CGSPViewBaseErrorCode = 10000;
	public const int CGSPCommandBaseErrorCode = 12000;
	public const int CGSPRuleErrorCode = 13000;
	public const int CGSPImportExcelBaseErrorCode = 14000;
	///<summary>T_ _UserErrorCode</summary>
	public const int CGSPUserErrorCode = 40000;
	/// <summary>
	/// These SQL messages have no CEC code beside them. Their placeholders take a field name
	/// (SDuplicateFieldName, SInvalidDataType, SNeedStatField), a reason text (SInvalidWhere,
	/// SInvalidHaving), or a table and a related table name.
	/// </summary>
	public const string SMissingSQLTable = "SQL语句缺表名";
	/// <summary>
	/// Formatting with "Qty" fills {0} directly, giving "字段名Qty重复". There are no brackets around
	/// the name, unlike most later messages.
	/// </summary>
	public const string SDuplicateFieldName = "字段名{0}重复";
	public const string SInvalidSQLExpr = "非法SQL语句";
	public const string SInvalidDataType = "字段{0}数据类型非法";
	public const string SNeedStatField = "字段{0}不再GroupBy列表中，必须是统计字段";
	public const string SInvalidWhere = "Where条件非法，{0}";
	public const string SInvalidHaving = "Having条件非法，{0}";
	public const string SFieldAndValueCountNotMatch = "字段名和值个数不匹配";
	/// <summary>
	/// {0} is the table and {1} the related table. Formatting with "Order" and "Customer" gives
	/// "表[Order]的关联表名[Customer]非法". With only one argument, String.Format throws FormatException
	/// because index 1 has no value.
	/// </summary>
	public const string SInvalidRequiredSourceTableName = "表[{0}]的关联表名[{1}]非法";
	public const string SDupRequiredSourceTableName = "表[{0}]的关联表名[{1}]重复";
	public const string SFieldNameConflict = "新建字段名[{0}]与表中已有的字段名重名";
	public const string SDuplicateTableName = "表名[{0}]已存在";
	public const string SDuplicateCustomMacroCode = "自定义宏代码[{0}]已存在";
	public const string SGetVarValueError = "表达式计算错误";
	/// <summary>
	/// From here, codes and messages pair by shared suffix, such as CECMissingRefCode with
	/// SMissingRefCode. Codes 1 to 7 check a reference code for being empty, having a bad character
	/// set or first character, or clashing with a function name or reserved word. These texts have
	/// no subject, so the code being checked has to be named separately when shown.
	/// </summary>
	public const int CECMissingRefCode = 1;
	public const string SMissingRefCode = "不能为空";
	public const int CECInvalidRefCodeCharSet = 2;
	public const string SInvalidRefCodeCharSet = "只能包含字母/数字/下划线";
	/// <summary>
	/// The Ex variants widen what is allowed. Code 2 allows letters, digits and underscore, and
	/// code 3 also allows Chinese characters. Codes 4 and 5 differ the same way for the first
	/// character.
	/// </summary>
	public const int CECInvalidRefCodeCharSetEx = 3;
	public const string SInvalidRefCodeCharSetEx = "只能包含字母/数字/下划线/中文";
	public const int CECInvalidRefCodeFirstChar = 4;
	public const string SInvalidRefCodeFirstChar = "只能由字母/下划线开头";
	public const int CECInvalidRefCodeFirstCharEx = 5;
	public const string SInvalidRefCodeFirstCharEx = "只能由字母/下划线/中文开头";
	public const int CECConflictWithFuncName = 6;
	public const string SConflictWithFuncName = "与函数名冲突";
	public const int CECRefCodeConflictWithReserveWord = 7;
	public const string SRefCodeConflictWithReserveWord = "与保留字冲突";
	/// <summary>
	/// {0} is the lower bound and {1} the upper bound. Formatting with -128 and 127 gives
	/// "数值越界，范围必须在[-128, 127]之间".
	/// </summary>
	public const int CECIntOverflow = 8;
	public const string SIntOverflow = "数值越界，范围必须在[{0}, {1}]之间";
	public const int CECInvalidMacroCondition = 9;
	public const string SInvalidMacroCondition = "宏[{0}]条件非法";
	public const int CECInvalidMacroCode = 10;
	public const string SInvalidMacroCode = "宏代码[{0}]非法";
	public const int CECInvalidCalcExpr = 11;
	public const string SInvalidCalcExpr = "计算表达式定义出错";
	/// <summary>
	/// SInvalidExpr puts the expression in brackets as {0}, then a run of spaces, then a second
	/// text as {1}. Two arguments are needed.
	/// </summary>
	public const int CECInvalidExpr = 12;
	public const string SInvalidExpr = "非法表达式[{0}]     {1}";
	public const int CECInvalidExprDataType = 13;
	public const string SInvalidExprDataType = "表达式结果数据类型非法";
	/// <summary>
	/// Only the upper limit is a placeholder, because the lower limit 0 is part of the text.
	/// Formatting with 4 gives "小数位数取值范围为[0, 4]".
	/// </summary>
	public const int CECPrecisionOverflow = 14;
	public const string SPrecisionOverflow = "小数位数取值范围为[0, {0}]";
	public const int CECFloatValueOverflow = 15;
	public const string SFloatValueOverflow = "浮点数越界";
	public const int CECCircularRef = 16;
	public const string SCircularRef = "循环引用";
	public const int CECDataTypeNotMatch = 17;
	public const string SDataTypeNotMatch = "数据类型不匹配";
	public const int CECInvalidCompareValueType = 18;
	public const string SInvalidCompareValueType = "比较数据类型非法";
	public const int CECMissingVarCode = 19;
	public const string SMissingVarCode = "变量代码不能为空";
	public const int CECInvalidVarCode = 20;
	public const string SInvalidVarCode = "变量[{0}]非法";
	public const int CECInvalidExprRefCode = 21;
	public const string SInvalidExprRefCode = "表达式中引用的代码[{0}]非法";
	public const int CECInvalidFieldName = 22;
	public const string SInvalidFieldName = "表[{0}]字段名[{1}]对应字段不存在";
	public const int CECFieldAndValueNotMatch = 23;
	public const string SFieldAndValueNotMatch = "字段名和字段值个数不匹配";
	public const int CECInvalidFieldKind = 24;
	public const string SInvalidFieldKind = "非法字段类型[{0}]";
	public const int CECInvalidMacroConditionDataType = 25;
	public const string SInvalidMacroConditionDataType = "宏条件表达式结果数据类型非法";
	public const int CECInvalidInteger = 26;
	public const string SInvalidInteger = "非法整数值[{0}]";
	/// <summary>
	/// The limit 255 is written into the text rather than passed as a placeholder, so a different
	/// limit needs a text change. SInvalidStrLength (8038) and SFieldCountOverflow (5042) embed 255
	/// the same way.
	/// </summary>
	public const int CECStrLenOverflow = 27;
	public const string SStrLenOverflow = "字符串长度必须<=255";
	public const int CECInvalidNumeric = 28;
	public const string SInvalidNumeric = "非法数值[{0}]";
	public const int CECInvalidDatetime = 29;
	public const string SInvalidDatetime = "非法日期格式[{0}]";
	public const int CECInvalidBoolean = 30;
	public const string SInvalidBoolean = "非法布尔值[{0}]";
	public const int CECKeyValueMacroUsed = 31;
	public const string SKeyValueMacroUsed = "表[{0}]键值宏[{1}]被使用";
	/// <summary>
	/// Like codes 55 and 57, this reports a Begin call without its matching End. The texts name the
	/// method pairs, so renaming those methods means editing these strings.
	/// </summary>
	public const int CECIgnoreFieldConstraintCountError = 32;
	public const string SIgnoreFieldConstraintCountError = "BeginIgnoreFieldConstraint和EndIgnoreFieldConstraint没有成对调用";
	public const int CECInvalidTableName = 33;
	public const string SInvalidTableName = "表名{0}非法，";
	/// <summary>
	/// {0} is the node that was to be deleted and {1} the node still using it.
	/// </summary>
	public const int CECProviderIsUsed = 34;
	public const string SProviderIsUsed = "节点[{0}]正在被节点[{1}]使用，不能删除";
	public const int CECEventExisted = 35;
	public const string SEventExisted = "事件已存在";
	public const int CECEventNotExist = 36;
	public const string SEventNotExist = "事件不存在";
	/// <summary>
	/// The from-index and to-index messages each take the index as {0}. SIndexOutOfBounds (50) has
	/// no placeholder for the index.
	/// </summary>
	public const int CECInvalidFromIndex = 37;
	public const string SInvalidFromIndex = "起始下标[{0}]越界";
	public const int CECInvalidToIndex = 38;
	public const string SInvalidToIndex = "终止下标[{0}]越界";
	public const int CECModelDestroyed = 39;
	public const string SModelDestroyed = "模型已经被释放";
	public const int CECDatabaseDestroyed = 40;
	public const string SDatabaseDestroyed = "数据库已经被释放";
	public const int CECTablesDestroyed = 41;
	public const string STablesDestroyed = "表容器已经被释放";
	/// <summary>
	/// Codes 42 to 46 describe the phase an operation needs. They are a plain refusal, a refusal in
	/// design time, and three that require load time, design time or runtime.
	/// </summary>
	public const int CECOpNotAllow = 42;
	public const string SOpNotAllow = "不允许该操作";
	public const int CECOpNotAllowInDesignMode = 43;
	public const string SOpNotAllowInDesignMode = "当前操作不允许在设计期执行";
	public const int CECOpNeedLoadMode = 44;
	public const string SOpNeedLoadMode = "当前操作只能在装载期执行";
	public const int CECOpNeedDesignMode = 45;
	public const string SOpNeedDesignMode = "当前操作只能在设计期执行";
	public const int CECOpNeedRuntimeMode = 46;
	public const string SOpNeedRuntimeMode = "当前操作只能在运行期执行";
	/// <summary>
	/// Code 47 refuses an operation while a transaction is running. Codes 48 and 49 report
	/// EndTransaction or Rollback without a matching BeginTransaction.
	/// </summary>
	public const int CECOpNotAllowInTrans = 47;
	public const string SOpNotAllowInTrans = "当前操作不允许在事务处理过程中执行";
	public const int CECEndTransNotMatch = 48;
	public const string SEndTransNotMatch = "EndTransaction和BeginTransaction不匹配";
	public const int CECRollbackNotMatch = 49;
	public const string SRollbackNotMatch = "Rollback和BeginTransaction不匹配";
	public const int CECIndexOutOfBounds = 50;
	public const string SIndexOutOfBounds = "下标访问越界";
	public const int CECVarNotIsArray = 51;
	public const string SVarNotIsArray = "Variant变量不是Array";
	/// <summary>
	/// Codes 52 and 53 cover a null object and an object not found in a list. Neither text has a
	/// placeholder, so the object cannot be named in the message.
	/// </summary>
	public const int CECObjectIsNil = 52;
	public const string SObjectIsNil = "对象为null";
	public const int CECObjectNotInList = 53;
	public const string SObjectNotInList = "对象不在列表中";
	public const int CECCommandDisabled = 54;
	public const string SCommandDisabled = "命令不允许";
	public const int CECPauseCommandUpdateCountError = 55;
	public const string SPauseCommandUpdateCountError = "BeginPauseCommand和EndPauseCommand没有成对调用";
	public const int CECObserverNotExist = 56;
	public const string SObserverNotExist = "观察者不存在";
	public const int CECLockObserverUpdateCountError = 57;
	public const string SLockObserverUpdateCountError = "BeginLockObserver和EndLockObserver没有成对调用";
	/// <summary>
	/// {0} is the field. The text itself gives the rule that Blob and Table fields cannot be
	/// sorted.
	/// </summary>
	public const int CECInvalidSortFieldDataType = 58;
	public const string SInvalidSortFieldDataType = "排序字段名[{0}]非法，Blob和Table类型的字段不允许排序";
	public const int CECParamNotAllow = 59;
	public const string SParamNotAllow = "表达式中不允许引用参数";
	public const int CECRefOtherTableFieldNotAllow = 60;
	public const string SRefOtherTableFieldNotAllow = "表达式中不允许引用其它表字段";
	/// <summary>
	/// Codes 61, 79 and 81 all use the text "数据值非法", so only the numeric code tells these cases
	/// apart.
	/// </summary>
	public const int CECInvalidDataValue = 61;
	public const string SInvalidDataValue = "数据值非法";
	public const int CECOpNotAllowInReadonlyMode = 62;
	public const string SOpNotAllowInReadonlyMode = "当前操作不允许在只读模式下执行";
	public const int CECOpNotAllowInAlone = 63;
	public const string SOpNotAllowInAlone = "当前操作不允许在游离状态下执行";
	public const int CECOpNotAllowInDoCommandMode = 64;
	public const string SOpNotAllowInDoCommandMode = "当前操作不允许在只读模式下执行";
	public const int CECExprIsEmpty = 65;
	public const string SExprIsEmpty = "表达式不能为空";
	/// <summary>
	/// Codes 66 to 69 report an empty interface at each level in turn: record, table, database,
	/// model.
	/// </summary>
	public const int CECRecordIsNil = 66;
	public const string SRecordIsNil = "记录接口不能为空";
	public const int CECTableIsNil = 67;
	public const string STableIsNil = "表接口不能为空";
	public const int CECDatabaseIsNil = 68;
	public const string SDatabaseIsNil = "数据库接口不能为空";
	public const int CECModelIsNil = 69;
	public const string SModelIsNil = "模型接口不能为空";
	public const int CECControlExisted = 70;
	public const string SControlExisted = "控件已存在";
	public const int CECControlNotExisted = 71;
	public const string SControlNotExisted = "控件不存在";
	public const int CECOpNotAllowInBeginUpdateState = 72;
	public const string SOpNotAllowInBeginUpdateState = "当前操作不允许在BeginUpdate状态下执行";
	public const int CECNeedBooleanResultDataType = 73;
	public const string SNeedBooleanResultDataType = "结果数据类型必须是布尔型";
	/// <summary>
	/// Codes 74 to 76 each take the offending text as {0}: a row-reference parameter, a referenced
	/// variable or an expression.
	/// </summary>
	public const int CECInvalidRowRefParam = 74;
	public const string SInvalidRowRefParam = "行引用参数[{0}]非法";
	public const int CECInvalidRefVar = 75;
	public const string SInvalidRefVar = "非法引用变量[{0}]";
	public const int CECInvalidEvalExpr = 76;
	public const string SInvalidEvalExpr = "非法表达式[{0}]";
	public const int CECInvalidFieldName2 = 77;
	public const string SInvalidFieldName2 = "表[{0}]字段名[{1}]非法，{0}";
	/// <summary>
	/// The text refers to triggers fired during Undo and Redo.
	/// </summary>
	public const int CECOpNotAllowInDoCommandEvents = 78;
	public const string SOpNotAllowInDoCommandEvents = "当前操作不允许在Undo Redo下的触发器中执行";
	public const int CECNullDataValue = 79;
	public const string SNullDataValue = "数据值非法";
	public const int CECNeedProviderObj = 80;
	public const string SNeedProviderObj = "必须是TGSPProvider类型的对象";
	public const int CECDataIsInvalid = 81;
	public const string SDataIsInvalid = "数据值非法";
	public const int CECNotSameModelRecords = 82;
	public const string SNotSameModelRecords = "记录不是同一个Model";
	public const int CECRecordProxyTableNotMatch = 83;
	public const string SRecordProxyTableNotMatch = "指定记录代理记录表不对应";
	public const int CECRemoveDatabaseNotAllow = 84;
	public const string SRemoveDatabaseNotAllow = "数据库[{0}]不允许删除";
	public const int CECRecordNotMatchTable = 4085;
	public const string SRecordNotMatchTable = "记录与表不匹配";
	/// <summary>
	/// These messages name the expected type in the text; some name an IGEP interface and others a
	/// TGSP class. The text has to match the type the calling check actually tests.
	/// </summary>
	public const int CECNeedModelIntfParam = 86;
	public const string SNeedModelIntfParam = "参数必须是IGEPModel类型";
	public const int CECNeedDatabaseIntfParam = 87;
	public const string SNeedDatabaseIntfParam = "参数必须是IGEPDatabase类型";
	public const int CECNeedTableIntfParam = 88;
	public const string SNeedTableIntfParam = "参数必须是TGSPTable类型";
	public const int CECNeedRecordIntfParam = 89;
	public const string SNeedRecordIntfParam = "参数必须是TGSPRecord类型";
	public const int CECNeedFieldIntfParam = 90;
	public const string SNeedFieldIntfParam = "参数必须是IGEPField类型";
	public const int CECNeedViewIntfParam = 91;
	public const string SNeedViewIntfParam = "参数必须是TGSPView类型";
	public const int CECNeedGEPDataIntfParam = 92;
	public const string SNeedGEPDataIntfParam = "参数必须是IGEPData类型";
	/// <summary>
	/// {0} is the table and {1} the field index. SInvalidSyncTableSchema takes only the table.
	/// </summary>
	public const int CECInvalidFieldIndex = 93;
	public const string SInvalidFieldIndex = "表[{0}]字段下标[{1}]非法";
	public const int CECInvalidSyncTableSchema = 94;
	public const string SInvalidSyncTableSchema = "同步表[{0}]元数据不一致";
	///<summary>数据库错误码</summary>
	public const int CECDatabaseNotExist = 1001;
	public const string SDatabaseNotExist = "数据库[{0}]不存在";
	public const int CECDatabaseRefByDatabase = 1002;
	public const string SDatabaseRefByDatabase = "数据库[{0}]被[{1}]引用";
	public const int CECDatabaseInModel = 1003;
	public const string SDatabaseInModel = "数据库[{0}]已经添加到模型中";
	public const int CECModelNotMatch = 1004;
	public const string SModelNotMatch = "数据库[{0}]不属于当前模型";
	///<summary>模型错误码</summary>
	public const int CECRecordModelNotMatch = 1005;
	public const string SRecordModelNotMatch = "第{0}条记录不属于当前模型";
	public const int CECTableSchemaRepeat = 1006;
	public const string STableSchemaRepeat = "表[{0}]重复";
	public const int CECDeleteRecordTableNotMatch = 1007;
	public const string SDeleteRecordTableNotMatch = "第{0}条记录不属于当前表";
	/// <summary>
	/// Codes 1008 and 1009 concern the BeginUpdate/EndUpdate bracket: fetching a command inside it,
	/// and calls that are not paired.
	/// </summary>
	public const int CECCanNotFetchCommandInUpdate = 1008;
	public const string SCanNotFetchCommandInUpdate = "BeginUpdate和EndUpdate之间，不允许取命令";
	public const int CECBeginUpdateNotMatch = 1009;
	public const string SBeginUpdateNotMatch = "BeginUpdate和EndUpdate没有成对调用";
	public const int CECUpdateTransactionNotMatch = 1009;
	public const string SUpdateTransactionNotMatch = "Update和事务不能交叉调用";
	/// <summary>
	/// Code 1010 takes the database then the table. Code 1011 takes only the table, checked against
	/// the model.
	/// </summary>
	public const int CECDBTableNotExisted = 1010;
	public const string SDBTableNotExisted = "数据库[{0}]表[{1}]不存在";
	public const int CECModelTableNotExisted = 1011;
	public const string SModelTableNotExisted = "表[{0}]在当前模型中不存在";
	///<summary>数据库Schema错误码</summary>
	public const int CECMissingDatabaseName = 2001;
	public const string SMissingDatabaseName = "数据库名不能为空";
	public const int CECDatabaseNameExisted = 2002;
	public const string SDatabaseNameExisted = "名称为[{0}]的数据库已存在";
	public const int CECDatabaseAliasNameExisted = 2003;
	public const string SDatabaseAliasNameExisted = "别名为[{0}]的数据库已存在";
	/// <summary>
	/// Codes 2004 and 2005 set a state-level rule. A database already in a model cannot change
	/// state, and its level must be less than or equal to the model's. Codes 4021 and 4022 state
	/// the same rule one level down, for a table against its database.
	/// </summary>
	public const int CECDatabaseSetModeNotAllow = 2004;
	public const string SDatabaseSetModeNotAllow = "当前数据库已经添加到模型中，不允许改变状态";
	public const int CECDatabaseModeGreatThanModelMode = 2005;
	public const string SDatabaseModeGreatThanModelMode = "数据库状态级别必须小于等于模型状态级别";
	/// <summary>
	/// {0} is the database whose rename is refused while other databases refer to it.
	/// </summary>
	public const int CECCanNotRenameDBName = 2006;
	public const string SCanNotRenameDBName = "其它数据库有对本数据库[{0}]的引用，无法改名";
	///<summary>表错误码</summary>
	public const int CECRecordIDExisted = 4001;
	public const string SRecordIDExisted = "记录ID[{0}]已存在";
	public const int CECCircularRelation = 4002;
	public const string SCircularRelation = "表[{0}]主细关系在系统中有循环引用";
	public const int CECTableFilterDisable = 4003;
	public const string STableFilterDisable = "过滤操作只对视图有效，表不能执行该操作";
	public const int CECNewTableNotAllow = 4004;
	public const string SNewTableNotAllow = "类型为[{0}]的表不能单独建立";
	/// <summary>
	/// {0} is the table, {1} the record position and {2} a detail text. Formatting with ("T", 5,
	/// "bad") gives "表[T]第5条记录数据错误：bad". STableCheckUniqueFailed keeps this shape, but its {2} is a
	/// field name.
	/// </summary>
	public const int CECTableCheckFailed = 4005;
	public const string STableCheckFailed = "表[{0}]第{1}条记录数据错误：{2}";
	public const int CECTableCheckUniqueFailed = 4006;
	public const string STableCheckUniqueFailed = "表[{0}]第{1}条记录数据错误：字段[{2}]数据不唯一";
	public const int CECInvalidMasterTable = 4007;
	public const string SInvalidMasterTable = "宏条件中引用的表[{0}]不是表[{1}]的主表";
	public const int CECTableClassExist = 4008;
	public const string STableClassExist = "表类[{0}]已存在";
	public const int CECRowRefMacroNotAllow = 4009;
	public const string SRowRefMacroNotAllow = "不允许使用行引用宏";
	public const int CECMissingTableName = 4010;
	public const string SMissingTableName = "表名称不能为空";
	public const int CECMissingExprVarCode = 4011;
	public const string SMissingExprVarCode = "表达式中的数据项不能为空";
	public const int CECRowRefOverflow = 4012;
	public const string SRowRefOverflow = "宏代码[{0}]中引用的行号越界";
	public const int CECInvalidRecNo = 4013;
	public const string SInvalidRecNo = "记录号[{0}]非法";
	/// <summary>
	/// The text states the rule that a row-reference macro's start row must be less than or equal
	/// to its end row. {0} is the macro.
	/// </summary>
	public const int CECInvalidRowRefRange = 4014;
	public const string SInvalidRowRefRange = "行引用宏{0}范围引用错误，起始行必须小于等于结束行";
	public const int CECDatabaseNotMatch = 4015;
	public const string SDatabaseNotMatch = "表[{0}]不属于当前数据库";
	public const int CECTableNotExist = 4016;
	public const string STableNotExist = "表[{0}]在当前数据库中不存在";
	public const int CECTableRefByTable = 4017;
	public const string STableRefByTable = "表[{0}]被[{1}]引用";
	/// <summary>
	/// Codes 4018 and 4028 both refuse reordering while row-reference macros exist: 4018 refuses a
	/// move and 4028 a sort.
	/// </summary>
	public const int CECRowRefExist = 4018;
	public const string SRowRefExist = "当前表存在行引用宏，不能执行移动操作";
	public const int CECPropTableNotAllowDeleteRecord = 4019;
	public const string SPropTableNotAllowDeleteRecord = "属性表不允许删除记录";
	public const int CECPropTableNotAllowInsertRecord = 4020;
	public const string SPropTableNotAllowInsertRecord = "属性表不允许插入记录";
	public const int CECTableSetModeNotAllow = 4021;
	public const string STableSetModeNotAllow = "当前表已经添加到数据库中，不允许改变状态";
	public const int CECTableModeGreatThanDatabaseMode = 4022;
	public const string STableModeGreatThanDatabaseMode = "表状态级别必须小于等于数据库状态级别";
	public const int CECAloneTableCanNotSetToRuntime = 4023;
	public const string SAloneTableCanNotSetToRuntime = "游离的表不能设置成运行期";
	public const int CECTableInDatabase = 4024;
	public const string STableInDatabase = "表[{0}]已经添加到某个数据库中";
	/// <summary>
	/// This states an order rule: a table's observers must be released before the table itself.
	/// </summary>
	public const int CECViewExist = 4025;
	public const string SViewExist = "表[{0}]的观察者还存在，必须先释放观察者，才能释放表";
	public const int CECCanNotCloneTable = 4026;
	public const string SCanNotCloneTable = "表不允许克隆";
	public const int CECTableNotSorted = 4027;
	public const string STableNotSorted = "视图没有排序";
	public const int CECRowRefExistSort = 4028;
	public const string SRowRefExistSort = "当前表存在行引用宏，不能执行排序操作";
	public const int CECDiffTableSchema = 4029;
	public const string SDiffTableSchema = "两个表的结构不同";
	/// <summary>
	/// The text lists the field kinds Union rejects: calculated, expression and nested-table
	/// fields.
	/// </summary>
	public const int CECFieldKindNotSupportUnion = 4030;
	public const string SFieldKindNotSupportUnion = "Union操作不支持计算字段、表达式字段、嵌套表字段";
	public const int CECRecordTableNotMatch = 4031;
	public const string SRecordTableNotMatch = "记录插入表与创建表不匹配";
	public const int CECBatchInsertRecordNotAllow = 4032;
	public const string SBatchInsertRecordNotAllow = "插入记录不允许批量操作";
	public const int CECRecordInTable = 4033;
	public const string SRecordInTable = "记录已在表中，不允许再次插入";
	/// <summary>
	/// Formatting with 42 gives "ID=42的记录已存在".
	/// </summary>
	public const int CECDupRecordID = 4034;
	public const string SDupRecordID = "ID={0}的记录已存在";
	///<summary>表Schema错误码</summary>
	public const int CECInvalidRecMacroCodeFieldName = 5001;
	public const string SInvalidRecMacroCodeFieldName = "键值宏代码字段名非法";
	public const int CECInvalidRecMacroCodeFieldKind = 5002;
	/// <summary>
	/// Codes 5001 to 5007 check the key-value macro's code, description and value fields. The code
	/// field must be a plain data field of string type, and the description field must be string or
	/// text.
	/// </summary>
	public const string SInvalidRecMacroCodeFieldKind = "键值宏代码字段必须是普通数据字段";
	public const int CECInvalidRecMacroCodeFieldDataType = 5003;
	public const string SInvalidRecMacroCodeFieldDataType = "键值宏代码字段数据类型必须是字符串";
	public const int CECInvalidRecMacroDesFieldName = 5004;
	public const string SInvalidRecMacroDesFieldName = "键值宏描述字段名非法";
	public const int CECInvalidRecMacroDesFieldDataType = 5005;
	public const string SInvalidRecMacroDesFieldDataType = "键值宏描述字段数据类型必须是字符串或文本";
	public const int CECInvalidRecMacroValFieldName = 5006;
	public const string SInvalidRecMacroValFieldName = "键值宏值字段下标非法";
	public const int CECInvalidRecMacroValFieldDataType = 5007;
	public const string SInvalidRecMacroValFieldDataType = "键值宏值字段数据类型非法";
	/// <summary>
	/// Code 5008 allows at most one primary key field. Codes 5043 and 5044 cover the other cases:
	/// no key where one is needed, and a key where none is allowed.
	/// </summary>
	public const int CECPrimaryKeyExist = 5008;
	public const string SPrimaryKeyExist = "主键字段只能有一个";
	public const int CECInvalidForeignKeyFieldName = 5009;
	public const string SInvalidForeignKeyFieldName = "代码[{0}]不是外键字段";
	public const int CECConstCodeExisted = 5010;
	public const string SConstCodeExisted = "常量代码[{0}]已存在";
	public const int CECConstCodeConflictWithFieldName = 5011;
	public const string SConstCodeConflictWithFieldName = "常量代码[{0}]与字段或字段别名重名";
	public const int CECMissingConstCode = 5012;
	public const string SMissingConstCode = "常量代码不能为空";
	public const int CECRefPathNotUnique = 5013;
	public const string SRefPathNotUnique = "代码[{0}]引用路径不唯一";
	public const int CECInvalidForeignKeyKind = 5014;
	public const string SInvalidForeignKeyKind = "外键字段[{0}]没有对应主表";
	/// <summary>
	/// {0} is the rejected starting ID; the text gives the rule that it must be &gt;= 0.
	/// </summary>
	public const int CECInvalidPrimaryKeyMinVal = 5015;
	public const string SInvalidPrimaryKeyMinVal = "非法主键ID起始值[{0}]，起始值必须>=0";
	public const int CECForeignKeyNotAllow = 5016;
	public const string SForeignKeyNotAllow = "不允许定义外键字段";
	public const int CECMissingConstValue = 5017;
	public const string SMissingConstValue = "常量{0}值不能为空";
	public const int CECInvalidConstValue = 5018;
	public const string SInvalidConstValue = "常量{0}值{1}非法";
	public const int CECInvalidDefaultExpr = 5019;
	public const string SInvalidDefaultExpr = "缺省值表达式定义出错";
	/// <summary>
	/// Codes 5020 to 5022 put custom macro codes and aliases in one shared pool. A code or alias
	/// may not repeat any other custom macro's code or alias.
	/// </summary>
	public const int CECMissingCustomMacroCode = 5020;
	public const string SMissingCustomMacroCode = "自定义宏代码不能为空";
	public const int CECCustomMacroCodeExist = 5021;
	public const string SCustomMacroCodeExist = "自定义宏代码[{0}]与其它自定义宏代码或别名重复";
	public const int CECCustomMacroAliasCodeExist = 5022;
	public const string SCustomMacroAliasCodeExist = "自定义宏别名[{0}]与其它自定义宏代码或别名重复";
	public const int CECCustomMacroRefCircular = 5025;
	public const string SCustomMacroRefCircular = "代码为[{0}]的自定义宏表达式出现循环引用自定义宏";
	public const int CECMissingExpr = 5028;
	public const string SMissingExpr = "表达式不能为空";
	public const int CECTableNameExisted = 5029;
	public const string STableNameExisted = "表名称[{0}]已存在";
	public const int CECExprRefTableNotExist = 5030;
	public const string SExprRefTableNotExist = "表达式中引用的表名[{0}]不存在";
	public const int CECExprRefRowRefCodeNotAllow = 5033;
	public const string SExprRefRowRefCodeNotAllow = "表达式中不允许使用行引用宏[{0}]";
	public const int CECExprRefSelfFieldNotAllow = 5034;
	public const string SExprRefSelfFieldNotAllow = "表达式中不允许使用本表字段[{0}]";
	public const int CECExprRefMasterFieldNotAllow = 5035;
	public const string SExprRefMasterFieldNotAllow = "表达式中不允许使用主表字段[{0}]";
	public const int CECExprRefPropTableFieldNotAllow = 5036;
	public const string SExprRefPropTableFieldNotAllow = "表达式中不允许使用属性表字段[{0}]";
	public const int CECExprRefCodeCannotReachable = 5037;
	public const string SExprRefCodeCannotReachable = "表达式中引用的代码[{0}]无法到达";
	/// <summary>
	/// The text lists what a parameter may reference: primary key, foreign key, parent key, plain
	/// data and enum fields.
	/// </summary>
	public const int CECInvalidParam = 5038;
	public const string SInvalidParam = "参数[{0}]非法，只能引用主键、外键、父键、普通数据、枚举类型字段";
	public const int CECInvalidRefPath = 5039;
	public const string SInvalidRefPath = "代码[{0}]引用路径非法";
	public const int CECRowRefNotAllowInAggregate = 5040;
	public const string SRowRefNotAllowInAggregate = "当前表是被聚合的细表，不允许使用行引用宏";
	public const int CECFieldSchemaNotDefine = 5041;
	public const string SFieldSchemaNotDefine = "字段未定义";
	public const int CECFieldCountOverflow = 5042;
	public const string SFieldCountOverflow = "字段个数不能超过[255]";
	public const int CECMissingPrimaryKey = 5043;
	public const string SMissingPrimaryKey = "未定义主键";
	public const int CECPrimaryKeyNotAllow = 5044;
	public const string SPrimaryKeyNotAllow = "不允许定义主键";
	public const int CECAggregateMasterTableNotAllow = 5046;
	public const string SAggregateMasterTableNotAllow = "不允许定义聚合主表";
	public const int CECCustomMacroNotAllow = 5047;
	public const string SCustomMacroNotAllow = "不允许定义自定义宏";
	public const int CECKeyValueMacroNotAllow = 5048;
	public const string SKeyValueMacroNotAllow = "不允许定义键值宏";
	public const int CECInvalidDatabaseName = 5050;
	public const string SInvalidDatabaseName = "数据库名称[{0}]非法";
	public const int CECFieldKindNotAllowInTempTable = 5051;
	public const string SFieldKindNotAllowInTempTable = "字段[{0}]对应的字段类型在临时表中不允许使用";
	public const int CECKeyValueMacroNotAllowInTempTable = 5052;
	public const string SKeyValueMacroNotAllowInTempTable = "临时表不允许定义键值宏";
	public const int CECInvalidKeyValueMacroFriendTableName = 5053;
	public const string SInvalidKeyValueMacroFriendTableName = "共享键值宏表[{0}]非法";
	public const int CECMissingKeyValueMacroDef = 5054;
	public const string SMissingKeyValueMacroDef = "表[{0}]没有定义键值宏";
	/// <summary>
	/// Codes 5055 to 5061 cover clashes among constants, fields, field aliases and custom macros.
	/// Codes 5058 and 5059 carry the same texts as 5060 and 5061, so the code tells them apart.
	/// </summary>
	public const int CECConstCodeConflictWithConst = 5055;
	public const string SConstCodeConflictWithConst = "常量代码[{0}]与上级常量重名";
	public const int CECFieldNameConflictWithConst = 5056;
	public const string SFieldNameConflictWithConst = "字段名[{0}]与常量重名";
	public const int CECFieldAliasNameConflictWithConst = 5057;
	public const string SFieldAliasNameConflictWithConst = "字段别名[{0}]与常量重名";
	public const int CECCustomMacroCodeConflictWithConst = 5058;
	public const string SCustomMacroCodeConflictWithConst = "自定义宏代码[{0}]与字段或字段别名重名";
	public const int CECCustomMacroAliasCodeConflictWithConst = 5059;
	public const string SCustomMacroAliasCodeConflictWithConst = "自定义宏别名[{0}]与字段或字段别名重名";
	public const int CECCustomMacroCodeConflictWithFieldName = 5060;
	public const string SCustomMacroCodeConflictWithFieldName = "自定义宏代码[{0}]与字段或字段别名重名";
	public const int CECCustomMacroAliasCodeConflictWithFieldName = 5061;
	public const string SCustomMacroAliasCodeConflictWithFieldName = "自定义宏别名[{0}]与字段或字段别名重名";
	public const int CECMissingExtPropCode = 5064;
	public const string SMissingExtPropCode = "扩展属性代码不能为空";
	public const int CECExtPropCodeExist = 5065;
	public const string SExtPropCodeExist = "扩展属性代码[{0}]重复";
	///<summary>记录错误码</summary>
	public const int CECNeedForeignKeyFieldName = 6001;
	public const string SNeedForeignKeyFieldName = "需要指定外键字段名";
	/// <summary>
	/// {0} is the table, {1} the record position and {2} the field. SFieldUniqueCheckFail drops the
	/// position.
	/// </summary>
	public const int CECRecordUniqueCheckFail = 6003;
	public const string SRecordUniqueCheckFail = "表[{0}]第{1}条记录字段[{2}]值不唯一";
	public const int CECFieldUniqueCheckFail = 6004;
	public const string SFieldUniqueCheckFail = "表[{0}]字段[{1}]值不唯一";
	/// <summary>
	/// Codes 6005 and 6009 identify a record by table {0} and ID {1}. Formatting with ("Order", 7)
	/// gives "表[Order]ID=7的记录有子表记录".
	/// </summary>
	public const int CECDetailRecordExist = 6005;
	public const string SDetailRecordExist = "表[{0}]ID={1}的记录有子表记录";
	public const int CECDatabaseNameNotAllow = 6006;
	public const string SDatabaseNameNotAllow = "代码[{0}]不允许带数据库名";
	public const int CECNoPrimaryKey = 6007;
	public const string SNoPrimaryKey = "当前表没有主键";
	public const int CECRecordNotIsAlone = 6008;
	public const string SRecordNotIsAlone = "记录不是游离状态";
	public const int CECRecordCannotDelete = 6009;
	public const string SRecordCannotDelete = "表[{0}]ID={1}的记录无法删除";
	///<summary>字段错误码</summary>
	public const int CECKeyValueMacroCodeConflictWithFieldName = 7001;
	public const string SKeyValueMacroCodeConflictWithFieldName = "键值宏代码与当前表字段名和字段别名冲突";
	public const int CECKeyValueMacroCodeConflictWithCustomMacro = 7002;
	public const string SKeyValueMacroCodeConflictWithCustomMacro = "键值宏代码与当前自定义宏冲突";
	public const int CECEnumValNotExist = 7003;
	public const string SEnumValNotExist = "枚举值[{0}]不存在";
	public const int CECInvalidEnumName = 7004;
	public const string SInvalidEnumName = "非法枚举值[{0}]";
	/// <summary>
	/// CECDataTypeNotSupport pairs with SDataTypeNotSupport, the line after SDataTypeError. Pairing
	/// follows the suffix, not the position in the file.
	/// </summary>
	public const int CECDataTypeNotSupport = 7005;
	public const string SDataTypeError = "当前数据类型错误";
	public const string SDataTypeNotSupport = "当前数据类型不允许该操作";
	public const int CECInvalidStrLen = 7006;
	public const string SInvalidStrLen = "字符串长度超出定义值[{0}]";
	public const int CECFieldClassExist = 7007;
	public const string SFieldClassExist = "字段类已存在";
	public const int CECWritableCheckFailed = 7008;
	public const string SWritableCheckFailed = "当前字段[{0}]内容不能修改";
	/// <summary>
	/// The placeholders are the table, the record position and the field, in that order.
	/// </summary>
	public const int CECFieldValRequired = 7009;
	public const string SFieldValRequired = "表[{0}]第[{1}]条记录的字段[{2}]不能为空";
	public const int CECInvalidFieldValue = 7010;
	public const string SInvalidFieldValue = "字段名[{0}]对应的字段值非法";
	public const int CECSetIsNullToFalseNotAllow = 7011;
	public const string SSetIsNullToFalseNotAllow = "不允许设置为非空";
	/// <summary>
	/// {0} is the lower bound for primary key values. Compare 5015, which forbids a negative
	/// starting value.
	/// </summary>
	public const int CECPrimaryKeyValueOverflow = 7012;
	public const string SPrimaryKeyValueOverflow = "主键值必须大于等于{0}";
	public const int CECInfractConstraint = 7013;
	public const int CECKeyValueMacroCodeConflictWithKeyValueMacro = 7014;
	public const string SKeyValueMacroCodeConflictWithKeyValueMacro = "键值宏代码与表{0}中的键值宏代码冲突";
	/// <summary>
	/// Changing a field value inside the BeforeDataFieldChanged event is refused with this code.
	/// </summary>
	public const int CECDataFieldModifyNotAllow = 7015;
	public const string SDataFieldModifyNotAllow = "在BeforeDataFieldChanged事件中不允许修改字段值";
	/// <summary>
	/// Codes 7016 and 7017 both take the table, the foreign key field and the value as {0}, {1} and
	/// {2}. Code 7016 means the value is absent from the master table; 7017 means the values refer
	/// to each other in a circle.
	/// </summary>
	public const int CECInvalidForeignKeyVal = 7016;
	public const string SInvalidForeignKeyVal = "[{0}]表外键字段[{1}]的字段值[{2}]在其主表中不存在";
	public const int CECForeignKeyValCircularRef = 7017;
	public const string SForeignKeyValCircularRef = "[{0}]表外键字段[{1}]的字段值[{2}]循环引用";
	public const int CECKeyValueMacroCodeConflictWithRowRefMacro = 7018;
	public const string SKeyValueMacroCodeConflictWithRowRefMacro = "键值宏代码与当前行引用宏冲突";
	public const int CECFieldKindNotSupport = 7019;
	public const string SFieldKindNotSupport = "当前字段类型不允许该操作";
	public const int CECNestedFieldCantSetValue = 7020;
	public const string SNestedFieldCantSetValue = "嵌套表字段不能直接赋值";
	public const int CECNestedFieldCantCmp = 7021;
	public const string SNestedFieldCantCmp = "嵌套表字段不能直接比较";
	public const int CECNullFieldValue = 7022;
	public const string SNullFieldValue = "字段名[{0}]对应的字段值为空";
	/// <summary>
	/// {0} is the field whose Null state and DataIsNull state disagree.
	/// </summary>
	public const int CECNullAndDataIsNullNotMatch = 7023;
	public const string SNullAndDataIsNullNotMatch = "字段[{0}]Null状态和DataIsNull状态不匹配";
	///<summary>字段Schema错误码</summary>
	public const int CECFieldNameExist = 8001;
	public const string SFieldNameExist = "字段名[{0}]或别名重复";
	public const int CECMissingLookupDescription = 8002;
	public const string SMissingLookupDescription = "查询名称不能为空";
	public const int CECMissingLookupResult = 8003;
	public const string SMissingLookupResult = "查询结果不能为空";
	public const int CECInvalidLookupTableName = 8004;
	public const string SInvalidLookupTableName = "查询表名非法";
	public const int CECInvalidLookupCondition = 8005;
	public const string SInvalidLookupCondition = "查询表达式[{0}]非法";
	/// <summary>
	/// The text gives the rule that an enum value must be an integer &gt;= 0. Codes 8007 to 8012
	/// cover repeated values or names, names without values, and empty names or empty name lists.
	/// </summary>
	public const int CECInvalidEnumVal = 8006;
	public const string SInvalidEnumVal = "枚举值[{0}]非法，必须是大于等于0的整数";
	public const int CECEnumValExist = 8007;
	public const string SEnumValExist = "枚举值[{0}]已存在";
	public const int CECEnumValNotDef = 8008;
	public const string SEnumValNotDef = "枚举名称[{0}]没有定义值";
	public const int CECEnumValNotAllow = 8009;
	public const string SEnumValNotAllow = "不允许单独定义枚举值";
	public const int CECEnumNameExist = 8010;
	public const string SEnumNameExist = "枚举名称[{0}]重复";
	public const int CECEnumNameIsEmpty = 8011;
	public const string SEnumNameIsEmpty = "枚举名称不能为空";
	public const int CECNeedEnumNames = 8012;
	public const string SNeedEnumNames = "枚举名称列表不能为空";
	/// <summary>
	/// Codes 8013 to 8015 link the null-value expression to nullability: such an expression has no
	/// effect once the field does not allow null.
	/// </summary>
	public const int CECIgnoreNullExprError = 8013;
	public const string SIgnoreNullExprError = "当前字段已经设为不允许为空，空值表达式无效";
	public const int CECNeedNotRequired = 8014;
	public const string SNeedNotRequired = "不能设置不允许为空";
	public const int CECNeedNullExpr = 8015;
	public const string SNeedNullExpr = "空值表达式不允许为空";
	public const int CECMissingFieldName = 8016;
	public const string SMissingFieldName = "字段名不能为空";
	public const int CECMissingCalcExpr = 8017;
	public const string SMissingCalcExpr = "未定义计算表达式";
	public const int CECInvalidConstraintRefField = 8018;
	public const string SInvalidConstraintRefField = "约束条件不能引用其它字段";
	public const int CECMissingConstraintErrMsg = 8019;
	public const string SMissingConstraintErrMsg = "未定义约束错误信息";
	public const int CECIndexFieldNotSupportDataType = 8020;
	public const string SIndexFieldNotSupportDataType = "当前数据类型不支持索引";
	public const int CECInvalidDefaultExprRefFieldKind = 8021;
	public const string SInvalidDefaultExprRefFieldKind = "缺省值表达式只能引用普通数据字段或枚举字段";
	public const int CECFieldSchemaClassExist = 8022;
	public const string SFieldSchemaClassExist = "字段类型为[{0}]的字段元数据类已注册";
	public const int CECExprInCondition = 8023;
	public const string SExprInCondition = "条件中不能带表达式字段[{0}]";
	public const int CECDefaultExprRefConstOnly = 8024;
	public const string SDefaultExprRefConstOnly = "缺省值表达式{0}不能引用变量";
	public const int CECNestedFieldInCondition = 8025;
	public const string SNestedFieldInCondition = "条件中不能带嵌套表字段[{0}]";
	public const int CECMissingLookupTableName = 8026;
	public const string SMissingLookupTableName = "查询表名不能为空";
	public const int CECNeedLookupList = 8027;
	public const string SNeedLookupList = "查询列表不能为空";
	public const int CECInvalidLookupList = 8028;
	public const string SInvalidLookupList = "查询列表数据项[{0}]非法";
	public const int CECLookupNotAllow = 8029;
	public const string SLookupNotAllow = "当前数据类型不支持查询";
	/// <summary>
	/// If the table allows row references, a field name may not end in a digit.
	/// </summary>
	public const int CECDigitNotAllowInFieldName = 8030;
	public const string SDigitNotAllowInFieldName = "当前表允许行引用，字段名末尾不允许带数字";
	public const int CECMissingMasterTableName = 8031;
	public const string SMissingMasterTableName = "主表名不能为空";
	public const int CECInvalidMasterTableName = 8032;
	public const string SInvalidMasterTableName = "主表名[{0}]非法";
	public const int CECMasterTableNoKey = 8033;
	public const string SMasterTableNoKey = "表[{0}]没有主键，不能定义为主表";
	public const int CECFieldNameConflictWithTableName = 8034;
	public const string SFieldNameConflictWithTableName = "嵌套表字段名[{0}]和表名冲突";
	public const int CECFieldAliasNameConflictWithTableName = 8035;
	public const string SFieldAliasNameConflictWithTableName = "嵌套表字段别名[{0}]和表名冲突";
	/// <summary>
	/// Only a foreign key field may call GetMasterRecord; any other field gets this code.
	/// </summary>
	public const int CECNormFieldCantGetMasterRecord = 8036;
	public const string SNormFieldCantGetMasterRecord = "非外键字段不能GetMasterRecord";
	public const int CECFuncNotAllowInConstraint = 8037;
	public const string SFuncNotAllowInConstraint = "函数{0}不能在约束条件中引用";
	public const int CECInvalidStrLength = 8038;
	public const string SInvalidStrLength = "字符串长度非法，必须<=255";
	///<summary>约束错误码</summary>
	public const int CECMissingConstraint = 13001;
	public const string SMissingConstraint = "未定义约束条件";
	public const int CECMissingConstraintEx = 13002;
	public const string SMissingConstraintEx = "记录约束条件和字段约束条件都未定义";
	public const int CECVoidRuleConstraint = 13003;
	public const string SVoidRuleConstraint = "约束条件[{0}]非法，没有引用任何变量";
	/// <summary>
	/// Codes 13003 to 13008 each take the constraint text as {0} and state one rule each. A
	/// constraint must reference at least one variable, must not reference nested-table fields,
	/// parameters or static variables, and must return a boolean.
	/// </summary>
	public const int CECRuleConstraintRefNestedField = 13004;
	public const string SRuleConstraintRefNestedField = "约束条件[{0}]非法，不能引用嵌套表字段";
	public const int CECRuleConstraintRefParam = 13005;
	public const string SRuleConstraintRefParam = "约束条件[{0}]非法，不能引用参数";
	public const int CECInvalidConstraint = 13006;
	public const string SInvalidConstraint = "约束条件[{0}]非法";
	public const int CECInvalidConstraintResultDataType = 13007;
	public const string SInvalidConstraintResultDataType = "约束条件[{0}]非法，返回值类型不是布尔类型";
	public const int CECRuleDefCantRefStaticVar = 13008;
	public const string SRuleDefCantRefStaticVar = "约束条件[{0}]非法，不能引用静态变量";
	public const int CECModifyRuleRefCondMacroNotAllow = 13009;
	public const string SModifyRuleRefCondMacroNotAllow = "约束条件[{0}]非法，修改规则不能引用条件宏";
	/// <summary>
	/// Codes 13010 and 13011 concern the constraint's error message rather than the condition
	/// itself. Code 13011 adds a reason as {1}.
	/// </summary>
	public const int CECNeedStrResultDataType = 13010;
	public const string SNeedStrResultDataType = "约束错误信息[{0}]非法，结果数据类型必须是字符串";
	public const int CECInvalidConstraintErrMsg = 13011;
	public const string SInvalidConstraintErrMsg = "约束错误信息[{0}]非法，{1}";
	///<summary>索引文件错误码</summary>
	public const int CECIndexFileExist = 9001;
	public const string SIndexFileExist = "表[{0}]字段[{1}]对应索引文件已存在";
	public const int CECIndexFileNotExist = 9002;
	public const string SIndexFileNotExist = "表[{0}]字段[{1}]对应索引文件不存在";
	/// <summary>
	/// Here each message comes before its code; pairing still follows the shared suffix.
	/// </summary>
	public const string SIndexFileCurrentIsNil = "索引文件当前游标为空，无法执行该操作";
	public const int CECIndexFileCurrentIsNil = 9003;
	public const string SRecordNotInIndexFile = "当前记录在索引文件中不存在";
	public const int CECRecordNotInIndexFile = 9004;
	///<summary>视图错误码</summary>
	public const int CECInvalidSortFieldName = 10001;
	public const string SInvalidSortFieldName = "排序字段名[{0}]非法";
	public const int CECViewNotSorted = 10002;
	public const string SViewNotSorted = "视图没有排序";
	public const int CECSortFieldNameIsNull = 10003;
	public const string SSortFieldNameIsNull = "排序字段名不能为空";
	public const int CECRecordNotInView = 10004;
	public const string SRecordNotInView = "记录在View中不存在";
	///<summary>命令错误码</summary>
	public const int CECCommandCreateFailed = 12001;
	public const string SCommandCreateFailed = "命令对象无法创建";
	public const int CECCommandClassExist = 12002;
	public const string SCommandClassExist = "ID为[{0}]的命令已注册";
	public const int CECCommandNotRegister = 12003;
	public const string SCommandNotRegister = "ID为[{0}]的命令没有注册";
}
}//namespace Braletor.BRITETIX.Core
