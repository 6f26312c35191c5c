/*
 * Returns whether the second string occurs inside the first, ignoring case. Both strings are
 * upper-cased and searched with IndexOf, so ContainText("Hello", "ELL") is true. MatchParams
 * requires two arguments checked against type code 12, and the result has type code 13.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
namespace Braletor.GEP.Core
{
    public class TGEPContainTextFunc : TGEPCustomFunction
    {
        override public string Catalog
        {
            get
            {
                string Result = "逻辑函数";
                return Result;
            }
        }
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            // The base DoExecute runs before the search result is written.
            base.DoExecute(AParamCount, AParams, AResult);
            // IndexOf(string) compares with the current culture. An empty second string is found
            // at position 0, so the result is true.
            AResult.AsBoolean = AParams[0].AsString.ToUpper().IndexOf(AParams[1].AsString.ToUpper()) >= 0;
        }
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            TGEPDataMatchType Result = DoMatchParams(new byte[] { 12, 12 }, AParamCount, AParams);
            return Result;
        }
        // Name
        override public string Name
        {
            get
            {
                string Result = "ContainText";
                return Result;
            }
        }
        override public string ParamProposal()
        {
            string Result = "AStr: String, ASubStr: String";
            return Result;
        }
        // ResultDataType
        override public byte ResultDataType
        {
            get
            {
                byte Result = 13;
                return Result;
            }
        }
        public TGEPContainTextFunc() : base()
        {
        }

        
    }
}
