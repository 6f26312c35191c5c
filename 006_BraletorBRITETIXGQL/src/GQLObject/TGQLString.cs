using System;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// Braletor.BRITETIX GQL 汇编语言子句节点语法类
	/// </summary>
	public class TGQLString : TGQLObject
	{
		/// <summary>
		/// Always stored trimmed; its text is printed verbatim, with no parsing or checking of what
		/// it contains.
		/// </summary>
		private string _value = string.Empty; //汇编语言子句的值

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="owner">父节点</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
		/// <param name="gqlText">节点对应的GQL文本</param>
		public TGQLString(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
		{
		}

		/// <summary>
		/// 复制序来源节点信息
		/// </summary>
		/// <param name="source">复制来源GQL语法节点</param>
		public override void Assign(TGQLObject source)
		{
			base.Assign(source);
			// Assumes the source is a TGQLString; any other type makes the cast null and this line
			// throws.
			_value = (source as TGQLString)._value;
		}

		/// <summary>
		/// 解析完成后调用，用于清除针对本次解析的临时数据
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			this.Value = "";
		}

		/// <summary>
		/// 得到当前GQL节点展开的带缩进的GQL文本，容器用于修改的值
		/// </summary>
		/// <param name="indentSpace">缩进空格符个数</param>
		/// <returns>格式化后的GQL文本</returns>
		public override string GetGQLText(int indentSpace)
		{
			return GEPUtils.Indent(indentSpace) + _value;
		}

		/// <summary>
		/// 解析GQL文本
		/// </summary>
		/// <param name="gqlText">GQL文本</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
		public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
		{
			base.ParseText(gqlText, mapInfos, offset);
			this.Value = gqlText.Trim();
		}

		/// <summary>
		/// 汇编语言子句的值
		/// </summary>
		public string Value
		{
			get { return _value; }
			// Trimming in the setter keeps ParseText and direct assignment consistent; a null
			// value throws here.
			set { _value = value.Trim(); }
		}
	}

}
