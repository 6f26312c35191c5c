/*
 * Creates an action adapter for a component by instantiating the adapter type registered for the
 * component's exact runtime type, passing the component to its constructor.
 */
using System.ComponentModel;
using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    internal class ActionAdapterFactory
    {
        private ActionAdapterFactory()
        {
        }

        /// <summary>
        /// 构造ActionAdapter的实例
        /// </summary>
        /// <param name="extendee"></param>
        /// <returns></returns>
        public static IActionAdapter Create(Component extendee)
        {
            Type adpType = ActionAdapterProvider.Instance.GetAdapterType(extendee.GetType());

            if (adpType == null)
                return null;

            // The adapter type needs a constructor that accepts the component; the as-cast yields
            // null when the created object doesn't implement IActionAdapter.
            object adpInst =  Activator.CreateInstance(adpType, extendee);

            return adpInst as IActionAdapter;
        }
    }
}
