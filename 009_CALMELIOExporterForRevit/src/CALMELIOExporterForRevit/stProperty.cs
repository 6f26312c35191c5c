/*
 * Bundles a property name, an untyped value, a byte type code and a unit string, all set by the
 * constructor.
 */
using System;

namespace CALMELIOExporterForRevit
{
	public class stProperty
	{
		public string name;
		public Object data;
		public byte dataType;
		public string sUnit;

		public stProperty(string n, Object d, byte dt, string su)
		{
			name = n;
			data = d;
			dataType = dt;
			sUnit = su;
		}
	}
}
