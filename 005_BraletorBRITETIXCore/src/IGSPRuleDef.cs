/*
 * One named rule: a constraint string, its error message, a remark and a free Tag.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 规则定义接口
    /// </summary>
    public interface IGSPRuleDef
    {
        string Name { get; set; }
        string Constraint { get; set; }
        string ConstraintErrMsg { get; set; }
        string Remark { get; set; }
        Object Tag{ get; set; }
    }
}
