/*
 * Repaints one grid cell whenever an expression evaluator reports a refreshed value. The
 * constructor hooks the trigger to the evaluator, and OnEvaluatorRefreshValue invalidates the cell
 * at the owning row's current Row and the given column. The trigger owns the evaluator: Dispose
 * disposes it, and GSPDBGridRow.ClearTriggers is what calls Dispose.
 */
using System;
using Braletor.BRITETIX.Core;
using Braletor.Common;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class BRITETIXCellMacroTrigger : IGSPEvaluatorRefreshValueEvent, IDisposable
    {
        public BRITETIXCellMacroTrigger(GSPDBGridRow AOwner, GSPDBGridCol AGridCol,
            IGSPExprEvaluator AEvaluator)
        {
            _Owner = AOwner;
            _GridCol = AGridCol;
            _ExprEvaluator = AEvaluator;

            AEvaluator.AttathRefreshValueEvent(this, false);
        }

        public void Dispose()
        {
            // The evaluator itself is disposed, not just unhooked, and the null check makes a
            // second Dispose do nothing.
            if (_ExprEvaluator != null)
                GrandSysUtils.DisposeObject(_ExprEvaluator, true);
            _ExprEvaluator = null;
        }

        private GSPDBGridRow _Owner;
        private GSPDBGridCol _GridCol;
        private IGSPExprEvaluator _ExprEvaluator;

        public GSPDBGrid Grid { get { return _Owner.Grid; } }

        public void OnEvaluatorRefreshValue(IGSPExprEvaluator AEvaluator)
        {
            // Each guard returns before touching a part of the grid that is missing or torn down,
            // and NativeGrid is null-checked before its handle is read.
            if (Grid == null || Grid.IsDisposed || Grid.IsHandleCreated == false)
                return;

            if (Grid.NativeGrid == null)  // 比如：没为grid设datasource时，会发生异常
                return;

            if (!Grid.NativeGrid.HandleAllocated)
                return;

            if (Grid.NeedRebuild)
                return;
            // Row is read from the owner at call time, so a row renumbered by
            // GSPDBGridRows.Rebuild is repainted at its current position.
            Grid.InvalidateCell(_GridCol.Col, _Owner.Row);
        }
    }
}
