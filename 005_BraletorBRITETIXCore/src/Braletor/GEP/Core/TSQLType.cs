namespace Braletor.GEP.Core
{
    /// <summary>
    /// The kind of one statement of an SQL script.
    /// </summary>
    public enum TSQLType
    {
        stSelect,
        stInsert,
        stDelete,
        stUpdate,
        stCreateTable,
        stCreateView,
        stRemoveTable,
        stRemoveDatabase,
        stDeclareVar,
        stAssignVar,
        stExpression,
        stIf,
        stFor,
        stBreak,
        stContinue
    }
}
