/*
 * Holds the database names of a remove-database statement and renders them as text after the
 * indent and keyword, joined with a comma delimiter by the shared merge helper.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.Common;

namespace Braletor.GEP.Core
{
    public class TSQLRemoveDatabaseInfo: TSQLInfo
    {
        internal TStringDynArray FDatabaseNames;

        public TSQLRemoveDatabaseInfo()
        {
            this.SQLType = TSQLType.stRemoveDatabase;
        }

        public TStringDynArray DatabaseNames { get { return FDatabaseNames; } set { FDatabaseNames = value; } }

        public override string GetSQLText(int AIndent)
        {
            string result = GSPSQLParser.Indent(AIndent) + "remove database " + BRITETIXHelper.MergeDelimitedStrings(FDatabaseNames, ',');
            return result;
        }

        /// <summary>
        /// Left empty: the statement keeps only plain names, with no expression to bind to the
        /// model.
        /// </summary>
        public override void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
        }
    }
}
