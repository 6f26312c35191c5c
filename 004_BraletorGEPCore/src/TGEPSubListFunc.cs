/*
 * Implements the SubList script function, which copies a run of items out of a typed list into the
 * result list. The abstract base does all of the work in DoExecute. After the inherited step, it
 * clears the result, reads the source list, the start index and the count from the three
 * parameters, and hands them to CopyFrom on the result. Each subclass fixes only the accepted
 * parameter types and the result type. In every subclass these pair a list type with two integers
 * and return that same list type.
 */
using System;
using System.Collections.Generic;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // Base sublist functions
    //---------------------------------------------------------------------------------    
    public abstract class TGEPSubListFunc : TGEPListCustomFunc
    {
        //============================================
        // Do what it should do
        //============================================
        // Exectue Sublist(...) and return List
        protected override void DoExecute(int AParamCount, List<IGEPNode> AParams, IGEPData AResult)
        {
            base.DoExecute(AParamCount, AParams, AResult);

            IGEPListData Data, Result;
            Result = (IGEPListData)AResult;
            // Clearing first leaves only the copied items in the result.
            Result.Clear();
            // The cast relies on MatchParam having matched parameter 0 to a list type.
            Data = (IGEPListData)AParams[0].Data;
            int fromIndex = AParams[1].AsInteger;
            int len = AParams[2].AsInteger;
            // No range check is made here; the start index and the count are passed to CopyFrom as
            // given.
            Result.CopyFrom(Data, fromIndex, len);
        }

        //============================================
        // Name property
        //============================================
        public override String Name
        {
            get
            {
                // All five variants share this name and are told apart by the list type of their
                // first parameter.
                return "SubList";
            }
        }

    }

    //---------------------------------------------------------------------------------
    // Integer list function class
    //---------------------------------------------------------------------------------
    public class TGEPSubListIFunc : TGEPSubListFunc
    {
        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters, in order, are an integer list, the start index and the item count.
            return DoMatchParams(new byte[] { TGEPIntegerListDataFactory.DataType, TGEPIntegerDataFactory.DataType, TGEPIntegerDataFactory.DataType }, AParamCount, AParams);
        }
        //============================================
        // ResultDataType property
        //============================================
        public override byte ResultDataType
        {
            get
            {
                // The result has the same list type as the source.
                return TGEPIntegerListDataFactory.DataType;
            }
        }
    }

    //---------------------------------------------------------------------------------
    // Float list function class
    //---------------------------------------------------------------------------------
    public class TGEPSubListFFunc : TGEPSubListFunc
    {

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a float list, then the start index and the count.
            return DoMatchParams(new byte[] {
                TGEPFloatListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType, TGEPIntegerDataFactory.DataType }, AParamCount, AParams);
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
    public class TGEPSubListSFunc : TGEPSubListFunc
    {

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a string list, then the start index and the count.
            return DoMatchParams(new byte[] {
                TGEPStringListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType, TGEPIntegerDataFactory.DataType}, AParamCount, AParams);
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
    public class TGEPSubListBFunc : TGEPSubListFunc
    {

        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The parameters are a boolean list, then the start index and the count.
            return DoMatchParams(new byte[] {
                TGEPBooleanListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType, TGEPIntegerDataFactory.DataType }, AParamCount, AParams);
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
    public class TGEPSubListDFunc : TGEPSubListFunc
    {
        //============================================
        // Match what it should match
        //============================================
        public override TGEPDataMatchType MatchParam(int AParamCount, List<IGEPNode> AParams)
        {
            // The datetime variant accepts a datetime list and returns a datetime list, not a
            // float list.
            return DoMatchParams(new byte[] {
                TGEPDatetimeListDataFactory.DataType,
                TGEPIntegerDataFactory.DataType, TGEPIntegerDataFactory.DataType }, AParamCount, AParams);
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
