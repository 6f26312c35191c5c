/*
 * Holds the table rules of one transfer rule as an ordered list and looks rules up either by table
 * object identity or by case-insensitive full names. Compile passes the shared context to each
 * rule in list order. The XML methods turn each child node into a rule owned by this list, and
 * write each rule back as a child.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Transfer.Rule;
using System.Xml.Serialization;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
  public class BRITETIXTableRules : List<BRITETIXTableRule>
  {
    BRITETIXDataTransferRule _Owner;

    public BRITETIXTableRules(BRITETIXDataTransferRule AOwner)
    {
      _Owner = AOwner;
    }

    public BRITETIXDataTransferRule Owner
    {
      get { return _Owner; }
    }


    /// <summary>
    /// Compares both tables by reference and returns the first match, or null when none matches.
    /// </summary>
    public BRITETIXTableRule Find(BRITETIXTransferTable sourceTable, BRITETIXTransferTable targetTable)
    {
      for (int i = 0; i < Count; i++)
      {
        if ((this[i].SourceTable == sourceTable) && (this[i].TargetTable == targetTable))
        {
          return this[i];
        }
      }

      return null;
    }


    /// <summary>
    /// Names compare ignoring case, so "db.T" matches "DB.t".
    /// </summary>
    public BRITETIXTableRule Find(string sourceTableFullName, string targetTableFullName)
    {
      for (int i = 0; i < Count; i++)
      {
        if (string.Equals(this[i].SourceTableFullName, sourceTableFullName, StringComparison.OrdinalIgnoreCase)
          && string.Equals(this[i].TargetTableFullName, targetTableFullName, StringComparison.OrdinalIgnoreCase)
          )
        {
          return this[i];
        }
      }

      return null;
    }


    /// <summary>
    /// True as soon as any rule uses the named source table, whatever its target.
    /// </summary>
    public bool Find(string sourceTableFullName)
    {
      for (int i = 0; i < Count; i++)
      {
        if (string.Equals(this[i].SourceTableFullName, sourceTableFullName, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }


    public bool Find(BRITETIXSourceTable sourceTable)
    {
      for (int i = 0; i < Count; i++)
      {
        if (this[i].SourceTable == sourceTable)
        {
          return true;
        }
      }

      return false;
    }

    internal void Compile(BRITETIXDataTransferRule.CompileContext context)
    {
      foreach (BRITETIXTableRule item in this)
      {
        item.Compile(context);
      }
    }


    /// <summary>
    /// Every child node is read as a table rule regardless of its element name, and rules are
    /// appended after any the list already holds.
    /// </summary>
    public void LoadFromXML(IXMLNode node)
    {
      for (int i = 0; i < node.Childs.Count; i++)
      {
        BRITETIXTableRule tableRule = new BRITETIXTableRule(this);
        tableRule.LoadFromXML(node.Childs[i]);
        this.Add(tableRule);
      }
    }

    /// <summary>
    /// Each rule gets its own "o:TableRule" child.
    /// </summary>
    public void SaveToXML(IXMLNode node)
    {
      foreach (BRITETIXTableRule tableRule in this)
      {
        tableRule.SaveToXML(node.AddChild("o:TableRule"));
      }
    }
  }
}
