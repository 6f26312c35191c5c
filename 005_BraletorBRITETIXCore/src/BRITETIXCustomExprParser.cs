/*
 * Wraps a parser created by the given GEP engine. The constructor creates the parser, calls the
 * virtual Initialize to register delimiters, then calls the virtual DoSetExpression to pass in the
 * expression and lookup callbacks. Root, ResultData and ResultDataType read straight through to
 * that parser. Both hooks run inside the base constructor, so an override runs before any derived
 * constructor body and can rely only on Parser. Dispose does nothing.
 */
using System;
using Braletor.GEP.Core;
namespace Braletor.BRITETIX.Core
{
    public class BRITETIXCustomExprParser : IDisposable
    {
        public IGEPParser Parser { get; private set; }

        public BRITETIXCustomExprParser(IGEPEngine AGEPEngine, string AExpression,
            IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue)
        {
            Parser = AGEPEngine.CreateParser();
            Initialize();
            DoSetExpression(AExpression, AOnQueryVarType, AOnQueryConstValue);
        }

        public IGEPNode Root
        {
            get { return Parser.Root; }
        }

        public IGEPData ResultData
        {
            get { return Parser.Result; }
        }

        public byte ResultDataType
        {
            get { return Parser.ResultDataType; }
        }

        protected virtual void DoSetExpression(string AValue,
            IGEPQueryVarDataTypeEvent AOnQueryVarType,
            IGEPQueryConstValueEvent AOnQueryConstValue)
        {
            // The three trailing arguments are always passed as null; only the variable-type and
            // constant-value callbacks reach the parser.
            Parser.SetExpression(AValue, AOnQueryVarType, AOnQueryConstValue, null, null, null);
        }

        protected virtual void Initialize()
        {
            // Square brackets are registered as an ignore-code pair and braces as a comment pair.
            // This happens before the constructor calls DoSetExpression.
            Parser.RegisterIgnoreCodeDelimiter('[', ']');
            Parser.RegisterCommentDelimiter('{', '}');
        }

        public void Dispose()
        {

        }
    }
}
