using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core {
  #region 日期时间处理基本类型

  /// <summary>
  /// 日期时间类函数
  /// </summary>
  public abstract class TGEPDatetimeCustomFunc : TGEPCustomFunction {

    /// <summary>
    /// 分类
    /// </summary>
    public override string Catalog {
      get {
          string ret = "日期时间函数";
          return ret;
      }
    }

    /// <summary>
    /// 参数建议
    /// </summary>
    /// <returns>建议文本</returns>
    public override string ParamProposal() {
      return "AValue: Datetime";
    }

    /// <summary>
    /// 返回值类型
    /// </summary>
    public override byte ResultDataType {
      get {
          // Results use the datetime type code 14, so AsFloat on the result stores an OLE
          // Automation date.
          byte ret = 14;
          return ret;
      }
    }
  }
  #endregion

  #region 当前日期
  /// <summary>
  /// 当前日期
  /// </summary>
  public class TGEPTodayFunc : TGEPDatetimeCustomFunc {
    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <param name="AResult">参数结果</param>
    protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
      base.DoExecute(AParamCount, AParams, AResult);
      // Takes the local clock with the time cut off, giving a whole number of OLE Automation days.
      AResult.AsFloat = DateTime.Now.Date.ToOADate();
    }

    /// <summary>
    /// 匹配参数
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <returns>数据匹配类型</returns>
    public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
      // Accepts only a call with no arguments.
      TGEPDataMatchType ret;
      if (AParamCount == 0)
        ret = TGEPDataMatchType.dmtExact;
      else
        ret = TGEPDataMatchType.dmtNone;
      return ret;
    }

    /// <summary>
    /// 名称
    /// </summary>
    public override string Name {
      get {
          string ret = "Today";
          return ret;
      }
    }

    /// <summary>
    /// 参数建议
    /// </summary>
    /// <returns>建议文本</returns>
    public override string ParamProposal() {
      return "";
    }
  }
  #endregion

  #region 当前时间
  /// <summary>
  /// 当前时间
  /// </summary>
  public class TGEPNowFunc : TGEPDatetimeCustomFunc {
    /// <summary>
    /// 执行
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <param name="AResult">参数结果</param>
    protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult) {
      base.DoExecute(AParamCount, AParams, AResult);
      // Keeps the time of day as the fraction of the OLE Automation date; for example, 6 AM adds
      // 0.25.
      AResult.AsFloat = DateTime.Now.ToOADate();
    }

    /// <summary>
    /// 匹配参数
    /// </summary>
    /// <param name="AParamCount">参数个数</param>
    /// <param name="AParams">参数集合</param>
    /// <returns>数据匹配类型</returns>
    public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams) {
      TGEPDataMatchType ret;
      if (AParamCount == 0)
        ret = TGEPDataMatchType.dmtExact;
      else
        ret = TGEPDataMatchType.dmtNone;
      return ret;
    }

    /// <summary>
    /// 名称
    /// </summary>
    public override string Name {
      get {
          string ret = "Now";
          return ret;
      }
    }

    /// <summary>
    /// 参数建议
    /// </summary>
    /// <returns>建议文本</returns>
    public override string ParamProposal() {
      return "";
    }
  }
  #endregion
}
