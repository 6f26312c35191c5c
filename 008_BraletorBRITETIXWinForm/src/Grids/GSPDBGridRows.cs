/*
 * Tracks the displayed grid rows and the expression triggers registered on them. SearchRow and
 * Rebuild assume both the entries and the incoming row list are in ascending Row order. Rebuild
 * merges the new list into the entries: matching rows are kept, others are renumbered or inserted,
 * and extra entries are dropped. New and renumbered rows are re-registered through
 * RegisterRowTrigger. That method maps the row to a row node and registers evaluators for header,
 * total or unbound record variables. FindRows maps a record back to grid rows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.BRITETIX.GQL;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridRows : ArrayList
    {
        public GSPDBGridRows(GSPDBGrid AOwner)
            : base()
        {
            _Owner = AOwner;
        }

        /// <summary>
        /// The new modifier hides ArrayList.Clear instead of overriding it, so a call made through
        /// an ArrayList reference skips the trigger disposal.
        /// </summary>
        public new void Clear()
        {
            for (int i = 0; i < this.Count; i++)
                this[i].ClearTriggers();
            base.Clear();
        }

        /// <summary>
        /// The read-only indexer casts with as, so an item that is not a GSPDBGridRow reads as
        /// null.
        /// </summary>
        public new GSPDBGridRow this[int AIndex] { get { return base[AIndex] as GSPDBGridRow; } }


        public IList<int> FindRows(IGSPRecord ARecord)
        {
            // A null record yields null rather than an empty list.
            if (ARecord == null)
                return null;

            IList<int> Result = new List<int>();
            int Offset = Grid.DataRowOffset;
            int RowNodeCount = Grid.GridDataSource.RowNodes.Count;

            int oRow;
            for (int i = 0; i < this.Count; i++)
            {
                oRow = this[i].Row;
                // The Row minus DataRowOffset indexes RowNodes, rows outside that range are
                // skipped, and == compares record references.
                if ((oRow - Offset >= 0) &&
                    (oRow - Offset < RowNodeCount) &&
                ((Grid.GridDataSource.RowNodes[oRow - Offset].RecordIntf == ARecord)))
                    Result.Add(oRow);
            }
            return Result;
        }

        /// <summary>
        /// Scans from AFromIndex. A match returns true with AIndex at the match. Hitting a larger
        /// Row first returns false with AIndex one before it, but only when that is past
        /// AFromIndex; otherwise AIndex stays -1. For example, with rows [2,5,9], searching 7 from
        /// 0 stops at 9 and gives AIndex 1, while searching 1 gives -1.
        /// </summary>
        public bool SearchRow(int ARow, out int AIndex, int AFromIndex)
        {
            AIndex = -1;
            if (AFromIndex >= this.Count)
                return false;
            for (int i = AFromIndex; i < this.Count; i++)
            {
                if (this[i].Row == ARow)
                {
                    AIndex = i;
                    return true;
                }
                else if (this[i].Row > ARow)
                {
                    if (i > AFromIndex)
                        AIndex = i - 1;
                    break;
                }
            }
            return false;
        }

        public void Rebuild(IList<int> ARows)
        {
            int i = 0;
            int SIndex;
            int DelCount;
            GSPDBGridRow ARow;
            for (; i < ARows.Count; i++)
            {
                // On a match at SIndex, the stale entries from i to SIndex-1 are disposed and
                // removed so the match lands at position i with its triggers kept. For example,
                // [2,5,9] rebuilt to [3,9] first renumbers 2 to 3, then removes 5 here when 9 is
                // found.
                if (SearchRow(ARows[i], out SIndex, i))
                {
                    for (int j = SIndex - 1; j >= i; j--)
                    {
                        this[j].ClearTriggers();
                        this.RemoveAt(j);
                    }
                    continue;
                }

                // A false search leaves SIndex either at -1 or at or after i. At or after i, the
                // entry at i holds a smaller row absent from the new list, so it is reused by
                // renumbering.
                if (i <= SIndex)
                {
                    this[i].Row = ARows[i];
                    RegisterRowTrigger(this[i]);
                    continue;
                }

                // With SIndex -1, a fresh row is inserted at i. For example, [5] rebuilt to [3]
                // inserts 3 in front and the trailing loop then drops 5.
                ARow = new GSPDBGridRow(this, ARows[i]);
                RegisterRowTrigger(ARow);
                if (i >= this.Count)
                    this.Add(ARow);
                else
                    this.Insert(i, ARow);
            }
            // Entries beyond the new list's length are disposed and removed from the end.
            DelCount = this.Count - 1;
            for (int j = DelCount; j >= ARows.Count; j--)
            {
                this[j].ClearTriggers();
                this.RemoveAt(j);
            }
        }

        public GSPDBGrid Grid { get { return _Owner; } }

        /// <summary>
        /// The evaluator returned by RegisterExpr becomes owned by the trigger, and exceptions from
        /// it propagate to the caller.
        /// </summary>
        public void RegisterRowTrigger_DoRegisterMacro(IGSPRecord ARecord, GSPDBGridRow AGridRow, GSPDBGridCol AGridCol, string AVarCode)
        {
            AGridRow.AddCellTrigger(new BRITETIXCellMacroTrigger(AGridRow, AGridCol,
                ARecord.RegisterExpr(AVarCode)));
        }

        public void RegisterRowTrigger_DoRegisterExpandRowMacro(IGSPTable ATable, GSPDBGridRow AGridRow, GSPDBGridCol AGridCol, string AVarCode)
        {
            // Any exception while registering is swallowed, and that variable then has no trigger.
            try
            {
                AGridRow.AddCellTrigger(new BRITETIXCellMacroTrigger(AGridRow,
                    AGridCol, ATable.RegisterExpr(AVarCode)));
            }
            catch
            {
            }
        }

        private void RegisterRowTrigger(GSPDBGridRow AGridRow)
        {
            int ViewIndex;
            GSPDBGridCol AGridCol;
            GSPDBGridRowNode ARowNode;
            GSPDBFieldSetting FieldSet;
            // Old triggers are cleared first, so rows above DataRowOffset or past the last row
            // node end with none.
            AGridRow.ClearTriggers();
            if (AGridRow.Row < Grid.DataRowOffset)
                return;
            if ((AGridRow.Row - Grid.DataRowOffset < 0) ||
                (AGridRow.Row - Grid.DataRowOffset >= Grid.GridDataSource.RowNodes.Count))
                return;

            ARowNode = Grid.GridDataSource.RowNodes[AGridRow.Row - Grid.DataRowOffset];
            // The view's position in ViewNodes selects the table setting, matching the view index
            // used by field triggers.
            ViewIndex = Grid.GridDataSource.ViewNodes.IndexOf(ARowNode.ViewNode);
            for (int i = 0; i < Grid.GridSetting.ColSettings.Count; i++)
            {
                if (!Grid.GridSetting.ColSettings[i].Visible)
                    continue;
                int ColIndex = Grid.GetColIndex(i);
                if (ColIndex == -1)
                    continue;

                // For a header row, ExpandRowIndex picks the header row setting, and its variables
                // are registered on the row node's view table.
                if (ARowNode.NodeType == GSPDBGridRowType.grtHeader)
                {
                    GSPDBHeaderRowFieldSetting HeaderRowFieldSet =
                        Grid.GridSetting.TableSettings[ViewIndex].HeaderRows[ARowNode.ExpandRowIndex][i];

                    for (int j = 0; j < HeaderRowFieldSet.VarCount; j++)
                    {
                        RegisterRowTrigger_DoRegisterExpandRowMacro(
                            ARowNode.ViewNode.ViewIntf.Table,
                            AGridRow,
                            Grid.GridCols[ColIndex],
                            HeaderRowFieldSet.VarCodes[j]);
                    }
                    continue;
                }

                // For a total row, the variables are registered on the table of the view found by
                // ViewIndex.
                if (ARowNode.NodeType == GSPDBGridRowType.grtTotal)
                {
                    GSPDBTotalRowFieldSetting TotalRowFieldSet =
                        Grid.GridSetting.TableSettings[ViewIndex].TotalRows[ARowNode.ExpandRowIndex][i];

                    for (int j = 0; j < TotalRowFieldSet.VarCount; j++)
                    {
                        RegisterRowTrigger_DoRegisterExpandRowMacro(
                            Grid.GridDataSource.ViewNodes[ViewIndex].ViewIntf.Table,
                            AGridRow,
                            Grid.GridCols[ColIndex],
                            TotalRowFieldSet.VarCodes[j]);
                    }
                    continue;
                }

                FieldSet = Grid.GridSetting.TableSettings[ViewIndex].FieldSettings[i];
                for (int j = 0; j < FieldSet.VarCount; j++)
                {
                    // Only variables not bound to a table field get macro triggers here,
                    // registered on the row node's record; bound ones are watched by the column
                    // field triggers.
                    if (FieldSet.VarInfos[j].FieldIndex == -1)
                        RegisterRowTrigger_DoRegisterMacro(ARowNode.RecordIntf, AGridRow, Grid.GridCols[ColIndex], FieldSet.VarCodes[j]);
                }
            }
        }

        private GSPDBGrid _Owner;

        /// <summary>
        /// Unlike Clear, this disposes triggers but keeps the row entries.
        /// </summary>
        public void ClearCellTriggers()
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].ClearTriggers();
            }
        }
    }
}
