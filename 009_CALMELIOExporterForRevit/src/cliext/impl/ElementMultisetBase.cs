/*
 * Passes both the copy and the predicate constructor straight to ElementMultiset and adds no
 * members of its own.
 */
using Microsoft.VisualC.StlClr;
using Autodesk.Revit.DB;

namespace cliext.impl
{
	public class ElementMultisetBase : ElementMultiset
	{
		public ElementMultisetBase(ElementMultisetBase _Right) : base(_Right)
		{
		}

		public ElementMultisetBase(BinaryDelegate<Autodesk.Revit.DB.Element, Autodesk.Revit.DB.Element, bool> _Pred) : base(_Pred)
		{
		}
	}
}
