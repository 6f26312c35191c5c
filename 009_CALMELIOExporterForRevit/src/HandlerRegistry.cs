/*
 * Each of the nine registration classes pairs one element-specific handler type with a
 * GeoPool.ElementTypeEnum key, and registration happens inside its constructor. The constructor
 * creates the handler, tags it with the key, records both in the partial class's _registry and
 * _argType fields, and adds the handler to the shared HandlerRegistry.Instance under that key. So
 * these objects register their handlers in the order they are built. A rejected registration shows
 * a desktop warning box, and any exception is written to debug output and FileLog instead of
 * reaching the caller.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

using GeoPool;
using CALMELIOExporterUtil;
using CALMELIOExporterForRevit;

#region HandlerRegistry
/// <summary>
/// 垫层Export Class Regisiter
/// </summary>
public partial class CushionLayerHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a new 垫层ElementTypeHandler under argType. The key passed in decides which element
    /// type this handler serves; the handler class itself is fixed by this class.
    /// </summary>
    public CushionLayerHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            垫层ElementTypeHandler handler = new 垫层ElementTypeHandler();
            // _registry and handler refer to the same object, so setting ElementType on the next
            // line also changes the instance stored here and the one registered below.
            _registry = handler;
            // The handler is tagged before RegisterHandler runs, so the registry never receives a
            // handler whose ElementType differs from its key.
            handler.ElementType = argType;

            _argType = argType;

            // The code treats a false result as a repeated registration of argType. The handler is
            // still kept in _registry either way.
            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                // The enum value is formatted by name into the text, giving "Repeated registration
                // Handler:" followed by that name. Show blocks this constructor until OK is
                // pressed. DefaultDesktopOnly displays the box on the active desktop even when no
                // window owns it.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            // The exception stops here, so the caller still gets a constructed object. If
            // RegisterHandler threw, _registry and _argType are already set even though nothing
            // was registered.
            Debug.WriteLine(exMsg.Message);
            // The log line is the exception message, a comma, then the enum name, so failing keys
            // can be picked out of FileLog.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 楼梯井Export Class Regisiter
/// </summary>
public partial class StairWellHandlerRegistration : IDisposable
{
    /// <summary>
    /// Same sequence as the other registrations, but the handler created is a
    /// 楼梯井ElementTypeHandler. Two registrations given the same argType would reach the warning
    /// branch on the second one if the registry rejects duplicates.
    /// </summary>
    public StairWellHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            楼梯井ElementTypeHandler handler = new 楼梯井ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            // Registration comes last, after both fields are set, so a throw from the handler
            // constructor leaves _registry null and nothing registered.
            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 地沟Export Class Regisiter
/// </summary>
public partial class TrenchHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 地沟ElementTypeHandler under argType, with the same tag, store and register order
    /// as the classes above.
    /// </summary>
    public TrenchHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            地沟ElementTypeHandler handler = new 地沟ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            // Only the false return is reported here; exceptions go to the catch below rather than
            // to this warning.
            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 集水坑Export Class Regisiter
/// </summary>
public partial class SumpPitHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 集水坑ElementTypeHandler under argType. No value is returned, so callers cannot see
    /// from this constructor whether registration succeeded.
    /// </summary>
    public SumpPitHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            集水坑ElementTypeHandler handler = new 集水坑ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            // A repeated key does not replace the handler already in the registry; the constructor
            // only warns.
            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 柱墩Export Class Regisiter
/// </summary>
public partial class ColumnPedestalHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 柱墩ElementTypeHandler under argType, following the same steps and the same
    /// reporting of failures.
    /// </summary>
    public ColumnPedestalHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            柱墩ElementTypeHandler handler = new 柱墩ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            // Debug.WriteLine only shows in an attached debugger or listener; FileLog on the next
            // line is the persistent record.
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 壁龛Export Class Regisiter
/// </summary>
public partial class NicheHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 壁龛ElementTypeHandler under argType. The handler is created fresh on every
    /// construction, so each instance of this class owns a distinct handler object.
    /// </summary>
    public NicheHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            壁龛ElementTypeHandler handler = new 壁龛ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 带形洞Export Class Regisiter
/// </summary>
public partial class StripOpeningHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 带形洞ElementTypeHandler under argType with the same construction order.
    /// </summary>
    public StripOpeningHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            带形洞ElementTypeHandler handler = new 带形洞ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            // The argType recorded in _argType is the same key used here, so both fields describe
            // this registration.
            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 墙垛Export Class Regisiter
/// </summary>
public partial class WallPierHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 墙垛ElementTypeHandler under argType. The warning box and the exception logging
    /// behave as in the classes above.
    /// </summary>
    public WallPierHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            墙垛ElementTypeHandler handler = new 墙垛ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion

#region HandlerRegistry
/// <summary>
/// 楼地面Export Class Regisiter
/// </summary>
public partial class FloorFinishHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a 楼地面ElementTypeHandler under argType. As with every class here, a modal warning
    /// during construction pauses whatever code is creating the registrations until the user
    /// dismisses it.
    /// </summary>
    public FloorFinishHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            楼地面ElementTypeHandler handler = new 楼地面ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;

            _argType = argType;

            bool result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);

            if (!result)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType),
                    "Warning",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk,
                    MessageBoxDefaultButton.Button1,
                    MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception exMsg)
        {
            Debug.WriteLine(exMsg.Message);
            // The message and key are logged together, matching the format used by the other eight
            // registration classes.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", exMsg.Message, argType));
        }
    }

}
#endregion
