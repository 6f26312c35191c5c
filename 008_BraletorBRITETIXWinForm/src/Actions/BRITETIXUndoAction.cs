/*
 * Undoes through the inherited CommandLogger: executing calls Undo, and each update pass enables
 * the action only when a logger is set and reports CanUndo.
 */
using System;
using System.Drawing.Design;


namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXUndoAction : BRITETIXCommandLoggerAction
  {
    public BRITETIXUndoAction()
      : base()
    {
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);

      if (!DesignMode && (CommandLogger != null))
      {
        CommandLogger.Undo();
      }
    }

    protected override void OnUpdateTarget(object sender, EventArgs e)
    {
      base.OnUpdateTarget(sender, e);

      // In design mode Enabled is left untouched.
      if (!DesignMode)
      {
        Enabled = (CommandLogger != null) && CommandLogger.CanUndo;
      }
    }
  }
}
