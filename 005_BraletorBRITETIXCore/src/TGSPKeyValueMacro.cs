/*
 * A macro bound to one record that exposes one field of it, the definition's ValueFieldSchema, as
 * a typed value. Traversal yields only that record, and every value getter reads the field from
 * it, so these need a bound record. RecordID rebinds the macro to a record by ID. Changing the
 * code moves the macro out of and back into its owner, then tells the expressions that depend on
 * it to refresh.
 */
namespace Braletor.BRITETIX.Core
{
    public class TGSPKeyValueMacro : TGSPTableMacro
    {
        private TGSPRefKeyValueMacroInfo FVarInfo;
        private TGSPRecord FRecord;

        public TGSPKeyValueMacro(TGSPRefKeyValueMacroInfo AVarInfo, TGSPRecord ARecord, bool AIsStatic)
        {
            BRITETIXDebug.Assert(ARecord != null, "");
            base.ProviderType = TGSPProviderType.ptKeyValueMacro;
            this.FVarInfo = AVarInfo;
            this.FRecord = ARecord;
            base.IsStatic = AIsStatic;
        }

        /// <summary>
        /// The node leaves the owner before VarCode changes and is added back afterwards, so the
        /// owner receives it with the new code. Only then are dependent expressions refreshed.
        /// </summary>
        public void DoCodeChanged(string ANewCode)
        {
            TGSPMacro member = base.Owner.FindNode(this);
            BRITETIXDebug.Assert(member != null, "");
            base.Owner.Remove(member);
            this.FVarInfo.VarCode = ANewCode;
            base.Owner.Add(member);
            base.DoRefreshExpr();
        }

        /// <summary>
        /// Calls the callback exactly once with the bound record; the stop flag it may set has no
        /// effect, as there is nothing further to visit.
        /// </summary>
        public override void ForEachRecord(MatchRecord ACallBack, object AInfo)
        {
            bool flag = false;
            BRITETIXDebug.Assert(this.FRecord != null, "");
            ACallBack(this.FRecord, AInfo, ref flag);
        }

        public int RecordID
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.ID;
            }
            // Looks the ID up in the current table. If FindRecord yields null, Code then returns
            // "?" and Table falls back to base.Table.
            set
            {
                BRITETIXDebug.Assert(this.Table != null, "");
                this.FRecord = this.Table.FindRecord(value);
            }
        }

        public override TGSPFieldSchema ValueFieldSchema
        {
            get { return this.FVarInfo.ValueFieldSchema; }
        }

        public override TGSPTable Table
        {
            get
            {
                // A bound record's own table takes precedence over the base value.
                if (this.FRecord != null)
                {
                    return this.FRecord.Table;
                }
                return base.Table;
            }
        }

        public override string Code
        {
            get
            {
                if (this.FRecord == null)
                {
                    // "?" marks a macro with no record bound.
                    return '?'.ToString();
                }
                return this.FVarInfo.VarCode;
            }
        }

        public override TGSPDataType DataType
        {
            // Read from the field schema rather than the record, so this works even when no record
            // is bound.
            get { return this.FVarInfo.ValueFieldSchema.DataType; }
        }

        public override string AsString
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                // All value getters assert a bound record and read the definition's value field
                // from it.
                return this.FRecord.GetStringVal(this.FVarInfo.ValueFieldSchema);
            }
        }

        public override double AsFloat
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.GetFloatVal(this.FVarInfo.ValueFieldSchema);
            }
        }

        public override int AsInteger
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.GetIntegerVal(this.FVarInfo.ValueFieldSchema);
            }
        }

        public override bool AsBoolean
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.GetBooleanVal(this.FVarInfo.ValueFieldSchema);
            }
        }

        public override bool IsNull
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.GetNullVal(this.FVarInfo.ValueFieldSchema);
            }
        }

        public override bool IsInvalid
        {
            get
            {
                BRITETIXDebug.Assert(this.FRecord != null, "");
                return this.FRecord.GetInvalidVal(this.FVarInfo.ValueFieldSchema);
            }
        }
    }
}
