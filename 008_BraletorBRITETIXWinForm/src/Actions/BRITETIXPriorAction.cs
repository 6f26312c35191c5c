/*
 * Moves the data source cursor back by one record, and stays enabled only while the cursor is not
 * on the first record.
 */
using System;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXPriorAction : BRITETIXDataSourceAction
  {
    public override bool EnableState
    {
      get
      {
        if (DesignMode)
        {
          return true;
        }

        return base.EnableState && (!DataSource.IsFirst);
      }
    }

    public BRITETIXPriorAction()
    {
      // Caption and tooltip are set per instance from localized resources.
      ToolTipText = Resources.PriorAction_Hint;
      Text = Resources.PriorAction_Caption;
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);
      DataSource.Prior();
    }
  }
}
