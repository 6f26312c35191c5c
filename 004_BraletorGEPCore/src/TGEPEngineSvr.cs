/*
 * Pairs a data type center with a function center built on it, and GEPEngine hands out one shared
 * instance created on the first call. Parsers receive this engine, AnsiNulls is copied into both
 * centers, and CreateCustomFunction builds a dynamic function from comma-separated type codes.
 */
using System;

namespace Braletor.GEP.Core
{
    /// <summary>
    /// 求值引擎的实现。
    /// 负责类型检查中心和函数中心
    /// </summary>
    public class TGEPEngineSvr : IGEPEngine
    {
        private static IGEPEngine GEngineSvr = null;
        private static object _instanceLock = new object();
        private IGEPDataTypeCenter FDataTypeCenter;
        private IGEPFunctionCenter FFunctionCenter;

        /// <summary>
        /// 静态函数返回解释器实例
        /// </summary>
        /// <returns></returns>
        public static IGEPEngine GEPEngine()
        {

            // The outer test skips the lock once the instance exists. The inner test stops two
            // threads that both saw null from each building an engine.
            if (GEngineSvr == null)
            {
                lock (_instanceLock)
                {
                    if (GEngineSvr == null)
                    {
                        GEngineSvr = new TGEPEngineSvr();
                    }
                }
            }
            return GEngineSvr;

        }
        /// <summary>
        /// 数据类型中心
        /// </summary>
        public IGEPDataTypeCenter DataTypeCenter
        {
            get { return FDataTypeCenter; }
        }
        /// <summary>
        /// 函数中心
        /// </summary>
        public IGEPFunctionCenter FunctionCenter
        {
            get { return FFunctionCenter; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public TGEPEngineSvr()
            : base()
        {
            FDataTypeCenter = new TGEPDataTypeCenter();
            // The data type center must exist first, because the function center assigns it to
            // every function it registers. Building the function center also instantiates every
            // function from TGEPFunctionFactoryCenter.
            FFunctionCenter = new TGEPFunctionCenter(FDataTypeCenter);
        }
        /// <summary>
        /// 创建新解释器
        /// </summary>
        /// <returns></returns>
        public IGEPParser CreateParser()
        {
            return new TGEPParser(this);
        }

        private bool FAnsiNulls=false;

        public bool AnsiNulls
        {
          get { return FAnsiNulls; }
          set { 
                FAnsiNulls = value;
                // Setting the flag updates all three copies. The getter returns only this engine's
                // copy, which can differ if a center's flag is set directly.
                FDataTypeCenter.AnsiNulls = value;
                FFunctionCenter.AnsiNulls=value;
              }
        }

   
        public IGEPCustomFunction CreateCustomFunction(string AFuncName, string ACatalog, string AParamDataTypes, int AResultDataType, bool AUnlimitedParamCount,string AParamProposal)
        {
            if (AParamDataTypes == null)
            {
                AParamDataTypes = string.Empty;
            }
            byte[] ParamDataTypeList = null;
            // Empty entries are dropped, so null, an empty string and "1,,3" give zero, zero and
            // two codes. Convert.ToInt32 throws on non-numeric text, and the byte cast keeps only
            // the low eight bits, so 256 becomes 0.
            string[] TempArray = AParamDataTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            ParamDataTypeList = new byte[TempArray.Length];
            for (int i = 0; i < TempArray.Length; i++)
            {
                ParamDataTypeList[i]=(byte)Convert.ToInt32(TempArray[i]);
            }
            byte ResultDataType = (byte)AResultDataType;
            return new TGEPDynamicCustomFunction(AFuncName, ACatalog, AParamProposal, ParamDataTypeList, ResultDataType, AUnlimitedParamCount);
        }
    }
}
