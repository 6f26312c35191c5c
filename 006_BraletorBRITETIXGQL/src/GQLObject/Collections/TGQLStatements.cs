/*
 * Root collection of GQL statements. ParseText and LoadFromFile pass text to TGQLParser.ParseGQL
 * to fill it. GetGQLText writes it back, choosing a ';', a single line break or a blank line
 * between statements from the types of the neighbouring statements. DoExpandInclude splices cloned
 * statements from included files in place of each include statement. DoQueryCustomFunction
 * resolves a function name by walking earlier function declarations and includes before asking the
 * base. DoOverrideGetTables folds each GET TABLE statement into the first one with the same result
 * table name and removes the rest, recursing into sub-model statement lists.
 */
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLType;
using Braletor.BRITETIX.GQL.Utils;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Collections.Strings;
using Braletor.BRITETIX.GQL.GQLObject.Fields;
using System.Collections;
using System.IO;
using System.Text;
using Braletor.Common.IO;
using System.Collections.Generic;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Comments;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.GEP.Core;


namespace Braletor.BRITETIX.GQL.GQLObject.Collections
{
    //<summary>
    // GQL唯一根节点，由N个GQL语句组成的集合类
    // </summary>
    public class TGQLStatements : TGQLObjectList
    {
        /// <summary>
        /// Map infos, offset and text are optional; GetGQLText treats a collection whose Owner is
        /// null as the root.
        /// </summary>
        public TGQLStatements(TGQLObject owner,TGQLMapInfos mapInfos = null, int offset = 0, string gqlText = "")
            :base(owner, mapInfos, offset, gqlText)
        {
        }

        internal override IGEPCustomFunction DoQueryCustomFunction(string currentDir, string funcName,
            TGQLObject childStatement)
        {

            IGEPCustomFunction result = null;

            // Statements are searched in order, and only those placed before childStatement. When
            // childStatement is null the equality check never matches, so the whole list is
            // searched.
            for (int i = 0; i < Count; i++)
            {

                if (this[i] == childStatement)
                {
                    break;
                }

                // Checked at the top of the next pass, so the first include or declaration that
                // yields a function ends the search.
                if (result != null)
                {
                    break;
                }

                TGQLType type = this[i].GQLType;

                if (type == TGQLType.gtInclude)
                {
                    result = this[i].DoQueryCustomFunction(currentDir, funcName, null);
                }
                else if (type == TGQLType.gtDeclareFunction || type == TGQLType.gtCreateFunction)
                {
                    TGQLDeclareFunctionStatement item = this[i] as TGQLDeclareFunctionStatement;
                    // Names match ignoring case; a CREATE FUNCTION statement is read as a
                    // TGQLDeclareFunctionStatement too.
                    if (item.FuncName.ToLower().Equals(funcName.ToLower()))
                    {
                        string paramTypes = string.Empty;
                        // Builds a comma list of GEP data types, one per parameter. Two parameters
                        // give ",T1,T2", and the Substring drops the leading comma; no parameters
                        // leave the list empty.
                        for (int j = 0; j < item.Params.Count; j++)
                        {
                            paramTypes = paramTypes + "," + GQLParserUtils.GQLDataTypeToGEPDataType(item.Params[j].DataType);
                        }
                        if (!string.IsNullOrEmpty(paramTypes))
                        {
                            paramTypes = paramTypes.Substring(1);
                        }
                        // The GEP function is created from the declared name, a fixed description,
                        // the parameter type list, the result type converted to a GEP type and the
                        // text of the parameter list. It is then given the engine's data type
                        // center.
                        result = TGQLParser.GEPEngine().CreateCustomFunction(funcName, "GQL自定义函数", paramTypes,
                            (int)GQLParserUtils.GQLDataTypeToGEPDataType(item.ResultDataType),
                            false, item.Params.AsString);
                        result.DataTypeCenter = TGQLParser.GEPEngine().DataTypeCenter;
                    }
                }
            }
            if (result == null)
            {
                // Only when nothing earlier declares the name does the search move to the base,
                // with this collection as the child.
                result = base.DoQueryCustomFunction(currentDir, funcName, this);
            }
            return result;
        }


