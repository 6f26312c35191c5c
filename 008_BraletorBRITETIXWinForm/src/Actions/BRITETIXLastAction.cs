/*
 * Moves the data source cursor to the last record, and stays enabled only while the cursor is not
 * already on the last record.
 */
using System;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXLastAction : BRITETIXDataSourceAction
  {
    public override bool EnableState
    {
      get
      {
        if (DesignMode)
        {
          return true;
        }

        return base.EnableState && (!DataSource.IsLast);
      }
    }

    public BRITETIXLastAction()
    {
      // Caption and tooltip are set per instance from localized resources.
      ToolTipText = Resources.LastAction_Hint;
      Text = Resources.LastAction_Caption;
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);
      DataSource.Last();
    }
  }
}
