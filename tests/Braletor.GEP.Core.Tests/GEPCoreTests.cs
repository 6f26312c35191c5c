/*
 * Drives the expression engine end to end. Expressions are parsed against a fixed variable table,
 * then evaluated, printed back, traversed and simplified. Parse wires two callbacks: one reports
 * each variable's type code when the expression is set, and one supplies its value during
 * Evaluate. Eval and Error build on Parse. Parse errors surface as EGEPError with a 0-based
 * ErrPos. The catalogue fact registers a custom data type and a function in global factory centres
 * before it constructs a new engine that uses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braletor.GEP.Core;
using Xunit;

public class GEPCoreTests
{
    // Variables by value type; a byte value stands for a null of that type code.
    static readonly Dictionary<string, object> Vars = new Dictionary<string, object> {
        { "a", 3 }, { "f", 0.5 }, { "s", "x" }, { "b", true }, { "d", TGEPDataType.dtDateTime },
        { "dt", new DateTime(2020, 3, 15) } };

    /// <summary>
    /// A byte is returned unchanged as its own type code. Every value that is not int, double,
    /// string, bool or byte is treated as a date.
    /// </summary>
    static byte TypeOf(object v)
    {
        return v is byte ? (byte)v : v is int ? TGEPDataType.dtInteger : v is double ? TGEPDataType.dtFloat
            : v is string ? TGEPDataType.dtString : v is bool ? TGEPDataType.dtBoolean : TGEPDataType.dtDateTime;
    }

    /// <summary>
    /// Unknown variable names report type 0, which makes SetExpression throw; the "a + x" case
    /// relies on this. The value handler is set after parsing and is read only by Evaluate. A null
    /// stands in for a byte, and dates are passed as their OLE automation float.
    /// </summary>
    static IGEPParser Parse(string expr, IGEPEngine engine = null)
    {
        IGEPParser p = (engine ?? TGEPEngineSvr.GEPEngine()).CreateParser();
        p.SetExpression(expr, new TGEPQueryVarDataTypeHandler((IGEPVarNode n, out byte t, object i) =>
            t = Vars.ContainsKey(n.VarCode) ? TypeOf(Vars[n.VarCode]) : (byte)0));
        p.OnQueryVarValue = new TGEPQueryVarValueHandler((n, i) => {
            object v = Vars[n.VarCode];
            if (v is byte) n.IsNull = true;
            else if (v is int) n.AsInteger = (int)v;
            else if (v is double) n.AsFloat = (double)v;
            else if (v is string) n.AsString = (string)v;
            else if (v is bool) n.AsBoolean = (bool)v;
            else n.AsFloat = ((DateTime)v).ToOADate();
        });
        return p;
    }

    /// <summary>
    /// The boxed result must match the expected type exactly, since Assert.Equal compares an int 3
    /// and a double 3.0 as different.
    /// </summary>
    static object Eval(string expr, IGEPEngine engine = null)
    {
        IGEPParser p = Parse(expr, engine);
        p.Evaluate();
        return p.Result.AsVariant;
    }

    static EGEPError Error(Action action)
    {
        // Assert.Throws accepts only the exact type EGEPError, not a subclass.
        return Assert.Throws<EGEPError>(() => action());
    }

    [Fact]
    public void Evaluate_WithCallerVariables()
    {
        // Here a is 3 and s is 'x', so the condition is true and the result is 3 * 2 + 0.5 = 6.5.
        Assert.Equal(6.5, Eval("IIF((a > 1) And (s = 'x'), a * 2 + f, 0)"));
        // Two single quotes inside a literal stand for one quote character.
        Assert.Equal("it'sx", Eval("'it''s' + s"));
        Assert.Equal(true, Eval("(d Is Null) And Not (a Is Null)"));
        // A double-quoted literal is read as a date and compared with dt.
        Assert.Equal(true, Eval("(dt > \"2020-01-01\") Or Not b"));
        Assert.Equal("three", Eval("Case(a, 1, 'one', 3, 'three', 'other')"));
        Assert.Equal(2020, Eval("YearOf(dt)"));
        Assert.Equal("x", Eval("Copy(s, 1, 10)"));
    }

    [Fact]
    public void Errors_AreEGEPErrorsWithPosition()
    {
        EGEPError e = Error(() => Parse("1 + foo(2)"));
        // ErrPos 4 is the 0-based offset of "foo", the unknown function.
        Assert.Equal(4, e.ErrPos);
        Assert.Contains("foo", e.Message);
        Assert.Equal(8, Error(() => Parse("Abs(1 + foo(2))")).ErrPos);
        // An unclosed bracket is reported at its opening offset 0, while a stray ")" is reported
        // where it stands, at 5.
        Assert.Equal(0, Error(() => Parse("(1 + 2")).ErrPos);
        Assert.Equal(5, Error(() => Parse("1 + 2)")).ErrPos);
        Assert.Equal(4, Error(() => Parse("1 + 'abc")).ErrPos);
        // A missing right operand is reported at 3, the end of the text.
        Assert.Equal(3, Error(() => Parse("a +")).ErrPos);
        Error(() => Parse("a + x"));
        Error(() => Parse("x In [1, 2"));
    }

    [Fact]
    public void GetExpression_RenamesTokens()
    {
        IGEPParser p = Parse("IIF(b,a+1,Abs( f ))>3");
        Assert.Equal("IIF([b], [a] + 1, Abs([f])) > 3", p.GetExpression(new TGEPTransTokenHandler(
            (IGEPNode n, ref string token, object i) => { if (n is IGEPVarNode) token = "[" + token + "]"; })));
        // Without a handler, GetExpression prints the text unchanged, including the NullBoolean
        // item and the date literal.
        Assert.Equal("(b In [True, NullBoolean]) Or (dt In [\"2020-03-15\"])", Parse("(b In [True, NullBoolean]) Or (dt In [\"2020-03-15\"])").GetExpression());
    }

    [Fact]
    public void VisitNode_AndSimplify()
    {
        var tokens = new List<string>();
        Parse("IIF(b, a + 1, 2) > 3").VisitNode(TGEPTraverseOrder.toPostOrder, new TGEPVisitNodeHandler((n, i) => tokens.Add(n.Token)));
        // Post-order emits each node's children before the node itself, giving operator-last
        // order.
        Assert.Equal("b a 1 + 2 IIF 3 >", string.Join(" ", tokens));

        IGEPParser p = Parse("Not ((a > 1) And (s = 'x') Or Not b)");
        p.Simplify();
        // The outer Not is pushed inward: And and Or swap, each comparison is inverted, and Not b
        // becomes b.
        Assert.Equal("((a <= 1) Or (s <> 'x')) And b", p.GetExpression());
        p = Parse("Not Not Not ((a > 1) And b)");
        p.Simplify();
        // The first two Nots cancel, and the remaining one is pushed through the And.
        Assert.Equal("(a <= 1) Or Not b", p.GetExpression());
        p = Parse("IIF(1 > 2, a, a * 2) + (1 + 2)");
        p.Simplify();
        // The false constant condition selects the else branch, and 1 + 2 is folded to 3.
        Assert.Equal("a * 2 + 3", p.GetExpression());
    }

    /// <summary>
    /// Integer data that reports the custom type code 99.
    /// </summary>
    public class TIdData : TGEPIntegerData
    {
        public override byte DataType { get { return 99; } }
    }

    public class TIdDataFactory : TGEPCustomDataFactory
    {
        public override IGEPData CreateData() { return new TIdData(); }
        public override TGEPDataMatchType MatchDataType(byte ATo)
        {
            // Code 99 matches exactly and plain integer matches by assignment. This lets a type-99
            // variable be passed where Twice expects an integer.
            return ATo == 99 ? TGEPDataMatchType.dmtExact : ATo == TGEPDataType.dtInteger ? TGEPDataMatchType.dmtAssign : TGEPDataMatchType.dmtNone;
        }
        public override byte SupportDataType() { return 99; }
    }

    public class TTwiceFunc : TGEPCustomFunction
    {
        public override string Name { get { return "Twice"; } }
        public override byte ResultDataType { get { return TGEPDataType.dtInteger; } }
        public override TGEPDataMatchType MatchParam(int ACount, List<IGEPNode> AParams)
        {
            return DoMatchParams(new byte[] { TGEPDataType.dtInteger }, ACount, AParams);
        }
        /// <summary>
        /// The result is doubled with integer arithmetic.
        /// </summary>
        protected override void DoExecute(int ACount, List<IGEPNode> AParams, IGEPData AResult)
        {
            AResult.AsInteger = AParams[0].AsInteger * 2;
        }
    }

    [Fact]
    public void Catalogue_AndExtensionThroughFactoryCentres()
    {
        IGEPFunctionCenter center = TGEPEngineSvr.GEPEngine().FunctionCenter;
        IGEPFunction[] all = center.GetFunctions();
        Assert.Equal(all.Length, center.Functions.Count);
        IGEPFunction round = all.First(f => f.Name == "Round");
        Assert.Equal("数学函数", round.Catalog);
        Assert.Equal("X: Float", round.ParamProposal());
        // Exactly seven distinct catalogue names exist across all built-in functions.
        Assert.Equal(7, all.Select(f => f.Catalog).Distinct().Count());

        // Both registrations happen before the engine below is constructed.
        GEPDataFactoryTypeCenter.RegisterDataFactory(99, typeof(TIdDataFactory));
        TGEPFunctionFactoryCenter.Register(new TGEPFunctionFactory<TTwiceFunc>());
        IGEPEngine engine = new TGEPEngineSvr();
        IGEPParser p = engine.CreateParser();
        p.SetExpression("Twice(id) + 1", new TGEPQueryVarDataTypeHandler((IGEPVarNode n, out byte t, object i) => t = 99));
        p.OnQueryVarValue = new TGEPQueryVarValueHandler((n, i) => n.AsInteger = 21);
        p.Evaluate();
        // The variable value 21 is doubled to 42 and then 1 is added, giving 43.
        Assert.Equal(43, p.Result.AsInteger);

        IGEPCustomFunction sig = engine.CreateCustomFunction("Lookup", "GQL", "12,10", TGEPDataType.dtFloat, false, "Name, Index");
        engine.FunctionCenter.Register(sig);
        // Registering only a signature is enough for the parser to type the call as float.
        Assert.Equal(TGEPDataType.dtFloat, Parse("Lookup(s, a)", engine).ResultDataType);
        // A name that starts with a digit is rejected with EGEPError.
        Error(() => engine.CreateCustomFunction("1st", "", "", 10, false, ""));
    }

    [Fact]
    public void Casts_ConvertFloatStringAndDate()
    {
        // The expected 3 shows that Integer rounds 2.7 instead of truncating it.
        Assert.Equal(3, Eval("Integer(2.7)"));
        Assert.Equal(12, Eval("CastInteger('12')"));
        Assert.Equal(1.5, Eval("Float('1.5')"));
        // A date converts to its day serial, the same scale that ToOADate feeds in for date
        // variables.
        Assert.Equal(43831, Eval("Integer(\"2020-01-01\")"));
        Assert.Equal(1.1, Eval("ExtractNumeric('1.1')"));
        Assert.Equal(123456789.5, Eval("StrToFloat('123456789.5')"));
    }

    [Fact]
    public void ListConstants_OfEveryItemType()
    {
        Assert.Equal(true, Eval("2.5 In [1.5, 2.5]"));
        Assert.Equal(4.0, Eval("Sum([1.5, 2.5])"));
        // The integer variable 3 matches the float item 3.0.
        Assert.Equal(true, Eval("a In [1.5, 3.0]"));
        Assert.Equal(true, Eval("dt In [\"2020-01-01\", \"2020-03-15\"]"));
        // b is true, so it is in neither the False item nor the null item.
        Assert.Equal(false, Eval("b In [False, NullBoolean]"));
        // The comma inside the quoted item does not split it.
        Assert.Equal(true, Eval("s In ['a, b', 'x']"));
    }

    [Fact]
    public void BetweenFunctions_CountWholeUnitsFromFirstToSecond()
    {
        Assert.Equal(10, Eval("YearsBetween(\"2010-01-01\", \"2020-01-01\")"));
        // Starting one day later leaves the span one day short of ten years, so only 9 whole years
        // count.
        Assert.Equal(9, Eval("YearsBetween(\"2010-01-02\", \"2020-01-01\")"));
        Assert.Equal(120, Eval("MonthsBetween(\"2010-01-01\", \"2020-01-01\")"));
        // When the second date is earlier, the count is negative and the partial month is dropped,
        // giving -1.
        Assert.Equal(-1, Eval("MonthsBetween(\"2020-03-15\", \"2020-02-14\")"));
    }

    [Fact]
    public void OperatorPriorities()
    {
        // On integers, Or and And work bitwise: 4 Or 6 is 6, and 6 And 3 is 2.
        Assert.Equal(2, Eval("(4 Or 6) And 3"));
        Assert.Equal("(4 Or 6) And 3", Parse("(4 Or 6) And 3").GetExpression());
        // The To range binds more loosely than +, so a (3) is tested against 2 To 3.
        Assert.Equal(true, Eval("a In 1 + 1 To 3"));
        Assert.Equal(7, Eval("1 + 2 * 3"));
    }
}
