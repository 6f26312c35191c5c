/*
 * Abstract base for binary operators that work on lists. It adds nothing except the catalog name
 * under which these operators are grouped.
 */
using System;

namespace Braletor.GEP.Core
{
    //---------------------------------------------------------------------------------
    // 列表运算符类型
    //---------------------------------------------------------------------------------
    public abstract class TGEPListCustomOperator : TGEPCustomBinaryOperator
    {

        //============================================
        // 返回该组自定义操作符所属的类名
        //============================================
        public override String Catalog
        {
            get
            {
                return "列表运算符";
            }
        }
    }

}
