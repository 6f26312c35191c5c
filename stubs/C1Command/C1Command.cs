// Stand-in for ComponentOne C1Command (C1.Win.C1Command), a commercial WinForms menu and toolbar
// library that cannot be had: the command, menu, link and holder types that the action framework
// of Braletor.BRITETIX.WinForm adapts (C1Adapter, ActionList, Action), with only the members it
// calls. A command keeps its state and raises CheckedChanged; it draws nothing.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace C1.Win.C1Command
{
    public class ClickEventArgs : EventArgs { }

    public delegate void ClickEventHandler(object sender, ClickEventArgs e);

    public class CheckedChangedEventArgs : EventArgs { }

    public delegate void CheckedChangedEventHandler(object sender, CheckedChangedEventArgs e);

    public class C1Command : Component
    {
        private bool _checked;

#pragma warning disable 67 // raised by the real menu when the user clicks; this stand-in has no UI
        public event ClickEventHandler Click;
#pragma warning restore 67
        public event CheckedChangedEventHandler CheckedChanged;

        public string Text { get; set; }
        public bool Enabled { get; set; } = true;
        public bool Visible { get; set; } = true;
        public bool CheckAutoToggle { get; set; }
        public Shortcut Shortcut { get; set; }
        public C1ContextMenu C1ContextMenu { get; set; }

        public bool Checked
        {
            get { return _checked; }
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChanged?.Invoke(this, new CheckedChangedEventArgs());
            }
        }
    }

    public class C1CommandLink : Component
    {
        public C1Command Command { get; set; }
    }

    public class C1CommandMenu : C1Command
    {
        public ArrayList CommandLinks { get; } = new ArrayList();
    }

    public class C1ContextMenu : C1CommandMenu { }

    public class C1CommandMdiList : C1Command { }

    public class C1CommandControl : C1Command { }

    public class C1ToolBar : Control
    {
        public ArrayList CommandLinks { get; } = new ArrayList();
    }

    public class C1CommandHolder : Component
    {
        public ArrayList Commands { get; } = new ArrayList();
    }
}
