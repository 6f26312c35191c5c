/*
 * Implements the List script function, which builds a typed list from its arguments and flattens
 * any argument that is itself a list. DoExecute clears the result list and passes each parameter
 * node, in order, to HandleParamNode. Each subclass implements HandleParamNode to add either one
 * converted scalar or every item of a list argument. DoMatchListParams accepts a call only if
 * every argument fits either the element type or the list type. It reports dmtAssign when any
 * argument needs assignment rather than an exact match.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Base list function class
    //---------------------------------------------------------------------------------    
    //使用 List 构建返回值
    public abstract class TGEPListFunc : TGEPListCustomFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected abstract void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData);

        //============================================
        // CheckAnsiNulls 返回FALSE
        //============================================
        protected override bool CheckAnsiNulls
        {
            get
            {
                return false;
            }
        }

        //============================================
        // Do what it should do
        //============================================
        protected override void DoExecute(Int32 AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            // AResult is cast to a list and cleared, so the result holds only what this call adds.
            IGEPListData ResultData = (IGEPListData)AResult;
            ResultData.Clear();

            // Arguments are handled in order. For example, List(1, L, 2) with L = [5, 6] gives [1,
            // 5, 6, 2].
            for (int I = 0; I < AParamCount; I++)
            {
                HandleParamNode(AParams[I], ResultData);
            }
        }

        //============================================
        // Do match list params
        //============================================
        protected TGEPDataMatchType DoMatchListParams(int AParamCount, List<IGEPNode> AParams, byte ABaseDataType, byte AListDataType)
        {
            bool IsAssign;
            TGEPDataMatchType Result = TGEPDataMatchType.dmtNone;
            // With no arguments there is no match, so List() is never accepted.
            if (AParamCount == 0)
                return Result;
            IsAssign = false;
            for (int I = 0; I < AParamCount; I++)
            {
                // Each argument is tried against the element type first and then against the list
                // type, so both a scalar and a list of the same kind can fit.
                Result = DataTypeCenter.MatchDataType(AParams[I].DataType, ABaseDataType);
                if (Result == TGEPDataMatchType.dmtNone)
                    Result = DataTypeCenter.MatchDataType(AParams[I].DataType, AListDataType);
                // dmtNone ends the check at once, dmtExact moves to the next argument, and
                // dmtAssign records that some argument needs assignment.
                switch (Result)
                {
                    case TGEPDataMatchType.dmtNone: return Result;
                    case TGEPDataMatchType.dmtExact: continue;
                    case TGEPDataMatchType.dmtAssign:
                        IsAssign = true;
                        break;
                }
            }
            // The overall result is dmtAssign if any argument needed assignment, otherwise
            // dmtExact. For example, three arguments that match exact, assign and exact give
            // dmtAssign.
            if (IsAssign)
                Result = TGEPDataMatchType.dmtAssign;
            else
                Result = TGEPDataMatchType.dmtExact;
            return Result;
        }

        //============================================
        // Name property
        //============================================
        public override String Name
        {
            get
            {
                // All five variants share this name; MatchParam chooses among them by the types of
                // the arguments.
                return "List";
            }
        }

    }

    //---------------------------------------------------------------------------------
    // Integer list function class
    //---------------------------------------------------------------------------------
    public class TGEPListIFunc : TGEPListFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected override void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData)
        {
            // A null argument node adds a single null entry and is not flattened.
            if (AParamNode.IsNull)
            {
                AResultData.Add(null);
                return;
            }

            IGEPData Data;
            IGEPListData ListData;

            int I;

            Data = AParamNode.Data;
            // An argument that is not a list adds one item, converted through AsInteger.
            if (!(Data is IGEPListData))
            {
                AResultData.Add(Data.AsInteger);
                return;
            }
            ListData = (IGEPListData)Data;

            // A list argument is flattened item by item. Nulls are kept at their positions, and
            // other items are converted through the source list's GetIntegerValues.
            for (I = 0; I < ListData.Count; I++)
            {
                if (ListData.GetNullValues(I))
                    AResultData.Add(null);
                else
                    AResultData.Add(ListData.GetIntegerValues(I));
            }
        }

        //============================================
        // Match function params
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Accepts integers and integer lists, mixed in any order, with at least one argument.
            return DoMatchListParams(AParamCount, AParams, TGEPIntegerDataFactory.DataType, TGEPIntegerListDataFactory.DataType);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                // The result is always an integer list, even when every argument was a scalar.
                return TGEPIntegerListDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Float list function class
    //---------------------------------------------------------------------------------
    public class TGEPListFFunc : TGEPListFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected override void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData)
        {
            if (AParamNode.IsNull)
            {
                AResultData.Add(null);
                return;
            }

            IGEPData Data;
            IGEPListData ListData;

            int I;

            Data = AParamNode.Data;
            if (!(Data is IGEPListData))
            {
                // An argument that is not a list adds one item, converted through AsFloat.
                AResultData.Add(Data.AsFloat);
                return;
            }
            ListData = (IGEPListData)Data;

            // The items of a list argument are added through the source list's GetFloatValues, and
            // null items stay null.
            for (I = 0; I < ListData.Count; I++)
            {
                if (ListData.GetNullValues(I))
                    AResultData.Add(null);
                else
                    AResultData.Add(ListData.GetFloatValues(I));
            }
        }

        //============================================
        // Match function params
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Accepts floats and float lists; inputs that are only assignable make the match
            // dmtAssign.
            return DoMatchListParams(AParamCount, AParams, TGEPFloatDataFactory.DataType, TGEPFloatListDataFactory.DataType);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPFloatListDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // String list function class
    //---------------------------------------------------------------------------------
    public class TGEPListSFunc : TGEPListFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected override void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData)
        {
            // This variant does not check IsNull on the node. A null scalar is read through
            // AsString and a null list item through GetStringValues. Either way, the string list's
            // Add stores null for a null or empty string.
            IGEPData Data;
            IGEPListData ListData;

            int I;

            Data = AParamNode.Data;
            if (!(Data is IGEPListData))
            {
                // An argument that is not a list adds its AsString text as one item.
                AResultData.Add(Data.AsString);
                return;
            }
            ListData = (IGEPListData)Data;

            for (I = 0; I < ListData.Count; I++)
            {
                AResultData.Add(ListData.GetStringValues(I));
            }
        }

        //============================================
        // Match function params
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Accepts strings and string lists as arguments.
            return DoMatchListParams(AParamCount, AParams, TGEPStringDataFactory.DataType, TGEPStringListDataFactory.DataType);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPStringListDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Boolean list function class
    //---------------------------------------------------------------------------------
    public class TGEPListBFunc : TGEPListFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected override void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData)
        {
            if (AParamNode.IsNull)
            {
                AResultData.Add(null);
                return;
            }

            IGEPData Data;
            IGEPListData ListData;

            int I;

            Data = AParamNode.Data;
            if (!(Data is IGEPListData))
            {
                // An argument that is not a list adds one item, converted through AsBoolean.
                AResultData.Add(Data.AsBoolean);
                return;
            }
            ListData = (IGEPListData)Data;

            for (I = 0; I < ListData.Count; I++)
            {
                // The items of a list argument are added through GetBooleanValues, with nulls
                // checked first so that they are not turned into false.
                if (ListData.GetNullValues(I))
                    AResultData.Add(null);
                else
                    AResultData.Add(ListData.GetBooleanValues(I));
            }
        }

        //============================================
        // Match function params
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Accepts booleans and boolean lists as arguments.
            return DoMatchListParams(AParamCount, AParams, TGEPBooleanDataFactory.DataType, TGEPBooleanListDataFactory.DataType);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPBooleanListDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Datetime list function class
    //---------------------------------------------------------------------------------
    public class TGEPListDFunc : TGEPListFunc
    {

        //============================================
        // DoVar type handle param node
        //============================================
        protected override void HandleParamNode(IGEPNode AParamNode, IGEPListData AResultData)
        {
            if (AParamNode.IsNull)
            {
                AResultData.Add(null);
                return;
            }

            IGEPData Data;
            IGEPListData ListData;

            int I;

            Data = AParamNode.Data;
            if (!(Data is IGEPListData))
            {
                // Datetime values are passed to the datetime result list as floats, the same form
                // in which TGEPGetListItemDFunc reads them back.
                AResultData.Add(Data.AsFloat); // Must be float here!!
                return;
            }
            ListData = (IGEPListData)Data;

            for (I = 0; I < ListData.Count; I++)
            {
                if (ListData.GetNullValues(I))
                    AResultData.Add(null);
                else
                    AResultData.Add(ListData.GetFloatValues(I)); // Must be float here!!
            }
        }

        //============================================
        // Match function params
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // Accepts datetime values and datetime lists, and returns a datetime list.
            return DoMatchListParams(AParamCount, AParams, TGEPDatetimeDataFactory.DataType, TGEPDatetimeListDataFactory.DataType);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPDatetimeListDataFactory.DataType;
            }
        }
    }

}
