/*
 * Holds the settings for a labeled edit list: an ordered list of items, each pairing a label with
 * a display expression and its editing, layout and saving options, plus list-wide rules, extension
 * property definitions and display options. Items are created only through Insert, which gives
 * each item a reference to its list, and each item reads the list's Version while loading.
 * LoadFromXML clears everything, records the document's version, loads items, extension
 * definitions and rules, then resets Version to 2.2.5. SaveToXML writes the same shape back, with
 * items always as attributes, and Assign copies a list by saving it to a new document and loading
 * that.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Grids.Settings
{
    /// <summary>
    /// 集合项定义
    /// </summary>
    public class BRITETIXLabeledEditItem
    {
        /// <summary>
        /// Explicit identity; when it is null or empty the Identity getter derives one from
        /// DisplayLabel instead.
        /// </summary>
        string _id;
        string _ditorName;
        string _filterEditorName;
        /// <summary>
        /// Owning list; LoadFromXML reads its Version to choose between the element and attribute
        /// layouts.
        /// </summary>
        readonly BRITETIXLabeledEditList _list;

        public BRITETIXLabeledEditItem(BRITETIXLabeledEditList owner)
        {
            _list = owner;
            // These defaults match the fallbacks used when loading, so an item whose node lacks
            // those values reads back the same as a new one.
            ExtProps = new BRITETIXExtPropDefs();
            DisplayWidth = BRITETIXLabeledEditList.ConDefDisplayWidth;
            WidthWeight = BRITETIXLabeledEditList.ConDefWidthWeight;

            EditTextIsDisplayText = true;
        }

        /// <summary>
        /// 属性名
        /// 属性描述
        /// </summary>
        public string DisplayLabel { get; set; }
        /// <summary>
        /// 属性值
        /// </summary>
        public string DisplayExpr { get; set; }
        /// <summary>
        /// 属性值控件的宽度
        /// </summary>
        public int DisplayWidth { get; set; }
        /// <summary>
        /// 属性值在单行中的宽度加权值，控件会根据此属性来调整每个属性的宽度
        /// </summary>
        public int WidthWeight { get; set; }
        /// <summary>
        /// 强制另起一行
        /// </summary>
        public bool ForceNewLine { get; set; }
        /// <summary>
        /// 编辑后需存储的字段名
        /// </summary>
        public string SaveFieldName { get; set; }
        /// <summary>
        /// 是否密码字符
        /// </summary>
        public bool IsPasswordChar { get; set; }
        
        /// <summary>
        /// 用于编辑的文本字段名
        /// </summary>
        public string EditFieldName { get; set; }

        /// <summary>
        /// 控件是否可编辑
        /// </summary>
        public string EnableCondition { get; set; }
        /// <summary>
        /// 控件是否可见
        /// </summary>
        public string VisibleCondition { get; set; }

        /// <summary>
        /// 存盘条件
        /// </summary>
        public string DefFilterCondition { get; set; }
        /// <summary>
        /// 存储规则
        /// </summary>
        public string SaveRule { get; set; }
        /// <summary>
        /// 值为空时的文本
        /// </summary>
        public string NullValDisplayStr { get; set; }

        /// <summary>
        /// 扩展属性定义
        /// </summary>
        public BRITETIXExtPropDefs ExtProps { get; private set; }

        /// <summary>
        /// 同一ID的项会被合并到同一行
        /// </summary>
        public int MergeId { get; set; }
        /// <summary>
        /// 编辑框是否编辑显示文字
        /// </summary>
        public bool EditTextIsDisplayText { get; set; }

        /// <summary>
        /// 是否是标题
        /// </summary>
        public bool IsTitle { get; set; }

        /// <summary>
        /// 值控件编辑器
        /// </summary>
        public string EditorName
        {
            get { return _ditorName; }
            set { _ditorName = (value == null) ? null : value.Trim(); }
        }

        /// <summary>
        /// 过滤行中的控件编辑器
        /// </summary>
        public string FilterEditorName {
            get { return _filterEditorName; }
            set { _filterEditorName = (value == null) ? null : value.Trim(); }
        }


        /// <summary>
        /// 标识
        /// </summary>
        public string Identity {
            get 
            {
                // An explicit identity wins; otherwise it comes from DisplayLabel with every space
                // removed and trailing colons trimmed, e.g. 'Unit Price :' becomes 'UnitPrice:'
                // and then 'UnitPrice'.
                if (!string.IsNullOrEmpty(_id)){ return _id;}

                string s = DisplayLabel;

                if (string.IsNullOrEmpty(s)) { return string.Empty; }

                s = s.Replace(" ", "");   
          
                // A label made only of spaces becomes empty here and is returned as an empty
                // identity.
                if (string.IsNullOrEmpty(s)){return s;}

                // Labels beginning with '=' get no derived identity.
                if (s.StartsWith("=")){return string.Empty;}

                return s.TrimEnd(':'); 
            }
            // Spaces are removed on assignment too, so 'A B' is stored as 'AB'; assigning null or
            // empty lets the getter derive from the label again.
            set { _id = (value == null) ? null : value.Replace(" ", ""); }
        }

        /// <summary>
        /// 从XML节点加载
        /// </summary>
        /// <param name="node"></param>
        internal void LoadFromXML(IXMLNode node) {
            // Lists saved before 2.2.4 store each item field as an 'a:' child element, later ones
            // as attributes; the version strings are compared through EvaluateVersion. The older
            // layout carries no EditorName or FilterEditorName, so those keep their current
            // values.
            if (BRITETIXHelper.EvaluateVersion(_list.Version) < BRITETIXHelper.EvaluateVersion("2.2.4")) {
                DisplayLabel = XmlHelper.ReadStrFromXML(node, "a:DisplayLabel", null);
                DisplayExpr = XmlHelper.ReadStrFromXML(node, "a:DisplayExpr", null);
                DisplayWidth = XmlHelper.ReadIntFromXML(node, "a:DisplayWidth", BRITETIXLabeledEditList.ConDefDisplayWidth);

                WidthWeight = XmlHelper.ReadIntFromXML(node, "a:WidthWeight", BRITETIXLabeledEditList.ConDefWidthWeight);
                ForceNewLine = XmlHelper.ReadBoolFromXML(node, "a:ForceNewLine", false);

                SaveFieldName = XmlHelper.ReadStrFromXML(node, "a:SaveFieldName", null);
                IsPasswordChar = XmlHelper.ReadBoolFromXML(node, "a:IsPasswordChar", false);
                EditFieldName = XmlHelper.ReadStrFromXML(node, "a:EditFieldName", null);
                VisibleCondition = XmlHelper.ReadStrFromXML(node, "a:VisibleCondition", null);
                DefFilterCondition = XmlHelper.ReadStrFromXML(node, "a:DefFilterCondition", null);
                EnableCondition = XmlHelper.ReadStrFromXML(node, "a:EnableCondition", null);
                SaveRule = XmlHelper.ReadStrFromXML(node, "a:SaveRule", null);
                NullValDisplayStr = XmlHelper.ReadStrFromXML(node, "a:NullValDisplayStr", null);

                // _id is assigned directly, bypassing the Identity setter, so spaces in the stored
                // value are kept.
                _id = XmlHelper.ReadStrFromXML(node, "a:Identity", null);
                MergeId = XmlHelper.ReadIntFromXML(node, "a:MergeID", 0);
                EditTextIsDisplayText = XmlHelper.ReadBoolFromXML(node, "a:EditTextIsDisplayText", true);
                IsTitle = XmlHelper.ReadBoolFromXML(node, "a:IsTitle", false);

            } else {
                DisplayLabel = XmlHelper.ReadStrFromXMLAttr(node, "DisplayLabel", null);
                DisplayExpr = XmlHelper.ReadStrFromXMLAttr(node, "DisplayExpr", null);
                DisplayWidth = XmlHelper.ReadIntFromXMLAttr(node, "DisplayWidth", BRITETIXLabeledEditList.ConDefDisplayWidth);

                WidthWeight = XmlHelper.ReadIntFromXMLAttr(node, "WidthWeight", BRITETIXLabeledEditList.ConDefWidthWeight);
                ForceNewLine = XmlHelper.ReadBoolFromXMLAttr(node, "ForceNewLine", false);

                SaveFieldName = XmlHelper.ReadStrFromXMLAttr(node, "SaveFieldName", null);
                IsPasswordChar = XmlHelper.ReadBoolFromXMLAttr(node, "IsPasswordChar", false);
                EditFieldName = XmlHelper.ReadStrFromXMLAttr(node, "EditFieldName", null);
                VisibleCondition = XmlHelper.ReadStrFromXMLAttr(node, "VisibleCondition", null);
                DefFilterCondition = XmlHelper.ReadStrFromXMLAttr(node, "DefFilterCondition", null);
                EnableCondition = XmlHelper.ReadStrFromXMLAttr(node, "EnableCondition", null);
                SaveRule = XmlHelper.ReadStrFromXMLAttr(node, "SaveRule", null);
                NullValDisplayStr = XmlHelper.ReadStrFromXMLAttr(node, "NullValDisplayStr", null);

                // Going through the properties trims the editor names.
                EditorName = XmlHelper.ReadStrFromXMLAttr(node, "EditorName", null);
                FilterEditorName = XmlHelper.ReadStrFromXMLAttr(node, "FilterEditorName", null);
                _id = XmlHelper.ReadStrFromXMLAttr(node, "Identity", null);
                MergeId = XmlHelper.ReadIntFromXMLAttr(node, "MergeID", 0);
                EditTextIsDisplayText = XmlHelper.ReadBoolFromXMLAttr(node, "EditTextIsDisplayText", true);
                IsTitle = XmlHelper.ReadBoolFromXMLAttr(node, "IsTitle", false);
            }
            // Extension property definitions are read from the c:ExtPropDefs child in both
            // layouts.
            GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node.Childs["c:ExtPropDefs"], ExtProps);
        }
        
        /// <summary>
        /// 保存到XML节点
        /// </summary>
        /// <param name="node"></param>
        internal void SaveToXML(IXMLNode node)
        {
            // Items are always written in the attribute layout, which is the one the loader picks
            // for 2.2.4 and later.
            XmlHelper.WriteStrToXMLAttr(node, "DisplayLabel", DisplayLabel);
            XmlHelper.WriteStrToXMLAttr(node, "DisplayExpr", DisplayExpr);
            // The last argument is the same default the loader falls back to for this attribute.
            XmlHelper.WriteIntToXMLAttr(node, "DisplayWidth", DisplayWidth, BRITETIXLabeledEditList.ConDefDisplayWidth);

            XmlHelper.WriteIntToXMLAttr(node, "WidthWeight", WidthWeight, BRITETIXLabeledEditList.ConDefWidthWeight);
            XmlHelper.WriteBoolToXMLAttr(node, "ForceNewLine", ForceNewLine, false);

            XmlHelper.WriteStrToXMLAttr(node, "SaveFieldName", SaveFieldName);
            XmlHelper.WriteBoolToXMLAttr(node, "IsPasswordChar", IsPasswordChar, false);
            XmlHelper.WriteStrToXMLAttr(node, "EditFieldName", EditFieldName);

            XmlHelper.WriteStrToXMLAttr(node, "EnableCondition", EnableCondition);
            XmlHelper.WriteStrToXMLAttr(node, "VisibleCondition", VisibleCondition);
            XmlHelper.WriteStrToXMLAttr(node, "DefFilterCondition", DefFilterCondition);
            XmlHelper.WriteStrToXMLAttr(node, "SaveRule", SaveRule);
            XmlHelper.WriteStrToXMLAttr(node, "NullValDisplayStr", NullValDisplayStr);
            XmlHelper.WriteIntToXMLAttr(node, "MergeID", MergeId, 0);

            XmlHelper.WriteStrToXMLAttr(node, "EditorName", EditorName);
            XmlHelper.WriteStrToXMLAttr(node, "FilterEditorName", FilterEditorName);
            // Only the explicit _id is written, so an identity derived from DisplayLabel is not
            // stored and is derived again after loading.
            XmlHelper.WriteStrToXMLAttr(node, "Identity", _id);
            XmlHelper.WriteBoolToXMLAttr(node, "EditTextIsDisplayText", EditTextIsDisplayText, true);
            XmlHelper.WriteBoolToXMLAttr(node, "IsTitle", IsTitle, false);
            // The c:ExtPropDefs child is added only when there are definitions to write.
            if (ExtProps.Count > 0)
            {
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), ExtProps);
            }
        }

    }

    /// <summary>
    /// 集合项列表定义
    /// </summary>
    public class BRITETIXLabeledEditList
    {

        /// <summary>
        /// Default width of an item's value control; GetLabelMinWidth returns it too.
        /// </summary>
        public const int ConDefDisplayWidth = 80;
        public const int ConDefWidthWeight = 1;

        private string _refDatabaseName;
        private string _refTableName;
        private int _rowItemCount;
        /// <summary>
        /// Layout version of the data being read; internal so items can read it. It is 2.2.5 after
        /// construction and after each LoadFromXML, and holds the document's version only while
        /// items load.
        /// </summary>
        internal string Version;

        /// <summary>
        /// Items in display order; Insert is the only place that adds to it, always a new item, so
        /// it never holds null.
        /// </summary>
        readonly List<BRITETIXLabeledEditItem> _list;
        readonly GSPDBRecordGridRules _rules;
        readonly BRITETIXExtPropDefs _extProps;
        private bool _showFilterRow;
        private GSPDBTotalStyle _totalStyle;

        public BRITETIXLabeledEditList()        
        {
            _list = new List<BRITETIXLabeledEditItem>();
            _rules = new GSPDBRecordGridRules();
            _extProps = new BRITETIXExtPropDefs();
            Version = "2.2.5";
            _showFilterRow = true;
            // DefRowItemCount is virtual, so a derived list can set its own default here; it is
            // also the fallback when reading and the default passed when writing.
            _rowItemCount = DefRowItemCount();
        }

        /// <summary>
        /// 每行项数
        /// </summary>
        public int RowItemCount
        {
            get { return _rowItemCount; }
            set { _rowItemCount = value; }
        }

        /// <summary>
        /// 列表引用数据库
        /// </summary>
        public string RefDatabaseName
        {
            get { return _refDatabaseName; }
            set { _refDatabaseName = value; }
        }
        /// <summary>
        /// 列表引用表
        /// </summary>
        public string RefTableName
        {
            get { return _refTableName; }
            set { _refTableName = value; }
        }

        /// <summary>
        /// 是否显示过滤行
        /// </summary>
        public bool ShowFilterRow
        {
            get { return _showFilterRow; }
            set{_showFilterRow = value;}
        }

        /// <summary>
        /// 纪录集合合计方式
        /// </summary>
        public GSPDBTotalStyle TotalStyle {
            get { return _totalStyle; }
            set { _totalStyle = value; }
        }

        /// <summary>
        /// 规则集合
        /// </summary>
        public GSPDBRecordGridRules Rules
        {
            get { return _rules; }
        }

        /// <summary>
        /// 扩展属性集合
        /// </summary>
        public BRITETIXExtPropDefs ExtProps
        {
            get { return _extProps; }
        }

        /// <summary>
        /// 项数
        /// </summary>
        public int Count{get{return _list.Count;}}

        /// <summary>
        /// 返回指定项
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BRITETIXLabeledEditItem this[int index]{get{return _list[index];}}

        /// <summary>
        /// 获取每行高度
        /// </summary>
        /// <returns></returns>
        protected virtual int GetRowHeight()
        {
            // Row height, label width and label alignment are virtual layout hooks that a derived
            // list can override; the base returns 25, the default display width and left
            // justification.
            return 25;
        }

        /// <summary>
        /// 获取标签最小宽度
        /// </summary>
        /// <returns></returns>
        protected virtual int GetLabelMinWidth()
        {
            return BRITETIXLabeledEditList.ConDefDisplayWidth;
        }
        
        /// <summary>
        /// 获取标签对齐方式
        /// </summary>
        /// <returns></returns>
        protected virtual BRITETIXHorzAlignment GetLabelHorzAlignment()
        {
            return BRITETIXHorzAlignment.haLeftJustify;
        }        

        protected virtual int DefRowItemCount()
        {
            return 1;
        }

        /// <summary>
        /// 添加
        /// </summary>
        public BRITETIXLabeledEditItem Add()
        {
            // Index -1 means append at the end.
            return Insert(-1);
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="index"></param>
        /// <param name="displayLabel"></param>
        /// <returns></returns>
        public BRITETIXLabeledEditItem Insert(int index,string displayLabel)
        {
            // The label is set after the item is created, so its derived Identity follows this
            // label unless an explicit one is set.
            var result = Insert(index);
            result.DisplayLabel = displayLabel;
            return result;
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public BRITETIXLabeledEditItem Insert(int index)
        {
            var result = new BRITETIXLabeledEditItem(this);
            // -1 appends; any other value goes to List.Insert, which accepts 0 to Count and throws
            // outside that range.
            if (index == -1) {
                _list.Add(result);
            } else {
                _list.Insert(index, result);
            }
            return result;            
        }

        /// <summary>
        /// 返回指定项下标
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf(BRITETIXLabeledEditItem item)
        {
            return _list.IndexOf(item);
        }

        /// <summary>
        /// 返回指定属性名的下标
        /// </summary>
        /// <param name="displayLabel"></param>
        /// <returns></returns>
        public int IndexOf(string displayLabel)
        {
            // Find returns null for an unknown label and List.IndexOf(null) then gives -1, since
            // the list never holds null; Delete ignores -1, so Remove of an unknown label does
            // nothing.
            return IndexOf(Find(displayLabel));
        }
        public int IndexOfIdentity(string id)
        {
            return IndexOf(FindByIdentity(id));
        }

        /// <summary>
        /// 查找指定属性名的项
        /// </summary>
        /// <param name="displayLabel"></param>
        /// <returns></returns>
        public BRITETIXLabeledEditItem Find(string displayLabel)
        {
            // Matching lowercases both sides and returns the first item in list order; items with
            // a null label are skipped, so 'name' finds an item labeled 'Name'.
            if (displayLabel == null) { return null; }

            var keyName = displayLabel.ToLower();
            foreach (var item in _list)
            {
                if (item.DisplayLabel != null && item.DisplayLabel.ToLower().Equals(keyName))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 按标识查找项
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BRITETIXLabeledEditItem FindByIdentity(string id)
        {
            // Compares against the computed Identity, so an item with no explicit id is found by
            // its cleaned label, e.g. 'unitprice' matches label 'Unit Price:'. The search key
            // itself is only lowercased, so 'unit price' would not match.
            if (id == null) { return null; }

            var keyName = id.ToLower();
            foreach (var item in _list)
            {
                if (item.Identity != null && item.Identity.ToLower().Equals(keyName))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// 删除指定项
        /// </summary>
        /// <param name="index"></param>
        public void Delete(int index)
        {
            // -1, the not-found result of the IndexOf methods, is ignored; any other index goes
            // straight to RemoveAt.
            if (index == -1) { return; }
            _list.RemoveAt(index);
        }

        /// <summary>
        /// 按属性删除指定项
        /// </summary>
        /// <param name="displayLabel"></param>
        public void Remove(string displayLabel){Delete(IndexOf(displayLabel));}        
        public void RemoveByIdentity(string id) { Delete(IndexOfIdentity(id)); }


        /// <summary>
        /// 清空
        /// </summary>
        public void Clear(){_rules.Clear(); _list.Clear(); _extProps.Clear();}

        /// <summary>
        /// 移动项
        /// </summary>
        /// <param name="fromIndex"></param>
        /// <param name="toIndex"></param>
        public void Move(int fromIndex ,int toIndex)
        {
            // Items between the two positions shift by one and the moved item lands at toIndex,
            // e.g. moving 1 to 3 in [A,B,C,D] gives [A,C,D,B], and moving 3 to 1 gives [A,D,B,C].
            // Equal indexes change nothing.
            var item = _list[fromIndex];
            if (fromIndex < toIndex)
            {
                for (var i = fromIndex; i < toIndex; i++)
                {
                    _list[i] = _list[i+1];
                }
                _list[toIndex] =item;
            }
            else if (fromIndex > toIndex)
            {
                for (var i = fromIndex; i > toIndex; i--)
                {
                    _list[i] = _list[i - 1];
                }
                _list[toIndex] = item;
            }
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <param name="source"></param>
        public void Assign(BRITETIXLabeledEditList source)
        {
            // Copies by round-tripping through a new XML document, so this list ends up with its
            // own item objects; LoadFromXML clears the current content first.
            var doc = XMLUtils.Create();
            source.SaveToXML(doc);
            LoadFromXML(doc);
        }

        /// <summary>
        /// 从XML节点加载
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXML(IXMLNode node)
        {
            // Clear empties items, rules and extension definitions only; the scalar options are
            // then overwritten from the node, falling back to the same values a new list starts
            // with.
            Clear();
            _refDatabaseName = XmlHelper.ReadStrFromXML(node, "a:RefDataBaseName", null);
            _refTableName = XmlHelper.ReadStrFromXML(node, "a:RefTableName", null);
            _showFilterRow = XmlHelper.ReadBoolFromXML(node, "a:ShowFilterRow", true);
            // TotalStyle is stored as its integer value, with 0 as the fallback.
            _totalStyle = (GSPDBTotalStyle) XmlHelper.ReadIntFromXML(node, "a:TotalStyle", 0);
            _rowItemCount = XmlHelper.ReadIntFromXML(node, "a:RowItemCount", DefRowItemCount());
            // Version must hold the document's version while items load, since each item picks its
            // layout from it; an empty version is treated as the current 2.2.5 layout.
            Version = node.Attributes["Version"].AsString;
            if (Version == "") Version = "2.2.5";
            // The version is handed to the grid settings builder before any item or extension
            // definition is read.
            GSPDBGridSettingXMLBuilder.SetDataVersion(Version);
            var nodeItems = node.Childs["c:Items"];
            if (nodeItems != null)
            {
                // Each child of c:Items is appended through Add in document order, so item order
                // survives a save and load.
                for (var i = 0; i < nodeItems.Childs.Count; i++)
                {
                    Add().LoadFromXML(nodeItems.Childs[i]);
                }
            }
            GSPDBGridSettingXMLBuilder.ReadExtPropDefs(node.Childs["c:ExtPropDefs"], _extProps);
            GSPDBRecordGridSettingXMLReader.ReadGridRules(node.Childs["c:Rules"], _rules);
            // Once loading is done, the list in memory is in the current form, so Version is reset
            // and SaveToXML will stamp 2.2.5.
            Version = "2.2.5";
        }

        /// <summary>
        /// 从XML文档加载
        /// </summary>
        /// <param name="doc"></param>
        public void LoadFromXML(IXMLDocument doc)
        {
            // A document without a root element loads nothing and leaves the list unchanged, since
            // Clear is never reached.
            if (doc.DocumentElement != null)
            {
                LoadFromXML(doc.DocumentElement);
            }
        }

        /// <summary>
        /// 从XML文档加载
        /// </summary>
        /// <param name="filename"></param>
        public void LoadFromXML(string filename)
        {
            var doc = XMLUtils.Create();
            doc.LoadFromFile(filename);
            LoadFromXML(doc);
        }

        /// <summary>
        /// 保存到XML节点
        /// </summary>
        /// <param name="node"></param>
        public void SaveToXML(IXMLNode node)
        {
            // List options are written as 'a:' child elements while items use attributes; the last
            // argument of each boolean and integer write is the default the loader falls back to.
            XmlHelper.WriteStrToXML(node, "a:RefDataBaseName", _refDatabaseName);
            XmlHelper.WriteStrToXML(node, "a:RefTableName", _refTableName);
            XmlHelper.WriteBoolToXML(node, "a:ShowFilterRow", _showFilterRow, true);
            XmlHelper.WriteIntToXML(node, "a:TotalStyle", (int)TotalStyle, 0);
            XmlHelper.WriteIntToXML(node, "a:RowItemCount", _rowItemCount,DefRowItemCount());

            // Version is written as an attribute; since it is 2.2.5 outside a load, LoadFromXML
            // will read these items from attributes.
            node.Attributes["Version"].AsString = Version;
            // Items go under c:Items as o:Item children in list order, the order LoadFromXML reads
            // them back in.
            var nodeItems = node.AddChild("c:Items");
            for (var i = 0; i < Count; i++)
            {
                this[i].SaveToXML(nodeItems.AddChild("o:Item"));
            }
            // Extension definitions and rules get their child nodes only when they have entries.
            if (_extProps.Count > 0)
            {
                GSPDBGridSettingXMLBuilder.WriteExtPropDefs(node.AddChild("c:ExtPropDefs"), _extProps);
            }
            if (_rules.Count > 0) {
                GSPDBRecordGridSettingXMLWriter.WriteGridRules(node.AddChild("c:Rules"), _rules);
            }
            
        }

        /// <summary>
        /// 保存到XML文档
        /// </summary>
        /// <param name="doc"></param>
        public void SaveToXML(IXMLDocument doc)
        {
            // A document without a root gets o:LabeledEditList with the a, c and o prefixes
            // declared; an existing root is written into as it is.
            if (doc.DocumentElement == null)
            {
                doc.CreateElement("o:LabeledEditList");
                doc.DocumentElement.AddAttribute("xmlns:a").AsString = "attribute";
                doc.DocumentElement.AddAttribute("xmlns:c").AsString = "collection";
                doc.DocumentElement.AddAttribute("xmlns:o").AsString = "object";
            }
            SaveToXML(doc.DocumentElement);
        }

        /// <summary>
        /// 保存到XML文档
        /// </summary>
        /// <param name="filename"></param>
        public void SaveToXML(string filename)
        {
            // A fresh document is built, so the file holds only this list's content.
            var doc = XMLUtils.Create();
            SaveToXML(doc);
            doc.SaveToFile(filename);
        }

    }
}
