/*
 * Represents one grid column: it holds its index, assigned by GSPDBGridCols.BuildIndex, and owns
 * the field triggers that repaint its cells. ClearTriggers disposes every trigger and empties the
 * list, and it runs before the column is re-registered or removed.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridCol
    {
        public GSPDBGridCol(GSPDBGridCols AOwner)
        {
            _Owner = AOwner;
            _CellTriggers = new List<BRITETIXCellFieldTrigger>();
        }
        private GSPDBGridCols _Owner;

        private int _Col;
        public int Col { get { return _Col; } set { _Col = value; } }

        public GSPDBGrid Grid { get { return _Owner.Grid; } }

        public void ClearTriggers()
        {
            for (int i = 0; i < _CellTriggers.Count; i++)
            {
                _CellTriggers[i].Dispose();
            }
            _CellTriggers.Clear();
        }
        private IList<BRITETIXCellFieldTrigger> _CellTriggers;

        public void AddCellTrigger(BRITETIXCellFieldTrigger ATrigger)
        {
            _CellTriggers.Add(ATrigger);
        }
    }
}
