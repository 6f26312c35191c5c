/*
 * Converts statistic type names to TGQLStatType values and back, through two static methods.
 */
using System;
using Braletor.BRITETIX.GQL.GQLType;

namespace Braletor.BRITETIX.GQL
{
    public class GQLHelper
    {
        #region  统计分区表方法
        /// <summary>
        /// Matching ignores letter case because both sides are upper-cased, so "DISTINCTSUM" and
        /// "distinctSum" both give stDistinctSum; null, empty or unknown names give stNone.
        /// </summary>
        public static TGQLStatType StrToGQLStatType(string AType, int AOffset)
        {
            if (String.IsNullOrEmpty(AType))
            {
                return TGQLStatType.stNone;
            }
            else if (AType.ToUpper().Equals(("sum").ToUpper()))
            {
                return TGQLStatType.stSum;
            }
            else if (AType.ToUpper().Equals(("average").ToUpper()))
            {
                return TGQLStatType.stAverage;
            }
            else if (AType.ToUpper().Equals(("max").ToUpper()))
            {
                return TGQLStatType.stMax;
            }
            else if (AType.ToUpper().Equals(("min").ToUpper()))
            {
                return TGQLStatType.stMin;
            }
            else if (AType.ToUpper().Equals(("count").ToUpper()))
            {
                return TGQLStatType.stCount;
            }
            else if (AType.ToUpper().Equals(("exist").ToUpper()))
            {
                return TGQLStatType.stExist;
            }
            else if (AType.ToUpper().Equals(("distinct").ToUpper()))
            {
                return TGQLStatType.stDistinct;
            }
            else if (AType.ToUpper().Equals(("first").ToUpper()))
            {
                return TGQLStatType.stFirst;
            }
            else if (AType.ToUpper().Equals(("distinctSum").ToUpper()))
            {
                return TGQLStatType.stDistinctSum;
            }
            else if (AType.ToUpper().Equals(("distinctCount").ToUpper()))
            {
                return TGQLStatType.stDistinctCount;
            }
            else if (AType.ToUpper().Equals(("distinctAverage").ToUpper()))
            {
                return TGQLStatType.stDistinctAverage;
            }
            else
                return TGQLStatType.stNone;
        }

        public static string CStatName(TGQLStatType eStatType)
        {
            // Indexed by the enum's numeric value, so the names line up with the enum only while
            // this order follows its declaration; the names come back capitalized, such as
            // "DistinctSum", and StrToGQLStatType reads them back regardless of case.
            String[] statNames = new String[] { "", "Sum", "Average", "Max", "Min", "Count", "Exist", "Distinct", "First", "DistinctSum", "DistinctCount", "DistinctAverage"};
            // A value past the last name, 12 or more, yields an empty string instead of an
            // exception.
            if ((int) eStatType < statNames.Length)
            {
                return statNames[(int) eStatType];
            }
            else
                return "";
        }
        #endregion        
    }
}
