/*
 * Ordered list of rule definitions; Insert returns the new rule, and its position argument
 * defaults to -1.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 规则定义集合接口
    /// </summary>
    public interface IGSPRuleDefs
    {
        //方法
        int Count { get; } 
        IGSPRuleDef this[int AIndex] { get; }
        object Tag { get; set; }
        IGSPRuleDef Insert(int AIndex = -1);
        void Delete(int AIndex);
        void Move(int AFromIndex, int AToIndex);
        void Clear();
    }
}
