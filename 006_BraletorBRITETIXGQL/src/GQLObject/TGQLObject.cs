/*
 * Defines an abstract base for GQL statement objects that are linked into a chain through their
 * owner references. Symbol, macro-parameter and custom-function lookups first ask the object
 * itself and then walk up that chain until some level answers or marks the token as handled.
 * Parsing, text output, copying and the Do hooks are virtual; the base versions do little or
 * nothing, and GetGQLText throws. When a TGQLMapInfos is passed in, it records source offsets for
 * each object and is shared by every object built with it. Clone rebuilds an object by reflection
 * through the four-argument constructor and then copies state with Assign.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.GQLException;
using System.Reflection;
using Braletor.BRITETIX.Graph;

namespace Braletor.BRITETIX.GQL.GQLObject
{
    public abstract class TGQLObject : IGEPQueryFunctionEvent
    {
        #region Variables
        private string _name;
        private TGQLObject _owner;
        #endregion

        /// <summary>
        /// Initialize runs before ParseText, so the map entry and any setup done by a derived
        /// Initialize exist before parsing starts. Text is parsed only when it is non-empty, which
        /// is how Clone builds an empty object.
        /// </summary>
        public TGQLObject(TGQLObject owner, TGQLMapInfos mapInfos, int offset = 0, string gqlText = "")
        {
            _owner = owner as TGQLObject;
            Initialize(mapInfos);
            if (!string.IsNullOrEmpty(gqlText)) ParseText(gqlText, mapInfos, offset);
        }

        ~TGQLObject()
        {
        }

        #region Properties
        public string Name
        {
            set
            {
                // Null or empty values are kept as they are, so Name can still be null.
                _name = Trim(value);
            }
            get
            {
                return _name;
            }
        }

        public TGQLObject Owner
        {
            set
            {
                _owner = value;
            }
            get
            {
                return _owner;
            }
        }

        /// <summary>
        /// 当前对象的GQL文本。
        /// </summary>
        public string AsString
        {
            set
            {
                // Setting this reparses with no map infos and offset 0, so no source positions are
                // recorded.
                ParseText(value, null, 0);
            }
            get
            {
                // Reading this calls GetGQLText with zero indent, which throws unless a derived
                // class overrides it.
                return GetGQLText();
            }
        }

        #endregion

        #region Methods
        protected virtual void Initialize(TGQLMapInfos mapInfos)
        {
            if (mapInfos != null) mapInfos.Add(this);
        }

        /// <summary>
        /// 此方法可返回具有中间属性语句的字符串，属性语句格式可以为关键字或者带多个子属性的复杂结构。
        /// </summary>
        /// <param name="indentSpace">缩进距离。</param>
        /// <returns>GQL文本。</returns>
        public virtual string GetGQLText(int indentSpace = 0)
        {
            var text = string.Format("派生 TGQLObject 的类必须覆盖 GetGQLText 方法");
            // The base implementation always throws.
            throw new NotSupportedException(text);
        }

        /// <summary>
        /// 解析描述当前对象属性值的语句。
        /// </summary>
        /// <param name="gqlText">待解析的GQL文本。</param>
        /// <param name="mapInfos">指定是否记录实体对象的坐标位置信息。</param>
        /// <param name="offset">当前解析内容在当原语句中的偏移值。</param>
        /// <remarks>语法错误引发异常。</remarks>
        public virtual void ParseText(string gqlText, TGQLMapInfos mapInfos, int offset)
        {
            try
            {

                // Clear runs first, so reparsing replaces earlier state instead of merging with
                // it.
                Clear();

                // The recorded start offset is the given offset plus GEPUtils.LeftSpace of the
                // text, under an empty property name.
                SetOffset(mapInfos, "", offset + GEPUtils.LeftSpace(gqlText));                //指示当前实体对象位置。
            }
            catch
            {
                // Any failure in the steps above is rethrown as an EGQLException with the text and
                // code 1, and the original exception is not attached.
                throw new EGQLException($"Parse GQL \"{gqlText}\" fail.", 1);
            }
        }

        /// <summary>
        ///  清除当前对象的属性数据。
        /// </summary>
        public virtual void Clear() { }

        /// <summary>
        /// Returns 0 both when no map is given and when this object has no entry, so 0 also means
        /// "unknown".
        /// </summary>
        public int GetOffset(TGQLMapInfos mapInfos, string propName = "")
        {
            if (mapInfos == null) return 0;

            var mapInfo = mapInfos.Find(this);

            if (mapInfo == null) return 0;

            return mapInfo.GetOffset(propName);
        }

        public void SetOffset(TGQLMapInfos mapInfos, string propName, int value)
        {
            if (mapInfos == null) return;

            var mapInfo = mapInfos.Find(this);
            // The entry is created on first use, so SetOffset works even if Initialize was not
            // given this map.
            if (mapInfo == null) mapInfo = mapInfos.Add(this);

            mapInfo.SetOffset(propName, value);
        }

        /// <summary>
        /// 使用指定的对象为当前对象属性赋值。
        /// </summary>
        /// <param name="source">赋值对象。</param>
        public virtual void Assign(TGQLObject source)
        {
            // The base copies nothing from source; it only clears this object.
            Clear();
        }

        public virtual void CheckSyntax(string currentDir, TGQLModelScriptsInfo modelScriptsInfo, TGQLMapInfos mapInfos)
        {
        }

        public TGQLObject Clone()
        {
            Type objType;
            Assembly objTypeAssembly;
            TGQLObject newObj;

            objType = this.GetType();
            objTypeAssembly = Assembly.GetAssembly(objType);

            // Creates an instance of the same runtime type with a null owner, a null map, offset 0
            // and empty text, so the clone is detached from any owner chain and starts empty.
            newObj = objTypeAssembly.CreateInstance(objType.FullName, true, BindingFlags.Default, null, new object[] { null, null, 0, "" }, null, null) as TGQLObject;

            // Assign supplies all copied state, so a derived class that does not override it
            // produces a cleared clone.
            newObj.Assign(this);

            return newObj;
        }

        public bool IsSymbol(string token)
        {
            // Only tokens starting with "@" can be symbols.
            if (string.IsNullOrEmpty(token) || !token.StartsWith("@")) return false;

            bool result, handled;

            result = DoCheckIsSymbol(token, out handled);

            // A level can stop the search with a definite false by setting handled.
            if (result || handled)
                return result;

            for (var root = _owner; root != null; root = root._owner)
            {
                result = root.DoCheckIsSymbol(token, out handled);
                if (result || handled)
                    return result;
            }

            // If no level handles the token, the result is false.
            return result;
        }

        public void OnQueryCustomFunction(string funcName, object info, out IGEPCustomFunction func)
        {
            // When funcInfo is null, lookup goes straight up the owner chain with an empty current
            // directory.
            if (funcInfo == null)
            {
                func = this.DoQueryCustomFunction("", funcName, this);
            }
            else
            {
                func = null;
                if (funcInfo.ModelScriptsInfo != null)
                {
                    // Functions from the model scripts take priority over owner-chain lookups.
                    func = funcInfo.ModelScriptsInfo.Funcs.Find(funcName);
                }
                if (func == null)
                {
                    func = this.DoQueryCustomFunction(funcInfo.CurrentDir, funcName, this);
                }
            }
        }
        #endregion

        #region Internal Methods
        internal virtual TGQLFuncParam DoQueryMacroParam(string token, out bool handled)
        {
            handled = false;
            return null;
        }

        internal virtual bool HasRefMacro()
        {
            return false;
        }


        /// <summary>
        /// 展开include内容（主要针对主语句块）
        /// </summary>
        /// <param name="refFiles"></param>
        /// <param name="baseDir"></param>
        internal virtual void DoExpandInclude(TGQLRefFiles refFiles, string baseDir)
        {
        }


        /// <summary>
        /// 生成引用文件集合
        /// </summary>
        /// <param name="refFiles"></param>
        /// <param name="baseDir"></param>
        /// <param name="fileName"></param>
        internal virtual void DoBuildRefFiles(TGQLRefFiles refFiles, string baseDir, string fileName)
        {
        }

        internal virtual void DoQueryRefCustomFuncs(Hashtable funcNames)
        {
        }

        internal virtual bool DoCheckIsSymbol(string token, out bool handled)
        {
            handled = false;
            return false;
        }

        internal virtual IGEPCustomFunction DoQueryCustomFunction(string currentDir, string funcName, TGQLObject childStatement)
        {
            // Each level passes itself as childStatement, so an overriding owner can see which
            // direct child asked; the root returns null.
            if (_owner != null)
                return _owner.DoQueryCustomFunction(currentDir, funcName, this);
            else
                return null;
        }

        internal virtual void DoQueryRefVars(ArrayList varCodes)
        { }

        internal virtual void DoTransConsts(Hashtable globalConstHash, Hashtable localConstHash)
        {
        }

        internal virtual void DoTransParams(Hashtable paramHash)
        {

        }

        public void TransParameters(Hashtable paramHash)
        {
            // Public entry point for DoTransParams, which does nothing in the base class.
            DoTransParams(paramHash);
        }
        #endregion

        #region Protected Methods
        protected string Trim(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            return value.Trim();
        }
        #endregion

        #region Protected Properties
        /// <summary>
        /// Not set in this class; when it is null, OnQueryCustomFunction skips model-script lookup.
        /// </summary>
        protected TGQLQueryCustomFunctionInfo funcInfo;
        #endregion

        public IList<string> QueryRefVars()
        {
            IList<string> result = new List<string>();
            ArrayList varCodes = new ArrayList();
            DoQueryRefVars(varCodes);
            foreach (var varCode in varCodes)
            {
                // Entries that are not strings are added as null.
                result.Add(varCode as string);
            }
            return result;
        }

        public void OnQueryFunction(string AFuncName, object AInfo, out IGEPCustomFunction AFunc)
        {
            // Forwards to OnQueryCustomFunction unchanged.
            this.OnQueryCustomFunction(AFuncName, AInfo, out AFunc);
        }

        public TGQLFuncParam QueryMacroParam(string token)
        {
            // This is the reverse of the IsSymbol rule: macro parameters are only plain tokens,
            // and tokens starting with "@" are rejected.
            if (string.IsNullOrEmpty(token) || token.StartsWith("@")) 
                return null;

            bool handled;
            TGQLFuncParam result;

            result = this.DoQueryMacroParam(token, out handled);

            if (result != null || handled)
                return result;

            // Walks the owner chain just as IsSymbol does, and the first non-null result or
            // handled flag wins.
            for (var root = _owner; root != null; root = root._owner)
            {
                result = root.DoQueryMacroParam(token, out handled);
                if (result != null || handled)
                    return result;
            }

            return result;
        }

    }

}
