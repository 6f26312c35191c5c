/*
 * Represents a DEFINE name = value constant statement. Assigning ConstValue trims the text, infers
 * the data type from its literal form and stores both, and the typed properties convert the raw
 * text on every read while routing writes back through that setter. ParseText reads the name and a
 * single value token, and DoTransConsts registers the object in the local constant table under its
 * code.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using System;
    using Braletor.Common;
    using Braletor.Common.Text;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;

    /// <summary>
	/// 定义常量语句
	/// </summary>
	public class TGQLDefineConstStatement : TGQLStatement
	{
		private string _constCode = string.Empty;
        private string _constValue = string.Empty;
        /// <summary>
        /// Set together with _constValue by the ConstValue setter, Assign, Clear and Initialize, so
        /// the type always describes the stored text.
        /// </summary>
        private TGQLDataType _dataType;

		/// <summary>
		/// 常量代码
		/// </summary>
		public string ConstCode
		{
			get { return this._constCode; }
			set { this._constCode = value.Trim(); }
		}

		/// <summary>
		/// 常量值
		/// </summary>
		public string ConstValue
		{
			get { return this._constValue; }
			set
			{
				// A value that equals the current one after trimming is ignored, so the type is
				// not inferred again.
				string newConstValue = value.Trim();
				//为了支持减法替掉的负数常量
				if (this._constValue != newConstValue)
				{
					if (string.IsNullOrEmpty(newConstValue))
					{
						GQLParserUtils.GQLError("缺常量值");
					}
					TGQLDataType newDataType;
					// The checks run in order and the first match wins: quoted text with at least
					// two characters, integer, Int64, numeric, then a case-insensitive True or
					// False. For example 'abc' is a string and FALSE is a boolean.
					if (newConstValue.Length>=2 && newConstValue[0] == '\'' && newConstValue[newConstValue.Length-1] == '\'')
					{
						newDataType = TGQLDataType.gdtString;
					}
					else if (TGrandTextParser.IsInteger(newConstValue))
					{
						newDataType = TGQLDataType.gdtInteger;
					}
					else if (TGrandTextParser.IsInt64(newConstValue))
					{
						newDataType = TGQLDataType.gdtInt64;
					}
					else if (TGrandTextParser.IsNumeric(newConstValue))
					{
						newDataType = TGQLDataType.gdtFloat;
					}
					else if (newConstValue.ToLower().Equals("True".ToLower()) || newConstValue.ToLower().Equals("False".ToLower()))
					{
						newDataType = TGQLDataType.gdtBoolean;
					}
					else
					{
						newDataType = TGQLDataType.gdtString;
						// Any other text is typed as a string and reported with the value as it
						// was passed, before trimming.
						GQLParserUtils.GQLError(string.Format("非法常量值[{0}]",value));
					}
					this._constValue = newConstValue;
					this._dataType = newDataType;
				}
			}
		}

		/// <summary>
		/// 数据类型
		/// </summary>
		public TGQLDataType DataType
		{
            get { return this._dataType; }
		}

		/// <summary>
		/// 整型值
		/// </summary>
		public int IntegerValue
		{
            // Converts the stored text on each read, so reading IntegerValue on a string constant
            // fails in the conversion.
            get { return Convert.ToInt32(this._constValue); }
			// Writing goes through ConstValue, so setting 5 stores "5" and the type becomes
			// integer again.
			set { this.ConstValue = value.ToString(); }
		}

		/// <summary>
		/// 浮点值
		/// </summary>
		public double FloatValue
		{
            get { return Convert.ToDouble(this._constValue); }
            set { this.ConstValue = System.Convert.ToString(value); }
		}

		/// <summary>
		/// 字符串值
		/// </summary>
		public string StringValue
		{
            // Strips the single quotes from the stored text; the setter adds them, so the stored
            // value stays a quoted literal typed as string.
            get { return GrandStrUtils.DequotedStr(this._constValue, '\''); }
			set { this.ConstValue = GrandStrUtils.QuotedStr(value, '\'');}
		}

		/// <summary>
		/// 逻辑值
		/// </summary>
		public bool BooleanValue
		{
            get { return Convert.ToBoolean(this._constValue); }
			set { this.ConstValue = System.Convert.ToString(value); }
		}

		/// <summary>
		/// 语句类型
		/// </summary>
		public override TGQLType GQLType
		{
			get { return TGQLType.gtDefineConst; }
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public TGQLDefineConstStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
			: base(owner, mapInfos, offset, gqlText)
		{

		}

		/// <summary>
		/// 赋值
		/// </summary>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			TGQLDefineConstStatement constSource = source as TGQLDefineConstStatement;
			this._constCode = constSource._constCode;
			this._constValue = constSource._constValue;
			this._dataType = constSource._dataType;
		}

		/// <summary>
		/// 语法检查
		/// </summary>
		public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
		{
			base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            GQLParserUtils.CheckSimpleName(this._constCode, "常量名", this.GetOffset(mapInfos, "ConstCode"));
		}

		/// <summary>
		/// 清空
		/// </summary>
		public override void Clear()
		{
			// Clear calls base.Clear, then resets the value directly to empty with string type,
			// so the setter's checks are skipped.
			base.Clear();
			this.ConstCode = "";
			this._constValue = "";
			this._dataType = TGQLDataType.gdtString;
		}

		/// <summary>
		/// 转换语句中的常量定义
		/// </summary>
		internal override void DoTransConsts(System.Collections.Hashtable globalConstHash, System.Collections.Hashtable localConstHash)
		{
			// The local table is keyed by the exact constant code, and a later definition with the
			// same code replaces the earlier one; the global table is not touched.
			if(localConstHash.ContainsKey(this._constCode))
			{
				localConstHash[this._constCode] = this;
			}
			else
			{
				localConstHash.Add(this._constCode, this);
			}
		}

		/// <summary>
		/// 文本解析
		/// </summary>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			
			IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoBeginEndBlock | TGTPOption.tpoSkipComment);
			
			if (!parser.ReadNext().ToLower().Equals("DEFINE".ToLower()))
			{
				GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", new[] { gqlText }, offset-1+parser.TokenStartPos);
			}
			this.ConstCode = parser.ReadNext();
			GQLParserUtils.CheckSimpleName(this.ConstCode, "常量名", offset-1+parser.TokenStartPos);
			SetOffset(mapInfos, "ConstCode", offset-1+parser.TokenStartPos);
			if (parser.ReadNext() != "=")
			{
				GQLParserUtils.GQLError("缺赋值号=", offset-1+parser.TokenStartPos);
			}
			// Errors raised by the ConstValue setter are reported again with the position of the
			// value token.
			try
			{
				this.ConstValue = parser.ReadNext();
			}
			catch (Exception e)
			{
				GQLParserUtils.GQLError(e.Message, offset-1+parser.TokenStartPos);
			}
			// Only one value token is allowed: for DEFINE N = 1 + 2, the + is still left after 1,
			// so an error is reported just after the value.
			if (parser.PeekNext() != "")
			{
				GQLParserUtils.GQLError("常量不支持表达式，或语句后缺分号", offset-1+parser.TokenEndPos + 1);
			}
		}

		/// <summary>
		/// 	获取GQL文本，主要用于将对象模型转化为GQL文本，但语句文本可能与原有的不同
		/// </summary>
		public override string GetGQLText(int indentSpace)
		{
			// The raw value is written back, so string constants keep their quotes, as in DEFINE N
			// = 'abc'.
			return Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + "DEFINE " + this._constCode +  " = " + this._constValue;
		}
	
		/// <summary>
		/// 初始化，包括建立成员变量对象，注册成员属性，事件
		/// </summary>
		/// <param name="mapInfos"></param>
		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos);
			// A new constant starts with empty text and string type, the same state Clear
			// produces.
			this._constValue = "";
            this._dataType = TGQLDataType.gdtString;
		}
	}
}
