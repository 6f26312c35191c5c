/*
 * Gives a table schema its surroundings: the owning database and model, name checks, and lookup of
 * databases and of schemas by database and table name. It also provides a variable register.
 */
namespace Braletor.BRITETIX.Core
{
    public interface IGSPTableSchemaOwner
    {
        IGSPDatabase Database { get; }
        IGSPModel Model { get; }
        bool IsSelfDatabase(string ADatabaseName);
        bool IsValidDatabaseName(string ADatabaseName);
        bool IsSelfName(string AName);
        //表/库查询
        IGSPDatabase QueryDatabase(string ADatabaseName);
        IGSPTableSchema QueryTableSchema(string ADatabaseName, string ATableName);
        IGSPVariableRegister VariableRegister();
    }
}
