/*
 * Specializes the generic graph vertex types for graphs whose keys are providers, giving typed
 * access to a vertex's provider and neighbouring vertices.
 */
using System.Collections.Generic;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
    
	public class TGSPProviderObjectList : System.Collections.Generic.List<TGSPCustomProvider>
	{
	}

	public class TGSPProviderVertice : TGSPCustomVertice
	{

		public TGSPCustomProvider Provider
		{
			get { return Key as TGSPCustomProvider; }
		}
		public TGSPProviderVertice(TGSPCustomProvider AKey)
            : base(AKey)
		{
		}

		/// <summary>
		/// Returns null unless the edge list is a TGSPProviderVerticeList, which CreateEdges
		/// supplies.
		/// </summary>
		public new TGSPProviderVerticeList Edges
		{
			get { return base.Edges as TGSPProviderVerticeList; }
		}

		public new TGSPProviderVerticeList RefVertices
		{
            get { return base.RefVertices as TGSPProviderVerticeList; }
		}

		/// <summary>
		/// These factories return provider vertex lists, the type the Edges and RefVertices
		/// properties cast to; any other list type would make those casts yield null.
		/// </summary>
		protected override TGSPVerticeList CreateEdges()
		{
			return new TGSPProviderVerticeList();
		}
		protected override TGSPVerticeList CreateRefVertices()
		{
			return new TGSPProviderVerticeList();
		}

	}

	public class TGSPProviderVerticeList : TGSPVerticeList
	{
		new public TGSPProviderVertice this[int index]
		{
            // Yields null when the stored vertex is not a provider vertex.
            get { return base[index] as TGSPProviderVertice; }
            set { base[index] = value; }
		}
	}

    public class TGSPProviderVerticeObjectList : TGSPVerticeObjectList<TGSPProviderVertice>
    {
    }
}
