/*
 * Keeps a process-wide registry of handler type descriptors and finds the handlers that apply to a
 * given action. The singleton is created lazily with double-checked locking, and Register and
 * UnRegister add descriptors to it or remove them. GetHandlers builds a fresh instance of each
 * registered type on every call.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
namespace  Braletor.BRITETIX.WinForm.Actions
{
    public class ActionHandlerProvider : TypeContainer
    {
        private static object _instanceLockObject = new object(); 
        private static ActionHandlerProvider _instance;
        private ActionHandlerProvider()
        {
        }
        public static ActionHandlerProvider Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_instanceLockObject)
                    {
                        if (_instance == null)
                        {
                            _instance = new ActionHandlerProvider();
                           
                        }
                    } 
                }
                return _instance;
            }
        }
        public static void Register(Braletor.Common.TypeDescriptor handlerTypeDescriptor)
        {
            Instance.Add(handlerTypeDescriptor);
        }

        public static void UnRegister(Braletor.Common.TypeDescriptor handlerTypeDescriptor)
        {
            Instance.Remove(handlerTypeDescriptor);
        }
        public static IActionHandler[] GetHandlers(Action action)
        {
            List<IActionHandler> list=new List<IActionHandler>();
            IActionHandler handler;
            // Each call creates a new handler per registered type with no constructor arguments
            // and keeps those whose IsMatch accepts the action, in the order Types enumerates
            // them. An empty registry yields an empty array.
            foreach (TypeDescriptor item in Instance.Types)
            {
                handler = item.GetInstance<IActionHandler>(new object[0]);
                if (handler.IsMatch(action))
                {
                    list.Add(handler);
                }
            }
            return list.ToArray();
        }

    }
}
