/*
 * Keeps a red-black tree index over one field of a table owned by a TGSPIndexFiles, where each
 * tree node groups every record that shares one key value. The constructor picks the field schema
 * from the owner's table and calls Rebuild, which clears the tree and feeds each table record
 * through AddRecord. AddRecord either appends to the node with an equal key or links a new red
 * node and rebalances with rotations. RemoveRecord takes a record out of its node and unlinks the
 * node only once it is empty, then recolors. Exact lookups and five seek modes return a node plus
 * a position inside that node's record list.
 */
using System;
using System.Collections.Generic;
using Braletor.Common;
using Braletor.GEP.Core;
using System.Drawing;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core {
    /// <summary>
    /// Index over one field. FNodeCount counts distinct key nodes, not records, so ten records
    /// sharing one key add one to it.
    /// </summary>
    public class TGSPIndexFile : IGSPIndexFile {
        private TGSPIndexFiles FOwner;
        public TGSPFieldSchema FieldSchema;
        private TGSPIndexRecordNode FRoot;
        /// <summary>
        /// Shared cursor handed out by Iterator; Clear resets it, so it has to exist before the
        /// first Rebuild.
        /// </summary>
        private TGSPIndexFileIterator FIterator;
        private int FNodeCount;

        #region Public Properties
        public IGSPIndexFileIterator Iterator {
            get { return FIterator; }
        }

        public TGSPIndexRecordNode Root {
            get { return FRoot; }
        }

        public int NodeCount {
            get { return FNodeCount; }
        }

        public string IndexName {
            get { return FieldSchema.FieldName; }
        }

        public int FieldIndex {
            get { return FieldSchema.Index; }
        }

        public object Tag {
            get;
            set;
        }
        #endregion Public Properties

        /// <summary>
        /// The iterator is created before Rebuild because Rebuild calls Clear, which calls
        /// FIterator.ClearCursor; in the other order that call would hit a null field.
        /// </summary>
        public TGSPIndexFile(TGSPIndexFiles AOwner, int AFieldIndex) {
            BRITETIXDebug.Assert(AOwner != null, "");
            FOwner = AOwner;
            FieldSchema = AOwner.FTable.TableSchema.FieldSchemas[AFieldIndex];
            this.FIterator = new TGSPIndexFileIterator(this);
            Rebuild();
        }

        /// <summary>
        /// Null-key insertion search: it only walks left from the root, returning the first
        /// null-flagged node on that path so the record joins it. If none is found, ASave ends as
        /// the leftmost node with LessThan, so the new null node becomes its left child and null
        /// keys collect at the left end of the tree. On an empty tree ASave stays null.
        /// </summary>
        private TGSPIndexRecordNode AddRecord_FindNullKeyNode(out TGSPIndexRecordNode ASave, out TGSPCompareResult ACompareResult) {
            ACompareResult = TGSPCompareResult.gcrEqual;
            ASave = null;
            TGSPIndexRecordNode result = FRoot;
            while (result != null) {
                ASave = result;
                if (ASave.FIsNull){
                    ACompareResult = TGSPCompareResult.gcrEqual;
                    return result;
                }
                ACompareResult = TGSPCompareResult.gcrLessThan;
                result = result.Left;
            }
            return result;
        }

        /// <summary>
        /// Integer insertion search. A null node always compares as GreaterThan, so any integer key
        /// passes to the right of nulls. The result of CompareValue is cast straight to
        /// TGSPCompareResult and read as the new key relative to the node: key 5 against node 8
        /// gives LessThan and goes left. It returns the equal node, or null with ASave as the last
        /// node visited and ACompareResult telling on which side of it the empty slot lies.
        /// </summary>
        private TGSPIndexRecordNode AddRecord_FindIntKeyNode(int AKeyValue, out TGSPIndexRecordNode ASave, out TGSPCompareResult ACompareResult) {
            ACompareResult = TGSPCompareResult.gcrEqual;
            ASave = null;
            TGSPIndexRecordNode result = FRoot;
            while (result != null) {
                ASave = result;
                if ((ASave as TGSPIntKeyIndexRecordNode).IsNull) {
                    ACompareResult = TGSPCompareResult.gcrGreaterThan;
                } else {
                    ACompareResult = (TGSPCompareResult)GrandSysUtils.CompareValue((double)AKeyValue,
                        ((TGSPIntKeyIndexRecordNode)ASave).KeyValue);
                }
                switch (ACompareResult) {
                    case TGSPCompareResult.gcrLessThan:
                        result = result.Left;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        result = result.Right;
                        break;
                    case TGSPCompareResult.gcrEqual:
                    default:
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// String insertion search against the first record of each node, since all records in a
        /// node share its key. string.Compare ignores case when the schema is not case-sensitive,
        /// so "abc" and "ABC" then land in the same node.
        /// </summary>
        private TGSPIndexRecordNode AddRecord_FindStrKeyNode(string AKeyValue, out TGSPIndexRecordNode ASave, out TGSPCompareResult ACompareResult) {
            ACompareResult = TGSPCompareResult.gcrEqual;
            ASave = null;
            TGSPIndexRecordNode result = FRoot;
            while (result != null) {
                ASave = result;
                int i;
                string s = ASave.GetRecords(0).GetStringVal(FieldSchema);
                i = string.Compare(AKeyValue, s, !FieldSchema.CaseSensitive);
                if (i == 0) {
                    ACompareResult = TGSPCompareResult.gcrEqual;
                } else {
                    if (i < 0) {
                        ACompareResult = TGSPCompareResult.gcrLessThan;
                    } else {
                        ACompareResult = TGSPCompareResult.gcrGreaterThan;
                    }
                }
                switch (ACompareResult) {
                    case TGSPCompareResult.gcrLessThan:
                        result = result.Left;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        result = result.Right;
                        break;
                    case TGSPCompareResult.gcrEqual:
                    default:
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Fallback search for other data types, using the record's own CompareFieldVal, which is
        /// read as the new record's value relative to the node's first record.
        /// </summary>
        private TGSPIndexRecordNode AddRecord_FindOtherKeyNode(out TGSPIndexRecordNode ASave, out TGSPCompareResult ACompareResult, TGSPRecord ARecord) {
            ACompareResult = TGSPCompareResult.gcrEqual;
            ASave = null;
            TGSPIndexRecordNode result = FRoot;
            while (result != null) {
                ASave = result;
                ACompareResult = ARecord.CompareFieldVal(ASave.GetRecords(0), FieldSchema, FieldSchema);
                switch (ACompareResult) {
                    case TGSPCompareResult.gcrLessThan:
                        result = result.Left;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        result = result.Right;
                        break;
                    case TGSPCompareResult.gcrEqual:
                    default:
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Inserts one record: it finds the equal-key node or the parent of the empty slot, then
        /// adds a red node and restores the red-black rules.
        /// </summary>
        public void AddRecord(TGSPRecord ARecord) {
            BRITETIXDebug.Assert(ARecord != null, "");
            TGSPIndexRecordNode tmpParentNode;
            TGSPIndexRecordNode parentNode = null;
            TGSPIndexRecordNode tmpResult;
            TGSPCompareResult compareResult = TGSPCompareResult.gcrEqual;
            int intKeyValue = 0;
            // The null flag chooses the search ahead of the data type, so a null value never
            // reaches the typed getters below.
            bool isNull = ARecord.GetNullVal(FieldSchema);
            if (isNull){
                tmpResult = AddRecord_FindNullKeyNode(out parentNode, out compareResult);
            } else {
                switch (FieldSchema.BaseDataType) {
                    case TGSPBaseDataType.bdtInteger:
                        intKeyValue = ARecord.GetIntegerVal(FieldSchema);
                        tmpResult = AddRecord_FindIntKeyNode(intKeyValue, out parentNode, out compareResult);
                        break;
                    case TGSPBaseDataType.bdtString:
                        tmpResult = AddRecord_FindStrKeyNode(ARecord.GetStringVal(FieldSchema), out parentNode, out compareResult);
                        break;
                    default:
                        tmpResult = AddRecord_FindOtherKeyNode(out parentNode, out compareResult, ARecord);
                        break;
                }
            }
            // An existing node with an equal key only gains the record. Shape, colors and
            // FNodeCount stay unchanged.
            if (tmpResult != null) {
                tmpResult.Add(ARecord);
                return;

            }
            // Integer fields get nodes that store the key as an int, so IntCompare can read it
            // without touching a record. A null integer record keeps KeyValue 0, but its null flag
            // makes every comparison skip that value.
            if (FieldSchema.BaseDataType != TGSPBaseDataType.bdtInteger) {
                tmpParentNode = new TGSPIndexRecordNode(ARecord, isNull);
            } else {
                tmpParentNode = new TGSPIntKeyIndexRecordNode(ARecord, isNull);
                (tmpParentNode as TGSPIntKeyIndexRecordNode).KeyValue = intKeyValue;
            }
            FNodeCount++;
            tmpParentNode.Parent = parentNode;
            // parentNode is null only when the search never entered the loop, which means the tree
            // was empty.
            if (parentNode == null) {
                FRoot = tmpParentNode;
            } else {
                // The last comparison made during the search tells which child slot of the parent
                // was empty.
                if (compareResult == TGSPCompareResult.gcrLessThan) {
                    parentNode.Left = tmpParentNode;
                } else {
                    parentNode.Right = tmpParentNode;
                }
            }
            // A new node starts red so black heights stay equal. The loop then removes any
            // red-parent-red-child pair.
            tmpParentNode.Color = TGSPTreeColor.tcRed;
            while ((tmpParentNode != FRoot) && (tmpParentNode.Parent.Color == TGSPTreeColor.tcRed)) {
                // Parent is a left child, so the uncle is the grandparent's right child.
                if ((tmpParentNode.Parent.Parent != null) && (tmpParentNode.Parent == tmpParentNode.Parent.Parent.Left)) {
                    tmpResult = tmpParentNode.Parent.Parent.Right;
                    // Red uncle: push the red up by coloring parent and uncle black and the
                    // grandparent red, then keep checking from the grandparent, two levels up.
                    if ((tmpResult != null) && (tmpResult.Color == TGSPTreeColor.tcRed)) {
                        tmpParentNode.Parent.Color = TGSPTreeColor.tcBlack;
                        tmpResult.Color = TGSPTreeColor.tcBlack;
                        tmpParentNode.Parent.Parent.Color = TGSPTreeColor.tcRed;
                        tmpParentNode = tmpParentNode.Parent.Parent;
                    } else {
                        // Black or missing uncle with the node as an inner right child: a left
                        // rotation at the parent turns it into the outer shape, and the old parent
                        // becomes the node being fixed.
                        if (tmpParentNode == tmpParentNode.Parent.Right){
                            tmpParentNode = tmpParentNode.Parent;
                            RotateLeft(tmpParentNode);
                        }
                        // Outer shape: recoloring and a right rotation at the grandparent end the
                        // loop, because the new subtree top is black.
                        tmpParentNode.Parent.Color = TGSPTreeColor.tcBlack;
                        tmpParentNode.Parent.Parent.Color = TGSPTreeColor.tcRed;
                        RotateRight(tmpParentNode.Parent.Parent);
                    }
                } else {
                    // Mirror case, parent as a right child. The grandparent test guards the uncle
                    // lookup.
                    if (tmpParentNode.Parent.Parent == null) {
                        tmpResult = null;
                    } else {
                        tmpResult = tmpParentNode.Parent.Parent.Left;
                    }
                    if ((tmpResult != null) && (tmpResult.Color == TGSPTreeColor.tcRed)) {
                        tmpParentNode.Parent.Color = TGSPTreeColor.tcBlack;
                        tmpResult.Color = TGSPTreeColor.tcBlack;
                        tmpParentNode.Parent.Parent.Color = TGSPTreeColor.tcRed;
                        tmpParentNode = tmpParentNode.Parent.Parent;
                    } else {
                        if (tmpParentNode == tmpParentNode.Parent.Left){
                            tmpParentNode = tmpParentNode.Parent;
                            RotateRight(tmpParentNode);
                        }
                        tmpParentNode.Parent.Color = TGSPTreeColor.tcBlack;
                        // The guard covers a missing grandparent; RotateLeft returns at once when
                        // handed null.
                        if (tmpParentNode.Parent.Parent != null){
                            tmpParentNode.Parent.Parent.Color = TGSPTreeColor.tcRed;
                        }
                        RotateLeft(tmpParentNode.Parent.Parent);
                    }
                }
            }
            // The root always ends black, which undoes a red root left by moving the red up.
            FRoot.Color = TGSPTreeColor.tcBlack;
        }

        /// <summary>
        /// Empties the tree without recursion: it descends to a leaf, detaches it from its parent,
        /// climbs back, and repeats until the root itself is a leaf, then drops FRoot.
        /// </summary>
        public void Clear() {
            TGSPIndexRecordNode tmpNode = FRoot;
            while (tmpNode != null) {
                if (tmpNode.Left != null) {
                    tmpNode = tmpNode.Left;
                } else {
                    if (tmpNode.Right != null) {
                        tmpNode = tmpNode.Right;
                    } else {
                        if (tmpNode.Parent == null) {
                            tmpNode = null;
                            FRoot = null;
                        } else {
                            TGSPIndexRecordNode tmpParentNode = tmpNode;
                            tmpNode = tmpNode.Parent;
                            if (tmpParentNode == tmpNode.Right) {
                                tmpNode.Right = null;
                            } else {
                                tmpNode.Left = null;
                            }
                        }
                    }
                }
            }
            // The shared cursor could still point into the discarded nodes, so it is reset here
            // along with the count.
            FIterator.ClearCursor();
            FNodeCount = 0;
        }

        /// <summary>
        /// Exact lookup by another record's field value, using the generic comparison for every
        /// data type. It returns the node holding that key or null.
        /// </summary>
        public TGSPIndexRecordNode Find(TGSPRecord ARecord) {
            TGSPIndexRecordNode Result = FRoot;
            while ((Result != null) && (Result.GetRecords(0) != null)) {
                switch (ARecord.CompareFieldVal(Result.GetRecords(0), FieldSchema, FieldSchema)) {
                    case TGSPCompareResult.gcrLessThan:
                        Result = Result.Left;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        Result = Result.Right;
                        break;
                    case TGSPCompareResult.gcrEqual:
                    default:
                        return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns every record in the node matching the key, or null, not an empty list, when no
        /// node matches. For an integer field a non-null key is unboxed as int, so it has to be a
        /// boxed int; other keys or fields go through VarFind.
        /// </summary>
        public List<IGSPRecord> GetRecords(object AKeyValue) {
            List<IGSPRecord> result = new List<IGSPRecord>();
            TGSPIndexRecordNode tmpNode;
            int i;
            object v;
            if (AKeyValue == null) {
                v = null;
            } else {
                v = AKeyValue;
            }
            if ((v == null) || (FieldSchema.BaseDataType != TGSPBaseDataType.bdtInteger)) {
                tmpNode = VarFind(v);
            } else {
                tmpNode = IntFind((int)v);
            }
            if (tmpNode == null) {
                result = null;
            } else {
                for (i = 0; i < tmpNode.RecordCount; i++) {
                    result.Add(tmpNode.GetRecords(i));
                }
            }
            return result;
        }

        /// <summary>
        /// Compares in the opposite direction to the AddRecord searches: the result is the node
        /// relative to the key. Node 3 against key 7 gives LessThan. A null node is always
        /// LessThan, so nulls rank below every integer.
        /// </summary>
        public TGSPCompareResult IntCompare(TGSPIntKeyIndexRecordNode ANode, int AKeyValue) {
            TGSPCompareResult result;
            if (ANode.IsNull) {
                result = TGSPCompareResult.gcrLessThan;
            } else {
                int i = ANode.KeyValue.CompareTo(AKeyValue);
                if (i == 0) {
                    result = TGSPCompareResult.gcrEqual;
                } else {
                    if (i > 0) {
                        result = TGSPCompareResult.gcrGreaterThan;
                    } else {
                        result = TGSPCompareResult.gcrLessThan;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Because IntCompare reports the node relative to the key, LessThan means the node is too
        /// small and the walk goes right.
        /// </summary>
        public TGSPIndexRecordNode IntFind(int AKeyValue) {
            BRITETIXDebug.Assert(FieldSchema.BaseDataType == TGSPBaseDataType.bdtInteger, "");
            TGSPIndexRecordNode Result = FRoot;
            while (Result != null) {
                switch (IntCompare(Result as TGSPIntKeyIndexRecordNode, AKeyValue)) {
                    case TGSPCompareResult.gcrLessThan:
                        Result = Result.Right;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        Result = Result.Left;
                        break;
                    case TGSPCompareResult.gcrEqual:
                    default:
                        return Result;
                }
            }
            return Result;
        }

        /// <summary>
        /// Equal seek: the node with exactly this key, positioned at its first record.
        /// </summary>
        public bool IntSeek_DoSeekEqual(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ASameKeyRecordIndex = 0;
            ANode = IntFind(AKeyValue);
            bool Result = (ANode != null);
            return Result;
        }

        /// <summary>
        /// Finds the smallest key strictly above the value. Each node greater than the value is
        /// remembered before going left to look for a smaller one, and other nodes send the walk
        /// right. With keys 2, 5 and 9, seeking above 5 ends on 9.
        /// </summary>
        public bool IntSeek_DoSeekGreaterThan(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            while (tmpNode != null) {
                if (IntCompare(tmpNode as TGSPIntKeyIndexRecordNode, AKeyValue) == TGSPCompareResult.gcrGreaterThan) {
                    ANode = tmpNode;
                    tmpNode = tmpNode.Left;
                } else {
                    tmpNode = tmpNode.Right;
                }
            }
            Result = (ANode != null);
            ASameKeyRecordIndex = 0;
            return Result;
        }

        /// <summary>
        /// Like the greater-than seek, but an equal node ends the walk at once and is the answer.
        /// </summary>
        public bool IntSeek_DoSeekGreaterEqual(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            bool continueSearch = true;
            while ((tmpNode != null) && (continueSearch != false)) {
                switch (IntCompare(tmpNode as TGSPIntKeyIndexRecordNode, AKeyValue)) {
                    case TGSPCompareResult.gcrGreaterThan:
                        ANode = tmpNode;
                        tmpNode = tmpNode.Left;
                        break;
                    case TGSPCompareResult.gcrLessThan:
                        tmpNode = tmpNode.Right;
                        break;
                    default:
                        continueSearch = false;
                        ANode = tmpNode;
                        break;
                }
            }
            Result = (ANode != null);
            ASameKeyRecordIndex = 0;
            return Result;
        }

        /// <summary>
        /// Finds the largest key strictly below the value and positions at its last record, so a
        /// backward scan starts at the end of that group. Null nodes compare as LessThan, so with
        /// keys null and 3, seeking below 1 returns the null node.
        /// </summary>
        public bool IntSeek_DoSeekLessThan(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            while (tmpNode != null) {
                if (IntCompare(tmpNode as TGSPIntKeyIndexRecordNode, AKeyValue) == TGSPCompareResult.gcrLessThan) {
                    ANode = tmpNode;
                    tmpNode = tmpNode.Right;
                } else {
                    tmpNode = tmpNode.Left;
                }
            }
            Result = (ANode != null);
            if (Result) {
                // RecordCount asserts the node is not empty, and the last index is one less than
                // it.
                ASameKeyRecordIndex = ANode.RecordCount - 1;
            } else {
                ASameKeyRecordIndex = 0;
            }
            return Result;
        }

        /// <summary>
        /// Like the less-than seek, but an equal node is taken at once, still positioned at its
        /// last record.
        /// </summary>
        public bool IntSeek_DoSeekLessEqual(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            bool continueSearch = true;
            while ((tmpNode != null) && (continueSearch != false)) {
                switch (IntCompare(tmpNode as TGSPIntKeyIndexRecordNode, AKeyValue)) {
                    case TGSPCompareResult.gcrLessThan:
                        ANode = tmpNode;
                        tmpNode = tmpNode.Right;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        tmpNode = tmpNode.Left;
                        break;
                    default:
                        continueSearch = false;
                        ANode = tmpNode;
                        break;
                }
            }
            Result = (ANode != null);
            if (Result) {
                ASameKeyRecordIndex = ANode.RecordCount - 1;
            } else {
                ASameKeyRecordIndex = 0;
            }
            return Result;
        }

        /// <summary>
        /// Dispatches on the seek flag. Every known flag overwrites the starting index of -1; an
        /// unknown flag asserts and returns false with a null node and index -1.
        /// </summary>
        public bool IntSeek(int AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex, TGSPSeekFlag ASeekFlag) {
            ANode = null;
            ASameKeyRecordIndex = -1;
            bool result;
            switch (ASeekFlag) {
                case TGSPSeekFlag.sfEqual:
                    result = IntSeek_DoSeekEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfGreaterThan:
                    result = IntSeek_DoSeekGreaterThan(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfGreaterEqual:
                    result = IntSeek_DoSeekGreaterEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfLessThan:
                    result = IntSeek_DoSeekLessThan(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfLessEqual:
                    result = IntSeek_DoSeekLessEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives a new iterator with its own cursor, apart from the shared one that Clear resets.
        /// </summary>
        public IGSPIndexFileIterator NewIterator() {
            IGSPIndexFileIterator result = new TGSPIndexFileIterator(this);
            return result;
        }

        /// <summary>
        /// Rebuilds from the owner's table in table order, so the index reflects the table as it
        /// stands at this call.
        /// </summary>
        public void Rebuild() {
            Clear();
            for (int i = 0; i < FOwner.FTable.RecordCount; i++) {
                AddRecord(FOwner.FTable[i]);
            }
        }

        /// <summary>
        /// Delete fix-up. ANode carries one missing black. Each pass either moves that deficit up
        /// to the parent, when the sibling and both its children are black, or settles it with
        /// rotations and then sets ANode to the root to end the loop. The closing line colors the
        /// final node black, which absorbs the deficit at a red node or at the root.
        /// </summary>
        public void RemoveRecord_Correction(TGSPIndexRecordNode ANode) {
            while ((ANode != FRoot) && (ANode.Color == TGSPTreeColor.tcBlack)) {
                TGSPIndexRecordNode tmpSibling;
                if (ANode == ANode.Parent.Left) {
                    tmpSibling = ANode.Parent.Right;
                    BRITETIXDebug.Assert(tmpSibling != null, "");
                    // Red sibling: a rotation at the parent makes the sibling black, so the cases
                    // below can assume that.
                    if (tmpSibling.Color == TGSPTreeColor.tcRed) {
                        tmpSibling.Color = TGSPTreeColor.tcBlack;
                        ANode.Parent.Color = TGSPTreeColor.tcRed;
                        RotateLeft(ANode.Parent);
                        tmpSibling = ANode.Parent.Right;
                    }
                    if (((tmpSibling.Left == null) || (tmpSibling.Left.Color == TGSPTreeColor.tcBlack))
                        && ((tmpSibling.Right == null) || (tmpSibling.Right.Color == TGSPTreeColor.tcBlack))) {
                        tmpSibling.Color = TGSPTreeColor.tcRed;
                        ANode = ANode.Parent;
                    } else {
                        // Only the near nephew is red: a rotation at the sibling moves the red to
                        // the far side first.
                        if ((tmpSibling.Right == null) || (tmpSibling.Right.Color == TGSPTreeColor.tcBlack)) {
                            tmpSibling.Left.Color = TGSPTreeColor.tcBlack;
                            tmpSibling.Color = TGSPTreeColor.tcRed;
                            RotateRight(tmpSibling);
                            tmpSibling = ANode.Parent.Right;
                        }
                        // The sibling takes the parent's color, and parent and far nephew turn
                        // black; one rotation at the parent restores the black count on both
                        // sides.
                        tmpSibling.Color = ANode.Parent.Color;
                        ANode.Parent.Color = TGSPTreeColor.tcBlack;
                        if (tmpSibling.Right != null) {
                            tmpSibling.Right.Color = TGSPTreeColor.tcBlack;
                        }
                        RotateLeft(ANode.Parent);
                        ANode = FRoot;
                    }
                } else {
                    // Mirror of the left-child case, with the sibling on the left.
                    tmpSibling = ANode.Parent.Left;
                    BRITETIXDebug.Assert(tmpSibling != null, "");
                    if (tmpSibling.Color == TGSPTreeColor.tcRed) {
                        tmpSibling.Color = TGSPTreeColor.tcBlack;
                        ANode.Parent.Color = TGSPTreeColor.tcRed;
                        RotateRight(ANode.Parent);
                        tmpSibling = ANode.Parent.Left;
                    }
                    if (((tmpSibling.Left == null) || (tmpSibling.Left.Color == TGSPTreeColor.tcBlack))
                        && ((tmpSibling.Right == null) || (tmpSibling.Right.Color == TGSPTreeColor.tcBlack))) {
                        tmpSibling.Color = TGSPTreeColor.tcRed;
                        ANode = ANode.Parent;
                    } else {
                        if ((tmpSibling.Left == null) || (tmpSibling.Left.Color == TGSPTreeColor.tcBlack)) {
                            tmpSibling.Right.Color = TGSPTreeColor.tcBlack;
                            tmpSibling.Color = TGSPTreeColor.tcRed;
                            RotateLeft(tmpSibling);
                            tmpSibling = ANode.Parent.Left;
                        }
                        tmpSibling.Color = ANode.Parent.Color;
                        ANode.Parent.Color = TGSPTreeColor.tcBlack;
                        if (tmpSibling.Left != null) {
                            tmpSibling.Left.Color = TGSPTreeColor.tcBlack;
                        }
                        RotateRight(ANode.Parent);
                        ANode = FRoot;
                    }
                }
            }
            ANode.Color = TGSPTreeColor.tcBlack;
        }

        /// <summary>
        /// Removes one record. The tree changes only when the record's node becomes empty; a node
        /// that still holds records is left in place.
        /// </summary>
        public void RemoveRecord(TGSPRecord ARecord) {
            BRITETIXDebug.Assert(ARecord != null, "");
            TGSPIndexRecordNode tmpSave = Find(ARecord);
            if (tmpSave == null) {
                return;
            }
            tmpSave.Remove(ARecord);
            if ((tmpSave.IndexRecord != null) && (tmpSave.IndexRecord.Count != 0)) {
                return;
            }
            TGSPIndexRecordNode tmpSave2;
            TGSPIndexRecordNode tmpSave1;
            // With fewer than two children the node itself is spliced out. Otherwise its in-order
            // successor, the leftmost node of the right subtree, is spliced out and its contents
            // are moved later.
            if ((tmpSave.Left == null) || (tmpSave.Right == null)) {
                tmpSave2 = tmpSave;
            } else {
                if (tmpSave.Right != null) {
                    tmpSave2 = tmpSave.Right;
                    while (tmpSave2.Left != null) {
                        tmpSave2 = tmpSave2.Left;
                    }
                } else {
                    tmpSave2 = tmpSave.Parent;
                    while ((tmpSave2 != null) && (tmpSave == tmpSave2.Right)) {
                        tmpSave = tmpSave2;
                        tmpSave2 = tmpSave2.Parent;
                    }
                }
            }
            // The spliced node has at most one child, and that child, or nothing, takes its place
            // under the parent.
            if (tmpSave2.Left != null) {
                tmpSave1 = tmpSave2.Left;
            } else {
                tmpSave1 = tmpSave2.Right;
            }
            if (tmpSave1 != null) {
                tmpSave1.Parent = tmpSave2.Parent;
                if (tmpSave2.Parent == null) {
                    FRoot = tmpSave1;
                } else {
                    if (tmpSave2 == tmpSave2.Parent.Left){
                        tmpSave2.Parent.Left = tmpSave1;
                    } else {
                        tmpSave2.Parent.Right = tmpSave1;
                    }
                }
                // Removing a black node leaves one path short of a black, so the fix-up starts
                // from the child that replaced it.
                if (tmpSave2.Color == TGSPTreeColor.tcBlack){
                    RemoveRecord_Correction(tmpSave1);
                }
            } else {
                // With no child, the node stays attached during the fix-up so it can stand in for
                // the empty slot, and only then is it cut from its parent.
                if (tmpSave2.Parent == null) {
                    FRoot = null;
                } else {
                    if (tmpSave2.Color == TGSPTreeColor.tcBlack){
                        RemoveRecord_Correction(tmpSave2);
                    }
                    if (tmpSave2.Parent != null) {
                        if (tmpSave2 == tmpSave2.Parent.Left) {
                            tmpSave2.Parent.Left = null;
                        } else {
                            if (tmpSave2 == tmpSave2.Parent.Right){
                                tmpSave2.Parent.Right = null;
                            }
                        }
                    }
                }
            }
            // When the successor was spliced out, its records, null flag and integer key move into
            // the emptied node, which stays in the tree. This keeps the key order without
            // relinking nodes.
            if (tmpSave != tmpSave2) {
                BRITETIXDebug.Assert(tmpSave.IndexRecord.Count == 0, "");
                tmpSave.IndexRecord.AddRange(tmpSave2.IndexRecord);
                tmpSave.IsNull = tmpSave2.IsNull;
                if (tmpSave as TGSPIntKeyIndexRecordNode != null) {
                    (tmpSave as TGSPIntKeyIndexRecordNode).KeyValue = (tmpSave2 as TGSPIntKeyIndexRecordNode).KeyValue;
                }
                tmpSave2.IndexRecord.Clear();
            }
            // One distinct key is gone from the tree.
            FNodeCount--;
        }

        /// <summary>
        /// Left rotation: the right child rises into ANode's place, and its old left subtree
        /// becomes ANode's right. When ANode was the root, FRoot follows. A null ANode is ignored,
        /// which covers the missing grandparent case in AddRecord.
        /// </summary>
        private void RotateLeft(TGSPIndexRecordNode ANode) {
            if (ANode == null) {
                return;
            }
            TGSPIndexRecordNode tmpSave = ANode.Right;
            ANode.Right = tmpSave.Left;
            if (tmpSave.Left != null) {
                tmpSave.Left.Parent = ANode;
            }
            tmpSave.Parent = ANode.Parent;
            if (ANode.Parent == null) {
                FRoot = tmpSave;
            } else {
                if (ANode.Parent.Left == ANode) {
                    ANode.Parent.Left = tmpSave;
                } else {
                    ANode.Parent.Right = tmpSave;
                }
            }
            tmpSave.Left = ANode;
            ANode.Parent = tmpSave;
        }

        /// <summary>
        /// Mirror of RotateLeft: the left child rises, and its old right subtree moves under ANode.
        /// </summary>
        private void RotateRight(TGSPIndexRecordNode ANode) {
            if (ANode == null) {
                return;
            }
            TGSPIndexRecordNode tmpSave = ANode.Left;
            ANode.Left = tmpSave.Right;
            if (tmpSave.Right != null) {
                tmpSave.Right.Parent = ANode;
            }
            tmpSave.Parent = ANode.Parent;
            if (ANode.Parent == null) {
                FRoot = tmpSave;
            } else {
                if (ANode.Parent.Right == ANode) {
                    ANode.Parent.Right = tmpSave;
                } else {
                    ANode.Parent.Left = tmpSave;
                }
            }
            tmpSave.Right = ANode;
            ANode.Parent = tmpSave;
        }

        /// <summary>
        /// Finds this exact record: first the node with its key, then a binary search inside that
        /// node's same-key list. On any miss both outputs reset to null and 0.
        /// </summary>
        public bool Seek(TGSPRecord ARecord, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            bool Result = false;
            ASameKeyRecordIndex = 0;
            ANode = Find(ARecord);
            if (ANode == null) {
                return Result;
            }
            Result = ANode.IndexRecord.BinSearch(ARecord, out ASameKeyRecordIndex);
            if (!Result) {
                ANode = null;
                ASameKeyRecordIndex = 0;
            }
            return Result;
        }

        /// <summary>
        /// Reports the record's field relative to the key, the same direction as IntCompare.
        /// </summary>
        private TGSPCompareResult VarCompare(TGSPRecord ARecord, object AKeyValue) {
            TGSPCompareResult Result = ARecord.CompareFieldVal(FieldSchema, AKeyValue);
            return Result;
        }

        /// <summary>
        /// Lookup by a loose key value: a record below the key sends the walk right. A node with no
        /// first record ends the search with null.
        /// </summary>
        public TGSPIndexRecordNode VarFind(object AKeyValue) {
            TGSPIndexRecordNode Result = FRoot;
            while (Result != null) {
                TGSPRecord tmpRecord = Result.GetRecords(0);
                if (tmpRecord == null) {
                    Result = null;
                } else {
                    switch (VarCompare(tmpRecord, AKeyValue)) {
                        case TGSPCompareResult.gcrLessThan:
                            Result = Result.Right;
                            break;
                        case TGSPCompareResult.gcrGreaterThan:
                            Result = Result.Left;
                            break;
                        case TGSPCompareResult.gcrEqual:
                        default:
                            return Result;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// Returns only the first record of the matching node, or null when nothing matches.
        /// </summary>
        public TGSPRecord FindRecord(object AKeyValue) {
            TGSPRecord result;
            TGSPIndexRecordNode node = VarFind(AKeyValue);
            if (node != null) {
                result = node.GetRecords(0);
            } else {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// The VarSeek modes mirror the IntSeek ones, but compare through VarCompare against each
        /// node's first record instead of a stored int key.
        /// </summary>
        public bool VarSeek_DoSeekEqual(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ASameKeyRecordIndex = 0;
            ANode = VarFind(AKeyValue);
            bool Result = (ANode != null);
            return Result;
        }

        /// <summary>
        /// Smallest key strictly above the value, positioned at its first record.
        /// </summary>
        public bool VarSeek_DoSeekGreaterThan(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            while (tmpNode != null) {
                if (VarCompare(tmpNode.GetRecords(0), AKeyValue) == TGSPCompareResult.gcrGreaterThan) {
                    ANode = tmpNode;
                    tmpNode = tmpNode.Left;
                } else {
                    tmpNode = tmpNode.Right;
                }
            }
            Result = (ANode != null);
            ASameKeyRecordIndex = 0;
            return Result;
        }

        /// <summary>
        /// Smallest key at or above the value; an equal node ends the walk at once.
        /// </summary>
        public bool VarSeek_DoSeekGreaterEqual(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            bool continueSearch = true;
            while ((tmpNode != null) && (continueSearch != false)) {
                switch (VarCompare(tmpNode.GetRecords(0), AKeyValue)) {
                    case TGSPCompareResult.gcrGreaterThan:
                        ANode = tmpNode;
                        tmpNode = tmpNode.Left;
                        break;
                    case TGSPCompareResult.gcrLessThan:
                        tmpNode = tmpNode.Right;
                        break;
                    default:
                        continueSearch = false;
                        ANode = tmpNode;
                        break;
                }
            }
            Result = (ANode != null);
            ASameKeyRecordIndex = 0;
            return Result;
        }

        /// <summary>
        /// Largest key strictly below the value, positioned at its last record.
        /// </summary>
        public bool VarSeek_DoSeekLessThan(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            while (tmpNode != null) {
                if (VarCompare(tmpNode.GetRecords(0), AKeyValue) == TGSPCompareResult.gcrLessThan) {
                    ANode = tmpNode;
                    tmpNode = tmpNode.Right;
                } else {
                    tmpNode = tmpNode.Left;
                }
            }
            Result = (ANode != null);
            if (Result) {
                ASameKeyRecordIndex = ANode.RecordCount - 1;
            } else {
                ASameKeyRecordIndex = 0;
            }
            return Result;
        }

        /// <summary>
        /// Largest key at or below the value, positioned at its last record.
        /// </summary>
        public bool VarSeek_DoSeekLessEqual(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex) {
            ANode = null;
            bool Result;
            TGSPIndexRecordNode tmpNode = FRoot;
            bool continueSearch = true;
            while ((tmpNode != null) && (continueSearch != false)) {
                switch (VarCompare(tmpNode.GetRecords(0), AKeyValue)) {
                    case TGSPCompareResult.gcrLessThan:
                        ANode = tmpNode;
                        tmpNode = tmpNode.Right;
                        break;
                    case TGSPCompareResult.gcrGreaterThan:
                        tmpNode = tmpNode.Left;
                        break;
                    default:
                        continueSearch = false;
                        ANode = tmpNode;
                        break;
                }
            }
            Result = (ANode != null);
            if (Result) {
                ASameKeyRecordIndex = ANode.RecordCount - 1;
            } else {
                ASameKeyRecordIndex = 0;
            }
            return Result;
        }

        /// <summary>
        /// Dispatches on the seek flag in the same way as IntSeek, with the same -1 start and the
        /// same handling of an unknown flag.
        /// </summary>
        internal bool VarSeek(object AKeyValue, out TGSPIndexRecordNode ANode, out int ASameKeyRecordIndex, TGSPSeekFlag ASeekFlag) {
            ANode = null;
            ASameKeyRecordIndex = -1;
            bool result;
            switch (ASeekFlag) {
                case TGSPSeekFlag.sfEqual:
                    result = VarSeek_DoSeekEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfGreaterThan:
                    result = VarSeek_DoSeekGreaterThan(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfGreaterEqual:
                    result = VarSeek_DoSeekGreaterEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfLessThan:
                    result = VarSeek_DoSeekLessThan(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                case TGSPSeekFlag.sfLessEqual:
                    result = VarSeek_DoSeekLessEqual(AKeyValue, out ANode, out ASameKeyRecordIndex);
                    break;
                default:
                    BRITETIXDebug.Assert(false, "");
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// The interface form forwards to the public method, including its null result when nothing
        /// matches.
        /// </summary>
        List<IGSPRecord> IGSPIndexFile.GetRecords(object AKeyValue) {
            return GetRecords(AKeyValue);
        }

        /// <summary>
        /// A key that VarIsNullEx reports as null is replaced with a new plain object before the
        /// lookup, so a null reference never reaches VarFind.
        /// </summary>
        public IGSPRecord Find(object AKeyValue) {
            if (BRITETIXHelper.VarIsNullEx(AKeyValue))
                AKeyValue = new object();
            return FindRecord(AKeyValue);
        }
    }

    /// <summary>
    /// One tree node holding its links, color, null flag and the list of records that share its
    /// key. Except for integer nodes, the key is read from the record at position 0.
    /// </summary>
    public class TGSPIndexRecordNode {
        private TGSPIndexRecordNode FParent;
        private TGSPIndexRecordNode FLeft;
        private TGSPIndexRecordNode FRight;
        private TGSPTreeColor FColor;
        internal bool FIsNull;
        private TGSPSameKeyRecords FIndexRecord = new TGSPSameKeyRecords();

        public TGSPIndexRecordNode Parent {
            get { return FParent; }
            set { FParent = value; }
        }

        public TGSPIndexRecordNode Left {
            get { return FLeft; }
            set { FLeft = value; }
        }

        public TGSPIndexRecordNode Right {
            get { return FRight; }
            set { FRight = value; }
        }

        public bool IsNull {
            get { return FIsNull; }
            set { FIsNull = value; }
        }

        public TGSPTreeColor Color {
            get { return FColor; }
            set { FColor = value; }
        }

        public TGSPSameKeyRecords IndexRecord {
            get { return FIndexRecord; }
            set { FIndexRecord = value; }
        }

        /// <summary>
        /// Asserts the node is not empty, since a node with no records should already have left the
        /// tree.
        /// </summary>
        public int RecordCount {
            get {
                BRITETIXDebug.Assert((FIndexRecord != null) && (FIndexRecord.Count > 0), "");
                int result = FIndexRecord.Count;
                return result;
            }
        }

        internal TGSPSameKeyRecords Records {
            get { return FIndexRecord; }
        }

        public TGSPRecord GetRecords(int AIndex) {
            return FIndexRecord[AIndex];
        }

        /// <summary>
        /// The first record goes in through Add; later records arrive through AddRecord in the
        /// method below.
        /// </summary>
        public TGSPIndexRecordNode(TGSPRecord ARecord, bool AIsNull) {
            FIndexRecord.Add(ARecord);
            FIsNull = AIsNull;
        }

        public void Add(TGSPRecord ARecord) {
            FIndexRecord.AddRecord(ARecord);
        }

        public void Remove(TGSPRecord ARecord) {
            FIndexRecord.Remove(ARecord);
        }
    }
}
