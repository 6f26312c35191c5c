/*
 * Holds the grid's column list and its trigger registry. Rebuild resizes the list to the grid's
 * ColCount and renumbers the columns. RegisterColTrigger then disposes all existing triggers and
 * builds fresh ones. For each visible column it adds a field trigger for every variable bound to a
 * table field, plus one per foreign-key field. It also adds one visibility trigger per distinct
 * visible condition. Triggers are released through ClearCellTriggers, or through SetLength when it
 * resizes.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids.Settings;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class GSPDBGridCols : CollectionBase<GSPDBGridCol>
    {
        public GSPDBGridCols(GSPDBGrid AOwner)
        {
            _Owner = AOwner;
            _ColVisibleTriggers = new List<BRITETIXColVisibleTrigger>();
        }

        public GSPDBGrid Grid { get { return _Owner; } }

        public void BuildIndex()
        {
            // Col equals the list position, so this must rerun after any resize.
            for (int i = 0; i < this.Count; i++)
            {
                this[i].Col = i;
            }
        }

        public void ClearCellTriggers()
        {
            for (int i = 0; i < this.Count; i++)
            {
                this[i].ClearTriggers();
            }
            for (int i = 0; i < _ColVisibleTriggers.Count; i++)
            {
                _ColVisibleTriggers[i].Dispose();
            }
            _ColVisibleTriggers.Clear();
        }

        public void Rebuild()
        {
            SetLength(_Owner.ColCount);
            BuildIndex();
        }

        private void SetLength(int ALength)
        {
            // A zero or negative length disposes every column's triggers before emptying the list.
            if (ALength <= 0)
            {
                for (int i = 0; i < this.Count; i++)
                    this[i].ClearTriggers();
                this.Clear();
                return;
            }

            int oldLen = this.Count;
            // Shrinking removes columns from the end and disposes their triggers, then clears the
            // survivors; for example, going from 5 to 3 removes indexes 4 and 3 and clears 0
            // through 2.
            if (ALength < oldLen)
            {
                for (int i = oldLen - 1; i >= ALength; i--)
                {
                    this[i].ClearTriggers();
                    this.RemoveAt(i);
                }
                for (int i = 0; i < ALength; i++)
                {
                    this[i].ClearTriggers();
                }
                return;
            }

            // Growing appends ALength minus oldLen fresh columns, which have no triggers yet, then
            // clears the old ones, so after any SetLength every column is trigger-free.
            for (int i = 0; i < ALength - oldLen; i++)
            {
                this.Add(new GSPDBGridCol(this));
            }

            for (int i = 0; i < oldLen; i++)
            {
                this[i].ClearTriggers();
            }
        }

        private void DoRegisterField(GSPDBGridCol AGridCol, int AViewIndex, IGSPVarInfo AVarInfo)
        {
            int FldIndex;

            FldIndex = AVarInfo.FieldIndex;
            // The first trigger watches the variable's own field. ARefMasterField is true whenever
            // the variable has any foreign key, so that trigger repaints every row of the view
            // rather than only the record's rows.
            AGridCol.AddCellTrigger(new BRITETIXCellFieldTrigger(AGridCol, AViewIndex, AVarInfo.TableSchema.FieldSchemas[FldIndex],
                AVarInfo.ForeignKeyCount != 0));

            // Adds one more trigger per non-null foreign key, watching the field at that key's
            // Index within the key's table schema.
            for (int i = 0; i < AVarInfo.ForeignKeyCount; i++)
                if (AVarInfo.GetForeignKeys(i) != null)
                    AGridCol.AddCellTrigger(
                        new BRITETIXCellFieldTrigger(AGridCol, AViewIndex,
                        AVarInfo.GetForeignKeys(i).TableSchema.FieldSchemas[AVarInfo.GetForeignKeys(i).Index], AVarInfo.ForeignKeyCount != 0));
        }

        public void RegisterColTrigger()
        {
            // Clearing first keeps repeated calls from stacking duplicate triggers.
            ClearCellTriggers();
            GSPDBFieldSetting FielSet;
            GSPDBColSetting ColSet = null;

            for (int i = 0; i < Grid.GridSetting.TableSettings.Count; i++)
            {
                for (int j = 0; j < Grid.GridSetting.TableSettings[i].FieldSettings.Count; j++)
                {
                    // ColSettings is indexed by the field-setting index j, and the table index i
                    // is passed as the view index, so column settings, field settings and view
                    // nodes are treated as index-aligned.
                    if (Grid.GridSetting.ColSettings[j].Visible)
                    {
                        // GetColIndex returns -1 when the setting has no grid column, and that
                        // setting is skipped.
                        int ColIndex = Grid.GetColIndex(j);
                        if (ColIndex == -1)
                            continue;

                        FielSet = Grid.GridSetting.TableSettings[i].FieldSettings[j];
                        for (int k = 0; k < FielSet.VarCount; k++)
                        {
                            // Variables with FieldIndex -1 are not bound to a table field;
                            // GSPDBGridRows covers those with per-row macro triggers.
                            if (FielSet.VarInfos[k].FieldIndex != -1)
                            {
                                DoRegisterField(this[ColIndex], i, FielSet.VarInfos[k]);
                            }
                        }
                    }
                }
            }

            for (int i = 0; i < Grid.GridSetting.ColSettings.Count; i++)
            {
                ColSet = Grid.GridSetting.ColSettings[i];
                if (string.IsNullOrEmpty(ColSet.VisibleCondition))
                    continue;

                bool AddNew = false;
                // Looks for an existing trigger with the same trimmed, case-sensitive condition;
                // for example, "A>1" and " A>1 " share one. AddNew is set when an existing trigger
                // took the setting, and only when it stays false is a new trigger created.
                for (int j = 0; j < _ColVisibleTriggers.Count; j++)
                {
                    if (string.Compare(_ColVisibleTriggers[j].VisibleCondition,
                         ColSet.VisibleCondition.Trim(), false) == 0)
                    {
                        _ColVisibleTriggers[j].AddColSetting(ColSet);
                        AddNew = true;
                        break;
                    }
                }
                if (!AddNew)
                    _ColVisibleTriggers.Add(new BRITETIXColVisibleTrigger(_Owner, ColSet));
            }

        }

        private GSPDBGrid _Owner;
        private IList<BRITETIXColVisibleTrigger> _ColVisibleTriggers;
    }
}
