/*
 * Holds the message templates for expression errors, covering parsing, variables, function and
 * data-type registration, delimiters, node children, indexes and number checks. Templates with {0}
 * or {1} are composite format strings filled by string.Format, as EGEPError.CreateFmt does.
 */
namespace Braletor.GEP.Core
{
	public class GEPStrings
	{
		public const string SMethodNotImpl = "方法[{0}]未实现";
		/// <summary>
		/// Takes two arguments: {0} is the prefix and {1} the suffix that failed to match.
		/// </summary>
		public const string SIgnoreCodeCharNotMatch = "忽略解析内容的前缀{0}没有匹配的后缀{1}";
		public const string SNoOperator = "非法表达式，缺少操作符";
		public const string SNoOperand = "非法表达式，缺少操作数";
		/// <summary>
		/// The square brackets are literal text around the argument; only the braces form a format
		/// item.
		/// </summary>
		public const string SVarNotAssigned = "变量[{0}]没有赋值";
		public const string SVarNotDefined = "变量[{0}]没有定义";
		public const string SFuncExisted = "函数[{0}]已经存在，不能再次注册";
		public const string SParamsNotMatch = "函数[{0}]参数不匹配";
		public const string SFuncIsOperator = "函数[{0}]已经注册为操作符，不能重载为普通函数";
		public const string SFuncIsNotOperator = "函数[{0}]已经注册为普通函数，不能重载为操作符";
		public const string SInvalidHexConst = "非法十六进制常量[{0}]";
		public const string SDataTypeExisted = "数据类型[{0}]已经注册";
		public const string SDataTypeNotExisted = "数据类型[{0}]未注册";
		public const string SMissingDataFactory = "数据类型[{0}]对应的数据工厂不允许为空";
		public const string SIgnoreCodeDelimiterPrefixExisted = "忽略内容分隔符前缀[{0}]已经注册";
		public const string SIgnoreCodeDelimiterPrefixNotExisted = "忽略内容分隔符前缀[{0}]未注册";
		public const string SInvalidIgnoreCodeDelimiterPrefix = "忽略内容分隔符前缀[{0}]非法";
		/// <summary>
		/// Has no format item, so any arguments given to string.Format are ignored.
		/// </summary>
		public const string SInvalidDataType	= "非法数据类型";
		public const string SInvalidListAssignParam = "列表Assign操作参数类型必须也是列表";
		public const string SInvalidListConst = "非法列表常量{0}";
		public const string SInvalidExprToken = "非法标识符[{0}]";
		public const string SInvalidRootNode = "根节点非法";
		public const string SBracketNotMatch = "括号不匹配";
		public const string SCommentNotMatch = "注释分隔符不匹配";
		public const string SInvalidFuncName = "非法函数名: {0}";
		public const string SDelimiterPrefixIsBlank = "分隔符前缀不能是空白字符";
		public const string SDelimiterPostfixIsBlank = "分隔符后缀不能是空白字符";
		public const string SCannotSetLeftChild = "当前节点的左子节点不允许赋值";
		public const string SCannotSetRightChild = "当前节点的右子节点不允许赋值";
		public const string SIndexOutOfBound = "下标[{0}]越界";
		public const string SInvalidNumeric = "{0} 不是合法的数字";
		public const string SInvalidInteger = "{0} 不是合法的整数";

		/// <summary>
		/// These last two take no arguments and describe a node value that is invalid or unset.
		/// </summary>
		public const string SDataIsInvalid = "节点值非法";
		public const string SDataNotAssigned = "节点未赋值";

	}
}
