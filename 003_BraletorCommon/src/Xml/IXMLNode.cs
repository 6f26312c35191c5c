#region using


#endregion

namespace Braletor.Common.Xml
{
    /// <summary>
    /// XML节点接口
    /// </summary>
    public interface IXMLNode
    {
        /// <summary>
        /// Name is the key used by FindSingleChildByName, FindChildsByName and the name indexers of
        /// the lists.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// XMLUtils.GetNodeTypeName indexes defNodeTypeNames by this value, so XMLNodeType must
        /// stay in step with that array's order.
        /// </summary>
        XMLNodeType NodeType { get; set; }

        /// <summary>
        /// Parent is settable, so moving a node between lists is done by reassigning it.
        /// </summary>
        IXMLNode Parent { get; set; }

        string Text { get; set; }

        string XML { get; set; }

        /// <summary>
        /// Level is read-only. When passed to XMLUtils.SetIndentText it gives Level * 4 spaces, for
        /// example 8 spaces at level 2; level 0 gets no indent.
        /// </summary>
        int Level { get; }

        bool AsBoolean { get; set; }

        /// <summary>
        /// AsFloat is double here, while IXMLAttribute.AsFloat is float.
        /// </summary>
        double AsFloat { get; set; }

        int AsInteger { get; set; }

        uint ASUInt32 { get; set; }

        string AsString { get; set; }

        /// <summary>
        /// AsVariant is byte[] here, while IXMLAttribute.AsVariant is object.
        /// </summary>
        byte[] AsVariant { get; set; }

        /// <summary>
        /// 属性列表
        /// </summary>
        IXMLAttributeList Attributes { get; }

        /// <summary>
        /// Childs is the child list. HasChild reports whether that list has entries.
        /// </summary>
        IXMLNodeList Childs { get; }

        bool HasChild { get; }

        /// <summary>
        /// 隔壁节点
        /// </summary>
        IXMLNode PrevSibling { get; }

        /// <summary>
        /// 隔壁节点
        /// </summary>
        IXMLNode NextSibling { get; }

        /// <summary>
        /// 从数据流中加载节点
        /// </summary>
        /// <param name="stream"></param>
        void LoadFromStream(System.IO.Stream stream);

        /// <summary>
        /// 将节点保存到数据流
        /// </summary>
        /// <param name="stream"></param>
        void SaveToStream(System.IO.Stream stream);

        /// <summary>
        /// 将节点保存到字符串
        /// </summary>
        string SaveToString();

        /// <summary>
        /// 克隆节点
        /// </summary>
        /// <param name="deep"></param>
        IXMLNode CloneNode(bool deep);

        /// <summary>
        /// 判断节点是否包含指定名称的属性
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        bool HasAttribute(string attributeName);

        /// <summary>
        /// 获得节点属性值
        /// </summary>
        /// <typeparam name="T">要返回值的类型</typeparam>
        /// <param name="value">要返回的值</param>
        /// <returns>是否获得成功</returns>
        bool TryGetValue<T>(out T value);

        /// <summary>
        /// GetValue gives no success flag; use TryGetValue when the value may not convert.
        /// </summary>
        T GetValue<T>();

        /// <summary>
        /// 合法 
        /// </summary>
        /// <returns></returns>
        bool Validate();


        #region Find
        /// <summary>
        /// 向节点下添加新的子节点
        /// </summary>
        /// <param name="nodeName">节点名称</param>
        /// <returns>返回创建的节点</returns>
        IXMLNode AddChild(string nodeName);

        /// <summary>
        /// 向节点下添加新的属性，该属性的值默认为“false”
        /// </summary>
        /// <param name="attrName">属性名称</param>
        /// <returns>返回添加的属性</returns>
        IXMLAttribute AddAttribute(string attrName);

        /// <summary>
        /// 搜索指定名称的第一个子节点
        /// </summary>
        /// <param name="name">节点名称</param>
        /// <returns>若有则返回找到的节点</returns>
        IXMLNode FindSingleChildByName(string name);

        /// <summary>
        /// 搜索指定名称的所有子节点
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        IXMLNode[] FindChildsByName(string name);

        /// <summary>
        /// 搜索指定路径的单一节点
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IXMLNode FindSingleChildByPath(string path);

        /// <summary>
        /// 搜索指定路径的单一节点
        /// </summary>
        /// <param name="path"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        IXMLNode FindSingleChildByPath(string path, char delimiter);

        /// <summary>
        /// 搜索指定路径的所有子节点
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        IXMLNode[] FindChildsByPath(string path);

        /// <summary>
        /// 搜索指定路径的所有子节点
        /// </summary>
        /// <param name="path"></param>
        /// <param name="delimiter"></param>
        /// <returns></returns>
        IXMLNode[] FindChildsByPath(string path, char delimiter);
        #endregion
    }
}
