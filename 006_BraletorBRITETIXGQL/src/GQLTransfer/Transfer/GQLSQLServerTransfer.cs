/*
 * Supplies the SQL Server answers to what BaseGQLTransfer asks while it turns GQL statements into
 * T-SQL: the parameter prefix, the TOP text and where it goes, how a temporary table is made, the
 * T-SQL name of each basic data type, the text of variable declarations and a guarded DROP TABLE.
 * Declarations also register every variable in Params and, for table and list variables, as
 * temporary tables, so later statements of the same script can type and resolve those names.
 */
using System;
using System.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Var;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLTransfer.Transfer
{
    /// <summary>
    /// GQL到SQL Server(T-SQL)的转换: "@" parameters, "SELECT TOP (n)", temporary tables made by
    /// SELECT ... INTO, and the T-SQL names of the GQL data types.
    /// </summary>
    public class GQLSQLServerTransfer : BaseGQLTransfer
    {
        public GQLSQLServerTransfer(IGSPModel bizModel, TGQLModelScriptsInfo modelScriptsInfo, GQLModelScriptsCenter modelScriptsCenter)
            : base(bizModel, modelScriptsInfo, modelScriptsCenter)
        {
        }

        protected override string GetParamPrefix()
        {
            // T-SQL local variables and parameters both begin with '@', so one prefix serves for
            // both.
            return "@";
        }

        protected override string GetTopToken(string top)
        {
            // The count is always bracketed, e.g. "10" gives "TOP (10)"; the bracketed form also
            // lets T-SQL take a variable or expression as the count.
            return "TOP (" + top + ")";
        }

        protected override GQLTopTokenPos GetTopTokenPos()
        {
            // ttpHead puts the TOP text right after SELECT, where T-SQL expects it.
            return GQLTopTokenPos.ttpHead;
        }

        protected override TGQLTempTableCreateType GetTempTableCreateType()
        {
            // ttctCreateDirect makes a temporary table with SELECT ... INTO rather than CREATE
            // TABLE ... AS.
            return TGQLTempTableCreateType.ttctCreateDirect;
        }

        protected override string GenBasicDataTypeSQL(TGQLDataType dataType, int dataTypeExtInfo)
        {
            switch (dataType)
            {
                case TGQLDataType.gdtInteger: return "INT";
                case TGQLDataType.gdtInt64: return "BIGINT";
                // A positive length gives a sized column, e.g. 50 gives NVARCHAR(50); zero or a
                // negative value gives NVARCHAR(MAX).
                case TGQLDataType.gdtString: return dataTypeExtInfo > 0 ? "NVARCHAR(" + dataTypeExtInfo + ")" : "NVARCHAR(MAX)";
                case TGQLDataType.gdtChar: return dataTypeExtInfo > 0 ? "NCHAR(" + dataTypeExtInfo + ")" : "NCHAR";
                case TGQLDataType.gdtFloat: return "FLOAT";
                // Precision is fixed at 18 and the extra info is the scale, e.g. 4 gives
                // DECIMAL(18, 4); without a positive value the scale is 2.
                case TGQLDataType.gdtDecimal: return "DECIMAL(18, " + (dataTypeExtInfo > 0 ? dataTypeExtInfo : 2) + ")";
                case TGQLDataType.gdtBoolean: return "BIT";
                case TGQLDataType.gdtDatetime: return "DATETIME";
                case TGQLDataType.gdtCurrency: return "MONEY";
                case TGQLDataType.gdtText: return "NTEXT";
                case TGQLDataType.gdtBlob: return "IMAGE";
                case TGQLDataType.gdtTimeStamp: return "TIMESTAMP";
            }
            // Table, symbol and the list kinds reach this point; the type's name is looked up in
            // conDataTypes by its enum value, and an empty string is returned if the call comes
            // back.
            GQLParserUtils.GQLErrorFmt("数据类型[{0}]不能用于SQL Server", new object[] { GQLParserUtils.conDataTypes[(int)dataType] });
            return "";
        }

        /// <summary>
        /// Declares each variable and registers it for the expressions that follow: a table
        /// variable gets its fields, a list variable becomes a table of one column Data (filled
        /// with the default values), a scalar gets its default value with SET. Parameters come
        /// from the caller and are only registered.
        /// </summary>
        protected override string DoHandleDeclareVarStatement(TGQLDeclareVarStatement AStatement, TGQLMapInfos AMapInfos, int AIndentCount, bool AIsParameter)
        {
            StringBuilder result = new StringBuilder();
            TGQLDataType dataType = AStatement.DataType;
            for (int i = 0; i < AStatement.VarCodes.Count; i++)
            {
                string varCode = AStatement.VarCodes[i];
                // Registration comes before the parameter check, so expressions later in the
                // script can type a parameter as well as a declared variable.
                Params.Add(varCode, (GEPDataType)GQLParserUtils.GQLDataTypeToGEPDataType(dataType));
                if (AIsParameter)
                    continue;
                // A newline goes between declarations only, never in front of the first.
                if (result.Length > 0)
                    result.Append(Environment.NewLine);
                result.Append(GEPUtils.Indent(AIndentCount) + "DECLARE " + varCode);
                if (dataType == TGQLDataType.gdtTable)
                {
                    // DoAddTempTable records the table variable with its fields so later
                    // statements can resolve its columns.
                    result.Append(" TABLE (" + DoHandleFieldDefs_Params(AStatement.FieldDefs) + ")");
                    DoAddTempTable(varCode, AStatement.FieldDefs, false);
                }
                else if (GQLParserUtils.IsListDataType(dataType))
                {
                    // The element type is the list type minus gdtIntegerList, since the list kinds
                    // follow the basic kinds in the same order, e.g. gdtStringList (16) minus
                    // gdtIntegerList (14) is 2, gdtString, giving "TABLE (Data NVARCHAR(...))".
                    result.Append(" TABLE (Data " + GenBasicDataTypeSQL((TGQLDataType)(dataType - TGQLDataType.gdtIntegerList), AStatement.DataTypeExtInfo) + ")");
                    DoAddTempTable(varCode, dataType);
                    // Each default value becomes one row of the Data column, written as a bit
                    // where it is a condition.
                    for (int j = 0; j < AStatement.DefaultValues.Count; j++)
                        result.Append(Environment.NewLine + GEPUtils.Indent(AIndentCount) + string.Format("INSERT INTO {0} (Data) VALUES ({1})",
                            varCode, DoHandleExprStatement_ToBit(AStatement.DefaultValues[j], "")));
                }
                else
                {
                    result.Append(" " + GenBasicDataTypeSQL(dataType, AStatement.DataTypeExtInfo));
                    // A scalar takes only the first default value; any further ones are not
                    // written.
                    if (AStatement.DefaultValues.Count > 0)
                        result.Append(Environment.NewLine + GEPUtils.Indent(AIndentCount) + string.Format("SET {0} = {1}",
                            varCode, DoHandleExprStatement_ToBit(AStatement.DefaultValues[0], "")));
                }
            }
            return result.ToString();
        }

        /// <summary>Drops the table if it exists; a temporary table is looked up in tempdb.</summary>
        protected override string GenerateDropTableSQL(string tableName, int indentCount = 0)
        {
            // A '#' name lives in tempdb, so OBJECT_ID must look there, e.g. "#T" is checked as
            // N'tempdb..#T' and dropped as "#T".
            string objectName = tableName.StartsWith("#") ? "tempdb.." + tableName : tableName;
            return GEPUtils.Indent(indentCount) + string.Format("IF OBJECT_ID(N'{0}') IS NOT NULL DROP TABLE {1}", objectName, tableName);
        }
    }
}
