/*
 * Event data for a single variable lookup during grid expression evaluation. It carries the cell
 * position, the variable node and the record, which are all fixed at construction.
 * GSPDBGridSettingFieldParser raises it with a null record and the first constructor, so
 * VarEvaluators stays null there.
 */
using System;
using System.Collections;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Grids;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    public class BRITETIXGetGridRecordVarValueEventArgs:EventArgs
    {
        public int Row { get; private set; }
        public int Col { get; private set; }
        public IGEPVarNode Node { get; private set; }
        public IGSPRecord Record { get; private set; }
        /// <summary>
        /// Settable after construction, unlike the position, node and record, so a handler can
        /// attach a value to the event.
        /// </summary>
        public object Data { get; set; }
        /// <summary>
        /// Only the second constructor assigns this list; with the first it stays null.
        /// </summary>
        public ArrayList VarEvaluators { get; set; }

        public BRITETIXGetGridRecordVarValueEventArgs(int row, int col, IGEPVarNode node, IGSPRecord record)
        {
            Row = row;
            Col = col;
            Node = node;
            Record = record;
        }

        public BRITETIXGetGridRecordVarValueEventArgs(int row, int col, IGEPVarNode node, IGSPRecord record, ArrayList list)
        {
            Row = row;
            Col = col;
            Node = node;
            Record = record;
            VarEvaluators = list;
        }
    }
}
