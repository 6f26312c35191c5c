/*
 * Implements the GetListItem script function, which returns one element of a typed list by its
 * zero-based index. The abstract base does the shared work in DoExecute: it runs the inherited
 * step, takes the list from parameter 0 and the index from parameter 1, reports an out-of-range
 * index, and then hands the result slot, list and index to DoGetListItem. Each subclass fixes
 * three things: the list type it accepts in MatchParam, the type it returns in ResultDataType, and
 * how one element is copied into the result. The integer, float, boolean and datetime variants
 * turn a null element into a null result.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Get list item value functions
    //---------------------------------------------------------------------------------    
    public abstract class TGEPGetListItemFunc : TGEPListCustomFunc
    {
        //============================================
        // Do what it should do
        //============================================
        protected abstract void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex);

        //============================================
        // Do what it should do
        //============================================
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);
            // The cast relies on MatchParam having matched parameter 0 to a list type; a data
            // object that is not a list would throw InvalidCastException here.
            IGEPListData List = (IGEPListData)AParams[0].Data;
            int Index = AParams[1].AsInteger;
            // Valid indexes run from 0 to Count-1. For a 3-item list, both -1 and 3 are reported.
            // On an empty list every index is reported, because Count-1 is -1.
            if (Index < 0 || Index > List.Count - 1)
                GEPUtils.GEPErrorFmt("列表下标值[{0}]非法", Index);
            // Subclasses receive the index only after this range check.
            DoGetListItem(AResult, List, Index);
        }

        //============================================
        // Name property
        //============================================
        public override String Name
        {
            get
            {
                // All five variants share this name; MatchParam tells them apart by the types of
                // their parameters.
                return "GetListItem";
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Get integer list item value function
    //---------------------------------------------------------------------------------
    public class TGEPGetListItemIFunc : TGEPGetListItemFunc
    {

        //============================================
        // Do what it should do
        //============================================
        protected override void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex)
        {
            // A null element sets the result's null flag and does not assign a value.
            if (ASourceList.GetNullValues(AIndex))
            {
                AResultData.IsNull = true;
                return;
            }

            // MatchParam limits parameter 0 to the integer list, so the value is read through that
            // list's GetIntegerValues.
            AResultData.AsInteger = ASourceList.GetIntegerValues(AIndex);
        }

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The expected type of each parameter, in order: an integer list, then an integer
            // index.
            return DoMatchParams(new byte[] { 
                TGEPIntegerListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                // The result is a single integer, the element type of the accepted list.
                return TGEPIntegerDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Get float list item value function
    //---------------------------------------------------------------------------------
    public class TGEPGetListItemFFunc : TGEPGetListItemFunc
    {

        //============================================
        // Do what it should do
        //============================================
        protected override void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex)
        {
            if (ASourceList.GetNullValues(AIndex))
            {
                AResultData.IsNull = true;
                return;
            }

            // The element is read as a float and stored through AsFloat.
            AResultData.AsFloat = ASourceList.GetFloatValues(AIndex);
        }

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a float list and an integer index.
            return DoMatchParams(new byte[] {
                TGEPFloatListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                // The result is a single float.
                return TGEPFloatDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Get string list item value function
    //---------------------------------------------------------------------------------
    public class TGEPGetListItemSFunc : TGEPGetListItemFunc
    {

        //============================================
        // Do what it should do
        //============================================
        protected override void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex)
        {
            // This variant has no null check. The string list's GetStringValues gives null for a
            // null item, so that null reaches AsString as a null string instead of setting IsNull.
            AResultData.AsString = ASourceList.GetStringValues(AIndex);
        }

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a string list and an integer index.
            return DoMatchParams(new byte[] {
                TGEPStringListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPStringDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Get boolean list item value function
    //---------------------------------------------------------------------------------
    public class TGEPGetListItemBFunc : TGEPGetListItemFunc
    {

        //============================================
        // Do what it should do
        //============================================
        protected override void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex)
        {
            // A null element sets IsNull, because GetBooleanValues would report it as false.
            if (ASourceList.GetNullValues(AIndex))
            {
                AResultData.IsNull = true;
                return;
            }

            // The element is read through GetBooleanValues into AsBoolean.
            AResultData.AsBoolean = ASourceList.GetBooleanValues(AIndex);
        }

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a boolean list and an integer index.
            return DoMatchParams(new byte[] {
                TGEPBooleanListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                return TGEPBooleanDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Get datetime list item value function
    //---------------------------------------------------------------------------------
    public class TGEPGetListItemDFunc : TGEPGetListItemFunc
    {

        //============================================
        // Do what it should do
        //============================================
        protected override void DoGetListItem(IGEPData AResultData, IGEPListData ASourceList, int AIndex)
        {
            if (ASourceList.GetNullValues(AIndex))
            {
                AResultData.IsNull = true;
                return;
            }

            // The datetime element is read through GetFloatValues and stored through AsFloat,
            // while ResultDataType still reports the datetime type.
            AResultData.AsFloat = ASourceList.GetFloatValues(AIndex);
        }

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The accepted list is the datetime list, not the float list, even though the element
            // is read as a float.
            return DoMatchParams(new byte[] {
                TGEPDatetimeListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
        }

        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                // The result type is the single datetime type that matches the datetime list.
                return TGEPDatetimeDataFactory.DataType;
            }
        }
    }

}
