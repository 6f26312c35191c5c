/*
 * Ordered list of scripts; Add and Insert return the new script, and IndexOf finds a script by a
 * string code.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// scripts
    /// </summary>
    public interface IGSPScripts
    {
        int Count { get; }
        IGSPScript this[int AIndex] { get; }

        //方法
        IGSPScript Add();
        IGSPScript Insert(int AIndex);
        void Delete(int AIndex);
        void Move(int AFromIndex, int AToIndex);
        int IndexOf(string ACode);
        void Clear();
    }
}
