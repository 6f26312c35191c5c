/*
 * Specialises the rule list so that new entries are read-only rules, and exposes them through the
 * read-only rule interface by hiding the base indexer and Insert. As with DoInsert, Insert appends
 * for any index outside the list and returns the new rule through the typed indexer.
 */
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPReadonlyRuleDefs : TGSPRuleDefs, IGSPReadonlyRuleDefs
    {
        /* Public properties */
        public new IGSPReadonlyRuleDef this[int AIndex] {
            get {
                if ((AIndex < 0) || (AIndex >= Count)) {
                    BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
                }
                return this.FList[AIndex] as IGSPReadonlyRuleDef;
            }
        }

        public TGSPReadonlyRuleDefs(TGSPTableSchema AOwner)
            : base(AOwner) { }
        protected override TGSPRuleDef CreateRuleDef() {
            // Makes DoInsert create read-only rules, which the typed indexer relies on when it
            // casts.
            TGSPRuleDef result = new TGSPReadonlyRuleDef(this);
            return result;
        }
        public new IGSPReadonlyRuleDef Insert(int AIndex) {
            IGSPReadonlyRuleDef result;
            int newDefIndex = DoInsert(AIndex);
            result = this[newDefIndex];
            return result;
        }
    }
}
