/*
 * Base for macros tied to a table. Subclasses override ForEachRecord to visit their records and
 * ValueFieldSchema to name the field they yield; this base visits nothing and yields null.
 * Identity builds a lookup key from the table and Code.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.BRITETIX.Graph;

    public class TGSPTableMacro : TGSPMacro
    {
        private bool FIsStatic;

        public virtual void ForEachRecord(MatchRecord ACallBack, object AInfo = null)
        {
        }

        /// <summary>
        /// Every provider that refers to this macro in the provider graph re-evaluates its
        /// expression.
        /// </summary>
        internal void DoRefreshExpr()
        {
            TGSPVerticeList refByVerticeList = this.Table.Context.ProviderCenter.GetRefByVerticeList(this);
            for (int i = 0; i < refByVerticeList.Count; i++)
            {
                ((TGSPProviderVertice) refByVerticeList[i]).Provider.RefreshExpr();
            }
        }

        public bool IsStatic
        {
            get { return this.FIsStatic; }
            set { this.FIsStatic = value; }
        }

        public override string Identity
        {
            get
            {
                if (this.Table.OwnerField != null)
                {
                    return string.Format("@{0}.{1}.{2}.{3}", new object[] { this.Table.OwnerField.Table.Name, this.Table.OwnerField.Owner.ID, this.Table.OwnerField.FieldName, this.Code });
                }
                return string.Format("@{0}.{1}", this.Table.Name, this.Code);
            }
        }

        public virtual TGSPFieldSchema ValueFieldSchema
        {
            get { return null; }
        }
    }
}
