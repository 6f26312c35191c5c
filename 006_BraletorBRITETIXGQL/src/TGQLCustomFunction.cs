/*
 * Describes a script function by name, catalog, parameter hint, parameter type codes and result
 * type, all given once to the constructor, and always reports itself abstract. MatchParam checks
 * the call's arguments against the type codes either one to one or, with an unlimited parameter
 * count, by repeating the code list across the arguments. It returns dmtAssign when any argument
 * needs conversion.
 */
using System;
using System.Collections.Generic;
using Braletor.GEP.Core;
using Braletor.BRITETIX.GQL.Utils;

namespace Braletor.BRITETIX.GQL
{
    public class TGQLCustomFunction : TGEPCustomFunction
    {
        private String _funcName = String.Empty;

        public TGQLCustomFunction(String funcName, String catalog, String paramProposal, byte[] paramDataTypes, byte resultDataType, bool unLimitedParamCount = false)
        {
            _funcName = funcName;
            _catalog = catalog;
            _paramProposal = paramProposal;
            // The name goes to GQLParserUtils.CheckFuncName with position 0 after the fields above
            // are set and before the type codes are copied.
            GQLParserUtils.CheckFuncName(_funcName, 0);

            // The type codes are copied into a new array, so later changes to the caller's array
            // do not change matching.
            _paramDataTypes = new byte[paramDataTypes.Length];
            for (int i = 0; i < _paramDataTypes.Length; i++)
            {
                _paramDataTypes[i] = paramDataTypes[i];
            }

            _resultDataType = resultDataType;
            _unLimitedParamCount = unLimitedParamCount;
        }

        public override bool IsAbstract
        {
            get { return true; }//如果是抽象函数，则不能在具体项目运行
        }

        private string _catalog = String.Empty;
        public override string Catalog
        {
            get { return _catalog; }
        }

        public override TGEPDataMatchType MatchParam(int paramCount, List<IGEPNode> paramList)
        {


            // Starts as dmtNone, which every early return hands back.
            TGEPDataMatchType result = TGEPDataMatchType.dmtNone;
            bool bNeedConvert = false;
            if (_unLimitedParamCount == false)
            {
                // Fixed mode: the argument count must equal the number of type codes.
                if (_paramDataTypes.Length != paramCount)
                {
                    return result;
                }
                for (int i = 0; i < _paramDataTypes.Length; i++)
                {
                    // A type code of 0 accepts any argument type without asking the data type
                    // center; every other code is checked through DataTypeCenter, which must be
                    // set.
                    if (_paramDataTypes[i] == 0)
                    {
                        continue;//函数参数可以为nul;
                    }
                    result = DataTypeCenter.MatchDataType(paramList[i].DataType, _paramDataTypes[i]);

                    switch (result)
                    {
                        case TGEPDataMatchType.dmtNone:
                            return result;
                        case TGEPDataMatchType.dmtAssign:
                            bNeedConvert = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {//参数个数不限
                // Unlimited mode: the arguments must fill whole rounds of the type list, so with
                // two codes four arguments pass and three fail; the list needs at least one code
                // or the remainder throws DivideByZeroException, and zero arguments pass this
                // check.
                if (paramCount  % _paramDataTypes.Length != 0)
                {
                    return result;
                }
                // j walks the type list and wraps to 0, so with codes [A, B] four arguments are
                // checked as A, B, A, B.
                int j = 0;
                for (int i = 0; i < paramCount; i++)
                {
                    if (_paramDataTypes[j] != 0)
                    {
                        result = DataTypeCenter.MatchDataType(paramList[i].DataType, _paramDataTypes[j]);

                        switch (result)
                        {
                            case TGEPDataMatchType.dmtNone:
                                return result;
                            case TGEPDataMatchType.dmtAssign:
                                bNeedConvert = true;
                                break;
                            default:
                                break;
                        }
                    }
                    j++;
                    if (j == _paramDataTypes.Length)
                        j = 0;
                }

            }
            // Any dmtAssign makes the whole match dmtAssign; otherwise, including when every code
            // is 0, the result is dmtExact.
            if (bNeedConvert)
                result = TGEPDataMatchType.dmtAssign;
            else
                result = TGEPDataMatchType.dmtExact;

            return result;
        }

        public override string Name
        {
            get { return _funcName; }
        }

        private byte[] _paramDataTypes;
        /// <summary>
        /// Returns the stored array itself, so changes made through it affect later matching.
        /// </summary>
        public byte[] ParamDataTypes()
        {
            return _paramDataTypes;
        }

        private String _paramProposal = String.Empty;
        public override String ParamProposal()
        {
            return _paramProposal;
        }

        /// <summary>
        /// Chooses between the one-to-one match and the repeating match in MatchParam.
        /// </summary>
        private bool _unLimitedParamCount = false;
        byte _resultDataType;
        public override byte ResultDataType
        {
            get { return _resultDataType; }
        }
    }
}
