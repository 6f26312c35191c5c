/*
 * Downcasts GSP model interfaces to their concrete classes with 'as', so an object of another
 * implementation yields null rather than an exception.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
	public class ModelIntf2Obj
	{
		public static TGSPTable ImplObjOf(IGSPTable ATable)
		{
			return ATable as TGSPTable;
		}

		public static TGSPRecord ImplObjOf(IGSPRecord ARecord)
		{
			return ARecord as TGSPRecord;
		}

		public static TGSPField ImplObjOf(IGSPField AField)
		{
			return AField as TGSPField;
		}
		
		public static TGSPModel ImplObjOf(IGSPModel AModel)
		{
			return AModel as TGSPModel;
		}

		public static TGSPDatabase ImplObjOf(IGSPDatabase ADatabase)
		{
			return ADatabase as TGSPDatabase;
		}
	}

}
