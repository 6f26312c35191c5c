/*
 * Redoes through the inherited CommandLogger: executing calls Redo, and each update pass enables
 * the action only when a logger is set and reports CanRedo.
 */
using System;
using System.Drawing.Design;


namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXRedoAction : BRITETIXCommandLoggerAction
  {
    public BRITETIXRedoAction()
      : base()
    {
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);

      if (!DesignMode && (CommandLogger != null))
      {
        CommandLogger.Redo();
      }
    }

    protected override void OnUpdateTarget(object sender, EventArgs e)
    {
      base.OnUpdateTarget(sender, e);

      // In design mode Enabled is left untouched.
      if (!DesignMode)
      {
        Enabled = (CommandLogger != null) && CommandLogger.CanRedo;
      }
    }
  }
}
