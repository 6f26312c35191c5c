/*
 * Holds one static switch that starts as true.
 */
using Microsoft.VisualC.StlClr.Generic;
namespace cliext
{
    internal struct EnabledFlag
    {
        public static bool value = true;
    }
}
