/*
 * Keeps the target tables of a transfer, serialized under "o:TargetTable", and prepares them for a
 * run. Compile first resolves each table, dropping failures unless table names are being checked.
 * It then rejects two entries that resolve to the same schema and reorders the list into the order
 * the target model sorts the schemas. Finally it marks each table that has a direct detail table
 * at or after its position.
 */
using System;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
  public class BRITETIXTargetTables : BRITETIXTransferTables<BRITETIXTargetTable>
  {
    public const string SRepeatedTargetTableName = "目标表名[{0}]重复";
    public BRITETIXTargetTables()
      : base("o:TargetTable")
    {
    }

    internal override void Compile(BRITETIXDataTransferRule.CompileContext context)
    {
      IGSPModel targetModel = context.TargetModel;
      // Walks from the end, so removing entry i leaves the indices still to be visited unchanged.
      for (int i = Count - 1; i >= 0; i--)
      {
        try
        {
          this[i].Compile(context);
        }
        catch (Exception e)
        {
          if (context.CheckTargetTableName) throw e;
          context.TransferRule.DeleteTargetTable(i);
        }
      }

      for (int i = 0; i <= Count - 2; i++)
      {
        for (int j = i + 1; j < Count; j++)
        {
          // Schemas compare by reference, and a clash is reported under the first entry's name.
          if (this[i].TableSchema == this[j].TableSchema)
            throw new BRITETIXTargetTableException(string.Format(SRepeatedTargetTableName, this[i].FullName), this[i]);
        }
      }

      IGSPTableSchemaList tableSchemas = BRITETIXEngine.Instance().CreateTableSchemaList();

      for (int i = 0; i < this.Count; i++)
      {
        tableSchemas.Add(this[i].TableSchema);
      }

      targetModel.SortTableSchemas(tableSchemas);
      // Each sorted schema is moved to position i by inserting its entry there and removing the
      // old copy, which is now one place further on. For example, [B, A] sorted to [A, B] inserts
      // A at 0, giving [A, B, A], then removes index 2.
      for (int i = 0; i < tableSchemas.Count; i++)
      {
        for (int j = 0; j < this.Count; j++)
        {
          if ((this[j].TableSchema == tableSchemas[i]) && (i != j))
          {
            Insert(i, this[j]);
            RemoveAt(j + 1);
            break;
          }
        }
      }

      for (int i = 0; i < this.Count; i++)
      {
        this[i].HasDetailTable = false;
        // Only entries at or after i are checked, so the result depends on the sort placing
        // details after their masters.
        for (int j = i; j < this.Count; j++)
        {
          if (this[j].TableSchema.IsDirectMasterTable(this[i].FullName))
          {
            this[i].HasDetailTable = true;
            break;
          }
        }
      }

    }
  }
}
