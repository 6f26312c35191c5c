/*
 * Registers a builder for the property-table kind with UnityContainer; the builder turns tables,
 * engine and optional info arguments into a TGSPPropTable.
 */
using Braletor.Common;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class BRITETIXPropTableInit : IGSPInitialization
	{

		#region IGSPInitialization 成员

		public void Initialization()
		{
			UnityContainer.RegisterTableClass(new BRITETIXPropTableBuilder(), TGSPTableKind.tkPropTable);
		}

		#endregion
	}

	public class BRITETIXPropTableBuilder : IObjectBuilder
	{
		#region IObjectBuilder 成员

		public object Create(params object[] args)
		{
			BRITETIXDebug.Assert(args != null && args.Length >= 2, "");
			var tables = args[0] as TGSPTables;
			var engine = args[1] as IGEPEngine;
			// A third argument is optional and passed on as info; any further arguments are
			// ignored.
			var info = args.Length > 2? args[2] : null ;

			var propTable = new TGSPPropTable(tables, engine, info);

			return propTable;
		}

		#endregion
	}

}
