/*
 * Holds message text constants, three of them with {0} or {1} placeholders for string.Format, and
 * a factory that returns a new, empty TGSPRecordList on each call.
 */
using Braletor.Common;

namespace Braletor.BRITETIX.Core
{
    /**
     * 类相关功能 
     */
    public class BRITETIXClasses
    {
        public const string SInvalidRecordID = "记录ID[{0}]不存在";
        public const string SInvalidNestedTableName = "嵌套表名[{0}]非法";

        public const string SInvalidFieldNameInTableName = "嵌套表名[{0}]中包含的字段名[{1}]非法";
        public const string SObserverExisted = "观察者已存在";


        public static TGSPRecordList CreateRecordList()
        {
            TGSPRecordList result = new TGSPRecordList();
            return result;
        }
    }
}
