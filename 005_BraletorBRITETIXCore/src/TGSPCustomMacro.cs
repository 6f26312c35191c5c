// TGSPCustomMacro
using System;
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	/// <summary>
	/// Serves a custom macro's value by evaluating its definition's parser and copying the result
	/// into FValue, IsNull and IsInvalid, so the typed getters read that copy rather than the
	/// parser.
	/// </summary>
	public class TGSPCustomMacro : TGSPTableMacro
	{
		public TGSPCustomMacroDef FMacroDef;

		/// <summary>
		/// Holds the last numeric result copied from the parser. It is only meaningful while
		/// IsInvalid and IsNull are both false.
		/// </summary>
		private double FValue;

		public TGSPCustomMacroDef MacroDef
		{
			get
			{
				return FMacroDef;
			}
		}

		public override string Code
		{
			get
			{
				string result = FMacroDef.Code;
				return result;
			}
		}

		public override TGSPDataType DataType
		{
			get
			{
				// The type comes from the parser's result data, so it follows the compiled
				// expression, not the cached value.
				TGSPDataType result = BRITETIXHelper.TransDataType(FMacroDef.Parser.ResultData.DataType);
				return result;
			}
		}

		public override string AsString
		{
			get
			{
				string result = string.Empty;
				// Invalid is checked before null, so an invalid value is reported even if IsNull
				// is also set. A null value reads as an empty string.
				if (IsInvalid)
					BRITETIXException.BRITETIXError("数据值非法", 61);
				else if (IsNull)
					result = "";
				else
					result = Convert.ToString(FValue);
				return result;
			}
		}

		public override double AsFloat
		{
			get
			{
				double result = 0d;
				if (IsInvalid)
					BRITETIXException.BRITETIXError("数据值非法", 61);
				else if (IsNull)
					BRITETIXException.BRITETIXError("数据值非法", 79);
				else
					result = FValue;
				return result;
			}
		}

		public override int AsInteger
		{
			get
			{
				int result = 0;
				if (IsInvalid)
					BRITETIXException.BRITETIXError("数据值非法", 61);
				else if (IsNull)
					BRITETIXException.BRITETIXError("数据值非法", 79);
				else if (DataType == TGSPDataType.dtLongInt)
					result = (int)GrandSysUtils.Round(FValue);
				else
					BRITETIXException.BRITETIXError("", 7005);
				return result;
			}
		}

		public override long AsInt64
		{
			get
			{
				long result = 0L;
				if (IsInvalid)
					BRITETIXException.BRITETIXError("数据值非法", 61);
				else if (IsNull)
					BRITETIXException.BRITETIXError("数据值非法", 79);
				else if (DataType == TGSPDataType.dtLongInt || DataType == TGSPDataType.dtInt64)
					result = (long)GrandSysUtils.Round(FValue);
				else
					BRITETIXException.BRITETIXError("", 7005);
				return result;
			}
		}

		public override bool IsNull { get; set; }

		public override bool IsInvalid { get; set; }

		public TGSPCustomMacro(TGSPCustomMacroDef AMacroDef, bool AIsStatic)
		{
			ProviderType = TGSPProviderType.ptCustomMacro;
			FMacroDef = AMacroDef;
			IsStatic = AIsStatic;
			// With no variables, the result does not depend on other providers, so whatever the
			// parser's ResultData holds is copied at once. Otherwise the values wait for
			// RefreshValue.
			if (FMacroDef.Parser.VarCount == 0)
			{
				DoSetParserResultData(FMacroDef.Parser.ResultData);
			}
		}

		protected override void DoSetParserResultData(IGEPData AData)
		{
			// When the data is invalid, IsNull and FValue keep their earlier values.
			IsInvalid = AData.IsInvalid;
			if (!IsInvalid)
			{
				IsNull = AData.IsNull;
				if (!IsNull)
				{
					FValue = AData.AsFloat;
				}
			}
		}

        public override TGSPParser Parser
        {
            get
            {
                return FMacroDef.Parser;
            }
        }

		public override void RefreshValue()
		{
			try
			{
				// The parser belongs to the shared definition, so its result is copied right after
				// Evaluate, using the vertices this provider references.
				FMacroDef.Parser.Evaluate(Table.Context.ProviderCenter.GetRefVerticeList(this));
				DoSetParserResultData(FMacroDef.Parser.ResultData);
			}
			catch
			{
				// Any failure in evaluating or copying marks the macro invalid, and IsNull and
				// FValue stay as they were.
				IsInvalid = true;
			}
		}
	}
}
