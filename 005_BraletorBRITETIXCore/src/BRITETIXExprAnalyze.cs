/*
 * Works out the data type an expression evaluates to for a given table. The static helper builds a
 * temporary analyzer bound to the table and to a parser from the table's engine, then parses the
 * expression with the analyzer as the callback for variable types. During parsing, each variable's
 * type is resolved through the table, and the parser is disposed even if parsing throws.
 */
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;


namespace Braletor.BRITETIX.Core
{
    public class BRITETIXExprAnalyze : IGEPQueryVarDataTypeEvent
    {
        public IGEPParser Parser { get; set; }

        public IGSPTable Table { get; set; }

        public static int GetResultDataType(string expression, IGSPTable table)
        {
            BRITETIXExprAnalyze localAnalyze = new BRITETIXExprAnalyze();
            IGEPParser UseParser = table.GEPEngine.CreateParser();
            try
            {
                localAnalyze.Table = table;
                localAnalyze.Parser = UseParser;
                // The delimiters are registered before SetExpression so that they apply to this
                // parse.
                localAnalyze.Parser.RegisterIgnoreCodeDelimiter('[', ']');
                localAnalyze.Parser.RegisterCommentDelimiter('{', '}');
                localAnalyze.Parser.SetExpression(expression, localAnalyze, null, 0, null, null);
                return localAnalyze.Parser.Result.DataType;
            }
            finally { GrandSysUtils.DisposeObject(UseParser, true); }
        }

        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo)
        {
            IGSPVarInfo varInfo = Table.AnalyzeVarCode(ANode.VarCode);
            if (varInfo != null)
            {
                ADataType = varInfo.DataType;
            }
            else
            {
                // A variable code the table cannot resolve reports type 0 instead of throwing.
                ADataType = 0;
            }
        }
    }
}
