/*
 * Specialises the rule list so that new entries are modify rules. After compiling, it sorts them
 * into simple, table and record constraint lists by the rule type each one settled on. The type is
 * read only after base.Compile has run, because each rule decides its type while it compiles. The
 * three lists are null before the first Compile and are replaced by new lists on each call.
 */
using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    public class TGSPModifyRuleDefs : TGSPRuleDefs
    {
        /* Public methods */
        public override void Compile() {
            // New lists are made each time, so a rule deleted since the last compile does not
            // remain in them. Lists handed out earlier are not updated.
            FSimpleConstraints = new List<TGSPModifyRuleDef>();
            FTableConstraints = new List<TGSPModifyRuleDef>();
            FRecordConstraints = new List<TGSPModifyRuleDef>();
            base.Compile();
            // Each rule lands in exactly one list. A rule type other than the three named ones is
            // left out of all of them.
            for (int i = 0; i < Count; i++) {
                switch (((TGSPModifyRuleDef)this[i]).RuleType) {
                    case TGSPRuleType.grtSimpleConstraint:
                        FSimpleConstraints.Add((TGSPModifyRuleDef)this[i]);
                    break;
                    case TGSPRuleType.grtTableConstraint:
                        FTableConstraints.Add((TGSPModifyRuleDef)this[i]);
                    break;
                    case TGSPRuleType.grtRecordConstraint:
                        FRecordConstraints.Add((TGSPModifyRuleDef)this[i]);
                        break;
                    default:
                        break;
                }
            }
        }
        /* Public properties */
        public List<TGSPModifyRuleDef> SimpleConstraints {
            get {
                return FSimpleConstraints;
            }
        }
        public List<TGSPModifyRuleDef> TableConstraints {
            get {
                return FTableConstraints;
            }
        }
        public List<TGSPModifyRuleDef> RecordConstraints {
            get {
                return FRecordConstraints;
            }
        }
        /// <summary>
        /// Hides the base indexer to return the modify rule type. The as-cast gives null for an
        /// entry of any other type.
        /// </summary>
        public new TGSPModifyRuleDef this[int AIndex] {
            get {
                if ((AIndex < 0) || (AIndex >= Count)) {
                    BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
                }
                return this.FList[AIndex] as TGSPModifyRuleDef;
            }
        }
        /* Private properties */
        //FList是父类的，FTableConstraints在Compile里创建
        private List<TGSPModifyRuleDef> FTableConstraints;
        private List<TGSPModifyRuleDef> FSimpleConstraints;
        private List<TGSPModifyRuleDef> FRecordConstraints;
        public TGSPModifyRuleDefs(TGSPTableSchema AOwner)
            : base(AOwner) { }
        // 新建类
        protected override TGSPRuleDef CreateRuleDef() {
            // Makes the base DoInsert and Insert create modify rules, which Compile and the
            // indexer later cast to.
            TGSPRuleDef result = new TGSPModifyRuleDef(this);
            return result;
        }

    }
}
