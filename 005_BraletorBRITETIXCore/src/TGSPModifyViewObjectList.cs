/*
 * Records which objects were modified and how, in the order they arrive, and stores each object
 * and kind pair only once. Two parallel lists hold the objects and their kinds at matching
 * indexes. There is one hashtable per kind: insert, delete, update field and extract. Each
 * hashtable acts as a set that rejects a repeat of the same pair. The same object may still be
 * added again under a different kind. Clear empties all six collections together, so the lists and
 * sets stay in step.
 */
using Braletor.Common;
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPModifyViewObjectList
    {
        private System.Collections.Generic.List<object> FObjectList;  //所有被修改的对象: View World
        private System.Collections.Generic.List<TGSPModifyViewKind> FKindList; // 被修改的类别

        /// <summary>
        /// Each of these hashtables stores the object as both key and value. It is used only to
        /// test whether an object is already recorded for its kind.
        /// </summary>
        private BraletorHashtable FInsertHash; // 记录修改视图信息的哈希表:View World
        private BraletorHashtable FDeleteHash; // 记录修改视图信息的哈希表:View World
        private BraletorHashtable FUpdateHash; // 记录修改视图信息的哈希表:View World
        private BraletorHashtable FExtractHash; // 记录修改视图信息的哈希表:View World

        public int Count
        {
            get
            {
                int result = FObjectList.Count;
                return result;
            }
        }

        public object this[int AIndex]
        {
            get
            {
                return FObjectList[AIndex];
            }
        }

        /// <summary>
        /// This returns the live list, so entry i is the kind of this[i].
        /// </summary>
        public System.Collections.Generic.List<TGSPModifyViewKind> Kinds
        {
            get
            {
                return FKindList;
            }
        }

        /// <summary>
        /// 添加修改过的对象
        /// </summary>
        /// <param name="AObject">被表达式公共方法执行的对象</param>
        /// <param name="AKind">表达式触发修改类型</param>
        /// <returns>新增对象的索引，已存在时返回-1</returns>
        public int Add(object AObject, TGSPModifyViewKind AKind)
        {
            // -1 marks a duplicate. For example, Add(v, mvkInsertRecord) twice returns 0 and then
            // -1. A later Add(v, mvkUpdateField) returns 1.
            int result = -1;
            switch (AKind)
            {
                case TGSPModifyViewKind.mvkInsertRecord:
                    if (FInsertHash.ContainsKey(AObject))
                    {
                        return result;
                    }
                    break;

                case TGSPModifyViewKind.mvkDeleteRecord:
                    if (FDeleteHash.ContainsKey(AObject))
                    {
                        return result;
                    }
                    break;

                case TGSPModifyViewKind.mvkUpdateField:
                    if (FUpdateHash.ContainsKey(AObject))
                    {
                        return result;
                    }
                    break;

                case TGSPModifyViewKind.mvkExtractRecord:
                    if (FExtractHash.ContainsKey(AObject))
                    {
                        return result;
                    }
                    break;

                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
            // Both lists are appended together so an object and its kind always share one index.
            FObjectList.Add(AObject);
            FKindList.Add(AKind);

            switch (AKind)
            {
                case TGSPModifyViewKind.mvkInsertRecord:
                    FInsertHash.Add(AObject, AObject);
                    break;

                case TGSPModifyViewKind.mvkDeleteRecord:
                    FDeleteHash.Add(AObject, AObject);
                    break;

                case TGSPModifyViewKind.mvkUpdateField:
                    FUpdateHash.Add(AObject, AObject);
                    break;

                case TGSPModifyViewKind.mvkExtractRecord:
                    FExtractHash.Add(AObject, AObject);
                    break;

                default:
                    BRITETIXDebug.Assert(false, "");
                    break;
            }
            // The returned value is the index of the entry just appended.
            result = FObjectList.Count - 1;
            return result;
        }

        public void Clear()
        {
            FObjectList.Clear();
            FKindList.Clear();
            FInsertHash.Clear();
            FDeleteHash.Clear();
            FUpdateHash.Clear();
            FExtractHash.Clear();
        }

        public TGSPModifyViewObjectList()
        {
            FObjectList = new List<object>();
            FKindList = new List<TGSPModifyViewKind>();
            FInsertHash = new BraletorHashtable();
            FDeleteHash = new BraletorHashtable();
            FUpdateHash = new BraletorHashtable();
            FExtractHash = new BraletorHashtable();
        }
    }
}
