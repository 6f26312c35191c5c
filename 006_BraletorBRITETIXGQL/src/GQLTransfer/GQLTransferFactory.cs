/*
 * Chooses the transfer object for a GQL provider type. Only the SQL Server value produces one: a
 * GQLSQLServerTransfer built from the business model, script info and script center. Oracle,
 * SQLite and every other value throw NotSupportedException.
 */
using Braletor.BRITETIX.GQL.GQLTransfer.Transfer;

namespace Braletor.BRITETIX.GQL.GQLTransfer
{
    public class GQLTransferFactory
    {
        public static BaseGQLTransfer Create(GQLProviderType providerType, Braletor.BRITETIX.Core.IGSPModel bizModel, TGQLModelScriptsInfo scriptsInfo, GQLModelScriptsCenter scriptsCenter)
        {
            switch (providerType)
            {
                case GQLProviderType.ptSQLServer:
                    return new GQLSQLServerTransfer(bizModel, scriptsInfo, scriptsCenter);
                case GQLProviderType.ptOracle:
                case GQLProviderType.ptSQLite:
                default:
                    throw new System.NotSupportedException("不支持的GQL提供者类型!");

            }

        }
    }
}
