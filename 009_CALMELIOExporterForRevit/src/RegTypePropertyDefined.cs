/*
 * Registers one element handler per structural element kind with the shared HandlerRegistry
 * singleton. Each class's constructor creates its own handler type, tags it with the caller's
 * GeoPool.ElementTypeEnum value, keeps both in the _registry and _argType fields, and passes them
 * to RegisterHandler. A false result raises a modal warning box naming the element type. Any
 * exception is caught and written to the debug output and to FileLog, so constructing one of these
 * objects never signals failure to its caller. Every class writes into the same registry instance,
 * so the argType values chosen by callers decide which entries that one registry is asked to hold.
 */
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using GeoPool;
using System.Windows.Forms;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;

public partial class WallHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Builds a 墙ElementHandler, tags it with argType and registers it. The constructor completes
    /// in every case, so a caller learns that registration did not happen only from the warning box
    /// or the log.
    /// </summary>
    public WallHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            墙ElementHandler handler = new 墙ElementHandler();
            // The field is set before ElementType and before registration. If RegisterHandler
            // throws later, _registry still holds the handler even though the registry may not.
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // HandlerRegistry.Instance is one shared object, so this call and the calls made by
            // every other registration class in this file write into the same registry.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The box is modal, so the constructor, and whatever sequence of registrations
                // called it, waits here until the user presses OK.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // For an exception message "Boom", this writes "Boom," followed by argType's enum
            // name, or by its number when the value has no named member.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class CastInPlaceSlabHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Follows the wall registration's steps with a 现浇板ElementHandler. argType comes only from the
    /// caller, and nothing here checks that it fits this handler.
    /// </summary>
    public CastInPlaceSlabHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            现浇板ElementHandler handler = new 现浇板ElementHandler();
            _registry = handler;
            // Tagging happens before RegisterHandler, so the handler already carries its element
            // type when the registry receives it.
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            // Only a false return reaches the warning. A true return leaves the constructor
            // silently with both fields set.
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // Debug.WriteLine is conditional on the DEBUG symbol, so in a release build only the
            // FileLog line below records the failure.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class PrecastSlabHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 预制板ElementHandler under argType. Constructing this class twice with the same
    /// argType sends the same value to the shared registry a second time, and a false reply then
    /// produces the repeated-registration warning.
    /// </summary>
    public PrecastSlabHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            // If this constructor throws, the catch runs with _registry and _argType still at
            // their default values, leaving a registration object that holds no handler.
            预制板ElementHandler handler = new 预制板ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // MessageBoxOptions.DefaultDesktopOnly shows the box on the active desktop, so it
                // appears without an owner window.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class SpiralSlabHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Creates and registers a 螺旋板ElementHandler for the given argType. _registry and _argType are
    /// the only state the constructor leaves on the instance.
    /// </summary>
    public SpiralSlabHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            螺旋板ElementHandler handler = new 螺旋板ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            // _argType is written after the handler is tagged but before registration, so both
            // fields agree with what RegisterHandler is given.
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // Every class here logs the same way, so pairing the message with argType is what ties
            // a logged failure to the element type whose registration raised it.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class SlabOpeningHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 板洞ElementHandler. The element type is whatever the caller passes and is not
    /// derived from the handler class.
    /// </summary>
    public SlabOpeningHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            板洞ElementHandler handler = new 板洞ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // Whatever RegisterHandler does with a value it already has, this code reacts only to
            // its bool result: true is silent and false shows the warning.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // Only ex.Message is written, so the stack trace and any inner exceptions are kept in
            // neither output.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class ColumnCapHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 柱帽ElementHandler under argType in the shared registry. Every step sits in one
    /// try block, so a failure at any step skips all the steps after it.
    /// </summary>
    public ColumnCapHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            柱帽ElementHandler handler = new 柱帽ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // The instance field is passed rather than the local. It was assigned from the local
            // two lines above.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The box has the caption "Warning", the Information icon and a single OK button,
                // with Button1 as the default.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class SlabStripHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 板带ElementHandler. Registration runs inside the constructor, so creating the
    /// object is what puts the handler into HandlerRegistry.Instance.
    /// </summary>
    public SlabStripHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            板带ElementHandler handler = new 板带ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // For an argType whose enum name is X, the text reads "Repeated registration
                // Handler:X". string.Format fills the {0} slot with the enum's ToString.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // Any exception type is caught here, including one from the handler's own constructor.
            // Execution then continues after the catch as if construction had succeeded.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class CastHoleCoreFormHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 成孔芯模ElementHandler for argType in the same order as the other classes: create,
    /// store, tag, remember the type, register, then report a false result.
    /// </summary>
    public CastHoleCoreFormHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            成孔芯模ElementHandler handler = new 成孔芯模ElementHandler();
            _registry = handler;
            // ElementType comes from argType and not from anything on the handler, so the
            // handler's tag and _argType hold the same value once both lines have run.
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // The exception stops here, so the code that constructed this object never sees it,
            // and the log entry below is the only record.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class WallOpeningHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 墙洞ElementHandler under the caller's argType in the one shared HandlerRegistry.
    /// </summary>
    public WallOpeningHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            墙洞ElementHandler handler = new 墙洞ElementHandler();
            // _registry keeps the handler on this instance whether or not the registry accepts it
            // below.
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The warning names only argType and not the handler class, so two classes given
                // the same argType produce identical text.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class BeamHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 梁ElementHandler. argType is taken as given, so passing another element's enum
    /// value would register this class's handler under that value.
    /// </summary>
    public BeamHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            梁ElementHandler handler = new 梁ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // The bool is kept in a local only for the check below. It is not stored on the
            // instance, so later code cannot ask whether registration succeeded.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // The "{0},{1}" format puts a comma between the message and the type with no space. A
            // message that itself contains commas makes the line harder to split.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class CoupledBeamHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 连梁ElementHandler under argType. A false result is reported with a warning box,
    /// and any exception through the debug output and FileLog.
    /// </summary>
    public CoupledBeamHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            连梁ElementHandler handler = new 连梁ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The box is modal and shown from the constructor, so a batch of registrations
                // that meets several false results stops once for each until every box is
                // dismissed.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // MessageBox.Show sits inside the try, so an exception raised while the warning box is
            // being shown also ends up here.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class RingBeamTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 圈梁ElementTypeHandler. From this class on, the handler types end in
    /// ElementTypeHandler, but the steps and the RegisterHandler call are unchanged.
    /// </summary>
    public RingBeamTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            圈梁ElementTypeHandler handler = new 圈梁ElementTypeHandler();
            _registry = handler;
            // The handler carries argType on itself, and the same value goes to RegisterHandler,
            // so the two cannot differ here.
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // The log entry has the same shape in every class, so entries from this class are told
            // apart only by the argType value at the end.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class ColumnHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 柱ElementHandler under argType through the shared HandlerRegistry singleton.
    /// </summary>
    public ColumnHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            柱ElementHandler handler = new 柱ElementHandler();
            _registry = handler;
            handler.ElementType = argType;
            // _argType records which element type this instance was built for. It is set even if
            // registration then fails.
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // A false result neither throws nor undoes the stored fields, so the instance
                // keeps _registry and _argType as set above.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class FoundationBeamTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 基础梁ElementTypeHandler for argType. No argument checks are made, so every enum
    /// value is passed through, including an undefined numeric one cast to the enum type.
    /// </summary>
    public FoundationBeamTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            基础梁ElementTypeHandler handler = new 基础梁ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // An undefined numeric argType appears in the text as its number, because the enum
                // has no name to print for it.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // Both outputs receive the message, but only this FileLog entry also records argType.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class RaftFoundationTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 筏板基础ElementTypeHandler under argType. This class fixes the handler type, and
    /// only the element type varies between instances.
    /// </summary>
    public RaftFoundationTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            筏板基础ElementTypeHandler handler = new 筏板基础ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The warning offers only OK, so nothing the user does in the box changes what the
                // constructor does next.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // One line is logged per failed attempt, so a class constructed several times with
            // failing input writes one line for each attempt.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StripFoundationUnitTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 条基单元ElementTypeHandler for argType in the shared registry, logging instead of
    /// throwing when any step fails.
    /// </summary>
    public StripFoundationUnitTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            // A new handler is created on every construction, so two instances never share a
            // handler, even when given the same argType.
            条基单元ElementTypeHandler handler = new 条基单元ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // The registry is reached through its static Instance property, so every registration
            // class talks to the one object it returns.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class IsolatedFoundationTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 独立基础ElementTypeHandler under argType.
    /// </summary>
    public IsolatedFoundationTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            独立基础ElementTypeHandler handler = new 独立基础ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            // Storing argType on this instance keeps the value available after the constructor
            // returns, apart from the value set on the handler.
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // Each caught exception is written to both outputs, and nothing is rethrown.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class PileCapTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 桩承台ElementTypeHandler. When this class and another are given the same argType,
    /// the later RegisterHandler call's result decides whether a warning appears.
    /// </summary>
    public PileCapTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            桩承台ElementTypeHandler handler = new 桩承台ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // Of the steps shown, this is the only one that touches shared state. The steps before
            // it only build, store and tag the handler.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // Including argType lets a reader match each failure to its element type when several
            // registrations fail in one run.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class PileTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 桩ElementTypeHandler for argType through HandlerRegistry.Instance.
    /// </summary>
    public PileTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            桩ElementTypeHandler handler = new 桩ElementTypeHandler();
            _registry = handler;
            // Setting ElementType after storing the handler in _registry leaves nothing between
            // the two lines that reads the handler, so it is tagged before any use.
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // No owner window is passed, so the box is not tied to any form of this program.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StructuralColumnTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 构造柱ElementTypeHandler under argType, keeping the handler and the type on the
    /// instance.
    /// </summary>
    public StructuralColumnTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            构造柱ElementTypeHandler handler = new 构造柱ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // Only a false value from this call is acted on. The call's other effects belong to
            // the registry.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // This is the lasting trace of a failure, since the debug line above is dropped in
            // builds without DEBUG.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class LintelTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 过梁ElementTypeHandler for argType. Only the class name and the handler type set
    /// this class apart from the others in this file.
    /// </summary>
    public LintelTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            过梁ElementTypeHandler handler = new 过梁ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // The handler is stored and tagged first, so the registry receives a handler whose
            // ElementType equals the argType passed beside it.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StairTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 楼梯ElementTypeHandler under argType. Building the instance is the whole
    /// registration, with no separate call needed afterwards.
    /// </summary>
    public StairTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            楼梯ElementTypeHandler handler = new 楼梯ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // This box appears only when RegisterHandler returns false. On an exception the
                // catch runs instead and no box is shown.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StraightStairRunTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 直形梯段ElementTypeHandler for argType, under whatever value its caller gives,
    /// independently of the stair registration above.
    /// </summary>
    public StraightStairRunTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            直形梯段ElementTypeHandler handler = new 直形梯段ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // A failure here and one in the stair registration above produce lines that differ
            // only in the message and the argType value.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class InsulationLayerTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 保温层ElementTypeHandler under argType in the shared registry.
    /// </summary>
    public InsulationLayerTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            保温层ElementTypeHandler handler = new 保温层ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // If the handler constructor above threw, control never reaches this call, so no
            // half-built handler is ever registered.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class BalustradePanelTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 栏板ElementTypeHandler for argType, using the same create, tag, register and
    /// report sequence.
    /// </summary>
    public BalustradePanelTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            栏板ElementTypeHandler handler = new 栏板ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            // A caught exception leaves the instance alive, and if the failure came from
            // RegisterHandler, its fields still hold the handler and argType.
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class CopingTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 压顶ElementTypeHandler under argType through HandlerRegistry.Instance.
    /// </summary>
    public CopingTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            压顶ElementTypeHandler handler = new 压顶ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // The argType passed here and the one stored in _argType are the same parameter, so a
            // later reader of _argType sees the value used as the registration argument.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}


