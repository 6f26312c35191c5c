/*
 * Exposes two month-period calculations from GEPDatetimeFunctions as expression functions. Each
 * reads its first two arguments as OLE Automation date numbers and its third as the statistics
 * day, then stores an integer result.
 */
using System;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 计算从起始日期到终止日期之间存在的按月整期结束之后多出的天数
    /// </summary>
    public class TGEPDaysAfterWholeMonthFunc : TGEPWholeMonthCustomFunc
    {
        protected override void DoExecute(int AParamCount,  System.Collections.Generic.List<Braletor.GEP.Core.IGEPNode> AParams,  Braletor.GEP.Core.IGEPData AResult)
        {
            base.DoExecute( AParamCount,  AParams,  AResult);
                    // Arguments 0 and 1 arrive as floating-point OLE Automation dates and are
                    // turned into DateTime here. Argument 2 is the day of the month, 1 to 31, on
                    // which each period starts.
                    AResult.AsInteger = GEPDatetimeFunctions.DaysAfterWholeMonth(DateTime.FromOADate(AParams[0].AsFloat),DateTime.FromOADate(AParams[1].AsFloat),AParams[2].AsInteger);
        }
        public override string Name
        {
            get { return "DaysAfterWholeMonth"; }
        }

        public TGEPDaysAfterWholeMonthFunc():base()
        {
        }
    }

    /// <summary>
    /// 计算两个日期之间的月数
    /// </summary>
    public class TGEPWholeMonthBetweenFunc : TGEPWholeMonthCustomFunc
    {
        protected override void DoExecute(int AParamCount, System.Collections.Generic.List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            // Passes the raw float dates, because this overload of WholeMonthBetween does the
            // FromOADate conversion itself.
            AResult.AsInteger = GEPDatetimeFunctions.WholeMonthBetween(AParams[0].AsFloat, AParams[1].AsFloat, AParams[2].AsInteger);
        }

        public override string Name
        {
            get { return "WholeMonthBetween"; }
        }

        public TGEPWholeMonthBetweenFunc():base()
        {
        }
    }

}
