/*
 * Registers a factory with TGEPFunctionFactoryCenter for each statistic class. Sum, Max and Min
 * each get a float and an integer variant under one name; Average and Count get one each.
 */
namespace Braletor.GEP.Core
{
	public class GEPStatisticFunctions
	{
		/// <summary>
		/// Same text as the Catalog that TGEPStatFunc reports.
		/// </summary>
		public const string SStatisticFunctionCatalog = "统计函数";

		public static void RegisterTypes()
		{
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSumStatFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPSumStatIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPAverageStatFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMaxStatFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMaxStatIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMinStatFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPMinStatIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCountStatFunc>());
		}
	}
}
