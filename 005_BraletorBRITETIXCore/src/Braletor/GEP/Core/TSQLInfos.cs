/*
 * Holds an ordered list of SQL statement infos, compiles each one against a model and a variable
 * list, and joins their SQL into one script.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Core;

namespace Braletor.GEP.Core
{
    public class TSQLInfos : List<TSQLInfo>
    {
        public TSQLInfos() : base()
        {
        }

        public void Compile(TGSPModel AModel, List<IGSPVariable> AVarList)
        {
            for (int I = 0; I < this.Count; I++)
                this[I].Compile(AModel, AVarList);
        }

        // 得到接入数据库的SQL语句
        public string GetSQLText(int AIndent = 0)
        {
            string result;
            // An empty list gives an empty string. Otherwise statements are joined with a
            // semicolon and a line break; the last statement gets no trailing semicolon.
            if (this.Count == 0)
                result = "";
            else
            {
                result = this[0].GetSQLText(AIndent);
                for (int I = 1; I < this.Count; I++)
                {
                    // Consecutive declarations, or consecutive assignments, are separated by one
                    // line break, and any other pair by a blank line. For example, declare,
                    // declare, assign gives d1;\r\nd2;\r\n\r\na1.
                    if ((this[I - 1].SQLType == TSQLType.stAssignVar && this[I].SQLType == TSQLType.stAssignVar) ||
                        (this[I - 1].SQLType == TSQLType.stDeclareVar && this[I].SQLType == TSQLType.stDeclareVar))
                        result = result + ";" + "\r\n" + this[I].GetSQLText(AIndent);
                    else
                        result = result + ";" + "\r\n\r\n" + this[I].GetSQLText(AIndent);
                }
            }
            return result;
        }
    }
}
