using System;
using System.Collections.Generic;
using System.Xml;
namespace Braletor.Common.Xml.Impl2
{
    /// <summary>
    /// Live view over the children of the backing node. Count is cached and reset by every change
    /// made through this class. Changes made directly on the XmlNode are not seen until such a
    /// reset.
    /// </summary>
    public  class XMLNodeList : IXMLNodeList
    {
        //所有的方法和操作最终都归结到对_netXmlNode操作上
        //思路：上层调用将参数传入这个类，这个类通过netXmlNode操作底层的接口，然后将数据传回。
        /// <summary>
        /// 定义了子节点的count，当然最终的count是通过这个参数传输的
        /// </summary>
        private System.Nullable<int> _childCount = null;
        private XmlNode _netXmlNode;
        /// <summary>
        /// 定义.net接口中的XmlNode接口类型
        /// </summary>
        public XmlNode NetXmlNode
        {
            get { return _netXmlNode; }
            set { _netXmlNode = value; }
        }

        /// <summary>
        /// 通过_netXmlNode和节点名称，获取XmlNode类的子节点
        /// </summary>
        private XmlNode GetByName(string nodeName)
        {
            //使用_netXmlNode，他包含了所有的子节点内容。
            foreach (XmlNode node in _netXmlNode.ChildNodes)
            {
                // Case-sensitive here, while IndexOf(string) ignores case. The two can disagree
                // for names that differ only by case.
                if (node.Name == nodeName)
                {
                    return node;
                }
            }
            return null;
        }

        public IXMLNode this[string nodeName]
        {
            //index->nodename
            get { return Xml2XML.ConvertNodeForNet(GetByName(nodeName)); }
        }

        /// <summary>
        /// 通过名称移出节点
        /// </summary>
        public void Remove(string nodeName)
        {
            // A name with no matching child passes null to RemoveChild, which throws.
            _netXmlNode.RemoveChild(GetByName(nodeName));
            this._childCount = null;
        }

        /// <summary>
        /// 判断该节点名称的XmlNode在_netXmlNode的位置，该位置从0开始
        /// </summary>
        public int IndexOf(string nodeName)
        {
            int index = 0;
            foreach (XmlNode node in _netXmlNode.ChildNodes)
            {

                if (String.Compare(node.Name, nodeName, true) == 0)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        ///判断该节点在_netXmlNode的位置，该位置从0开始
        /// </summary>
        public int IndexOf(IXMLNode item)
        {
            if (item == null)
            {
                return -1;
            }
            // Matches by reference on the backing XmlNode, so a copy with equal content is not
            // found.
            XMLNode nodeValue = item as XMLNode;
            int index = 0;
            foreach (XmlNode node in this._netXmlNode.ChildNodes)
            {
                //比较的是节点
                if (node.Equals(nodeValue.NetXmlNode))
                {
                    //因为存在子节点，所以index是通过循环递加的方式。
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// 插入的位置是该节点之前
        /// </summary>
        public void Insert(int index, IXMLNode item)
        {
            // Inserts a deep copy, imported into this document, before the child at index, so it
            // lands at index: [a, b, c] with Insert(0, x) gives [x, a, b, c]. An index equal to
            // the count gives a null reference child, and the copy goes last. The caller's node
            // itself is not inserted.
            XmlNode node = this._netXmlNode.OwnerDocument.ImportNode((item as XMLNode).NetXmlNode.CloneNode(true), true);
            this._netXmlNode.InsertBefore(node, this._netXmlNode.ChildNodes[index]);
            //每次使用插入方法时，都要重新计算子节点数目，所以需要重置
            this._childCount = null;
        }
        /// <summary>
        /// 移出该节点
        /// </summary>
        public void RemoveAt(int index)
        {
            _netXmlNode.RemoveChild(_netXmlNode.ChildNodes[index]);
            //每次使用移除方法时，都要重新计算子节点数目，所以需要重置
            this._childCount = null;
        }
        /// <summary>
        /// 通过序号获取子节点
        /// </summary>
        public IXMLNode this[int index]
        {
            //index->节点在节点中的位置
            get { return Xml2XML.ConvertNodeForNet(_netXmlNode.ChildNodes[index]); }
            //通过序号，重新设置该节点
            set { _netXmlNode.ReplaceChild(_netXmlNode.OwnerDocument.ImportNode((value as XMLNode).NetXmlNode.CloneNode(true), true), _netXmlNode.ChildNodes[index]); }
        }
        public void Add(IXMLNode item)
        {
            //节点的深度拷贝,后面的比较，都是比较深度复制的节点
            XmlNode node = this._netXmlNode.OwnerDocument.ImportNode((item as XMLNode).NetXmlNode, true);
            // Goes at the end: [a, b] plus x gives [a, b, x]. With no
            // children, it becomes the only child.
            this._netXmlNode.AppendChild(node);
            this._childCount = null;
        }

        /// <summary>
        /// 清除当前所有的子节点
        /// </summary>
        public void Clear()
        {
            // Runs backwards because each removal shifts later indexes down.
            for (int i = _netXmlNode.ChildNodes.Count - 1; i >= 0; i--)
            {
                _netXmlNode.RemoveChild(_netXmlNode.ChildNodes[i]);
            }
            _childCount = null;
        }

        /// <summary>
        /// 判断所有的子节点中是否包含该节点，找到就返回true，否则返回false
        /// </summary>
        public bool Contains(IXMLNode item)
        {
            XMLNode nodeValue = item as XMLNode;
            foreach (XmlNode nodeSource in _netXmlNode.ChildNodes)
            {
                if (nodeSource.Equals(nodeValue.NetXmlNode))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies a wrapper of every child into array, starting at arrayIndex. The children are
        /// not changed.
        /// </summary>
        public void CopyTo(IXMLNode[] array, int arrayIndex)
        {
            for (int i = 0; i < _netXmlNode.ChildNodes.Count; i++)
            {
                array[arrayIndex + i] = Xml2XML.ConvertNodeForNet(_netXmlNode.ChildNodes[i]);
            }
        }
        /// <summary>
        /// 获取子节点的数目
        /// </summary>
        public int Count
        {
            get
            {
                // Counts every child node, including text and comments.
                if (!_childCount.HasValue)
                {
                    _childCount = _netXmlNode.ChildNodes.Count;
                }
                return _childCount.Value;
            }
        }
        public bool IsReadOnly
        {
            get { return _netXmlNode.IsReadOnly; }
        }

        /// <summary>
        /// 这里没有本质的差别，因为IndexOf也是循环调用的方法。但是这个效率高，可以直接找到该节点，indexof要找到位置
        /// </summary>
        public bool Remove(IXMLNode item)
        {
            // Returns true when a child was removed, and false when nothing matched or an exception is thrown.
            XmlNode node;
            bool removed = false;

            try
            {
                node = (item as XMLNode).NetXmlNode;
                foreach (XmlNode nodeSource in _netXmlNode.ChildNodes)
                {
                    if (node.Equals(nodeSource))
                    {
                        _netXmlNode.RemoveChild(nodeSource);
                        removed = true;
                        break;
                    }
                }
                this._childCount = null;
                return removed;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// The snapshot is taken up front, so changing the children while enumerating does not
        /// affect the loop.
        /// </summary>
        public IEnumerator<IXMLNode> GetEnumerator()
        {
            List<IXMLNode> list = new List<IXMLNode>();
            foreach (XmlNode value in _netXmlNode.ChildNodes)
            {
                list.Add(Xml2XML.ConvertNodeForNet(value));
            }
            return list.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
