/*
 * Counts whole monthly periods between two dates, where each period starts on a statistics day of
 * the month and ends the day before the next one. DaysBeforeWholeMonth gives the leading days
 * before the first period start, and DaysAfterWholeMonth gives the trailing days after the last
 * period end. WholeMonthBetween moves both bounds inward by those counts and counts the months
 * that remain. Both day counts first handle ranges shorter than a month that hold no statistics
 * day, using LessThenOneMonth and StatDayInZone. RegisterTypes fills the factory list and is
 * called from TGEPFunctionFactoryCenter's static constructor.
 */
using System;
using Braletor.GEP.Core;

public class GEPDatetimeFunctions
{


    // Methods
    public static bool LessThenOneMonth(DateTime AStartDate, DateTime AEndDate)
    {
        // True when the end falls before the day preceding the same date one month later: start
        // Jan 15 gives Feb 14, so an end of Feb 13 is true and Feb 14 is false. AddMonths clamps
        // to the month end, so a start of Jan 31 compares against Feb 27 in a non-leap year.
        return (AStartDate.AddMonths(1).AddDays(-1) > AEndDate);
    }

    /// <summary>
    /// 判断统计范围内是否包含统计日
    /// </summary>
    /// <param name="AStartDate"></param>
    /// <param name="AEndDate"></param>
    /// <param name="AStatDay"></param>
    /// <returns></returns>
    public static bool StatDayInZone(DateTime AStartDate, DateTime AEndDate, int AStatDay)
    {
        bool ret = false;
        // Only day-of-month numbers are compared, never months, and the statistics day must lie
        // strictly between them. When the start day is larger the range wraps past the month end:
        // start 10 and end 20 put 15 inside but not 10 or 20, while start 25 and end 5 put 3 and
        // 28 inside but not 10. Equal start and end days always give false.
        if (!((AStartDate.Day >= AEndDate.Day) || (AStatDay <= AStartDate.Day) || (AStatDay >= AEndDate.Day)) || ((AStartDate.Day > AEndDate.Day) && (AStatDay < AEndDate.Day)))
        {
            ret = true;
        }
        else if ((AStartDate.Day > AEndDate.Day)
        && (AStatDay > AStartDate.Day))
        { ret= true; }
        return ret;
    }

    public static int DaysBeforeWholeMonth(double AStartDate, double AEndDate, int AStatDay)
    {
        return DaysBeforeWholeMonth(DateTime.FromOADate(AStartDate), DateTime.FromOADate(AEndDate), AStatDay);
    }

    /// <summary>
    /// 计算从起始日期到终止日期之间存在的按月整期开始之前多于的天数
    /// </summary>
    /// <param name="AStartDate"></param>
    /// <param name="AEndDate"></param>
    /// <param name="AStatDay"></param>
    /// <returns></returns>
    public static int DaysBeforeWholeMonth(DateTime AStartDate, DateTime AEndDate, int AStatDay)
    {
        if (AStatDay <= 0 || AStatDay > 31)
        {
            GEPUtils.GEPError("日期溢出(要在1~31日之间)", 0);
        }

        if (AEndDate < AStartDate)
        {
            GEPUtils.GEPError("起止日期先后错误", 0);
        }

        int Result;
        DateTime TempDT;
        // A short range with no statistics day inside gets all its days on one side. Here it takes
        // them when the statistics day is after the start day, and DaysAfterWholeMonth takes them
        // otherwise, so the two never both count them. Start Mar 10, end Mar 12, day 20 gives 3
        // here and 0 there.
        if (LessThenOneMonth(AStartDate, AEndDate) && !StatDayInZone(AStartDate, AEndDate, AStatDay))
        {

            if (AStatDay > AStartDate.Day)
            {
                Result = (int)(AEndDate - AStartDate).TotalDays + 1;
            }
            else
            {
                Result = 0;
            }
            return Result;
        }

        int AYear = AStartDate.Year;
        int AMon = AStartDate.Month;
        // January has 31 days, so this constructor accepts any statistics day from 1 to 31.
        // AddMonths then moves to the start's month and clamps, so day 31 in April becomes Apr 30.
        TempDT = new DateTime(AYear, 1, AStatDay);
        TempDT = TempDT.AddMonths(AMon - 1);

        // If the start is already past this month's statistics day, the first period starts in the
        // following month: start Mar 20 with day 15 gives Apr 15 and a result of 26.
        if (AStartDate > TempDT)
        {
            TempDT = TempDT.AddMonths(1);
        }
        // A day clamped by a short month is pushed to the first of the next month: day 31 with
        // start Apr 10 gives Apr 30, then May 1, so the result is 21.
        if (TempDT.Day < AStatDay)
        {
            TempDT = TempDT.AddDays(1);
        }
        Result = (int)(TempDT - AStartDate).TotalDays;
        return Result;
    }





