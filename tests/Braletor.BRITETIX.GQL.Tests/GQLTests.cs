/*
 * Tests the GQL layer end to end: scripts are parsed into statements, printed back and reparsed,
 * syntax-checked, expanded for INCLUDE files and merged GETs, and translated into SQL Server text
 * by a transfer built over an in-memory model. Parse and CreateModel are the shared setup. Parse
 * fills a TGQLStatements from text and can also run CheckSyntax. CreateModel builds the "Business"
 * database in design mode and switches it to runtime before any transfer reads it. OneLine
 * collapses whitespace, so the generated SQL can be compared as a single line whatever its line
 * breaks.
 */
using System;
using System.IO;
using System.Text;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.Graph;
using Braletor.BRITETIX.GQL;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Collections;
using Braletor.BRITETIX.GQL.GQLTransfer;
using Braletor.BRITETIX.GQL.GQLTransfer.Transfer;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.GEP.Core;
using Xunit;

// GQL scripts parse, print back, check, expand and translate to SQL Server text.
public class GQLTests
{
    /// <summary>
    /// Parse passes the same TGQLMapInfos to the constructor, ParseText and CheckSyntax. With check
    /// false, only the parser's own errors can throw. Names and expressions that parse but are
    /// wrong get through until CheckSyntax runs.
    /// </summary>
    static TGQLStatements Parse(string gql, bool check = false)
    {
        TGQLMapInfos mapInfos = new TGQLMapInfos();
        TGQLStatements statements = new TGQLStatements(null, mapInfos);
        statements.ParseText(gql, mapInfos, 1);
        if (check)
            statements.CheckSyntax("", null, mapInfos);
        return statements;
    }

