/*
 * Defines a rule that carries a record constraint, a field constraint, or both, and must carry an
 * error message. Compile drops both parsers, requires at least one constraint string, compiles
 * whichever are present, and then checks the message. Unlike the base Compile, it only checks that
 * the message is non-empty: a message starting with '=' is not parsed, and the stored text is not
 * trimmed here.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPReadonlyRuleDef : TGSPRuleDef, IGSPReadonlyRuleDef
    {
        /* Public methods */
        public override void Compile() {
            // Both parsers are cleared first, so a constraint emptied since the last compile
            // leaves no old parser behind.
            if (FFieldConstraintParser != null) {
                FFieldConstraintParser = null;
            }
            if (FParser != null) {
                FParser = null;
            }
            // Both strings empty raises code 13002. A rule with only a field constraint skips
            // CompileConstraint, so its Parser stays null.
            if (string.IsNullOrEmpty(FConstraint) && string.IsNullOrEmpty(FFieldConstraint)) {
                BRITETIXException.BRITETIXTableSchemaError("记录约束条件和字段约束条件都未定义", TableSchema, 13002);
            }
            if (!string.IsNullOrEmpty(FConstraint)) {
                this.CompileConstraint(ref FConstraint);
            }
            if (!string.IsNullOrEmpty(FFieldConstraint)) {
                this.CompileFieldConstraint();
            }
            if (string.IsNullOrEmpty(FConstraintErrMsg)) {
                BRITETIXException.BRITETIXTableSchemaError("未定义约束错误信息", TableSchema, 8019);
            }
        }

        /* Public properties */
        public string RecordConstraint {
            get {
                string result = this.Constraint;
                return result;
            }
            set {
                // Goes through the base Constraint setter, which checks that changes are allowed,
                // trims the value and reports the change.
                this.Constraint = value;
            }
        }
        public string FieldConstraint {
            get {
                string result = this.FFieldConstraint;
                return result;
            }
            set {
                FOwner.CheckCanModify(); // 检测能否被修改
                this.FFieldConstraint = string.IsNullOrEmpty(value) ? "" : value.Trim(); // 判空，去掉空格
                this.Owner.OnSchemaChanged(); // 通知Schema模型已经被修改
            }
        }
        public TGSPFieldConstraintParser FieldConstraintParser {
            get {
                return FFieldConstraintParser;
            }
        }

        /* Protected methods */
        // 校验字段约束
        protected void CompileFieldConstraint() {
            try {
                FFieldConstraintParser = new TGSPFieldConstraintParser(this.Owner.Owner.Model.GEPEngine, this.FFieldConstraint
                    , null, null);
            } catch (Exception e) {
                // A parse failure is reported as code 13006, carrying the original message and
                // exception.
                BRITETIXException.BRITETIXRuleDefErrorFmt(string.Format("约束条件[{0}]非法" + e.Message, this.FFieldConstraint), this, 13006, e);
            }
            // A parser that builds but does not give a boolean result is rejected with code 13007.
            if (FFieldConstraintParser.ResultDataType != 13) {
                BRITETIXException.BRITETIXRuleDefErrorFmt(string.Format("约束条件[{0}]非法，返回值类型不是布尔类型", this.FFieldConstraint), this, 13007);
            }
        }

        /* Private properties */
        private TGSPFieldConstraintParser FFieldConstraintParser;
        /// <summary>
        /// Starts empty, so the emptiness checks in Compile never see null.
        /// </summary>
        private string FFieldConstraint = "";
        public TGSPReadonlyRuleDef(TGSPRuleDefs AOwner)
            : base(AOwner) { }
    }
}
