/*
 * Walks an index file's records in key order. Each tree node (Left, Right, Parent) holds every
 * record sharing one key, so a position is a node plus an index among its same-key records. First
 * and Last go to an end, Next and Prior follow an in-order traversal, and Seek or the Current
 * setter jump to a key or record. A null cursor means no position is held or the walk has passed
 * an end.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    #region Class TGSPIndexFileIterator

    public class TGSPIndexFileIterator : IGSPIndexFileIterator
    {
        private TGSPIndexFile FIndexFile;
        private TGSPIndexRecordNode FCursor;
        private int FSameKeyRecordIndex;
        #region additional code
        #region field property

        public TGSPIndexRecordNode Cursor
        {
            get
            {
                return this.FCursor;
            }
        }

        #endregion
        #endregion
        #region Property

        public TGSPRecord Current
        {
            get
            {
                TGSPRecord ret = CurrentObj();
                return ret;
            }
            // Positions the cursor on a given record rather than a key. The record's table must
            // match the table of the root node's first record.
            set
            {
                TGSPRecord AValue = value;
                if (FIndexFile.Root == null)
                {
                    BRITETIXException.BRITETIXIndexFileError("当前记录在索引文件中不存在", FIndexFile, 9004);
                }
                if (FIndexFile.Root.GetRecords(0).Table != AValue.Table)
                {
                    BRITETIXException.BRITETIXIndexFileError("当前记录在索引文件中不存在", FIndexFile, 9004);
                }
                // Seek writes straight into the cursor fields through its out parameters. The old
                // position is saved first and restored on failure, so the iterator stays where it
                // was when the error is reported.
                TGSPIndexRecordNode currentCursor = FCursor;
                Int32 currentIndex = FSameKeyRecordIndex;
                if (!FIndexFile.Seek(AValue, out FCursor, out FSameKeyRecordIndex))
                {
                    FCursor = currentCursor;
                    FSameKeyRecordIndex = currentIndex;
                    BRITETIXException.BRITETIXIndexFileError("当前记录在索引文件中不存在", FIndexFile, 9004);
                }
            }
        }
        #endregion

        public TGSPIndexFileIterator(TGSPIndexFile AIndexFile)
        {
            FIndexFile = AIndexFile; 
        }

        public void ClearCursor()
        {
            FCursor = null;
            FSameKeyRecordIndex = 0;
        }

        public TGSPRecord CurrentObj()
        {
            TGSPRecord ret;
            if (FCursor == null)
            {
                ret = null;
            }
            else
            {
                ret = FCursor.GetRecords(FSameKeyRecordIndex);
            }
            return ret;
        }

        /// <summary>
        /// The leftmost node holds the smallest key; the walk starts at its first record. On an
        /// empty tree the cursor stays null.
        /// </summary>
        public void First()
        {
            FCursor = FIndexFile.Root;
            FSameKeyRecordIndex = 0;
            if (FCursor != null)
            {
                while (FCursor.Left != null)
                {
                    FCursor = FCursor.Left;
                }
            }
        }

        /// <summary>
        /// Mirror of First, ending on the rightmost node's last record so that Prior can walk the
        /// whole index backwards.
        /// </summary>
        public void Last()
        {
            FCursor = FIndexFile.Root;
            if (FCursor == null)
            {
                FSameKeyRecordIndex = 0;
                return;
            }
            while (FCursor.Right != null)
            {
                FCursor = FCursor.Right;
            }
            FSameKeyRecordIndex = FCursor.RecordCount - 1;
        }

        public void Next()
        {
            if (FCursor == null)
            {
                BRITETIXException.BRITETIXIndexFileError("索引文件当前游标为空，无法执行该操作", FIndexFile, 9003);
            }
            FSameKeyRecordIndex = FSameKeyRecordIndex + 1;
            if (FSameKeyRecordIndex >= FCursor.RecordCount)
            {
                FSameKeyRecordIndex = 0;
                // Finds the in-order successor. With a right subtree, it is that subtree's
                // leftmost node. Otherwise the loop climbs while arriving from a right child.
                // Climbing past the root leaves the cursor null, which marks the end; from the
                // rightmost node every step up comes from a right child, so this always happens
                // there.
                if (FCursor.Right != null)
                {
                    FCursor = FCursor.Right;
                    while (FCursor.Left != null)
                    {
                        FCursor = FCursor.Left;
                    }
                }
                else
                {
                    TGSPIndexRecordNode prevCursor = FCursor;
                    FCursor = FCursor.Parent;
                    while (FCursor != null && FCursor.Right == prevCursor)
                    {
                        prevCursor = FCursor;
                        FCursor = FCursor.Parent;
                    }
                }
            }
        }

        public void Prior()
        {
            if (FCursor == null)
            {
                BRITETIXException.BRITETIXIndexFileError("索引文件当前游标为空，无法执行该操作", FIndexFile, 9003);
            }
            // Mirror of Next: only after the node's first record does the cursor move. It goes to
            // the rightmost node of the left subtree, or else to the first ancestor reached from
            // its right child.
            FSameKeyRecordIndex = FSameKeyRecordIndex - 1;
            if (FSameKeyRecordIndex < 0)
            {
                if (FCursor.Left != null)
                {
                    FCursor = FCursor.Left;
                    while (FCursor.Right != null)
                    {
                        FCursor = FCursor.Right;
                    }
                }
                else
                {
                    TGSPIndexRecordNode prevCursor = FCursor;
                    FCursor = FCursor.Parent;
                    while (FCursor != null && FCursor.Right != prevCursor)
                    {
                        prevCursor = FCursor;
                        FCursor = FCursor.Parent;
                    }
                }
                // Stepping before the first record gives a null cursor with index 0, the same
                // state First leaves on an empty tree.
                if (FCursor == null)
                {
                    FSameKeyRecordIndex = 0;
                    return;
                }
                FSameKeyRecordIndex = FCursor.RecordCount - 1;
            }
        }

        public Boolean Seek(Object AKeyValue, TGSPSeekFlag ASeekFlag)
        {
            Boolean ret;
            Object v = AKeyValue;
            // Integer fields use IntSeek, and the key must then be a boxed Int32, since unboxing
            // fails for any other boxed type. Null keys and other field types go through VarSeek.
            if (v != null && FIndexFile.FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger)
            {
                ret = FIndexFile.IntSeek((Int32)v, out FCursor, out FSameKeyRecordIndex, ASeekFlag);
            }
            else
            {
                ret = FIndexFile.VarSeek(v, out FCursor, out FSameKeyRecordIndex, ASeekFlag);
            }
            return ret;
        }



        #region IGSPIndexFileIterator implement

        IGSPRecord IGSPIndexFileIterator.Current
        {
            get { return this.Current; }
            // Interface callers must pass a TGSPRecord; any other IGSPRecord fails the cast.
            set { this.Current = (TGSPRecord)value; }
        }

        #endregion
    }

    #endregion
}
