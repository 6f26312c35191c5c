/*
 * Holds one variable assignment of the form name := expression, keeping the trimmed variable name
 * and a child TGQLExprStatement for the right-hand side. ParseText splits the text into the name
 * and the expression text, then hands the expression to the child together with its position in
 * the whole script. CheckSyntax, Assign and the DoQuery/DoTrans passes run the base class first
 * and then forward to the child. Initialize creates the child, and every method except Clear uses
 * it without a null check, so Initialize must have run first. GetGQLText rebuilds the statement as
 * name := expression.
 */
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using System.Collections;
using Braletor.Common.Text;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
	/// <summary>
	/// 	赋值语句解析器
	/// TGQLAssignVarStatement = class(TGQLStatement)
    /// </summary>
	public class TGQLAssignVarStatement : TGQLStatement
	{
        private string _varCode = string.Empty;
        /// <summary>
        /// FVarCode - 变量名
        /// </summary>
        public string VarCode
        {
            get
            {
                return _varCode;
            }
            set
            {
                // Trimming here means a name taken from a parser token or set by a caller never
                // keeps surrounding spaces; a null value would throw a NullReferenceException.
                _varCode = value.Trim();
            }
        }


        private TGQLExprStatement _value;
        /// <summary>
        /// FValue - 赋给变量的表达式
        /// </summary>
        public TGQLExprStatement Value
        {
            get
            {
                return _value;
            }
        }

        public override Braletor.BRITETIX.GQL.GQLType.TGQLType GQLType
        {
            get
            {
                return Braletor.BRITETIX.GQL.GQLType.TGQLType.gtAssignVar;
            }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public TGQLAssignVarStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
		{

        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // The cast throws InvalidCastException when source is another statement type. The name
            // is copied straight from the field, which the source's setter has already trimmed.
            TGQLAssignVarStatement varSource = (TGQLAssignVarStatement)source;
            _varCode = varSource._varCode;
            _value.Assign(varSource._value);
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            // Rechecks the name at the position ParseText stored under the empty key, so a name
            // error points at the variable name token.
            GQLParserUtils.CheckVarCode(_varCode, GetOffset(mapInfos, ""));
            _value.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
        }

        public override void Clear()
        {
            VarCode = "";
            if (_value != null)
            {
                _value.Clear();
            }
        }

        internal override void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            _value.DoQueryRefCustomFuncs(funcNames);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);

            string token;
            IGrandTextParser textParser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.tpoSkipComment);
            token = textParser.ReadNext();
            VarCode = token;
            SetOffset(mapInfos, "", offset - 1 + textParser.TokenStartPos);

            // The code expects the parser to return ':' and '=' as two separate tokens. If either
            // is missing, the same error is reported at the token actually found.
            if (textParser.ReadNext() != ":")
            {
                GQLParserUtils.GQLError("缺赋值号:=", offset - 1 + textParser.TokenStartPos);
            }
            if (textParser.ReadNext() != "=")
            {
                GQLParserUtils.GQLError("缺赋值号:=", offset - 1 + textParser.TokenStartPos);
            }
            // Reads the first expression token only to learn where it starts. Everything from
            // there to the end goes to the child, and offset - 1 + TokenStartPos gives its script
            // position: offset 10 and start 5 give 14.
            textParser.ReadNext();

            _value.ParseText(gqlText.Substring(textParser.TokenStartPos), mapInfos, offset - 1 + textParser.TokenStartPos);
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);

            _value.DoQueryRefVars(varCodes);
        }

        internal override void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
            base.DoTransConsts(globalConstHash, localConstHash);

            _value.DoTransConsts(globalConstHash, localConstHash);
        }

        internal override void DoTransParams(Hashtable paramHash)
        {
            base.DoTransParams(paramHash);

            _value.DoTransParams(paramHash);
        }

        public override string GetGQLText(int indentSpace)
		{
			return GEPUtils.Indent(indentSpace) + _varCode + " := " + _value.AsString;
		}

        internal override bool HasRefMacro()
        {
            return _value.HasRefMacro();
        }

        protected override void Initialize(TGQLMapInfos mapInfos)
        {
            base.Initialize(mapInfos);

            _value = new TGQLExprStatement(this, mapInfos);
        }
    }
}
