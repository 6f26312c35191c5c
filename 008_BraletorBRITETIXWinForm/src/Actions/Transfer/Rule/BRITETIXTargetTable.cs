/*
 * Describes a target table of a transfer and the options that govern writing to it: transfer mode,
 * multi-override mode, whether master records are leaves, and which self-referencing foreign key
 * holds the parent key. Compile resolves the table schema from the context's target model and then
 * works out the parent key field index. The XML methods read and write these options as attributes
 * after the base table data.
 */
using System;
using Braletor.BRITETIX.Core;
using Braletor.Common.Xml;
using Braletor.BRITETIX.WinForm.Actions;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
  public class BRITETIXTargetTable : BRITETIXTransferTable
  {
    public const string SInvalidParentKeyFieldName = "目标表[{0}] 父键字段[{1}]非法";
    int _parentKeyFieldIndex;
    string _parentKeyFieldName;
    bool _hasDetailTable;
    bool _masterRecordIsLeaf;
    TGSPTransferMode _transMode;
    TGSPMultiOverrideMode _multiOverrideMode = TGSPMultiOverrideMode.momMulti;

    public bool MasterRecordIsLeaf
    {
      get { return _masterRecordIsLeaf; }
      set { _masterRecordIsLeaf = value; }
    }

    public TGSPTransferMode TransferMode
    {
      get { return _transMode; }
      set { _transMode = value; }
    }

    public TGSPMultiOverrideMode MultiOverrideMode
    {
      get { return _multiOverrideMode; }
      set { _multiOverrideMode = value; }
    }

    public string ParentKeyFieldName
    {
      get { return _parentKeyFieldName; }
      // The setter trims, but LoadFromXML assigns the field directly, so loaded names are kept as
      // stored.
      set { _parentKeyFieldName = value.Trim(); }
    }

    public int ParentKeyFieldIndex
    {
      get { return _parentKeyFieldIndex; }
    }

    public bool HasDetailTable
    {
      get { return _hasDetailTable; }
      set { _hasDetailTable = value; }
    }

    internal override void Compile(BRITETIXDataTransferRule.CompileContext context)
    {
      IGSPModel targetModel = context.TargetModel;
      _tableSchema = ExtractTable(targetModel, DatabaseName, TableName);

      // Without a configured name, a foreign key found under this table's own full name becomes
      // the parent key; if there is none, the index keeps its previous value.
      if (_parentKeyFieldName == null)
      {
        IGSPForeignKeyFieldSchema foreignKey = TableSchema.FindForeignKey(TableSchema.FullName);
        if (foreignKey != null)
        {
          _parentKeyFieldIndex = foreignKey.Index;
        }
      }
      else
      {
        _parentKeyFieldIndex = TableSchema.FieldSchemas.IndexOf(_parentKeyFieldName);
        // A configured name must exist, be a foreign key, and point back at this same table
        // schema. For example, a tree table's parent-id column qualifies, while a key to another
        // table throws.
        if ((_parentKeyFieldIndex == -1) ||
              (TableSchema.FieldSchemas[_parentKeyFieldIndex].FieldKind != TGSPFieldKind.fkForeignKey) ||
              (((IGSPForeignKeyFieldSchema)TableSchema.FieldSchemas[_parentKeyFieldIndex]).MasterTableSchema != TableSchema))
        {
          throw new BRITETIXTargetTableException(string.Format(SInvalidParentKeyFieldName, FullName, _parentKeyFieldName));
        }
      }
    }


    public override void LoadFromXML(IXMLNode node)
    {
      base.LoadFromXML(node);

      // Absent attributes leave the current values untouched.
      if (node.Attributes["a:MasterRecordIsLeaf"] != null) _masterRecordIsLeaf = node.Attributes["a:MasterRecordIsLeaf"].AsBoolean;
      if (node.Attributes["a:TransMode"] != null) _transMode = (TGSPTransferMode)node.Attributes["a:TransMode"].AsInteger;
      if (node.Attributes["a:ParentKeyFieldName"] != null) _parentKeyFieldName = node.Attributes["a:ParentKeyFieldName"].AsString;

      // For data saved before version 1.0.1, the multi-override mode is forced to momMulti and any
      // stored attribute is ignored; the early return comes after every other attribute has been
      // read.
      if (BRITETIXHelper.EvaluateVersion(BRITETIXDataTransferRule.GDataVersion) < BRITETIXHelper.EvaluateVersion("1.0.1"))
      {
        _multiOverrideMode = TGSPMultiOverrideMode.momMulti;
        return;
      }
      if (node.Attributes["a:MultiOverrideMode"] != null) _multiOverrideMode = (TGSPMultiOverrideMode)node.Attributes["a:MultiOverrideMode"].AsInteger;
    }

    public override void SaveToXML(IXMLNode node)
    {
      base.SaveToXML(node);

      // All four attributes are always written, with enums stored as their integer values.
      node.Attributes["a:MasterRecordIsLeaf"].AsBoolean = _masterRecordIsLeaf;
      node.Attributes["a:TransMode"].AsInteger = (int)_transMode;
      node.Attributes["a:MultiOverrideMode"].AsInteger = (int)_multiOverrideMode;
      node.Attributes["a:ParentKeyFieldName"].AsString = _parentKeyFieldName;
    }
  }
}
