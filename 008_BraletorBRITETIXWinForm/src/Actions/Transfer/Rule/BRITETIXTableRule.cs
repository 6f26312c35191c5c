/*
 * Pairs one source table with one target table and holds the record rules and record-level rules
 * applied between them. Loading from XML resolves both table names through the transfer rule that
 * owns the parent collection. Saving writes the two names plus both rule children. Compile is
 * driven by the owning collection. It puts this pair on the shared compile context, compiles both
 * rule sets, and checks the owners of nested tables. For a plain source feeding a nested target,
 * it also records which source tables act as masters and which foreign-key field indexes to use.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
using Braletor.BRITETIX.WinForm.Actions;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
  public class BRITETIXTableRule
  {
    public const string STargetNestedTableOwnerNotExist = "目标嵌套表[{0}]的主表没有配置";
    public const string SNestedTableMasterNotMatch = "源嵌套表[{0}]和目标嵌套表[{1}]的主表没有关系";
    public const string SSourceNestedTableOwnerNotExist = "源嵌套表[{0}]的主表没有配置";

    /// <summary>
    /// Source tables that map to the nested target's owner table and are direct masters of this
    /// source. Rebuilt on each compile of an enabled source.
    /// </summary>
    private List<BRITETIXSourceTable> _nestedMasterTables;
    /// <summary>
    /// Holds one list per rule in the context's table rules, in the same order. An entry holds this
    /// source's foreign-key field indexes when that rule's source is a nested master, and is empty
    /// otherwise. The outer list stays empty when the target's owner table is not among the target
    /// tables.
    /// </summary>
    private List<List<int>> _nestedFKIndexs;
    BRITETIXTableRules _Owner;
    BRITETIXRecordLevelRules _recordLevelRules = new BRITETIXRecordLevelRules();
    BRITETIXRecordRules _recordRules = new BRITETIXRecordRules();

    public BRITETIXTableRule(BRITETIXTableRules AOwner)
    {
      _Owner = AOwner;
    }

    public BRITETIXTableRules Owner
    {
      get { return _Owner; }
    }

    public List<BRITETIXSourceTable> NestedMasterTables
    {
      get { return _nestedMasterTables; }
    }

    public List<List<int>> NestedFKIndexs
    {
      get { return _nestedFKIndexs; }
    }


    public BRITETIXRecordLevelRules RecordLevelRules
    {
      get { return _recordLevelRules; }
    }

    public BRITETIXRecordRules RecordRules
    {
      get { return _recordRules; }
    }

    public BRITETIXTargetTable TargetTable
    {
      get;
      set;
    }

    public BRITETIXSourceTable SourceTable
    {
      get;
      set;
    }

    public string SourceTableFullName
    {
      get
      {
        return SourceTable.FullName;
      }
    }

    public string TargetTableFullName
    {
      get
      {
        return TargetTable.FullName;
      }
    }

    internal void Compile(BRITETIXDataTransferRule.CompileContext context)
    {
      // A disabled source skips compilation entirely, so the context is not updated and the nested
      // lists keep whatever an earlier compile left, or null if there was none.
      if (!SourceTable.Enabled) return;
      context.SourceTable = SourceTable;
      context.TargetTable = TargetTable;
      context.TableRule = this;

      _recordRules.Compile(context);
      _recordLevelRules.Compile(context);

      // When both sides are nested tables, each side's owning table must be configured and some
      // rule must map the source owner to the target owner; otherwise compilation fails with the
      // matching message.
      if ((SourceTable.TableSchema.TableKind == TGSPTableKind.tkNestedTable) &&
           (TargetTable.TableSchema.TableKind == TGSPTableKind.tkNestedTable))
      {
        IGSPTableSchema tbl = SourceTable.TableSchema.OwnerFieldSchema.TableSchema;
        BRITETIXSourceTable sourceTab = context.SourceTables.Find(tbl);
        if (sourceTab == null) throw new BRITETIXTableRuleException(string.Format(SSourceNestedTableOwnerNotExist, SourceTableFullName), this);
        tbl = TargetTable.TableSchema.OwnerFieldSchema.TableSchema;
        BRITETIXTargetTable targetTab = context.TargetTables.Find(tbl);
        if (targetTab == null) throw new BRITETIXTableRuleException(string.Format(STargetNestedTableOwnerNotExist, TargetTableFullName), this);
        if (context.TableRules.Find(sourceTab, targetTab) == null)
          throw new BRITETIXTableRuleException(string.Format(SNestedTableMasterNotMatch, SourceTableFullName, TargetTableFullName), this);
      }

      _nestedFKIndexs = new List<List<int>>();
      _nestedMasterTables = new List<BRITETIXSourceTable>();
      // For a plain source feeding a nested target, a rule qualifies when it targets the nested
      // target's owner table and its source is a direct master of this source.
      if ((SourceTable.TableSchema.TableKind != TGSPTableKind.tkNestedTable) && (TargetTable.TableSchema.TableKind == TGSPTableKind.tkNestedTable))
      {
        BRITETIXTargetTable outMaster = context.TargetTables.Find(TargetTable.TableSchema.OwnerFieldSchema.TableSchema);

        if (outMaster != null)
        {
          for (int i = 0; i < context.TableRules.Count; i++)
          {
            // A list is added for every rule, matched or not, so positions here line up with
            // context.TableRules.
            List<int> fkIndex = new List<int>();

            if ((context.TableRules[i].TargetTable == outMaster) &&
              (SourceTable.TableSchema.IsDirectMasterTable(context.TableRules[i].SourceTable.TableSchema.FullName)))
            {
              BRITETIXSourceTable nestedMaster = context.TableRules[i].SourceTable;
              if (context.TableRules.Find(nestedMaster, outMaster) != null)
              {
                _nestedMasterTables.Add(nestedMaster);

                // Every foreign-key field of the source is collected, not only those pointing at
                // the matched master; for example, a source with foreign keys at field indexes 2
                // and 5 gives [2, 5].
                for (int j = 0; j < SourceTable.TableSchema.FieldSchemas.Count; j++)
                {
                  IGSPFieldSchema fld = SourceTable.TableSchema.FieldSchemas[j];
                  if (fld.FieldKind == TGSPFieldKind.fkForeignKey)
                  {
                    fkIndex.Add(fld.Index);
                  }
                }
              }
            }

            _nestedFKIndexs.Add(fkIndex);
          }
        }
      }
    }

    public void LoadFromXML(IXMLNode node)
    {
      string fullName = null;
      string oldFullName = null;
      if (node.Attributes["a:SourceTableFullName"] != null)
        fullName = node.Attributes["a:SourceTableFullName"].AsString;

      if (node.Attributes["a:TargetTableFullName"] != null)
        oldFullName = node.Attributes["a:TargetTableFullName"].AsString;

      string tableName = null;
      string databaseName = null;
      // Names are split on dots: the first part is the database and the second the table, so
      // "Sales.Orders" gives database "Sales" and table "Orders", and any further parts are
      // ignored.
      var names = fullName.Split('.');
      databaseName = names[0];
      tableName = names[1];

      // Owner.Owner is the transfer rule that owns the table collection; an unknown table stops
      // loading with an exception.
      SourceTable = Owner.Owner.FindSourceTable(databaseName, tableName);
      if (SourceTable == null) throw new BRITETIXException(string.Format("非法表名 {0}", fullName));

      names = oldFullName.Split('.');
      databaseName = names[0];
      tableName = names[1];

      TargetTable = Owner.Owner.FindTargetTable(databaseName, tableName);
      if (TargetTable == null) throw new BRITETIXException(string.Format("非法表名 {0}", oldFullName));

      // Rule children are optional on load; a missing child leaves that rule set as constructed.
      IXMLNode chNode = node.Childs["o:RecordRules"];
      if (chNode != null) _recordRules.LoadFromXML(chNode);

      chNode = node.Childs["o:RecordLevelRules"];
      if (chNode != null) _recordLevelRules.LoadFromXML(chNode);
    }

    public void SaveToXML(IXMLNode node)
    {
      node.Attributes["a:SourceTableFullName"].AsString = SourceTableFullName;
      node.Attributes["a:TargetTableFullName"].AsString = TargetTableFullName;

      // Both rule children are always written, even when a set holds no rules.
      _recordRules.SaveToXML(node.AddChild("o:RecordRules"));
      _recordLevelRules.SaveToXML(node.AddChild("o:RecordLevelRules"));
    }
  }
}
