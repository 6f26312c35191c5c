using System;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// 属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class BRITETIXActionAttribute : Attribute { }
}