        /// <summary>
        /// Each include is replaced by clones of the statements refFiles holds for the resolved
        /// file, found from baseDir and the search paths. Inserting from the last clone down at
        /// index i leaves them in file order. For an include at 2 whose file has x and y, y goes in
        /// at 2, then x at 2, which pushes the include to 4, where Remove takes it out. Other
        /// statements expand their own content.
        /// </summary>
        internal override void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
        {
            for (int i = 0; i < Count; i++)
            {
                TGQLStatement item = this[i];
                if (item.GQLType != TGQLType.gtInclude)
                {
                    item.DoExpandInclude(refFiles, baseDir);
                }
                else
                {
                    string file_name = GQLParserUtils.GetFullPathFile(baseDir, (item as TGQLIncludeStatement).FileName, refFiles.SearchPaths);
                    TGQLStatements info = refFiles.StatementsOf(file_name);
                    for (int j = info.Count - 1; j >= 0; j--)
                        Insert(i, info[j].Clone() as TGQLStatement);
                    Remove(item);
                }
            }
        }

        internal override void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
        {
            // Lets every statement add its own references to refFiles.
            foreach (TGQLObject item in list)
            {
                item.DoBuildRefFiles(refFiles, baseDir, fileName);
            }
        }

        /// <summary>
        /// 从GQL文本中解析出结果
        /// </summary>
        /// <param name="gqlText">GQL文本类型</param>
        /// <param name="mapInfos">Map信息集合</param>
        /// <param name="offset">文本在原文本中的偏移量</param>
        public override void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            base.ParseText(gqlText, mapInfos, offset);
            // The base ParseText runs first, then the parser fills this collection from the text
            // at the given offset.
            TGQLParser.ParseGQL(gqlText, this, mapInfos, offset);
        }

        /// <summary>
        /// 将一个功能语句追加到集合的尾部
        /// </summary>
        /// <param name="statement">功能语句对象</param>
        public void Add(TGQLStatement statement)
        {
            Insert(Count, statement);
        }

        /// <summary>
        /// 将一个功能语句插入到指定的位置
        /// </summary>
        /// <param name="index">插入位置</param>
        /// <param name="statement">功能语句对象</param>
        public void Insert(int index, TGQLStatement statement)
        {
            DoInsert(index, statement);
        }

        /// <summary>
        /// 将源集合的语句尾随到当前集合中，调用后，源集合中的所有语句将清空
        /// </summary>
        /// <param name="source">源集合</param>
        public void AppendFrom(TGQLStatements source)
        {
            // Statements move rather than being copied. Each gets this collection as Owner and is
            // added straight to the list, then the source is cleared so no statement stays listed
            // in both. An empty source is left untouched.
            if (source.Count > 0)
            {
                for (int i = 0; i < source.Count; i++)
                {
                    source[i].Owner = this;
                    list.Add(source[i]);
                }
                source.Clear();
            }
        }

        /// <summary>
        /// 从一个GQL文本文件中解析出GQL语句集合
        /// </summary>
        /// <param name="fileName">文本文件的名称</param>
        public void LoadFromFile(string fileName)
        {
            // GQL files are GB2312 text, read here and written by SaveToFile.
            TGQLParser.ParseGQL(File.ReadAllText(fileName, System.Text.Encoding.GetEncoding("GB2312")), this);
        }

        /// <summary>
        /// 将GQL语句集合写入GQL文本文件中
        /// </summary>
        /// <param name="fileName">文本文件的名称</param>
        public void SaveToFile(string fileName)
        {
            // Overwrites the file, writing AsString in the same GB2312 encoding that LoadFromFile
            // reads.
            StreamWriter s = new StreamWriter(fileName, false, System.Text.Encoding.GetEncoding("GB2312"));
            s.Write(AsString);
            s.Flush();
            s.Close();
        }

