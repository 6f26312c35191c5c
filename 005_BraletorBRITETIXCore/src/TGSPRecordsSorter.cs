/*
 * Sorts record lists either by record number or by an ordered set of sort keys. The keyed path
 * builds a sorter holding the key dictionary and passes it to the list's Sort, which calls Compare
 * for each pair. Compare tries the keys in order and falls back to record number, so records equal
 * on every key still get a fixed order.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.Common;
    using System.Collections.Generic;

    /// <summary>
    /// 记录集的排序器
    /// </summary>
    public unsafe class TGSPRecordsSorter : IComparer<IGSPRecord>
    {
        /// <summary>
        /// 排序的字段
        /// </summary>
        private SortDic FSortFieldSchemas;

        /// <summary>
        /// 排序，对记录集排序
        /// ARecords: 记录列表
        /// ACompareFunc: 比较方法
        /// </summary>
        /// <param name="ARecords">记录列表</param>
        /// <param name="ACompareFunc">比较方法</param>
        public static void Execute(List<IGSPRecord> ARecords, IComparer<IGSPRecord> ACompareFunc = null)
        {
            // The parameterless path has no sort fields, so it orders records by record number.
            if (ACompareFunc != null)
                ARecords.Sort(ACompareFunc);
            else
                ARecords.Sort((a, b) => GrandSysUtils.CompareValue((double)(a as TGSPRecord).RecNo, (b as TGSPRecord).RecNo));
        }

        /// <summary>
        /// 排序，对记录集排序
        /// ARecords : 记录列表
        /// ASortFieldSchemas : 排序字段
        /// </summary>
        /// <param name="ARecords"></param>
        /// <param name="ASortFieldSchemas"></param>
        public static void Execute(TGSPRecordList ARecords, SortDic ASortFieldSchemas)
        {
            // A fresh sorter is made for each call, so the key set belongs to this sort only.
            TGSPRecordsSorter sorter = new TGSPRecordsSorter();
            sorter.FSortFieldSchemas = ASortFieldSchemas;
            ARecords.Sort(sorter);
        }

        /// <summary>
        /// 比较字段排序方法
        /// ARecord1 : 记录1
        /// ARecord2 : 记录2
        /// 返回值   : 比较结果
        /// </summary>
        /// <param name="ARecord1"></param>
        /// <param name="ARecord2"></param>
        /// <returns></returns>
        public int Compare(IGSPRecord ARecord1, IGSPRecord ARecord2)
        {
            int result;
            TGSPRecord record = ARecord1 as TGSPRecord;
            TGSPRecord record2 = ARecord2 as TGSPRecord;
            BRITETIXDebug.Assert(this.FSortFieldSchemas != null, "");
            // Starts at 0, so an empty key set goes straight to the record-number fallback.
            result = 0;
            //判断这个方法其实就是一个比较字段的方法，比较的结果用result返回
            foreach (KeyValuePair<string,object> item in FSortFieldSchemas)
            {
                // An int value marks a special key: 1 compares record tags converted to ints, and
                // 2 compares record levels. Any other int leaves result at 0, so that key never
                // decides.
                if (item.Value is int)
                {
                    if ((int)item.Value == 1)
                    {
                        result = GrandSysUtils.CompareValue((double)GrandSysUtils.ChangeTagToInt(record.Tag), GrandSysUtils.ChangeTagToInt(record2.Tag));
                    }
                    else if ((int)item.Value == 2)
                    {
                        result = GrandSysUtils.CompareValue((double)record.Level(""), record2.Level(""));
                    }
                }
                else
                {
                    // Any non-int value is taken as a field schema, and that field is compared
                    // between the two records.
                    result = (int)record.CompareFieldVal(record2, (TGSPFieldSchema)item.Value, (TGSPFieldSchema)item.Value);
                }
                if (result != 0)
                {
                    // A key whose ascend flag is "F" reverses the order. Only results of exactly
                    // -1 and 1 are swapped.
                    if (this.FSortFieldSchemas.GetSortAscend(item.Key).Equals("F"))
                    {
                        switch (result)
                        {
                            case -1:
                                result = 1;
                                break;
                            case 1:
                                result = -1;
                                break;
                            default:
                                break;
                        }
                    }
                    // The first key that differs decides, and later keys are not evaluated.
                    return result;
                }
            }
            if (result == 0)
            {
                // Ties on every key fall back to comparing record numbers, and this fallback is
                // never reversed by a descending flag.
                result = GrandSysUtils.CompareValue((double)record.RecNo, record2.RecNo);
            }
            return result;
        }
    }
}
