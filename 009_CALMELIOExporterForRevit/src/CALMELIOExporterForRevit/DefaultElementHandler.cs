/*
 * Declares element handler classes that add no members of their own, so each behaves exactly as
 * ElementHandler or LayerBasedElementHandler does.
 */
using Autodesk.Revit.DB;

namespace CALMELIOExporterForRevit
{
    /// <summary>
    /// Derives directly from ElementHandler and inherits all of its behaviour unchanged.
    /// </summary>
    public class DefaultElementHandler : ElementHandler
    {

    }

    /// <summary>
    /// Layer based element handler
    /// </summary>
    public class LayerBasedElementHandler : ElementHandler
    {
    }

    /// <summary>
    /// Shares the LayerBasedElementHandler base with 现浇板ElementHandler; the other handler classes
    /// derive from ElementHandler directly.
    /// </summary>
    public class 墙ElementHandler : LayerBasedElementHandler
    {
     
    }

    public class 现浇板ElementHandler : LayerBasedElementHandler
    {
    }

    public class 预制板ElementHandler : ElementHandler
    {
    }

    public class 螺旋板ElementHandler : ElementHandler
    {
    }

    public class 板洞ElementHandler : ElementHandler
    {
    }

    public class 柱帽ElementHandler : ElementHandler
    {
    }

    public class 板带ElementHandler : ElementHandler
    {
    }

    public class 成孔芯模ElementHandler : ElementHandler
    {
    }

    public class 墙洞ElementHandler : ElementHandler
    {
    }

    public class 梁ElementHandler : ElementHandler
    {
    }
}
