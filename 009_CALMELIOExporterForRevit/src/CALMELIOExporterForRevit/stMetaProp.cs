/*
 * Holds one Revit element's metadata: type number, system type, family and own parameter sets, and
 * type and family names.
 */
using Autodesk.Revit.DB;

namespace CALMELIOExporterForRevit
{
	internal class stMetaProp
	{
		public int nType;
		public string systemType;
		public ParameterSet parametersFamily;
		public ParameterSet parameters;
		public string typeName;
		public string familyName;

		public stMetaProp()
		{
			systemType = null;
			parametersFamily = null;
			parameters = null;
			typeName = null;
			familyName = null;

			// The only non-reference field starts at -1.
			nType = -1;
		}
	}
}
