/*
 * Holds one rule: a boolean constraint expression, an error message and descriptive text. The rule
 * is owned by a rule list whose table schema builds the parsers. Each setter asks the owner
 * whether changes are allowed, stores the trimmed value with null turned into an empty string, and
 * reports the change. Compile parses the constraint into FParser and rejects expressions that
 * reference no variables or any parameter. It then validates the error message, parsing it as an
 * expression when it starts with '='.
 */
using Braletor.GEP.Core;
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPRuleDef: IGSPRuleDef
    {
        /* Public methods */
        public virtual void Compile() {
            // The constraint is compiled before the message, so a bad constraint is reported
            // first.
            this.CompileConstraint(ref FConstraint);
            this.CompileConstraintErrMsg(ref FConstraintErrMsg);
        }

        /* Public properties */
        public TGSPRuleDefs Owner {
            get {
                return FOwner;
            }
        }
        public TGSPTableSchema TableSchema {
            get {
                // The schema is reached through the owning list, so a rule always uses its list's
                // schema.
                TGSPTableSchema result = FOwner.Owner;
                return result;
            }
        }
        public string Name {
            get {
                string result = this.FName;
                return result;
            }
            set {
                FOwner.CheckCanModify();
                //在GEP中，string空值是NULL
                FName = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }
        public string Constraint {
            get {
                string result = this.FConstraint;
                return result;
            }
            set {
                FOwner.CheckCanModify();
                FConstraint = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }
        public string ConstraintErrMsg {
            get {
                string result = this.FConstraintErrMsg;
                return result;
            }
            set {
                FOwner.CheckCanModify();
                //在GEP中，string空值是NULL
                FConstraintErrMsg = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }
        public string Remark {
            get {
                string result = this.FRemark;
                return result;
            }
            set {
                FOwner.CheckCanModify();
                //在GEP中，string空值是NULL
                FRemark = string.IsNullOrEmpty(value) ? "" : value.Trim();
                FOwner.OnSchemaChanged();
            }
        }
        public TGSPParser Parser {
            get {
                return this.FParser;
            }
        }
        public virtual TGSPOptimalFuncNodes OptimalFuncNodes {
            get {
                // The base rule keeps no optimisable nodes and returns null. The modify rule
                // overrides this.
                TGSPOptimalFuncNodes result = null;
                return result;
            }
        }
        public object Tag {
            get {
                return this.FTag;
            }
            set {
                this.FTag = value;
            }
        }

        /* Protected methods */
        protected void CompileConstraint(ref string AConstraint) {
            if (string.IsNullOrEmpty(AConstraint)) {
                // An empty constraint raises code 13001.
                BRITETIXException.BRITETIXTableSchemaError("未定义约束条件", this.TableSchema, 13001);
            }
            // The old parser is dropped before parsing, so it is not kept once a recompile starts.
            if (FParser != null) {
                FParser = null;
            }
            // The expression must give a boolean. IsStaticExpr supplies the static flag: true
            // here, false in the modify rule.
            TableSchema.AssignParser(ref AConstraint, TGSPDataType.dtBoolean,
                null, IsStaticExpr(), ref FParser, true);
            // A constraint that references no variable is rejected with code 13003.
            if (FParser.VarCount == 0) {
                BRITETIXException.BRITETIXRuleDefErrorFmt(string.Format("约束条件[{0}]非法，没有引用任何变量", FConstraint),
                    this, 13003);
            }
            for (int i = 0; i < FParser.VarCount; i++) {
                // Any parameter reference rejects the whole constraint with code 13005.
                if (FParser.VarInfos[i].RefVarType() == TGSPRefVarType.rvtParam) {
                    BRITETIXException.BRITETIXRuleDefErrorFmt(string.Format("约束条件[{0}]非法，不能引用参数", FConstraint),
                        this, 13005);
                }
            }
        }
        protected void CompileConstraintErrMsg(ref string AConstraintErrMsg) {
            //在GEP中，string空值是NULL
            AConstraintErrMsg = string.IsNullOrEmpty(AConstraintErrMsg) ? "" : AConstraintErrMsg.Trim();
            if (string.IsNullOrEmpty(AConstraintErrMsg)) {
                BRITETIXException.BRITETIXTableSchemaError("未定义约束错误信息", this.TableSchema, 8019);
            }
            //GEP中对字符串要加=，表示是GEP代码，不是字符串
            if (AConstraintErrMsg[0] == '=') {
                // The text after '=' is parsed as a static string expression. AssignParser can
                // rewrite it through ref, and the rewritten form is stored back with the '='
                // restored.
                string AExpression = AConstraintErrMsg.Substring(1);
                TGSPParser parser = null;
                try {
                    TableSchema.AssignParser(ref AExpression, TGSPDataType.dtString,
                        null, true, ref parser, true);
                    AConstraintErrMsg = '=' + AExpression;
                } catch (Exception e) {
                    // A failed parse becomes code 13011, quoting the message and the inner error.
                    BRITETIXException.BRITETIXRuleDefErrorFmt(string.Format("约束错误信息[{0}]非法，{1}", AConstraintErrMsg, e.Message),
                    this, 13011, e);
                } finally {
                    // The parser is built only to check the message and is not kept on the rule.
                    if (parser != null) {
                        parser = null;
                    }
                }
            }
        }
        /// <summary>
        /// Base rules parse their constraint as static. Subclasses return false to change this.
        /// </summary>
        protected virtual bool IsStaticExpr() {
            bool result = true;
            return result;
        }
        protected TGSPParser FParser;
        protected TGSPRuleDefs FOwner;
        protected string FName = "";
        protected string FConstraint = "";
        protected string FConstraintErrMsg = "";
        protected string FRemark = "";
        protected object FTag;

        public TGSPRuleDef(TGSPRuleDefs AOwner) {
            // The owner is fixed here. The setters and TableSchema all go through it, so it must
            // not be null.
            FOwner = AOwner;
        }
    }
}
