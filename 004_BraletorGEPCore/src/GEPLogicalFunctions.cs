/*
 * Defines typed list-membership tests and case-insensitive substring tests for expressions, and
 * registers the logical function family. Each concrete class pairs a comparison with a MatchParam
 * and a ParamProposal. The comparison is inherited or written in DoCompare. MatchParam hands
 * DoMatchParams a fixed pair of type codes, and ParamProposal describes the expected arguments as
 * text. The NotInclude variants share one Name and differ only in their code pairs. RegisterTypes
 * wraps each listed class in a generic TGEPFunctionFactory and passes it to
 * TGEPFunctionFactoryCenter.
 */
using System;
using System.Collections.Generic;



namespace Braletor.GEP.Core
{
	// 包含一般函数
	public class TGEPNullOrIncludeIFunc : TGEPNullOrIncludeFunc
	{
		/// <summary>
		/// Passes the same code pair as TGEPNullOrNotIncludeIFunc, so the Include and NotInclude
		/// integer variants accept the same argument types. The comparison itself comes from
		/// TGEPNullOrIncludeFunc.
		/// </summary>
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 20, 10 }, AParamCount, AParams);
			return result;
		}

		/// <summary>
		/// Nothing here is tied to the codes given in MatchParam, so this text and that code pair
		/// must be edited together to stay consistent.
		/// </summary>
		public override string ParamProposal()
		{
			string result = "AList: IntegerList, AItem: Integer";
			return result;
		}
	}

	// 包含一般函数
	public class TGEPNullOrIncludeSFunc : TGEPNullOrIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			// Uses the same code pair as TGEPNullOrNotIncludeSFunc, keeping the string Include and
			// NotInclude variants in step.
			TGEPDataMatchType result = DoMatchParams(new byte[] { 22, 12 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: StringList, AItem: String";
			return result;
		}
	}

	// 不包含一般函数
	public abstract class TGEPNullOrNotIncludeFunc : TGEPNullOrCustomFunc
	{
		/// <summary>
		/// Reads the first argument's Data as an IGEPListData and returns true only when the second
		/// argument's variant value is not found in it. If Data is not an IGEPListData, the cast
		/// throws InvalidCastException.
		/// </summary>
		protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
		{
			bool result;
			IGEPListData gepListData = (IGEPListData)AParam1.Data;
			// This writes to the list object reached through AParam1.Data, not to a copy made
			// here, so that object stays marked Sorted after the call.
			gepListData.Sorted = true;
			// Example: for a list holding 3 and 7, item 5 gives ValueExisted false and a result of
			// true, while item 7 gives a result of false.
			result = !gepListData.ValueExisted(AParam2.AsVariant);
			return result;
		}

		public override string Name
		{
			get
			{
				string result = "NullOrNotInclude";
				return result;
			}
		}
	}

	// 不包含一般函数
	public class TGEPNullOrNotIncludeBFunc : TGEPNullOrNotIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			// Each NotInclude subclass changes only this code pair and its ParamProposal text.
			// DoCompare and Name come from TGEPNullOrNotIncludeFunc.
			TGEPDataMatchType result = DoMatchParams(new byte[] { 23, 13 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: BooleanList, AItem: Boolean";
			return result;
		}
	}

	// 不包含一般函数
	public class TGEPNullOrNotIncludeDFunc : TGEPNullOrNotIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 24, 14 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: DatetimeList, AItem: Datetime";
			return result;
		}
	}

	// 不包含一般函数
	public class TGEPNullOrNotIncludeFFunc : TGEPNullOrNotIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 21, 11 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: FloatList, AItem: Float";
			return result;
		}
	}

	// 不包含一般函数
	public class TGEPNullOrNotIncludeIFunc : TGEPNullOrNotIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 20, 10 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: IntegerList, AItem: Integer";
			return result;
		}
	}

	// 不包含一般函数
	public class TGEPNullOrNotIncludeSFunc : TGEPNullOrNotIncludeFunc
	{
		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 22, 12 }, AParamCount, AParams);
			return result;
		}

		public override string ParamProposal()
		{
			string result = "AList: StringList, AItem: String";
			return result;
		}
	}

	// 字符串子串比较函数
	public class TGEPNullOrIsSubStrFunc : TGEPNullOrCustomFunc
	{
		/// <summary>
		/// Searches for the first argument inside the second, so the substring comes first. For
		/// example, ASubStr "ab" and AStr "xABy" give IndexOf 1 and true.
		/// </summary>
		protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
		{
            // Both sides are upper-cased with the current culture, and IndexOf(string) also
            // compares with the current culture, so results can vary with culture settings. An
            // empty ASubStr yields IndexOf 0 and therefore true.
            bool result = AParam2.AsString.ToUpper().IndexOf(AParam1.AsString.ToUpper()) >= 0;
			return result;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			// Both positions use the same code, so either argument may be any value that matches
			// it; the order only matters inside DoCompare.
			TGEPDataMatchType result = DoMatchParams(new byte[] { 12, 12 }, AParamCount, AParams);
			return result;
		}

		public override string Name
		{
			get
			{
				string result = "NullOrIsSubStr";
				return result;
			}
		}

		public override string ParamProposal()
		{
			string result = "ASubStr: String, AStr: String";
			return result;
		}
	}

	// C#字符串比较函数
	public class TGEPNullOrContainTextFunc : TGEPNullOrCustomFunc
	{
		protected override bool DoCompare(IGEPNode AParam1, IGEPNode AParam2)
		{
			// Same test as TGEPNullOrIsSubStrFunc with the roles swapped: the second argument is
			// searched for in the first. NullOrContainText(a, b) therefore computes what
			// NullOrIsSubStr(b, a) computes, for example "xABy" and "ab" give true.
			bool result = AParam1.AsString.ToUpper().IndexOf(AParam2.AsString.ToUpper()) >= 0;
			return result;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = DoMatchParams(new byte[] { 12, 12 }, AParamCount, AParams);
			return result;
		}

		public override string Name
		{
			get
			{
				string result = "NullOrContainText";
				return result;
			}
		}

		public override string ParamProposal()
		{
			// Lists the searched string first, matching the order DoCompare reads AParam1 and
			// AParam2.
			string result = "AStr: String; ASubStr: String";
			return result;
		}
	}

	public class GEPLogicalFunctions
	{
		/// <summary>
		/// Catalog label text for logical functions. The logical operators use the separate
		/// SLogicalOperatorCatalog label.
		/// </summary>
		public const string SLogicalFunctionCatalog = "逻辑函数";

		/// <summary>
		/// Each line builds a fresh TGEPFunctionFactory for one concrete class and hands it to
		/// TGEPFunctionFactoryCenter.Register. A new class gets registered by this method only if a
		/// line for it is added here.
		/// </summary>
		public static void RegisterTypes()
		{
			// IIF variants come first, followed by the list-returning IIF variants and then the
			// Case variants, which cover every pairing of the I, F, S, B and D suffixes.
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFListIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFListDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFListFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFListSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIIFListBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseIIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseFIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseSIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseBIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseDIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseIFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseFFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseSFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseBFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseDFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseISFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseFSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseSSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseBSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseDSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseIBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseFBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseSBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseBBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseDBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseIDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseFDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseSDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseBDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPCaseDDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPIsSubStrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPContainTextFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrEqualIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrEqualFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrEqualDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrEqualSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrEqualBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotEqualIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotEqualFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotEqualDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotEqualSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotEqualBFunc>());
			// The ordering comparisons (greater, less and their equal forms) register only I, F
			// and D variants. The equality, InList, Include and NotInclude families also register
			// S and B.
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterThanIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterThanFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterThanDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterEqualIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterEqualFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrGreaterEqualDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessThanIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessThanFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessThanDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessEqualIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessEqualFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrLessEqualDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrInListIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrInListFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrInListDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrInListSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrInListBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotInListIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotInListFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotInListDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotInListSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotInListBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIncludeIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIncludeFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIncludeDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIncludeSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIncludeBFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotIncludeIFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotIncludeFFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotIncludeDFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotIncludeSFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrNotIncludeBFunc>());
			// The two NullOr string tests go last, after their plain IsSubStr and ContainText
			// counterparts registered earlier in the list.
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrIsSubStrFunc>());
			TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TGEPNullOrContainTextFunc>());
		}
	}
}
