/*
 * Holds every source table of a transfer rule and compiles them as a set. Each table compiles in
 * turn. When the context's CheckSourceTableName is set, the first failure propagates; otherwise
 * the failing positions are collected and deleted through the transfer rule afterwards. The set is
 * then rejected if two tables resolved to the same schema.
 */
using System;
using System.Collections.Generic;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public class BRITETIXSourceTables : BRITETIXTransferTables<BRITETIXSourceTable>
    {
        public const String SRepeatedSourceTableName =
            "源表名[{0}]重复";

        public BRITETIXSourceTables()
            : base("o:SourceTable")
        {
        }

        internal override void Compile(
            BRITETIXDataTransferRule.CompileContext context)
        {
            List<Int32> indexList = new List<Int32>();
            for (int i = 0; i < Count; i++)
            {
                try
                {
                    this[i].Compile(context);
                }
                catch (Exception e)
                {
                    if (context.CheckSourceTableName)
                    {
                        throw e;
                    }
                    else
                    {
                        // Only the position is kept, so every table still gets its chance to
                        // compile before any deletion.
                        indexList.Add(i);
                    }
                }
            }
            if (context.CheckSourceTableName == false)
            {
                // Indexes are passed highest first, so a deletion does not shift positions still
                // waiting. Example: failures at 1 and 3 delete 3 and then 1.
                for (int i = indexList.Count - 1; i >= 0; i--)
                {
                    context.TransferRule.DeleteSourceTable(indexList[i]);
                }
            }
            // Every pair is compared by schema reference, and the exception names the earlier
            // table of the pair.
            for (int i = 0; i <= Count - 2; i++)
            {
                for (int j = i+1; j < Count; j++)
                {
                    if (this[i].TableSchema == this[j].TableSchema)
                    {
                        throw new BRITETIXSourceTableException(
                            String.Format(
                                SRepeatedSourceTableName,
                                this[i].FullName), this[i]);
                    }
                }
            }
        }
    }
}