public partial class RailingTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 栏杆扶手ElementTypeHandler under argType. A false result produces the same warning
    /// text as every other class.
    /// </summary>
    public RailingTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            栏杆扶手ElementTypeHandler handler = new 栏杆扶手ElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // Dismissing the box returns control to the end of the constructor. No retry is
                // attempted.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}


public partial class CanopyTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 雨蓬lElementTypeHandler under argType. The handler class name is used exactly as
    /// declared.
    /// </summary>
    public CanopyTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            雨蓬lElementTypeHandler handler = new 雨蓬lElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // The FileLog line is written after the debug line, and the catch ends once both have
            // been attempted.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class RampTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 坡道lElementTypeHandler for argType in the shared registry, reporting rather than
    /// propagating any failure.
    /// </summary>
    public RampTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            坡道lElementTypeHandler handler = new 坡道lElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            // A repeated argType reaching this call is reported through the bool result below, not
            // through an exception.
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class StripFoundationTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 条形基础lElementTypeHandler under argType, alongside the 条基单元 registration earlier
    /// in this file, with each handler receiving only the value its own caller passes.
    /// </summary>
    public StripFoundationTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            条形基础lElementTypeHandler handler = new 条形基础lElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // Failures from this class and from the 条基单元 registration are distinguished in the log
            // only by their argType values.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}

public partial class InsulatedWallTypeHandlerRegistration : IDisposable
{   
    /// <summary>
    /// Registers a 保温墙lElementTypeHandler under argType, the last of the handlers in this file, all
    /// of which share the one HandlerRegistry instance.
    /// </summary>
    public InsulatedWallTypeHandlerRegistration(GeoPool.ElementTypeEnum argType)
    {
        try
        {
            保温墙lElementTypeHandler handler = new 保温墙lElementTypeHandler();
            _registry = handler;
            handler.ElementType = argType;
            this._argType = argType;
            var success = HandlerRegistry.Instance.RegisterHandler(argType, this._registry);
            if (!success)
            {
                // The text names the element type only, so matching a warning to this class needs
                // the argType that the caller passed.
                MessageBox.Show(string.Format("Repeated registration Handler:{0}", argType), "Warning", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly); 
            }     
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex.Message);
            // As in every class here, the constructor returns normally after this line, even
            // though registration did not complete.
            FileLog.Instance.WriteLine(string.Format("{0},{1}", ex.Message, argType));
        }
    }
}
