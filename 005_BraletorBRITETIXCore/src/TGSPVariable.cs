/*
 * A named variable owned by a register. It holds a trimmed code and a value object that the
 * owner's engine creates for the requested data type. Disposing the variable removes it from its
 * owner's register.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    public class TGSPVariable : IGSPVariable, IDisposable
    {
        private TGSPVariableRegister FOwner;
        private Braletor.GEP.Core.IGEPData FValue;

        private string FCode = string.Empty;

        public string Code
        {
            get
            {
                return FCode;
            }
        }

        public TGSPVariableRegister Owner
        {
            get
            {
                return FOwner;
            }
        }

        public byte DataType
        {
            get
            {
                // The type is read from the value object, so it reports the type the value was
                // created with.
                byte result = FValue.DataType;
                return result;
            }
        }

        public Braletor.GEP.Core.IGEPData Value
        {
            get
            {
                return FValue;
            }
        }

        /// <summary>
        /// 创建变量
        /// </summary>
        /// <param name="AOwner">创建变量的变量集合</param>
        /// <param name="ACode">变量的编号</param>
        /// <param name="ADataType">变量的数据类型</param>
        /// <param name="AValue">变量默认值</param>
        public TGSPVariable(TGSPVariableRegister AOwner, string ACode, byte ADataType, string AValue = "")
        {
            BRITETIXDebug.Assert(AOwner != null, "");
            BRITETIXDebug.Assert(string.IsNullOrEmpty(ACode) == false, "");
            BRITETIXDebug.Assert(ACode.Length < 2 || ACode[1] != '@', ""); //ACode can't started by '@@'.
            BRITETIXDebug.Assert(ADataType != 0x00, "");

            FOwner = AOwner;
            // Trimming happens after the assertions, so those checks see the untrimmed code.
            FCode = ACode.Trim();
            FValue = FOwner.GEPEngine.DataTypeCenter.CreateData(ADataType);
            // An empty or whitespace default leaves the value null. Any other text is parsed by
            // the value object through AsString.
            if (string.IsNullOrEmpty(AValue) || string.IsNullOrWhiteSpace(AValue))
            {
                FValue.IsNull = true;
            }
            else
            {
                FValue.AsString = AValue;
            }
        }

        public void Dispose()
        {
            // FOwner is not cleared here, so each call to Dispose reaches the register's Remove.
            if (FOwner != null)
            {
                FOwner.Remove(this);
            }
        }
    }
}
