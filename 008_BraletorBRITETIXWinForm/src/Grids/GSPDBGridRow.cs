/*
 * Represents one displayed grid row: its Row number in the grid, which GSPDBGridRows.Rebuild can
 * reassign, and the macro triggers that repaint its cells. ClearTriggers disposes each trigger,
 * which also disposes its evaluator, then empties the list.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridRow
    {
        public GSPDBGridRow(GSPDBGridRows AOwner, int ARow)
        {
            _Owner = AOwner;
            _Row = ARow;
            _CellTriggers = new List<BRITETIXCellMacroTrigger>();
        }

        private GSPDBGridRows _Owner;

        public GSPDBGrid Grid { get { return _Owner.Grid; } }

        private int _Row;
        public int Row { get { return _Row; } set { _Row = value; } }
        private IList<BRITETIXCellMacroTrigger> _CellTriggers;

        public void AddCellTrigger(BRITETIXCellMacroTrigger ATrigger)
        {
            _CellTriggers.Add(ATrigger);
        }

        public void ClearTriggers()
        {
            for (int i = 0; i < _CellTriggers.Count; i++)
            {
                _CellTriggers[i].Dispose();
            }
            _CellTriggers.Clear();
        }
    }
}
