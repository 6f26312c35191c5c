/*
 * Maps operator names from parsed expressions to TGSPLogicalOperatorType values, and values back
 * to names through the array. The optimiser uses both directions, and the lookup is built once on
 * first read and then shared.
 */
using System;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXLogicalExprOptimal
    {
        private static object _lockObj = new object();

        private static IDictionary<string, int> FGLogicalOperatorNames;
        /// <summary>
        /// Each name's position equals its enum value. The getter adds positions 1 through lotLike
        /// to the lookup, so "Unknown" at 0 is never matched.
        /// </summary>
        public static string[] CLogicalOperatorNames = 
            {
                "Unknown",
                "Not",
                "And",
                "Or",
                "Xor",
                "=",
                "<>",
                ">",
                "<",
                ">=",
                "<=",
                "In",
                "Like"
            };

        public static IDictionary<string, int> GLogicalOperatorNames
        {
            get
            {
                if (FGLogicalOperatorNames == null)
                {
                    lock (_lockObj)
                    {
                        if (FGLogicalOperatorNames == null)
                        {
                            // Keys compare case-insensitively under the current culture. A
                            // duplicate name in the array would make Add throw.
                            var names = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
                            for (Int32 I = 1; I <= (int)TGSPLogicalOperatorType.lotLike; I++)
                            {
                                names.Add(CLogicalOperatorNames[I], I);
                            }
                            // The volatile write publishes only a fully filled dictionary, so a
                            // thread passing the unlocked null check never sees a partial one.
                            System.Threading.Volatile.Write(ref FGLogicalOperatorNames, names);
                        }
                    }
                }
                return FGLogicalOperatorNames;
            }
        }

    }
}
