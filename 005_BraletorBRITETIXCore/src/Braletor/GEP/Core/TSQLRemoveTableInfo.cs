/*
 * Holds the table names of a remove-table statement and renders them as text after the indent and
 * keyword, joined with a comma delimiter by the shared merge helper.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    public class TSQLRemoveTableInfo: TSQLInfo
    {
        private TStringDynArray FTableNames;

        public TSQLRemoveTableInfo()
        {
            this.SQLType = TSQLType.stRemoveTable;
        }

        public TStringDynArray TableNames { get { return FTableNames; } set { FTableNames = value; } }

        /// <summary>
        /// Left empty: the statement keeps only plain names, with no expression to bind to the
        /// model.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
        }

        public override string GetSQLText(int AIndent)
        {
            string result = GSPSQLParser.Indent(AIndent) + "remove table " + BRITETIXHelper.MergeDelimitedStrings(FTableNames, ',');
            return result;
        }
    }
}