        /// <summary>
        /// 从Stream流中读取GQL语句
        /// </summary>
        /// <param name="stream">Stream流</param>
        public void LoadFromStream(Stream stream)
        {
            // Reads one string from the stream and assigns it to AsString. SaveToStream writes
            // AsString through the same StreamReaderWriter, so the two pair up.
            using (StreamReaderWriter sr = new StreamReaderWriter(stream, false))
            {
                AsString = sr.ReadString();
            }
        }

        /// <summary>
        /// 将GQL语句写到Stream流中
        /// </summary>
        /// <param name="stream">Stream流</param>
        public void SaveToStream(Stream stream)
        {
            using (StreamReaderWriter sr = new StreamReaderWriter(stream, false))
            {
                sr.WriteString(AsString);
            }
        }

        /// <summary>
        /// 按顺序获取某个Statement语句
        /// </summary>
        /// <param name="index">序号值</param>
        /// <returns>获取的Statement语句</returns>
        public new TGQLStatement this[int index]
        {
            get
            {
                // Returns null for an index at or past the end instead of throwing.
                if (index < list.Count)
                    return list[index] as TGQLStatement;
                return null;
            }
        }

        /// <summary>
        /// 判断指定的Statement语句是否属于复杂语句TGqlStmtComplex
        /// </summary>
        /// <param name="index">指定位置的Statement语句</param>
        /// <returns>返回true/false，true表示是复杂语句，false不是复杂语句</returns>
        private bool GetGQLText_IsComplexStatement(int index)
        {
            // An INSERT counts as complex only when it carries a SELECT part; the other listed
            // types are always complex. Complex statements get a blank line on either side in
            // GetGQLText_NewLineStr.
            if ((this[index].GQLType == TGQLType.gtInsert) && ((this[index] as TGQLInsertStatement).Select.Count > 0))
                return true;
            TGQLType type = this[index].GQLType;
            return ((type == TGQLType.gtUse) || (type == TGQLType.gtUses)
                    || (type == TGQLType.gtSelect) || (type == TGQLType.gtUpdate)
                    || (type == TGQLType.gtDelete) || (type == TGQLType.gtGetTable)
                    || (type == TGQLType.gtIf) || (type == TGQLType.gtWhile)
                    || (type == TGQLType.gtFor) || (type == TGQLType.gtExecuteSQL)
                    || (type == TGQLType.gtDeclareMacro) || (type == TGQLType.gtCreateFunction)
                    || (type == TGQLType.gtCreateProcedure) || (type == TGQLType.gtCreateTable)
                    || (type == TGQLType.gtCreateView) || (type == TGQLType.gtDeclareCursor)
                    || (type == TGQLType.gtTryExcept) || (type == TGQLType.gtCreateInsertRule)
                    || (type == TGQLType.gtCreateDeleteRule) || (type == TGQLType.gtCreateModifyRule)
                    || (type == TGQLType.gtCreateConstraintRule) || (type == TGQLType.gtDeclareSubModel)
                   );
        }

