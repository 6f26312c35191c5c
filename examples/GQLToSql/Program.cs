using System;
using System.IO;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.GQL.GQLTransfer;
using Braletor.GEP.Core;

// Prints the SQL Server text of a GQL script over a BRITETIX model:
//   mono GQLToSql.exe orders.gql orders.xml
// The functions, views and procedures of the model's "Business" scripts can be used in the script.
static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: GQLToSql <script.gql> <model file>");
            return 1;
        }
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        BRITETIXModelHelper.LoadModelFromFile(model, args[1]);
        model.Mode = TGSPMode.gmRuntime;
        TGQLModelScriptsInfo info = new TGQLModelScriptsInfo(model.Find("Business"));
        GQLModelScriptsCenter center = new GQLModelScriptsCenter(model, info, GQLProviderType.ptSQLServer);
        string gql = File.ReadAllText(args[0]);
        Console.WriteLine(GQLTransferFactory.Create(GQLProviderType.ptSQLServer, model, info, center)
            .GenerateSQL(gql, Path.GetDirectoryName(Path.GetFullPath(args[0]))));
        return 0;
    }
}
