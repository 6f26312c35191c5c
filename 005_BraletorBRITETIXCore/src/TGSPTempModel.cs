/*
 * A temporary model that stores the databases it is given, cast to TGSPDatabase. When the mode
 * changes, it rebuilds the table-name hash of the first database.
 */
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 空间数据临时模型
    /// </summary>
    public class TGSPTempModel : TGSPModel
    {
        public TGSPTempModel(bool ALogCommand, Braletor.GEP.Core.IGEPEngine AGEPEngine) : base(ALogCommand, AGEPEngine)
        {
        }

        protected override void AddDatabases( System.Collections.Generic.ICollection<IGSPDatabase> ADatabases)
        {
            foreach (IGSPDatabase db in ADatabases)
            {
                // An entry that is not a TGSPDatabase makes this cast throw InvalidCastException.
                FDatabases.Add((TGSPDatabase)db);
            }
        }

        protected override void DoSetMode(TGSPMode AValue)
        {
            // Setting the same mode again returns before the hash is rebuilt.
            if (FMode == AValue)
            {
                return;
            }

            FMode = AValue;
            if (DatabaseCount == 0)
            {
                return;
            }

            TGSPDatabase db = this[0];
            if (db.Tables.Count == 0)
            {
                return;
            }

            // The hash is rebuilt only when the first table has a non-empty name, and only for the
            // first database.
            if (!string.IsNullOrEmpty(db.Tables[0].Name))
            {
                db.FTables.BuildTableNameHash();
            }
        }
    }
}
