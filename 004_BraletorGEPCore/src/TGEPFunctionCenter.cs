/*
 * Keeps functions and operators in a table keyed by name, compared case-insensitively under the
 * current culture, where each name holds a list of overloads with the newest first. The
 * constructor registers one new instance from every factory in TGEPFunctionFactoryCenter. Every
 * lookup goes through FindByName, which falls back to the FindExtend handlers for names not in the
 * table. The Find overloads filter by function type, result type or class name. The operator and
 * function searches choose by parameter match and prefer exact matches over assignable ones.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 函数中心
    /// </summary>
    public class TGEPFunctionCenter : IGEPFunctionCenter
    {
        private FindFunctionByNameExtend FFindExtend;
        private IGEPDataTypeCenter FDataTypeCenter;
        private Dictionary<string, List<IGEPCustomFunction>> FFuncTable;
        private bool FAnsiNulls;
        private TGEPSimplifyOps FSimplifyOps;

        public event FindFunctionByNameExtend FindExtend
        {
            add
            {
                // Combines with the current handler list and publishes only if no other thread
                // replaced it meanwhile. Otherwise the loop retries with the value CompareExchange
                // returned.
                FindFunctionByNameExtend End = FFindExtend;
                FindFunctionByNameExtend Temp;
                do
                {
                    Temp = End;
                    FindFunctionByNameExtend Combined = (FindFunctionByNameExtend)Delegate.Combine(Temp, value);
                    End = System.Threading.Interlocked.CompareExchange(ref FFindExtend, Combined, Temp);
                }
                while (!ReferenceEquals(End, Temp));
            }
            remove
            {
                FindFunctionByNameExtend End = FFindExtend;
                FindFunctionByNameExtend Temp;
                do
                {
                    Temp = End;
                    // Uses the same retry loop as add, removing the handler instead.
                    FindFunctionByNameExtend Removed = (FindFunctionByNameExtend)Delegate.Remove(Temp, value);
                    End = System.Threading.Interlocked.CompareExchange(ref FFindExtend, Removed, Temp);
                }
                while (!ReferenceEquals(End, Temp));
            }
        }


        /// <summary>
        /// NULL相关的特殊NULL处理方式
        /// </summary>
        public bool AnsiNulls
        {
            get { return FAnsiNulls; }
            set { FAnsiNulls = value; }
        }

        public TGEPSimplifyOps SimplifyOps
        {
            get
            {
                // Created on first access with this center and reused afterwards.
                if (FSimplifyOps == null)
                {
                    FSimplifyOps = new TGEPSimplifyOps(this);
                }
                return FSimplifyOps;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="ADataTypeCenter"></param>
        public TGEPFunctionCenter(IGEPDataTypeCenter ADataTypeCenter)
        {
            FDataTypeCenter = ADataTypeCenter;
            // Because keys ignore case, "ABS" and "abs" share one overload list.
            FFuncTable = new Dictionary<string, List<IGEPCustomFunction>>(StringComparer.CurrentCultureIgnoreCase);
            for (int i = 0; i < TGEPFunctionFactoryCenter.FList.Count; i++)
            {
                // Reading FList runs TGEPFunctionFactoryCenter's static constructor first, which
                // fills the list. Each center creates its own instances, and factories added later
                // reach only centers built afterwards.
                Register(TGEPFunctionFactoryCenter.FList[i].Create());
            }
            FAnsiNulls = false;
        }
        /// <summary>
        /// 函数中心按照参数不同设计了附加搜索函数
        /// </summary>
        /// <param name="FuncName"></param>
        /// <returns></returns>
        private List<IGEPCustomFunction> FindByName(string FuncName)
        {
            if (FFuncTable.ContainsKey(FuncName))
            {
                // Returns the stored list itself, the same list Register inserts into.
                return FFuncTable[FuncName];
            }

            List<IGEPCustomFunction> ForeignFuncDefs = null;
            if (FFindExtend != null)
            {
                // Names supplied by handlers are not added to the table, so the handlers run on
                // every lookup of such a name. With several subscribers, only the last handler's
                // result is kept.
                ForeignFuncDefs = FFindExtend(FuncName);
            }
            //如果没有注册入对应函数，那么返回一个空表
            if (ForeignFuncDefs == null)
            {
                // An unknown name yields an empty list, so callers can iterate without checking
                // for null.
                return new List<IGEPCustomFunction>();
            }
            return ForeignFuncDefs;
        }
        /// <summary>
        /// 按照函数名与函数类型查找
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <param name="ATypeSet"></param>
        /// <param name="AResultDataType"></param>
        /// <returns></returns>
        public IGEPCustomFunction Find(string AFuncName, TGEPFuncType ATypeSet, byte AResultDataType=0)
        {
            IGEPCustomFunction Result = null;
            List<IGEPCustomFunction> List = null;
            List=FindByName(AFuncName);
            foreach (IGEPCustomFunction Temp in List)
            {
                // A function qualifies when every bit of its FuncType is also set in ATypeSet, and
                // a result type of 0 accepts any result. The first qualifying overload, which is
                // the newest, is returned, and null means none qualified.
                if ((ATypeSet & Temp.FuncType) == Temp.FuncType)
                {
                    if (AResultDataType == 0 || Temp.ResultDataType == AResultDataType)
                    { return Temp; }
                }
            }
            return Result;
        }
        /// <summary>
        /// 按照函数名与函数类型查找
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <param name="ATypeSet"></param>
        /// <param name="AResultDataType"></param>
        /// <returns></returns>
        public IGEPCustomFunction Find(string AFuncName, TGEPFuncType[] ATypeSet, byte AResultDataType=0)
        {
            // A null or empty set falls back to ftNone. Otherwise all the types are OR-ed into one
            // set.
            if ((ATypeSet == null) || (ATypeSet.Length <= 0))
            {
                return Find(AFuncName, TGEPFuncType.ftNone, AResultDataType);
            }
            TGEPFuncType TypeSet = ATypeSet[0];
            for (int i = 1; i < ATypeSet.Length; i++)
            {
                TypeSet |= ATypeSet[i];
            }
            return Find(AFuncName, TypeSet, AResultDataType);
        }
        /// <summary>
        /// 按照名称及类名查找
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <param name="AClassName"></param>
        /// <returns></returns>
        public IGEPCustomFunction Find(string AFuncName, string AClassName)
        {
            List<IGEPCustomFunction> List = null;
            List = FindByName(AFuncName);
            IGEPCustomFunction Result = null;
            foreach (IGEPCustomFunction Temp in List)
            {
                // Compares the runtime class name, without its namespace and case-sensitively, and
                // returns the first overload that matches.
                if (Temp.GetType().Name.Equals(AClassName))
                {
                    return Temp;
                }
            }
            return Result;
        }
        /// <summary>
        /// 查找合适的左右一元操作符
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <param name="AIsLeftParam"></param>
        /// <param name="AParam"></param>
        /// <returns></returns>
        public IGEPUnaryOperator FindUnaryOperator(string AFuncName, Boolean AIsLeftParam, IGEPNode AParam)
        {
            IGEPUnaryOperator Result = null;
            List<IGEPCustomFunction> List = null;
            List = FindByName(AFuncName);
            TGEPDataMatchType Match;
            foreach (var Temp in List)
            {
                if ((AIsLeftParam && Temp.FuncType == TGEPFuncType.ftLeftParamUnaryOperator)
                    || (!AIsLeftParam && Temp.FuncType == TGEPFuncType.ftRightParamUnaryOperator))
                {
                    // The loop never stops early, so a later exact match replaces an earlier one.
                    // An assignable match is kept only when nothing was found yet, so an exact
                    // match always beats an assignable one.
                    Match = ((IGEPUnaryOperator)Temp).MatchParam(AParam);
                    if (Match == TGEPDataMatchType.dmtExact)
                    {
                        Result = (IGEPUnaryOperator)Temp;
                    }
                    else if (Match == TGEPDataMatchType.dmtAssign && Result == null)
                    {
                        Result = (IGEPUnaryOperator)Temp;
                    }
                }
            }
            return Result;
        }

        public IGEPBinaryOperator FindBinaryOperator(string AFuncName, IGEPNode ALeftParam, IGEPNode ARightParam)
        {
            IGEPBinaryOperator Result = null;
            List<IGEPCustomFunction> List = null;
            List=FindByName(AFuncName);
            TGEPDataMatchType Match;
            foreach (IGEPCustomFunction Temp in List)
            {
                if (Temp.FuncType == TGEPFuncType.ftBinaryOperator)
                {
                    // Other match types are ignored. The first exact match returns at once, and
                    // the first assignable one is kept as a fallback in case no exact match
                    // follows.
                    Match = ((IGEPBinaryOperator)Temp).MatchParam(ALeftParam, ARightParam);
                    if (Match == TGEPDataMatchType.dmtExact)
                    {
                        Result = (IGEPBinaryOperator)Temp; return Result;
                    }
                    else if (Match == TGEPDataMatchType.dmtAssign && Result == null)
                    {
                        Result = (IGEPBinaryOperator)Temp;
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// 寻找符合指定名称，参数项的函数节点
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <param name="AParamCount"></param>
        /// <param name="AParams"></param>
        /// <returns></returns>
        public IGEPFunction FindFunction(string AFuncName, int AParamCount, ICollection<IGEPNode> AParams)
        {
            IGEPFunction Result = null;
            List<IGEPCustomFunction> List = null;
            List<IGEPNode> ParamList = new List<IGEPNode>();
            if (AParams != null)
            {
                // Copying the parameters turns a null collection into an empty list. AParamCount
                // is passed on separately and is not checked against the list's count.
                ParamList.AddRange(AParams);
            }
            List = FindByName(AFuncName);
            TGEPDataMatchType Match;
            foreach (var Temp in List)
            {
                if (Temp.FuncType == TGEPFuncType.ftFunction)
                {
                    Match = ((IGEPFunction)Temp).MatchParam(AParamCount, ParamList);
                    if (Match == TGEPDataMatchType.dmtExact)
                    {
                        Result = (IGEPFunction)Temp; return Result;
                    }
                    else if (Match == TGEPDataMatchType.dmtAssign && Result == null)
                    {
                        Result = (IGEPFunction)Temp;
                    }
                }
            }
            return Result;
        }
        /// <summary>
        /// 判断是否存在指定名称的注册函数
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <returns></returns>
        public bool Exists(string AFuncName)
        {
            // Checks only the table, not names that the FindExtend handlers supply.
            return FFuncTable.ContainsKey(AFuncName);
        }
        /// <summary>
        /// 判断指定名称的函数是否存在
        /// </summary>
        /// <param name="AFuncName"></param>
        /// <returns></returns>
        public bool ExistsStartWith(string AFuncName)
        {

            foreach (string Key in FFuncTable.Keys)
            {
                // Unlike the table's case-insensitive keys, this prefix test is case-sensitive and
                // culture-aware. An empty prefix is true whenever any name is registered.
                if (Key.StartsWith(AFuncName))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取所有函数
        /// </summary>
        /// <returns></returns>
        public IGEPFunction[] GetFunctions()
        {
            List<IGEPFunction> List = new List<IGEPFunction>();
            foreach (KeyValuePair<string, List<IGEPCustomFunction>> de in FFuncTable)
            {
                foreach (IGEPCustomFunction Temp in de.Value)
                {
                    // Only entries implementing IGEPFunction are returned, so operators that do
                    // not implement it are left out.
                    if (Temp is IGEPFunction)
                    {
                        List.Add(Temp as IGEPFunction);
                    }
                }
            }
            return List.ToArray();
        }
        /// <summary>
        /// 注册新函数
        /// </summary>
        /// <param name="AFunc"></param>
        public void Register(IGEPCustomFunction AFunc)
        {
            // The data type center is set before any of the checks below run.
            AFunc.DataTypeCenter = FDataTypeCenter;
            if (FFuncTable.ContainsKey(AFunc.Name))
            {
                List<IGEPCustomFunction> FunctionList = FFuncTable[AFunc.Name];
                foreach (IGEPCustomFunction Temp in FunctionList)
                {

                    // A name holds either plain functions only or operators only, though operator
                    // kinds may share a name with each other. The same instance may not be
                    // registered twice, and instances are compared by reference.
                    if (AFunc.FuncType == TGEPFuncType.ftFunction && Temp.FuncType != TGEPFuncType.ftFunction)
                    {
                        GEPUtils.GEPErrorFmt("函数[{0}]已经注册为操作符，不能重载为普通函数", new object[] { AFunc.Name });
                    }
                    else if (AFunc.FuncType != TGEPFuncType.ftFunction && Temp.FuncType == TGEPFuncType.ftFunction)
                    {
                        GEPUtils.GEPErrorFmt("函数[{0}]已经注册为普通函数，不能重载为操作符", new object[] { AFunc.Name });
                    }
                    else if (Temp == AFunc)
                    {
                        GEPUtils.GEPErrorFmt("函数[{0}]已经存在，不能再次注册", new object[] { AFunc.Name });
                    }
                }
                // Inserted at the front, so lookups that return the first match prefer the newest
                // overload.
                FunctionList.Insert(0, AFunc);
            }
            else
            {
                List<IGEPCustomFunction> FunctionList = new List<IGEPCustomFunction>();
                FunctionList.Add(AFunc);
                FFuncTable.Add(AFunc.Name, FunctionList);
            }
        }
        /// <summary>
        /// 取消注册
        /// </summary>
        /// <param name="AFunc"></param>
        public void UnRegister(IGEPCustomFunction AFunc)
        {
            if (FFuncTable.ContainsKey(AFunc.Name))
            {
                // Removes the whole name with every overload under it, not only AFunc.
                FFuncTable.Remove(AFunc.Name);
            }
        }
        /// <summary>
        /// 函数列表
        /// </summary>
        public IGEPFunctionList Functions
        {
            get
            {
                // Builds a new list on every read, so the result is a snapshot of the functions
                // registered at that moment.
                GEPFunctionList Result = new GEPFunctionList();
                IGEPFunction[] Functions = GetFunctions();
                if ((Functions != null) && (Functions.Length > 0))
                {
                    Result.AddRange(Functions);
                }
                return Result;
            }
        }
    }
}
