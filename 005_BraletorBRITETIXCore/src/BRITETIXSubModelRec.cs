/*
 * Defines sub-model configuration data: an ordered list of SQL entries, a definition for each
 * table, and the list of table definitions. Each can be written to and read from XML nodes and
 * binary streams through BRITETIXHelper. TGSPSubModelTableInfos owns its TGSPSubModelTableInfo
 * items and creates them through Insert. On load it builds each item and passes it its XML child
 * or the next part of the stream, in order. The stream formats are positional, so every
 * SaveToStream and its matching LoadFromStream must keep the same field order. A static
 * UnityContainer maps field and table kinds to registered builders and creates instances from
 * them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.Common.Xml;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core
{
  /// <summary>
  /// 子模型SQL列表
  /// </summary>
  public class TGSPSubModelSQLInfos : List<TGSPSubModelSQLInfo>
  {
    /// <summary>
    /// Appends a new empty entry by delegating to Insert with the -1 sentinel.
    /// </summary>
    public TGSPSubModelSQLInfo Add()
    {
      return Insert(-1);
    }

    /// <summary>
    /// Creates a fresh TGSPSubModelSQLInfo and places it. An index of -1 appends it at the end. Any
    /// other value goes to List.Insert, which accepts 0..Count and throws
    /// ArgumentOutOfRangeException outside that range. The new entry is returned so the caller can
    /// fill it in.
    /// </summary>
    public TGSPSubModelSQLInfo Insert(int index)
    {
      TGSPSubModelSQLInfo result = new TGSPSubModelSQLInfo();
      if (index != -1)
      {
        Insert(index, result);
      }
      else
      {
        Add(result);
      }
      return result;
    }

    public void Delete(int index)
    {
      RemoveAt(index);
    }

    /// <summary>
    /// Each child of the node becomes one new entry, in the order the children appear, appended
    /// after any entries already in the list. The entry then reads its own data from that child.
    /// </summary>
    public void LoadFromXML(IXMLNode node)
    {
      TGSPSubModelSQLInfo item;
      foreach (IXMLNode iNode in node.Childs)
      {
        item = Add();
        item.LoadFromXML(iNode);
      }
    }

    public void SaveToXML(IXMLNode node)
    {
      // Removes the node's existing children first, so the node ends up with exactly one
      // "o:SQLInfo" child per entry, in list order. An empty list leaves the node with no
      // children.
      node.Childs.Clear();
      if (Count > 0)
      {
        for (int i = 0; i < Count; i++)
        {
          this[i].SaveToXML(node.AddChild("o:SQLInfo"));
        }
      }
    }

    /// <summary>
    /// 从Stream中读取数据
    /// </summary>
    /// <param name="stream"></param>
    public void LoadFromStream(Stream stream)
    {
      // Clearing first makes the list mirror the stream instead of adding to earlier contents.
      Clear();
      // Format: the count written by SaveToStream, followed by that many entry payloads, read back
      // in the same order.
      int count = BRITETIXHelper.ReadIntFromStream(stream);
      for (int i = 0; i < count; i++)
      {
        TGSPSubModelSQLInfo item = Add();
        item.LoadFromStream(stream);
      }
    }

    /// <summary>
    /// 删除当前项并且将其插入到指定位置
    /// </summary>
    /// <param name="fromIndex">原始索引</param>
    /// <param name="toIndex">目的索引</param>
    public void Move(int fromIndex, int toIndex)
    {
      // toIndex is taken relative to the list after the removal. For example, with [A, B, C],
      // Move(0, 2) removes A to give [B, C] and then inserts it at 2, giving [B, C, A]. Valid
      // toIndex values run from 0 to Count - 1; out-of-range indexes throw from RemoveAt or
      // Insert.
      TGSPSubModelSQLInfo tempInfo = this[fromIndex];
      RemoveAt(fromIndex);
      Insert(toIndex, tempInfo);
    }

    /// <summary>
    /// 写到Stream中
    /// </summary>
    /// <param name="stream"></param>
    public void SaveToStream(Stream stream)
    {
      // The count goes first so LoadFromStream knows how many entries to read back.
      BRITETIXHelper.WriteIntToStream(stream, Count);
      for (int i = 0; i < Count; i++)
      {
        this[i].SaveToStream(stream);
      }
    }
  }

  /// <summary>
  /// 子模型表定义
  /// </summary>
  public class TGSPSubModelTableInfo
  {
    private bool _isPropTable;

    private string _fromSelect;

    private string _catalog;

    private int _primaryKeyMinVal;

    private string _extData;

    private bool _commandEnable;

    private bool _applyUpdateEnable;

    private bool _discardMacroDefs;

    /// <summary>
    /// The list that contains this table. Index searches it, and LoadFromXML reads the format
    /// version through its Owner.
    /// </summary>
    private TGSPSubModelTableInfos _owner;

    private string _sourceDatabaseName;

    /// <summary>
    /// May stay empty; the ResultDatabaseName getter then returns the source database name instead.
    /// </summary>
    private string _resultDatabaseName;

    private string _sourceTableName;

    /// <summary>
    /// May stay empty; the ResultTableName getter then returns the source table name instead.
    /// </summary>
    private string _resultTableName;

    private string _displayName;

    private string _aliasName;

    private IGSPExtPropDefs _extPropDefs;

    private TGSPSubModelFieldInfos _fieldInfos;

    private string _filter;

    private TDelimiterStrings _filterByMasterFieldNames;

    private TDelimiterStrings _filterMasterFieldNames;

    private TDelimiterStrings _sortFieldNames;

    private TGSPSubModelRuleDefs _insertRuleDefs;

    private TGSPSubModelRuleDefs _deleteRuleDefs;

    private TGSPSubModelRuleDefs _moveRuleDefs;

    private TGSPSubModelRuleDefs _modifyRuleDefs;

    private TGSPSubModelReadonlyRuleDefs _readonlyRuleDefs;

    private bool _isIntersectionSet;


    /// <summary>
    /// 子模型表定义
    /// </summary>
    /// <param name="owner"></param>
    public TGSPSubModelTableInfo(TGSPSubModelTableInfos owner)
    {
      // These defaults (CommandEnable and ApplyUpdateEnable true, PrimaryKeyMinVal 1) are the same
      // values LoadFromXML uses when the matching elements are missing.
      _owner = owner;
      _commandEnable = true;
      _applyUpdateEnable = true;
      _primaryKeyMinVal = 1;
      // The field list is given the owning table list, not this table.
      _fieldInfos = new TGSPSubModelFieldInfos(owner);
      _sortFieldNames = new TDelimiterStrings(',', true, true);
      _extPropDefs = new BRITETIXExtPropDefs();
      // The four rule lists take this table as their owner; the readonly rule list is created
      // without one.
      _insertRuleDefs = new TGSPSubModelRuleDefs(this);
      _deleteRuleDefs = new TGSPSubModelRuleDefs(this);
      _moveRuleDefs = new TGSPSubModelRuleDefs(this);
      _modifyRuleDefs = new TGSPSubModelRuleDefs(this);
      _readonlyRuleDefs = new TGSPSubModelReadonlyRuleDefs();
      _filterByMasterFieldNames = new TDelimiterStrings(',', true, true);
      _filterMasterFieldNames = new TDelimiterStrings(',', true, true);
    }

    /// <summary>
    /// 获取是否交集节点信息，但是需要获取父元素，只有明细表才有交集选项
    /// </summary>
    public bool IsIntersectionSet
    {
      get { return _isIntersectionSet; }
      set { _isIntersectionSet = value; }
    }

    public int Index
    {
      get
      {
        // Linear search of the owning list; returns -1 if this table is no longer in it.
        int result = _owner.IndexOf(this);
        return result;
      }
    }

    /// <summary>
    /// 来源表的数据库名
    /// </summary>
    public string SourceDatabaseName
    {
      get { return _sourceDatabaseName; }
      set
      {
        // The string setters in this class share one pattern: null or empty becomes string.Empty,
        // and other values are trimmed. The inequality check compares the raw value, so assigning
        // " Orders " when "Orders" is stored still runs and stores "Orders".
        if (_sourceDatabaseName != value)
        {
          _sourceDatabaseName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 结果表的数据库名
    /// </summary>
    public string ResultDatabaseName
    {
      get
      {
        string result;
        // Falls back to the source database name when no separate result database is stored. With
        // only a source database set, both names therefore read the same.
        if (string.IsNullOrEmpty(_resultDatabaseName))
        {
          result = _sourceDatabaseName;
        }
        else
        {
          result = _resultDatabaseName;
        }
        return result;
      }
      // Unlike the other setters there is no change check; the value is always normalized and
      // stored.
      set { _resultDatabaseName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim(); }
    }

    /// <summary>
    /// 来源表的表名
    /// </summary>
    public string SourceTableName
    {
      get { return _sourceTableName; }
      set
      {
        if (_sourceTableName != value)
        {
          _sourceTableName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 结果表的表名
    /// </summary>
    public string ResultTableName
    {
      get
      {
        string result;
        // Same fallback as ResultDatabaseName: an empty result table name reports the source table
        // name.
        if (string.IsNullOrEmpty(_resultTableName))
        {
          result = _sourceTableName;
        }
        else
        {
          result = _resultTableName;
        }
        return result;
      }
      set
      {
        if (_resultTableName != value)
        {
          _resultTableName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 显示名称
    /// </summary>
    public string DisplayName
    {
      get { return _displayName; }
      set
      {
        if (_displayName != value)
        {
          _displayName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 字段别名
    /// </summary>
    public string AliasName
    {
      get { return _aliasName; }
      set
      {
        if (_aliasName != value)
        {
          _aliasName = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 扩展属性列表
    /// </summary>
    public IGSPExtPropDefs ExtPropDefs
    {
      get { return _extPropDefs; }
    }

    /// <summary>
    /// 否为新建表
    /// </summary>
    public bool IsNewTable
    {
      // A table counts as new when it has no source table name. This flag decides whether filter
      // data is saved and loaded, in both XML and stream form.
      get { return string.IsNullOrEmpty(_sourceTableName); }
    }

    /// <summary>
    /// 字段列表
    /// </summary>
    public TGSPSubModelFieldInfos FieldInfos
    {
      get { return _fieldInfos; }
    }

    /// <summary>
    /// 过滤条件
    /// </summary>
    public string Filter
    {
      get { return _filter; }
      set
      {
        if (_filter != value)
        {
          _filter = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 主表的字段名
    /// </summary>
    public TDelimiterStrings FilterByMasterFieldNames
    {
      get { return _filterByMasterFieldNames; }
    }

    /// <summary>
    /// 过滤条件中的明细字段名
    /// </summary>
    public TDelimiterStrings FilterMasterFieldNames
    {
      get { return _filterMasterFieldNames; }
    }

    /// <summary>
    /// 排序字段列表
    /// </summary>
    public TDelimiterStrings SortFieldNames
    {
      get { return _sortFieldNames; }
    }

    /// <summary>
    /// 来源表全名（包括数据库名）
    /// </summary>
    public string SourceFullName
    {
      get
      {
        // Builds the qualified name from the properties. "Sales" and "Orders" give "Sales.Orders".
        // If only one part is set, that part is returned alone; if neither is set, the result is
        // null.
        if (!string.IsNullOrEmpty(SourceDatabaseName) && !string.IsNullOrEmpty(SourceTableName))
        {
          return string.Format("{0}.{1}", SourceDatabaseName, SourceTableName);
        }
        else if (!string.IsNullOrEmpty(SourceTableName))
        {
          return SourceTableName;
        }
        else if (!string.IsNullOrEmpty(SourceDatabaseName))
        {
          return SourceDatabaseName;
        }
        else
        {
          return null;
        }
      }
      set
      {
        // Null or empty clears both parts.
        if (string.IsNullOrEmpty(value))
        {
          SourceTableName = string.Empty;
          SourceDatabaseName = string.Empty;
          return;
        }
        // Splits on '.'. A single part such as "Orders" sets only the table name and leaves the
        // database name unchanged. "Sales.Orders" sets database "Sales" and table "Orders". Any
        // parts after the second are not used.
        TStringDynArray names = BRITETIXHelper.ExtractDelimitedStrings(value, '.');
        if (names.Count == 1)
        {
          SourceTableName = value;
          return;
        }
        SourceDatabaseName = names[0];
        SourceTableName = names[1];
      }
    }

    /// <summary>
    /// 结果表全名（包括数据库名）
    /// </summary>
    public string ResultFullName
    {
      get
      {
        // Reads through ResultDatabaseName and ResultTableName, which fall back to the source
        // names. A table with no result names set therefore yields the same value as
        // SourceFullName.
        if (!string.IsNullOrEmpty(ResultDatabaseName) && !string.IsNullOrEmpty(ResultTableName))
        {
          return string.Format("{0}.{1}", ResultDatabaseName, ResultTableName);
        }
        else if (!string.IsNullOrEmpty(ResultTableName))
        {
          return ResultTableName;
        }
        else if (!string.IsNullOrEmpty(ResultDatabaseName))
        {
          return ResultDatabaseName;
        }
        else
        {
          return null;
        }
      }
      set
      {
        if (string.IsNullOrEmpty(value))
        {
          ResultTableName = string.Empty;
          ResultDatabaseName = string.Empty;
          return;
        }
        // Parsing mirrors the SourceFullName setter; a single part changes only the result table
        // name.
        TStringDynArray names = BRITETIXHelper.ExtractDelimitedStrings(value, '.');
        if (names.Count == 1)
        {
          ResultTableName = value;
          return;
        }
        ResultDatabaseName = names[0];
        ResultTableName = names[1];
      }
    }


    /// <summary>
    /// 是否属性表
    /// </summary>
    public bool IsPropTable
    {
      get { return _isPropTable; }
      set { _isPropTable = value; }
    }

    /// <summary>
    /// 物化视图的FROM子句
    /// </summary>
    public string FromSelect
    {
      get { return _fromSelect; }
      set
      {
        if (_fromSelect != value)
        {
          _fromSelect = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 表的目录名
    /// </summary>
    public string Catalog
    {
      get { return _catalog; }
      set
      {
        if (_catalog != value)
        {
          _catalog = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 主键最小值
    /// </summary>
    public int PrimaryKeyMinVal
    {
      get { return _primaryKeyMinVal; }
      set { _primaryKeyMinVal = value; }
    }

    /// <summary>
    /// 扩展数据
    /// </summary>
    public string ExtData
    {
      get { return _extData; }
      set
      {
        if (_extData != value)
        {
          _extData = string.IsNullOrEmpty(value) ? string.Empty : value.Trim();
        }
      }
    }

    /// <summary>
    /// 表是否允许命令
    /// </summary>
    public bool CommandEnable
    {
      get { return _commandEnable; }
      set { _commandEnable = value; }
    }

    /// <summary>
    /// 表是否允许修改
    /// </summary>
    public bool ApplyUpdateEnable
    {
      get { return _applyUpdateEnable; }
      set { _applyUpdateEnable = value; }
    }

    /// <summary>
    /// 是否抛掉宏定义
    /// </summary>
    public bool DiscardMacroDefs
    {
      get { return _discardMacroDefs; }
      set { _discardMacroDefs = value; }
    }

    /// <summary>
    /// 插入规则列表
    /// </summary>
    public TGSPSubModelRuleDefs InsertRuleDefs
    {
      get { return _insertRuleDefs; }
      set { _insertRuleDefs = value; }
    }

    /// <summary>
    /// 删除规则列表
    /// </summary>
    public TGSPSubModelRuleDefs DeleteRuleDefs
    {
      get { return _deleteRuleDefs; }
    }

    /// <summary>
    /// 移动规则列表
    /// </summary>
    public TGSPSubModelRuleDefs MoveRuleDefs
    {
      get { return _moveRuleDefs; }
    }

    /// <summary>
    /// 修改规则列表
    /// </summary>
    public TGSPSubModelRuleDefs ModifyRuleDefs
    {
      get { return _modifyRuleDefs; }
    }

    /// <summary>
    /// 只读规则列表
    /// </summary>
    public TGSPSubModelReadonlyRuleDefs ReadonlyRuleDefs
    {
      get { return _readonlyRuleDefs; }
    }

    /// <summary>
    /// 指定数据库是否结果数据库
    /// </summary>
    /// <param name="databaseName"></param>
    /// <returns></returns>
    public bool IsSameResultDatabase(string databaseName)
    {
      bool result;
      // Checks the raw result field, not the fallback property. When no result database is stored,
      // a name matches if it is the literal "Business" or equals the source database name.
      // string.Compare without options is case-sensitive and culture-sensitive.
      if (string.IsNullOrEmpty(_resultDatabaseName))
      {
        result = string.Compare(databaseName, "Business") == 0 || string.Compare(databaseName, _sourceDatabaseName) == 0;
      }
      else
      {
        result = string.Compare(databaseName, _resultDatabaseName) == 0;
      }
      return result;
    }

    /// <summary>
    /// 指定数据库是否来源数据库
    /// </summary>
    /// <param name="databaseName"></param>
    /// <returns></returns>
    public bool IsSameSourceDatabase(string databaseName)
    {
      bool result;
      // With no source database stored, only the literal "Business" matches. Otherwise the name
      // must equal the stored source database name under the same case-sensitive comparison.
      if (string.IsNullOrEmpty(_sourceDatabaseName))
      {
        result = string.Compare(databaseName, "Business") == 0;
      }
      else
      {
        result = string.Compare(databaseName, _sourceDatabaseName) == 0;
      }
      return result;
    }

    /// <summary>
    /// 写到XML中
    /// </summary>
    /// <param name="node"></param>
    public void SaveToXML(IXMLNode node)
    {
      // Names are written in qualified form; for versions from 2.0.6 on, LoadFromXML splits them
      // back through the FullName setters. The result name gets SourceFullName as its default
      // value, mirroring the getter's fallback.
      BRITETIXHelper.WriteStrToXML(node, "a:SourceTableName", this.SourceFullName, null);
      BRITETIXHelper.WriteStrToXML(node, "a:ResultTableName", this.ResultFullName, this.SourceFullName);
      BRITETIXHelper.WriteStrToXML(node, "a:FromSelect", _fromSelect, null);
      BRITETIXHelper.WriteStrToXML(node, "a:DisplayName", _displayName, null);
      BRITETIXHelper.WriteStrToXML(node, "a:AliasName", _aliasName, null);
      BRITETIXHelper.WriteStrToXML(node, "a:Catalog", _catalog, null);
      // The defaults passed here (1, true, true, false) match those LoadFromXML passes when
      // reading, so both sides agree on what a missing element means.
      BRITETIXHelper.WriteIntToXML(node, "a:PrimaryKeyMinVal", _primaryKeyMinVal, 1);
      BRITETIXHelper.WriteStrToXML(node, "a:ExtData", _extData, null);
      BRITETIXHelper.WriteStrToXML(node, "a:ExtPropDefs", _extPropDefs.AsString, null);
      BRITETIXHelper.WriteBoolToXML(node, "a:CommandEnable", _commandEnable, true);
      BRITETIXHelper.WriteBoolToXML(node, "a:ApplyUpdateEnable", _applyUpdateEnable, true);
      BRITETIXHelper.WriteBoolToXML(node, "a:IsPropTable", _isPropTable, false);
      BRITETIXHelper.WriteStrToXML(node, "a:SortFieldNames", _sortFieldNames.AsString, null);
      BRITETIXHelper.WriteBoolToXML(node, "a:DiscardMacroDefs", _discardMacroDefs, false);
      BRITETIXHelper.WriteBoolToXML(node, "a:IsIntersectionSet", _isIntersectionSet, false);
      // Filter data is written only for tables that have a source table name, matching the
      // IsNewTable check in LoadFromXML.
      if (!IsNewTable)
      {
        BRITETIXHelper.WriteStrToXML(node, "a:Filter", _filter, null);
        if (_filterByMasterFieldNames.Count > 0)
        {
          BRITETIXHelper.WriteStrToXML(node, "a:FilterByMasterFieldNames", _filterByMasterFieldNames.AsString, null);
        }
        if (_filterMasterFieldNames.Count > 0)
        {
          BRITETIXHelper.WriteStrToXML(node, "a:FilterMasterFieldNames", _filterMasterFieldNames.AsString, null);
        }
      }
      // Child collections are written only when non-empty. LoadFromXML clears any collection whose
      // node is missing, so an empty collection loads back as empty.
      if (_fieldInfos.Count > 0)
      {
        _fieldInfos.SaveToXML(node.AddChild("c:FieldInfos"));
      }
      if (_insertRuleDefs.Count > 0)
      {
        _insertRuleDefs.SaveToXML(node.AddChild("c:InsertRuleDefs"));
      }
      if (_deleteRuleDefs.Count > 0)
      {
        _deleteRuleDefs.SaveToXML(node.AddChild("c:DeleteRuleDefs"));
      }
      if (_moveRuleDefs.Count > 0)
      {
        _moveRuleDefs.SaveToXML(node.AddChild("c:MoveRuleDefs"));
      }
      if (_modifyRuleDefs.Count > 0)
      {
        _modifyRuleDefs.SaveToXML(node.AddChild("c:ModifyRuleDefs"));
      }
      if (_readonlyRuleDefs.Count > 0)
      {
        _readonlyRuleDefs.SaveToXML(node.AddChild("c:ReadonlyRuleDefs"));
      }
    }

    /// <summary>
    /// 存盘到数据流中
    /// </summary>
    /// <param name="stream"></param>
    public void SaveToStream(Stream stream)
    {
      // The binary layout is positional: each value is written in this exact order and
      // LoadFromStream reads in the same order. Adding, removing or reordering a field here must
      // be matched there. Raw fields are written, so empty result names stay empty rather than
      // taking the source fallback.
      BRITETIXHelper.WriteShortStringToStream(stream, _sourceDatabaseName);
      BRITETIXHelper.WriteShortStringToStream(stream, _resultDatabaseName);
      BRITETIXHelper.WriteShortStringToStream(stream, _sourceTableName);
      BRITETIXHelper.WriteShortStringToStream(stream, _resultTableName);
      // FromSelect, ExtData, the extended properties, the sort names and the filters are written
      // as memos, and the names as short strings. LoadFromStream uses the matching read calls.
      BRITETIXHelper.WriteMemoToStream(stream, _fromSelect);
      BRITETIXHelper.WriteShortStringToStream(stream, _displayName);
      BRITETIXHelper.WriteShortStringToStream(stream, _aliasName);
      BRITETIXHelper.WriteShortStringToStream(stream, _catalog);
      BRITETIXHelper.WriteIntToStream(stream, _primaryKeyMinVal);
      BRITETIXHelper.WriteMemoToStream(stream, _extData);
      BRITETIXHelper.WriteMemoToStream(stream, _extPropDefs.AsString);
      BRITETIXHelper.WriteBoolToStream(stream, _commandEnable);
      BRITETIXHelper.WriteBoolToStream(stream, _applyUpdateEnable);
      BRITETIXHelper.WriteBoolToStream(stream, _isPropTable);
      BRITETIXHelper.WriteMemoToStream(stream, _sortFieldNames.AsString);
      BRITETIXHelper.WriteBoolToStream(stream, _discardMacroDefs);
      BRITETIXHelper.WriteBoolToStream(stream, _isIntersectionSet);
      // The source table name is written earlier, so the reader can evaluate IsNewTable the same
      // way and know whether the three filter memos follow.
      if (!IsNewTable)
      {
        BRITETIXHelper.WriteMemoToStream(stream, _filter);
        BRITETIXHelper.WriteMemoToStream(stream, _filterByMasterFieldNames.AsString);
        BRITETIXHelper.WriteMemoToStream(stream, _filterMasterFieldNames.AsString);
      }
      // All six child collections are always written, even when empty, unlike in SaveToXML.
      _fieldInfos.SaveToStream(stream);
      _insertRuleDefs.SaveToStream(stream);
      _deleteRuleDefs.SaveToStream(stream);
      _moveRuleDefs.SaveToStream(stream);
      _modifyRuleDefs.SaveToStream(stream);
      _readonlyRuleDefs.SaveToStream(stream);
    }

    /// <summary>
    /// 从XML中加载
    /// </summary>
    /// <param name="iXMLNode"></param>
    public void LoadFromXML(IXMLNode iXMLNode)
    {
      // The format version comes from the owner of the owning list. Before 2.0.6, the database and
      // table names were four separate elements, and they are assigned straight to the fields
      // without trimming. Later versions store qualified names, which go through the FullName
      // setters.
      if (_owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.6"))
      {
        _sourceDatabaseName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:DatabaseName", null);
        _resultDatabaseName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:ResultDatabaseName", null);
        _sourceTableName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:TableName", null);
        _resultTableName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:ResultTableName", null);
      }
      else
      {
        this.SourceFullName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:SourceTableName", null);
        this.ResultFullName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:ResultTableName", null);
      }
      // Before 2.0.8 these elements carried a "Table" prefix, and the extended properties were
      // stored under "a:GetSubModelExtProps".
      if (_owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.8"))
      {
        _displayName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:TableDisplayName", null);
        _aliasName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:TableAliasName", null);
        _catalog = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:TableCatalog", null);
        _primaryKeyMinVal = BRITETIXHelper.ReadIntFromXML(iXMLNode, "a:TablePrimaryKeyMinVal", 1);
        _extData = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:TableExtData", null);
        _extPropDefs.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:GetSubModelExtProps", null);
      }
      else
      {
        _displayName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:DisplayName", null);
        _aliasName = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:AliasName", null);
        _catalog = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:Catalog", null);
        _primaryKeyMinVal = BRITETIXHelper.ReadIntFromXML(iXMLNode, "a:PrimaryKeyMinVal", 1);
        _extData = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:ExtData", null);
        _extPropDefs.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:ExtPropDefs", null);
      }
      _fromSelect = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:FromSelect", null);
      _commandEnable = BRITETIXHelper.ReadBoolFromXML(iXMLNode, "a:CommandEnable", true);
      _applyUpdateEnable = BRITETIXHelper.ReadBoolFromXML(iXMLNode, "a:ApplyUpdateEnable", true);
      _isPropTable = BRITETIXHelper.ReadBoolFromXML(iXMLNode, "a:IsPropTable", false);
      _sortFieldNames.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:SortFieldNames", null);
      _discardMacroDefs = BRITETIXHelper.ReadBoolFromXML(iXMLNode, "a:DiscardMacroDefs", false);
      _isIntersectionSet = BRITETIXHelper.ReadBoolFromXML(iXMLNode, "a:IsIntersectionSet", false);
      // Depends on the source table name loaded above, so the name must be read first. For a new
      // table the filter fields are not touched and keep whatever values they had.
      if (!IsNewTable)
      {
        _filter = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:Filter", null);
        _filterByMasterFieldNames.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:FilterByMasterFieldNames", null);
        // Files before 2.0.9 stored this list under "a:FilterByDetailFieldNames".
        if (_owner.Owner.Version < BRITETIXHelper.EvaluateVersion("2.0.9"))
        {
          _filterMasterFieldNames.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:FilterByDetailFieldNames", null);
        }
        else
        {
          _filterMasterFieldNames.AsString = BRITETIXHelper.ReadStrFromXML(iXMLNode, "a:FilterMasterFieldNames", null);
        }
      }
      // Each child collection is loaded from its node if present and cleared otherwise, so no
      // entries from an earlier state survive a reload.
      IXMLNode subNode = iXMLNode.FindSingleChildByName("c:FieldInfos");
      if (subNode != null)
      {
        _fieldInfos.LoadFromXML(subNode);
      }
      else
      {
        _fieldInfos.Clear();
      }
      subNode = iXMLNode.FindSingleChildByName("c:InsertRuleDefs");
      if (subNode != null)
      {
        _insertRuleDefs.LoadFromXML(subNode);
      }
      else
      {
        _insertRuleDefs.Clear();
      }
      subNode = iXMLNode.FindSingleChildByName("c:DeleteRuleDefs");
      if (subNode != null)
      {
        _deleteRuleDefs.LoadFromXML(subNode);
      }
      else
      {
        _deleteRuleDefs.Clear();
      }
      subNode = iXMLNode.FindSingleChildByName("c:MoveRuleDefs");
      if (subNode != null)
      {
        _moveRuleDefs.LoadFromXML(subNode);
      }
      else
      {
        _moveRuleDefs.Clear();
      }
      subNode = iXMLNode.FindSingleChildByName("c:ModifyRuleDefs");
      if (subNode != null)
      {
        _modifyRuleDefs.LoadFromXML(subNode);
      }
      else
      {
        _modifyRuleDefs.Clear();
      }
      subNode = iXMLNode.FindSingleChildByName("c:ReadonlyRuleDefs");
      if (subNode != null)
      {
        _readonlyRuleDefs.LoadFromXML(subNode);
      }
      else
      {
        _readonlyRuleDefs.Clear();
      }
    }

    /// <summary>
    /// 从Stream中读取数据
    /// </summary>
    /// <param name="stream"></param>
    public void LoadFromStream(Stream stream)
    {
      // Reads back the layout written by SaveToStream, in the same order.
      _sourceDatabaseName = BRITETIXHelper.ReadStrFromStream(stream);
      _resultDatabaseName = BRITETIXHelper.ReadStrFromStream(stream);
      _sourceTableName = BRITETIXHelper.ReadStrFromStream(stream);
      _resultTableName = BRITETIXHelper.ReadStrFromStream(stream);
      _fromSelect = BRITETIXHelper.ReadMemoFromStream(stream);
      _displayName = BRITETIXHelper.ReadStrFromStream(stream);
      _aliasName = BRITETIXHelper.ReadStrFromStream(stream);
      _catalog = BRITETIXHelper.ReadStrFromStream(stream);
      _primaryKeyMinVal = BRITETIXHelper.ReadIntFromStream(stream);
      _extData = BRITETIXHelper.ReadMemoFromStream(stream);
      _extPropDefs.AsString = BRITETIXHelper.ReadMemoFromStream(stream);
      _commandEnable = BRITETIXHelper.ReadBoolFromStream(stream);
      _applyUpdateEnable = BRITETIXHelper.ReadBoolFromStream(stream);
      _isPropTable = BRITETIXHelper.ReadBoolFromStream(stream);
      _sortFieldNames.AsString = BRITETIXHelper.ReadMemoFromStream(stream);
      _discardMacroDefs = BRITETIXHelper.ReadBoolFromStream(stream);
      _isIntersectionSet = BRITETIXHelper.ReadBoolFromStream(stream);
      // IsNewTable now reflects the source table name just read, which matches the condition the
      // writer used.
      if (!IsNewTable)
      {
        _filter = BRITETIXHelper.ReadMemoFromStream(stream);
        _filterByMasterFieldNames.AsString = BRITETIXHelper.ReadMemoFromStream(stream);
        _filterMasterFieldNames.AsString = BRITETIXHelper.ReadMemoFromStream(stream);
      }
      _fieldInfos.LoadFromStream(stream);
      _insertRuleDefs.LoadFromStream(stream);
      _deleteRuleDefs.LoadFromStream(stream);
      _moveRuleDefs.LoadFromStream(stream);
      _modifyRuleDefs.LoadFromStream(stream);
      _readonlyRuleDefs.LoadFromStream(stream);
    }
  }

  /// <summary>
  /// 子模型表定义列表
  /// </summary>
  public class TGSPSubModelTableInfos : List<TGSPSubModelTableInfo>
  {
    /// <summary>
    /// During LoadFromXML this holds the version read from the file; afterwards it is set to
    /// CGSPSubModelCfgVersion.
    /// </summary>
    private int _version;

    private TGSPSubModelInfo _owner;

    /// <summary>
    /// Saved to XML only when true; always saved to the stream.
    /// </summary>
    private bool _forceForeignKey;

    public int Version
    {
      get { return _version; }
      set { _version = value; }
    }

    /// <summary>
    /// The current format version. It equals the newest threshold tested in
    /// TGSPSubModelTableInfo.LoadFromXML.
    /// </summary>
    public const string CGSPSubModelCfgVersion = "2.0.9";

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="owner"></param>
    public TGSPSubModelTableInfos(TGSPSubModelInfo owner)
    {
      _owner = owner;
    }

    public TGSPSubModelInfo Owner
    {
      get { return _owner; }
    }

    /// <summary>
    /// 是否强制外键
    /// </summary>
    public bool ForceForeignKey
    {
      get { return _forceForeignKey; }
      set { _forceForeignKey = value; }
    }

    /// <summary>
    /// 增加新表
    /// </summary>
    /// <returns></returns>
    public TGSPSubModelTableInfo Add()
    {
      // The Add overloads fill in missing names with empty strings and append through Insert with
      // index -1.
      return Add(string.Empty, string.Empty);
    }

    /// <summary>
    /// 增加新表
    /// </summary>
    /// <param name="sourceDatabaseName"></param>
    /// <returns></returns>
    public TGSPSubModelTableInfo Add(string sourceDatabaseName)
    {
      return Add(sourceDatabaseName, string.Empty);
    }

    /// <summary>
    /// 增加新表
    /// </summary>
    /// <param name="sourceDatabaseName"></param>
    /// <param name="sourceTableName"></param>
    /// <returns></returns>
    public TGSPSubModelTableInfo Add(string sourceDatabaseName, string sourceTableName)
    {
      return Insert(-1, sourceDatabaseName, sourceTableName);
    }

    public TGSPSubModelTableInfo Insert(int index)
    {
      return Insert(index, string.Empty, string.Empty);
    }

    public TGSPSubModelTableInfo Insert(int index, string sourceDatabaseName)
    {
      return Insert(index, sourceDatabaseName, string.Empty);
    }

    /// <summary>
    /// 插入新表
    /// </summary>
    /// <param name="index"></param>
    /// <param name="sourceDatabaseName"></param>
    /// <param name="sourceTableName"></param>
    /// <returns></returns>
    public TGSPSubModelTableInfo Insert(int index, string sourceDatabaseName, string sourceTableName)
    {
      // An index of -1 appends the table. Any other index goes to List.Insert, which throws if the
      // index is out of range.
      TGSPSubModelTableInfo result = new TGSPSubModelTableInfo(this);
      // The names go through the property setters, so null becomes empty and whitespace is
      // trimmed. An empty table name makes the new entry count as new under IsNewTable.
      result.SourceDatabaseName = sourceDatabaseName;
      result.SourceTableName = sourceTableName;
      if (index != -1)
      {
        Insert(index, result);
      }
      else
      {
        Add(result);
      }
      return result;
    }

    /// <summary>
    /// 确定来源表在列表中的索引
    /// </summary>
    /// <param name="databaseName"></param>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public int IndexOfBySource(string databaseName, string tableName)
    {
      // Linear scan that returns the first match, so with duplicates the earliest entry wins;
      // returns -1 when none matches. The database goes through IsSameSourceDatabase
      // (case-sensitive, with the "Business" rule for an empty source database), while the table
      // name is compared case-insensitively. For example, an entry with no source database and
      // table "Orders" is found by ("Business", "orders").
      int result = 0;
      while (result < Count)
      {
        if (this[result].IsSameSourceDatabase(databaseName) && string.Compare(this[result].SourceTableName, tableName, true) == 0)
        {
          return result;
        }
        result++;
      }
      result = -1;
      return result;
    }

    /// <summary>
    /// 确定结果表在列表中的索引
    /// </summary>
    /// <param name="databaseName"></param>
    /// <param name="tableName"></param>
    /// <returns></returns>
    public int IndexOfByResult(string databaseName, string tableName)
    {
      // Same scan as IndexOfBySource, but on the result side. ResultTableName falls back to the
      // source table name, so an entry without its own result table matches on its source table
      // name.
      int result = 0;
      while (result < Count)
      {
        if (this[result].IsSameResultDatabase(databaseName) && string.Compare(this[result].ResultTableName, tableName, true) == 0)
        {
          return result;
        }
        result++;
      }
      result = -1;
      return result;
    }

    public TGSPSubModelTableInfo FindBySource(string databaseName, string tableName)
    {
      // Returns null when no entry matches.
      TGSPSubModelTableInfo result = null;
      int index = IndexOfBySource(databaseName, tableName);
      if (index != -1)
      {
        result = this[index];
      }
      return result;
    }

    public TGSPSubModelTableInfo FindByResult(string databaseName, string tableName)
    {
      // Returns null when no entry matches on the result side.
      TGSPSubModelTableInfo result = null;
      int index = IndexOfByResult(databaseName, tableName);
      if (index != -1)
      {
        result = this[index];
      }
      return result;
    }

    public void LoadFromXML(IXMLNode node)
    {
      // The version is looked up in this order: the SubModelCfgVersion attribute, then Version,
      // then the parent node's Version attribute. It is 0 when none of these is present.
      if (node.HasAttribute("SubModelCfgVersion"))
      {
        _version = BRITETIXHelper.EvaluateVersion(node.Attributes["SubModelCfgVersion"].AsString);
      }
      else if (node.HasAttribute("Version"))
      {
        _version = BRITETIXHelper.EvaluateVersion(node.Attributes["Version"].AsString);
      }
      else
      {
        IXMLNode bndPkgNode = node.Parent;
        if (bndPkgNode != null && bndPkgNode.HasAttribute("Version"))
        {
          _version = BRITETIXHelper.EvaluateVersion(bndPkgNode.Attributes["Version"].AsString);
        }
        else
        {
          _version = 0;
        }
      }
      // When the attribute is absent, the current ForceForeignKey value is kept.
      if (node.HasAttribute("ForceForeignKey"))
      {
        _forceForeignKey = node.Attributes["ForceForeignKey"].AsBoolean;
      }
      // Entries are appended after any already in the list, and each new table reads its own child
      // node.
      foreach (IXMLNode item in node.Childs)
      {
        Add().LoadFromXML(item);
      }
      // After loading, the version is set to the current format constant, whatever was read from
      // the file.
      _version = BRITETIXHelper.EvaluateVersion(CGSPSubModelCfgVersion);
    }

    public void SaveToXML(IXMLNode node)
    {
      // Child nodes are replaced, but the ForceForeignKey attribute is written only when it is
      // true.
      node.Childs.Clear();
      // 强制指定外键
      if (_forceForeignKey)
      {
        node.Attributes["ForceForeignKey"].AsBoolean = _forceForeignKey;
      }
      if (this.Count > 0)
      {
        for (int i = 0; i < Count; i++)
        {
          this[i].SaveToXML(node.AddChild("o:TableInfo"));
        }
      }
    }

    /// <summary>
    /// 从Stream中读数据
    /// </summary>
    /// <param name="stream"></param>
    public void LoadFromStream(Stream stream)
    {
      // Layout: the ForceForeignKey flag, a table count, then each table's data in order, matching
      // SaveToStream. The list is cleared first so it mirrors the stream.
      Clear();
      _forceForeignKey = BRITETIXHelper.ReadBoolFromStream(stream);
      int count = BRITETIXHelper.ReadIntFromStream(stream);
      for (int i = 0; i < count; i++)
      {
        Add().LoadFromStream(stream);
      }
      // As in LoadFromXML, the version ends at the current format constant.
      _version = BRITETIXHelper.EvaluateVersion(CGSPSubModelCfgVersion);
    }

    /// <summary>
    /// 写数据到Stream中
    /// </summary>
    /// <param name="stream"></param>
    public void SaveToStream(Stream stream)
    {
      // Must stay in the order LoadFromStream reads: flag, count, tables.
      BRITETIXHelper.WriteBoolToStream(stream, _forceForeignKey);
      BRITETIXHelper.WriteIntToStream(stream, Count);
      for (int i = 0; i < Count; i++)
      {
        this[i].SaveToStream(stream);
      }
    }

  }


  /// <summary>
  /// Static registry that maps table kinds and field kinds to object builders. The registrations
  /// are shared by every caller in the process.
  /// </summary>
  public class UnityContainer
  {
    /// <summary>
    /// Indexed by the numeric enum value: 4 slots for tables and 8 for fields. A kind whose value
    /// falls outside that range throws IndexOutOfRangeException on register or lookup.
    /// </summary>
    private static IObjectBuilder[] GTableClassRegister = new IObjectBuilder[4];
    private static IObjectBuilder[] GFieldClassRegister = new IObjectBuilder[8];

    public static void RegisterFieldClass(IObjectBuilder AFieldClass, TGSPFieldKind fieldKind)
    {
      // Each kind can be registered only once. A second registration for the same kind goes
      // through BRITETIXError.
      if (GFieldClassRegister[(int)fieldKind] != null)
      {
        BRITETIXException.BRITETIXError("字段类已存在", 7007);
      }
      GFieldClassRegister[(int)fieldKind] = AFieldClass;
    }

    public static IObjectBuilder GetFieldClass(TGSPFieldKind fieldKind)
    {
      // Returns null when no builder has been registered for the kind.
      return GFieldClassRegister[(int)fieldKind];
    }

    public static void RegisterTableClass(IObjectBuilder ATableClass, TGSPTableKind tableKind)
    {
      // Same once-only rule as RegisterFieldClass, reported with its own message and code.
      if (GTableClassRegister[(int)tableKind] != null)
      {
        BRITETIXException.BRITETIXError("表类[{0}]已存在", 4008);
      }
      GTableClassRegister[(int)tableKind] = ATableClass;
    }

    public static IObjectBuilder GetTableClass(TGSPTableKind tableKind)
    {
      return GTableClassRegister[(int)tableKind];
    }

    internal static TGSPField GetTGSPField(TGSPFieldKind AGSPFieldKind, IGSPRecord AGSPRecord, byte AIndex)
    {
      // The record and the index are passed to the builder's Create. The result is null when no
      // builder is registered or when the created object is not a TGSPField.
      return GetObjectByType(UnityContainer.GetFieldClass(AGSPFieldKind), new object[] { AGSPRecord, AIndex }) as TGSPField;
    }

    internal static TGSPTable GetTGSPTable(TGSPTableKind ATableKind, TGSPTables tBRITETIXTables, IGEPEngine iGEPEngine)
    {
      // Passes the table list, the engine and a null third argument to Create. The result is null
      // when no builder is registered or when the object is not a TGSPTable.
      return GetObjectByType(UnityContainer.GetTableClass(ATableKind), new object[] { tBRITETIXTables, iGEPEngine, null }) as TGSPTable;
    }

    private static object GetObjectByType(IObjectBuilder type, params object[] args)
    {
      // A missing registration yields null rather than an error, so callers must check the result.
      if (type == null)
        return null;
      return type.Create(args);
    }
  }
}