        /// <summary>
        /// 获取指定语句的类型
        /// </summary>
        /// <param name="index">指定位置的Statement语句</param>
        /// <returns>语句的类型</returns>
        private TGQLType GetGQLText_PriorGQLType(int index)
        {
            // A statement-end comment right before index belongs to the statement it trails, so it
            // is skipped and the type two places back is used. This needs index to be at least 1,
            // and at least 2 when the skip happens.
            TGQLType istmtpriortype;
            if ((this[index - 1] is TGQLCommentStatement) &&
                ((this[index - 1] as TGQLCommentStatement).IsStatementEndComment))
            {
                istmtpriortype = this[index - 2].GQLType;
            }
            else
            {
                istmtpriortype = this[index - 1].GQLType;
            }
            return istmtpriortype;
        }
        /// <summary>
        /// 获取语句间的换行方式
        /// </summary>
        /// <param name="index">指定位置的Statement语句</param>
        /// <returns>语句的换行方式</returns>
        public string GetGQLText_NewLineStr(int index)
        {
            // Builds the separator written before the statement at index, where index is 1 or
            // more. The separator is a single Environment.NewLine or a literal "\r\n\r\n" blank
            // line, with ';' in front unless the statement directly before is a comment.
            string newline = string.Empty;
            TGQLType istmtpriortype = GetGQLText_PriorGQLType(index);
            // The effective prior statement is a comment. If the item directly before is an
            // ordinary comment, the break is single. If it is a statement-end comment, the item
            // before that is a comment, and the break widens to a blank line only when that item
            // or the current statement is complex.
            if ((istmtpriortype == TGQLType.gtLineComment) || (istmtpriortype == TGQLType.gtRangeComment))
            {
                if (!((this[index - 1] as TGQLCommentStatement).IsStatementEndComment))
                    newline = System.Environment.NewLine;
                else
                {
                    if (GetGQLText_IsComplexStatement(index - 2) || GetGQLText_IsComplexStatement(index))
                    {
                        newline = "\r\n\r\n";
                    }
                    else
                    {
                        newline = System.Environment.NewLine;
                    }

                }
            }
            else
            {
                // A statement-end comment gets no break, so it stays on its statement's line, as
                // in "select ...; -- note". Any other comment starts after a blank line.
                if (this[index] is TGQLCommentStatement)
                {
                    if ((this[index] as TGQLCommentStatement).IsStatementEndComment)
                    {
                        newline = "";
                    }
                    else
                    {
                        newline = "\r\n\r\n";
                    }
                }
                else if (this[index].GQLType == TGQLType.gtInclude)
                {
                    if (GetGQLText_PriorGQLType(index) == TGQLType.gtInclude)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (GetGQLText_PriorGQLType(index) == TGQLType.gtInclude)
                {
                    if (this[index].GQLType == TGQLType.gtInclude)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (this[index].GQLType == TGQLType.gtUses)
                {
                    if (GetGQLText_PriorGQLType(index) == TGQLType.gtUses)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (GetGQLText_PriorGQLType(index) == TGQLType.gtUses)
                {
                    if (this[index].GQLType == TGQLType.gtUses)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (this[index].GQLType == TGQLType.gtDeclareParameter)
                {
                    if (GetGQLText_PriorGQLType(index) == TGQLType.gtDeclareParameter)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (GetGQLText_PriorGQLType(index) == TGQLType.gtDeclareParameter)
                {
                    if (this[index].GQLType == TGQLType.gtDeclareParameter)
                        newline = System.Environment.NewLine;
                    else
                        newline = "\r\n\r\n";
                }
                else if (GetGQLText_IsComplexStatement(index - 1) || GetGQLText_IsComplexStatement(index))
                {
                    newline = "\r\n\r\n";
                }
                else
                {
                    newline = System.Environment.NewLine;
                }
            }

            // 注释后面不要加“;”
            // 在两行行注释间加“;”会发生行注释的内容覆盖了该符号
            TGQLType temppriortype = this[index - 1].GQLType;
            if ((temppriortype != TGQLType.gtLineComment) && (temppriortype != TGQLType.gtRangeComment))
            {
                newline = ';' + newline;
            }
            return newline;
        }

        /// <summary>
        /// 将GQL语句集合转换为字符串形式
        /// </summary>
        /// <param name="indentSpace">每行语句前的空格数</param>
        /// <returns>语句形成的字符串</returns>
        public override string GetGQLText(int indentSpace = 0)
        {
            // The first statement is written bare, and each later one follows its separator from
            // GetGQLText_NewLineStr. Statement-end comments use their own IndentSpace instead of
            // indentSpace.
            StringBuilder text = new StringBuilder();
            text.Append("");
            if (Count > 0)
            {
                text = text.Append(this[0].GetGQLText(indentSpace));
                for (int i = 1; i < Count; i++)
                {
                    if ((this[i] is TGQLCommentStatement) && (this[i] as TGQLCommentStatement).IsStatementEndComment)
                    {
                        text = text.Append(GetGQLText_NewLineStr(i) + this[i].GetGQLText((this[i] as TGQLCommentStatement).IndentSpace));
                    }
                    else
                    {
                        text = text.Append(GetGQLText_NewLineStr(i) + this[i].GetGQLText(indentSpace));
                    }
                }
                TGQLType temppriortype = this[Count - 1].GQLType;
                // A closing ';' follows the last statement unless that statement is a comment. It
                // is always added at the root (no Owner), only when there is more than one
                // statement inside a TGQLIfThenBlock, never inside a TGQLDeclareMacroStatement,
                // and always for any other owner.
                if ((temppriortype != TGQLType.gtLineComment) && (temppriortype != TGQLType.gtRangeComment))
                {
                    if (Owner == null)
                    {
                        text = text.Append(';');
                    }
                    else if (Owner is TGQLIfThenBlock)
                    {
                        if (Count > 1)
                            text = text.Append(';');
                    }
                    else if (!(Owner is TGQLDeclareMacroStatement))
                    {
                        text = text.Append(';');
                    }
                }
            }
            return text.ToString();
        }

        #region    GetTables

        /// <summary>
        /// Adds, in source order, each source string the target lacks; strings already present are
        /// left alone.
        /// </summary>
        private void DoOverrideGetTables_DoOverrideGQLStrings(TGQLStrings fromStrings, TGQLStrings toStrings)
        {
            for (int i = 0; i < fromStrings.Count; i++)
                if (toStrings.IndexOf(fromStrings[i]) == -1)
                    toStrings.Add(fromStrings[i]);
        }

        private void DoOverrideGetTables_DoOverrideOrderBys(TGQLOrderBys from, TGQLOrderBys to)
        {
            for (int i = 0; i < from.Count; i++)
            {
                string key = from[i].Expression;
                // An order-by item is copied only when the target has no item with the same
                // expression, as the string lists above are merged.
                if (to.IndexOf(key) == -1)
                    to.Items.Add(from.Items[i].Clone() as TGQLOrderBy);
            }
        }

        /// <summary>
        /// Keys already in the target are replaced, through the string indexer setter, by the
        /// source's item object itself. Other keys are added as new items holding the source value.
        /// </summary>
        private void DoOverrideGetTables_DoOverrideKeyValueItems(TGQLKeyValueItems fromKeyValueItems, TGQLKeyValueItems toKeyValueItems)
        {
            for (int i = 0; i < fromKeyValueItems.Count; i++)
            {
                TGQLKeyValueItem item = fromKeyValueItems[i];
                string key = item.Key;
                if (toKeyValueItems.Find(key) != null)
                    toKeyValueItems[key] = fromKeyValueItems[key];
                else
                    toKeyValueItems.Add(key, fromKeyValueItems[i].Value);
            }
        }

        /// <summary>
        /// Merges one GET TABLE statement into another with the same result name. When their source
        /// table names differ, ignoring case, the target simply takes a full Assign of the source.
        /// Otherwise lists are merged entry by entry and fields are added or updated by name. Where
        /// is replaced outright, and IntersectionFilter can only be turned on here, never off.
        /// </summary>
        private void DoOverrideGetTables_DoOverrideGetTableInfo(TGQLGetTableStatement fromTableInfo, TGQLGetTableStatement toTableInfo)
        {
            if (!fromTableInfo.FromTableName.ToLower().Equals(toTableInfo.FromTableName.ToLower()))
            {
                // 出现表名不一致的情况，一般不应发生
                // 将被覆盖的对象重新赋值，避免覆盖。
                toTableInfo.Assign(fromTableInfo);
                return;
            }

            // 表属性定义覆盖
            DoOverrideGetTables_DoOverrideKeyValueItems(fromTableInfo.TablePropDefs, toTableInfo.TablePropDefs);
            // 通过主表信息过滤覆盖
            DoOverrideGetTables_DoOverrideGQLStrings(fromTableInfo.FilterByMasterFields, toTableInfo.FilterByMasterFields);
            // 过滤主表字段覆盖
            DoOverrideGetTables_DoOverrideGQLStrings(fromTableInfo.FilterMasterFields, toTableInfo.FilterMasterFields);
            // 排序字段覆盖
            DoOverrideGetTables_DoOverrideOrderBys(fromTableInfo.OrderBy, toTableInfo.OrderBy);
            // 字段覆盖
            for (int i = 0; i < fromTableInfo.Fields.Count; i++)
            {
                string FieldName = fromTableInfo.Fields[i].FieldName;
                // A field missing from the target is created under the target's Fields and
                // assigned from the source. An existing field gets the source expression and
                // merged field properties, and keeps its other settings.
                int index = toTableInfo.Fields.IndexOf(FieldName);
                if (index == -1)
                {
                    TGQLGetTableField field = new TGQLGetTableField(toTableInfo.Fields, FieldName, fromTableInfo.Fields[i].Expression);
                    field.Assign(fromTableInfo.Fields[i]);
                    toTableInfo.Fields.Items.Add(field);
                }
                else
                {
                    TGQLGetTableField field = toTableInfo.Fields[index];
                    field.ExprStatement.Assign(fromTableInfo.Fields[i].ExprStatement);
                    DoOverrideGetTables_DoOverrideKeyValueItems(fromTableInfo.Fields[i].FieldPropDefs, field.FieldPropDefs);
                }
            }
            // 数据过滤改为覆盖方式
            toTableInfo.Where.Assign(fromTableInfo.Where);
            // 如果在需要覆盖中把Get语句的可交性设为True,则覆盖之后的语句均为True,直到后面语句为False
            if (fromTableInfo.IntersectionFilter)
            {
                toTableInfo.IntersectionFilter = true;
            }
        }

        /// <summary>
        /// list[0] is the first statement with this result name. The later ones are applied to it
        /// in order, so later ones win where they overwrite, and then they are removed from this
        /// collection.
        /// </summary>
        private void DoOverrideGetTables_OverrideGetTableInfo(ArrayList list)
        {
            if (list.Count > 1)
            {
                for (int i = 1; i < list.Count; i++)
                    DoOverrideGetTables_DoOverrideGetTableInfo(list[i] as TGQLGetTableStatement, list[0] as TGQLGetTableStatement);
                for (int i = 1; i < list.Count; i++)
                    Remove(list[i] as TGQLGetTableStatement);
            }
            list = null;
        }

        /// <summary>
        /// Groups each GET TABLE statement by its result table name in upper case, so "Orders" and
        /// "ORDERS" share a group, and recurses into each sub-model's statements. Merging and
        /// removal happen only after the scan, so the removals cannot shift the indexes the loop is
        /// using. Example: statements for T, t and U merge the second into the first and leave U
        /// alone.
        /// </summary>
        internal void DoOverrideGetTables()
        {
            Dictionary<string, ArrayList> lists = new Dictionary<string, ArrayList>();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].GQLType == TGQLType.gtDeclareSubModel)
                {
                    (this[i] as TGQLDeclareSubModelStatement).ExecuteStatements.DoOverrideGetTables();
                }
                else if (this[i].GQLType == TGQLType.gtGetTable)
                {
                    string key = (this[i] as TGQLGetTableStatement).ResultTableName.ToUpper();
                    if (lists.ContainsKey(key))
                    {
                        lists[key].Add(this[i]);
                    }
                    else
                    {
                        ArrayList list = new ArrayList();
                        list.Add(this[i]);
                        lists.Add(key, list);
                    }
                }
            }
            foreach (KeyValuePair<string, ArrayList> item in lists)
            {
                DoOverrideGetTables_OverrideGetTableInfo(item.Value);
            }
        }
        #endregion
    }

}
