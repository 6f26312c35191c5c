/*
 * Base for statements that carry one table name, held trimmed in TableName. CheckSyntax validates
 * that name at the offset stored under "TableName". DoQueryRefCustomFuncs and DoQueryRefVars
 * report a name that looks like a function call or an @ variable to the callers' collections.
 */
using System;
using System.Linq;
using System.Collections;
using Braletor.BRITETIX.GQL.GQLException;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL.GQLObject.Statements.Table
{
    // TableName 三种情况：tableName（表名：可带数据库），@varName或@bizModelName，表名和勾勾是可以多个的，数据库标识和字段名之间用“.”分割
    /// <summary>
    /// 含表名[TableName]的语句
    /// </summary>
    public class TGQLTableStatement : TGQLStatement
    {
        private string _tableName = string.Empty;

        // TableName 三种情况：tableName（表名：可带数据库），@varName或@bizModelName，表名和勾勾是可以多个的，数据库标识和字段名之间用“.”分割
        public string TableName
        {
            get
            {
                return _tableName;
            }
            set
            {
                _tableName = value.Trim();
            }
        }

        public TGQLTableStatement(TGQLObject owner, TGQLMapInfos mapInfos, int offset, string gqlText)
            : base(owner, mapInfos, offset, gqlText)
        {
        }

        public override void Assign(TGQLObject source)
        {
            base.Assign(source);

            // The raw field is copied directly, so the value is not trimmed a second time.
            _tableName = (source as TGQLTableStatement)._tableName;
        }

        public override void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
            base.CheckSyntax(currentDir, modelScriptsInfo, mapInfos);

            GQLParserUtils.CheckTableName(_tableName, GetOffset(mapInfos, "TableName"), true, true, false, false);
        }

        public override void Clear()
        {
            base.Clear();

            TableName = "";
        }

        internal override void DoQueryRefCustomFuncs(System.Collections.Hashtable funcNames)
        {
            base.DoQueryRefCustomFuncs(funcNames);

            // Empty names and names starting with '@' or '$' are skipped before the first
            // character is read.
            if ((_tableName != "") && (TableName[0] != '@') && (TableName[0] != '$'))
            {
                //判断是否是函数，如果是则需要将函数收集起来
                string funcName;
                int pos = _tableName.IndexOf('(');
                // A '(' after the first character makes the text before it, trimmed, a function
                // name: "MyFunc (1, 2)" records "MyFunc". The Contains check keeps a repeated name
                // from reaching Hashtable.Add, which throws on a duplicate key.
                if (pos > 0)
                {
                    funcName = _tableName.Substring(0, pos).Trim();
                    if (!funcNames.Contains(funcName))
                        funcNames.Add(funcName, null);
                }
            }
        }

        internal override void DoQueryRefVars(ArrayList varCodes)
        {
            base.DoQueryRefVars(varCodes);

            // A name starting with '@' is added whole; the ArrayList is not checked, so a caller
            // may receive repeats.
            if ((_tableName != "") && (TableName[0] == '@'))
            {
                varCodes.Add(_tableName);
            }
        }
    }
}