    /// <summary>
    /// OneLine splits on spaces, CR and LF and drops the empty pieces, so any run of them becomes
    /// one space and leading or trailing breaks vanish.
    /// </summary>
    static string OneLine(string s)
    {
        return string.Join(" ", s.Split(new[] { ' ', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
    }

    /// <summary>
    /// AddTable makes the first name the primary key and every later name a normal data field. The
    /// types array is read by the same index, so it must be at least as long as names.
    /// </summary>
    static void AddTable(IGSPDatabase db, string name, string[] names, params TGSPDataType[] types)
    {
        IGSPTable t = db.Tables.New(TGSPTableKind.tkNormalTable);
        t.TableSchema.Name = name;
        for (int i = 0; i < names.Length; i++)
        {
            // The field kind is chosen by position. Index 0 gets fkPrimaryKey, so "ID" is the key
            // of both Orders and Customer.
            IGSPFieldSchema f = t.TableSchema.FieldSchemas.Add(i == 0 ? TGSPFieldKind.fkPrimaryKey : TGSPFieldKind.fkNormalData);
            f.FieldName = names[i];
            f.DataType = types[i];
        }
        db.Tables.Add(t);
    }

    // Database "Business" with Orders (ID, Code, Amount, Day, CustID), Customer (ID, Name) and the
    // given scripts, in runtime.
    static IGSPModel CreateModel(params string[] scripts)
    {
        // The model is built with no GEP engine. Tables and scripts are added while Mode is
        // gmDesign.
        IGSPModel model = BRITETIXEngine.Instance().CreateModel(true, (IGEPEngine)null);
        model.Mode = TGSPMode.gmDesign;
        IGSPDatabase db = model.New("Business");
        model.Add(db);
        AddTable(db, "Orders", new[] { "ID", "Code", "Amount", "Day", "CustID" },
            TGSPDataType.dtLongInt, TGSPDataType.dtString, TGSPDataType.dtDouble, TGSPDataType.dtDateTime, TGSPDataType.dtLongInt);
        AddTable(db, "Customer", new[] { "ID", "Name" }, TGSPDataType.dtLongInt, TGSPDataType.dtString);
        foreach (string s in scripts)
            db.Scripts.Add().ScriptText = s;
        // The model is switched to runtime only after the schema and scripts are in place; the
        // tests use it only in this mode.
        model.Mode = TGSPMode.gmRuntime;
        return model;
    }

    [Fact]
    public void ParseScript_SplitsClassifiesAndPrintsBack()
    {
        string gql = "SELECT A.Code, B.Name FROM Orders A LEFT JOIN Customer B ON A.CustID = B.ID WHERE A.Amount > 10 GROUP BY A.Code, B.Name ORDER BY A.Code;\n"
            + "CREATE TABLE T1 (ID: Integer, Name: String(50)); // keys\n"
            + "CREATE PROCEDURE P1(@b: Integer) BEGIN IF @b > 1 THEN BEGIN @b := 2; @b := 4; END ELSE @b := 3; WHILE @b < 10 DO BEGIN @b := @b + 1; END; END;\n"
            + "CREATE FUNCTION F1(@x: Float): Float BEGIN @Result := @x * 2; END;";
        // Parsing with the check on means all four statements also pass CheckSyntax, including the
        // nested IF, WHILE and BEGIN blocks in P1.
        TGQLStatements s = Parse(gql, true);
        // The trailing "// keys" on the CREATE TABLE line becomes its own gtLineComment statement,
        // so five statements come from four lines.
        Assert.Equal(new[] { TGQLType.gtSelect, TGQLType.gtCreateTable, TGQLType.gtLineComment, TGQLType.gtCreateProcedure, TGQLType.gtCreateFunction },
            new[] { s[0].GQLType, s[1].GQLType, s[2].GQLType, s[3].GQLType, s[4].GQLType });
        Assert.StartsWith("SELECT A.Code, B.Name FROM Orders AS A LEFT JOIN Customer AS B ON A.CustID = B.ID WHERE A.Amount > 10", s.AsString);
        // The comment is printed with no space after the slashes, so " keys" comes back as "keys".
        Assert.Contains("); //keys", s.AsString);
        // Printing is stable: the printed text, when parsed again, prints identically. Any printer
        // change that loses information shows up here.
        Assert.Equal(s.AsString, Parse(s.AsString).AsString);   // the printed text parses back to itself
    }

    // A Try nested in either part keeps its own Except and End; a clause word after a joined
    // table is no alias; a field in brackets right before AS keeps its bracket.
    [Fact]
    public void ParseScript_NestedTryAndClauseAfterJoin()
    {
        // The outer TRY's two parts each hold a whole TRY ... EXCEPT ... END. The parser must pair
        // each END with the innermost open TRY.
        TGQLStatements s = Parse("TRY TRY @a := 1; EXCEPT @a := 2; END; EXCEPT TRY @a := 3; EXCEPT @a := 4; END; END;");
        var t = (Braletor.BRITETIX.GQL.GQLObject.Statements.TGQLTryExceptStatement)s[0];
        Assert.Equal(TGQLType.gtTryExcept, t.TryStatements[0].GQLType);
        Assert.Equal(TGQLType.gtTryExcept, t.ExceptStatements[0].GQLType);
        // CROSS JOIN Customer is followed directly by WHERE. The printed text shows WHERE was not
        // taken as an alias for Customer.
        Assert.Contains("CROSS JOIN Customer WHERE A.Amount > 1", Parse("SELECT A.Code FROM Orders A CROSS JOIN Customer WHERE A.Amount > 1;").AsString);
        // In the source, "(Amount)AS" has no space. The printer adds the space but keeps the
        // brackets around Amount.
        Assert.Contains("(Amount) AS X", Parse("GET Code, (Amount)AS X FROM Orders;").AsString);
    }

    [Fact]
    public void SyntaxErrorsRaiseEGQLExceptionAtTheirPosition()
    {
        // The error position counts characters from zero. The first statement's WHERE on unknown x
        // does not stop parsing; the failure is at the 1 of "1T" on the second line.
        EGQLException e = Assert.Throws<EGQLException>(() => Parse("DECLARE @a: Integer; SELECT a FROM T WHERE x > 1;\nSELECT b FROM 1T;", true));
        Assert.Contains("[1]", e.Message);   // "1T" reads as the number 1, then T
        // Trace for 64: "DECLARE @a: Integer; " is 21 characters and the first SELECT with its
        // semicolon is 28, ending at index 48. The newline is 49, "SELECT b FROM " runs to 63, and
        // the 1 sits at 64.
        Assert.Equal(64, e.ErrorPostion);
        Assert.Throws<EGQLException>(() => Parse("CREATE TABLE T1 (ID Integer);"));
        // CheckSyntax finds what parsing lets through: a wrong name, a broken expression.
        Parse("DROP TABLE T1, 2X;");
        // The same text that parsed without error above now throws with the check on. The message
        // names the bad table name 2X.
        Assert.Contains("2X", Assert.Throws<EGQLException>(() => Parse("DROP TABLE T1, 2X;", true)).Message);
        e = Assert.Throws<EGQLException>(() => Parse("DECLARE @a: Integer; @a := 1 + ;", true));
        // Trace for 29: "@a" begins at index 21, ":=" is at 24, "1" at 27 and "+" at 29. The error
        // is reported at the operator that has no right operand.
        Assert.Equal(29, e.ErrorPostion);
    }

    [Fact]
    public void FilesRoundTripAndIncludesExpandInOrder()
    {
        // A fresh GUID-named folder keeps the INCLUDE files of parallel or repeated runs apart.
        // The folder is removed at the end of the test.
        string dir = Path.Combine(Path.GetTempPath(), "gql" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "inc.gql"), "DECLARE @x: Integer;\n@x := 1;\n");
        File.WriteAllText(Path.Combine(dir, "main.gql"), "INCLUDE inc.gql;\nSELECT ID FROM Orders;\n");
        File.WriteAllText(Path.Combine(dir, "a.gql"), "INCLUDE b.gql;\n");
        // a.gql and b.gql include each other, giving the include cycle tested below.
        File.WriteAllText(Path.Combine(dir, "b.gql"), "INCLUDE a.gql;\n");

        // This TGQLStatements is built with one argument and filled from a file rather than by
        // Parse.
        TGQLStatements s = new TGQLStatements(null);
        s.LoadFromFile(Path.Combine(dir, "main.gql"));
        // Expand resolves INCLUDE names against dir. The included DECLARE and assignment take the
        // INCLUDE's place, ahead of the SELECT that followed it.
        TGQLRefFiles.Expand(s, dir, null, null);
        Assert.Equal(new[] { TGQLType.gtDeclareVar, TGQLType.gtAssignVar, TGQLType.gtSelect }, new[] { s[0].GQLType, s[1].GQLType, s[2].GQLType });
        // The INCLUDE sits inside the ELSE block of an IF, so expansion has to walk into nested
        // branches, not only top-level statements.
        TGQLStatements f = Parse("IF 1 > 0 THEN @y := 1 ELSE BEGIN INCLUDE inc.gql; END;");
        TGQLRefFiles.Expand(f, dir, null, null);
        Assert.DoesNotContain("INCLUDE", f.AsString);   // the last branch is expanded too

        TGQLStatements c = new TGQLStatements(null);
        c.LoadFromFile(Path.Combine(dir, "a.gql"));
        // a includes b, which includes a again. Expand detects the cycle and throws
        // EGSPGraphCircularRefError instead of recursing.
        Assert.Throws<EGSPGraphCircularRefError>(() => TGQLRefFiles.Expand(c, dir, null, null));

        // A later GET of the same table adds its new fields and order-by items to the first.
        TGQLStatements g = Parse("GET Code FROM Orders ORDER BY Code; GET Amount FROM Orders ORDER BY Amount, Code;");
        // The same Expand call that resolves INCLUDEs also merges GET statements on the same
        // table, even with no INCLUDE present.
        TGQLRefFiles.Expand(g, dir, null, null);
        // Amount is new on both lists and is appended. Code is already in the first GET's ORDER BY
        // and is not repeated. The second GET disappears, leaving one statement.
        Assert.Equal("GET Code, Amount FROM Orders ORDER BY Code, Amount;", OneLine(g.AsString));

        // GB2312 text (a Chinese comment) survives LoadFromFile, SaveToFile and the stream form.
        File.WriteAllText(Path.Combine(dir, "cn.gql"), "//订单\nSELECT ID FROM Orders;", Encoding.GetEncoding("GB2312"));
        TGQLStatements cn = new TGQLStatements(null);
        cn.LoadFromFile(Path.Combine(dir, "cn.gql"));
        Assert.Equal("订单", ((Braletor.BRITETIX.GQL.GQLObject.Statements.Comments.TGQLLineCommentStatement)cn[0]).Comment);
        cn.SaveToFile(Path.Combine(dir, "cn2.gql"));
        TGQLStatements cn2 = new TGQLStatements(null);
        cn2.LoadFromFile(Path.Combine(dir, "cn2.gql"));
        Assert.Equal(cn.AsString, cn2.AsString);
        // The stream round trip uses the same statements as the file round trip. After
        // SaveToStream the position is at the end, so it is rewound before loading.
        MemoryStream ms = new MemoryStream();
        cn.SaveToStream(ms);
        ms.Position = 0;
        TGQLStatements back = new TGQLStatements(null);
        back.LoadFromStream(ms);
        Assert.Equal(cn.AsString, back.AsString);
        // Deleting recursively removes all the .gql files written above. It runs only if every
        // assertion before it passed.
        Directory.Delete(dir, true);
    }

    [Fact]
    public void GenerateSQL_TranslatesSelectAndFunctions()
    {
        BaseGQLTransfer transfer = GQLTransferFactory.Create(GQLProviderType.ptSQLServer, CreateModel(), null, null);
        // The DECLARE's default value becomes a separate SET. Each bare field is qualified with
        // its table. IncDay maps to DATEADD with DAY, and IIF becomes a CASE WHEN with its
        // condition in brackets.
        string sql = OneLine(transfer.GenerateSQL("DECLARE @Min: Float = 5; SELECT Code, IncDay(Day, 1) AS D, IIF(Amount > 10, 1, 0) AS Big FROM Orders WHERE Amount > @Min ORDER BY Code;"));
        Assert.Equal("DECLARE @Min FLOAT SET @Min = 5; SELECT Orders.Code, DATEADD(DAY, 1, Orders.Day) AS D, CASE WHEN (Orders.Amount > 10) THEN 1 ELSE 0 END AS Big "
            + "FROM Orders WHERE (Orders.Amount > @Min) ORDER BY Orders.Code;", sql);
        // An IntegerList variable becomes a one-column table variable named Data, with one INSERT
        // per listed value. "IN @L" reads that column through a subquery.
        sql = OneLine(transfer.GenerateSQL("DECLARE @L: IntegerList = 1, 2; SELECT Code FROM Orders WHERE (ID IN @L);"));
        Assert.Equal("DECLARE @L TABLE (Data INT) INSERT INTO @L (Data) VALUES (1) INSERT INTO @L (Data) VALUES (2); "
            + "SELECT Orders.Code FROM Orders WHERE (Orders.ID IN (SELECT Data FROM @L));", sql);
        // ThrowsAny accepts EGQLException or any subclass. Here an unknown field makes the
        // translation fail rather than be passed through.
        Assert.ThrowsAny<EGQLException>(() => transfer.GenerateSQL("SELECT Nothing FROM Orders;"));
        // The factory accepts ptOracle as a value but throws NotSupportedException when asked to
        // build a transfer for it.
        Assert.Throws<NotSupportedException>(() => { GQLTransferFactory.Create(GQLProviderType.ptOracle, CreateModel(), null, null); });
    }

    // An operand that is itself an operation keeps its grouping; database files are comma separated.
    [Fact]
    public void GenerateSQL_KeepsGroupingAndSeparatesFiles()
    {
        BaseGQLTransfer transfer = GQLTransferFactory.Create(GQLProviderType.ptSQLServer, CreateModel(), null, null);
        // The GQL MOD operator becomes %. The inner operation keeps its own brackets, and the
        // whole expression gets an outer pair.
        Assert.Equal("SELECT (Orders.ID * (Orders.CustID%3)) AS X FROM Orders;", OneLine(transfer.GenerateSQL("SELECT ID * (CustID MOD 3) AS X FROM Orders;")));
        // The file flagged IsPrimaryFile = True is written after ON PRIMARY, and the flag itself
        // is dropped. The second file keeps FILEGROWTH and is separated from the first by a comma.
        Assert.Equal("CREATE DATABASE D1 ON PRIMARY ( NAME = a, FILENAME = 'a.mdf' ), ( NAME = b, FILENAME = 'b.ndf', FILEGROWTH = 0 );",
            OneLine(transfer.GenerateSQL("CREATE DATABASE D1 (Name = a, FileName = 'a.mdf', IsPrimaryFile = True), (Name = b, FileName = 'b.ndf', FileGrowth = 0);")));
    }

    // A joined table's fields are its columns, not one-row property values.
    [Fact]
    public void GenerateSQL_LeftJoinReadsTheJoinedTablesColumns()
    {
        string sql = OneLine(GQLTransferFactory.Create(GQLProviderType.ptSQLServer, CreateModel(), null, null)
            .GenerateSQL("SELECT O.Code, C.Name FROM Orders AS O LEFT JOIN Customer AS C ON O.CustID = C.ID ORDER BY C.Name;"));
        // When the table has an alias, every selected field is qualified by that alias and gets an
        // AS with its bare column name. The ON condition is bracketed.
        Assert.Equal("SELECT O.Code AS Code, C.Name AS Name FROM Orders AS O LEFT JOIN Customer AS C ON (O.CustID = C.ID) ORDER BY C.Name;", sql);
    }

    [Fact]
    public void ModelScriptsCenter_LoadsBusinessScripts()
    {
        IGSPModel model = CreateModel("CREATE FUNCTION F2(@x: Float): Float BEGIN @Result := @x * 2; END",
            "CREATE VIEW V1 AS SELECT Code, Amount FROM Orders WHERE Amount > 0",
            "CREATE PROCEDURE P1(@a: Integer) BEGIN SELECT ID FROM Orders; END",
            "CREATE INSERT RULE R1 ON Orders AS Amount > 0 MESSAGE 'positive'");
        // The info object is built from the Business database whose scripts CreateModel stored.
        // The center reads those scripts to find procedures, views and rules by name.
        TGQLModelScriptsInfo info = new TGQLModelScriptsInfo(model.Find("Business"));
        // FindInsertRules returns something for Orders because R1 is an INSERT rule on it. No
        // DELETE rule was given, so FindDeleteRules is null.
        GQLModelScriptsCenter center = new GQLModelScriptsCenter(model, info, GQLProviderType.ptSQLServer);
        Assert.NotNull(center.FindProcedure("P1"));
        Assert.NotNull(center.FindViewTable("V1"));
        Assert.Null(center.FindProcedure("P2"));
        Assert.NotNull(center.FindInsertRules("Orders"));
        Assert.Null(center.FindDeleteRules("Orders"));
        // Passing info and center lets the transfer resolve V1 as a view and F2 as a user function
        // of the model.
        string sql = OneLine(GQLTransferFactory.Create(GQLProviderType.ptSQLServer, model, info, center).GenerateSQL("SELECT Code, F2(Amount) AS X FROM V1;"));
        // The user function is called with the dbo schema prefix, and view fields are qualified
        // with the view name.
        Assert.Equal("SELECT V1.Code, dbo.F2(V1.Amount) AS X FROM V1;", sql);
    }

    // A rule's EXISTS or NOT EXISTS stays as written through a copy and through printing.
    [Fact]
    public void RuleStatement_KeepsExistsOrNotExists()
    {
        TGQLStatements s = Parse("CREATE CONSTRAINT RULE R1 ON Orders AS EXISTS(SELECT ID FROM Customer WHERE Customer.ID = Orders.CustID) MESSAGE 'x';");
        // The copy made by Clone prints EXISTS with two spaces after AS. The test pins that exact
        // spacing.
        Assert.Contains("AS  EXISTS(", s[0].Clone().AsString);
        s = Parse("CREATE CONSTRAINT RULE R1 ON Orders AS NOT EXISTS(Amount > 0) MESSAGE 'x';");
        // The NOT EXISTS form is printed, parsed again and printed again. The NOT and the inner
        // expression survive that second pass.
        Assert.Contains("AS NOT EXISTS(  Amount > 0", Parse(s.AsString).AsString);
        Assert.Contains("AS Amount > 0", Parse("CREATE CONSTRAINT RULE R1 ON Orders AS Amount > 0 MESSAGE 'x';").AsString);
    }

    [Fact]
    public void StatTypeKeywords_AsTheGridFilterReadsThem()
    {
        Assert.Equal(TGQLStatType.stDistinctSum, GQLHelper.StrToGQLStatType("DISTINCTSUM", 0));
        // An unknown keyword gives gstNone, not an exception. The match on "DISTINCTSUM" shows the
        // input may be upper case.
        Assert.Equal(TGQLStatType.gstNone, GQLHelper.StrToGQLStatType("median", 0));
        // Every stat type except stNone must survive the round trip from its name back to itself.
        // A new enum member without a matching name makes this loop fail.
        foreach (TGQLStatType t in Enum.GetValues(typeof(TGQLStatType)))
            if (t != TGQLStatType.stNone)
                Assert.Equal(t, GQLHelper.StrToGQLStatType(GQLHelper.CStatName(t), 0));
    }
}
