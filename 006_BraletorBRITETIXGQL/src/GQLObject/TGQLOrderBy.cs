using System;
using System.Collections;

using Braletor.GEP.Core;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject
{
	/// <summary>
	/// OrderBy节点
	/// </summary>
    public class TGQLOrderBy : TGQLObject
    {
		/// <summary>
		/// Created empty in Initialize, so it is never null after construction; Expression, Assign
		/// and Clear rely on that.
		/// </summary>
		private TGQLExprStatement _expr = null;  //排序的表达式
        private bool _desc = false;          //是否按逆序排序

		/// <summary>
		/// 返回排序表达式语句节点
		/// </summary>
        public TGQLExprStatement Expr
		{
			get
			{
				return _expr;
			}
		}

		/// <summary>
		/// 排序的源代码
		/// </summary>
        public string Expression
        {
            get
            {
				return _expr.Expression;
            }
            set
            {
				_expr.Expression = value;
            }
        }

		/// <summary>
		/// 是否逆序排序
		/// </summary>
        public bool Desc
        {
            get
            {
                return _desc;
            }
            set
            {
                _desc = value;
            }
        }

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="owner">父节点</param>
		/// <param name="mapInfos">映射信息</param>
		/// <param name="offset">在映射中的偏移位置</param>
		/// <param name="gqlText">节点对应的GQL文本</param>
        public TGQLOrderBy(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : 
            base(owner, mapInfos, offset, gqlText)
        {
        }

		/// <summary>
		/// 复制序来源节点信息
		/// </summary>
		/// <param name="source">复制来源GQL语法节点</param>
        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            // Assumes the source is a TGQLOrderBy; any other node type makes the cast null and
            // this line throws.
            _expr.Assign((source as TGQLOrderBy)._expr);
            _desc = (source as TGQLOrderBy)._desc;
        }

		/// <summary>
		/// 节点检查
		/// </summary>
		/// <param name="currentDir">当前脚本所在目录</param>
		/// <param name="modelScriptsInfo">脚本信息</param>
		/// <param name="mapInfos">映射信息</param>
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            _expr.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

		/// <summary>
		/// 解析完成后调用，用于清除针对本次解析的临时数据
		/// </summary>
        public override void Clear()
        {
            base.Clear();
			_expr.Clear();
            _desc = false;
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);
            _expr.DoQueryRefCustomFuncs(funcNames);
        }

		/// <summary>
		/// 查询当前节点引用的全局变量
		/// </summary>
		/// <param name="varCodes">ArrayList型容器</param>
        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            _expr.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);
            _expr.DoTransConsts(globalConstHash, localConstHash);
        }

		/// <summary>
		/// 对节点中引用的参数进行转换
		/// </summary>
		/// <param name="paramHash">每个参数与对应实际值的容器</param>
        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);
            _expr.DoTransParams(paramHash);
        }

		/// <summary>
		/// 得到当前GQL节点展开的带缩进的GQL文本，容器用于修改的值
		/// </summary>
		/// <param name="indentSpace">缩进空格符个数</param>
		/// <returns>格式化后的GQL文本</returns>
        public override string GetGQLText(int indentSpace)
        {
			// Only a trailing " Desc" is ever printed; an ASC in the source text is dropped
			// because ascending is the default.
			string vResult = _expr.GetGQLText(indentSpace);
            if (_desc)
                vResult += " Desc";
            return vResult;
        }

		/// <summary>
		/// 判断是否引用了宏
		/// </summary>
		/// <returns>true或False，引用即返回true</returns>
        internal override bool HasRefMacro()
        {
            return _expr.HasRefMacro();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize(TGQLMapInfos mapInfos)
        {
			base.Initialize(mapInfos);
            _expr = new TGQLExprStatement(this, mapInfos, 0, "");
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
            string vTokenStr;
            string vSubStr;
            IGrandTextParser vParser;
            vParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoBracketBlock | TGTPOption.tpoSkipComment);
            // Walks every top-level token; with bracket traversal, an ASC or DESC inside
            // parentheses is not seen as the final token.
            vTokenStr = vParser.ReadNext();
            while (!string.IsNullOrEmpty(vTokenStr))
            {
#if false // TypeHelper exists nowhere, and the instance is never used
                new TypeHelper(false);
#endif
                // A sort keyword counts only as the very last token, so a column named Desc
                // earlier in the expression stays part of it. Example: "Desc DESC" sorts by the
                // column Desc in reverse.
                if ((string.Compare(vTokenStr, "ASC", true) == 0 || string.Compare(vTokenStr, "DESC", true) == 0) &&
                    string.IsNullOrEmpty(vParser.PeekNext())) break;
                vTokenStr = vParser.ReadNext();
            }
            // After the loop vTokenStr is either the trailing keyword or empty; an empty token
            // falls through to the else branch, which keeps the whole text.
            if (string.Equals(vTokenStr, "ASC", StringComparison.OrdinalIgnoreCase))
            {
                _desc = false;
                // Cuts the text just before the keyword's start position, so the expression
                // excludes the keyword and the blank before it. Example: "Name ASC" with the
                // keyword starting at 5 gives "Name".
                vSubStr = gqlText.Substring(0, vParser.TokenStartPos - 1);
            }
            else if (string.Equals(vTokenStr, "Desc", StringComparison.OrdinalIgnoreCase))
            {
                _desc = true;
                vSubStr = gqlText.Substring(0, vParser.TokenStartPos - 1);
            }
            else
                vSubStr = gqlText;
			// The expression is parsed with the original offset because the cut text still begins
			// at the start of gqlText.
			_expr.ParseText(vSubStr, mapInfos, offset);
        }
    }
}
