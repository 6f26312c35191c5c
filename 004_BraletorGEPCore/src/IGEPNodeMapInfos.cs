/*
 * Declares a contract that pairs nodes with int offsets and looks them up.
 */
namespace Braletor.GEP.Core
{
    public interface IGEPNodeMapInfos
    {
        void Add(IGEPNode ANode, int AOffset);

        void Clear();

        int Offset(IGEPNode ANode);
    }
}
