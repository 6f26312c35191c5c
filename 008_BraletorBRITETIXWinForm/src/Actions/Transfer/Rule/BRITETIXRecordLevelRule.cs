/*
 * Describes one record-level rule, an integer level with an optional match expression, stored as
 * the a:Level and a:MatchExpr attributes. Compile checks the rule against the source and target
 * tables held by the compile context. The first check that fails throws a
 * BRITETIXRecordLevelRuleException that carries this rule and the context's table rule.
 */
using System;
using Braletor.Common.Xml;
namespace Braletor.BRITETIX.WinForm.Actions.Transfer.Rule
{
    public class BRITETIXRecordLevelRule
    {
        public const String SInvalidLevel = "源表[{0}] 目标表[{1}] 非法行级别[{2}]";

        public const String SParentKeyNotExist =
            "源表[{0}] 目标表[{1}] 表[{2}]没有父键";

        public const String SInvalidLevelMatchExprResult =
            "源表[{0}] 目标表[{1}] 匹配表达式[{2}]返回值不是布尔类型";

        private String _matchExpr;
        /// <summary>
        /// Zero unless set or loaded. Compile rejects any negative value.
        /// </summary>
        private int _level;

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

        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                _level = value;
            }
        }

        public void SaveToXML(IXMLNode node)
        {
            node.Attributes["a:MatchExpr"].AsString = _matchExpr;
            node.Attributes["a:Level"].AsInteger = _level;
            return;
        }

        public void LoadFromXML(IXMLNode node)
        {
            // Each attribute is read only when present, so a missing one keeps the current value
            // instead of resetting it.
            if (node.Attributes["a:MatchExpr"] != null)
            {
                _matchExpr = node.Attributes["a:MatchExpr"].AsString;
            }
            if (node.Attributes["a:Level"] != null)
            {
                _level = node.Attributes["a:Level"].AsInteger;
            }
            return;
        }

        internal void Compile(BRITETIXDataTransferRule.CompileContext context)
        {
            if (_level < 0)
            {
                throw new BRITETIXRecordLevelRuleException(
                    String.Format(
                        SInvalidLevel,
                        context.SourceTable.FullName,
                        context.TargetTable.FullName,
                        _level), this, context.TableRule);
            }
            // A level above zero needs the target schema to return a foreign key when looked up
            // under the schema's own full name. Level 0 skips this lookup. Example: Level 2 on a
            // target without such a key throws the parent-key message.
            if ((_level > 0) && (context.TargetTable.TableSchema.FindForeignKey(
                context.TargetTable.TableSchema.FullName) == null))
            {
                throw new BRITETIXRecordLevelRuleException(
                    String.Format(
                        SParentKeyNotExist,
                        context.SourceTable.FullName,
                        context.TargetTable.FullName,
                        _level),
                    this, context.TableRule);
            }
            // A null or empty MatchExpr is not checked. Otherwise it must type-check as boolean
            // against the source schema, not the target one. Example: Level 0 with no MatchExpr
            // passes every check.
            if (!String.IsNullOrEmpty(_matchExpr))
            {
                if (!context.SourceTable.TableSchema.CheckExpr(_matchExpr, Core.TGSPDataType.dtBoolean))
                {
                    throw new BRITETIXRecordLevelRuleException(
                        String.Format(
                            SInvalidLevelMatchExprResult,
                            context.SourceTable.FullName,
                            context.TargetTable.FullName,
                            _matchExpr), this, context.TableRule);
                }
            }
            return;
        }
    }
}
