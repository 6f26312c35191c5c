/*
 * Repeatable class-level marker declaring a control type that an adapter supports, with a
 * Priority; ActionAdapterProvider keeps the highest-priority adapter for each control type.
 */
using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class SupportControlAttribute : Attribute
    {
        public int Priority { get; set; }

        public Type SupportedControlType { get; set; }

        public SupportControlAttribute() { }

        public SupportControlAttribute(Type supportedControlType)
        {
            this.SupportedControlType = supportedControlType;
        }
    }
}
