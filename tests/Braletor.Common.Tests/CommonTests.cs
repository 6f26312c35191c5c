/*
 * Exercises the shared helper library through xUnit facts, each built from fixed inputs and
 * asserted outputs. The areas covered are XML load, edit, save and sniffing; XML string encoding,
 * number and date formatting; a configurable tokenizer with token rewriting and Begin/End block
 * extraction; stream compression; and string and number helpers. Each fact builds its own objects.
 * The culture fact restores the thread culture in a finally block, so no state is left behind.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using Braletor.Common;
using Braletor.Common.Text;
using Braletor.Common.Xml;
using Xunit;

public class CommonTests
{
    [Fact]
    public void XmlDocument_ReadChangeWrite()
    {
        IXMLDocument doc = XMLUtils.LoadFromXmlString("<o:Model xmlns:o=\"object\" xmlns:a=\"attribute\" xmlns:c=\"collection\">"
            + "<c:Tables><o:Table Name=\"t1\"/></c:Tables></o:Model>", true, false, false);
        // The path walks from the root through the prefixed element names, so the o: and c:
        // prefixes must match the ones the loaded text declares.
        IXMLNode table = doc.FindSingleChildByPath("o:Model/c:Tables/o:Table");
        Assert.Equal("t1", table.Attributes["Name"].AsString);
        table.Attributes["Name"].AsString = "t2";
        // AddChild returns the new node, so the attribute and its integer value are set on the new
        // field in one chain.
        table.AddChild("o:Field").AddAttribute("a:Size").AsInteger = 10;

        MemoryStream ms = new MemoryStream();
        // A UTF-8 byte order mark is written before the document, so the later sniff and reload
        // have to cope with leading bytes ahead of the header.
        ms.Write(new byte[] { 0xEF, 0xBB, 0xBF }, 0, 3);
        doc.SaveToStream(ms);
        // Rewinding is required: both the sniff and the reload read from the current position,
        // which is at the end after saving.
        ms.Position = 0;
        Assert.True(XMLUtils.IsXMLStream(ms));   // a BOM before the header is skipped
        IXMLDocument doc2 = XMLUtils.LoadFromStream(ms, true, false, false);
        Assert.True(doc2.Validate());
        Assert.Equal("t2", doc2.FindSingleChildByPath("o:Model/c:Tables/o:Table").Attributes["Name"].AsString);
        // The leading // makes the search match a field at any depth, and the integer written as
        // 10 must come back as an integer after the text round trip.
        Assert.Equal(10, doc2.FindSingleChildByPath("//o:Field").Attributes["a:Size"].AsInteger);
        Assert.Equal(new[] { XMLOptions.None, XMLOptions.None }, new[] { doc.Options, doc2.Options });   // comments not ignored
        // Bytes that do not start an XML header are rejected.
        Assert.False(XMLUtils.IsXMLStream(new MemoryStream(Encoding.ASCII.GetBytes("xyz"))));

        string file = Path.GetTempFileName();
        doc.SaveToFile(file);
        Assert.Equal(XMLOptions.None, XMLUtils.LoadFromFile(file, true, false, false).Options);   // comments not ignored
        // The temporary file is deleted only if every assertion before it passes.
        File.Delete(file);
    }

    [Fact]
    public void XmlDataString_SkipsLeadingBlanks()
    {
        Assert.True(XMLUtils.IsXMLDataString("\r\n  <?xml version=\"1.0\"?><a/>"));
    }

    [Fact]
    public void XmlAttributeList_ParsesNameValuePairs()
    {
        // Offsets 0 through 4 cover all five characters of " a b "; trimming then leaves "a b".
        Assert.Equal("a b", XMLUtils.CopyTrimXMLString(" a b ", 0, 4));   // the end is inclusive
        var list = new Braletor.Common.Xml.Impl2.XMLAttributeList(XMLOptions.None);
        // Spaces around "=" are allowed, and the trailing blank after the last pair yields no
        // third attribute.
        list.XML = "a = \"1\" bc=\"2\" ";   // no further "=" ends the list
        Assert.Equal(new[] { "a=1", "bc=2" }, list.ConvertAll(a => a.Name + "=" + a.Text));
    }

    [Fact]
    public void XmlString_PosFindsMatchAfterPartialAndAtEnd()
    {
        // Positions are 1-based. In "aab", the "a" at 1 is only a partial match, so the search
        // goes on and finds "ab" at 2. In "xa", the final "a" cannot complete the match, so 0
        // means not found.
        Assert.Equal(new[] { 2, 0 }, new[] { XMLUtils.PosXMLString("ab", "aab", 1), XMLUtils.PosXMLString("ab", "xa", 1) });
    }

    [Fact]
    public void XmlString_DateRoundTrips()
    {
        var date = new System.DateTime(2024, 3, 4, 10, 20, 30);
        // The value has no fractional seconds, so the assertion needs an exact round trip at
        // second precision.
        Assert.Equal(date, XMLUtils.FromXmlString<System.DateTime>(XMLUtils.ToXMLString(date)));
    }

    [Fact]
    public void XmlFloat_UsesDotUnderCommaCulture()
    {
        CultureInfo old = Thread.CurrentThread.CurrentCulture;
        // German culture uses a comma as its decimal separator, so any use of the current culture
        // would show up as "1,5".
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.Equal("1.5", XMLUtils.FloatToXMLString(1.5));
            // The text "15" has no separator and must still read as fifteen, not be mistaken for a
            // comma-grouped value.
            Assert.Equal(new[] { 1.5, 15 }, new[] { XMLUtils.XMLStringToFloat("1.5"), XMLUtils.XMLStringToFloat("15") });
        }
        finally
        {
            // Restoring in finally keeps the changed culture from leaking into other tests that
            // run on the same thread.
            Thread.CurrentThread.CurrentCulture = old;
        }
    }

    [Fact]
    public void XmlString_EncodeDecodeKeepsLineBreaksAndEntityText()
    {
        // With line-break handling on, both a bare LF and a CRLF must decode back to exactly the
        // break they started with.
        Assert.Equal("a\nb", XMLUtils.DecodeXMLString(XMLUtils.EncodeXMLString("a\nb", true), true));
        Assert.Equal("a\r\nb", XMLUtils.DecodeXMLString(XMLUtils.EncodeXMLString("a\r\nb", true), true));
        // With the flag off, text that already looks like an entity must decode back to the
        // literal "&lt;", not to "<".
        Assert.Equal("a &lt; b", XMLUtils.DecodeXMLString(XMLUtils.EncodeXMLString("a &lt; b", false), false));
    }

    [Fact]
    public void TextParser_TokenizesAndTransforms()
    {
        // The expected tokens show how the options and lexing combine. The line comment keeps its
        // newline, "b[1]" stays one symbol, the bracketed "(x)" is a single block token, and the
        // quotes stay in the string constant.
        IGrandTextParser parser = TGrandTextParser.CreateTextParser("a // c\n b[1] (x) 'q'", TGTPOption.tpoBracketBlock | TGTPOption.tpoSquareBracketBlock);
        var tokens = new List<string>();
        // ReadNext is called before TokenKind is checked, so the Eof token itself is never added.
        for (string s = parser.ReadNext(); parser.TokenKind != TGTPTokenKind.tkEof; s = parser.ReadNext())
            tokens.Add(parser.TokenKind + ":" + s);
        Assert.Equal(new[] { "tkSymbol:a", "tkLineComment:// c\n", "tkSymbol:b[1]", "tkBracketBlock:(x)", "tkStringConst:'q'" }, tokens);

        parser = TGrandTextParser.CreateTextParser("begin x := @p; // @p\n end", TGTPOption.tpoSkipComment);
        // With '@' as the symbol prefix, "@p" reads as one token and the handler can match it
        // whole.
        parser.SymbolPrefix = '@';
        // The expected text shows that the "@p" inside the comment is left alone while the one in
        // code becomes 42.
        parser.TransTokens((sender, e) => e.Token = e.Token == "@p" ? "42" : e.Token);
        Assert.Equal("begin x := 42; // @p\n end", parser.Text);

        // A blank body gives empty text, ending just before its start.
        parser = TGrandTextParser.CreateTextParser("Begin x End; Begin \n End;", TGTPOption.tpoBeginEndBlock);
        parser.ReadNext();
        Assert.Equal("x", parser.ExtractBeginEndBlock().Text);
        parser.ReadNext();
        // These two reads step past the ";" and onto the second Begin before its block is
        // extracted.
        parser.ReadNext();
        TextBlock block = parser.ExtractBeginEndBlock();
        // Trimming the blank " \n " body moves Start to offset 21, where the second End begins.
        // End is 20, one before Start, which gives empty text.
        Assert.Equal(new object[] { 21, 20, "" }, new object[] { block.Start, block.End, block.Text });
        int start, end;
        // The out-parameter form reports the same empty text and offsets.
        Assert.Equal("", parser.ExtractBeginEndBlock(out start, out end));
        Assert.Equal(new[] { 21, 20 }, new[] { start, end });
    }

    [Fact]
    public void TextParser_ReadsNumbers()
    {
        IGrandTextParser parser = TGrandTextParser.CreateTextParser("7 42 0.5", TGTPOption.None);
        var tokens = new List<string>();
        for (string s = parser.ReadNext(); parser.TokenKind != TGTPTokenKind.tkEof; s = parser.ReadNext())
            tokens.Add(parser.TokenKind + ":" + s);
        // Whole numbers read as integer constants and "0.5" reads as a float constant.
        Assert.Equal(new[] { "tkIntegerConst:7", "tkIntegerConst:42", "tkFloatConst:0.5" }, tokens);
    }

    [Fact]
    public void Compress_RoundTrip()
    {
        // A long run of one character makes the data highly compressible, and the "end" tail
        // checks that the last bytes survive.
        byte[] data = Encoding.UTF8.GetBytes(new string('x', 10000) + "end");
        MemoryStream packed = new MemoryStream();
        GrandCompressUtils.CompressStream(new MemoryStream(data), packed);
        Assert.True(GrandCompressUtils.IsCompressData(packed.ToArray()));
        MemoryStream unpacked = new MemoryStream();
        // The packed stream is rewound before decompression reads it from the start.
        packed.Position = 0;
        GrandCompressUtils.DecompressStream(packed, unpacked);
        Assert.Equal(data, unpacked.ToArray());
    }

    [Fact]
    public void StrUtils_ChineseNumbersAndSpell()
    {
        Assert.Equal("十五", GrandStrUtils.Num2ChsNum(15));
        Assert.Equal("一百零五", GrandStrUtils.Num2ChsNum(105));
        // Zero digits in the middle of the number are spoken as one zero before the 五.
        Assert.Equal("一万零五", GrandStrUtils.Num2ChsNum(10005));
        Assert.Equal("负三点五", GrandStrUtils.Num2ChsNum(-3.5));
        Assert.Equal("零", GrandStrUtils.Num2ChsNum(0));
        // Each Chinese character becomes its pinyin initial and the digit is kept, giving "zg1".
        Assert.Equal("zg1", GrandStrUtils.GetHZPY("中国1"));
    }

    [Fact]
    public void StrUtils_UrlExtractWithoutPortGivesFallback()
    {
        int port;
        // With no port in the URL, the call returns false and still sets port to 8080.
        Assert.False(GrandStrUtils.UrlExtract("http://host/path", out port));
        Assert.Equal(8080, port);
    }

    [Fact]
    public void SysUtils_DoubleAddKeepsSmallDecimals()
    {
        // The assertion uses exact double equality, so the sum must be exactly the double written
        // as 1.5E-05.
        Assert.Equal(1.5E-05, GrandSysUtils.DoubleAdd(0.00001, 0.000005));
    }
}
