using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// A database of a model: a named set of tables with its constants, scripts and extended
    /// properties. Implemented by TGSPDatabase.
    /// </summary>
    public interface IGSPDatabase
    {
        string Name { get; set; }
        string AliasName { get; set; }
        string DisplayName { get; set; }
        string ExtData { get; set; }
        string Remark { get; set; }
        object Tag { get; set; }
        int Index { get; }
        TGSPMode Mode { get; set; }
        bool LogCommand { get; set; }
        bool EventEnabled { get; }
        IGSPExtPropDefs ExtPropDefs { get; }
        IGSPConstDefs ConstDefs { get; }
        IGSPScripts Scripts { get; }
        IGSPModel Model { get; }
        IGSPTables Tables { get; }
        IGSPTableEventContainer TableEventContainer { get; }
        IGSPRecordEventContainer RecordEventContainer { get; }
        IGSPFieldEventContainer FieldEventContainer { get; }

        bool IsAlone();
        bool IsSelfName(string AName);
        IGSPTable FindTable(string ATableName);
        /// <summary>
        /// Unlike FindTable, a missing table ends in the engine's exception.
        /// </summary>
        IGSPTable TableByName(string ATableName);
        void AssignData(IGSPDatabase ASource);
        void ClearData();
        IGEPData EvalExpr(string AExpr);
        void BeginPauseEvents();
        void EndPauseEvents();
        bool InPauseEvents();
    }
}
