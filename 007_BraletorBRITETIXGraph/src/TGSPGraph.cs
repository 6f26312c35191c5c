/*
 * Concrete graph whose CreateVertice builds plain TGSPVertice objects.
 */
namespace Braletor.BRITETIX.Graph
{
    public class TGSPGraph : TGSPCustomGraph
    {
        protected override TGSPCustomVertice CreateVertice(object key)
        {
            return new TGSPVertice(key);
        }
    }
}
