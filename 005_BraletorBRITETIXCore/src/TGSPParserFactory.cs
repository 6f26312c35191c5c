/*
 * Builds expression parsers against a table schema, a live table, a single record or a bare
 * engine, and acts as the callback object those parsers use to resolve constants and variable data
 * types. Each static Create method makes a fresh instance, fills its private context fields, and
 * calls DoCreateParser, which constructs the requested parser kind and passes this instance as
 * both query handler. While parsing, OnQueryConstValue searches constant definitions through
 * schema, database and model scopes. OnQueryVarDataType sorts each variable code into reserved
 * names, parameters, '@' variables, condition macros, fields, custom macros, row-reference macros
 * or key-value macros, and attaches the matching reference info to the node. When an expression is
 * static and may be simplified, foldable subtrees are replaced by constants and the parser is
 * rebuilt from the resulting text.
 */
using System;
using System.Runtime;
using System.Security.Cryptography;
using Braletor.Common;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.Core {
    /// <summary>
    /// Instances carry no state beyond the fields set by one static Create method, so a new factory
    /// is made for every parser, including nested macro-condition parsers built while resolving
    /// variables.
    /// </summary>
    public class TGSPParserFactory : IGEPQueryVarDataTypeEvent, IGEPQueryConstValueEvent {
        /// <summary>
        /// Selects which parser class CreateParser constructs. DoCreateParser also gives
        /// MacroConditionParser a variable register, and requires TGSPConditionParser to produce a
        /// Boolean result.
        /// </summary>
        private enum ParserType {
            BRITETIXParser,
            MacroConditionParser,
            TGSPConditionParser
        }

        /// <summary>
        /// Engine handed to every parser constructor; DoCreateParser asserts it is set.
        /// </summary>
        private IGEPEngine FGEPEngine;
        /// <summary>
        /// FTableSchema resolves constants and ordinary variable codes; FParamTableSchema resolves
        /// codes starting with '?'. The schema and table Create methods default FParamTableSchema
        /// to FTableSchema when no separate schema is given.
        /// </summary>
        private TGSPTableSchema FTableSchema, FParamTableSchema;
        /// <summary>
        /// Optional runtime context. When both are set, reference tables are looked up through
        /// FRecord first and FTable second.
        /// </summary>
        private TGSPTable FTable;
        private TGSPRecord FRecord;
        /// <summary>
        /// Simplification runs only when both flags are true.
        /// </summary>
        private bool FIsStaticExpr, FCanSimplify;
        /// <summary>
        /// Supplies the variable register used to fold '@' variables and attached to
        /// macro-condition parsers.
        /// </summary>
        private TGSPModel FModel;

        /// <summary>
        /// Resolves a constant code to its value. AConstValue is left unchanged when no definition
        /// matches, so the caller's initial value survives a miss.
        /// </summary>
        public void OnQueryConstValue(string AConstCode, ref string AConstValue, object AInfo) {
            // Codes containing '[' are returned without any lookup.
            if (AConstCode.IndexOf('[') >= 0) {
                return;
            }
            IGSPConstDef LDef = null;
            IGSPDatabase LDatabase = null;
            IGSPTableSchema LTableSchema = null;
            TGSPFieldSchema LFieldSchema;
            string LCode, LConstCode, LFieldCode, LTableCode;
            int p;
            // Splits at the last dot: everything before it is the owner path and the final segment
            // is the constant name.
            p = AConstCode.LastIndexOf('.');
            if (p == -1) {
                // An undotted code is searched in the current schema, then its database, then that
                // database's model; the first match wins.
                LDef = FTableSchema.ConstDefs.Find(AConstCode);
                if (LDef == null) {
                    LDatabase = FTableSchema.Database;
                    if (LDatabase != null) {
                        LDef = LDatabase.ConstDefs.Find(AConstCode);
                        if (LDef == null) {
                            LDef = LDatabase.Model.ConstDefs.Find(AConstCode);
                        }
                    }
                }
            } else {
                // For "X.Y.K" this gives owner path "X.Y" and constant name "K".
                LCode = AConstCode.Substring(0, p).Trim();
                LConstCode = AConstCode.Substring(p + 1).Trim();
                p = LCode.IndexOf('.');
                // A single-part owner is tried in turn as a database code, then as a table code
                // with an empty first argument, then as a nested-table field of the current
                // schema.
                if (p == -1) {
                    LDatabase = FTableSchema.OwnerIntf.QueryDatabase(LCode);
                    if (LDatabase == null) {
                        LTableSchema = FTableSchema.OwnerIntf.QueryTableSchema("", LCode);
                        if (LTableSchema == null) {
                            LFieldSchema = (TGSPFieldSchema)FTableSchema.FieldSchemas.FindObj(LCode);
                            if ((LFieldSchema != null) && (LFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)) {
                                LTableSchema = LFieldSchema.NestedTableSchema;
                            }
                        }
                    }
                } else {
                    // With two or more parts, the first part is passed as the first argument to
                    // QueryTableSchema.
                    LTableCode = LCode.Substring(0, p).Trim();
                    LCode = LCode.Substring(p + 1).Trim();
                    p = LCode.IndexOf('.');
                    if (p == -1) {
                        // For "A.B", QueryTableSchema(A, B) is tried first. Failing that, A must
                        // name a table in which B is a nested-table field. Any other kind of field
                        // clears LTableSchema, so no constant lookup happens.
                        LTableSchema = FTableSchema.OwnerIntf.QueryTableSchema(LTableCode, LCode);
                        if (LTableSchema == null) {
                            LTableSchema = FTableSchema.OwnerIntf.QueryTableSchema("", LTableCode);
                            if (LTableSchema != null) {
                                LFieldSchema = LTableSchema.FieldSchemas.Find(LCode) as TGSPFieldSchema;
                                if ((LFieldSchema != null) && (LFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)) {
                                    LTableSchema = LFieldSchema.NestedTableSchema;
                                } else {
                                    LTableSchema = null;
                                }
                            }
                        }
                    } else {
                        // For "A.F.N", QueryTableSchema(A, F) is used, and N, everything after the
                        // second dot, must be a nested-table field in it.
                        LFieldCode = LCode.Substring(0, p).Trim();
                        LCode = LCode.Substring(p + 1).Trim();
                        LTableSchema = FTableSchema.OwnerIntf.QueryTableSchema(LTableCode, LFieldCode);
                        if (LTableSchema != null) {
                            LFieldSchema = LTableSchema.FieldSchemas.Find(LCode) as TGSPFieldSchema;
                            if ((LFieldSchema != null) && (LFieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)) {
                                LTableSchema = LFieldSchema.NestedTableSchema;
                            } else {
                                LTableSchema = null;
                            }
                        }
                    }
                }
                // A resolved table schema takes precedence. LDatabase can only be set in the
                // single-part branch, and then only when no table was also found.
                if (LTableSchema != null) {
                    LDef = LTableSchema.ConstDefs.Find(LConstCode);
                } else if (LDatabase != null) {
                    LDef = LDatabase.ConstDefs.Find(LConstCode);
                }
            }
            // Only a successful lookup overwrites the output value.
            if (LDef != null) {
                AConstValue = LDef.Value;
            }
        }

        /// <summary>
        /// Parser callback for each variable node. It sets ADataType and stores the resolved
        /// reference info in ANode.Tag. ADataType starts at 0, which the code treats as unknown.
        /// </summary>
        public void OnQueryVarDataType(IGEPVarNode ANode, out byte ADataType, object AInfo) {
            ADataType = 0;
            BRITETIXDebug.Assert(!String.IsNullOrEmpty(ANode.VarCode));
            TGSPRefVarInfoEx LVarInfo;
            TGSPRefVarInfo LInfo;
            // The reserved names _Model, _Database, _Table and _Record are matched
            // case-insensitively. Each gets its own info type with a fixed canonical VarCode,
            // takes its data type from that info, is bound to the current schema, and skips all
            // further lookup.
            if (ANode.VarCode.ToLower().Equals("_Model".ToLower())) {
                LInfo = new TGSPRefModelInfo();
                LInfo.VarCode = "_Model";
            } else if (ANode.VarCode.ToLower().Equals("_Database".ToLower())) {
                LInfo = new TGSPRefDatabaseInfo();
                LInfo.VarCode = "_Database";
            } else if (ANode.VarCode.ToLower().Equals("_Table".ToLower())) {
                LInfo = new TGSPRefTableInfo();
                LInfo.VarCode = "_Table";
            } else if (ANode.VarCode.ToLower().Equals("_Record".ToLower())) {
                LInfo = new TGSPRefRecordInfo();
                LInfo.VarCode = "_Record";
            } else {
                LInfo = null;
            }
            if (LInfo != null) {
                ADataType = LInfo.DataType;
                LInfo.TableSchema = FTableSchema;
                ANode.Tag = LInfo;
                return;
            }

            // Codes beginning with '?' are parsed against the parameter schema; all others use the
            // main schema.
            if (ANode.VarCode[0] == '?') {
                LVarInfo = FParamTableSchema.ParseVarCode(ANode.VarCode);
            } else {
                LVarInfo = FTableSchema.ParseVarCode(ANode.VarCode);
            }
            // If ParseVarCode returns null, the node keeps type 0 and gets no tag, and no error is
            // raised here.
            if (LVarInfo == null) {
                return;
            }
            // A record context is preferred over a table context, the same order used in
            // DoTransOtherVarCode. With neither, only the schema-based type lookup is possible.
            TGSPTable LRefTable;
            if (FRecord != null) {
                LRefTable = FRecord.GetRefTable(LVarInfo);
            } else if (FTable != null) {
                LRefTable = FTable.GetRefTable(LVarInfo);
            } else {
                LRefTable = null;
            }
            // The three-argument overload first tries the schema-only lookup, then falls back to
            // row-reference and key-value macros found in the reference table.
            if (LRefTable == null) {
                ADataType = DoQueryVarType(LVarInfo);
            } else {
                ADataType = DoQueryVarType(LVarInfo, LRefTable, FRecord);
            }
            // A type still at 0 raises error 20, which reports the variable's full code.
            if (ADataType == 0) {
                BRITETIXException.BRITETIXErrorFmt(String.Format("变量[{0}]非法", LVarInfo.FullCode), 20);
            }
            // Parameter types are converted through TransProviderDataType before being stored.
            if (LVarInfo.IsParam) {
                ADataType = BRITETIXHelper.TransProviderDataType(ADataType);
            }
            // The type is set on the parsed info first, so the translated info receives it when it
            // copies from this object through Assign.
            LVarInfo.DataType = ADataType;
            // Classification order: a parameter is always treated as a field of its schema; '@'
            // marks a variable; '[' marks a condition macro; otherwise the code is tried as a
            // field, then a custom macro, then a row-reference or key-value macro. The first
            // non-null result wins.
            if (LVarInfo.IsParam) {
                LInfo = DoTransFieldCode(LVarInfo);
            } else if (LVarInfo.VarCode[0] == '@') {
                LInfo = DoTransVariableCode(LVarInfo);
            } else if (LVarInfo.VarCode.IndexOf('[') >= 0) {
                LInfo = DoTransConditionMacroCode(LVarInfo);
            } else {
                LInfo = DoTransFieldCode(LVarInfo);
                if (LInfo == null) {
                    LInfo = DoTransCustomMacroCode(LVarInfo);
                }
                if (LInfo == null) {
                    LInfo = DoTransOtherVarCode(LVarInfo);
                }
            }
            // When no translation matches, error 21 is raised with the full code.
            if (LInfo == null) {
                BRITETIXException.BRITETIXErrorFmt(String.Format("表达式中引用的代码[{0}]非法", LVarInfo.FullCode), 21);
                return;
            }
            ANode.Tag = LInfo;
        }

        /// <summary>
        /// Maps the parser kind to its constructor, passing the engine, the expression text and
        /// this instance twice as handlers. An unknown kind returns null.
        /// </summary>
        private TGSPParser CreateParser(String AExpr, ParserType parserType) {
            TGSPParser result = null;
            switch (parserType) {
                case ParserType.BRITETIXParser:
                    result =new TGSPParser(FGEPEngine, AExpr, this, this);
                    break;
                case ParserType.MacroConditionParser:
                    result = new TGSPMacroConditionParser(FGEPEngine, AExpr, this, this);
                    break;
                case ParserType.TGSPConditionParser:
                    result = new TGSPConditionParser(FGEPEngine, AExpr, this, this);
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Central build path for all static Create methods. It constructs the parser, attaches the
        /// variable register for macro-condition parsers, and optionally simplifies and rebuilds.
        /// For condition parsers it then enforces a Boolean result and builds optimization info.
        /// </summary>
        private TGSPParser DoCreateParser(String AExpr, ParserType parserType) {
            BRITETIXDebug.Assert(FGEPEngine != null);
            TGSPParser LParser;
            try {
                LParser = CreateParser(AExpr, parserType);
            } catch (Exception LException) {
                // Errors raised inside the parser constructor may arrive wrapped; unwrapping keeps
                // a BRITETIXException visible to callers as its own type.
                if (LException.InnerException is BRITETIXException) {
                    throw LException.InnerException;
                }
                throw LException;
            }
            // The register comes from FModel when present, otherwise from the table's context
            // model. If neither exists, only a debug assertion reports it.
            if (LParser is TGSPMacroConditionParser) {
                if (FModel != null) {
                    ((TGSPMacroConditionParser)LParser).VariableRegister = FModel.Context.VariableRegister;
                } else if (FTable != null && FTable.ContextModel != null) {
                    ((TGSPMacroConditionParser)LParser).VariableRegister = FTable.ContextModel.Context.VariableRegister;
                } else {
                    BRITETIXDebug.Assert(FModel != null);
                }
            }
            // DoSimplifyExpression returns an empty string when nothing was folded, and the
            // original parser is kept. Otherwise a new parser is built from the simplified text,
            // so the register must be attached again to that new instance.
            if (FIsStaticExpr && FCanSimplify) {
                String LNewExpression = DoSimplifyExpression(LParser);
                if (!String.IsNullOrEmpty(LNewExpression)) {
                    LParser = CreateParser(LNewExpression, parserType);
                    if (LParser is TGSPMacroConditionParser) {
                        if (FModel != null) {
                            ((TGSPMacroConditionParser)LParser).VariableRegister = FModel.Context.VariableRegister;
                        } else if (FTable != null && FTable.ContextModel != null) {
                            ((TGSPMacroConditionParser)LParser).VariableRegister = FTable.ContextModel.Context.VariableRegister;
                        } else {
                            BRITETIXDebug.Assert(FModel != null);
                        }
                    }
                }
            }
            // Any failure here, including the Boolean check (error 73) or BuildOptimalInfo, is
            // reported as a table-schema error. That error carries the expression text and the
            // original message, and passes the original exception along.
            if (LParser is TGSPConditionParser) {
                try {
                    if (!BRITETIXHelper.CanAssignTo(LParser.ResultDataType, TGSPDataType.dtBoolean)) {
                        BRITETIXException.BRITETIXError("结果数据类型必须是布尔型", 73);
                    }
                    ((TGSPConditionParser)LParser).BuildOptimalInfo(this, this);
                } catch (Exception ex) {
                    LParser = null;
                    BRITETIXException.BRITETIXTableSchemaErrorFmt(String.Format("非法表达式[{0}]     {1}", AExpr, ex.Message),
                        FTableSchema, -1, ex);
                }
            }
            return LParser;
        }

        /// <summary>
        /// Type lookup that also uses the live reference table. Order: schema-only lookup; a lone
        /// "?" typed as float; a row-reference macro when the schema enables them; a key-value
        /// macro in this table; then key-value macros in the schema's listed friend tables.
        /// </summary>
        public byte DoQueryVarType(TGSPRefVarInfoEx AVarInfo, TGSPTable ARefTable, TGSPRecord ARefRecord) {
            byte result = DoQueryVarType(AVarInfo);
            if (result != 0) {
                return result;
            }
            // The exact code "?" is always typed as float here.
            if ((AVarInfo.VarCode != null) && (AVarInfo.VarCode.Length == 1) && (AVarInfo.VarCode[0] == '?')) {
                result = TGEPDataType.dtFloat;
            } else {
                int p, q;
                String LFieldName;
                // ExtractRowRefMacroCode yields the field name and the row bounds p and q. The
                // bounds are not checked here, only in DoTransOtherVarCode. The type is the list
                // form of the field's base type.
                if (ARefTable.TableSchema.RowRefEnable && BRITETIXCommon.ExtractRowRefMacroCode(AVarInfo.VarCode, out LFieldName, out p, out q)) {
                    int index = ARefTable.TableSchema.FieldSchemas.IndexOf(LFieldName);
                    // An unknown field leaves 0, so the key-value lookups below still run.
                    if (index == -1) {
                        result = 0;
                    } else {
                        result = (byte)BRITETIXHelper.TransToProviderListDataType(ARefTable.TableSchema.FieldSchemas[index].BaseDataType);
                    }
                }
            }
            if (result == 0) {
                result = DoQueryKeyValueMacroDataType(ARefTable, AVarInfo.VarCode);
                // Friend tables are searched only when the variable info has no foreign keys. They
                // are searched in list order and the first non-zero type wins. Each friend table
                // is resolved through the record when one is given, otherwise through the table.
                if ((result == 0) && (AVarInfo.ForeignKeyCount == 0) && (ARefTable.TableSchema.KeyValueMacroFriendInfos != null)) {
                    TGSPTable LRefTable;
                    for (int i = 0; i < ARefTable.TableSchema.KeyValueMacroFriendInfos.Count; i++) {
                        TGSPRefInfo LRefInfo = ARefTable.TableSchema.KeyValueMacroFriendInfos[i];
                        if (ARefRecord == null) {
                            LRefTable = ARefTable.GetRefTable(LRefInfo);
                        } else {
                            LRefTable = ARefRecord.GetRefTable(LRefInfo);
                        }
                        if (LRefTable != null) {
                            result = DoQueryKeyValueMacroDataType(LRefTable, AVarInfo.VarCode);
                            if (result != 0) {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the node itself if it is already a constant. Otherwise it returns a new constant
        /// node holding the node's current Data and sets bSimplified. The flag therefore records
        /// whether any part of the tree was actually replaced.
        /// </summary>
        public IGEPNode DoSimplifyExpression_DoTransNodeToConst(IGEPNode ANode, ref Boolean bSimplified) {
		  IGEPNode result;
		  if (ANode.NodeType == TGEPNodeType.ntConst)
			result = ANode;
		  else {
			result = new TGEPConstNode(ANode.Data);
			bSimplified = true;
		  }

		  return result;
        }

        /// <summary>
        /// Returns true when a variable's value can be fixed at parse time, and writes that value
        /// into ANode.Data. Only two kinds qualify: '@' variables from the model's register, and
        /// fields of a property table other than the current schema. Provider function parameters
        /// and all other variables return false.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode_DoSimplifyVar(IGEPVarNode ANode, TGSPParser AParser) {
            bool result = false;
            if (BRITETIXTableSchemaUtils.IsProviderFuncParam(ANode)) {
                return result;
            }
            // ANode.Tag is used here as an index into the parser's VarInfos list.
            TGSPRefVarInfo LVarInfo = AParser.VarInfos[(int)ANode.Tag];
            TGSPVariable LDist;
            TGSPTable LTable;
            IGSPField LField;
            byte LDataType;
            if (LVarInfo.RefVarType() == TGSPRefVarType.rvtVariable) {
                BRITETIXDebug.Assert(FModel != null);
                LDist = FModel.Context.VariableRegister.Find(LVarInfo.VarCode);
                BRITETIXDebug.Assert(LDist != null);
                String LExtCode = ((TGSPRefVariableInfo)LVarInfo).ExtCode;
                // Without an extension code, the whole variable value is copied. With one, the
                // variable must hold a record. A missing field sets the node to null; a found
                // field gets fresh data of the field's translated type before its value is copied
                // in.
                if (String.IsNullOrEmpty(LExtCode)) {
                    ANode.Data.Assign(LDist.Value);
                } else {
                    BRITETIXDebug.Assert(LDist.DataType == TGSPDataTypes.BRITETIX_RECORD);
                    LField = ((TGSPRecord)LDist.Value.AsInterface).FindField(LExtCode);
                    if (LField == null) {
                        ANode.Data.IsNull = true;
                    } else {
                        LDataType = BRITETIXHelper.TransDataType(LField.DataType);
                        ((TGEPCustomNode)ANode).Data = AParser.Parser.Engine.DataTypeCenter.CreateData(LDataType);
                        BRITETIXHelper.AssignGEPData(LField, ANode.Data);
                    }
                }
                result = true;
            } else if ((LVarInfo.RefVarType() == TGSPRefVarType.rvtField)
                       && (LVarInfo.TableSchema.TableKind == TGSPTableKind.tkPropTable)
                       && (LVarInfo.TableSchema != FTableSchema)) {
                // The value is read from record index 0 of the table that owns the property-table
                // schema.
                LTable = (TGSPTable)LVarInfo.TableSchema.Owner;
                LField = LTable[0].FieldByName(LVarInfo.VarCode);
                BRITETIXDebug.Assert(LField != null);
                // Provider-typed nodes get fresh data of the translated type, so AssignGEPData
                // writes into data of the matching kind.
                if (BRITETIXHelper.IsProviderDataType(ANode.DataType)) {
                    LDataType = BRITETIXHelper.TransProviderDataType(ANode.DataType);
                    ((TGEPCustomNode)ANode).Data = AParser.Parser.Engine.DataTypeCenter.CreateData(LDataType);
                }
                BRITETIXHelper.AssignGEPData(LField, ANode.Data);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Folds a single-operand operator through its LeftChild. The dispatcher casts the node to
        /// IGEPBinaryOperatorNode for this case. The operand is replaced by a constant and the node
        /// re-evaluated only when the operand folds.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode_DoSimplifyLeftParamUnaryOperator(IGEPNode ANoderef,
            ref Boolean bSimplified, IGEPBinaryOperatorNode ANode, TGSPParser AParser) {
            bool result = DoSimplifyExpression_DoSimplifyNode(ANode.LeftChild, ref bSimplified, AParser);
            if (result) {
                ANode.LeftChild = DoSimplifyExpression_DoTransNodeToConst(ANode.LeftChild, ref bSimplified);
                ANode.Evaluate();
            }
            return result;
        }

        /// <summary>
        /// Same as the left-operand case but uses RightChild on the plain node interface.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode_DoSimplifyRightParamUnaryOperator(IGEPNode ANode,
            ref Boolean bSimplified, TGSPParser AParser) {
            bool result = DoSimplifyExpression_DoSimplifyNode(ANode.RightChild, ref bSimplified, AParser);
            if (result) {
                ANode.RightChild = DoSimplifyExpression_DoTransNodeToConst(ANode.RightChild, ref bSimplified);
                ANode.Evaluate();
            }
            return result;
        }

        /// <summary>
        /// Folds a binary operator with short-circuiting. If the left side folds and decides the
        /// result (true for OR, false for AND), the node's value is set, the right child is
        /// replaced by a constant of its current data, and true is returned without examining the
        /// right side.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode_DoSimplifyBinaryOperator(IGEPBinaryOperatorNode ANode,
            ref Boolean bSimplified, TGSPParser AParser) {
            bool result = true;
            TGEPBinaryOperatorNode LNode = (TGEPBinaryOperatorNode)ANode;
            if (!DoSimplifyExpression_DoSimplifyNode(LNode.LeftChild, ref bSimplified, AParser)) {
				result = false;
			} else {
				ANode.LeftChild = DoSimplifyExpression_DoTransNodeToConst(ANode.LeftChild, ref bSimplified);
                if (LNode.IsLogicalOrOp()) {
                    if (LNode.LeftChild.AsBoolean) {
                        LNode.AsBoolean = true;
                        ANode.RightChild = DoSimplifyExpression_DoTransNodeToConst(ANode.RightChild, ref bSimplified);
                        return result;
                    }
                } else if (LNode.IsLogicalAndOp()) {
                    if (!LNode.LeftChild.AsBoolean) {
                        LNode.AsBoolean = false;
                        ANode.RightChild = DoSimplifyExpression_DoTransNodeToConst(ANode.RightChild, ref bSimplified);
                        return result;
                    }
                }
			}
            // The right operand of IS is never folded, so an IS node stays unfolded even if its
            // left child was already replaced by a constant.
            if (((IGEPCustomFunction)LNode.Func).Name.ToUpper() == "IS") {
                result = false;
            } else if (!DoSimplifyExpression_DoSimplifyNode(LNode.RightChild, ref bSimplified, AParser)) {
				result = false;
			} else {
				ANode.RightChild = DoSimplifyExpression_DoTransNodeToConst(ANode.RightChild, ref bSimplified);
                if (LNode.IsLogicalOrOp()) {
                    if (LNode.RightChild.AsBoolean) {
                        LNode.AsBoolean = true;
                        ANode.LeftChild = DoSimplifyExpression_DoTransNodeToConst(ANode.LeftChild, ref bSimplified);
                        result = true;
                        return result;
                    }
                } else if (LNode.IsLogicalAndOp()) {
                    if (!LNode.RightChild.AsBoolean) {
                        LNode.AsBoolean = false;
                        ANode.LeftChild = DoSimplifyExpression_DoTransNodeToConst(ANode.LeftChild, ref bSimplified);
                        result = true;
                        return result;
                    }
                }
			}
			// The operator is evaluated only when both children folded.
			if (result) {
				LNode.Evaluate();
			}

			return result;
        }

        /// <summary>
        /// Every parameter is attempted even after one fails, so foldable arguments still become
        /// constants. For f(a, 2+3) with an unfoldable a, 2+3 becomes constant 5 while f itself
        /// stays unevaluated.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode_DoSimplifyFunction(IGEPFunctionNode ANode, ref Boolean bSimplified, TGSPParser AParser) {
            bool result = true;
            for (int i = 0; i < ANode.ParamCount; i++) {
                if (!DoSimplifyExpression_DoSimplifyNode(ANode.Params[i], ref bSimplified, AParser)) {
                    result = false;
                } else {
                    ANode.SetParams(i, DoSimplifyExpression_DoTransNodeToConst(ANode.Params[i], ref bSimplified));
                }
            }
            if (result) {
                ANode.Evaluate();
            }
            return result;
        }

        /// <summary>
        /// Recursive dispatcher. It returns true when the subtree's value is fully known. Constants
        /// are trivially known, and unknown node types return false with a debug assertion.
        /// </summary>
        public bool DoSimplifyExpression_DoSimplifyNode(IGEPNode ANode, ref bool bSimplified, TGSPParser AParser) {
            bool result;
            switch (ANode.NodeType) {
                case TGEPNodeType.ntConst:
                    result = true;
                    break;
                case TGEPNodeType.ntVar:
                    result = DoSimplifyExpression_DoSimplifyNode_DoSimplifyVar((IGEPVarNode)ANode, AParser);
                    break;
                case TGEPNodeType.ntLeftParamUnaryOperator:
                    result = DoSimplifyExpression_DoSimplifyNode_DoSimplifyLeftParamUnaryOperator(ANode, ref bSimplified,
                        (Braletor.GEP.Core.IGEPBinaryOperatorNode) ANode, AParser);
                    break;
                case TGEPNodeType.ntRightParamUnaryOperator:
                    result = DoSimplifyExpression_DoSimplifyNode_DoSimplifyRightParamUnaryOperator(ANode,
                        ref bSimplified, AParser);
                    break;
                case TGEPNodeType.ntBinaryOperator:
                    result = DoSimplifyExpression_DoSimplifyNode_DoSimplifyBinaryOperator(
                        (Braletor.GEP.Core.IGEPBinaryOperatorNode) ANode, ref bSimplified, AParser);
                    break;
                case TGEPNodeType.ntFunction:
                    result = DoSimplifyExpression_DoSimplifyNode_DoSimplifyFunction(
                        (Braletor.GEP.Core.IGEPFunctionNode) ANode, ref bSimplified, AParser);
                    break;
                default:
                    result = false;
                    BRITETIXDebug.Assert(false);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Folds the tree in place and, if the root folded, replaces the root too. It returns the
        /// parser's expression text only when at least one node was replaced, otherwise an empty
        /// string, and DoCreateParser reparses that text.
        /// </summary>
        public String DoSimplifyExpression(TGSPParser AParser) {
            BRITETIXDebug.Assert(AParser != null);
            String result;
			bool bSimplified = false;
			if (DoSimplifyExpression_DoSimplifyNode(AParser.Root, ref bSimplified, AParser)) {
			  AParser.Parser.Root = DoSimplifyExpression_DoTransNodeToConst(AParser.Parser.Root, ref bSimplified);
			}

            if (!bSimplified) {
                result = ""; //不进行化简
            } else {
                result = AParser.Expression; //输出
            }
            return result;
        }

        /// <summary>
        /// Schema-only type lookup that returns provider type codes, or edtUnknown when nothing
        /// matches.
        /// </summary>
        public byte DoQueryVarType(TGSPRefVarInfoEx AVarInfo) {
            BRITETIXDebug.Assert(AVarInfo != null);
            byte result = (byte)GEPConsts.edtUnknown;
            BRITETIXDebug.Assert(!String.IsNullOrEmpty(AVarInfo.VarCode));
            int k;
            String LFieldName, LExtCode;
            TGSPStatType LStatType;
            // An '@' code is split at its first dot, so "@V.F" gives variable "V" and extension
            // "F". The variable is looked up in the schema owner's register. An extension code is
            // typed only when the variable is a non-null record containing that field.
            if (AVarInfo.VarCode[0] == '@') {
                k = AVarInfo.VarCode.IndexOf('.');
                if (k == -1) {
                    LFieldName = AVarInfo.VarCode.Substring(1);
                    LExtCode = "";
                } else {
                    LFieldName = AVarInfo.VarCode.Substring(1, k - 1).Trim();
                    LExtCode = AVarInfo.VarCode.Substring(k + 1).Trim();
                }
                IGSPVariable LVariable = AVarInfo.TableSchema.OwnerIntf.VariableRegister().Find(LFieldName);
                if (LVariable != null) {
                    if (String.IsNullOrEmpty(LExtCode)) {
                        result = LVariable.DataType;
                    } else if (LVariable.DataType == TGSPDataTypes.BRITETIX_RECORD && !LVariable.Value.IsNull) {
                        IGSPField LField = ((TGSPRecord)LVariable.Value.AsInterface).FindField(LExtCode);
                        if (LField != null) {
                            result = BRITETIXHelper.TransToProviderDataType(LField.DataType);
                        }
                    }
                }
            } else {
                // Non-'@' codes are tried in order as a direct field, then a condition macro, then
                // a custom macro.
                BRITETIXDebug.Assert(AVarInfo.TableSchema != null);
                k = AVarInfo.TableSchema.FieldSchemas.IndexOf(AVarInfo.VarCode);
                if (k != -1) {
                    result = BRITETIXHelper.TransToProviderDataType(AVarInfo.TableSchema.FieldSchemas[k].DataType);
                } else if (BRITETIXCommon.ExtractConditionMacroCode(AVarInfo.VarCode, out LFieldName, out LExtCode,
                    out LStatType)) {
                    k = AVarInfo.TableSchema.FieldSchemas.IndexOf(LFieldName);
                    if (k != -1) {
                        // The condition-macro type depends on the statistic: none gives a list of
                        // the field's base type, count gives long integer, exist and unique give
                        // Boolean, average gives double, and any other statistic uses the field's
                        // own type.
                        if (LStatType == TGSPStatType.stNone) {
                            result = BRITETIXHelper.TransToProviderListDataType(AVarInfo.TableSchema.FieldSchemas[k].BaseDataType);
                        } else if (LStatType == TGSPStatType.stCount) {
                            result = BRITETIXHelper.TransToProviderDataType(TGSPDataType.dtLongInt);
                        } else if (LStatType == TGSPStatType.stExist || LStatType == TGSPStatType.stUnique) {
                            result = BRITETIXHelper.TransToProviderDataType(TGSPDataType.dtBoolean);
                        } else if (LStatType == TGSPStatType.stAverage) {
                            result = BRITETIXHelper.TransToProviderDataType(TGSPDataType.dtDouble);
                        } else {
                            result =
                                BRITETIXHelper.TransToProviderDataType(AVarInfo.TableSchema.FieldSchemas[k].DataType);
                        }
                    }
                } else if (AVarInfo.TableSchema.CustomMacroDefs.IndexOf(AVarInfo.VarCode) != -1) {
                    result = BRITETIXHelper.TransToProviderDataType(TGSPDataType.dtDouble);
                }
            }
            return result;
        }

        /// <summary>
        /// Types a key-value macro. The table's code field is indexed, and if the code is found in
        /// that index, the type is that of the value field. A CodeFieldIndex of -1 means the table
        /// defines no key-value macros; otherwise the index is asserted to exist.
        /// </summary>
        public byte DoQueryKeyValueMacroDataType(TGSPTable ATable, string AVarCode) {
            byte result = (byte)GEPConsts.edtUnknown;
            if (ATable.TableSchema.KeyValueMacroDef.CodeFieldIndex == -1) {
                return result;
            }
            TGSPIndexFile LIndex = ((TGSPIndexFiles)ATable.IndexFiles).Find(ATable.TableSchema.KeyValueMacroDef.CodeFieldIndex);
            BRITETIXDebug.Assert(LIndex != null);
            if (LIndex.VarFind(AVarCode) != null) {
                result =
                    BRITETIXHelper.TransToProviderDataType(
                        ATable.TableSchema.FieldSchemas[ATable.TableSchema.KeyValueMacroDef.ValueFieldIndex].DataType);
            }
            return result;
        }

        /// <summary>
        /// Schema-only context: no table or record is set, so DoTransOtherVarCode finds no
        /// reference table and cannot resolve row-reference or key-value macros. The model is
        /// obtained from the schema's model interface.
        /// </summary>
        public static TGSPParser CreateParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify,
            TGSPTableSchema ATableSchema, TGSPTableSchema AParamTableSchema = null) {
            BRITETIXDebug.Assert(ATableSchema != null);
            TGSPParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTableSchema = ATableSchema;
            LParserFactory.FModel = ModelIntf2Obj.ImplObjOf((IGSPModel)ATableSchema.Model);
            LParserFactory.FGEPEngine = ATableSchema.Model.GEPEngine;
            LParserFactory.FParamTableSchema = AParamTableSchema;
            if (LParserFactory.FParamTableSchema == null) {
                LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            }

            result = LParserFactory.DoCreateParser(AExpr, ParserType.BRITETIXParser);
            return result;
        }

        /// <summary>
        /// Table context. The parameter schema is always the table's own schema.
        /// </summary>
        public static TGSPParser CreateParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify, TGSPTable ATable) {
            BRITETIXDebug.Assert(ATable != null);
            TGSPParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTable = ATable;
            LParserFactory.FModel = LParserFactory.FTable.Model;
            LParserFactory.FGEPEngine = LParserFactory.FTable.GEPEngine;
            LParserFactory.FTableSchema = ATable.TableSchema;
            LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            result = LParserFactory.DoCreateParser(AExpr, ParserType.BRITETIXParser);
            return result;
        }

        /// <summary>
        /// Record context. The record's table is also stored, and lookups through FRecord take
        /// precedence over FTable.
        /// </summary>
        public static TGSPParser CreateParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify, TGSPRecord ARecord) {
            BRITETIXDebug.Assert(ARecord != null);
            TGSPParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FRecord = ARecord;
            LParserFactory.FTable = LParserFactory.FRecord.Table;
            LParserFactory.FModel = LParserFactory.FTable.Model;
            LParserFactory.FGEPEngine = LParserFactory.FTable.GEPEngine;
            LParserFactory.FTableSchema = LParserFactory.FRecord.Table.TableSchema;
            LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            result = LParserFactory.DoCreateParser(AExpr, ParserType.BRITETIXParser);
            return result;
        }

        /// <summary>
        /// Builds a condition parser; DoCreateParser enforces the Boolean result and builds its
        /// optimization info.
        /// </summary>
        public static TGSPConditionParser CreateFilterParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify,
            TGSPTableSchema ATableSchema, TGSPTableSchema AParamTableSchema) {
            BRITETIXDebug.Assert(ATableSchema != null);
            TGSPConditionParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTableSchema = ATableSchema;
            LParserFactory.FModel = ModelIntf2Obj.ImplObjOf((IGSPModel)ATableSchema.Model);
            LParserFactory.FGEPEngine = ATableSchema.Model.GEPEngine;
            LParserFactory.FParamTableSchema = AParamTableSchema;
            if (LParserFactory.FParamTableSchema == null) {
                LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            }

            result = (TGSPConditionParser)LParserFactory.DoCreateParser(AExpr, ParserType.TGSPConditionParser);
            return result;
        }

        /// <summary>
        /// Table-context condition parser. The parameter schema equals the table schema.
        /// </summary>
        public static TGSPConditionParser CreateFilterParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify,
            TGSPTable ATable) {
            BRITETIXDebug.Assert(ATable != null);
            TGSPConditionParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTable = ATable;
            LParserFactory.FModel = LParserFactory.FTable.Model;
            LParserFactory.FGEPEngine = LParserFactory.FTable.GEPEngine;
            LParserFactory.FTableSchema = ATable.TableSchema;
            LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            result = (TGSPConditionParser)LParserFactory.DoCreateParser(AExpr, ParserType.TGSPConditionParser);
            return result;
        }

        /// <summary>
        /// Builds a macro-condition parser against a schema. DoTransConditionMacroCode calls this
        /// for a condition embedded in a macro code.
        /// </summary>
        public static TGSPMacroConditionParser CreateMacroConditionParser(String AExpr, bool AIsStaticExpr,
            bool ACanSimplify, TGSPTableSchema ATableSchema, TGSPTableSchema AParamTableSchema) {
            BRITETIXDebug.Assert(ATableSchema != null);
            TGSPMacroConditionParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTableSchema = ATableSchema;
            LParserFactory.FModel = ModelIntf2Obj.ImplObjOf((IGSPModel)ATableSchema.Model);
            LParserFactory.FGEPEngine = ATableSchema.Model.GEPEngine;
            LParserFactory.FParamTableSchema = AParamTableSchema;
            if (LParserFactory.FParamTableSchema == null) {
                LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            }

            result = (TGSPMacroConditionParser)LParserFactory.DoCreateParser(AExpr, ParserType.MacroConditionParser);
            return result;
        }

        /// <summary>
        /// Table-context macro-condition parser with its own optional parameter schema.
        /// </summary>
        public static TGSPMacroConditionParser CreateMacroConditionParser(String AExpr, bool AIsStaticExpr,
            bool ACanSimplify, TGSPTable ATable, TGSPTableSchema AParamTableSchema) {
            BRITETIXDebug.Assert(ATable != null);
            TGSPMacroConditionParser result;
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FTable = ATable;
            LParserFactory.FModel = LParserFactory.FTable.Model;
            LParserFactory.FGEPEngine = LParserFactory.FTable.GEPEngine;
            LParserFactory.FTableSchema = LParserFactory.FTable.TableSchema;
            LParserFactory.FParamTableSchema = AParamTableSchema;
            if (LParserFactory.FParamTableSchema == null) {
                LParserFactory.FParamTableSchema = LParserFactory.FTableSchema;
            }

            result = (TGSPMacroConditionParser)LParserFactory.DoCreateParser(AExpr, ParserType.MacroConditionParser);
            return result;
        }

        /// <summary>
        /// Engine-only parser: only the engine and flags are set, and the schema, model, table and
        /// record fields stay null.
        /// </summary>
        public static TGSPParser CreateParser(String AExpr, bool AIsStaticExpr, bool ACanSimplify, IGEPEngine AGEPEngine) {
            BRITETIXDebug.Assert(AGEPEngine != null);
            TGSPParserFactory LParserFactory = new TGSPParserFactory();
            LParserFactory.FIsStaticExpr = AIsStaticExpr;
            LParserFactory.FCanSimplify = ACanSimplify;
            LParserFactory.FGEPEngine = AGEPEngine;
            TGSPParser result = LParserFactory.DoCreateParser(AExpr, ParserType.BRITETIXParser);
            return result;
        }

        /// <summary>
        /// Splits a condition macro into field name, condition expression and statistic type. The
        /// field must exist in the variable's schema, otherwise null is returned. A non-empty
        /// condition is compiled as a nested macro-condition parser with the same flags and
        /// parameter schema, against FTable's reference table when one exists, otherwise against
        /// the schema. Unlike the other lookups, FRecord is not consulted here.
        /// </summary>
        public TGSPRefVarInfo DoTransConditionMacroCode(TGSPRefVarInfoEx AVarInfo) {
            TGSPRefVarInfo result = null;
            String LFieldName, LExpression;
            TGSPStatType LStatType;
            BRITETIXCommon.ExtractConditionMacroCode(AVarInfo.VarCode, out LFieldName, out LExpression, out LStatType);
            TGSPFieldSchema LFieldSchema = AVarInfo.TableSchema.FieldSchemas.FindObj(LFieldName);
            if (LFieldSchema == null) {
                return result;
            }
            TGSPMacroConditionParser LMacroConditionParser;
            if (String.IsNullOrEmpty(LExpression)) {
                LMacroConditionParser = null;
            } else {
                TGSPTable LRefTable;
                if (FTable != null) {
                    LRefTable = FTable.GetRefTable(AVarInfo);
                } else {
                    LRefTable = null;
                }
                if (LRefTable == null) {
                    LMacroConditionParser = CreateMacroConditionParser(LExpression, FIsStaticExpr, FCanSimplify,
                        AVarInfo.TableSchema, FParamTableSchema);
                } else {
                    LMacroConditionParser = CreateMacroConditionParser(LExpression, FIsStaticExpr, FCanSimplify, LRefTable,
                        FParamTableSchema);
                }
            }
            // An empty condition yields a definition with a null parser.
            result = new TGSPRefConditionMacroInfo(new TGSPConditionMacroDef(LFieldSchema, LStatType, LMacroConditionParser));
            result.Assign(AVarInfo);
            return result;
        }

        /// <summary>
        /// Exact-code match against the schema's custom macro definitions; no match returns null.
        /// </summary>
        public TGSPRefVarInfo DoTransCustomMacroCode(TGSPRefVarInfoEx AVarInfo) {
            TGSPRefVarInfo result;
            int LIndex = AVarInfo.TableSchema.CustomMacroDefs.IndexOf(AVarInfo.VarCode);
            if (LIndex == -1) {
                result = null;
            } else {
                result = new TGSPRefCustomMacroInfo(AVarInfo.TableSchema.CustomMacroDefs[LIndex]);
                result.Assign(AVarInfo);
            }
            return result;
        }

        /// <summary>
        /// Wraps a schema field in either parameter or field reference info. A code not found in
        /// the schema returns null so the caller can try the next kind.
        /// </summary>
        private TGSPRefVarInfo DoTransFieldCode(TGSPRefVarInfoEx AVarInfo) {
            TGSPRefVarInfo result;
            TGSPFieldSchema LFieldSchema = (TGSPFieldSchema)AVarInfo.TableSchema.FieldSchemas.FindObj(AVarInfo.VarCode);
            if (LFieldSchema == null) {
                result = null;
            } else if (AVarInfo.IsParam) {
                result = new TGSPRefParamInfo();
                result.Assign(AVarInfo);
                ((TGSPRefParamInfo)result).FieldSchema = LFieldSchema;
            } else {
                result = new TGSPRefFieldInfo();
                result.Assign(AVarInfo);
                ((TGSPRefFieldInfo)result).FieldSchema = LFieldSchema;
            }
            return result;
        }

        private TGSPRefVariableInfo DoTransVariableCode(TGSPRefVarInfoEx AVarInfo) {
            TGSPRefVariableInfo result = new TGSPRefVariableInfo();
            result.Assign(AVarInfo);
            int p = result.VarCode.IndexOf('.');
            if (p != -1) {
                result.ExtCode = result.VarCode.Substring(p + 1).Trim();
                result.VarCode = result.VarCode.Substring(1, p - 1).Trim();
            } else {
                result.VarCode = result.VarCode.Substring(1);
            }
            return result;
        }

        /// <summary>
        /// A null table gives false. A lone "?" is accepted for any table. Other codes must appear
        /// in the index on the table's key-value code field.
        /// </summary>
        public bool DoTransOtherVarCode_IsKeyValueMacroCode(TGSPTable ATable, String ACode) {
            bool result;
            if (ATable == null) {
                result = false;
            } else if ((ACode != null) && (ACode.Length == 1) && (ACode[0] == '?')) {
                result = true;
            } else if (ATable.TableSchema.KeyValueMacroDef.CodeFieldIndex == -1) {
                result = false;
            } else {
                TGSPIndexFile LIndex = ((TGSPIndexFiles)ATable.IndexFiles).Find(ATable.TableSchema.KeyValueMacroDef.CodeFieldIndex);
                BRITETIXDebug.Assert(LIndex != null);
                result = LIndex.VarFind(ACode) != null;
            }
            return result;
        }

        /// <summary>
        /// Resolves row-reference and key-value macros, which need a live reference table; without
        /// one it returns null.
        /// </summary>
        private TGSPRefVarInfo DoTransOtherVarCode(TGSPRefVarInfoEx AVarInfo) {
            TGSPRefVarInfo result = null;
            String LFieldName;
            int p, k, q;
            TGSPTable LRefTable;
            if (FRecord != null) {
                LRefTable = FRecord.GetRefTable(AVarInfo);
            } else if (FTable != null) {
                LRefTable = FTable.GetRefTable(AVarInfo);
            } else {
                LRefTable = null;
            }
            if (LRefTable == null) {
                return result;
            }
            // A row-reference macro is recognised only when the schema enables them and the named
            // field exists.
            if ((LRefTable.TableSchema.RowRefEnable) && (BRITETIXCommon.ExtractRowRefMacroCode(AVarInfo.VarCode, out LFieldName, out p, out q)) &&
                (LRefTable.TableSchema.FieldSchemas.IndexOf(LFieldName) != -1)) {
                // Row numbers are 1-based and must lie within RecordCount. With 5 records, rows 2
                // to 4 pass, while 0 or 6 raises error 4012.
                if ((p == 0) || (p > LRefTable.RecordCount) || (q == 0) || (q > LRefTable.RecordCount)) {
                    BRITETIXException.BRITETIXTableErrorFmt(String.Format("宏代码[{0}]中引用的行号越界", AVarInfo.VarCode), LRefTable,
                        4012);
                }
                result = new TGSPRefRowRefMacroInfo();
                result.Assign(AVarInfo);
                TGSPRefRowRefMacroInfo LRefInfo = (TGSPRefRowRefMacroInfo)result;
                LRefInfo.FieldName = LFieldName;
                LRefInfo.FromRowNo = p;
                LRefInfo.ToRowNo = q;
                LRefInfo.ValueFieldSchema = LRefTable.TableSchema.FieldSchemas.FindObj(LFieldName);
            } else {
                // Key-value macros are matched in the reference table first, then, only when there
                // are no foreign keys, in each friend table in list order.
                result = new TGSPRefKeyValueMacroInfo();
                if (DoTransOtherVarCode_IsKeyValueMacroCode(LRefTable, AVarInfo.VarCode)) {
                    result.Assign(AVarInfo);
                    // The value field is attached only when the schema defines one (index not -1).
                    if (LRefTable.TableSchema.KeyValueMacroDef.ValueFieldIndex != -1) {
                        ((TGSPRefKeyValueMacroInfo)result).ValueFieldSchema =
                            LRefTable.TableSchema.FieldSchemas[LRefTable.TableSchema.KeyValueMacroDef.ValueFieldIndex];
                    }
                } else if ((AVarInfo.ForeignKeyCount == 0) && (LRefTable.TableSchema.KeyValueMacroFriendInfos != null)) {
                    TGSPRefInfo LFriendInfo;
                    TGSPTable LFriendTable;
                    for (k = 0; k < LRefTable.TableSchema.KeyValueMacroFriendInfos.Count; k++) {
                        LFriendInfo = LRefTable.TableSchema.KeyValueMacroFriendInfos[k];
                        if (FRecord != null) {
                            LFriendTable = FRecord.GetRefTable(LFriendInfo);
                        } else if (FTable != null) {
                            LFriendTable = FTable.GetRefTable(LFriendInfo);
                        } else {
                            LFriendTable = null;
                            BRITETIXDebug.Assert(false);
                        }
                        if (DoTransOtherVarCode_IsKeyValueMacroCode(LFriendTable, AVarInfo.VarCode)) {
                            // Assign copies the friend table's reference info, which overwrites
                            // VarCode, so the original macro code is restored on the next line.
                            result.Assign(LFriendInfo);
                            result.VarCode = AVarInfo.VarCode;
                            ((TGSPRefKeyValueMacroInfo)result).ValueFieldSchema =
                                LFriendInfo.TableSchema.FieldSchemas[LFriendInfo.TableSchema.KeyValueMacroDef.ValueFieldIndex];
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
