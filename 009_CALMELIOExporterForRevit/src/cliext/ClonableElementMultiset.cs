/*
 * Gives an element multiset that can copy itself: Clone builds a new instance through the copy
 * constructor, and the parameterless constructor supplies Module1.ccp_Element_WithID as the
 * predicate.
 */
using Microsoft.VisualC.StlClr;
using Autodesk.Revit.DB;

namespace cliext
{
	public class ClonableElementMultiset : cliext.impl.ElementMultisetBase
	{
		public ClonableElementMultiset(ClonableElementMultiset _Right) : base(_Right)
		{
		}

		public ClonableElementMultiset() : base(new BinaryDelegate<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Element, bool>(CALMELIOExporterForRevit.Module1.ccp_Element_WithID))
		{
		}

		public override object Clone()
		{
			// The result is typed as object, so callers cast it back to ClonableElementMultiset.
			return new ClonableElementMultiset(this);
		}

		public ClonableElementMultiset(BinaryDelegate<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Element, bool> _Pred) : base(_Pred)
		{
		}
	}
}
