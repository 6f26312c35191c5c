/*
 * Keeps column visibility in step with a visible-condition expression. One trigger exists per
 * distinct trimmed condition text: the first column setting drives evaluation, and settings
 * sharing the text join through AddColSetting. When the parser raises RefreshValue, DoRefreshValue
 * re-evaluates the condition and stores the Boolean on the first setting. Only if that value
 * changed does it copy the value to the other settings and post message 3026 to the grid. Dispose
 * releases the parser.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.WinForm.Grids.Settings;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.WinForm.Grids
{
    public class BRITETIXColVisibleTrigger : IDisposable
    {
        private GSPDBGrid _Owner;
        private string _VisibleCondition;
        private GSPDBColSetting _ColSetting;
        private GSPDBGridSettingParser _Parser;
        private int _Col = -1;
        /// <summary>
        /// Grid column indexes, kept parallel to _ColSettings.
        /// </summary>
        private IList<int> _Cols = new List<int>();
        private IList<GSPDBColSetting> _ColSettings = new List<GSPDBColSetting>();

        public BRITETIXColVisibleTrigger(GSPDBGrid AOwner, GSPDBColSetting AColSetting)
        {
            _Owner = AOwner;
            _ColSetting = AColSetting;
            _Col = _Owner.GetColIndex(AColSetting.Index);
            // Trimmed so the text matches the trimmed, case-sensitive comparison in
            // GSPDBGridCols.RegisterColTrigger. That caller skips null or empty conditions before
            // constructing a trigger.
            _VisibleCondition = AColSetting.VisibleCondition.Trim();
            _ColSettings.Add(_ColSetting);
            _Cols.Add(_Col);
            RegisterExpr();
        }

        public void Dispose()
        {
            if (_Parser != null)
                _Parser.Dispose();
            _Parser = null;
        }

        private void RegisterExpr()
        {
            _Parser = new GSPDBGridSettingParser(_Owner.GridSetting, _VisibleCondition,
                 null);
            _Parser.RefreshValue += new RefreshValueEventHandler(DoRefreshValue);
        }

        public void DoRefreshValue(object sender, RefreshValueEventArgs e)
        {
            // The old value is captured before evaluation so the change test below can skip work
            // when visibility is unchanged.
            bool OldValue = _ColSetting.Visible;
            _Parser.Parser.Evaluate((IGEPQueryVarDataTypeEvent)null, null, (IGEPNodeMapInfos)null);
            _ColSetting.Visible = _Parser.Parser.Result.AsBoolean;
            if (OldValue != _ColSetting.Visible)
            {
                // Starts at 1 because index 0 is _ColSetting itself, which was already set.
                for (int i = 1; i < _ColSettings.Count; i++)
                    _ColSettings[i].Visible = _ColSetting.Visible;
                // The message is posted to the grid's queue rather than handled before this method
                // returns.
                GSPDBCustomGrid.PostMessage(_Owner.Handle, 3026, IntPtr.Zero, IntPtr.Zero);
            }
        }

        public string VisibleCondition { get { return _VisibleCondition; } }

        internal void AddColSetting(GSPDBColSetting oColSetting)
        {
            _ColSettings.Add(oColSetting);
            _Cols.Add(_Owner.GetColIndex(oColSetting.Index));
        }
    }
}
