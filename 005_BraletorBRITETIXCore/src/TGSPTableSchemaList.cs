/*
 * Schema list built on BraletorList; the interface's Delete, Exchange and Move are implemented
 * explicitly and forward to the base methods of the same name.
 */
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /**
     * 表结构集合
     */
    public class TGSPTableSchemaList : BraletorList<IGSPTableSchema>, IGSPTableSchemaList
    {
        public TGSPTableSchemaList()
        {
        }

        void IGSPTableSchemaList.Delete(int a) { base.Delete(a); }
        void IGSPTableSchemaList.Exchange(int a, int b) { base.Exchange(a, b); }
        void IGSPTableSchemaList.Move(int a, int b) { base.Move(a, b); }
    }
}
