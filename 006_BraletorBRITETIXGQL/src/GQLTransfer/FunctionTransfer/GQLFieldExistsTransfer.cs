/*
 * Tests whether a column exists by joining SYS.COLUMNS to SYS.OBJECTS on OBJECT_ID and matching
 * the table and column names.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.GQL.GQLTransfer.FunctionTransfer
{
    ///<summary>
    /// Field_Exists(参数1，参数2):布尔型数据,判断数据库表参数1中是否存在字段参数2
    /// </summary>
    internal class GQLFieldExistsTransfer : GQLFunctionTransfer
    {
        public override string DoExecute(IGEPFunctionNode ANode, GQLExprParser AParser)
        {
            // Both names are literal strings: null counts as empty and single quotes are doubled.
            // The table is matched by name alone.
            return string.Format("EXISTS(SELECT 1 FROM SYS.COLUMNS AS C " + " JOIN SYS.OBJECTS AS O " + " ON C.OBJECT_ID = O.OBJECT_ID " + " WHERE O.NAME = '{0}' AND C.NAME = '{1}')",
                    (ANode.Params[0].AsString ?? string.Empty).Replace("'", "''"), (ANode.Params[1].AsString ?? string.Empty).Replace("'", "''"));
        }
    }
}
