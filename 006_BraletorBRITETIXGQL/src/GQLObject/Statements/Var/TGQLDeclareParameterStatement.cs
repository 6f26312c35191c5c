/*
 * Models a DECLARE PARAMETER statement as a variable declaration whose first entry in FVarCodes is
 * the parameter code. The overrides DoHandleDeclareToken and DeclareToken supply the two keywords
 * to the inherited declaration handling, one for reading and one for writing. CheckSyntax adds two
 * checks to the base one: at least one variable code must exist, and each code is validated at its
 * own recorded offset. Two parameters compare equal when their generated text matches.
 */
using System;
using Braletor.Common.Text;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Var
{
    public class TGQLDeclareParameterStatement : TGQLDeclareVarStatement
    {
        public TGQLDeclareParameterStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
            : base(owner, mapInfos, offset, gqlText)
        {
        }
        
        // 参数名(含@)
        public string ParamCode
        {
            // Returns an empty string when no variable code has been parsed or set yet. Otherwise
            // it returns only the first code, and any further entries are not reflected here.
            get
            {
                string result = string.Empty;
                if (FVarCodes.Count == 0)
                {
                    result = "";
                }
                else
                {
                 	result = FVarCodes[0];   
                }
                return result;
            }
            set
            {
                // The value is trimmed before it is stored. An empty list gets the code as its
                // first entry; otherwise entry 0 is replaced and the other entries stay as they
                // are.
                if (FVarCodes.Count == 0)
                {
                    FVarCodes.Add(value.Trim());
                }
                else
                {
                 	FVarCodes[0] = value.Trim();   
                }
            }
        }
       
        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);
            if (FVarCodes.Count == 0)
            {
                // With no variable token to point at, the error is placed at the statement's own
                // offset.
                GQLParserUtils.GQLError("缺变量", GetOffset(mapInfos));
            }
            for (int i = 0; i < FVarCodes.Count; i++)
            {
                // Each code is checked at the offset stored on its own list item, so the error
                // lands on the exact token.
                GQLParserUtils.CheckVarCode(VarCodes[i], FVarCodes.GetItem(i).GetOffset(mapInfos));
            }
        }

        public bool IsEqual(TGQLDeclareParameterStatement param)
        {
            // This compares the regenerated text with ordinal, case-sensitive string equality, so
            // two names differing only in letter case are not equal.
            return this.AsString == param.AsString;
        }
        
        #region TGQLDeclareStatement 抽象方法实现
        protected override void DoHandleDeclareToken(IGrandTextParser textParser)
        {
            // Both keywords are read in turn and compared case-insensitively, so "declare
            // Parameter" is accepted. The parser is left positioned just after the second keyword.
            if(!textParser.ReadNext().ToLower().Equals("DECLARE".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", textParser.Text);
            }
            if (!textParser.ReadNext().ToLower().Equals("PARAMETER".ToLower()))
            {
                GQLParserUtils.GQLErrorFmt("非法GQL语句[{0}]", textParser.Text);
            }
        }

        protected override string DeclareToken()
        {
            // This is the fixed keyword pair used for output, while parsing accepts the pair in
            // any letter case.
            return "DECLARE PARAMETER";
        }
        #endregion
        
        public override TGQLType GQLType 
        { 
            get
            {
                return TGQLType.gtDeclareParameter;
            }
        }
    }
}
