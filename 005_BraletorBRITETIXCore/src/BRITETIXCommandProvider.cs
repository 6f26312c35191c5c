using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Creates commands by kind, for example when a command log reads them back. The model,
    /// database and table commands register their builders the first time the provider is used.
    /// </summary>
    public static class BRITETIXCommandProvider
    {
        private static Dictionary<BRITETIXCommandType, IGSPCommandBuilder> FBuilders =
            new Dictionary<BRITETIXCommandType, IGSPCommandBuilder>();

        static BRITETIXCommandProvider()
        {
            BRITETIXModelCommand.RegisterTypes();
            BRITETIXDatabaseCommand.RegisterTypes();
            BRITETIXTableCommand.RegisterTypes();
            RegisterCommandClass(new TGSPCommandGroupBuilder());
        }

        /// <summary>
        /// A later builder for the same kind replaces the earlier one.
        /// </summary>
        public static void RegisterCommandClass(IGSPCommandBuilder ABuilder)
        {
            FBuilders[ABuilder.CommandKind] = ABuilder;
        }

        /// <summary>
        /// Returns null for a kind no builder is registered for.
        /// </summary>
        public static IGSPCommand CreateCommand(BRITETIXCommandType ACommandKind, IGSPModel AModel)
        {
            IGSPCommandBuilder builder;
            if (!FBuilders.TryGetValue(ACommandKind, out builder))
                return null;
            return builder.CreateCommand(AModel);
        }

        private class TGSPCommandGroupBuilder : IGSPCommandBuilder
        {
            public BRITETIXCommandType CommandKind
            {
                get { return BRITETIXCommandType.cmdCommandGroup; }
            }

            public IGSPCommand CreateCommand(IGSPModel AModel)
            {
                return new TGSPCommandGroup((TGSPModel)AModel);
            }
        }
    }
}
