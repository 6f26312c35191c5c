/*
 * Advances the data source cursor by one record, and stays enabled only while the cursor is not on
 * the last record.
 */
using System;
using System.Drawing.Design;

using Braletor.BRITETIX.WinForm.Actions.Operators;

namespace Braletor.BRITETIX.WinForm.Actions
{
  [BRITETIXActionAttribute]
  public class BRITETIXNextAction : BRITETIXDataSourceAction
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

    public BRITETIXNextAction()
    {
      // Caption and tooltip are set per instance from localized resources.
      ToolTipText = Resources.NextAction_Hint;
      Text = Resources.NextAction_Caption;
    }

    protected override void OnExecuteTarget(object sender, EventArgs e)
    {
      base.OnExecuteTarget(sender, e);
      DataSource.Next();
    }
  }
}
