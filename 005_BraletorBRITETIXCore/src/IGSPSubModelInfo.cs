using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// ID has no setter, and the content arrives through LoadFromXML.
    /// </summary>
    public interface IGSPSubModelInfo
    {
        //属性
        string ID { get; } //SubModelInfo ID

        //SO XML文件得载入
        void LoadFromXML(IXMLDocument AData);
    }
}
