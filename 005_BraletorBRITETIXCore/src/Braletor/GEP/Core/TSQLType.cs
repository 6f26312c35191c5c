namespace Braletor.GEP.Core
{
    /// <summary>
    /// The kind of one statement of an SQL script. From stSelect on, the order is that of
    /// GSPSQLParser.CSQLToken, whose index is cast to this type; a statement that matches no
    /// token is an expression (entry 0).
    /// </summary>
    public enum TSQLType
    {
        stExpression,
        stSelect,
        stInsert,
        stDelete,
        stUpdate,
        stFor,
        stBreak,
        stContinue,
        stIf,
        stDeclareVar,
        stAssignVar,
        stCreateTable,
        stCreateView,
        stRemoveTable,
        stRemoveDatabase
    }
}
