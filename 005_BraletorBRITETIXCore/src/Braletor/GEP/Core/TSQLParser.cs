/*
 * Parses the dialect's statements into info objects. ParseSQL splits a script at semicolons with
 * ParseSQLLines and hands each statement to DoParseSingleSQL, which uses QuerySQLType to pick the
 * matching ParseX method. Every parser walks the text word by word with BRITETIXHelper.ReadWord,
 * carrying positions in w0 and w1 and cutting clause text out with Substring between them. Select
 * text goes through a token pass: DoParseSelectSQL_BuildTokenList records clause keywords by their
 * index in GSPSQLParser.CSelectToken, DoParseSelectSQL_VerifyTokens checks the union layout, and
 * DoParseSelectSQL fills one TSQLSelectInfo per unioned select. For, If and assignment statements
 * call back into ParseSQL or DoParseSingleSQL for their parts, so nesting is handled by recursion.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Text;
using Braletor.BRITETIX.Core;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// SQL解析
    /// </summary>
    public class TSQLParser
    {
        /// <summary>
        /// 解析SQL行
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static List<string> ParseSQLLines(string ASQLText)
        {
            // 分解多个SQL
            List<string> ListLines = new List<string>();
            // Splits a script into statement strings for ParseSQL. Comments are removed first,
            // then a semicolon is appended after trimming so that the last statement is closed and
            // flushed like the others. Each string returned here is later handed to
            // DoParseSingleSQL on its own.
            ASQLText = BRITETIXHelper.RemoveComment(ASQLText);
            ASQLText = ASQLText.Trim() + ';';
            int StartPos = 0;
            int w0;
            int w1;
            // The first read passes two extra flags that later reads omit. Each read yields the
            // word and sets its bounds in w0 and w1, and w1 is where the next read resumes.
            string word = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1, true, true);
            while (!string.IsNullOrEmpty(word))
            {
                // Only a word whose first character is ';' ends a statement, so the split follows
                // ReadWord's word boundaries rather than raw character positions.
                if (word[0] == ';')
                {
                    if (StartPos != w1)
                    {
                        // The length w1 - StartPos - 1 stops one character short of w1, which
                        // leaves the semicolon out, and Trim strips the spacing around the
                        // statement. For "a; b" the appended semicolon makes "a; b;", and the two
                        // pieces come out as "a" and "b".
                        ListLines.Add(ASQLText.Substring(StartPos, w1 - StartPos - 1).Trim());
                    }
                    // The next statement begins right after this semicolon.
                    StartPos = w1;
                }
                word = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            }
            return ListLines;
        }

        /// <summary>
        /// 解析建表扩展属性
        /// </summary>
        /// <param name="ATableInfo"></param>
        public static void ParseCreateTable_DoExtractExtPropDefs(TSQLCreateTableInfo ATableInfo)
        {
            // Walks the property list backwards so that Delete(i) only shifts entries that were
            // already visited. Recognised keys are matched case-insensitively, copied into typed
            // properties of ATableInfo and removed. Any other key stays in TablePropDefs. When a
            // key appears twice, the entry at the lower index is handled last and its value wins.
            for (int i = ATableInfo.TablePropDefs.Count - 1; i >= 0; i--)
            {
                bool blnDel = true;
                if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("TableKind".ToLower()))
                {
                    ATableInfo.TableKind = BRITETIXHelper.StrToTableKind(ATableInfo.TablePropDefs[i].Value);
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("DisplayName".ToLower()))
                {
                    ATableInfo.DisplayName = ATableInfo.TablePropDefs[i].Value;
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("AliasName".ToLower()))
                {
                    ATableInfo.AliasName = ATableInfo.TablePropDefs[i].Value;
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("Catalog".ToLower()))
                {
                    ATableInfo.Catalog = ATableInfo.TablePropDefs[i].Value;
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("ExtData".ToLower()))
                {
                    ATableInfo.ExtData = ATableInfo.TablePropDefs[i].Value;
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("PrimaryKeyMinVal".ToLower()))
                {
                    // Convert.ToInt32 raises a FormatException for text that is not an integer.
                    // That aborts the surrounding ParseCreateTable through its catch block.
                    ATableInfo.PrimaryKeyMinVal = System.Convert.ToInt32(ATableInfo.TablePropDefs[i].Value);
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("CommandDisable".ToLower()))
                {
                    // StrToBoolDef receives true as its second argument, both for this flag and
                    // for RowRefEnable below.
                    ATableInfo.CommandDisable = BRITETIXHelper.StrToBoolDef(ATableInfo.TablePropDefs[i].Value, true);
                }
                else if (ATableInfo.TablePropDefs[i].Key.ToLower().Equals("RowRefEnable".ToLower()))
                {
                    ATableInfo.RowRefEnable = BRITETIXHelper.StrToBoolDef(ATableInfo.TablePropDefs[i].Value, true);
                }
                else
                {
                    blnDel = false;
                }
                // Only entries that matched one of the keys above are removed.
                if (blnDel)
                {
                    ATableInfo.TablePropDefs.Delete(i);
                }
            }
        }

        /// <summary>
        /// 解析建表
        /// </summary>
        /// <param name="ASQLText"></param>
        public static TSQLCreateTableInfos ParseCreateTable(string ASQLText)
        {
            int i;
            int w0;
            int w1;
            string s;
            int EndPos;
            string AFields;
            TDelimiterStrings Items;

            // CreateTable 语句
            TSQLCreateTableInfos Result = new TSQLCreateTableInfos();
            TSQLCreateTableInfo TableInfo = null;

            try
            {
                // Each pass reads one table definition: Create, then Table or PropTable, a name,
                // an optional ':' with a [...] property block, and then either a select statement
                // or a field list. A field list may be followed by a valid Union, and the next
                // pass starts after it. Example: "Create Table A (x, y) Union Create PropTable B
                // (z)" yields two infos. A has fields x and y; B has kind tkPropTable and field z.
                w1 = 0;
                do
                {
                    // Create
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    // The keyword is compared case-insensitively, and a mismatch is reported
                    // through BRITETIXError.
                    if (!s.ToLower().Equals(("Create").ToLower()))
                    {
                        BRITETIXException.BRITETIXError("Create Table语句非法", -1);
                    }
                    // Table or PropTable
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    bool blnIsProp = false;
                    if (s.ToLower().Equals(("PropTable").ToLower()))
                    {
                        blnIsProp = true;
                    }
                    else if (!s.ToLower().Equals(("Table").ToLower()))
                    {
                        BRITETIXException.BRITETIXError("Create Table语句非法", -1);
                    }
                    // TableName
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    // PropTable sets the kind here. A TableKind entry in the property block can
                    // still overwrite it later in ParseCreateTable_DoExtractExtPropDefs.
                    TableInfo = new TSQLCreateTableInfo();
                    if (blnIsProp)
                    {
                        TableInfo.TableKind = TGSPTableKind.tkPropTable;
                    }
                    TableInfo.SQLTable = s;
                    // EndPos marks where the field list begins. It moves past the property block
                    // when one is present.
                    EndPos = w1;
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    // A word starting with ':' right after the name introduces the property block.
                    // The block must be a single word wrapped in [ and ].
                    if (s[0] == ':')
                    {
                        s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                        if (s.Length < 2 || s[0] != '[' || s[s.Length - 1] != ']')
                        {
                            BRITETIXException.BRITETIXError("字段属性必须用[]括起来");
                        }
                        // Substring(1, Length - 2) drops the first and last characters, the
                        // brackets. The inner text is loaded into FTablePropDefs, and the
                        // recognised entries are then pulled out of it.
                        s = s.Substring(1, s.Length - 2).Trim();
                        TableInfo.FTablePropDefs.AsString = s;
                        ParseCreateTable_DoExtractExtPropDefs(TableInfo);
                        EndPos = w1;
                        s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    }
                    // Select ...
                    if (s.ToLower().Equals(GSPSQLParser.CSelectToken[1].ToLower()))
                    {
                        // A select body takes the rest of the text. The nested parse starts at
                        // offset w0 - 1, and DoParseSelectSQL_BuildTokenList requires that text to
                        // open with the select token. Clearing s ends the outer loop, so a
                        // select-based table has to be the last definition.
                        TableInfo.FSelectInfos = new TSQLSelectInfos();
                        DoParseSelectSQL(TableInfo.FSelectInfos, ASQLText.Substring(w0 - 1));
                        s = "";
                    }
                    else
                    {
                        // 解析字段
                        while (!string.IsNullOrEmpty(s)
                               && (!s.ToLower().Equals(("Union").ToLower())
                                   || !BRITETIXHelper.IsValidToken(ASQLText, w0, w1)))
                        {
                            // Skips forward to a Union that IsValidToken accepts. Any other Union
                            // words are passed over as part of the field list.
                            s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                        }
                        // With no Union, the field list runs to the end of the text. Otherwise it
                        // stops at the Union's start w0, and s still holds Union, so the do-while
                        // loop runs again.
                        if (string.IsNullOrEmpty(s))
                        {
                            AFields = ASQLText.Substring(EndPos).Trim();
                        }
                        else
                        {
                            AFields = ASQLText.Substring(EndPos, w0 - EndPos).Trim();
                        }
                        Items = new TDelimiterStrings(',', true, true);
                        // ExcludeBracketPair removes the surrounding parentheses before the comma
                        // split. Each field definition is then added with an empty second value.
                        BRITETIXHelper.ExtractCommaItems(BRITETIXHelper.ExcludeBracketPair(AFields), Items);
                        if (Items.Count > 0)
                        {
                            for (i = 0; i < Items.Count; i++)
                            {
                                TableInfo.FieldDefs.Add(Items[i], "");
                            }
                        }
                    }
                    // 单表建表结束
                    Result.Add(TableInfo);
                    // Clearing TableInfo once it is in Result keeps the catch block from treating
                    // an added table as still pending.
                    TableInfo = null;
                } while (!string.IsNullOrEmpty(s));
            }
            catch
            {
                // On any failure the partial list is dropped and the exception is rethrown, so the
                // caller never receives a half-built result.
                if (TableInfo != null)
                {
                    TableInfo = null;
                }
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 表达式语句
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLInfo DoParseSingleSQL(string ASQLText)
        {
            TSQLInfo Result = null;
            try
            {
                // QuerySQLType picks the statement kind from the leading words, and the matching
                // ParseX method builds the info, which is returned as a TSQLInfo. A type with no
                // case here leaves Result null. ParseFor, ParseIfThen and ParseAssignVar call back
                // into this method or into ParseSQL for their parts.
                switch (QuerySQLType(ASQLText))
                {
                    case TSQLType.stExpression:
                        Result = ParseExpression(ASQLText);
                        break;
                    case TSQLType.stSelect:
                        Result = ParseSelectSQL(ASQLText);
                        break;
                    case TSQLType.stInsert:
                        Result = ParseInsertSQL(ASQLText);
                        break;
                    case TSQLType.stDelete:
                        Result = ParseDeleteSQL(ASQLText);
                        break;
                    case TSQLType.stUpdate:
                        Result = ParseUpdateSQL(ASQLText);
                        break;
                    case TSQLType.stFor:
                        Result = ParseFor(ASQLText);
                        break;
                    case TSQLType.stBreak:
                        Result = ParseBreak(ASQLText);
                        break;
                    case TSQLType.stContinue:
                        Result = ParseContinue(ASQLText);
                        break;
                    case TSQLType.stIf:
                        Result = ParseIfThen(ASQLText);
                        break;
                    case TSQLType.stDeclareVar:
                        Result = ParseDeclareVar(ASQLText);
                        break;
                    case TSQLType.stAssignVar:
                        Result = ParseAssignVar(ASQLText);
                        break;
                    case TSQLType.stCreateTable:
                        Result = ParseCreateTable(ASQLText);
                        break;
                    case TSQLType.stCreateView:
                        Result = ParseCreateView(ASQLText);
                        break;
                    case TSQLType.stRemoveTable:
                        Result = ParseRemoveTable(ASQLText);
                        break;
                    case TSQLType.stRemoveDatabase:
                        Result = ParseRemoveDatabase(ASQLText);
                        break;
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析视图
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLCreateViewInfo ParseCreateView(string ASQLText)
        {
            // Create View 语句
            TSQLCreateViewInfo Result = new TSQLCreateViewInfo();
            try
            {
                int w0, w1;
                // The first two words are read and not inspected. The third word has to be From.
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // FieldNames
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                // From
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (!s.ToLower()
                      .Equals("From".ToLower())
                )
                {
                    BRITETIXException.BRITETIXError("缺From子句");
                }
                // Src
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                // DoSetTableName stores the source name, including any ':' suffix, and leaves s on
                // the word after it.
                DoSetTableName(Result, ASQLText, ref w0, ref w1, 
                    ref s);
                // Where
                if (!string.IsNullOrEmpty(s))
                {
                    // Only Where may follow the source, and the text after it is kept whole as an
                    // expression in FFilterInfo. When nothing follows the source, FFilterInfo is
                    // not assigned here.
                    if (s.ToLower()
                         .Equals("Where".ToLower())
                    )
                    {
                        Result.FFilterInfo = ParseExpression(ASQLText.Substring(w1)
                                                                     .Trim());
                    }
                    else
                    {
                        BRITETIXException.BRITETIXError("缺Where子句");
                    }
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// Parses Delete [From table[:suffix]] [Where condition]. A bare Delete returns an info
        /// with no table and no condition. If the second word is not From, it goes straight to the
        /// Where check. So "Delete Where x" gives a condition without a table, while "Delete T" is
        /// reported as a missing Where.
        /// </summary>
        public static TSQLDeleteInfo ParseDeleteSQL(string ASQLText)
        {
            // Delete 语句
            TSQLDeleteInfo Result = new TSQLDeleteInfo();
            try
            {
                int w0, w1;
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // From
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (string.IsNullOrEmpty(s))
                {
                    return Result;
                }
                if (s.ToLower()
                     .Equals("From".ToLower())
                )
                {
                    // Table
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);

                    DoSetTableName(Result, ASQLText, ref w0, ref w1, 
                        ref s);
                }
                // Where
                if (!string.IsNullOrEmpty(s))
                {
                    if (s.ToLower()
                         .Equals("Where".ToLower())
                    )
                    {
                        // Everything after Where is kept as a single expression string.
                        Result.FWhereInfo = ParseExpression(ASQLText.Substring(w1)
                                                                    .Trim());
                    }
                    else
                    {
                        BRITETIXException.BRITETIXError("缺Where子句");
                    }
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 表达式语句解析
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLExprInfo ParseExpression(string ASQLText)
        {
            // 表达式语句
            TSQLExprInfo Result = new TSQLExprInfo(ASQLText);
            // The text is wrapped exactly as given; this method does no checking of its own, so a
            // malformed expression is not caught at this stage.
            return Result;
        }

        /// <summary>
        /// 解析For
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLForInfo ParseFor(string ASQLText)
        {
            // For 语句
            TSQLForInfo Result = new TSQLForInfo();
            try
            {
                int w0, w1;
                int StartPos;
                // Expects For @var In <source> Do <body>. The first word is skipped, and the
                // second must begin with '@'.
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (!string.IsNullOrEmpty(s) && s[0] != '@')
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("非法变量定义[{0}]，变量必须以@打头，后面跟字母/数字或下划线", s), -1);
                }
                Result.FVarCode = s.Substring(1);
                // The '@' is dropped before VerifyRefCode checks the name, so "@row" is stored as
                // "row".
                BRITETIXHelper.VerifyRefCode((Result.FVarCode), "变量");
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (!s.ToLower()
                      .Equals("In".ToLower())
                )
                {
                    BRITETIXException.BRITETIXError("缺In子句");
                }
                // StartPos marks the start of the In text. That text runs up to the first Do that
                // IsValidToken accepts.
                StartPos = w1;
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                while (!string.IsNullOrEmpty(s)
                       && (!s.ToLower()
                             .Equals(("Do").ToLower())
                           || !BRITETIXHelper.IsValidToken(ASQLText, w0, w1)))
                {
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                }
                // 边界错误
                if (string.IsNullOrEmpty(s))
                {
                    // Reaching the end of the text without such a Do leaves s empty.
                    BRITETIXException.BRITETIXError("缺Do子句");
                }
                // 表达式
                string sIn = ASQLText.Substring(StartPos, w0 - StartPos)
                                     .Trim();
                // Outer brackets are removed, and the text is parsed as a single statement. It has
                // to classify as a select, a create view or an expression; any other kind is
                // reported as an illegal In clause. Example: in "For @r In (Select a From T) Do
                // (x; y)", the In text becomes "Select a From T" and the body becomes the two
                // statements x and y.
                sIn = BRITETIXHelper.ExcludeBracketPair(sIn);
                if (string.IsNullOrEmpty(sIn))
                {
                    BRITETIXException.BRITETIXError("In子句后缺内容");
                }
                Result.FInExprInfo = DoParseSingleSQL(sIn);
                if (Result.FInExprInfo.SQLType != TSQLType.stSelect
                    && Result.FInExprInfo.SQLType != TSQLType.stCreateView
                    && Result.FInExprInfo.SQLType != TSQLType.stExpression)
                {
                    BRITETIXException.BRITETIXError("In子句非法");
                }
                // For处理段
                string sDo = ASQLText.Substring(w1)
                                     .Trim();
                // The body after Do is stripped of its brackets and handed to ParseSQL, so it may
                // hold several semicolon-separated statements.
                Result.FExecuteInfos = ParseSQL(BRITETIXHelper.ExcludeBracketPair(sDo));
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析Break
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLBreakInfo ParseBreak(string ASQLText)
        {
            // Break 语句
            TSQLBreakInfo Result = new TSQLBreakInfo();
            try
            {
                int w0, w1;
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // The keyword must stand alone; any second word is reported as an error.
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (!string.IsNullOrEmpty(s))
                {
                    BRITETIXException.BRITETIXError("Break语句后面不能有内容");
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析continue
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLContinueInfo ParseContinue(string ASQLText)
        {
            // Continue 语句
            TSQLContinueInfo Result = new TSQLContinueInfo();
            try
            {
                int w0, w1;
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // As with Break, any word after the keyword is reported as an error.
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (!string.IsNullOrEmpty(s))
                {
                    BRITETIXException.BRITETIXError("Continue语句后面不能有内容");
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析If/Then
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLIfThenInfos ParseIfThen(string ASQLText)
        {
            // If Then 语句
            TSQLIfThenInfos Result = new TSQLIfThenInfos();
            try
            {
                int w0, w1, StartPos, StartPos2;
                string ItemSQL;
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // Each pass handles one If or Else If branch. The condition runs from after the
                // current word up to a valid Then. The body runs from after Then up to a valid
                // Else or the end of the text. Example: "If a Then (x) Else If b Then (y) Else
                // (z)" gives three entries: condition "a" with x, "b" with y, and "" with z.
                while (!string.IsNullOrEmpty(s))
                {
                    StartPos = w1;
                    while (!string.IsNullOrEmpty(s)
                           && (!s.ToLower()
                                 .Equals(("Then").ToLower())
                               || !BRITETIXHelper.IsValidToken(ASQLText, w0, w1)))
                    {
                        s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    }
                    // Reaching the end without a Then leaves s empty, which fails this check.
                    if (!s.ToLower()
                          .Equals(("Then").ToLower()))
                    {
                        BRITETIXException.BRITETIXError("缺Then子句");
                    }
                    // if子句
                    string ExprList = ASQLText.Substring(StartPos, w0 - StartPos)
                                              .Trim();
                    // The condition text is kept as a raw string for TSQLIfThenInfo. StartPos2
                    // marks where the branch body begins.
                    StartPos2 = w1;
                    s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    while (!string.IsNullOrEmpty(s)
                           && (!s.ToLower()
                                 .Equals(("Else").ToLower())
                               || !BRITETIXHelper.IsValidToken(ASQLText, w0, w1)))
                    {
                        s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    }
                    if (string.IsNullOrEmpty(s))
                    {
                        ItemSQL = ASQLText.Substring(StartPos2);
                    }
                    else
                    {
                        ItemSQL = ASQLText.Substring(StartPos2, w0 - StartPos2);
                    }
                    ItemSQL = ItemSQL.Trim();
                    // The body loses its outer brackets and goes to ParseSQL, so a branch may hold
                    // several statements.
                    TSQLInfos SQLInfos = ParseSQL(BRITETIXHelper.ExcludeBracketPair(ItemSQL));
                    // 添加
                    Result.Add(new TSQLIfThenInfo(ExprList, SQLInfos));
                    // 加入Else部分
                    if (!string.IsNullOrEmpty(s))
                    {
                        // Here s is the Else word, and the next word decides between a chained If
                        // and a final Else. With IF, s stays non-empty and the loop scans on from
                        // after IF for the next Then.
                        StartPos2 = w1;
                        s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                        // 单独的Else
                        if (!s.ToLower()
                              .Equals(("IF").ToLower())
                        )
                        {
                            // A plain Else takes all remaining text as the last branch, with an
                            // empty condition. Clearing s then ends the loop.
                            ItemSQL = ASQLText.Substring(StartPos2);
                            ItemSQL = ItemSQL.Trim();
                            SQLInfos = ParseSQL(BRITETIXHelper.ExcludeBracketPair(ItemSQL));
                            Result.Add(new TSQLIfThenInfo("", SQLInfos));
                            s = "";
                        }
                    }
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析Insert
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLInsertInfo ParseInsertSQL(string ASQLText)
        {
            // Insert 语句
            TSQLInsertInfo Result = new TSQLInsertInfo();
            int w0, w1, i;
            string FieldList, ValueList;
            // Reads past the first word. The second word is Into, a select token, a field list or
            // Values. These first reads happen before the try.
            string w = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
            w = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            try
            {
                // After Into, DoSetTableName stores the table and leaves w on the following word.
                // Without Into, no table is set.
                if (w.ToLower()
                     .Equals(("Into").ToLower())
                )
                {
                    w = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    DoSetTableName(Result, ASQLText, ref w0, ref w1, 
                        ref w);
                }
                // Select ...
                if (w.ToLower()
                     .Equals(GSPSQLParser.CSelectToken[1]
                              .ToLower())
                )
                {
                    // For an insert from a select, the text from offset w0 - 1 onward becomes
                    // FSelectInfos, and no field or value lists are built.
                    Result.FSelectInfos = new TSQLSelectInfos();
                    DoParseSelectSQL(Result.FSelectInfos, ASQLText.Substring(w0 - 1));
                }
                else
                {
                    FieldList = "";
                    // A word other than Values is taken as the field list. It has to be one word
                    // that is a bracket pair, so ReadWord must return the parenthesised list as a
                    // single unit for it to pass. The word after it must then be Values.
                    if (!w.ToLower()
                          .Equals(("Values").ToLower())
                    )
                    {
                        FieldList = w;
                        w = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    }
                    // Values
                    if (!w.ToLower()
                          .Equals(("Values").ToLower())
                    )
                    {
                        BRITETIXException.BRITETIXError("非法Insert语句");
                    }
                    // Everything after Values is the value list, and it must also be wrapped in a
                    // bracket pair.
                    ValueList = ASQLText.Substring(w1)
                                        .Trim();
                    // Fields
                    if (!string.IsNullOrEmpty(FieldList) && !BRITETIXHelper.IsBracketPair(FieldList))
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("{0}缺少左右括号", "字段名列表"), -1);
                    }
                    FieldList = BRITETIXHelper.ExcludeBracketPair(FieldList);
                    // Values
                    if (!BRITETIXHelper.IsBracketPair(ValueList))
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("{0}缺少左右括号", "字段值列表"), -1);
                    }
                    ValueList = BRITETIXHelper.ExcludeBracketPair(ValueList);
                    string s;
                    TDelimiterStrings Fields = new TDelimiterStrings(',', true, true);
                    TDelimiterStrings Values = new TDelimiterStrings(',', true, true);

                    BRITETIXHelper.ExtractCommaItems(FieldList, Fields);
                    BRITETIXHelper.ExtractCommaItems(ValueList, Values);
                    // An empty field list switches the info to all-field mode; otherwise the field
                    // and value counts must match. Example: "Insert Into T (a, b) Values (1, 2)"
                    // yields the pairs (a, 1) and (b, 2). "Insert Into T Values (1, 2)" yields
                    // ("", 1) and ("", 2).
                    if (Fields.Count == 0)
                    {
                        Result.FAllField = true;
                    }
                    else
                    {
                        if (Fields.Count != Values.Count)
                        {
                            BRITETIXException.BRITETIXError("字段名和值个数不匹配");
                        }
                    }
                    // At least one value is required in either mode.
                    if (Values.Count == 0)
                    {
                        BRITETIXException.BRITETIXError("非法Insert语句");
                    }

                    Result.FFieldDefs = new TSQLFieldInfos();
                    // The loop runs over the values, so in all-field mode each value is stored
                    // with an empty field name. Field names are trimmed; values are stored as
                    // ExtractCommaItems returned them.
                    for (i = 0; i < Values.Count; i++)
                    {
                        if (Result.AllField)
                        {
                            s = "";
                        }
                        else
                        {
                            s = Fields[i].Trim();
                        }
                        Result.FFieldDefs.Add(s, Values[i]);
                    }
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析删除数据库
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLRemoveDatabaseInfo ParseRemoveDatabase(string ASQLText)
        {
            // Remove Database 语句
            TSQLRemoveDatabaseInfo Result = new TSQLRemoveDatabaseInfo();
            int w0, w1;
            // The two leading words are skipped. Whatever follows is split on commas into the list
            // of names, with no further checks.
            BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
            BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            Result.DatabaseNames = BRITETIXHelper.ExtractDelimitedStrings(ASQLText.Substring(w1)
                                                                      .Trim(), ',');
            return Result;
        }

        /// <summary>
        /// 解析删除表
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLRemoveTableInfo ParseRemoveTable(string ASQLText)
        {
            // Remove Table 语句
            TSQLRemoveTableInfo Result = new TSQLRemoveTableInfo();
            int w0, w1;
            // Same layout as ParseRemoveDatabase, but the names go into TableNames.
            BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
            BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            Result.TableNames = BRITETIXHelper.ExtractDelimitedStrings(ASQLText.Substring(w1)
                                                                      .Trim(), ',');
            return Result;
        }

        /// <summary>
        /// 解析Select
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLSelectInfos ParseSelectSQL(string ASQLText)
        {
            // Select 语句
            TSQLSelectInfos Result;
            try
            {
                // Allocates the list and lets DoParseSelectSQL fill it. A failure anywhere
                // discards the list and rethrows.
                Result = new TSQLSelectInfos();
                DoParseSelectSQL(Result, ASQLText);
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// Maps a word to its index in CSelectToken by a case-insensitive comparison after
        /// trimming. A word that matches nothing also returns 0, the same value as a match on the
        /// token at index 0. Because of this, DoParseSelectSQL_BuildTokenList treats 0 as no
        /// keyword and only records kind 0 through its Union rule.
        /// </summary>
        public static int DoParseSelectSQL_FindSelectToken(string AToken)
        {
            int Result;
            AToken = AToken.Trim();
            int index = GSPSQLParser.CSelectToken.GetLowerBound(0);
            while (index <= GSPSQLParser.CSelectToken.GetUpperBound(0))
            {
                if (AToken.ToLower()
                          .Equals(GSPSQLParser.CSelectToken[index].ToLower())
                )
                {
                    Result = index;
                    return Result;
                }
                index++;
            }
            Result = 0;
            return Result;
        }

        /// <summary>
        /// A keyword counts only if IsValidToken accepts its position and another word follows that
        /// is neither From nor As. So a keyword word directly followed by From or As is read as an
        /// ordinary name, and one at the end of the text is ignored. The position parameters are
        /// passed by value, so this look-ahead read leaves the caller's positions unchanged.
        /// </summary>
        public static bool DoParseSelectSQL_IsValidSelectSQLToken(string ASQLText, int AStartPos, int AEndPos)
        {
            bool Result = BRITETIXHelper.IsValidToken(ASQLText, AStartPos, AEndPos);
            if (!Result)
            {
                return Result;
            }
            string w = BRITETIXHelper.ReadWord(ASQLText, AEndPos, out AStartPos, out AEndPos);
            Result = !string.IsNullOrEmpty(w) && !w.ToLower()
                                                   .Equals(("From").ToLower())
                     && !w.ToLower()
                          .Equals(("As").ToLower());
            return Result;
        }

        /// <summary>
        /// Scans the select text once and records each clause keyword as a (kind, start) pair, in
        /// order. The kind is the keyword's CSelectToken index, and the start is its w0. The text
        /// must open with the token at index 1. Two-word keywords are recorded as consecutive
        /// tokens: 1 then 2, 8 or 9 then 10, and 12 then 0.
        /// </summary>
        private static void DoParseSelectSQL_BuildTokenList(TSQLSelectTokenInfos ATokens, string ASQLText)
        {
            int w0, w1;
            int i, EndPos;
            int iKind;
            string w = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
            if (!w.ToLower()
                  .Equals(GSPSQLParser.CSelectToken[1]
                       .ToLower())
            )
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("非法Select语句: {0}", ASQLText), -1);
            }
            while (!string.IsNullOrEmpty(w))
            {
                iKind = DoParseSelectSQL_FindSelectToken(w);
                if (iKind != 0 && DoParseSelectSQL_IsValidSelectSQLToken(ASQLText, w0, w1))
                {
                    // 保存当前位置
                    i = w0;
                    EndPos = w1;
                    // tmp is a look-ahead word. Cases that keep w1 after it consume that word.
                    // Cases that reset w1 to EndPos make the next loop pass read it again.
                    string tmp = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                    switch (iKind)
                    {
                        // When token 2 follows, both are recorded and the word after token 2 is
                        // consumed as well. Otherwise only kind 1 is recorded, and the look-ahead
                        // word, the first word of the field list, is passed over without a keyword
                        // check.
                        case 1:
                            // Select
                            if (!tmp.ToLower()
                                   .Equals(GSPSQLParser.CSelectToken[2]
                                       .ToLower())
                            )
                            {
                                ATokens.Add(iKind, i);
                            }
                            else
                            {
                                // 加入Select
                                ATokens.Add(iKind, i);
                                // 加入Distinct
                                ATokens.Add(2, w0);
                                // 余下部分
                                tmp = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                            }
                            break;

                        // Group By/Order By
                        case 8:
                        // Kinds 8 and 9 are only recorded when the next word is token 10. On their
                        // own they are ignored, and the scan resumes right after them.
                        case 9:
                            if (!tmp.ToLower()
                                    .Equals(GSPSQLParser.CSelectToken[10]
                                                        .ToLower())
                            )
                            {
                                w1 = EndPos;
                            }
                            else
                            {
                                ATokens.Add(iKind, i);
                                ATokens.Add(10, w0);
                                tmp = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                            }
                            break;
                        // Union
                        case 12:
                            // Kind 12 followed by token 0 records both, and the select after them
                            // is picked up on later passes. Followed by a select, only 12 is
                            // recorded, and w1 is reset so the loop records that select as kind 1.
                            // Anything else leaves the 12 unrecorded.
                            if (tmp.ToLower()
                                   .Equals(GSPSQLParser.CSelectToken[0]
                                       .ToLower())
                            )
                            {
                                ATokens.Add(12, i);
                                ATokens.Add(0, w0);
                            }
                            else if (tmp.ToLower()
                                        .Equals(GSPSQLParser.CSelectToken[1]
                                            .ToLower())
                            )
                            {
                                // 下一个为Select
                                ATokens.Add(12, i);
                                w1 = EndPos;
                            }
                            else
                            {
                                w1 = EndPos;
                            }
                            break;
                        // These single-word clause keywords are recorded as they are, and the
                        // look-ahead word stays consumed.
                        case 3:
                        case 4:
                        case 5:
                        case 6:
                        case 7:
                        case 11:
                            ATokens.Add(iKind, i);
                            break;
                        // Other kinds, such as 2 or 10 met on their own, are not recorded.
                        default:
                            w1 = EndPos;
                            break;
                    }
                }
                w = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            }
        }

        /// <summary>
        /// Checks the union layout: each kind 12 must be followed by kind 1, or by kind 0 and then
        /// kind 1. A kind 12 as the last token also fails. The message carries the token's start
        /// position and its keyword text.
        /// </summary>
        public static void DoParseSelectSQL_VerifyTokens(TSQLSelectTokenInfos ATokens)
        {
            // 检验是否正确
            for (int i = 0; i < ATokens.Count; i++)
            {
                if (ATokens[i]
                      .Kind
                    == 12)
                {
                    if (i + 1 >= ATokens.Count)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}非法", ATokens[i]
                                                                            .StartPos, GSPSQLParser.CSelectToken[ATokens[i]
                                                                                                                .Kind]), -1);
                    }
                    else if (ATokens[i + 1]
                               .Kind
                             == 0)
                    {
                        if (i + 2 >= ATokens.Count
                            || ATokens[i + 2]
                                  .Kind
                            != 1)
                        {
                            BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}非法", ATokens[i]
                                                                                .StartPos, GSPSQLParser.CSelectToken[ATokens[i]
                                                                                                                    .Kind]), -1);
                        }
                    }
                    else if (ATokens[i + 1]
                               .Kind
                             != 1)
                    {
                        BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}非法", ATokens[i]
                                                                            .StartPos, GSPSQLParser.CSelectToken[ATokens[i]
                                                                                                                .Kind]), -1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the text that belongs to token AIndex. It runs from just after the keyword to
        /// the start of the next recorded token, or to the end of the text for the last token, and
        /// is trimmed. int.MaxValue marks the run-to-end case. -1 marks kinds that carry no text
        /// (0, 2, 10, 12), which return "". For "Select Distinct a, b From T", kind 1 yields "a, b"
        /// and kind 4 yields "T".
        /// </summary>
        public static string DoParseSelectSQL_GetTokenValue(TSQLSelectTokenInfos ATokens, int AIndex, string ASQLText)
        {
            string Result;
            int StartPos, EndPos;
            switch (ATokens[AIndex]
                        .Kind)
            {
                case 1:
                    {
                        // When kind 2 follows, the value starts after that keyword and ends at the
                        // token after it, so the Distinct word never becomes part of the field
                        // list.
                        if (AIndex + 1 < ATokens.Count
                            && ATokens[AIndex + 1]
                                  .Kind
                            == 2)
                        {
                            StartPos = ATokens[AIndex + 1]
                                           .StartPos
                                       + GSPSQLParser.CSelectToken[2]
                                                     .Length;
                            if (AIndex + 2 == ATokens.Count)
                            {
                                EndPos = int.MaxValue;
                            }
                            else
                            {
                                EndPos = ATokens[AIndex + 2]
                                             .StartPos
                                         - 1;
                            }
                        }
                        else
                        {
                            StartPos = ATokens[AIndex]
                                           .StartPos
                                       + GSPSQLParser.CSelectToken[1]
                                                     .Length;
                            if (AIndex + 1 == ATokens.Count)
                            {
                                EndPos = int.MaxValue;
                            }
                            else
                            {
                                EndPos = ATokens[AIndex + 1]
                                             .StartPos
                                         - 1;
                            }
                        }
                    }
                    break;

                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 11:
                    // These kinds stop at the next token's recorded start, without the - 1 used
                    // for kinds 1, 8 and 9. Trim removes the surrounding spaces in either case.
                    StartPos = ATokens[AIndex]
                                   .StartPos
                               + GSPSQLParser.CSelectToken[ATokens[AIndex].Kind]
                                         .Length;
                    if (AIndex + 1 == ATokens.Count)
                    {
                        EndPos = int.MaxValue;
                    }
                    else
                    {
                        EndPos = ATokens[AIndex + 1]
                                     .StartPos;
                    }
                    break;

                case 8:
                case 9:
                    // BuildTokenList only records 8 or 9 with a token 10 right after, so AIndex +
                    // 1 always exists here. The value starts after that second keyword and ends at
                    // the token after it.
                    StartPos = ATokens[AIndex + 1]
                                   .StartPos
                               + GSPSQLParser.CSelectToken[10]
                                         .Length;
                    if (AIndex + 2 == ATokens.Count)
                    {
                        EndPos = int.MaxValue;
                    }
                    else
                    {
                        EndPos = ATokens[AIndex + 2]
                                     .StartPos
                                 - 1;
                    }
                    break;

                default:
                    StartPos = -1;
                    EndPos = -1;
                    break;
            }
            // Tokens without a text value return the empty string here.
            if (StartPos == -1)
            {
                Result = "";
                return Result;
            }
            if (EndPos == int.MaxValue)
            {
                Result = ASQLText.Substring(StartPos)
                                 .Trim();
                return Result;
            }
            // The length is EndPos - StartPos, so the text stops just before EndPos.
            Result = ASQLText.Substring(StartPos, EndPos - StartPos)
                             .Trim();
            return Result;
        }

        /// <summary>
        /// Splits the select list on commas into (name, source) pairs for FFields. A field
        /// containing " AS " takes the text after the last occurrence as its name and the text
        /// before it as its source. Without AS, a dotted reference is named after its last part.
        /// Examples: "T.a AS x" gives ("x", "T.a"), "T.a" gives ("a", "T.a"), and "a" gives ("a",
        /// "").
        /// </summary>
        public static void DoParseSelectSQL_ParseFields(string AFields, TSQLSelectInfo ASelectInfo)
        {
            TDelimiterStrings Fields = new TDelimiterStrings(',', true, true);
            BRITETIXHelper.ExtractCommaItems(AFields, Fields);
            for (int i = 0; i < Fields.Count; i++)
            {
                string s2 = Fields[i]
                            .Trim();
                // 处理AS字样
                int j = s2.ToUpper()
                          .LastIndexOf(" AS ");
                string s;
                // j <= 0 covers both no match and a match at the very start, and either leaves the
                // field whole. The search needs a space on each side of AS and runs on the
                // upper-cased text, so a lower-case "as" also matches.
                if (j <= 0)
                {
                    s = string.Empty;
                }
                else
                {
                    s = s2.Substring(0, j)
                          .Trim();
                    // j + 4 skips the four characters of " AS ".
                    s2 = s2.Substring(j + 4)
                           .Trim();
                }
                // 未用AS，缺省含 .则是字段名
                if (string.IsNullOrEmpty(s))
                {
                    // Only the last dot counts, so "S.T.a" is named "a" and keeps "S.T.a" as its
                    // source.
                    j = s2.LastIndexOf('.');
                    if (j != -1)
                    {
                        s = s2;
                        s2 = s2.Substring(j + 1)
                               .Trim();
                    }
                }
                ASelectInfo.FFields.Add(s2, s);
            }
        }
        /// <summary>
        /// Stores a clause value in one string slot of the current select. An empty value, or a
        /// slot that already holds text, is reported with the token's position, so each such clause
        /// may appear only once per select.
        /// </summary>
        public static void DoParseSelectSQL_SetStringTokenValue(TSQLSelectTokenInfos ATokens, int AIndex, string AValue, ref string AVar)
        {
            if (string.IsNullOrEmpty(AValue))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format(
                    "第{0}个字符处标识符{1}对应值非法", ATokens[AIndex].StartPos, 
                    GSPSQLParser.CSelectToken[ATokens[AIndex]
                                              .Kind]), -1);
                // The returns after BRITETIXErrorFmt only matter if that call ever comes back without
                // throwing.
                return;
            }
            // A non-empty slot means the same clause keyword already appeared in this select.
            if (!string.IsNullOrEmpty(AVar))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}已存在", ATokens[AIndex].StartPos, 
                    GSPSQLParser.CSelectToken[ATokens[AIndex]
                                              .Kind]), -1);
                return;
            }
            AVar = AValue;
        }

        /// <summary>
        /// List counterpart of DoParseSelectSQL_SetStringTokenValue, used for Group By and Order
        /// By. The value is split on commas into AVar, and a list that already has items is
        /// reported as a repeated clause.
        /// </summary>
        public static void DoParseSelectSQL_SetListTokenValue(TSQLSelectTokenInfos ATokens, int AIndex, string AValue, TDelimiterStrings AVar)
        {
            if (string.IsNullOrEmpty(AValue))
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}对应值非法", 
                    ATokens[AIndex].StartPos, 
                    GSPSQLParser.CSelectToken[ATokens[AIndex]
                                              .Kind]), -1);
                return;
            }
            if (AVar.Count > 0)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}已存在", ATokens[AIndex].StartPos, 
                    GSPSQLParser.CSelectToken[ATokens[AIndex]
                                              .Kind]), -1);
                return;
            }
            BRITETIXHelper.ExtractCommaItems(AValue, AVar);
        }

        // 每一条语句解析
        public static void DoParseSelectSQL(TSQLSelectInfos ASelectInfos, string ASQLText)
        {
            // Builds and checks the token list, then walks it in order, with SelectInfo as the
            // select being filled. Kind 1 opens a new select, clause kinds fill it, kind 12 closes
            // it into ASelectInfos, and the last open select is added at the end. The new info
            // gets ASelectInfos in its constructor, but it only joins the list at a Union or at
            // the end.
            TSQLSelectTokenInfos Tokens = new TSQLSelectTokenInfos();
            // 先将这些单词进行分解
            DoParseSelectSQL_BuildTokenList(Tokens, ASQLText);
            DoParseSelectSQL_VerifyTokens(Tokens);
            // 再将所有的表达式(段)进行拆分
            TSQLSelectInfo SelectInfo = null;
            // Kind 0 sets UnionAll, and the flag is applied to the next select that is closed,
            // which is the one after Union All. Example: "Select a From T Union All Select b From
            // U" gives two entries; the first has FUnionAll false and the second has it true.
            bool UnionAll = false;

            for (int i = 0; i < Tokens.Count; i++)
            {
                // Value is computed for every token, including those that carry no text.
                string Value = DoParseSelectSQL_GetTokenValue(Tokens, i, ASQLText);
                switch (Tokens[i]
                            .Kind)
                {
                    case 1:
                        // Select
                        if (string.IsNullOrEmpty(Value))
                        {
                            BRITETIXException.BRITETIXErrorFmt(string.Format(
                                "第{0}个字符处标识符{1}对应值非法", 
                                Tokens[i].StartPos, 
                                GSPSQLParser.CSelectToken[Tokens[i]
                                                          .Kind]), -1);
                        }
                        else if (SelectInfo != null)
                        {
                            // A second kind 1 before any Union finds SelectInfo still open and is
                            // reported as a repeated keyword.
                            BRITETIXException.BRITETIXErrorFmt(string.Format("第{0}个字符处标识符{1}已存在", 
                                Tokens[i].StartPos, 
                                GSPSQLParser.CSelectToken[Tokens[i]
                                                          .Kind]), -1);
                        }
                        else
                        {
                            SelectInfo = new TSQLSelectInfo(ASelectInfos);
                            // 先解析字段
                            DoParseSelectSQL_ParseFields(Value, SelectInfo);
                        }
                        break;

                    case 0:
                        // All
                        UnionAll = true;
                        break;

                    case 12:
                        // Union
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // A Union closes the current select. That select takes the pending all
                        // flag, and the flag is then cleared for the next one.
                        SelectInfo.FUnionAll = UnionAll;
                        UnionAll = false;
                        // 加入列表
                        ASelectInfos.Add(SelectInfo);
                        SelectInfo = null;
                        break;

                    case 2:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // Distinct
                        SelectInfo.FDistinct = true;
                        break;

                    case 4:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // From
                        string s = SelectInfo.SQLTable;
                        // s starts as the current table name, so a repeated From is caught as
                        // already set. A bracketed source is parsed recursively as a nested select
                        // list in FFromInfos; otherwise it is stored as the table name.
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref s);
                        if (!BRITETIXHelper.IsBracketPair(s))
                        {
                            SelectInfo.SQLTable = s;
                        }
                        else
                        {
                            SelectInfo.FFromInfos = new TSQLSelectInfos();
                            DoParseSelectSQL(SelectInfo.FFromInfos, BRITETIXHelper.ExcludeBracketPair(s));
                        }
                        break;

                    // Top, Into, Name, Where and Having each fill one string slot on the select
                    // through DoParseSelectSQL_SetStringTokenValue.
                    case 3:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // Top
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref SelectInfo.FTop);
                        break;

                    case 5:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // Into
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref SelectInfo.FInto);
                        break;

                    case 6:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // Name
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref SelectInfo.FName);
                        break;

                    case 7:
                        // Where
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref SelectInfo.FWhere);
                        break;

                    // Order By and Group By values become comma-split lists. Their By keyword was
                    // recorded as the token right after them.
                    case 9:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // OrderBy
                        DoParseSelectSQL_SetListTokenValue(Tokens, i, Value, SelectInfo.FOrderBy);
                        break;

                    case 8:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // GroupBy
                        DoParseSelectSQL_SetListTokenValue(Tokens, i, Value, SelectInfo.FGroupBy);
                        break;

                    case 11:
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        // Having
                        DoParseSelectSQL_SetStringTokenValue(Tokens, i, Value, ref SelectInfo.FHaving);
                        break;

                    default:
                        // Tokens with no handling of their own, such as 10, only need an open
                        // select.
                        if (SelectInfo == null)
                        {
                            BRITETIXException.BRITETIXError(string.Format("第{0}个字符处标识符{1}非法", Tokens[i].StartPos, Value));
                        }
                        break;
                }
            }
            // The final select gets the pending all flag and is added, because no Union closes it.
            if (SelectInfo != null)
            {
                SelectInfo.FUnionAll = UnionAll;
                ASelectInfos.Add(SelectInfo);
            }
        }

        // 语句列表解析
        public static TSQLInfos ParseSQL(string ASQLText)
        {
            // Splits the text into statements and parses each one in order. A single failing
            // statement discards the whole list and rethrows.
            List<string> SQLLines = ParseSQLLines(ASQLText);
            // 多个表达式加入列表
            TSQLInfos Result = new TSQLInfos();
            try
            {
                for (int i = 0; i < SQLLines.Count; i++)
                {
                    Result.Add(DoParseSingleSQL(SQLLines[i]));
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        public static TSQLAssignVarInfo ParseAssignVar(string ASQLText)
        {
            // 赋值
            TSQLAssignVarInfo Result = new TSQLAssignVarInfo();
            try
            {
                int w0, w1, i;
                int EndPos;
                // The first word is the target, such as "@v.Name". Its leading character is
                // dropped and the rest is split at the first dot. The part before the dot goes to
                // FVarCode, and the remainder, dot included, goes to FExtCode, so "@v.Name" gives
                // "v" and ".Name". Without a dot, FExtCode is empty.
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out EndPos);
                s = s.Substring(1)
                     .Trim();
                i = s.IndexOf('.');
                if (i == -1)
                {
                    Result.FVarCode = s;
                    Result.FExtCode = "";
                }
                else
                {
                    Result.FVarCode = s.Substring(0, i)
                                       .Trim();
                    Result.FExtCode = s.Substring(i)
                                       .Trim();
                }
                // The next word must start with '='. Everything after it is parsed as one
                // statement, so the right-hand side can be any kind DoParseSingleSQL handles.
                s = BRITETIXHelper.ReadWord(ASQLText, EndPos, out w0, out w1);
                if (s[0] != '=')
                {
                    BRITETIXException.BRITETIXError("缺赋值等于号");
                }
                Result.FValueInfo = DoParseSingleSQL(ASQLText.Substring(w1)
                                                             .Trim());
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        public static TSQLDeclareVarInfo ParseDeclareVar(string ASQLText)
        {
            // Declare
            TSQLDeclareVarInfo Result = new TSQLDeclareVarInfo();
            try
            {
                int w0, w1;
                // Expects a leading word, then @name, then ':', then a type. The first word is not
                // inspected.
                string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                // 变量名
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                // The name must start with '@', which is dropped before it is stored.
                if (!string.IsNullOrEmpty(s) && s[0] != '@')
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("非法变量定义[{0}]，变量必须以@打头，后面跟字母/数字或下划线", s), -1);
                }
                Result.FVarCode = s.Substring(1);
                // :
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                // The word after the name must start with ':'. The rest of the text is converted
                // by StrToGEPDataType and stored as a byte.
                if (s[0] != ':')
                {
                    BRITETIXException.BRITETIXError("缺变量声明");
                }
                Result.FDataType = (byte)BRITETIXHelper.StrToGEPDataType(
                    ASQLText.Substring(w1)
                            .Trim());
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 解析更新SQL
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLUpdateInfo ParseUpdateSQL(string ASQLText)
        {
            // Update 语句
            TSQLUpdateInfo Result = new TSQLUpdateInfo();
            try
            {
                int i;
                int w0, w1;
                int StartPos;
                TDelimiterStrings Items;
                string s, ss, aa;
                // Expects Update [table[:suffix]] Set assignments [Where condition]. When the
                // second word is not Set, it is taken as the table, and the word after the table
                // then has to be Set.
                string w2 = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
                string w1S = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                // Table

                if (!w1S.ToLower()
                      .Equals(("Set").ToLower())
                )
                {
                    DoSetTableName(Result, ASQLText, ref w0, ref w1, 
                        ref w1S);
                }
                if (!w1S.ToLower()
                      .Equals(("Set").ToLower())
                )
                {
                    BRITETIXException.BRITETIXError("缺Set子句");
                }
                // Set
                StartPos = w1;
                // The assignments run from after Set up to the first Where that IsValidToken
                // accepts. The text after that Where becomes FWhereInfo.
                w1S = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                while (!string.IsNullOrEmpty(w1S)
                       && (!w1S.ToLower()
                             .Equals(("Where").ToLower())
                           || !BRITETIXHelper.IsValidToken(ASQLText, w0, w1)))
                {
                    w1S = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                }
                if (string.IsNullOrEmpty(w1S))
                {
                    s = ASQLText.Substring(StartPos)
                                .Trim();
                }
                else
                {
                    s = ASQLText.Substring(StartPos, w0 - StartPos)
                                .Trim();
                    // Where
                    Result.FWhereInfo = ParseExpression(ASQLText.Substring(w1)
                                                                .Trim());
                }
                // Fields
                if (!string.IsNullOrEmpty(s))
                {
                    // Each comma item is split at its first '=', both sides are trimmed, and each
                    // side must be non-empty. For "a = b = c", the field is a and the value is "b
                    // = c". Blank items are skipped, and w1 is reused here as the position of '='.
                    // When there is no assignment text at all, FFields is not created.
                    Result.FFields = new TSQLFieldInfos();
                    Items = new TDelimiterStrings(',', true, true);
                    BRITETIXHelper.ExtractCommaItems(s, Items);
                    for (i = 0; i < Items.Count; i++)
                    {
                        ss = Items[i];
                        if (!string.IsNullOrEmpty(ss))
                        {
                            w1 = ss.IndexOf('=');
                            if (w1 == -1)
                            {
                                BRITETIXException.BRITETIXErrorFmt(string.Format("Set子句{0}非法，缺等号", ss), -1);
                            }
                            aa = ss.Substring(0, w1)
                                   .Trim();
                            if (string.IsNullOrEmpty(aa))
                            {
                                BRITETIXException.BRITETIXErrorFmt(string.Format("Set子句{0}非法，缺等号", ss), -1);
                            }
                            s = ss.Substring(w1 + 1)
                                  .Trim();
                            if (string.IsNullOrEmpty(s))
                            {
                                BRITETIXException.BRITETIXErrorFmt(string.Format("Set子句{0}非法，缺等号", ss), -1);
                            }
                            Result.FFields.Add(aa, s);
                        }
                    }
                }
            }
            catch
            {
                Result = null;
                throw;
            }
            return Result;
        }

        /// <summary>
        /// 查询表达式类型
        /// </summary>
        /// <param name="ASQLText"></param>
        /// <returns></returns>
        public static TSQLType QuerySQLType(string ASQLText)
        {
            int len;
            int w0, w1;
            TSQLType Result = TSQLType.stSelect;
            // Classifies a statement by its leading words. Create or Remove is joined with the
            // next word by one space, such as "Create Table". A word starting with '@' followed by
            // a word starting with '=' becomes "@ =". The result is the index of the first
            // case-insensitive match in CSQLToken, cast to TSQLType, so the order of CSQLToken has
            // to line up with the enum values.
            string s = BRITETIXHelper.ReadWord(ASQLText, 0, out w0, out w1);
            // 处理Create Table / Create View
            if (string.Compare(s, "Create", true) == 0 || string.Compare(s, "Remove", true) == 0)
            {
                // Rejoining with a single space means extra spacing between the two words does not
                // affect the match.
                s = s + ' ' + BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
            }
            else if (!string.IsNullOrEmpty(s) && s[0] == '@')
            {
                // 处理变量赋值语句
                s = BRITETIXHelper.ReadWord(ASQLText, w1, out w0, out w1);
                if (s[0] == '=')
                {
                    // The target word itself is discarded; every assignment is classified by the
                    // same two-character pattern.
                    s = '@' + " =";
                }
                else
                {
                    s = "";
                }
            }
            len = GSPSQLParser.CSQLToken.Length;
            for (int i = 0; i < len; i++)
            {
                if (string.Compare(s, GSPSQLParser.CSQLToken[i], true) == 0)
                {
                    Result = (TSQLType)i;
                    return Result;
                }
            }
            // 特殊为PropTable转换为CreateTable类型
            if (string.Compare(s, "create proptable", true) == 0)
            {
                // 建属性表
                Result = TSQLType.stCreateTable;
            }
            else
            {
                // 表达式语句
                Result = TSQLType.stExpression;
            }
            // Text matching no entry falls back to an expression, except "create proptable", which
            // maps to a table creation.
            return Result;
        }
        /// <summary>
        /// 是否单个词组
        /// </summary>
        /// <param name="AExpr"></param>
        /// <returns></returns>
        public static bool IsSingleWordExpr(string AExpr)
        {
            bool Result;
            int w0, w1;
            // True only when the end position of the first word equals the text length, so nothing
            // follows it.
            BRITETIXHelper.ReadWord(AExpr, 0, out w0, out w1);
            Result = w1 == AExpr.Length;
            return Result;
        }

        /// <summary>
        /// Shared by the update, insert, delete and create view parsers. It stores AToken as the
        /// table name and reads on. If the next word starts with ':', the word after it is joined
        /// into the name with a colon, and one more word is read. AToken and the positions come
        /// back on the word after the table spec, so "T : Sub Where x" leaves SQLTable "T:Sub" and
        /// AToken "Where".
        /// </summary>
        public static void DoSetTableName(TSQLTableInfo ATableInfo, string ASQLText, ref int AStartPos, ref int AEndPos, ref string AToken)
        {
            ATableInfo.SQLTable = AToken;
            AToken = BRITETIXHelper.ReadWord(ASQLText, AEndPos, out AStartPos, out AEndPos);
            if (!string.IsNullOrEmpty(AToken) && AToken[0] == ':')
            {
                ATableInfo.SQLTable = ATableInfo.SQLTable + ':' + BRITETIXHelper.ReadWord(ASQLText, AEndPos, out AStartPos, out AEndPos);
                AToken = BRITETIXHelper.ReadWord(ASQLText, AEndPos, out AStartPos, out AEndPos);
            }
        }
    }
}
