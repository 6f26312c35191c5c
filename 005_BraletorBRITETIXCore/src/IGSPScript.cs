/*
 * A named script whose text is held in the ScriptText string.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public interface IGSPScript
    {
        string Name { get; set; }
        string ScriptText { get; set; }
    }
}
