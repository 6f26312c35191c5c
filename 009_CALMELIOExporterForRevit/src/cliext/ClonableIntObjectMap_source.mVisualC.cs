/*
 * A map from int to object whose Clone returns a new ClonableIntObjectMap copy-constructed from
 * this one; all storage and lookup come from IntObjectInsertableMap.
 */
using System;
using System.Reflection;
using cliext;
using Microsoft.VisualC.StlClr;
using Microsoft.VisualC.StlClr.Generic;

namespace cliext
{
    [DefaultMember("Item")]
    class ClonableIntObjectMap : cliext.impl.IntObjectInsertableMap
    {
        public override System.Object Clone()
        {
            return (new ClonableIntObjectMap(this));
        }

        public ClonableIntObjectMap(ClonableIntObjectMap _Right)
           : base(_Right)
        {
        }

        public ClonableIntObjectMap()
            : base()
        {
        }
    };
}
