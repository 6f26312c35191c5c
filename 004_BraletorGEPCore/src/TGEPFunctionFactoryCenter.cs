/*
 * Holds the shared list of function factories. The static constructor fills it once, before the
 * class is first used, by letting each function category register its factories.
 * TGEPFunctionCenter's constructor then turns each factory into a registered function.
 */
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 函数注册中心
    /// </summary>
    public class TGEPFunctionFactoryCenter
    {
        public static List<IGEPCustomFunctionFactory> FList;
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static TGEPFunctionFactoryCenter()
        {
            // The list must exist before the RegisterTypes calls, which add to it through
            // Register. Their order sets the list order, and so decides which same-name overload
            // is registered last and found first.
            FList = new List<IGEPCustomFunctionFactory>();
            GEPArithmeticOperators.RegisterTypes();
            GEPMathOperators.RegisterTypes();
            GEPLogicalOperators.RegisterTypes();
            GEPCompareOperators.RegisterTypes();
            GEPMathFunctions.RegisterTypes();
            GEPStringFunctions.RegisterTypes();
            GEPLogicalFunctions.RegisterTypes();
            GEPDatetimeFunctions.RegisterTypes();
            GEPListFunctions.RegisterTypes();
            GEPStatisticFunctions.RegisterTypes();
            GEPMiscFunctions.RegisterTypes();
        }
        /// <summary>
        /// 注册新的工厂
        /// </summary>
        /// <param name="AFunction"></param>
        public static void Register(IGEPCustomFunctionFactory AFunction)
        {
            // Duplicates are accepted. Two factories of one type give two distinct instances,
            // which TGEPFunctionCenter.Register accepts.
            FList.Add(AFunction);
        }
        /// <summary>
        /// 取消注册的工厂
        /// </summary>
        /// <param name="AFunction"></param>
        public static void UnRegister(IGEPCustomFunctionFactory AFunction)
        {
            // Removes only the first equal entry and does not affect function centers that were
            // already built.
            FList.Remove(AFunction);
        }
    }
}
