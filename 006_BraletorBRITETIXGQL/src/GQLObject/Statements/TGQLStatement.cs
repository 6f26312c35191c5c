/*
 * Abstract base for GQL statements, each reporting its statement kind through GQLType, which is
 * gtBase here.
 */
namespace Braletor.BRITETIX.GQL.GQLObject.Statements
{
    using Braletor.BRITETIX.GQL.GQLType;
    using Braletor.BRITETIX.GQL.Utils;
    using System;

    public abstract class TGQLStatement : TGQLObject
    {
        public TGQLStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText) : base(owner, mapInfos, offset, gqlText)
        {
        }

        /// <summary>
        /// Creates a throwaway instance of the subclass (null owner, null map infos, offset -1,
        /// empty text) only to read its GQLType. The first class registered for a kind is kept,
        /// later ones are ignored, and the base class itself is skipped.
        /// </summary>
        internal static void DoRegister(Type type)
        {
            if (!type.Equals(typeof(TGQLStatement)))
            {
                Type gQLClass = type;
                TGQLStatement stmt = GQLParserUtils.CreateGQLObjectInstance(gQLClass, new object[] { null, null, -1, "" }) as TGQLStatement;
                if (!GQLParserUtils.GQLStatementClasses.ContainsKey(stmt.GQLType))
                {
                    GQLParserUtils.GQLStatementClasses.Add(stmt.GQLType, type);
                }
            }
        }

        private TGQLTokens BuildTokenList(string gqlText, int offset)
        {
            return null;
        }

        public virtual TGQLType GQLType
        {
            get
            {
                return TGQLType.gtBase;
            }
        }
    }
}
