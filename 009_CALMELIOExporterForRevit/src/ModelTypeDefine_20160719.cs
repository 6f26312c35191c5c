/*
 * Creates one element-type handler per holder and publishes it under an ElementTypeEnum key in the
 * shared HandlerRegistry.Instance as soon as the holder is constructed. Every constructor follows
 * the same order: create the concrete handler, keep it in _registry, set the handler's ElementType
 * to argType, remember argType in _argType, then pass that same instance to RegisterHandler. A
 * false return from RegisterHandler only raises a modal warning that names argType, and the
 * constructor still completes. Any exception thrown in those steps is caught and written to the
 * debug output and to FileLog as "message,argType", and is never rethrown to the caller.
 */
using Autodesk.Revit.DB;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using System;
using System.Diagnostics;
using System.Windows.Forms;

#region 建筑专业
public partial class BuildingAreaHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds the handler and registers it under argType. The caller is never told whether this
    /// worked: a rejected registration only shows a dialog, and an exception only reaches the logs.
    /// The holder keeps whatever fields were assigned before a failure.
    /// </summary>
    public BuildingAreaHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            // If this handler's constructor throws, neither _registry nor _argType is assigned by
            // this call, and control goes straight to the catch block.
            建筑面积ElementTypeHandler handler = new 建筑面积ElementTypeHandler();
            // Stored before the tagging and registration steps, so the holder still references the
            // handler if a later step throws or the registry rejects it.
            this._registry = handler;
            // Tagging comes before registration so that the registry receives a handler whose
            // ElementType already equals the key it is filed under.
            handler.ElementType = argType;
            _argType = argType;
            // this._registry is the same object as handler here. The false branch is the only sign
            // of a rejected registration, and it does not undo the field assignments above.
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                // MessageBox.Show is modal and blocks this thread until OK is pressed.
                // DefaultDesktopOnly shows the box on the active desktop without an owner window.
                // string.Format prints an enum member by its name, or by its number when the value
                // is not a defined member.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // Only the exception message is written here; the stack trace and exception type are
            // dropped.
            Debug.WriteLine(ex.Message);
            // The log line joins the message and the key with a comma, so a failure for key value
            // V is logged as "<message>,V".
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class AtriumHandlerHolder : IDisposable
{
    /// <summary>
    /// Same sequence, using 天井ElementTypeHandler. Each holder gets its own new handler, so two
    /// holders built with one argType hold two distinct handler objects, and the registry's answer
    /// to the second RegisterHandler call decides which one it keeps.
    /// </summary>
    public AtriumHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            // Created inside the try, so a throwing handler constructor is logged rather than
            // passed on to whatever code constructs this holder.
            天井ElementTypeHandler handler = new 天井ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class SiteGradingHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a new 平整场地ElementTypeHandler under argType. Building this holder changes the
    /// shared HandlerRegistry.Instance, so the moment it is created is the moment the handler
    /// becomes available there.
    /// </summary>
    public SiteGradingHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            平整场地ElementTypeHandler handler = new 平整场地ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // A false result leaves this holder pointing at a handler the registry did not accept;
            // nothing here retries or clears _registry.
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class ApronHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Wraps a 散水ElementTypeHandler. argType is used three ways: it becomes the handler's
    /// ElementType, the registry key, and the value cached in _argType, and all three stay equal
    /// after a successful run.
    /// </summary>
    public ApronHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            散水ElementTypeHandler handler = new 散水ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // The catch covers every step from handler creation to the dialog call, so an
            // exception thrown by MessageBox.Show is also caught and logged here.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StairHandlerHolder : IDisposable
{
    /// <summary>
    /// Creates a 台阶ElementTypeHandler, tags it with argType and registers it. The registration
    /// result is not stored anywhere on the holder.
    /// </summary>
    public StairHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            台阶ElementTypeHandler handler = new 台阶ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                // Because this dialog is modal, a rejected key pauses whatever is constructing the
                // holders until the user dismisses it.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class BalconyHandlerHolder : IDisposable
{
    /// <summary>
    /// Builds and registers a 阳台ElementTypeHandler. If the handler constructor succeeds but
    /// registration throws, _registry and _argType are already set, while the registry may not
    /// contain the handler.
    /// </summary>
    public BalconyHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            阳台ElementTypeHandler handler = new 阳台ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class RoofHandlerHolder : IDisposable
{
    /// <summary>
    /// Registers a 屋面ElementTypeHandler for argType. Each call to this constructor creates one new
    /// handler instance and makes exactly one RegisterHandler attempt.
    /// </summary>
    public RoofHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            屋面ElementTypeHandler handler = new 屋面ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // Debug.WriteLine produces output only in builds where the DEBUG symbol is defined.
            // FileLog on the next line is the record that remains in other builds.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
#endregion
#region 总图专业
public partial class SiteComponentHandlerHolder : IDisposable
{
    /// <summary>
    /// Holder for a 场地构件ElementTypeHandler. The steps are the same as in the other holders, so a
    /// maintainer changing this order should keep the assignment of _registry ahead of
    /// RegisterHandler to preserve the reference on failure.
    /// </summary>
    public SiteComponentHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            场地构件ElementTypeHandler handler = new 场地构件ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            // RegisterHandler is compared with false explicitly; only a false result triggers the
            // dialog, and a true result goes on silently.
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class ConstructionMachineryHandlerHolder : IDisposable
{
    /// <summary>
    /// Registers a 施工机械ElementTypeHandler under argType. Nothing here checks argType beforehand;
    /// any value, including one that is not a defined enum member, goes straight to the handler and
    /// the registry.
    /// </summary>
    public ConstructionMachineryHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            施工机械ElementTypeHandler handler = new 施工机械ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // Worked case: if RegisterHandler throws with message M for key K, the debug output
            // shows M alone, and FileLog receives "M,K".
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class MaterialStockyardHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds a 材料和构件堆场ElementTypeHandler and files it in the registry. If the handler cannot be
    /// constructed, this holder ends up with no handler reference, and the only evidence is the log
    /// entry.
    /// </summary>
    public MaterialStockyardHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            材料和构件堆场ElementTypeHandler handler = new 材料和构件堆场ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class TerrainHandlerHolder : IDisposable
{
    /// <summary>
    /// Creates and registers a 地形ElementTypeHandler. ElementType is assigned on the local handler
    /// after it is already stored in _registry, and both names refer to the same object.
    /// </summary>
    public TerrainHandlerHolder(ElementTypeEnum argType)
    {
        try
        {
            地形ElementTypeHandler handler = new 地形ElementTypeHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
#endregion
#region 给排水
public partial class PipeHandlerRegistration : IDisposable
{
    /// <summary>
    /// Registers a WaterPipeElementHandler under argType. The warning dialog and the log entry both
    /// include argType, so a failure can be traced back to the key that caused it.
    /// </summary>
    public PipeHandlerRegistration(ElementTypeEnum argType)
    {
        try
        {
            WaterPipeElementHandler handler = new WaterPipeElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                // The message text and caption are fixed; only argType varies between holders, so
                // the dialog does not say which handler class was rejected.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class ValveHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds a ValveElementHandler, sets its ElementType to argType, caches the key and registers
    /// the handler, keeping the order shared by every holder here.
    /// </summary>
    public ValveHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            ValveElementHandler handler = new ValveElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class PipeAttachmentHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a PipeAttachmentElementHandler. A holder constructed twice with the same key makes
    /// two registration attempts with two different handler instances.
    /// </summary>
    public PipeAttachmentHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            PipeAttachmentElementHandler handler = new PipeAttachmentElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class FixtureHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Creates a FixtureElementHandler and publishes it under argType. Errors never escape this
    /// constructor from its try body, so callers cannot use try/catch to find out about a failed
    /// setup.
    /// </summary>
    public FixtureHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            FixtureElementHandler handler = new FixtureElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // Example: a failure with message M while registering key K writes M to the debug
            // output, then "M,K" to FileLog.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class PipeDeviceHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a PipeDeviceElementHandler under argType. _argType is assigned before
    /// RegisterHandler, so it holds the key even when registration is rejected.
    /// </summary>
    public PipeDeviceHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            PipeDeviceElementHandler handler = new PipeDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class WaterPipeLinkHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds and registers a WaterPipeLinkElementHandler. The registry receives the handler only
    /// after its ElementType already matches the key.
    /// </summary>
    public WaterPipeLinkHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            WaterPipeLinkElementHandler handler = new WaterPipeLinkElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class WaterOtherEntsHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a WaterOtherEntsElementHandler for argType. If the key is rejected, a warning is
    /// shown and the handler remains held only by this holder.
    /// </summary>
    public WaterOtherEntsHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            WaterOtherEntsElementHandler handler = new WaterOtherEntsElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
#endregion
#region 暖通
public partial class HeatingPipesHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Creates a HeatingPipesElementHandler, tags it with argType, stores it and its key, then
    /// registers it in the shared registry.
    /// </summary>
    public HeatingPipesHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingPipesElementHandler handler = new HeatingPipesElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                // Shown only when RegisterHandler returns false; an exception thrown from
                // RegisterHandler skips this dialog and goes to the catch block instead.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatingValveHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a HeatingValveElementHandler under argType. Construction has a side effect on the
    /// shared HandlerRegistry.Instance, not only on this holder's own fields.
    /// </summary>
    public HeatingValveHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingValveElementHandler handler = new HeatingValveElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatingPipeAttachmentHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds a HeatingPipeAttachmentElementHandler and registers it. Any exception from the
    /// handler, the property setter or the registry is logged along with the key.
    /// </summary>
    public HeatingPipeAttachmentHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingPipeAttachmentElementHandler handler = new HeatingPipeAttachmentElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatingDeviceHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a HeatingDeviceElementHandler for argType. The order of steps is the same as in
    /// every other holder: create, store, tag, cache the key, register.
    /// </summary>
    public HeatingDeviceHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingDeviceElementHandler handler = new HeatingDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            // Only ex.Message is logged, so exceptions that share a message text cannot be told
            // apart in either output.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class FuelGasDeviceHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Creates a FuelGasDeviceElementHandler and publishes it under argType. A rejected
    /// registration still leaves the handler reachable through this holder's _registry field.
    /// </summary>
    public FuelGasDeviceHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            FuelGasDeviceElementHandler handler = new FuelGasDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatingOtherDeviceHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a HeatingOtherDeviceElementHandler under argType. The constructor returns normally
    /// whether registration succeeds, is rejected, or throws.
    /// </summary>
    public HeatingOtherDeviceHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingOtherDeviceElementHandler handler = new HeatingOtherDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatingPipesLinkHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds a HeatingPipesLinkElementHandler, sets its ElementType to the key, and registers it
    /// in the shared registry.
    /// </summary>
    public HeatingPipesLinkHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatingPipesLinkElementHandler handler = new HeatingPipesLinkElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class HeatOtherEntsHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a HeatOtherEntsElementHandler for argType. If the dialog is shown, construction
    /// does not finish until the user closes it.
    /// </summary>
    public HeatOtherEntsHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            HeatOtherEntsElementHandler handler = new HeatOtherEntsElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
#endregion
#region 电气
public partial class ConduitHandlerRegistration : IDisposable
{
    /// <summary>
    /// Creates a 电线导管ElementHandler and files it under argType in HandlerRegistry.Instance,
    /// following the same store-tag-register order as the other holders.
    /// </summary>
    public ConduitHandlerRegistration(ElementTypeEnum argType)
    {
        try
        {
            电线导管ElementHandler handler = new 电线导管ElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // The key is appended to the message after a comma; a message that itself contains
            // commas makes the two parts harder to separate when the log is read back.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class CablePipeHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a CablePipeElementHandler under argType. _registry and handler are the same object
    /// throughout this constructor.
    /// </summary>
    public CablePipeHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            CablePipeElementHandler handler = new CablePipeElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class LightDeviceHandlerRegistrar : IDisposable
{
    /// <summary>
    /// Builds a LightDeviceElementHandler, tags it with argType and registers it. A duplicate or
    /// rejected key produces a warning box, not an exception.
    /// </summary>
    public LightDeviceHandlerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            LightDeviceElementHandler handler = new LightDeviceElementHandler();
            this._registry = handler;
            handler.ElementType = argType;
            _argType = argType;
            if (HandlerRegistry.Instance.RegisterHandler(argType, this._registry) == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }

        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // As in every holder, the exception is not rethrown after logging, so the caller
            // receives this holder in whatever state the failed step left it.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
#endregion
