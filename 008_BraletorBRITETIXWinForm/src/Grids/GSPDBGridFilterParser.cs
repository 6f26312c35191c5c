/*
 * Turns the text a user types as a grid filter for one field into a filter expression, and checks
 * or picks apart such text. Each static entry point of GSPDBGridFilterParser builds a temporary
 * instance and disposes it afterwards. That instance holds its own expression parser, the field's
 * data type code and its translated display expression (FTransValue). Conditions containing '@' go
 * through the parser, with the instance passed as callback so '@' gets the field's type and is
 * replaced by "(FTransValue)"; other conditions are turned into "=", "IN", Pos or NOT forms by
 * data type. BRITETIXCalcExprTransfer rewrites field variables into prefixed field names for local
 * filters or origin var codes for remote ones, recursing into calculated fields.
 * GSPDBGridFilterUtils supplies the string helpers both classes use.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using TGQLStatType = Braletor.BRITETIX.GQL.GQLType.TGQLStatType;


namespace Braletor.BRITETIX.WinForm.Grids
{
/**********************************************/
/* TGSPDBGridFilterParser                     */
/**********************************************/
public class GSPDBGridFilterParser: IGEPQueryVarDataTypeEvent,
  IGEPTransTokenEvent, IDisposable
{
  /// <summary>
  /// Field setting kept for the enum-name lookup that DoTransExpr delegates to ParserEnumCondition.
  /// </summary>
  GSPDBFieldSetting FFieldSetting;
  /// <summary>
  /// Parser created per instance in the constructor and released in Dispose; the static helpers
  /// reach into the parser of a temporary instance directly.
  /// </summary>
  IGEPParser FParser;
  IGSPModel FModel;
  IGSPTable FTable;
  /// <summary>
  /// Type code that selects the DoTransExpr branch; by the case comments 10 is integer or enum, 11
  /// number, 12 string, 13 boolean and 14 date-time.
  /// </summary>
  byte FDataType;
  bool FIsEnum;
  bool FIsRemoteFilter;
  IGSPFieldSchema FDisplayFieldSchema;
  /// <summary>
  /// Trimmed query condition; stays empty when the caller passes null or empty text.
  /// </summary>
  string FCondition = String.Empty;
  /// <summary>
  /// Display expression after translation; it replaces '@' in parsed conditions and is the left
  /// side of generated comparisons.
  /// </summary>
  string FTransValue = String.Empty;

/// <summary>
/// The display expression loses one leading '=' and then one leading '&amp;' or '#', e.g. "
/// =&amp;Amount " becomes "Amount"; when nothing is left, the edit field name is used instead.
/// </summary>
public GSPDBGridFilterParser(GSPDBFieldSetting AFieldSetting, IGSPTable ATable,
    bool AIsRemoteFilter, string AQueryCond)
{
  FFieldSetting = AFieldSetting;
  FTable = ATable;
  FModel = ATable.Model;
  if (!String.IsNullOrEmpty(AQueryCond)) FCondition = AQueryCond.Trim();
  FIsRemoteFilter = AIsRemoteFilter;
  // A fresh parser per instance means every instance must be disposed, which is why each static
  // helper wraps it in using.
  FParser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
  // Without a display field schema the field is never treated as enum, and the type comes from the
  // display parser's result type; translation through BRITETIXCalcExprTransfer happens only for
  // remote filters or when the table setting asks for total-expression expansion.
  FDisplayFieldSchema = AFieldSetting.DisplayFieldSchema;
  // 求显示表达式
  string vDisplayExpr = GSPDBGridFilterUtils.TrimFieldName(
    GSPDBGridFilterUtils.TrimExpression(AFieldSetting.DisplayExpr));
  // 如果显示表达式为空，则采用编辑表达式
  if (String.IsNullOrEmpty(vDisplayExpr))
    vDisplayExpr = GSPDBGridFilterUtils.TrimFieldName(AFieldSetting.EditFieldName);
  // 是否是枚举
  FIsEnum = (FDisplayFieldSchema != null) && (
    FDisplayFieldSchema.FieldKind == TGSPFieldKind.fkEnum);
  // 转换显示表达式中的查询表达式
  if (AIsRemoteFilter || AFieldSetting.TableSetting.NeedExpandTotalExpr)
    FTransValue = BRITETIXCalcExprTransfer.Execute(vDisplayExpr, "", FTable, AIsRemoteFilter);
  else FTransValue = vDisplayExpr;
  // 求数据类型
  if (FDisplayFieldSchema != null)
    FDataType = BRITETIXHelper.TransDataType(FDisplayFieldSchema.DataType);
  else FDataType = (byte)AFieldSetting.DisplayParser.ResultDataType;
}

#region IGEPQueryVarDataTypeEvent 成员

/// <summary>
/// Parser callback: only the '@' variable takes the field's own type, so "@ &gt; 5" on an integer
/// field is typed as integer; every other variable is reported as 12 (string).
/// </summary>
public void OnQueryVarDataType(IGEPVarNode ANode,
  out byte ADataType, object AInfo)
{
  if (ANode.Token.ToLower().Equals('@'.ToString()))
    ADataType = FDataType;
  // 字符串
  else ADataType = 12;
}

#endregion

void DoCheckExpr()
{
  // This returns early when '@' is absent. Any condition containing '@' is parsed, and it must
  // then yield a boolean result.
  if (FCondition.ToUpper().IndexOf(GSPDBGridFilterUtils.CCurrValue) < 0)
    return;
  // Parsing with this instance as callback gives '@' the field's type; the check then accepts only
  // result type 13 or 33 and throws for anything else.
  FParser.SetExpression(FCondition, this, null, 0, null, null);
  // 布尔
  if (FParser.ResultDataType != 13 &&
    FParser.ResultDataType != 33)
    throw new Exception("输入非法，结果不是布尔类型");
}

/// <summary>
/// Checks every value and joins them with commas in brackets: ["1","2"] builds ",1,2", drops the
/// first comma and returns "[1,2]"; it throws at the first non-integer, and an empty list gives "".
/// </summary>
public string DoTransExpr_CreateIntegerList(IList<string> AValues)
{
  string result = "";
  if (AValues.Count == 0) return result;
  for (int I = 0; I < AValues.Count; I++)
  {
    if (!GrandStrUtils.IsInteger(AValues[I]))
      throw new Exception(String.Format("查询条件非法，{0}不是合法的整数", AValues[I]));
    result = result + ',' + AValues[I];
  }
  result = String.Format("[{0}]", result.Substring(1));
  return result;
}

/// <summary>
/// Same joining as the integer list but accepts any numeric text, so ["1.5","2"] returns "[1.5,2]".
/// </summary>
public string DoTransExpr_CreateNumberList(IList<string> AValues)
{
  string result = "";
  if (AValues.Count == 0) return result;
  for (int I = 0; I < AValues.Count; I++)
  {
    if (!GrandStrUtils.IsNumeric(AValues[I]))
      throw new Exception(String.Format("查询条件非法，{0}不是合法的数字", AValues[I]));
    result = result + ',' + AValues[I];
  }
  result = String.Format("[{0}]", result.Substring(1));
  return result;
}

/// <summary>
/// Conditions with '@' are regenerated by the parser; all others are built by hand from the field's
/// type code.
/// </summary>
string DoTransExpr()
{
  string result;
  IList<int> vEnumValues = new List<int>();
  int I;
  IList<string> vStr1s = new List<string>();
  if (FCondition.ToUpper().IndexOf('@') >= 0)
  {
    // GetExpression calls back OnTransToken, so with FTransValue "Amount" the condition "@ > 5"
    // comes back with its '@' node written as "(Amount)".
    FParser.SetExpression(FCondition, this, null, 0, null, null);
    result = FParser.GetExpression(this, 0);
    return result;
  }
  switch (FDataType)
  {
    // 枚举、整数
    case 10:
      // The condition has no '@' here, so ParserEnumCondition maps names through the enum schema;
      // one value gives "Status = 1", names mapping to 1 and 3 give "Status In [1,3]", and an
      // unknown name or empty condition throws.
      if (FIsEnum)
      {
        if (ParserEnumCondition(FFieldSetting, FTable, FIsRemoteFilter, FCondition,
          out vEnumValues))
        {
          if (vEnumValues.Count == 1)
            result = String.Format("{0} = {1}", FTransValue, vEnumValues[0]);
          else
          {
            result = "";
            for (I = 0; I < vEnumValues.Count; I++)
              result = result + ',' + vEnumValues[I].ToString();
            result = result.Substring(1);
            result = String.Format("{0} In [{1}]", FTransValue, result);
          }
        }
        else throw new Exception(String.Format("查询条件非法，{0}不是合法的枚举", FCondition));
      }
      else
      {
        // One value must be an integer and gives "Qty = 5"; "[1,2]" or "1,2" gives "Qty IN [1,2]"
        // through DoTransExpr_CreateIntegerList.
        vStr1s = ParserMultiCondition(FCondition);
        if (vStr1s.Count == 1)
        {
          if (!GrandStrUtils.IsInteger(vStr1s[0]))
            throw new Exception(String.Format("查询条件非法，{0}不是合法的整数", vStr1s[0]));
          result = String.Format("{0} = {1}", FTransValue, vStr1s[0]);
        }
        else result = String.Format("{0} IN {1}", FTransValue, DoTransExpr_CreateIntegerList(vStr1s));
      }
      break;
    // 数字
    case 11:
      // Same shape as the integer branch but validated as numeric, e.g. "[1.5,2]" gives "Price IN
      // [1.5,2]".
      vStr1s = ParserMultiCondition(FCondition);
      if (vStr1s.Count == 1)
      {
        if (!GrandStrUtils.IsNumeric(vStr1s[0]))
          throw new Exception(String.Format("查询条件非法，{0}不是合法的数字", vStr1s[0]));
        result = String.Format("{0} = {1}", FTransValue, vStr1s[0]);
      }
      else result = String.Format("{0} IN {1}", FTransValue, DoTransExpr_CreateNumberList(vStr1s));
      break;
    // 时间日期
    case 14:
      // The text is parsed only to validate it; the emitted value is the original text with its
      // quotes normalised to double quotes by QuotedDateTime.
      try
      {
        GrandStrUtils.ChsStrToDateTime(GSPDBGridFilterUtils.DequotedDateTime(FCondition));
      }
      catch
      {
        throw new Exception(String.Format("查询条件非法，{0}不是合法的时间日期", FCondition));
      }
      result = String.Format("{0} = {1}", FTransValue,
        GSPDBGridFilterUtils.QuotedDateTime(FCondition));
      break;
    // 字符串
    case 12:
      // Each value is stripped of single quotes, re-quoted and tested with Pos against the field,
      // joined by OR: "[ab,cd]" gives "(Pos('ab', Name) > 0) OR (Pos('cd', Name) > 0)".
      result = "";
      vStr1s = ParserMultiCondition(FCondition);
      for (I = 0; I < vStr1s.Count; I++)
        result = result + " OR " + String.Format("(Pos({0}, {1}) > 0)",
          GrandStrUtils.QuotedStr(GrandStrUtils.DequotedStr(vStr1s[I], '\''), '\''), FTransValue);
      // Removes the leading " OR " (four characters) left by the loop; with no values the result
      // stays empty.
      if (result != "") result = result.Substring(4, result.Length - 4);
      break;
    // 布尔
    case 13:
      // Case-insensitive: 是 or True keeps the field expression itself, 否 or False wraps it in NOT
      // (...), any other text yields an empty filter.
      if ((FCondition.ToLower().Equals("是".ToLower())) ||
        (FCondition.ToLower().Equals("True".ToLower())))
        result = FTransValue;
      else if ((FCondition.ToLower().Equals("否".ToLower())) ||
        (FCondition.ToLower().Equals("False".ToLower())))
        result = String.Format("NOT ({0})", FTransValue);
      else result = "";
      break;
    // Type codes outside the handled ones produce an empty filter rather than an error.
    default:
      result = "";
      break;
  }
  return result;
}

#region IGEPTransTokenEvent 成员

/// <summary>
/// The parentheses keep operator precedence when FTransValue is compound: with "A+B", the condition
/// "@*2" is written as "(A+B)*2".
/// </summary>
public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
{
  if (ANode.Token.ToLower().Equals(GSPDBGridFilterUtils.CCurrValue.ToString()))
    AToken = '(' + FTransValue + ')';
}

#endregion

///<summary>
/// 当有布尔类型条件输入时，转换条件
///</summary>
static public bool ParserBooleanCondition(GSPDBFieldSetting AFieldSetting,
  IGSPTable ATable, bool AIsRemoteFilter, string ACondition, out int ABooleanValue)
{
  // Empty text maps to 2, 是 to 0, 否 or any text starting with NOT in any case (e.g. "not x") to 1,
  // and everything else to 0; the method returns true in every case.
  if (String.IsNullOrEmpty(ACondition)) ABooleanValue = 2;
  else if (ACondition == "是") ABooleanValue = 0;
  else if (ACondition == "否") ABooleanValue = 1;
  else if ((ACondition.Length >= 3) &&
    ACondition.Substring(0, 3).ToLower().Equals("NOT".ToLower()))
    ABooleanValue = 1;
  else ABooleanValue = 0;
  return true;
}

///<summary>
/// 当有时间类型条件输入时，转换条件，缺省的起止时间均为0
///</summary>
static public bool ParserDatetimeCondition(GSPDBFieldSetting AFieldSetting,
  IGSPTable ATable, bool AIsRemoteFilter, string ACondition,
  out DateTime AStartDatetime, out DateTime AEndDatetime)
{
  // Both bounds start at MinValue, which doubles as "not found" for the result test at the end.
  AStartDatetime = DateTime.MinValue;
  AEndDatetime = DateTime.MinValue;
  bool result = false;
  if (String.IsNullOrEmpty(ACondition)) return result;
  // A temporary filter parser is built only to borrow its expression parser with '@' typed as the
  // field's type.
  using (GSPDBGridFilterParser vParser =
    new GSPDBGridFilterParser(AFieldSetting, ATable, AIsRemoteFilter, ACondition))
  {
    vParser.FParser.SetExpression(vParser.FCondition, vParser, null, 0, null, null);
    // For "@ >= a AND @ <= b" each side of AND is checked: a ">=" with a constant right operand
    // sets the start, "<=" sets the end, in either order.
    if (vParser.FParser.Root.Token.ToLower().Equals("AND".ToLower()))
    {
      if ((vParser.FParser.Root.LeftChild.Token.ToLower().Equals(">=".ToLower())) &&
        (vParser.FParser.Root.LeftChild.RightChild.NodeType == TGEPNodeType.ntConst))
        AStartDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.LeftChild.RightChild.AsString);
      if ((vParser.FParser.Root.LeftChild.Token.ToLower().Equals("<=".ToLower())) &&
        (vParser.FParser.Root.LeftChild.RightChild.NodeType == TGEPNodeType.ntConst))
        AEndDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.LeftChild.RightChild.AsString);
      if ((vParser.FParser.Root.RightChild.Token.ToLower().Equals(">=".ToLower())) &&
        (vParser.FParser.Root.RightChild.RightChild.NodeType == TGEPNodeType.ntConst))
        AStartDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.RightChild.RightChild.AsString);
      if ((vParser.FParser.Root.RightChild.Token.ToLower().Equals("<=".ToLower())) &&
        (vParser.FParser.Root.RightChild.RightChild.NodeType == TGEPNodeType.ntConst))
        AEndDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.RightChild.RightChild.AsString);
    }
    else
    {
      // A single comparison fills only one bound; the constant must be the right-hand operand.
      if ((vParser.FParser.Root.Token.ToLower().Equals(">=".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst))
        AStartDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.RightChild.AsString);
      else if ((vParser.FParser.Root.Token.ToLower().Equals("<=".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst))
        AEndDatetime = GrandStrUtils.ChsStrToDateTime(
          vParser.FParser.Root.RightChild.AsString);                        
    }
  }
  // True when at least one bound was found, so "@ >= a" alone succeeds with only the start set.
  result = (AStartDatetime != DateTime.MinValue) ||
    (AEndDatetime != DateTime.MinValue);
  return result;
}

