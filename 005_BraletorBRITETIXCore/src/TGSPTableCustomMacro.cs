/*
 * Two custom macro types that differ only in the object they resolve against: the table macro uses
 * Table, and the record macro uses the record held by its owning collection. Each passes that
 * object, with the definition's parser and optimal nodes, to the optimal-function handler, and
 * resolves variable references through the shared utility.
 */
using System.Collections.Generic;
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    public class TGSPTableCustomMacro : TGSPCustomMacro
    {
        public TGSPTableCustomMacro(TGSPCustomMacroDef AMacroDef, bool AIsStatic)
            : base(AMacroDef, AIsStatic)
        {
        }

        protected override List<bool> GetRegVarOptimalInfos()
        {
            return TGSPOptimalFuncHandler.Execute(Table, FMacroDef.Parser, FMacroDef.OptimalFuncNodes);
        }

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            TGSPProvider provider = BRITETIXRefVarUtils.RefVarByVarInfo(Table, AVarInfo, this, IsStatic);
            return provider;
        }
    }

    public class TGSPRecordCustomMacro : TGSPCustomMacro
    {
        /// <summary>
        /// Owner must be a TGSPRecordCustomMacros; otherwise the as-cast yields null and reading
        /// RecordObj throws a NullReferenceException.
        /// </summary>
        public TGSPRecord OwnerRecord { get { return (Owner as TGSPRecordCustomMacros).RecordObj; } }
        public TGSPRecordCustomMacro(TGSPCustomMacroDef AMacroDef, bool AIsStatic)
            : base(AMacroDef, AIsStatic)
        {
        }

        protected override List<bool> GetRegVarOptimalInfos()
        {
            return TGSPOptimalFuncHandler.Execute(OwnerRecord, FMacroDef.Parser, FMacroDef.OptimalFuncNodes);
        }

        protected override TGSPProvider DoRefVarByVarInfo(TGSPRefVarInfo AVarInfo)
        {
            TGSPProvider provider = BRITETIXRefVarUtils.RefVarByVarInfo(OwnerRecord, AVarInfo, this, IsStatic);
            return provider;
        }
    }
}
