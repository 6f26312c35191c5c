using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    /// <summary>
    /// 获取当前日期在一周中的天数  日期函数  datepart(DW,参数1)
    /// </summary>
    /// <remarks>
    /// DayOfWeek 使用方式：
    /// 1、在日历上标示节假日
    ///		if(DayOfWeek(row) in [1,7],htmlStyle = 'color:red')
    /// 2、汇总周六、周日的产量
    /// </remarks>
    internal class GQLDayOfWeekTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // The DW result depends on the session's DATEFIRST setting, so which number means
            // Sunday is not fixed.
            return string.Format("DATEPART(DW, {0})", AParser.DoGetTransExpr(ANode.Params[0], GQLReturnType.rtAny, false));
        }
    }
}
