/*
 * Returns whether the first string occurs inside the second, ignoring case. This is ContainText
 * with the argument order swapped, so IsSubStr("ell", "Hello") is true. Both arguments are checked
 * against type code 12, and the result has type code 13.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
namespace Braletor.GEP.Core
{
    public class TGEPIsSubStrFunc : TGEPCustomFunction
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
            // AParams[1] is searched for AParams[0] after both are upper-cased. IndexOf uses the
            // current culture, and an empty first string gives true.
            AResult.AsBoolean = AParams[1].AsString.ToUpper().IndexOf(AParams[0].AsString.ToUpper()) >= 0;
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
                string Result = "IsSubStr";
                return Result;
            }
        }
        override public string ParamProposal()
        {
            string Result = "ASubStr: String, AStr: String";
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
        public TGEPIsSubStrFunc() : base()
        {
        }

        
    }
}
