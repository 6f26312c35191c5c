/*
 * Cancelable event data carrying the Action that an event concerns; handlers can set Cancel.
 */
using System.ComponentModel;
using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    public class ActionEventArgs : CancelEventArgs
    {
        public Action Action { get; private set; }

        public ActionEventArgs(Action action)
        {
            Action = action;
        }
    }
}
