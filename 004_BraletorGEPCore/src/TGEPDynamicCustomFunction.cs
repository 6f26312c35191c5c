/*
 * A function defined at run time rather than by a subclass. The constructor stores its name,
 * catalog, parameter text, parameter type codes, result type and whether the argument count is
 * unlimited, and the overridden members return these values. MatchParam checks call arguments
 * against the stored codes, and IsAbstract is always true.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
	public class TGEPDynamicCustomFunction : TGEPCustomFunction
	{
		private string FFuncName = string.Empty;

		private string FCatalog = string.Empty;

		private string FParamProposal = string.Empty;

		private byte[] FParamDataTypes;

		private byte FResultDataType;

		private bool FUnLimitedParamCount;

		public override bool IsAbstract
		{
			get
			{
				return true;
			}
		}

		public override string Catalog
		{
			get
			{
				return this.FCatalog;
			}
		}

		public override string Name
		{
			get
			{
				return this.FFuncName;
			}
		}

		public override string ParamProposal()
		{
			return this.FParamProposal;
		}

		public override byte ResultDataType
		{
			get
			{
				return this.FResultDataType;
			}
		}

		public TGEPDynamicCustomFunction(string AFuncName, string ACatalog, string AParamProposal, byte[] AParamDataTypes, byte AResultDataType, bool AUnLimitedParamCount)
		{
			this.FFuncName = AFuncName;
			this.FCatalog = ACatalog;
			this.FParamProposal = AParamProposal;
			CheckFuncName(this.FFuncName, 0);
			// The type array is copied, so later changes to the caller's array do not alter
			// matching; ParamDataTypes() hands back this internal copy itself.
			this.FParamDataTypes = new byte[AParamDataTypes.Length];
			Array.Copy(AParamDataTypes, this.FParamDataTypes, AParamDataTypes.Length);
			this.FResultDataType = AResultDataType;
			this.FUnLimitedParamCount = AUnLimitedParamCount;
		}

		public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
		{
			TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
			bool flag = false;
			if (!this.FUnLimitedParamCount)
			{
				if (this.FParamDataTypes.Length != AParamCount)
				{
					return result;
				}
				// In fixed mode the count must equal the number of codes. A code of edtUnknown
				// accepts any argument, any dmtNone rejects the call, and any dmtAssign turns the
				// overall result into dmtAssign instead of dmtExact.
				for (int i = 0; i < this.FParamDataTypes.Length; i++)
				{
					if (this.FParamDataTypes[i] != GEPConsts.edtUnknown)
					{
						result = DataTypeCenter.MatchDataType(AParams[i].DataType, this.FParamDataTypes[i]);
						switch (result)
						{
						case TGEPDataMatchType.dmtNone:
							return result;
						case TGEPDataMatchType.dmtAssign:
							flag = true;
							break;
						}
					}
				}
			}
			else
			{
				// In unlimited mode the codes repeat as a pattern and the count must be a multiple
				// of it: codes {12, 10} with four arguments check string, integer, string,
				// integer, and zero arguments pass as dmtExact.
				if (AParamCount % this.FParamDataTypes.Length != 0)
				{
					return result;
				}
				int num = 0;
				for (int i = 0; i < AParamCount; i++)
				{
					if (this.FParamDataTypes[num] != GEPConsts.edtUnknown)
					{
						result = DataTypeCenter.MatchDataType(AParams[i].DataType, this.FParamDataTypes[num]);
						switch (result)
						{
						case TGEPDataMatchType.dmtNone:
							return result;
						case TGEPDataMatchType.dmtAssign:
							flag = true;
							break;
						}
					}
					num++;
					if (num == this.FParamDataTypes.Length)
					{
						num = 0;
					}
				}
			}
			if (flag)
			{
				result = TGEPDataMatchType.dmtAssign;
			}
			else
			{
				result = TGEPDataMatchType.dmtExact;
			}
			return result;
		}

		public byte[] ParamDataTypes()
		{
			return this.FParamDataTypes;
		}
	}
}