    /// <summary>
    /// 计算从起始日期到终止日期之间存在的按月整期结束之后多出的天数
    /// </summary>
    /// <param name="AStartDate"></param>
    /// <param name="AEndDate"></param>
    /// <param name="AStatDay"></param>
    /// <returns></returns>
    public static int DaysAfterWholeMonth(DateTime AStartDate, DateTime AEndDate, int AStatDay)
    {
        if (AStatDay <= 0 || AStatDay > 31)
        {
            GEPUtils.GEPError("日期溢出(要在1~31日之间)", 0);
        }

        if (AEndDate < AStartDate)
        {
            GEPUtils.GEPError("起止日期先后错误", 0);
        }

        int Result;
        DateTime TempDT;
        if (LessThenOneMonth(AStartDate, AEndDate) && !StatDayInZone(AStartDate, AEndDate, AStatDay))
        {

            if (AStatDay <= AStartDate.Day)
            {
                Result = (int)(AEndDate - AStartDate).TotalDays + 1;
            }
            else
            {
                Result = 0;
            }
            return Result;
        }

        int AYear = AEndDate.Year;
        int AMon = AEndDate.Month;
        int ADay = AEndDate.Day;
        if (AStatDay == 1)
        {
            // With statistics day 1 the periods are calendar months, so the trailing days are the
            // end's partial month unless the end is the month's last day. End Mar 20 gives 20, and
            // end Mar 31 gives 0.
            if (DateTime.DaysInMonth(AEndDate.Year, AEndDate.Month) == ADay)
            {
                Result = 0;
            }
            else
            {
                Result = ADay;
            }
            return Result;
        }

        // Periods end the day before the statistics day, so this builds that day in the end's
        // month and lets AddMonths clamp it. Day 1 is handled above because a day 0 cannot be
        // built.
        TempDT = new DateTime(AYear, 1, AStatDay - 1);
        TempDT = TempDT.AddMonths(AMon - 1);

        // An end before this month's period end falls after the period that closed last month.
        // With day 15, end Mar 10 steps back to Feb 14 and gives 24 in a non-leap year, while end
        // Mar 20 keeps Mar 14 and gives 6.
        if (AEndDate < TempDT)
        {
            TempDT = TempDT.AddMonths(-1);
        }
        Result = (int)(AEndDate - TempDT).TotalDays;
        return Result;
    }

    public static int WholeMonthBetween(double AStartDate, double AEndDate, int AStatDay)
    {
        return WholeMonthBetween(DateTime.FromOADate(AStartDate), DateTime.FromOADate(AEndDate), AStatDay);
    }

    /// <summary>
    /// 计算按月整期结算的月数，注意跨月的部分
    /// </summary>
    /// <param name="AStartDate"></param>
    /// <param name="AEndDate"></param>
    /// <param name="AStatDay"></param>
    /// <returns></returns>
    public static int WholeMonthBetween(DateTime AStartDate, DateTime AEndDate, int AStatDay)
    {

        if (AStatDay <= 0 || AStatDay > 31)
        {
            GEPUtils.GEPError("日期溢出(要在1~31日之间)", 0);
        }


        // Both helpers also check the date order. The two bounds become the first period start and
        // the last period end.
        DateTime ADateTimeStart = AStartDate.AddDays(DaysBeforeWholeMonth(AStartDate, AEndDate, AStatDay));
        DateTime ADateTimeEnd = AEndDate.AddDays(-DaysAfterWholeMonth(AStartDate, AEndDate, AStatDay));

        // Crossing bounds mean no whole period fits, as with a short range whose days all went to
        // one side.
        if (ADateTimeStart > ADateTimeEnd)
        {
            return 0;
        }

        int years = ADateTimeEnd.Year - ADateTimeStart.Year;
        int mons = ADateTimeEnd.Month - ADateTimeStart.Month;

        var ret = (years) * 12 + mons;

        //处理跨月的情况
        if (ADateTimeStart.Day ==1 && ADateTimeEnd>ADateTimeStart) {
            ret++;
        }
        return ret;
    }

    // Fields
    public const string SDatetimeFuncCatalog = "日期时间函数";
    public const string SDayOverflow = "日期溢出(要在1~31日之间)";
    public const string SStartEndDateError = "起止日期先后错误";

    /// <summary>
    /// Adds one factory per date/time function to TGEPFunctionFactoryCenter.FList. The order here
    /// is the order in which each TGEPFunctionCenter creates and registers these functions.
    /// </summary>
    public static void RegisterTypes(){
        #region =================时间函数===============
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNowFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPTodayFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDatetimeOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPStrToDatetimeFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDatetimeToStrFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPFormatDatetimeFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDateOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPYearOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMonthOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDayOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDayOfTheYearFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDayOfTheMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDayOfTheWeekFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDayOfWeekFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncSecondFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncMinuteFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncHourFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncDayFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIncYearFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDaysInAMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDaysInAYearFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEncodeDateFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPStartOfAMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPEndOfAMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMilliSecondsBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSecondsBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMinutesBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPHoursBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPWeekOfFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPWeeksBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDaysBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMonthsBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPYearsBetweenFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDaysBeforeWholeMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPDaysAfterWholeMonthFunc>());
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPWholeMonthBetweenFunc>());
#endregion
   
    }
}
