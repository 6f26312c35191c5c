/*
 * A macro that stands for the records of a table that satisfy the condition in its macro
 * definition. ConditionValue tests a single record, and ForEachRecord walks the table and passes
 * matching records to a callback. Before evaluating, both load this macro's parameter values into
 * the definition's condition parser and copy them into that parser's optimisation bounds. Macros
 * sharing one definition therefore share one parser, whose parameters are those of whichever macro
 * ran last. DoBeforeMatchRecord lets a table with append information skip either its old or its
 * new records.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.BRITETIX;
    using System;
    using System.Collections.Generic;

    public class TGSPConditionMacro : TGSPTableMacro
    {
        private string FCode = string.Empty;
        internal bool FIsInvalid;
        internal bool FIsNull;
        internal TGSPRefConditionMacroInfo FVarInfo;
        /// <summary>
        /// When null, the parser's existing parameter list is left untouched.
        /// </summary>
        private object[] FParamValues;
        /// <summary>
        /// The visit count reported by OptimalForEachRecord in the most recent ForEachRecord call.
        /// </summary>
        private int FTraverseCount;

        public TGSPConditionMacro(TGSPRefConditionMacroInfo AVarInfo, string ACode, object[] AParamValues, bool AIsStatic)
        {
            base.ProviderType = TGSPProviderType.ptConditionMacro;
            this.FCode = ACode;
            this.FVarInfo = AVarInfo;
            this.FParamValues = AParamValues;
            base.IsStatic = AIsStatic;
        }

        public virtual bool ConditionValue(TGSPRecord ARecord, TGSPRefProviders ARefProviders)
        {
            // With no condition every record matches, so ARecord is not examined.
            if (this.FVarInfo.MacroDef.ConditionParser == null)
            {
                return true;
            }
            if (this.FParamValues != null)
            {
                try
                {
                    // Clearing before AddRange ensures values left by another macro on the same
                    // shared parser do not stay at the front of the list.
                    this.FVarInfo.MacroDef.ConditionParser.ParamValues.Clear();
                    this.FVarInfo.MacroDef.ConditionParser.ParamValues.AddRange(this.FParamValues);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // Refreshes the optimiser's range bounds from this macro's parameters, so they agree
            // with the values Match will use.
            this.SetOptimalInfoParamValue();
            return ARecord.Match(this.FVarInfo.MacroDef.ConditionParser, ARefProviders);
        }

        /// <summary>
        /// Sets AIgnore from the table's append information. Under otIgnoreOldRecord, records
        /// numbered below NewRecordFromRecNo are skipped; under otIgnoreNewRecord, those at or
        /// above it are. For example, with NewRecordFromRecNo 10, record 9 is skipped in the first
        /// mode and record 10 in the second. A table without append information skips nothing.
        /// </summary>
        public void DoBeforeMatchRecord(IGSPRecord ARecord, object AInfo, ref bool AIgnore)
        {
            TGSPRecord record = ARecord as TGSPRecord;
            AIgnore = false;
            if (record.Table.AppendRecordsOptimalInfo != null)
            {
                TGSPAppendRecordsOptimalInfo appendRecordsOptimalInfo = record.Table.AppendRecordsOptimalInfo;
                if (appendRecordsOptimalInfo.OptimalType == TGSPAppendRecordsOptimalType.otIgnoreOldRecord)
                {
                    AIgnore = record.RecNo < appendRecordsOptimalInfo.NewRecordFromRecNo;
                }
                else if (appendRecordsOptimalInfo.OptimalType == TGSPAppendRecordsOptimalType.otIgnoreNewRecord)
                {
                    AIgnore = record.RecNo >= appendRecordsOptimalInfo.NewRecordFromRecNo;
                }
                else
                {
                    AIgnore = false;
                }
            }
        }

        public override void ForEachRecord(MatchRecord ACallBack, object AInfo)
        {
            TGSPRefProviders AProviders;
            TGSPMacroConditionParser conditionParser = this.FVarInfo.MacroDef.ConditionParser;
            if (conditionParser == null)
            {
                bool flag;
                // No parser and no providers are passed, so records are filtered only by
                // DoBeforeMatchRecord; the out flag is not used.
                this.Table.OptimalForEachRecord(null, null, new MatchRecord(this.DoBeforeMatchRecord), ACallBack, AInfo, out flag, out this.FTraverseCount);
            }
            else
            {
                // The providers exist only for this traversal and are disposed when the using
                // block ends.
                using (AProviders = new TGSPRefProviders())
                {
                    if (this.FParamValues != null)
                    {
                        // The parser may have no list yet; one is created so AddRange has a
                        // target.
                        if (conditionParser.ParamValues == null)
                        {
                            conditionParser.ParamValues = new List<object>();
                        }
                        // Values are replaced, as in ConditionValue, so only this macro's
                        // parameter values remain in the list.
                        conditionParser.ParamValues.Clear();
                        conditionParser.ParamValues.AddRange(this.FParamValues);
                    }
                    this.SetOptimalInfoParamValue();
                    bool flag2;
                    this.Table.OptimalForEachRecord(conditionParser, AProviders, new MatchRecord(this.DoBeforeMatchRecord), ACallBack, AInfo, out flag2, out this.FTraverseCount);
                }
            }
        }

        /// <summary>
        /// Walks every optimal info held by the optimal parser. An index of -1 leaves that bound
        /// alone; any other index is passed with the bound value and FParamValues to
        /// GetDataFromParamValues. For example, FromParamIndex 0 with ToParamIndex -1 refreshes
        /// only the lower bound. Both callers reach this method only after ConditionParser is known
        /// to be non-null, since it is read here without a check.
        /// </summary>
        private void SetOptimalInfoParamValue()
        {
            TGSPConditionParser optimalParser = this.FVarInfo.MacroDef.ConditionParser.OptimalParser;
            if (optimalParser != null)
            {
                for (int i = 0; i < optimalParser.OptimalInfoContainer.Count; i++)
                {
                    TGSPConditionOptimalInfos infos = optimalParser.OptimalInfoContainer[i];
                    for (int j = 0; j < infos.OptimalInfoCount; j++)
                    {
                        if (infos[j].FromParamIndex != -1)
                        {
                            BRITETIXConditionParser.GetDataFromParamValues(infos[j].FromValue, this.FParamValues, infos[j].FromParamIndex);
                        }
                        if (infos[j].ToParamIndex != -1)
                        {
                            BRITETIXConditionParser.GetDataFromParamValues(infos[j].ToValue, this.FParamValues, infos[j].ToParamIndex);
                        }
                    }
                }
            }
        }

        public TGSPMacroConditionParser ConditionParser
        {
            get
            {
                TGSPMacroConditionParser conditionParser = this.FVarInfo.MacroDef.ConditionParser;
                return conditionParser;
            }
        }

        public int TraverseCount
        {
            get { return this.FTraverseCount; }
        }

        public override TGSPFieldSchema ValueFieldSchema
        {
            get
            {
                TGSPFieldSchema fieldSchema = this.FVarInfo.MacroDef.FieldSchema;
                return fieldSchema;
            }
        }

        /// <summary>
        /// When the base has no table, the table owning the definition's field schema is used; the
        /// assertion requires that schema to exist.
        /// </summary>
        public override TGSPTable Table
        {
            get
            {
                TGSPTable ownerIntf = base.Table;
                if (ownerIntf == null)
                {
                    BRITETIXDebug.Assert(this.FVarInfo.MacroDef.FieldSchema != null, "");
                    ownerIntf = this.FVarInfo.MacroDef.FieldSchema.TableSchema.OwnerIntf as TGSPTable;
                }
                return ownerIntf;
            }
        }

        public override string Code
        {
            get { return this.FCode; }
        }
    }
}
