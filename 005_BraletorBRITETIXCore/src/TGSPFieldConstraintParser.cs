///<summary>字段约束表达式分析</summary>
namespace Braletor.BRITETIX.Core {
    using System;
    using Braletor.Common;
    using Braletor.GEP.Core;
    using Braletor.BRITETIX.Graph;

    /// <summary>GSP字段约束表达式解析类</summary>
    public class TGSPFieldConstraintParser : BRITETIXCustomExprParser, IGEPQueryVarValueEvent, IGEPQueryVarDataTypeEvent {

        public TGSPFieldConstraintParser(IGEPEngine AGEPEngine, string AExpression, IGEPQueryVarDataTypeEvent AOnQueryVarType = null, IGEPQueryConstValueEvent AOnQueryConstValue = null)
            : base(AGEPEngine, AExpression, AOnQueryVarType, AOnQueryConstValue) {

        }

        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo) {
            string varCode = ANode.VarCode;
            // The name is matched case-insensitively, so "fieldname" and "FIELDNAME" both count;
            // it is the only variable given a type, and every other name is reported as unknown.
            if (varCode.ToLower().Equals("FieldName".ToLower()))
                ADataType = TGEPBaseDataType.bdtString;
            else
                ADataType = TGEPBaseDataType.bdtUnknown;
        }

        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo) {
            BRITETIXDebug.Assert(ANode.VarCode.ToLower().Equals("FieldName".ToLower()), "");
            // AInfo is the field schema that Evaluate stores in OnQueryVarValueInfo.
            BRITETIXDebug.Assert(AInfo != null, "");
            ((IGEPNode)ANode).AsString = (AInfo as TGSPFieldSchema).FieldName;
        }

        public void Evaluate(TGSPFieldSchema AFieldSchema) {
            BRITETIXDebug.Assert(AFieldSchema != null, "");
            // The value handler and its info must both be set before evaluating, because the
            // parser passes AFieldSchema back as AInfo when it asks for the FieldName value.
            Parser.OnQueryVarValue = this;
            Parser.OnQueryVarValueInfo = AFieldSchema;
            Parser.Evaluate(null, null, null);
        }

        protected override void DoSetExpression(string AValue, IGEPQueryVarDataTypeEvent AOnQueryVarType, IGEPQueryConstValueEvent AOnQueryConstValue) {
            // This parser is always passed as the type handler, so the AOnQueryVarType and
            // AOnQueryConstValue arguments are ignored.
            Parser.SetExpression(AValue, this, null, null, null, null);
        }
    }
}
