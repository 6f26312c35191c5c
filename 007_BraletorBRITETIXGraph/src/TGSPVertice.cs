/*
 * Concrete vertex adding nothing to TGSPCustomVertice's behaviour.
 */
namespace Braletor.BRITETIX.Graph
{
    public class TGSPVertice : TGSPCustomVertice
    {
        public TGSPVertice(object key)
            : base(key)
        {
        }
    }
}
