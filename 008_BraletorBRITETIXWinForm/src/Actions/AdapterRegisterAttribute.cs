/*
 * Repeatable assembly-level marker naming an adapter type that ActionAdapterProvider registers
 * when it scans the assembly.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class AdapterRegisterAttribute : Attribute
    {
        public Type AdapterType { get; set; }

        public AdapterRegisterAttribute()
        {
        }
        
        public AdapterRegisterAttribute(Type adapterType)
        {
            this.AdapterType = adapterType;
        }
    }
}
