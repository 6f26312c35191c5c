/*
 * Each constructor here creates one handler of a type named ElementTypeHandler with a prefix, sets
 * its ElementType to the given argType and keeps the handler in _registry and the type in
 * _argType. It then registers the handler with the HandlerRegistry singleton under argType. If the
 * registry returns false, a modal warning naming the type is shown and the registrar is still
 * built with the handler it holds. Any exception raised while creating, tagging or registering is
 * swallowed after it is written to the debug output and to FileLog as "message,type". All classes
 * follow this same sequence; only the handler type created changes.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Diagnostics;
using CALMELIOExporterUtil;
using CALMELIOExporterForRevit;
using GeoPool;


public partial class CanopyElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a 挑檐ElementTypeHandler and registers it under argType. The constructor always
    /// returns normally, whatever happens during registration.
    /// </summary>
    public CanopyElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            挑檐ElementTypeHandler handler = new 挑檐ElementTypeHandler();
            // Storing the handler comes first. A failure in any later step therefore still leaves
            // the registrar referencing a handler that may never have been registered.
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // The same argType is used both to tag the handler and as the registration key, so the
            // two cannot disagree.
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class FloorAreaElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 建筑面积ElementTypeHandler for argType, with warning and logging as in the other
    /// registrars.
    /// </summary>
    public FloorAreaElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            建筑面积ElementTypeHandler handler = new 建筑面积ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                // The text is built from argType. For example, a type value named Floor gives
                // "Repeated registration Handler:Floor"; a value with no defined member name is
                // written as its number.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class CeilingElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a 天井ElementTypeHandler, tags it with argType and registers it. A false result only
    /// produces the warning.
    /// </summary>
    public CeilingElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            天井ElementTypeHandler handler = new 天井ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            // Logged with the type, so a failure can be traced to the registrar that caused it
            // even though no exception leaves the constructor.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class SiteGradingElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 平整场地ElementTypeHandler under the given type.
    /// </summary>
    public SiteGradingElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            平整场地ElementTypeHandler handler = new 平整场地ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // If this call throws, _registry and _argType are already set, so the registrar holds
            // a fully tagged handler that the registry may not hold.
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class ApronElementRegistrar : IDisposable
{
    /// <summary>
    /// Same sequence with a 散水ElementTypeHandler. The warning box blocks until it is closed.
    /// </summary>
    public ApronElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            散水ElementTypeHandler handler = new 散水ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class StepElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates and registers a 台阶ElementTypeHandler under argType.
    /// </summary>
    public StepElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            台阶ElementTypeHandler handler = new 台阶ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class BalconyElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 阳台ElementTypeHandler. Construction continues after a rejected registration.
    /// </summary>
    public BalconyElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            阳台ElementTypeHandler handler = new 阳台ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Only the exception message is written; the stack trace and inner exceptions are not
            // recorded here.
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class RoofElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a 屋面ElementTypeHandler, sets its ElementType and registers it under that same type.
    /// </summary>
    public RoofElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            屋面ElementTypeHandler handler = new 屋面ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class SiteComponentElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 场地构件ElementTypeHandler for argType, with the same failure handling as above.
    /// </summary>
    public SiteComponentElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            场地构件ElementTypeHandler handler = new 场地构件ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class ConstructionMachineryElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a 施工机械ElementTypeHandler and registers it. Errors are reported only through the log,
    /// not to the caller.
    /// </summary>
    public ConstructionMachineryElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            施工机械ElementTypeHandler handler = new 施工机械ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class MaterialYardElementRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 材料和构件堆场ElementTypeHandler under argType. A false return shows the warning but
    /// keeps the handler on the registrar.
    /// </summary>
    public MaterialYardElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            材料和构件堆场ElementTypeHandler handler = new 材料和构件堆场ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class TerrainElementRegistrar : IDisposable
{
    /// <summary>
    /// Creates a 地形ElementTypeHandler, tags it with argType and registers it. A rejection shows the
    /// warning, and any exception is logged instead of being thrown.
    /// </summary>
    public TerrainElementRegistrar(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            地形ElementTypeHandler handler = new 地形ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            bool success = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine(ex.Message);
            // The file log entry follows the "message,type" format used by every registrar here,
            // so all failures share one line shape.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
