/*
 * Base class for named functions: Execute evaluates the argument nodes, stops early on an invalid
 * argument or, when ANSI nulls are checked, on a null one, and only then calls DoExecute, which
 * subclasses override to write the result. DoMatchParams lets subclasses score a call's argument
 * types against a fixed list of expected type codes.
 */
using System.Collections.Generic;

namespace Braletor.GEP.Core {
  /// <summary>
  /// 自定义函数类型
  /// </summary>
  public abstract class TGEPCustomFunction : TGEPFunctionBase, IGEPFunction, IGEPCustomFunction {

    /// <summary>
    /// 匹配参数
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <returns>数据匹配类型</returns>
    public abstract TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams);

    /// <summary>
    /// 内部执行函数
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <param name="AResult">结果</param>
    protected virtual void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
    }

    /// <summary>
    /// 内部匹配函数
    /// </summary>
    /// <param name="ANeedDataTypes">需要匹配的数据类型</param>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <returns>数据匹配类型</returns>
    protected virtual TGEPDataMatchType DoMatchParams(byte[] ANeedDataTypes,
      int AParamCount, List<IGEPNode> AParams) {

      TGEPDataMatchType ret = TGEPDataMatchType.dmtNone;

      // The argument count must match exactly; two expected types with three arguments gives
      // dmtNone.
      if (ANeedDataTypes.Length != AParamCount)
        return ret;

      //先尝试完全匹配
      bool hasAssign = false;
      for (int I = ANeedDataTypes.GetLowerBound(0); I <= ANeedDataTypes.GetUpperBound(0); I++) {
        // Each argument's own type is asked whether it fits the expected one: expected [11, 14]
        // with argument types [10, 11] gives dmtAssign twice, so the result is dmtAssign, while
        // any dmtNone ends the loop at once.
        ret = DataTypeCenter.MatchDataType(AParams[I].DataType,ANeedDataTypes[I]);
        switch (ret) {
          case TGEPDataMatchType.dmtNone:
            return ret;
          case TGEPDataMatchType.dmtExact:
            break;
          case TGEPDataMatchType.dmtAssign:
            hasAssign = true;
            break;
          default:
            break;
        }
      }

      // With zero expected types and zero arguments, the loop is skipped and the result is
      // dmtExact.
      if (hasAssign)
        ret = TGEPDataMatchType.dmtAssign;
      else
        ret = TGEPDataMatchType.dmtExact;

      return ret;
    }

    /// <summary>
    /// 执行函数
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <param name="AResult">结果</param>
    public virtual void Execute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
      // Arguments are evaluated in order, and the first invalid one marks the result invalid, so
      // later arguments are not evaluated.
      for (int I = 0; I < AParamCount; I++) {
        AParams[I].Evaluate();
        if (AParams[I].IsInvalid) {
          AResult.IsInvalid = true;
          return;
        }
      }

      // All arguments are evaluated before any null check, so a null argument does not stop the
      // rest from being evaluated.
      if (CheckAnsiNulls) {
        for (int I = 0; I < AParamCount; I++) {
          if (AParams[I].IsNull) {
            AResult.IsNull = true;
            return;
          }
        }
      }

      DoExecute(AParamCount, AParams, AResult);
    }

    /// <summary>
    /// 函数类型
    /// </summary>
    public override TGEPFuncType FuncType {
      get {
          TGEPFuncType ret = TGEPFuncType.ftFunction;
          return ret;
      }
    }

    /// <summary>
    /// 检查函数名: a letter or '_' first, then letters, digits or '_'.
    /// </summary>
    public static void CheckFuncName(string AFuncName, int APos) {
      // "_sum1" passes, "1sum" fails on its first character, "a-b" fails at '-', and an empty or
      // null name fails; char.IsLetterOrDigit also accepts non-Latin letters.
      bool valid = !string.IsNullOrEmpty(AFuncName) && !char.IsDigit(AFuncName[0]);
      for (int I = 0; valid && I < AFuncName.Length; I++)
        valid = char.IsLetterOrDigit(AFuncName[I]) || AFuncName[I] == '_';
      if (!valid)
        GEPUtils.GEPErrorFmt(GEPStrings.SInvalidFuncName, new object[] { AFuncName }, APos);
    }

    /// <summary>
    /// 参数建议
    /// </summary>
    /// <returns>建议内容</returns>
    public virtual string ParamProposal() {
      return string.Empty;
    }

    /// <summary>
    /// 优先级
    /// </summary>
    public override byte Priority {
      get {
          byte ret = 255;
          return ret;
      }
    }
  }
}
