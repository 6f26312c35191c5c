/*
 * Compiles an expression once against a table and then evaluates it for individual records.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.GEP.Core;

    /// <summary>
    /// 记录解析器类
    /// </summary>
    public class TGSPRecordParser : IGSPRecordParser
    {
        private TGSPParser FParser;
        private TGSPTable FTable;

        /// <summary>
        /// 构造函数
        /// ATable : 表
        /// AExpr  : 表达式
        /// </summary>
        /// <param name="ATable"></param>
        /// <param name="AExpr"></param>
        public TGSPRecordParser(TGSPTable ATable, string AExpr)
        {
            BRITETIXDebug.Assert(ATable != null, "");
            BRITETIXDebug.Assert(!string.IsNullOrEmpty(AExpr), "");
            // The parser is built for this table, and its variable kinds are checked against the
            // table schema before any evaluation.
            this.FParser = TGSPParserFactory.CreateParser(AExpr, true, false, ATable);
            BRITETIXTableSchemaUtils.CheckAllowVarKinds(this.FParser, ATable.TableSchema, ATable.TableSchema, true, true, true, false);
            this.FTable = ATable;
        }
        /// <summary>
        /// 解析类
        /// </summary>
        /// <param name="ARecord"></param>
        /// <returns></returns>
        public IGEPData Evaluate(IGSPRecord ARecord)
        {
            IGEPData result;
            // An expression with no variables does not depend on the record, so the parser's
            // current result is returned without checking or evaluating the record. Otherwise the
            // record must belong to the same table.
            if (this.FParser.VarCount == 0)
            {
                result = this.FParser.Parser.Result;
            }
            else
            {
                if (ARecord.Table != this.FTable)
                {
                    BRITETIXException.BRITETIXError("记录与表不匹配", BRITETIXStrings.CECRecordNotMatchTable);
                }
                // Evaluation writes into the parser this object keeps, so the result is read from
                // the parser straight afterwards.
                ModelIntf2Obj.ImplObjOf(ARecord).Evaluate(this.FParser, null);
                result = this.FParser.Parser.Result;
            }
            return result;
        }
    }
}
