using System;
using System.Collections.Generic;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    /// <summary>
    /// One record mapping. FieldRules holds what the user wrote. CompiledFieldRules is rebuilt on
    /// each Compile by expanding the wildcard and adding master links.
    /// </summary>
    public class BRITETIXRecordRule
    {
        public const String SInvalidFieldName =
            "源表[{0}] 目标表[{1}] 非法字段名[{2}]";

        public const String SWildcardRepeat =
            "源表[{0}] 目标表[{1}] 通配符重复定义";

        public const String SInvalidMatchExprResult =
            "源表[{0}] 目标表[{1}] 匹配表达式[{2}]返回值不是布尔类型";

        private  BRITETIXFieldRules _fieldRules = new BRITETIXFieldRules();
        private BRITETIXFieldRules _compiledFieldRules = new BRITETIXFieldRules();
        private BRITETIXExtendRecordRules _extendRecordRules = new BRITETIXExtendRecordRules();
        private String _matchExpr;

        private IGSPRecord _lastRecord;

        public String MatchExpr
        {
            get
            {
                return _matchExpr;
            }
            set
            {
                _matchExpr = value;
            }
        }

        public BRITETIXFieldRules FieldRules
        {
            get
            {
                return _fieldRules;
            }
        }

        public BRITETIXFieldRules CompiledFieldRules
        {
            get
            {
                return _compiledFieldRules;
            }
        }

        public BRITETIXExtendRecordRules ExtendRecordRules
        {
            get
            {
                return _extendRecordRules;
            }
        }

        public IGSPRecord LastRecord
        {
            get
            {
                return _lastRecord;
            }
            set
            {
                _lastRecord = value;
            }
        }

        /// <summary>
        /// Parses the exclusion list of a wildcard. For example, "*-[A,B]" gives {"A","B"}. Any
        /// other text, including a plain "*", gives an empty array. Names are not trimmed, so
        /// "*-[A, B]" yields " B".
        /// </summary>
        public static String[] ExtractMatchAllFieldNames(String text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return new String[0];
            }
            String s = text.Trim();
            // *-[]
            if (s.StartsWith("*-[") && s.EndsWith("]") &&
                (s.Length > 4))
            {
                return s.Substring(3, s.Length - 4).Split(
                    ',');
            }
            else
            {
                return new String[0];
            }
        }

        internal void LoadFromXML(IXMLNode node)
        {
            if (node.Attributes["a:MatchExpr"] != null)
            {
                _matchExpr = node.Attributes["a:MatchExpr"].AsString;
            }
            if (node.Childs["o:FieldRules"] != null)
            {
                _fieldRules.LoadFromXML(node.Childs["o:FieldRules"]);
            }
            if (node.Childs["o:ExtendRecordRules"] != null)
            {
                _extendRecordRules.LoadFromXML(
                    node.Childs["o:ExtendRecordRules"]);
            }
            return;
        }

        internal void SaveToXML(IXMLNode node)
        {
            node.Attributes["a:MatchExpr"].AsString = _matchExpr;
            _fieldRules.SaveToXML(node.AddChild("o:FieldRules"));
            _extendRecordRules.SaveToXML(node.AddChild("o:ExtendRecordRules"));
            return;
        }

        /// <summary>
        /// Order matters. Explicit rules first, then the wildcard fill, then master links. Each
        /// later step adds only targets that FindTarget does not already see, so explicit rules
        /// always win.
        /// </summary>
        internal void Compile(BRITETIXDataTransferRule.CompileContext context)
        {
            context.RecordRule = this;
            _compiledFieldRules.Clear();
            int _allFieldRuleIndex = -1;
            List<string> _allFieldRuleNames = new List<string>();
            for (int i = 0; i < _fieldRules.Count; i++)
            {
                // An empty name or "?" is rejected. "?" is the source expression used for
                // generated master links, not a valid target name.
                if (string.IsNullOrEmpty(FieldRules[i].TargetFieldName) || FieldRules[i].TargetFieldName == ("?"))
                {
                    throw new BRITETIXRecordRuleException(
                        String.Format(
                            SInvalidFieldName,
                            context.SourceTable.FullName,
                            context.TargetTable.FullName,
                            FieldRules[i].TargetFieldName),
                        context.RecordRule,
                        context.TableRule,
                        context.RecordRules is BRITETIXExtendRecordRules);
                }//解释了"*-[字段1,字段2...]"的特殊字段
                if (FieldRules[i].TargetFieldName[0] == ('*'))
                {
                    // Only one wildcard rule is allowed per record rule. A second '*' entry
                    // throws.
                    if (_allFieldRuleIndex != -1)
                    {
                        throw new BRITETIXRecordRuleException(
                            String.Format(
                                SWildcardRepeat,
                                context.SourceTable.FullName,
                                context.TargetTable.FullName,
                                FieldRules[i].TargetFieldName),
                            context.RecordRule,
                            context.TableRule,
                            context.RecordRules is BRITETIXExtendRecordRules);
                    }
                    _allFieldRuleIndex = i;
                    // Semicolons are accepted as separators too, so "*-[A;B]" excludes A and B.
                    _allFieldRuleNames.AddRange(ExtractMatchAllFieldNames(FieldRules[i].TargetFieldName.Replace(';',',')));
                }
                else
                {
                    _compiledFieldRules.Add(FieldRules[i]);
                }
            }


            // The wildcard maps every plain target field that has a same-named source field,
            // unless that field is excluded or already mapped. Each generated rule copies its
            // flags from the wildcard rule.
            if (_allFieldRuleIndex != -1)
            {
                for (int i = 0; i < context.TargetTable.TableSchema.FieldSchemas.Count; i++)
                {
                    IGSPFieldSchema targetFieldSchema =
                        context.TargetTable.TableSchema.FieldSchemas[i];
                    //计算字段不需要同步
                    if (
#if false // 005 has no detail field kind
                        (targetFieldSchema.FieldKind != TGSPFieldKind.Detail) &&
#endif
                        (targetFieldSchema.FieldKind != TGSPFieldKind.fkCalc) &&
                        (targetFieldSchema.FieldKind != TGSPFieldKind.fkNestedTable))
                    {
                        String tmpFieldName = targetFieldSchema.FieldName;
                        if (_compiledFieldRules.FindTarget(tmpFieldName) == null)
                        {
                            IGSPFieldSchema sourceFieldSchema =
                                context.SourceTable.TableSchema.FieldSchemas.Find(tmpFieldName);
                            if ((sourceFieldSchema != null) &&
                                (sourceFieldSchema.FieldKind != TGSPFieldKind.fkNestedTable) &&
                                (!_allFieldRuleNames.Contains(tmpFieldName)))
                            {
                                BRITETIXFieldRule newFieldRule = new BRITETIXFieldRule();
                                // The rule is added before its properties are set. Because it is
                                // the same object, the later assignments still reach the list.
                                _compiledFieldRules.Add(newFieldRule);
                                //如果是主表索引则用“&”否则值会传不进去
                                if ((sourceFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey) &&
                                    targetFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey)
                                {
                                    newFieldRule.SourceExpr = "&" + tmpFieldName;
                                }
                                else
                                {
                                    newFieldRule.SourceExpr = tmpFieldName;
                                }
                                
                                newFieldRule.TargetFieldName = tmpFieldName;
                                newFieldRule.IsImportField = FieldRules[_allFieldRuleIndex].IsImportField;
                                newFieldRule.ImportCondition = FieldRules[_allFieldRuleIndex].ImportCondition;
                                newFieldRule.IsOverrideField = FieldRules[_allFieldRuleIndex].IsOverrideField;
                                newFieldRule.OverrideCondition = FieldRules[_allFieldRuleIndex].OverrideCondition;
                                newFieldRule.IsMatchKeyField = FieldRules[_allFieldRuleIndex].IsMatchKeyField;
                                newFieldRule.IsRequired = FieldRules[_allFieldRuleIndex].IsRequired;
                            }
                        }
                    }
                }
            }

            // For each unmapped foreign key field whose master table is also a transfer target fed from
            // this same source, link it with "?". When the source is a nested detail and the
            // target is not, link it with "??" through the source's owner table instead.
            for (int i = 0; i < context.TargetTable.TableSchema.FieldSchemas.Count; i++)
            {
                IGSPFieldSchema targetFieldSchema =
                    context.TargetTable.TableSchema.FieldSchemas[i];
                if ((targetFieldSchema.FieldKind == TGSPFieldKind.fkForeignKey) &&
                    (_compiledFieldRules.FindTarget(targetFieldSchema.FieldName) == null))
                {
                        IGSPTableSchema masterTableSchema =
                            ((IGSPForeignKeyFieldSchema)targetFieldSchema).MasterTableSchema;
                        // A self-referencing master is skipped. Hierarchy levels handle that case.
                        if (masterTableSchema != context.TargetTable.TableSchema)
                        {
                            BRITETIXTargetTable targetTable = context.TargetTables.Find(masterTableSchema);
                            if ((targetTable != null) && (context.TableRules.Find(context.SourceTable, targetTable)
                                != null))
                            {
                                BRITETIXFieldRule newFieldRule = new BRITETIXFieldRule();
                                _compiledFieldRules.Add(newFieldRule);
                                newFieldRule.SourceExpr = "?";
                                newFieldRule.TargetFieldName = targetFieldSchema.FieldName;
                            }
                            //如果源表是从表，目标表是主表,找到源表上面一层的主表
                            else if((context.SourceTable.TableSchema.TableKind
                                == TGSPTableKind.tkNestedTable) &&
                                (context.TargetTable.TableSchema.TableKind !=
                                TGSPTableKind.tkNestedTable))
                            {
                                masterTableSchema = context.SourceTable.TableSchema.OwnerFieldSchema.TableSchema;
                                BRITETIXSourceTable sourceTable = context.SourceTables.Find(masterTableSchema);
                                masterTableSchema = ((IGSPForeignKeyFieldSchema)(targetFieldSchema)).MasterTableSchema;
                                targetTable = context.TargetTables.Find(masterTableSchema); 
                                if ((sourceTable != null) && (targetTable != null) && 
                                    (context.TableRules.Find(sourceTable,targetTable) != null))
                                {
                                    BRITETIXFieldRule newFieldRule = new BRITETIXFieldRule();
                                    newFieldRule.SourceExpr = "??";
                                    newFieldRule.TargetFieldName = targetFieldSchema.FieldName;
                                    _compiledFieldRules.Add(newFieldRule);
                                } 
                            }
                        }
                    }
                }
            // The merged list compiles last. That step also removes the Calc and NestedTable
            // targets that were kept until then.
            _compiledFieldRules.Compile(context);
            _extendRecordRules.Compile(context);
            if (!String.IsNullOrEmpty(_matchExpr))
            {
                if (!context.SourceTable.TableSchema.CheckExpr(_matchExpr, TGSPDataType.dtBoolean))
                {
                    throw new BRITETIXRecordRuleException(
                        String.Format(
                            SInvalidMatchExprResult,
                            context.SourceTable.FullName,
                            context.TargetTable.FullName,
                            _matchExpr),
                        context.RecordRule,
                        context.TableRule,
                        context.RecordRules is BRITETIXExtendRecordRules);
                }
            }
            return;
        }
    }
}
