/*
 * Defines boolean constraint rules owned by either a record or a table: each rule evaluates its
 * parser over the variables the provider center lists for it, and raises an error through its
 * owner when the result is false, null or invalid. TGSPRule keeps the latest evaluation result in
 * FResultData, which RefreshValue or DoSetParserResultData fills, and its value accessors refuse
 * to read before that has happened. Next to the rules are list helpers for rules, scripts and
 * tables, and a one-shot evaluator that feeds one value into every variable of a boolean
 * expression. A per-table batch of inserted records decides whether condition macros may skip the
 * new records when appending, and a builder is registered to create normal tables.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 约束条件基类
    /// </summary>
    public abstract class TGSPRule : TGSPProvider
    {
        /// <summary>
        /// 如果捕获到异常，则抛出一个简单数据集校验组件异常来表明校验失败
        /// </summary>
        /// <param name="AMessage">需要提前显示出来的信息</param>
        protected abstract void RaiseRuleError(string AMessage);
        //规则对象
        protected TGSPRuleDef FRuleDef;
        /// <summary>
        /// Latest result of evaluating the rule's parser. It is null until RefreshValue or
        /// DoSetParserResultData runs, and CheckResultData rejects reads while it is null.
        /// </summary>
        protected IGEPData FResultData;
        //表的对象（记录对象或数据表对象）
        protected object FOwner;

        /// <summary>
        /// 规则定义
        /// </summary>
        public TGSPRuleDef RuleDef
        {
            get { return FRuleDef; }
        }
        /// <summary>
        /// override
        /// </summary>
        public override TGSPContext Context
        {
            // Context, Database and ProviderCenter all go through Table, which the record and
            // table subclasses resolve from FOwner.
            get { return Table.Context; }
        }
        /// <summary>
        /// 对象管理器
        /// </summary>
        public TGSPProviderCenter ProviderCenter
        {
            get
            {
                // RefreshValue uses this center to fetch the vertices this rule references, so the
                // table context must already have a provider center.
                TGSPProviderCenter locCenter = Table.Context.ProviderCenter;
                BRITETIXDebug.Assert(locCenter != null);
                return locCenter;
            }
        }
        /// <summary>
        /// override
        /// </summary>
        public override TGSPDatabase Database
        {
            get { return Table.Database; }
        }
        /// <summary>
        /// override
        /// </summary>
        public override string Identity
        {
            // Identity and Expression both return the parser's expression text, so two rules with
            // the same text report the same Identity.
            get { return FRuleDef.Parser.Expression; }
        }
        /// <summary>
        /// 规则数据类型，固定为Boolean（dtBoolean）
        /// </summary>
        public override TGSPDataType DataType
        {
            get { return TGSPDataType.dtBoolean; }
        }
        /// <summary>
        /// 调用之前必须调用（调用方法有很多）
        /// </summary>
        public override Boolean AsBoolean
        {
            get
            {
                // AsBoolean, IsNull and IsInvalid each run CheckResultData first, so reading them
                // before any evaluation reports error 76 instead of dereferencing a null result.
                CheckResultData();
                return FResultData.AsBoolean;
            }
        }
        /// <summary>
        /// override
        /// </summary>
        public override String Expression
        {
            get { return FRuleDef.Parser.Expression; }
        }
        /// <summary>
        /// 当前规则表达式的解析器IsNull属性的结果
        /// </summary>
        public override Boolean IsNull
        {
            get { CheckResultData(); return FResultData.IsNull; }
        }
        /// <summary>
        /// 当前规则表达式的解析器IsInvalid属性的结果
        /// </summary>
        public override Boolean IsInvalid
        {
            get
            {
                CheckResultData();
                return FResultData.IsInvalid;
            }
        }
        //如果当前规则表达式对应的解析器已经至少计算过一次，即执行RefreshValue属性表达式就可以被正确计算，否则抛出异常
        protected void CheckResultData()
        {
            if (FResultData == null)
            {
                // Reports error code 76 with the expression text in brackets.
                BRITETIXException.BRITETIXErrorFmt(string.Format("非法表达式[{0}]", Expression), 76);
            }
        }
        //构造函数
        public TGSPRule(TGSPRuleDef ARuleDef, object AOwner)
            : base()
        {
            // The parser must reference at least one variable (VarCount > 0), so an expression
            // made only of constants cannot become a rule.
            BRITETIXDebug.Assert(AOwner != null);
            BRITETIXDebug.Assert(ARuleDef != null);
            BRITETIXDebug.Assert(ARuleDef.Parser != null);
            BRITETIXDebug.Assert(ARuleDef.Parser.VarCount > 0);

            // FOwner and FRuleDef are assigned before RefVar runs, so any subclass override it
            // reaches can already read the owner and the parser.
            FOwner = AOwner;
            ProviderType = TGSPProviderType.ptConstraintRule;
            FRuleDef = ARuleDef;
            RefVar();
        }

        /// <summary>
        /// Lets the base provider hand in a result computed elsewhere; this also satisfies
        /// CheckResultData without a RefreshValue call.
        /// </summary>
        protected override void DoSetParserResultData(IGEPData AData)
        {
            FResultData = AData;
        }
        /// <summary>
        /// override
        /// </summary>
        public override TGSPParser Parser
        {
            get { return FRuleDef.Parser; }
        }
        /// <summary>
        /// 刷新当前规则表达式的值，必须在其它依赖对象的值更新时调用
        /// </summary>
        public override void RefreshValue()
        {
            // Evaluates the parser with the vertices the provider center lists for this rule,
            // replacing any earlier result.
            FResultData = FRuleDef.Parser.Evaluate(ProviderCenter.GetRefVerticeList(this));
            //校验返回false,或者null, 或者错误，都需要抛出异常
            if (FResultData.IsInvalid || FResultData.IsNull || !AsBoolean)
            {
                RaiseRuleError(FRuleDef.ConstraintErrMsg);
            }
        }

    }

    /// <summary>
    /// 规则对象列表类
    /// </summary>
    public class TGSPRules : List<TGSPRule>
    {
        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="list">记录规则列表</param>
        public TGSPRules(ICollection<TGSPRecordRule> list)
        {
            // A null list yields an empty rule list rather than an error.
            if (list != null)
            {
                foreach (TGSPRecordRule recordRule in list)
                    this.Add(recordRule);
            }
        }

        /// <summary>
        /// 构造函数2
        /// </summary>
        public TGSPRules() { }

        /// <summary>
        /// 根据规则定义，找到ARuleDef对应的规则对象
        /// </summary>
        public TGSPRule Find(TGSPRuleDef ARuleDef)
        {
            for (int i = 0; i < Count; i++)
            {
                // Both sides are cast to object, so this is a reference comparison that bypasses
                // any equality overload; the first matching rule is returned, or null if none
                // matches.
                if ((object)base[i].RuleDef == (object)ARuleDef)
                {
                    return base[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 记录规则对象
    /// </summary>
    public class TGSPRecordRule : TGSPRule
    {
        /// <summary>
        /// 返回自身所有者（记录实例）
        /// </summary>
        public TGSPRecord OwnerRecord
        {
            // FOwner is cast on each read; the setter lets the rule be moved to another record
            // without rebuilding it.
            get { return (TGSPRecord)FOwner; }
            set { FOwner = value; }
        }
        /// <summary>
        /// override
        /// </summary>
        public override TGSPTable Table
        {
            // The table is found through the owning record, so OwnerRecord must be set before
            // Context, Database or ProviderCenter is used.
            get { return OwnerRecord.Table; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="AOwner">所有者（记录实例）</param>
        /// <param name="ARuleDef">规则定义</param>
        public TGSPRecordRule(TGSPRecord AOwner, TGSPRuleDef ARuleDef)
            : base(ARuleDef, AOwner)
        {
        }

        protected override List<Boolean> GetRegVarOptimalInfos()
        {
            // Optimisation flags are computed against the owning record and the rule definition's
            // optimal function nodes.
            return TGSPOptimalFuncHandler.Execute(OwnerRecord, FRuleDef.Parser, FRuleDef.OptimalFuncNodes);
        }

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo ARefVarInfo)
        {
            // Referenced variables are resolved relative to the owning record, with this rule
            // passed as the requester.
            return BRITETIXRefVarUtils.RefVarByVarInfo(OwnerRecord, ARefVarInfo, this, false);
        }

        protected override void RaiseRuleError(string AMessage)
        {
            // The rule error is attached to the owning record, with code -1.
            BRITETIXException.BRITETIXRuleError(OwnerRecord, AMessage, -1);
        }

    }

    /// <summary>
    /// 数据表规则对象
    /// </summary>
    public class TGSPTableRule : TGSPRule
    {
        /// <summary>
        /// 返回自身所有者（数据表实例）
        /// </summary>
        public TGSPTable OwnerTable
        {
            // Same pattern as the record rule, but FOwner is cast to a table.
            get { return (TGSPTable)FOwner; }
            set { FOwner = value; }
        }
        /// <summary>
        /// override
        /// </summary>
        public override TGSPTable Table
        {
            get { return OwnerTable; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="AOwner">所有者（数据表实例）</param>
        /// <param name="ARuleDef">规则定义</param>
        public TGSPTableRule(TGSPTable AOwner, TGSPRuleDef ARuleDef)
            : base(ARuleDef, AOwner)
        {
        }

        protected override List<Boolean> GetRegVarOptimalInfos()
        {
            // Optimisation flags are computed against the owning table rather than a single
            // record.
            return TGSPOptimalFuncHandler.Execute(OwnerTable, FRuleDef.Parser, FRuleDef.OptimalFuncNodes);
        }

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo ARefVarInfo)
        {
            TGSPProvider provider;
            // Referenced variables are resolved relative to the owning table.
            provider = BRITETIXRefVarUtils.RefVarByVarInfo(OwnerTable, ARefVarInfo, this, false);
            return provider;
        }

        protected override void RaiseRuleError(string AMessage)
        {
            // The rule error is attached to the owning table, with code -1.
            BRITETIXException.BRITETIXRuleError(OwnerTable, AMessage, -1);
        }

    }


    /// <summary>
    /// Script列表类
    /// </summary>
    public class TGSPScripts : List<TGSPScript>, IGSPScripts
    {
        /// <summary>
        /// 在指定索引插入一个Script对象
        /// </summary>
        public IGSPScript Insert(int AIndex)
        {
            var locScript = new TGSPScript();
            // Any index outside 0..Count-1 appends. With three scripts, Insert(3) and Insert(-1)
            // both put the new script at index 3, while Insert(1) places it at 1 and shifts the
            // later ones.
            if (AIndex < 0 || AIndex >= Count)
            {
                Add(locScript);
            }
            else
            {
                // Two arguments, so this calls List.Insert(int, TGSPScript), not this method.
                Insert(AIndex, locScript);
            }
            return locScript;
        }

        /// <summary>
        /// 在指定索引移动一个Script对象
        /// </summary>
        public void Move(int AFromIndex, int AToIndex)
        {
            // Both indices are checked against the current Count before anything moves; an equal
            // pair then returns with no change.
            if (AFromIndex < 0 || AFromIndex >= Count)
                BRITETIXException.BRITETIXError("下标访问越界", -1);
            if (AToIndex < 0 || AToIndex >= Count)
                BRITETIXException.BRITETIXError("下标访问越界", -1);
            if (AFromIndex == AToIndex) return;

            if (AFromIndex != AToIndex)
            {
                if (AToIndex < 0 || AToIndex >= Count)
                {
                    throw new Exception(string.Format("List index out of bounds {0}", AToIndex));
                }
                // AToIndex is the position in the final list. Moving 0 to 2 in [a,b,c] removes a
                // to give [b,c], then inserts it at 2 to give [b,c,a].
                var locObj = base[AFromIndex];
                RemoveAt(AFromIndex);
                Insert(AToIndex, locObj);
            }
        }

        /// <summary>
        /// Scriptt实例访问器
        /// </summary>
        public new IGSPScript this[int AIndex]
        {
            // Hides the List indexer with a read-only IGSPScript view; the typed indexer is still
            // reachable through base.
            get { return base[AIndex]; }
        }

        /// <summary>
        /// 添加存储过程
        /// </summary>
        /// <returns></returns>
        public IGSPScript Add()
        {
            var locScript=new TGSPScript();
            Add(locScript);
            return locScript;
        }

        /// <summary>
        /// 删除一个Script对象
        /// </summary>
        public void Delete(int AIndex)
        {
            // Bounds checking is left to List.RemoveAt.
            RemoveAt(AIndex);
        }

        /// <summary>
        /// 根据存储过程名字，找到存储过程
        /// </summary>
        public int IndexOf(string ACode)
        {
            // Returns -1 when no name matches. string.Equals is ordinal and case-sensitive, and
            // Name is never null because its setter replaces null with an empty string.
            return FindIndex(delegate(TGSPScript p)
            //按名称，在大小写敏感下查找
            { return p.Name.Equals(ACode); });
        }

    }

    /// <summary>
    /// 存储过程类，没有暴露给最终用户
    /// </summary>
    public class TGSPScript : IGSPScript
    {
        private string FName = String.Empty;
        private string FScriptText = String.Empty;

        /// <summary>
        /// 脚本名称属性
        /// </summary>
        public string Name
        {
            get
            {
                return FName;
            }
            set
            {
                // Null is stored as an empty string. The trimmed value is length-checked and
                // stored, so "  abc " becomes "abc".
                if (value == null)
                {
                    value = "";
                }
                BRITETIXHelper.CheckStrLenOverflow(value.Trim());
                FName = value.Trim();
            }
        }

        /// <summary>
        /// 脚本文本属性
        /// </summary>
        public string ScriptText
        {
            get
            {
                return FScriptText;
            }
            set
            {
                // Stored exactly as given, without trimming or a length check.
                FScriptText = value;
            }
        }

    }

    /// <summary>
    /// 每条记录的简单约束值计算器
    /// </summary>
    public class TGSPSimpleConstraintEvaluator : IGEPQueryVarValueEvent
    {
        /// <summary>
        /// The single value handed to every variable the parser asks for.
        /// </summary>
        private object FValue;

        #region override
        public void OnQueryVarValue(IGEPVarNode ANode, object AInfo)
        {
            // Every variable node receives the same value, whatever its name or AInfo.
            ANode.AsVariant = FValue;
        }
        #endregion

        static public Boolean Evaluate(TGSPParser AParser, Object AValue)
        {
            // The expression must produce a boolean; Evaluate returns its result as the pass/fail
            // answer.
            BRITETIXDebug.Assert(AParser.ResultDataType == TGEPDataType.dtBoolean);

            var locEvaluator = new TGSPSimpleConstraintEvaluator();
            locEvaluator.FValue = AValue;
            // Installs this evaluator as the parser's variable callback, so the variables are
            // filled through OnQueryVarValue.
            AParser.Parser.OnQueryVarValue = locEvaluator;

            try
            {
                // No outside context is passed; every variable value comes from the callback.
                AParser.Parser.Evaluate(null, null, null);
                //如果计算出错了，或者返回null, 则认为校验失败
                if (AParser.ResultData.IsInvalid || AParser.ResultData.IsNull)
                {
                    return false;
                }
                else
                {
                    return AParser.ResultData.AsBoolean;
                }
            }
            catch
            {
                // Any exception during evaluation or result access counts as a failed constraint,
                // so callers get false rather than an exception.
                return false;
            }
        }
    }


    /// <summary>
    /// 数据集一个表内容的插入记录
    /// </summary>
    public class TGSPTableInsertRecords
    {
        public TGSPTable FTable;
        public TGSPRecordList FRecords;
        bool FInserted;

        public bool Inserted
        {
            get { return FInserted; }
            set { FInserted = value; }
        }

        //优化AppendRecords的宏计算
        public void CheckConditionMacroCanOptimal()
        {
            // No work is needed if the table has no condition macros or the batch holds a single
            // record.
            if (FTable.ConditionMacros == null || FRecords.Count == 1)
            {
                return;
            }

            // Number of records outside this batch. For example, RecordCount 100 with 10 batch
            // records gives 90.
            int allButFirstAppendRecords = FTable.RecordCount - FRecords.Count;
            // This cost test runs only when the existing records outnumber the batch. Since the
            // batch has at least two records here, allButFirstAppendRecords is above zero, so the
            // division below cannot divide by zero.
            if (FRecords.Count < allButFirstAppendRecords)
            {
                //最外层翻译若有N个AppendRecords推测下优化的必要性
                int nestedCount = 0;
                foreach (TGSPMacro macro in FTable.ConditionMacros.Values)
                {
                    nestedCount += ((TGSPConditionMacro)macro).TraverseCount;
                }
                // Integer division. With 90 existing records, 10 new ones, 2 macros and traversal
                // counts summing to 5: 10/90 is 0, so the left side is 5*(1+0)=5, the right side
                // is 2*10=20, and 5 < 20 means optimisation goes ahead.
                Boolean needOptimal = ((nestedCount * (1 + FRecords.Count / allButFirstAppendRecords)) < (FTable.ConditionMacros.Count * FRecords.Count));
                if (!needOptimal)
                {
                    return;
                }
            }
            //  确保这次准备添加的记录存储在记录集末尾
            foreach (TGSPRecord record in FRecords)
            {
                // Every batch record must sit at or after the old record count, so all of them are
                // at the end; otherwise no optimisation info is set.
                if (record.RecNo < allButFirstAppendRecords)
                {
                    return;
                }
            }
            // Records the old record count and the otIgnoreNewRecord mode on the table.
            FTable.AppendRecordsOptimalInfo = new TGSPAppendRecordsOptimalInfo(allButFirstAppendRecords, TGSPAppendRecordsOptimalType.otIgnoreNewRecord);
        }

        /// <summary>
        /// Kept parallel to FRecords by index; Add appends to both lists together.
        /// </summary>
        public List<int> FNextRecordIDs = new List<int>();

        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="ATable"></param>
        public TGSPTableInsertRecords(TGSPTable ATable)
        {
            BRITETIXDebug.Assert(ATable != null);
            FTable = ATable;
            FRecords = new TGSPRecordList();
        }
        /// <summary>
        /// 增加下一条GSDRecord
        /// </summary>
        /// <param name="ARecord">当前插入GSDRecord对象的引用</param>
        public void Add(TGSPRecord ARecord, int ANextRecordID)
        {
            // Every record in the batch must belong to this table.
            BRITETIXDebug.Assert(ARecord.Table == FTable);
            FRecords.Add(ARecord);
            FNextRecordIDs.Add(ANextRecordID);
        }

    }

    /// <summary>
    /// 数据表对象列表的增强类（增加Move方法）
    /// </summary>
    public class TGSPTableList : List<TGSPTable>
    {
        public TGSPTableList()
        {
        }

        /// <summary>
        /// 构造函数1
        /// </summary>
        /// <param name="AOwnerObject">是否拥有这些对象</param>
        public TGSPTableList(Boolean AOwnerObject)
        {
            OwnsObjects = AOwnerObject;
        }

        /// <summary>
        /// 是否拥有这些对象
        /// </summary>
        public Boolean OwnsObjects
        {
            get;
            set;
        }

        //提取数据表
        public void Extract(TGSPTable ATable)
        { 
            // Removes the first occurrence only; a table that is not in the list is ignored
            // without error.
            Remove(ATable);
        }

        //移动数据表的顺序
        public void Move(int AFromIndex, int AToIndex)
        {
            //确保移动顺序号有意义
            if (AFromIndex != AToIndex)
            {
                // Only the target index is checked here; a bad source index is left to the List
                // indexer, which throws ArgumentOutOfRangeException.
                if (AToIndex < 0 || AToIndex >= Count)
                {
                    throw new Exception(string.Format("List index out of bounds {0}", AToIndex));
                }
                var locObj = this[AFromIndex];
                RemoveAt(AFromIndex);
                Insert(AToIndex, locObj);
            }
        }
    }

    public class BRITETIXTableInit : Braletor.BRITETIX.Core.IGSPInitialization
    {
        #region IGSPInitialization 成员

        public void Initialization()
        {
            // Registers the table builder for the tkNormalTable kind.
            UnityContainer.RegisterTableClass(new TGSPTableBuilder(), TGSPTableKind.tkNormalTable);
        }

        #endregion
    }

    public class TGSPTableBuilder : IObjectBuilder
    {
        #region IObjectBuilder 成员

        public object Create(params object[] args)
        {
            // args[0] is the table collection, args[1] the engine, and an optional args[2] the
            // subquery name. The as casts give null for mismatched types instead of throwing.
            BRITETIXDebug.Assert(args != null && args.Length >= 2);

            var             ATables = args[0] as TGSPTables;
            IGEPEngine      AGEPEngine = args[1] as IGEPEngine;
            object          ASubQueryName = args.Length > 2 ? args[2] : null; 
            return new TGSPTable(ATables, AGEPEngine, ASubQueryName);

        }

        #endregion
    }

}
