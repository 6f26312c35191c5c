/*
 * Each class here plugs one specific element-type handler into the shared registry reached through
 * HandlerRegistry.Instance. Every constructor runs the same steps in the same order: create the
 * handler, keep it in _registry, set its ElementType to the caller's argType, copy argType into
 * _argType, then pass the pair to RegisterHandler. A false result from the registry opens a modal
 * warning box. Any exception in those steps is caught, written to the debug output and to FileLog,
 * and not rethrown, so building one of these objects never throws to its caller.
 */
using System;
using GeoPool;
using CALMELIOExporterForRevit;
using System.Diagnostics;
using System.Windows.Forms;
using CALMELIOExporterUtil;

public partial class RaftFoundationHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 筏板基础ElementTypeHandler under argType. The constructor reports problems only
    /// through the dialog and the logs, never by throwing or by a return value, so callers cannot
    /// tell from the object alone whether registration took effect.
    /// </summary>
    public RaftFoundationHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            筏板基础ElementTypeHandler aHandler = new 筏板基础ElementTypeHandler();
            // _registry is assigned first. If setting ElementType or calling RegisterHandler later
            // throws, the new handler is still reachable through the field. Only a throw from the
            // handler's own constructor leaves _registry unassigned.
            _registry = aHandler;
            // The handler gets its key before registration, so the instance passed to
            // RegisterHandler always carries the same argType it is registered under.
            aHandler.ElementType = argType;
            _argType = argType;
            // A false result is shown to the user as a repeated registration, but the constructor
            // still completes with _registry and _argType set.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // DefaultDesktopOnly shows the box on the active desktop without an owner window.
                // Show is modal, so the constructor waits here until the user clicks OK.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // For an exception message "X", the file log line is "X," followed by argType's enum
            // name as produced by string.Format.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class StripFootingUnitRegistrar : IDisposable
{
    /// <summary>
    /// Same registration sequence, here for a 条基单元ElementTypeHandler. The class name ends in
    /// Registrar rather than HandlerRelease, but the constructor has the same shape as its
    /// neighbours.
    /// </summary>
    public StripFootingUnitRegistrar(ElementTypeEnum argType)
    {
        try
        {
            条基单元ElementTypeHandler aHandler = new 条基单元ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            // _argType is recorded after ElementType. If the property setter throws, _argType
            // keeps its default value while _registry already points to the new handler.
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // MessageBox.Show sits inside the try, so an exception raised while showing the
                // box is caught and logged like any other failure.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Debug.WriteLine calls are compiled only when DEBUG is defined. In other builds the
            // FileLog line is the only trace of the failure.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class IsolatedFootingHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 独立基础ElementTypeHandler under argType. If two registrar objects are given the
    /// same argType, each hands RegisterHandler a different handler instance for that key.
    /// </summary>
    public IsolatedFootingHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            // Each constructor call creates a fresh handler, so every registrar object holds its
            // own instance rather than sharing one.
            独立基础ElementTypeHandler aHandler = new 独立基础ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // All classes in this file register through the same HandlerRegistry.Instance, so
            // their registrations accumulate in one place.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // The exception is swallowed. The caller carries on with an object whose fields
            // reflect how far the try block got before the throw.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class PileCapHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 桩承台ElementTypeHandler. The five steps run in the same order as in every other
    /// constructor here.
    /// </summary>
    public PileCapHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            桩承台ElementTypeHandler aHandler = new 桩承台ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // Example: if RegisterHandler returns false, the dialog reads "Repeated registration
            // Handler:" followed by argType's name, and both fields stay populated.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Logging runs only on the exception path. A false registration result is shown in the
            // dialog but never written to FileLog.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class PileHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 桩ElementTypeHandler under argType. The constructor returns normally in every
    /// case, whether registration succeeded, was rejected or threw.
    /// </summary>
    public PileHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            // If this allocation throws, control goes straight to the catch: _registry stays
            // unassigned, ElementType is never set and RegisterHandler is never called.
            桩ElementTypeHandler aHandler = new 桩ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Debug output gets only the message. The file log also gets argType, which is what
            // tells failures of different registrars apart.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class StructuralColumnHandlerRelease : IDisposable
{
    /// <summary>
    /// argType is written with the GeoPool namespace spelled out. The body registers a
    /// 构造柱ElementTypeHandler in the usual sequence.
    /// </summary>
    public StructuralColumnHandlerRelease(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            构造柱ElementTypeHandler aHandler = new 构造柱ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // RegisterHandler is the last step that can fail. Once it returns, the only remaining
            // work is the optional warning dialog.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // The warning fires only when br is false. Success produces no output at all.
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
public partial class LintelHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 过梁ElementTypeHandler, with the parameter again written with its GeoPool
    /// namespace.
    /// </summary>
    public LintelHandlerRelease(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            过梁ElementTypeHandler aHandler = new 过梁ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // If this call throws rather than returning false, no dialog appears. The failure
            // shows up only in the logs, with _registry and _argType already set.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class StairHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 楼梯ElementTypeHandler. This is a different handler type from those used by
    /// StraightStairHandlerRelease and StairWellHandlerRelease, even though the class names are
    /// related.
    /// </summary>
    public StairHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            楼梯ElementTypeHandler aHandler = new 楼梯ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // The same argType value goes both to the handler's ElementType and to the registry
            // key, so the two cannot disagree.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class StraightStairHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 直形梯段ElementTypeHandler under argType using the shared sequence.
    /// </summary>
    public StraightStairHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            直形梯段ElementTypeHandler aHandler = new 直形梯段ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // The dialog blocks the thread that constructs this object. If registrars are
                // created in a batch, each rejected one stops the batch until the user responds.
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
public partial class InsulationLayerHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 保温层ElementTypeHandler under argType.
    /// </summary>
    public InsulationLayerHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            保温层ElementTypeHandler aHandler = new 保温层ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            // After this line both fields are set. Any later failure leaves a fully populated
            // object that simply is not registered.
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class ParapetHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 栏板ElementTypeHandler under argType.
    /// </summary>
    public ParapetHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            栏板ElementTypeHandler aHandler = new 栏板ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // The icon is the Asterisk style and the only choice is OK, so the dialog is
                // informational and the user cannot change what happens next.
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
public partial class CopingHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 压顶ElementTypeHandler under argType.
    /// </summary>
    public CopingHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            压顶ElementTypeHandler aHandler = new 压顶ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // br is the only value the registry returns to this code, and it is used just to
            // decide whether to warn.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class RailingHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 栏杆扶手ElementTypeHandler under argType.
    /// </summary>
    public RailingHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            栏杆扶手ElementTypeHandler aHandler = new 栏杆扶手ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Because the catch covers the whole body, an error from any one step, including the
            // dialog, produces exactly one debug line and one file log line.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class CanopyHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 雨蓬lElementTypeHandler under argType; the trailing l is part of the type name.
    /// </summary>
    public CanopyHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            雨蓬lElementTypeHandler aHandler = new 雨蓬lElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // The handler instance stored in _registry is the same object that is passed here, so
            // _registry refers to exactly what the registry was given.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class RampHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 坡道lElementTypeHandler under argType.
    /// </summary>
    public RampHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            坡道lElementTypeHandler aHandler = new 坡道lElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // The format string has one placeholder. argType fills it, so the dialog names the
                // key but not the handler type.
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
public partial class StripFootingHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 条形基础lElementTypeHandler. This is a distinct type from the 条基单元ElementTypeHandler
    /// used by StripFootingUnitRegistrar, so the two classes are not interchangeable.
    /// </summary>
    public StripFootingHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            条形基础lElementTypeHandler aHandler = new 条形基础lElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // Which key this handler ends up under depends entirely on the caller's argType, not
            // on anything in the handler type itself.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class InsulatedWallHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 保温墙lElementTypeHandler under argType.
    /// </summary>
    public InsulatedWallHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            保温墙lElementTypeHandler aHandler = new 保温墙lElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // ex.Message alone is logged here; the stack trace and any inner exception are not
            // recorded.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class BeddingLayerRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 垫层ElementTypeHandler under argType, following the Registrar-named variant of the
    /// pattern.
    /// </summary>
    public BeddingLayerRegistrar(ElementTypeEnum argType)
    {
        try
        {
            垫层ElementTypeHandler aHandler = new 垫层ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // Registration happens inside the constructor, so simply creating this object has a
            // side effect on the shared registry.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class StairWellHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 楼梯井ElementTypeHandler under argType.
    /// </summary>
    public StairWellHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            楼梯井ElementTypeHandler aHandler = new 楼梯井ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // A rejected registration does not undo the earlier steps: the handler keeps its
            // ElementType and the object keeps both fields.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class TrenchHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 地沟ElementTypeHandler under argType.
    /// </summary>
    public TrenchHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            地沟ElementTypeHandler aHandler = new 地沟ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // If the constructor of 地沟ElementTypeHandler throws, this log line is the only
            // evidence, because _registry is still unassigned.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class SumpHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 集水坑ElementTypeHandler under argType.
    /// </summary>
    public SumpHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            集水坑ElementTypeHandler aHandler = new 集水坑ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // MessageBoxDefaultButton.Button1 makes OK the default, so pressing Enter
                // dismisses the warning.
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
public partial class ColumnPedestalRegistrar : IDisposable
{
    /// <summary>
    /// Registers a 柱墩ElementTypeHandler under argType, using another Registrar-named class with the
    /// same body as the HandlerRelease classes.
    /// </summary>
    public ColumnPedestalRegistrar(ElementTypeEnum argType)
    {
        try
        {
            柱墩ElementTypeHandler aHandler = new 柱墩ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // As everywhere here, the boolean result is checked only for false; a true result
            // needs no further action.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class NicheHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 壁龛ElementTypeHandler under argType.
    /// </summary>
    public NicheHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            壁龛ElementTypeHandler aHandler = new 壁龛ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                // The caption is fixed as "Warning" for every class. Only argType in the message
                // tells the user which registration was rejected.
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
public partial class BandHoleHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 带形洞ElementTypeHandler under argType.
    /// </summary>
    public BandHoleHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            带形洞ElementTypeHandler aHandler = new 带形洞ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // The argType passed here is the same value just copied into _argType, so the stored
            // key matches the registered key.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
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
public partial class WallPierHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 墙垛ElementTypeHandler under argType.
    /// </summary>
    public WallPierHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            墙垛ElementTypeHandler aHandler = new 墙垛ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // The debugger line omits argType. Use the file log to see which registrar failed.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
public partial class FloorHandlerRelease : IDisposable
{
    /// <summary>
    /// Registers a 楼地面ElementTypeHandler under argType, completing the set of registrars in this
    /// file.
    /// </summary>
    public FloorHandlerRelease(ElementTypeEnum argType)
    {
        try
        {
            楼地面ElementTypeHandler aHandler = new 楼地面ElementTypeHandler();
            _registry = aHandler;
            aHandler.ElementType = argType;
            _argType = argType;
            // If this is rejected, the object still holds a handler in _registry and its key in
            // _argType.
            bool br = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
            if (br == false)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
            }
        }
        catch (Exception ex)
        {
            // Both log calls run in order. If FileLog.Instance.WriteLine itself throws, that
            // exception leaves the constructor, because it is outside the try.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
