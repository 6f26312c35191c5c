/*
 * Interfaces for two editable lists, one of constant definitions and one of custom macro
 * definitions, plus two kinds of field schema. Both lists reach entries by position, look them up
 * by Code, and offer insert, delete, move and clear. Every entry and both lists carry an object
 * Tag.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPConstDef
    {
        string Code { get; set; }
        string Description { get; set; }
        string Value { get; set; }
        object Tag { get; set; }
    }

    public interface IGSPConstDefs
    {
        int Count { get; }
        IGSPConstDef this[int AIndex] { get; }
        object Tag { get; set; }
        IGSPConstDef Insert(int AIndex);
        void Delete(int AIndex);
        void Move(int AFromIndex, int AToIndex);
        void Clear();
        IGSPConstDef Find(string ACode);
        int IndexOf(string ACode);
        void Assign(IGSPConstDefs ASource);
    }

    public interface IGSPCustomMacroDef
    {
        string Code { get; set; }
        string AliasCode { get; set; }
        string Description { get; set; }
        string ValueExpr { get; set; }
        string ExtData { get; set; }
        string Remark { get; set; }
        /// <summary>
        /// CustomMacroType has only a getter, unlike the text members above it, so callers cannot
        /// set it through this interface.
        /// </summary>
        TGSPCustomMacroType CustomMacroType { get; }
        object Tag { get; set; }
    }

    public interface IGSPCustomMacroDefs
    {
        int Count { get; }
        IGSPCustomMacroDef this[int AIndex] { get; }
        object Tag { get; set; }
        IGSPCustomMacroDef Insert(int AIndex = -1);
        void Delete(int AIndex);
        void Move(int AFromIndex, int AToIndex);
        void Clear();
        int IndexOf(string ACode);
    }

    public interface IGSPCalcFieldSchema : IGSPFieldSchema
    {
        string CalcExpr { get; set; }
        bool CalcResultApplyUpdateEnabled { get; set; }
    }

    /// <summary>
    /// Adds no members to IGSPFieldSchema, so this schema kind is told apart by its type alone.
    /// </summary>
    public interface IGSPNormalDataFieldSchema : IGSPFieldSchema
    {
    }
}
