/*
 * Models a RAISE statement that names one exception variable. ParseText reads the RAISE keyword
 * and the variable code, and CheckSyntax validates that code again. DoQueryRefVars reports the
 * code as a referenced variable, and GetGQLText writes it back as RAISE followed by the code.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.BRITETIX.GQL.GQLException;
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using Braletor.GEP.Core;
    using Braletor.Common.Text;
    using System;
    using System.Collections;

    public class TGQLRaiseStatement : TGQLStatement
    {
        private string _exceptionVarCode;

        public TGQLRaiseStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);
            this.ExceptionVarCode = (source as TGQLRaiseStatement).ExceptionVarCode;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            GQLParserUtils.CheckVarCode(this.ExceptionVarCode, this.GetOffset(mapInfos, ""));
        }

        public override void Clear()
        {
            base.Clear();
            this.ExceptionVarCode = string.Empty;
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);
            // The code is added even when it is empty.
            varCodes.Add(this.ExceptionVarCode);
        }

        public override string GetGQLText(int indentSpace = 0)
        {
            return (GEPUtils.Indent(indentSpace) + "RAISE " + this.ExceptionVarCode);
        }

        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            IGrandTextParser parser = TGrandTextParser.CreateTextParser(gqlText, TGTPOption.None);
            // The keyword is matched without regard to case. Any other first token is rejected at
            // that token's position.
            if (!string.Equals(parser.ReadNext(), "Raise", StringComparison.OrdinalIgnoreCase))
            {
                throw new EGQLException(string.Format("非法GQL语句[{0}]", gqlText), (offset - 1) + parser.TokenStartPos);
            }
            this.ExceptionVarCode = parser.ReadNext();
            // The variable is validated at its own position, so errors point at the code rather
            // than at RAISE.
            GQLParserUtils.CheckVarCode(this.ExceptionVarCode, (offset - 1) + parser.TokenStartPos);
            // Any token after the variable is an error, so the text must end there: RAISE e
            // passes, RAISE e x fails.
            if (!string.IsNullOrEmpty(parser.ReadNext()))
            {
                throw new EGQLException("异常变量后面必须是分号", (offset - 1) + parser.Position);
            }
        }

        public string ExceptionVarCode
        {
            get
            {
                return this._exceptionVarCode;
            }
            set
            {
                // Null and empty values are stored unchanged. Other values are trimmed, so " e "
                // is stored as "e".
                if (string.IsNullOrEmpty(value))
                {
                    this._exceptionVarCode = value;
                }
                else
                {
                    this._exceptionVarCode = value.Trim();
                }
            }
        }

        public override TGQLType GQLType
        {
            get
            {
                return TGQLType.gtRaise;
            }
        }
    }
}
