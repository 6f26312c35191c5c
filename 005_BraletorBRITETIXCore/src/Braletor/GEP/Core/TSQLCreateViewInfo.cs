/*
 * Represents a create-view statement as a table statement with an optional filter expression.
 * Compile and GetSQLText both handle the base table part first, then the filter only when one is
 * set.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Core;


namespace Braletor.GEP.Core
{
    public class TSQLCreateViewInfo: TSQLTableInfo
    {
        internal TSQLExprInfo FFilterInfo;

        public TSQLCreateViewInfo()
        {
            this.SQLType = TSQLType.stCreateView;
        }

        public TSQLExprInfo FilterInfo { get { return FFilterInfo; } }

        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            base.Compile(AModel, AVarList);
            // A view without a filter skips this step, so its variables are bound by the base
            // class alone.
            if(FFilterInfo!=null)
            {
                FFilterInfo.Compile(AModel, AVarList);
            }
        }

        public override string GetSQLText(int AIndent)
        {
            string Result = (GSPSQLParser.Indent(AIndent) + string.Format("create view from {0}", SQLTable));

            if (FFilterInfo!=null)
            {
                // The filter is rendered with zero indent because it continues on the same line as
                // the header.
                Result = Result + " where " + FFilterInfo.GetSQLText(0);
            }
            return Result;
        }
    }
}
