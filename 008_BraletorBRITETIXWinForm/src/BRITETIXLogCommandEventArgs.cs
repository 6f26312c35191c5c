/*
 * Event argument types for logging a field edit and for queries about a record at a node index
 * (image indexes, children, rebuild), plus an exception that carries the component it concerns.
 */
using System;
using System.ComponentModel;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// Carries the command together with the field's value before and after; every member is fixed
    /// at construction.
    /// </summary>
    public class BRITETIXLogCommandEventArgs : EventArgs
    {
        public string OldValue { get; private set; }
        public string NewValue { get; private set; }
        public Core.IGSPField Field { get; private set; }
        public Core.IGSPCommand Command { get; private set; }

        public BRITETIXLogCommandEventArgs(Core.IGSPCommand cmd, Core.IGSPField field, string oldValue, string newValue)
        {
            Command = cmd;
            Field = field;
            OldValue = oldValue;
            NewValue = newValue;
        }
    }

    /// <summary>
    /// Handlers answer by setting ImageIndex and SelectedIndex; the two-argument constructor leaves
    /// both at 0, the other seeds them with defaults a handler may keep.
    /// </summary>
    public class BRITETIXQueryImageIndexEventArgs : EventArgs
    {
        public Core.IGSPRecord Record { get; private set; }
        public int NodeIndex { get; private set; }

        public int ImageIndex { get; set; }
        public int SelectedIndex { get; set; }

        public BRITETIXQueryImageIndexEventArgs(Core.IGSPRecord record, int nodeIndex)
        {
            Record = record;
            NodeIndex = nodeIndex;
        }

        public BRITETIXQueryImageIndexEventArgs(Core.IGSPRecord record, int nodeIndex, int defaultImageIndex, int defaultSelectedIndex)
        {
            Record = record;
            NodeIndex = nodeIndex;
            ImageIndex = defaultImageIndex;
            SelectedIndex = defaultSelectedIndex;
        }
    }

    /// <summary>
    /// HasChildren is the handler's answer and starts false unless a default is passed.
    /// </summary>
    public class BRITETIXQueryHasChildrenEventArgs : EventArgs
    {
        public Core.IGSPRecord Record { get; private set; }
        public int NodeIndex { get; private set; }

        public bool HasChildren { get; set; }

        public BRITETIXQueryHasChildrenEventArgs(Core.IGSPRecord record, int nodeIndex)
        {
            Record = record;
            NodeIndex = nodeIndex;
        }

        public BRITETIXQueryHasChildrenEventArgs(Core.IGSPRecord record, int nodeIndex, bool defaultHashChildren)
        {
            Record = record;
            NodeIndex = nodeIndex;
            HasChildren = defaultHashChildren;
        }
    }

    /// <summary>
    /// ReBuild is written back by the handler and starts false unless a default is passed.
    /// </summary>
    public class BRITETIXBuildChildEventArgs : EventArgs
    {
        public Core.IGSPRecord Record { get; private set; }
        public int NodeIndex { get; private set; }

        public bool ReBuild { get; set; }

        public BRITETIXBuildChildEventArgs(Core.IGSPRecord record, int nodeIndex)
        {
            Record = record;
            NodeIndex = nodeIndex;
        }

        public BRITETIXBuildChildEventArgs(Core.IGSPRecord record, int nodeIndex, bool defaultReBuild)
        {
            Record = record;
            NodeIndex = nodeIndex;
            ReBuild = defaultReBuild;
        }
    }

    /// <summary>
    /// A BRITETIX exception that also names the component involved. Component may be null.
    /// </summary>
    public class BRITETIXComponentException : Core.BRITETIXException
    {
        public IGSPComponent Component { get; private set; }

        /// <summary>
        /// Both constructors do the same work and differ only in argument order; errorCode defaults
        /// to -1.
        /// </summary>
        public BRITETIXComponentException(IGSPComponent component, string msg, int errorCode = -1)
            : base(msg, errorCode)
        {
            this.Component = component;
        }

        public BRITETIXComponentException(string msg, IGSPComponent component, int errorCode = -1)
            : base(msg, errorCode)
        {
            this.Component = component;
        }

        /// <summary>
        /// Returns only the formatted message, with the component's name when there is one, so the
        /// exception type and stack trace are not included; a null name or message prints as empty.
        /// </summary>
        public override string ToString()
        {
            string errorMsg = null;
            if (Component == null)
            {
                errorMsg = string.Format("GSP组件发生错误:\"{0}\"", this.Message ?? string.Empty);
            }
            else
            {
                errorMsg = string.Format("GSP组件\"{0}\"发生错误:\"{1}\"", Component.Name ?? string.Empty, this.Message ?? string.Empty);
            }
            return errorMsg;
        }
    }
}
