/*
 * Each binding class pairs one element type value with a newly built handler and enters that pair
 * into the shared HandlerRegistry singleton when the binding is constructed. All nine constructors
 * follow the same path. Each builds the handler with its ElementType set to the argument, keeps
 * the handler and the type in the _registry and _argType fields, then calls RegisterHandler. A
 * false return from the registry shows the user a warning dialog. Any exception raised inside the
 * try block is caught and written to the debug output and the file log, so the caller cannot tell
 * from the constructor alone whether registration succeeded.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using GeoPool;
using CALMELIOExporterForRevit;
using CALMELIOExporterUtil;
using _FileLog = CALMELIOExporterUtil.FileLog;

    public partial class PitEarthworkHandlerBinding : IDisposable
    {
        public PitEarthworkHandlerBinding(ElementTypeEnum argType)
        {
            // The whole body sits in one try, so a failure while building the handler, registering
            // it or showing the dialog is logged instead of reaching the code that creates the
            // binding.
            try
            {
                // The handler is given the same ElementType that it is registered under below, so
                // the handler and its registry key agree.
                _registry = new 基坑土方ElementTypeHandler
                {
                    ElementType = argType
                };
                // _argType is assigned only after the handler is built. If the handler's
                // construction throws, both _argType and _registry are left unassigned.
                _argType = argType;
                // RegisterHandler answers with a bool, and the dialog text treats false as a
                // repeated registration for this type. In that case _registry still holds the new
                // handler even though the registry did not accept it.
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                // The dialog is modal and uses DefaultDesktopOnly, so it appears on the default
                // desktop and the constructor waits until the user dismisses it.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
                }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // The log line is the exception message and the element type joined by a comma.
                // For example, the message "Access denied" with type X gives "Access denied,X",
                // which lets the failing binding be found in the log.
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class PitLimeSoilBackfillHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same steps as PitEarthworkHandlerBinding; only the handler class that is built differs.
        /// </summary>
        public PitLimeSoilBackfillHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 基坑灰土回填ElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType,
                    _registry);
                // A false result only produces the warning; the constructor still completes and
                // the object is usable as a binding.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // The element type is logged alongside the message because the exception alone
                // would not say which binding failed.
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class PitLimeSoilBackfillUnitHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same registration steps as the bindings above, with its own handler class.
        /// </summary>
        public PitLimeSoilBackfillUnitHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 基坑灰土回填单元ElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType,
                    _registry);
                // Registering the same element type twice through any of these bindings reaches
                // this branch, because the registry key is the type and not the binding class.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class CurtainWallHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same steps as the other bindings; the handler class name is used as it stands.
        /// </summary>
        public CurtainWallHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 幕墙lElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                // The handler object is passed in, so later lookups in the registry for this type
                // receive this handler.
                var result = HandlerRegistry.Instance.RegisterHandler(argType,
                    _registry);
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class MullionHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same registration steps as the other bindings.
        /// </summary>
        public MullionHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 竖挺ElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                // The result is tested immediately after the call, and nothing else is done with
                // it.
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class EmbeddedPartHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same registration steps as the other bindings.
        /// </summary>
        public EmbeddedPartHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 预埋件ElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                // A duplicate here only warns; the binding that registered the type first keeps
                // its entry.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class PanelHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same steps as the other bindings, with the handler initializer written on one line.
        /// </summary>
        public PanelHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                // ElementType is set in the object initializer, so it holds the argument before
                // the handler is stored or registered.
                _registry = new 嵌板ElementTypeHandler { ElementType = argType };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class SkylightHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same registration steps as the other bindings.
        /// </summary>
        public SkylightHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 天窗ElementTypeHandler
                {
                    ElementType = argType
                };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                // The warning shows the element type through String.Format, so the user sees which
                // type was registered twice.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }

    public partial class PostCastStripHandlerBinding : IDisposable
    {
        /// <summary>
        /// Same registration steps as the other bindings, using its own handler class.
        /// </summary>
        public PostCastStripHandlerBinding(ElementTypeEnum argType)
        {
            try
            {
                _registry = new 后浇带lElementTypeHandler
                {
                   ElementType = argType
                };
                _argType = argType;
                var result = HandlerRegistry.Instance.RegisterHandler(argType, _registry);
                // A false result warns the user, and the handler stays stored in the field as in
                // every binding here.
                if (!result)
                    MessageBox.Show(String.Format("Repeated registration Handler:{0}", argType), "Warning",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1,
                        MessageBoxOptions.DefaultDesktopOnly);
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
                // The log line has the same "message,type" form as in every other binding, so
                // entries from all nine classes can be read the same way.
                _FileLog.Instance.WriteLine(String.Format("{0},{1}", e.Message, argType));
            }
        }
    }
