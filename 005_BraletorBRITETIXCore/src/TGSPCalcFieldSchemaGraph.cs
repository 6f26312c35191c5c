namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;
    using Braletor.BRITETIX.Graph;

    /// <summary>
    /// Graph of the field schemas that calc, expression and null-expr fields read: an edge runs
    /// from a referenced field schema to the field schema whose expression reads it.
    /// </summary>
    public class TGSPCalcFieldSchemaGraph : TGSPCustomGraph
    {
        protected override TGSPCustomVertice CreateVertice(object AKey)
        {
            return new TGSPCalcFieldSchemaVertice(AKey);
        }
    }

    /// <summary>
    /// Vertex of a field schema. RefFieldInfos[i] is the reference that made Edges[i], so both
    /// lists grow together.
    /// </summary>
    public class TGSPCalcFieldSchemaVertice : TGSPCustomVertice
    {
        private List<TGSPRefFieldInfo> FRefFieldInfos = new List<TGSPRefFieldInfo>();

        public List<TGSPRefFieldInfo> RefFieldInfos
        {
            get { return FRefFieldInfos; }
        }

        public TGSPCalcFieldSchemaVertice(object AKey)
            : base(AKey)
        {
        }
    }
}
