/*
 * Gives script functions a common base: TGEPFunctionBase maps the IGEPCustomFunction properties
 * onto overridable methods and holds the data type center, and TGEPCustomFunction adds evaluation
 * and parameter matching. Execute evaluates the arguments and stops on an invalid argument or,
 * under ANSI nulls, a null one. Only after those checks does it call DoExecute, which subclasses
 * override to fill the result. DoMatchParams lets subclasses check arguments against a fixed list
 * of type codes through the data type center, which must be set before matching.
 */
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.GQL
{
    public abstract class TGEPFunctionBase : IGEPCustomFunction
    {
        public const string SNoCatalog = "未分类";
        #region IGEPCustomFunction 成员
        /// <summary>
        /// Set from outside; CheckAnsiNulls and DoMatchParams read it, and DoMatchParams needs it
        /// to be non-null.
        /// </summary>
        private IGEPDataTypeCenter _dataTypeCenter;
        public IGEPDataTypeCenter DataTypeCenter
        {
            get { return _dataTypeCenter; }
            set { _dataTypeCenter = value; }
        }

        public virtual string Catalog()
        {
            return SNoCatalog;
        }

        public virtual string Description()
        {
            return "";
        }

        public abstract TGEPFuncType FuncType();

        public abstract string Name();

        public abstract byte Priority();

        public abstract byte ResultDataType();

        #endregion

        /// <summary>
        /// A missing data type center counts as ANSI nulls off, so null arguments then reach
        /// DoExecute.
        /// </summary>
        protected virtual bool CheckAnsiNulls()
        {
            return (DataTypeCenter != null && DataTypeCenter.AnsiNulls == true);
        }

        #region IGEPCustomFunction 成员

        
        public virtual bool IsAbstract()
        {
            return false;
        }

        #endregion

        #region IGEPCustomFunction 成员

        /// <summary>
        /// Each explicit interface member forwards to the virtual method of the same name, so
        /// subclasses change the interface values by overriding those methods.
        /// </summary>
        string IGEPCustomFunction.Name
        {
            get { return this.Name(); }
        }

        string IGEPCustomFunction.Catalog
        {
            get { return Catalog(); }
        }

        string IGEPCustomFunction.Description
        {
            get { return Description(); }
        }

        TGEPFuncType IGEPCustomFunction.FuncType
        {
            get { return FuncType(); }
        }

        byte IGEPCustomFunction.Priority
        {
            get { return Priority(); }
        }

        byte IGEPCustomFunction.ResultDataType
        {
            get { return ResultDataType(); }
        }

        bool IGEPCustomFunction.IsAbstract
        {
            get { return IsAbstract(); }
        }

        #endregion
    }

    public abstract class TGEPCustomFunction : TGEPFunctionBase, IGEPFunction
    {
        #region IGEPFunction 成员
        #region 必须在子类实现的方法

        public abstract TGEPDataMatchType MatchParam(int paramCount, System.Collections.Generic.List<IGEPNode> paramList);
 
 
        #endregion

        /// <summary>
        /// Does nothing unless overridden, leaving the result as the caller passed it.
        /// </summary>
        protected virtual void DoExecute(int paramCount, System.Collections.Generic.List<IGEPNode> paramList, IGEPData result)
        {
            
        }

        public virtual void Execute(int paramCount, System.Collections.Generic.List<IGEPNode> paramList, IGEPData result)
        {
            // Arguments are evaluated left to right before any null check; the first invalid one
            // marks the result invalid, and later arguments are not evaluated.
            for (int i = 0; i < paramCount; i++)
            {
                paramList[i].Evaluate();
                if (paramList[i].IsInvalid)
                {
                    result.IsInvalid = true;
                    return;
                }
            }            

            //根据ANSI空决定结果
            if(CheckAnsiNulls()){
                // Under ANSI nulls the first null argument makes the result null and DoExecute is
                // skipped; without them, null arguments pass through to DoExecute.
                for (int i = 0; i < paramCount; i++) {
                    if (true == paramList[i].IsNull)
                    {
                        result.IsNull = true;
                        return;
                    }                
                }
            }        
            DoExecute(paramCount, paramList, result);
        }

        public override TGEPFuncType FuncType()
        {
            return TGEPFuncType.ftCustom;
        }

        protected  TGEPDataMatchType DoMatchParams(byte[] needDataTypes, int paramCount, List<IGEPNode> paramsList)
        {      
            TGEPDataMatchType result = TGEPDataMatchType.tcrNone;
            // A count that differs from the number of required types fails at once, without asking
            // the data type center.
            if (needDataTypes.Length != paramCount)
                return result;

            bool bNeedConvert = false;

            for (int i = 0; i < needDataTypes.Length; i++)
            {
       
                // Each argument is checked against the type code at the same position; the first
                // tcrNone ends matching, and any result other than tcrNone or tcrCanConvert counts
                // as a direct match.
                result = DataTypeCenter.MatchDataType(paramsList[i].DataType, needDataTypes[i]);

                switch (result)
                {
                    case TGEPDataMatchType.tcrNone:
                        return result;
                    case TGEPDataMatchType.tcrCanConvert:
                        bNeedConvert = true;
                        break;
                    default:
                        break;
                }
            }
            // One conversion anywhere makes the whole call tcrCanConvert: if the first of two
            // arguments matches directly and the second needs conversion, the result is
            // tcrCanConvert; no arguments with an empty type array give tcrSameDataType.
            if (bNeedConvert)
                result = TGEPDataMatchType.tcrCanConvert;
            else
                result = TGEPDataMatchType.tcrSameDataType;
            return result;
        }


        #endregion

        public virtual string ParamProposal()
        {
            return "";
        }

        /// <summary>
        /// Returns 255, the top of the byte range, unless a subclass overrides it.
        /// </summary>
        public override byte Priority()
        {
            return 255;
        }
    }
}
