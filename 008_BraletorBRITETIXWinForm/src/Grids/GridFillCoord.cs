/*
 * Pairs one source cell coordinate with the list of destination coordinates it fills; the list
 * starts empty and only its contents can change.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GridFillCoord
    {
        public GridFillCoord()
        {
            DstCoords = new List<TGridCoord>();
        }

        public TGridCoord SrcCoord;
        public IList<TGridCoord> DstCoords { get; private set; }
    }
}
