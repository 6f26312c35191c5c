/*
 * Checks a sub-model against a reference model. Each table that is not marked new must exist in
 * the model, and each of its fields that is neither "*" nor new must exist in that table's schema.
 * The first missing table or field returns false. When everything is found, a transaction is
 * opened on the model, the result is set to true and the finally block rolls the transaction back.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPSubModelInfoChecker
    {
        public bool Check(TGSPModel refModel, TGSPSubModelInfo subModelInfo)
        {
            bool flag = false;
            for (int i = 0; i < subModelInfo.TableInfos.Count; i++)
            {
                TGSPSubModelTableInfo info = subModelInfo.TableInfos[i];
                if (!info.IsNewTable)
                {
                    TGSPTable table = refModel.FindTable(info.SourceDatabaseName, info.SourceTableName);
                    if (table == null)
                    {
                        return flag;
                    }
                    for (int j = 0; j < info.FieldInfos.Count; j++)
                    {
                        TGSPSubModelFieldInfo info2 = info.FieldInfos[j];
                        // The "*" entry and new fields are excluded, so neither is looked up in
                        // the table schema.
                        if (((info2.FieldName != "*") && !info2.IsNewField) && (table.TableSchema.FieldSchemas.Find(info2.FieldName) == null))
                        {
                            return flag;
                        }
                    }
                }
            }
            refModel.BeginTransaction();
            try
            {
                flag = true;
            }
            catch
            {
                flag = false;
                return flag;
            }
            finally
            {
                refModel.Rollback();
            }
            return flag;
        }
    }
}
