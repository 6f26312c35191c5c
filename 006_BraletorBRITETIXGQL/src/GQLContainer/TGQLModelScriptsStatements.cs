/*
 * Keeps named GQL statements of one kind (constants, functions, indexes, macros, procedures,
 * sub-models or views), with each subclass supplying how a name is read from its statement type
 * and the caption used in errors. Add clones a statement and stores the clone both in a hashtable
 * keyed by name, for lookup, and in a list, for declaration order. Add and Clear keep the two in
 * step. Lookups go through DoFind, which each subclass's typed Find wraps. The list drives text
 * output and the name lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.BRITETIX.GQL.GQLObject;
using Braletor.BRITETIX.GQL.GQLObject.Statements;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Functions;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Procedure;
using Braletor.BRITETIX.GQL.GQLObject.Statements.Table;
using Braletor.BRITETIX.GQL.GQLObject.Statements.View;
using Braletor.GEP.Core;

using Braletor.Common;

namespace Braletor.BRITETIX.GQL.GQLContainer
{
    /// <summary>
    ///     对象集合
    /// </summary>
    public abstract class TGQLModelScriptsStatements
    {
        /// <summary>
        /// Name-to-statement index built as a BraletorHashtable, so key matching follows that
        /// table's comparer; Hash exposes this same instance, and anything added through it does
        /// not reach _list.
        /// </summary>
        private Hashtable _hash;
        /// <summary>
        /// Holds the same cloned objects as _hash, in insertion order; GetGQLText, GetNames and
        /// GetStatements read only from this list.
        /// </summary>
        private List<TGQLObject> _list;

        public Hashtable Hash
        {
            get { return _hash; }
        }

        /// <summary>
        ///     分解该对象
        /// </summary>
        /// <param name="statement"></param>
        /// <param name="mapInfos"></param>
        public void Add(TGQLStatement statement, TGQLMapInfos mapInfos)
        {
            // Names are unique. How a duplicate is detected depends on the comparer of the
            // BraletorHashtable.
            string name = StatementName(statement);
            // The subclass caption goes before the bracketed name in the duplicate-definition
            // message, and nothing is stored when this throws.
            if (_hash.ContainsKey(name))
                throw new Exception(String.Format(StatementCaption() + "[{0}]重复定义", name));

            // The hash and the list hold what Clone returns rather than the statement passed in,
            // so FindStatement hands back that object.
            TGQLObject obj = statement.Clone();
            _hash.Add(name, obj);
            _list.Add(obj);
        }

        /// <summary>
        ///     清空
        /// </summary>
        public void Clear()
        {
            // The null checks let the finalizer call this even when a field is already null; after
            // Clear both containers stay usable for new Adds.
            if (_hash != null) _hash.Clear();
            if (_list != null) _list.Clear();
        }

        #region 抽象方法

        /// <summary>
        ///     命名对象的类型说明
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        protected abstract string StatementName(TGQLStatement statement);

        /// <summary>
        ///     命名类型名称
        /// </summary>
        /// <returns></returns>
        protected abstract string StatementCaption();

        #endregion

        #region Constructor and Destructor

        public TGQLModelScriptsStatements()
        {
            // Both containers are created here, so each instance starts empty and Add can run at
            // once.
            _hash = new BraletorHashtable();
            _list = new List<TGQLObject>();
        }

        /// <summary>
        /// Finalizer: empties both containers and drops the references when the object is
        /// collected.
        /// </summary>
        ~TGQLModelScriptsStatements()
        {
            Clear();
            _list = null;
            _hash = null;
        }

        #endregion

        #region 方法

        protected TGQLStatement DoFind(string name)
        {
            TGQLStatement result = null;
            // A missing name gives null, and so does a stored object that is not a TGQLStatement,
            // through the as cast; the typed Find methods narrow the result once more with as.
            if (_hash.ContainsKey(name))
                result = _hash[name] as TGQLStatement;
            return result;
        }

        public void FillNames(Hashtable namesHash)
        {
            // Merges this collection's names into the caller's table with null values and skips
            // names already there, so several collections can fill one table without a
            // duplicate-key exception; whether two names count as the same follows namesHash's
            // comparer.
            foreach (string name in _hash.Keys)
                if (!namesHash.ContainsKey(name))
                    namesHash.Add(name, null);
        }

        /// <summary>
        /// 返回模型中指定的语句对象 一般不用，供特殊情况下使用
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public TGQLStatement FindStatement(string name)
        {
            return DoFind(name);
        }

        /// <param name="indentSpace"></param>
        /// <returns></returns>
        public string GetGQLText(int indentSpace)
        {
            string result = "";
            // Joins the statements' text with a semicolon and a blank line: statements with text A
            // and B give "A;\r\n\r\nB;" before the final semicolon is cut.
            for (int i = 0; i < _list.Count; i++)
            {
                if (result == "")
                {
                    result = (_list[i] as TGQLStatement).GetGQLText(indentSpace) + ";";
                }
                else
                {
                    result = result + "\r\n\r\n" + (_list[i] as TGQLStatement).GetGQLText(indentSpace) + ";";
                }
            }

            // Removes only the last semicolon, so the example ends as "A;\r\n\r\nB"; an empty list
            // returns an empty string.
            if (result != "")
            {
                result = result.Substring(0, result.Length - 1);
            }

            return result;
        }

        /// <summary>
        /// 获得所有语句的名称清单
        /// </summary>
        /// <returns></returns>
        public List<string> GetNames()
        {
            List<string> result = new List<string>();
            // Names come from StatementName over the list, so they follow insertion order rather
            // than the hash's order.
            for (int i = 0; i < _list.Count; i++)
            {
                result.Add(StatementName(_list[i] as TGQLStatement));
            }

            return result;
        }

        /// <summary>
        /// 获得所有语句的名称清单
        /// </summary>
        /// <returns></returns>
        public List<string> GetStatements()
        {
            // Builds exactly the same list of names as GetNames, not statement text.
            List<string> result = new List<string>();
            for (int i = 0; i < _list.Count; i++)
            {
                result.Add(StatementName(_list[i] as TGQLStatement));
            }

            return result;
        }

        #endregion
    }

    public class TGQLModelConsts : TGQLModelScriptsStatements
    {
        #region 方法

        public TGQLDefineConstStatement Find(string constCode)
        {
            return DoFind(constCode) as TGQLDefineConstStatement;
        }

        protected override string StatementCaption()
        {
            return "常量";
        }

        /// <summary>
        /// Add and the name lists rely on this; a statement of another type makes the as cast null,
        /// and reading ConstCode then throws NullReferenceException.
        /// </summary>
        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLDefineConstStatement).ConstCode;
        }

        #endregion
    }

    public class TGQLModelFunctions : TGQLModelScriptsStatements
    {
       #region 主要方法
        public IGEPFunction Find(string functionName)
        {
            TGQLDeclareFunctionStatement func;
            func = DoFind(functionName) as TGQLDeclareFunctionStatement;
            // Returns null when no function of that name is stored; otherwise returns whatever
            // CreateGEPFunc builds, calling it again on every lookup.
            if (func == null)
                return null;
            else
                return func.CreateGEPFunc();
        }

        protected override string StatementCaption()
        {
            return "函数";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLDeclareFunctionStatement).FuncName;
        }
        #endregion
    }

    /// <summary>
    ///     需要检查索引的相关信息
    /// </summary>
    public class TGQLModelIndexes : TGQLModelScriptsStatements
    {
        public TGQLCreateIndexStatement Find(string indexName)
        {
            return DoFind(indexName) as TGQLCreateIndexStatement;
        }

        protected override string StatementCaption()
        {
            return "索引";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLCreateIndexStatement).IndexName;
        }
    }


    public class TGQLModelMacros : TGQLModelScriptsStatements
    {
        public TGQLDeclareMacroStatement Find(string macroCode)
        {
            return DoFind(macroCode) as TGQLDeclareMacroStatement;
        }

        protected override string StatementCaption()
        {
            return "宏";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLDeclareMacroStatement).MacroCode;
        }
    }

    /// <summary>
    ///     存储过程
    /// </summary>
    public class TGQLModelProcedures : TGQLModelScriptsStatements
    {
        #region 主要方法
        public IGEPFunction Find(string procedureName)
        {
            TGQLDeclareProcedureStatement func;
            func = DoFind(procedureName) as TGQLDeclareProcedureStatement;
            // Same pattern as the function Find: null for an unknown name, otherwise the result of
            // CreateGEPFunc on each call.
            if (func == null)
                return null;
            else
                return func.CreateGEPFunc();
        }

        protected override string StatementCaption()
        {
            return "存储过程";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLDeclareProcedureStatement).ProcedureName;
        }
        #endregion
    }

    /// <summary>
    ///     模型中SubModel
    /// </summary>
    public class TGQLModelSubModels : TGQLModelScriptsStatements
    {
        public TGQLDeclareSubModelStatement Find(string subModelName)
        {
            return DoFind(subModelName) as TGQLDeclareSubModelStatement;
        }

        protected override string StatementCaption()
        {
            return "子模型";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLDeclareSubModelStatement).SubModelName;
        }
    }

    /// <summary>
    ///     模型中的View
    /// </summary>
    public class TGQLModelViews : TGQLModelScriptsStatements
    {
        public TGQLCreateViewStatement Find(string viewName)
        {
            return DoFind(viewName) as TGQLCreateViewStatement;
        }

        protected override string StatementCaption()
        {
            return "视图";
        }

        protected override string StatementName(TGQLStatement statement)
        {
            return (statement as TGQLCreateViewStatement).ViewName;
        }
    }
}
