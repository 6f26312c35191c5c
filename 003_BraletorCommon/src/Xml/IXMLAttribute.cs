#region using

using System;
using System.Collections.Generic;

#endregion

namespace Braletor.Common.Xml
{
    /// <summary>
    /// XML属性接口
    /// </summary>
    public interface IXMLAttribute
    {
        string Name { get; set; }

        string Text { get; set; }

        string XML { get; set; }

        /// <summary>
        /// The typed accessors read and write the same value as Text and AsString.
        /// </summary>
        bool AsBoolean { get; set; }

        /// <summary>
        /// AsFloat is float here but double on IXMLNode.AsFloat.
        /// </summary>
        float AsFloat { get; set; }

        int AsInteger { get; set; }

        uint AsUInt32 { get; set; }

        string AsString { get; set; }

        /// <summary>
        /// AsVariant is object here but byte[] on IXMLNode.AsVariant.
        /// </summary>
        object AsVariant { get; set; }

        /// <summary>
        /// HashCode is read-only.
        /// </summary>
        int HashCode { get; }

        /// <summary>
        /// 获得属性值
        /// </summary>
        /// <typeparam name="T">要返回值的类型</typeparam>
        /// <param name="value">要返回的值</param>
        /// <returns>是否获取成功</returns>
        bool TryGetValue<T>(out T value);

        /// <summary>
        /// GetValue gives no success flag; use TryGetValue when the value may not convert.
        /// </summary>
        T GetValue<T>();

        /// <summary>
        /// 合法性
        /// </summary>
        /// <returns></returns>
        bool Validate();
    }

    #region 属性列表

    /// <summary>
    /// 节点属性列表接口
    /// </summary>
    public interface IXMLAttributeList : IList<IXMLAttribute>
    {
        /// <summary>
        /// XML gets or sets all attributes of the list together as XML text.
        /// </summary>
        string XML { get; set; }

        /// <summary>
        /// 按名称查找节点
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        IXMLAttribute this[string attributeName] { get; }

        /// <summary>
        /// 按名称搜索内部序号
        /// </summary>
        /// <param name="attributeName"></param>
        /// <returns></returns>
        int IndexOf(string attributeName);
    }

    #endregion
}
