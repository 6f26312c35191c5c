/*
 * Holds one item written either as Key=Value or as a bare Key, and converts it both ways.
 * ParseText splits the text at the first top-level '='. GetGQLText writes the key alone when Value
 * is empty. The typed properties read and write Value as a boolean, an integer, a double or a
 * single-quoted string. Index is private and is changed only by Initialize, which sets it to -1,
 * and by Assign.
 */
using System;

using Braletor.Common;
using Braletor.Common.Text;


namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// 用Key=Value 或者Key定义的组合。可避免类型进栈出栈。
	/// </summary>
	public class TGQLKeyValueItem : TGQLObject
	{
		private string _key = string.Empty;
		/// <summary>
		/// 键
		/// </summary>
		public string Key
		{
			get { return _key; }
			set { _key = value.Trim(); }
		}


		private string _value = string.Empty;
		/// <summary>
		/// 值
		/// </summary>
		public string Value
		{
			get { return _value; }
			set { _value = value.Trim(); }
		}


		private int _index;
		/// <summary>
		/// 对象的当前索引
		/// </summary>
		public int Index
		{
			get { return _index; }
		}


		/// <exception cref="System.Exception"></exception>
		public bool BooleanValue
		{
			get
			{
				bool value;
				// bool.TryParse accepts "true" or "false" in any case. Any other text raises a
				// plain Exception, and so do the integer and double getters below.
				if (bool.TryParse(_value, out value)) {
					return value;
				} else {
					throw new Exception("Invalid Boolean Value");
				}
			}
			// A boolean is written as "True" or "False".
			set { Value = (value).ToString(); }
		}


		/// <exception cref="System.Exception"></exception>
		public int IntegerValue
		{
			get {
				int value;
				if (int.TryParse(_value, out value)) {
					return value;
				} else {
					throw new Exception("Invalid Integer Value");
				}
			}
			set { Value = value.ToString(); }
		}


		/// <exception cref="System.Exception"></exception>
		public double FloatValue
		{
			get {
				double value;
				// Both this getter and the setter use the current culture, so the decimal
				// separator follows that culture.
				if (double.TryParse(_value, out value)) {
					return value;
				} else {
					throw new Exception("Invalid Double Value");
				}
			}
			set { Value = Convert.ToString(value); }
		}


		public string StringValue
		{
			get
			{
				// The getter strips the single quotes that the setter adds.
				string result = GrandStrUtils.DequotedStr(_value, '\'');
				return result;
			}
			set {
				string newValue = GrandStrUtils.QuotedStr(value, '\'');
				// The setter replaces the value only when it differs other than in case, so a
				// change of case alone keeps the old text. It writes the field directly, so the
				// new value is not trimmed.
				if (!_value.ToLower().Equals(newValue.ToLower()))
				   _value = newValue;
			}
		}

		public TGQLKeyValueItem(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
		{
		}

		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// Fields are copied directly, including Index. source must be a TGQLKeyValueItem.
			TGQLKeyValueItem FSource = source as TGQLKeyValueItem;
			_key = FSource._key;
			_value = FSource._value;
			_index = FSource._index;
		}

		public override void Clear()
		{
			base.Clear();
			Key = "";
			Value = "";
		}

		public override string GetGQLText(int indentSpace)
		{
			string result;
			if (_value == "") {
				result = Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + _key;
			} else {
				result = Braletor.GEP.Core.GEPUtils.Indent(indentSpace) + string.Format("{0}={1}", _key, _value);
			}
			return result;
		}


		protected override void Initialize(TGQLMapInfos mapInfos)
		{
			base.Initialize(mapInfos); _index = -1;
		}


		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			IGrandTextParser Parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock);
			string FToken = Parser.ReadNext();
			// With tpoBracketBlock, an '=' inside brackets stays within a block token and does not
			// split the item. For example, "Mode=(a=b)" gives Key "Mode" and Value "(a=b)".
			while (FToken != "" && FToken != "=") {
				FToken = Parser.ReadNext();
			}
			if (FToken == "") {
				// Text without a top-level '=' is treated entirely as the key.
				Key = gqlText; Value = ""; return;
			} else {
				Key = gqlText.Substring(0, Parser.TokenStartPos);
				Value = gqlText.Substring(Parser.Position);
			}
		}
	}
}