///<summary>
/// 当有枚举类型条件输入时，转换条件
///</summary>
static public bool ParserEnumCondition(GSPDBFieldSetting AFieldSetting,
  IGSPTable ATable, bool AIsRemoteFilter, string ACondition, out IList<int> AEnumValues)
{
  bool result;
  // 初始化
  IList<string> vStr1s = new List<string>();
  // The list is always created, so callers get an empty list rather than null on every failure
  // path.
  AEnumValues = new List<int>();
  result = false;
  if (String.IsNullOrEmpty(ACondition)) return result;
  // Any '@' in the condition takes the parser path. There, only "@ = n" with an
  // integer constant or "@ in [..]" with an integer list fills the values.
  if (ACondition.IndexOf('@') >= 0)
  {
    using (GSPDBGridFilterParser vParser = new GSPDBGridFilterParser(AFieldSetting,
      ATable, AIsRemoteFilter, ACondition))
    {
      // Only two shapes fill values: "= n" with an integer constant (type 10), or "in" with a
      // constant list of type 20.
      vParser.FParser.SetExpression(vParser.FCondition, vParser, null, 0, null, null);
      if (  // 单值，等于
        (vParser.FParser.Root.Token.ToLower().Equals("=".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst) &&
        (vParser.FParser.Root.RightChild.DataType == 10))
        AEnumValues.Add(vParser.FParser.Root.RightChild.AsInteger);
      else if (
        // 多值，IN
        (vParser.FParser.Root.Token.ToLower().Equals("in".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst) &&
        (vParser.FParser.Root.RightChild.DataType == 20))
      {
        // The constant's data is read as a list and each entry converted to an integer.
        IGEPListData vList = (IGEPListData)vParser.FParser.Root.RightChild.Data;
        for (int I = 0; I < vList.Count; I++)
          AEnumValues.Add(vList.GetIntegerValues(I));
      }
    }
    // The '@' path returns true whenever it is taken, even if neither shape matched and the list
    // is empty.
    result = AEnumValues != null;
    return result;
  }
  // 求FFieldSetting.DisplayFieldSchema
  IGSPEnumFieldSchema vFieldSchema = (IGSPEnumFieldSchema)AFieldSetting.DisplayFieldSchema;
  // 解析枚举值
  vStr1s = ParserMultiCondition(ACondition);
  // Each name is looked up in the enum schema; for "[Open,Bad]" with Bad unknown, the lookup
  // returns -1 and the method returns false with only Open's value in the list.
  for (int I = 0; I < vStr1s.Count; I++)
  {
    int J = vFieldSchema.GetEnumValues(vStr1s[I]);
    if (J == -1)
    {
      result = false;
      return result;
    }
    AEnumValues.Add(J);
  }
  result = true;
  return result;
}

///<summary>
/// 解析多值条件的结果，格式[1,2]
///</summary>
static public IList<string> ParserMultiCondition(string ACondition)
{
  // Trims, strips one pair of brackets only when both ends have them, and splits on commas: "
  // [a,b] " and "a,b" both give ["a","b"], while "" or "[]" give an empty list; the input must not
  // be null.
  IList<string> result = new List<string>();
  string vTemp = ACondition.Trim();
  if (vTemp != "")
    if ((vTemp[0] == '[') && (vTemp[vTemp.Length - 1] == ']'))
      vTemp = vTemp.Substring(1, vTemp.Length - 2);
  if (vTemp == "") return result;
  return BRITETIXHelper.ExtractDelimitedStrings(vTemp, ',');
}

///<summary>
/// 当用%A%格式输入时，或用行间查找时，转换输入条件
///</summary>
static public bool ParserStringListCondition(GSPDBFieldSetting AFieldSetting,
  IGSPTable ATable, bool AIsRemoteFilter, string ACondition, out IList<string> AStringList)
{
  // The '@' path accepts "= 'x'" with a string constant (type 12) or "in" with a string list (type
  // 22), and succeeds only if something was collected.
  AStringList = new List<string>();
  bool result = false;
  if (String.IsNullOrEmpty(ACondition)) return result;
  if (ACondition.IndexOf(GSPDBGridFilterUtils.CCurrValue) >= 0)
  {
    using (GSPDBGridFilterParser vParser =
      new GSPDBGridFilterParser(AFieldSetting, ATable, AIsRemoteFilter, ACondition))
    {
      vParser.FParser.SetExpression(vParser.FCondition, vParser, null, 0, null, null);
      if (  // 单值，等于
        (vParser.FParser.Root.Token.ToLower().Equals("=".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst) &&
        (vParser.FParser.Root.RightChild.DataType == 12))
        AStringList.Add(vParser.FParser.Root.RightChild.AsString);
      else if (
        // 多值，IN
        (vParser.FParser.Root.Token.ToLower().Equals("in".ToLower())) &&
        (vParser.FParser.Root.RightChild.NodeType == TGEPNodeType.ntConst) &&
        (vParser.FParser.Root.RightChild.DataType == 22))
      {
        IGEPListData vList = (IGEPListData)vParser.FParser.Root.RightChild.Data;
        for (int I = 0; I < vList.Count; I++)
          AStringList.Add(vList.GetStringValues(I));
      }
    }
    result = AStringList.Count > 0;
    return result;
  }
  // Plain input is split and each item loses surrounding single quotes, so "['a','b']" gives
  // ["a","b"]; this path returns true even for an empty list.
  AStringList = ParserMultiCondition(ACondition);
  for (int I = 0; I < AStringList.Count; I++)
    AStringList[I] = GrandStrUtils.DequotedStr(AStringList[I], '\'');
  return true;
}


/// <summary>
/// Builds a temporary instance just to run DoCheckExpr and disposes it even when the check throws.
/// </summary>
static public void CheckExpr(GSPDBFieldSetting AFieldSetting,
  IGSPTable ATable, bool AIsRemoteFilter, string AQueryCond)
{
  using (GSPDBGridFilterParser vParser = new GSPDBGridFilterParser(AFieldSetting,
    ATable, AIsRemoteFilter, AQueryCond))
  {
    vParser.DoCheckExpr();
  }
}

/// <summary>
/// Each call creates and disposes its own parser, so calls share no state.
/// </summary>
static public string TransExpr(GSPDBFieldSetting AFieldSetting, IGSPTable ATable,
  bool AIsRemoteFilter, string AQueryCond)
{
  using (GSPDBGridFilterParser parser = new GSPDBGridFilterParser(
    AFieldSetting, ATable, AIsRemoteFilter, AQueryCond))
  {
    return parser.DoTransExpr();
  }
}

#region IDisposable Members

/// <summary>
/// Clearing the field makes a second Dispose call do nothing.
/// </summary>
public void Dispose()
{
  if (FParser != null)
  {
    GrandSysUtils.DisposeObject(FParser, true);
    FParser = null;
  }
}

#endregion
}


/**********************************************/
/* BRITETIXCalcExprTransfer                        */
/**********************************************/
public class BRITETIXCalcExprTransfer : IGEPTransTokenEvent, IDisposable
{
  /// <summary>
  /// Holds the expression parsed in the constructor; GetExpression on it drives OnTransToken.
  /// </summary>
  IGEPParser FParser;
  string FExpr = String.Empty;
  /// <summary>
  /// Dotted prefix put before field names, such as "~A" when translating a calculated field reached
  /// through a foreign key; empty at top level.
  /// </summary>
  string FForeignKeyPrefix = String.Empty;
  IGSPTable FTable;
  /// <summary>
  /// Starts true and is cleared by the token callbacks on a macro code (local) or a record variable
  /// (remote); only CanTransfer reads it.
  /// </summary>
  bool FCanTransfer;
  bool FIsRemoteFilter;


/// <summary>
/// Remote filters are reported as transferable without checking; local ones resolve the display or
/// edit expression the same way the filter parser's constructor does.
/// </summary>
static public bool CanTransfer(GSPDBFieldSetting AFieldSetting, IGSPTable ATable,
  bool AIsRemoteFilter)
{
  bool result;
  // 远程过滤时一定会转成功
  if (AIsRemoteFilter)
  {
    result = true;
    return result;
  }
  result = false;
  string vExpr = GSPDBGridFilterUtils.TrimFieldName(GSPDBGridFilterUtils.TrimExpression(
    AFieldSetting.DisplayExpr));
  if (vExpr == "")
    vExpr = GSPDBGridFilterUtils.TrimFieldName(AFieldSetting.EditFieldName);
  // An empty expression counts as not transferable.
  if (vExpr == "") return result;
  using (BRITETIXCalcExprTransfer vTransfer = new BRITETIXCalcExprTransfer(vExpr, "", ATable, AIsRemoteFilter))
  {
    // Any exception during translation leaves the result false instead of propagating.
    try
    {
      if (AIsRemoteFilter)
        vTransfer.FParser.GetExpression(vTransfer, null);
      else vTransfer.FParser.GetExpression(vTransfer, null);
      result = vTransfer.FCanTransfer;
    }
    catch
    {
    }
  }
  return result;
}

public BRITETIXCalcExprTransfer(string AExpr, string AForeignKeyPrefix, IGSPTable ATable, bool AIsRemoteFilter)
{
  FExpr = AExpr;
  FTable = ATable;
  FForeignKeyPrefix = AForeignKeyPrefix;
  FIsRemoteFilter = AIsRemoteFilter;
  FCanTransfer = true;
  FParser = BRITETIXEngine.Instance().DefaultGEPEngine.CreateParser();
  // [xxx]代表exprId
  FParser.RegisterIgnoreCodeDelimiter('[', ']');
  // {someting...} comment
  FParser.RegisterCommentDelimiter('{', '}');
  // The delimiters are registered before the expression is set, so bracketed codes and braced
  // comments apply to this parse.
  FParser.SetExpression(AExpr, null, null, null, null, null);
}

/// <summary>
/// Locally a field is named by its schema FieldName alone.
/// </summary>
public string DoLocalTransToken_GetOriginFieldName(IGSPFieldSchema AFieldSchema)
{
  return AFieldSchema.FieldName;
}

/// <summary>
/// Rewrites one node during local translation: only variables change, record variable codes and
/// unresolved variables stay as written, and macro codes stop the translation.
/// </summary>
public void DoLocalTransToken(IGEPNode ANode, ref string AToken, object AInfo)
{
  // 仅处理 变量 节点
  if (ANode.NodeType != TGEPNodeType.ntVar) return;
  // 处理取父节点的宏展开代码
  string vParentFieldName, vCondition;
  TGQLStatType vStatType;
  // A "Name.[cond]" macro code cannot be expanded locally, so the whole expression is marked
  // untransferable and the token is left alone.
  if (GSPDBGridFilterUtils.ParserCondMacroCode(ANode.Token, out vParentFieldName,
    out vCondition, out vStatType, 0))
  {
    FCanTransfer = false;
    return;
  }
  // 处理自且父节点开始的变量代码
  for (int I = GSPDBGridSettingConsts.CRecordVarCodes.GetLowerBound(0);
    I <= GSPDBGridSettingConsts.CRecordVarCodes.GetUpperBound(0); I++)
    if (ANode.Token.ToUpper().Equals(GSPDBGridSettingConsts.CRecordVarCodes[I].ToUpper()))
      return;

    // 以下解析变量代码
    IGSPVarInfo vVarInfo = FTable.AnalyzeVarCode(ANode.Token);
    // Variables the table cannot resolve, or that resolve to no field, stay as written.
    if (vVarInfo == null) return;
    if (vVarInfo.FieldIndex == -1) return;
    IGSPFieldSchema vFieldSchema = vVarInfo.TableSchema.FieldSchemas[vVarInfo.FieldIndex];
    string vOriginFieldName = DoLocalTransToken_GetOriginFieldName(vFieldSchema);
    // 当无外键时，表达式中的字段名增加前缀
    if (vVarInfo.ForeignKeyCount == 0)
    {
      // Plain fields get the current prefix; calculated fields are expanded recursively through
      // Execute with the field's own table and the same prefix.
      if (vFieldSchema.FieldKind != TGSPFieldKind.fkCalc)
      {
        if (!String.IsNullOrEmpty(FForeignKeyPrefix))
          AToken = FForeignKeyPrefix + '.' + vOriginFieldName;
        else AToken = vOriginFieldName;
      }
      else AToken = Execute(((IGSPCalcFieldSchema)vFieldSchema).CalcExpr,
        FForeignKeyPrefix, vFieldSchema.TableSchema.Table, FIsRemoteFilter);
      return;
    }
    // 当有外键时，且表不同时，表达式中的字段名增加前缀
    else if (vFieldSchema.TableSchema == FTable.TableSchema) return;
    // 求外键前缀
    string vForeignKeyPrefix = GetForeignKeyPrefix(vVarInfo);
    // Prefixes chain: an outer prefix "~A" and a key prefix "~B" give "~A.~B", so field Name
    // becomes "~A.~B.Name".
    if (!String.IsNullOrEmpty(FForeignKeyPrefix))
      vForeignKeyPrefix = FForeignKeyPrefix + '.' + vForeignKeyPrefix;
    // A calculated field behind a foreign key is expanded with the combined prefix and the key
    // target's table.
    if (vFieldSchema.FieldKind != TGSPFieldKind.fkCalc)
      AToken = vForeignKeyPrefix + '.' + vOriginFieldName;
    else AToken = Execute(((IGSPCalcFieldSchema)vFieldSchema).CalcExpr,
      vForeignKeyPrefix, vVarInfo.TableSchema.Table, FIsRemoteFilter);
}

/// <summary>
/// The mode fixed at construction chooses between local and remote rewriting for every node.
/// </summary>
public void OnTransToken(IGEPNode ANode, ref string AToken, object AInfo)
{
  if (FIsRemoteFilter) DoRemoteTransToken(ANode, ref AToken, AInfo);
  else DoLocalTransToken(ANode, ref AToken, AInfo);
}

/// <summary>
/// An "_OriginFieldName" extended property overrides the schema FieldName.
/// </summary>
public string DoRemoteTransToken_GetOriginFieldName(IGSPFieldSchema AFieldSchema)
{
  IGSPExtPropDef vPropDef = AFieldSchema.ExtPropDefs.Find("_OriginFieldName");
  if (vPropDef == null) return AFieldSchema.FieldName;
  return vPropDef.Value;
}

/// <summary>
/// Keys Cust and Region with field Name build ".~Cust.~Region", drop the first dot and return
/// "~Cust.~Region.Name"; with no keys the result is just "Name".
/// </summary>
public string DoRemoteTransToken_GetOriginVarCode(IGSPVarInfo AVarInfo)
{
  string result = "";
  // 求前缀
  for (int I = 0; I < AVarInfo.ForeignKeyCount; I++)
    result = result + ".~" +
      DoRemoteTransToken_GetOriginFieldName(AVarInfo.GetForeignKeys(I));
  if (!String.IsNullOrEmpty(result)) result = result.Substring(1, result.Length - 1);
  // 求后辍
  if (!String.IsNullOrEmpty(result))
    result = result + '.' + DoRemoteTransToken_GetOriginFieldName(
      AVarInfo.TableSchema.FieldSchemas[AVarInfo.FieldIndex]);
  else result = DoRemoteTransToken_GetOriginFieldName(
    AVarInfo.TableSchema.FieldSchemas[AVarInfo.FieldIndex]);
  return result;
}

/// <summary>
/// Case-insensitive membership test.
/// </summary>
public bool InStringArray(string s, string[] array)
{
  for (int I = 0; I < array.Length; I++)
    if (s.ToLower().Equals(array[I].ToLower())) return true;
  return false;
}

/// <summary>
/// Record variables make a remote filter impossible; macro codes pass through unchanged and leave
/// it possible.
/// </summary>
public void DoRemoteTransToken(IGEPNode ANode, ref string AToken, object AInfo)
{
  // 记录变量肯定不可以转换过去
  if ((ANode.NodeType == TGEPNodeType.ntVar) &&
    this.InStringArray(ANode.Token, GSPDBGridSettingConsts.CRecordVarCodes))
  {
    FCanTransfer = false;
    return;
  }
  // 处理取父节点的宏展开代码
  string vParentFieldName, vCondition;
  TGQLStatType vStatType;
  if (GSPDBGridFilterUtils.ParserCondMacroCode(ANode.Token, out vParentFieldName,
    out vCondition, out vStatType, 0)) { }
  // 处理自且父节点开始的变量代码
  else
  {
    // 以下解析变量代码
    IGSPVarInfo vVarInfo = FTable.AnalyzeVarCode(ANode.Token);
    // Any other token is tried as a variable code; tokens that do not resolve to a field stay
    // unchanged.
    if (vVarInfo == null) return;
    if (vVarInfo.FieldIndex == -1) return;
    // 记录变量已经前面处理
    AToken = DoRemoteTransToken_GetOriginVarCode(vVarInfo);
  }
}

/// <summary>
/// Builds a temporary transfer, regenerates its expression and disposes it; FCanTransfer is not
/// consulted here, and the recursion for calculated fields goes through this method.
/// </summary>
public static string Execute(string AExpr, string AForeignKeyPrefix, IGSPTable ATable,
  bool AIsRemoteFilter)
{
  using (BRITETIXCalcExprTransfer vTransfer = new BRITETIXCalcExprTransfer(
    AExpr, AForeignKeyPrefix, ATable, AIsRemoteFilter))
  {
    return vTransfer.FParser.GetExpression(vTransfer, null);
  }
}

/// <summary>
/// Builds "~a.~b" from the foreign keys' origin names, using "_OriginFieldName" when present, e.g.
/// keys Cust and Region give "~Cust.~Region".
/// </summary>
static public string GetForeignKeyPrefix(IGSPVarInfo AVarInfo)
{
  if (AVarInfo.ForeignKeyCount == 0) return "";
  // 以下处理一级外键的情况，以兼容1.0模型原始外键赋值
  if ((AVarInfo.ForeignKeyCount == 1) &&
    (AVarInfo.GetForeignKeys(0) == null))
    return AVarInfo.TableSchema.Name;
  string result = "";
  // 求前缀
  for (int I = 0; I < AVarInfo.ForeignKeyCount; I++)
  {
    // A null key ends the walk and returns the text built so far unchanged.
    if ((AVarInfo.GetForeignKeys(I) == null)) return result;
    IGSPExtPropDef vPropDef = AVarInfo.GetForeignKeys(I).ExtPropDefs.Find("_OriginFieldName");
    string vOriginFieldName = "";
    if (vPropDef == null) vOriginFieldName = AVarInfo.GetForeignKeys(I).FieldName;
    else vOriginFieldName = vPropDef.Value;
    result = result + ".~" + vOriginFieldName;
  }
  // Drops the leading '.' left by the first ".~" pair.
  result = result.Substring(1, result.Length - 1);
  return result;
}

#region IDisposable Members

/// <summary>
/// Releases the parser, clears it so repeated calls do nothing, and suppresses finalization.
/// </summary>
public void Dispose()
{
  if (FParser != null)
  {
    GrandSysUtils.DisposeObject(FParser, true);
    FParser = null;
  }
  GC.SuppressFinalize(this);
}

#endregion
}


/**********************************************/
/* GSPDBGridFilterUtils                       */
/**********************************************/
public class GSPDBGridFilterUtils
{
/// <summary>
/// Placeholder for the current field value inside filter conditions.
/// </summary>
public const char CCurrValue = '@';

/// <summary>
/// For "Orders.[Qty&gt;0].Sum", '[' is at 7 and ']' at 13, giving condition "Qty&gt;0", stat code
/// "Sum" and field name "Orders"; the character just before '[' is left out of the name.
/// </summary>
static public bool ParserCondMacroCode(string AMacroCode, out string AFieldName,
  out string ACondition, out TGQLStatType AStatType, int AOffset)
{
  AFieldName = null;
  ACondition = null;
  AStatType = TGQLStatType.gstNone;
  // 查找'['
  int vIndex = AMacroCode.IndexOf('[');
  // A missing '[', or one at position 0, is not a macro code.
  if (vIndex <= 0) return false;
  // 查找']'
  int vIndex1 = AMacroCode.LastIndexOf(']');
  // A missing ']', or one before '[', is not a macro code; the condition out value may already be
  // set when a later check fails.
  if (vIndex1 < vIndex) return false;
  ACondition = AMacroCode.Substring(vIndex + 1, vIndex1 - vIndex - 1).Trim();
  String vStatCode;
  if (vIndex1 == AMacroCode.Length - 1) vStatCode = null;
  else
  {
    // Anything after ']' must start with '.', and the rest becomes the stat code; nothing after
    // ']' means no stat code.
    if (AMacroCode[vIndex1 + 1] != '.') return false;
    vStatCode = AMacroCode.Substring(vIndex1 + 2);
  }
  AFieldName = AMacroCode.Substring(0, vIndex - 1);
  AStatType = GQLHelper.StrToGQLStatType(vStatCode, AOffset);
  return true;
}

/// <summary>
/// Trims and removes one leading '=', so " =A+B" gives "A+B".
/// </summary>
static public String TrimExpression(string s)
{
  if (String.IsNullOrEmpty(s)) return s;
  s = s.Trim();
  if (s[0] == '=') return s.Substring(1);
  else return s;
}

/// <summary>
/// Trims and removes one leading '&amp;' or '#', so "#Qty" gives "Qty".
/// </summary>
static public String TrimFieldName(string s)
{
  if (String.IsNullOrEmpty(s)) return s;
  s = s.Trim();
  if ((s[0] == '&') || (s[0] == '#')) return s.Substring(1);
  else return s;
}

/// <summary>
/// Strips double quotes first and then single quotes, so text wrapped in either kind comes back
/// bare.
/// </summary>
static public string DequotedDateTime(string ADatetime)
{
  string result;
  if (ADatetime == "") result = "";
  else
  {
    result = GrandStrUtils.DequotedStr(ADatetime, '"');
    result = GrandStrUtils.DequotedStr(result, '\'');
  }
  return result;
}

/// <summary>
/// Normalises quoting: text in single quotes comes back wrapped in double quotes, and empty text
/// stays empty.
/// </summary>
static public string QuotedDateTime(string ADatetime)
{
  string result;
  if (ADatetime == "") result = "";
  else result = '"' + DequotedDateTime(ADatetime) + '"';
  return result; 
}
}

}
