/*
 * Rewrites a Boolean expression and returns its text when anything changed. Optimize first
 * flattens the parser's tree into a doubly linked prefix list, where each operator precedes its
 * operands and the tree's right operand comes before its left. DealWithXor then expands each Xor
 * into And, Or and Not. DealWithNot pushes each Not inward, drops double negation and folds Not
 * into comparisons. BuildExprString rebuilds the text. The DealWithOr group factors out terms
 * shared by both sides of an Or, while GetEndItem and GetParentItem locate subexpression bounds
 * and parents in the flat list.
 */
using System;
using System.Collections.Generic;
using Braletor.GEP.Core;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// One entry of the flat list. An operator entry holds a boxed TGSPLogicalOperatorType and is
    /// followed by its operands: one for Not, two otherwise. A data entry holds the IGEPNode of a
    /// leaf subexpression.
    /// </summary>
    public class TGSPLogicalExprItem
    {
        internal TGSPLogicalExprItemType FItemType;
        internal TGSPLogicalExprItem FPrev;
        protected TGSPLogicalExprItem FNext;
        internal Object FValue = 0;

        public TGSPLogicalExprItemType ItemType
        {
            get
            {
                return FItemType;
            }
            set
            {
                FItemType = value;
            }
        }

        public Object Value
        {
            get
            {
                return FValue;
            }
            set
            {
                FValue = value;
            }
        }

        public TGSPLogicalExprItem Prev
        {
            get
            {
                return FPrev;
            }
            set
            {
                FPrev = value;
            }
        }

        public TGSPLogicalExprItem Next
        {
            get
            {
                return FNext;
            }
            set
            {
                FNext = value;
            }
        }

    }

    public class TGSPLogicalExprOptimal
    {
        /// <summary>
        /// Item of the whole expression; every pass relinks it when the top item is replaced.
        /// </summary>
        private TGSPLogicalExprItem FMidListHead;

        /// <summary>
        /// Post-order walk that prepends each item, so the list is the reverse of post-order:
        /// operator, right subtree, left subtree. Example: (a = 1) And (b = 2) becomes And, =, 2,
        /// b, =, 1, a. A node that is not a listed Boolean operator becomes one data item and is
        /// not descended into. A null child adds nothing.
        /// </summary>
        private void BuildMidList(IGEPNode ANode)
        {
            if (ANode == null)
            {
                return;
            }
            TGSPLogicalOperatorType opt = LogicalOperatorType(ANode);
            if (opt == TGSPLogicalOperatorType.lotUnknown)
            {
                AddToMidList(ANode, TGSPLogicalExprItemType.itData);
                return;
            }
            BuildMidList(ANode.LeftChild);
            BuildMidList(ANode.RightChild);
            AddToMidList(opt, TGSPLogicalExprItemType.itOperator);
        }

        /// <summary>
        /// LItem is the operand right after the And, and RItem starts just after LItem's end. Both
        /// are processed, since the second call is not short-circuited, and true means either
        /// changed.
        /// </summary>
        private bool DealWithAnd(ref TGSPLogicalExprItem AItem)
        {
            bool ret;
            TGSPLogicalExprItem LItem = AItem.Next;
            TGSPLogicalExprItem RItem = GetEndItem(LItem).Next;
            ret = DealWithAndOr(ref LItem);
            if (DealWithAndOr(ref RItem))
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Only And and Or items are rewritten; anything else reports no change. The ref lets
        /// DealWithOr hand back the item now heading the subexpression.
        /// </summary>
        private bool DealWithAndOr(ref TGSPLogicalExprItem AItem)
        {
            bool ret;
            if (AItem.ItemType == TGSPLogicalExprItemType.itOperator && (TGSPLogicalOperatorType)AItem.Value == TGSPLogicalOperatorType.lotAnd)
            {
                ret = DealWithAnd(ref AItem);
            }
            else
            {
                if (AItem.ItemType == TGSPLogicalExprItemType.itOperator && (TGSPLogicalOperatorType)AItem.Value == TGSPLogicalOperatorType.lotOr)
                {
                    ret = DealWithOr(ref AItem);
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Passing the head field by ref lets a rewrite of the top item update FMidListHead
        /// directly. An empty list reports no change.
        /// </summary>
        private bool DealWithAndOr()
        {
            bool ret;
            if (FMidListHead != null)
            {
                ret = DealWithAndOr(ref FMidListHead);
            }
            else
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Single forward pass that moves each Not toward the leaves. It returns true on any
        /// rewrite. A Not before data, or before an operator with no negated form such as In or
        /// Like, stays in place.
        /// </summary>
        private bool DealWithNot()
        {
            bool ret = false;
            TGSPLogicalExprItem AItem;
            TGSPLogicalOperatorType AType;
            TGSPLogicalExprItem NextItem;
            TGSPLogicalExprItem NewItem;
            TGSPLogicalExprItem EItem;
            TGSPLogicalExprItem SItem;
            AItem = FMidListHead;
            while (AItem != null)
            {
                if (AItem.ItemType == TGSPLogicalExprItemType.itOperator && (TGSPLogicalOperatorType)AItem.Value == TGSPLogicalOperatorType.lotNot)
                {
                    NextItem = AItem.Next;
                    BRITETIXDebug.Assert(NextItem != null, "Debug Check");
                    if (NextItem.ItemType == TGSPLogicalExprItemType.itOperator)
                    {
                        AType = (TGSPLogicalOperatorType)NextItem.Value;
                        // Double negation: both Not items are unlinked and scanning resumes at
                        // their operand, which is checked again. Example: Not, Not, Not, x leaves
                        // Not, x.
                        if (AType == TGSPLogicalOperatorType.lotNot)
                        {
                            NewItem = NextItem.Next;
                            if (AItem.Prev == null)
                            {
                                FMidListHead = NewItem;
                                if (NewItem != null)
                                {
                                    NewItem.Prev = null;
                                }
                            }
                            else
                            {
                                AItem.Prev.Next = NewItem;
                                if (NewItem != null)
                                {
                                    NewItem.Prev = AItem.Prev;
                                }
                            }
                            AItem = NewItem;
                            ret = true;
                        }
                        else if (AType == TGSPLogicalOperatorType.lotAnd || AType == TGSPLogicalOperatorType.lotOr)
                        {
                            // 在not后出现and或者是or,将not提前
                            SItem = NextItem.Next;
                            // SItem through EItem is the first operand in list order. The And or
                            // Or takes the Not's place with its type swapped; the old Not moves
                            // before the first operand and a new Not goes before the second.
                            // Example: Not, And, x, y becomes Or, Not, x, Not, y.
                            EItem = GetEndItem(SItem);
                            BRITETIXDebug.Assert(EItem != null, "Debug Check");
                            if (AType == TGSPLogicalOperatorType.lotAnd)
                            {
                                NextItem.Value = TGSPLogicalOperatorType.lotOr;    // and --> or
                            }
                            else
                            {
                                NextItem.Value = TGSPLogicalOperatorType.lotAnd;   // or --> and
                            }
                            NewItem = CreateNewListItem(TGSPLogicalOperatorType.lotNot, TGSPLogicalExprItemType.itOperator);
                            NextItem.Prev = AItem.Prev;
                            if (AItem.Prev != null)
                            {
                                AItem.Prev.Next = NextItem;
                            }
                            else
                            {
                                FMidListHead = NextItem;
                            }
                            AItem.Next = SItem;
                            if (SItem != null)
                            {
                                SItem.Prev = AItem;
                            }
                            AItem.Prev = NextItem;
                            NextItem.Next = AItem;
                            NewItem.Next = EItem.Next;
                            if (EItem.Next != null)
                            {
                                EItem.Next.Prev = NewItem;
                            }
                            EItem.Next = NewItem;
                            NewItem.Prev = EItem;
                            // AItem is not advanced here, so the loop revisits the moved Not, now
                            // before the first operand, and rewrites a nested And, Or or Not there
                            // too.
                            ret = true;
                        }
                        else
                        {
                            // A comparison absorbs the Not by switching to its negated form, and
                            // the Not item is unlinked. Example: Not, >, 1, a becomes <=, 1, a.
                            AType = NotOfRelationOpt(AType);
                            if (AType != TGSPLogicalOperatorType.lotUnknown)
                            {
                                NextItem.Value = AType;
                                NextItem.Prev = AItem.Prev;
                                if (AItem.Prev != null)
                                {
                                    AItem.Prev.Next = NextItem;
                                }
                                else
                                {
                                    FMidListHead = NextItem;
                                }
                                ret = true;
                            }
                            AItem = NextItem.Next;
                        }
                    }
                    else
                    {
                        // A Not directly before data cannot be simplified; scanning resumes after
                        // that data item.
                        AItem = NextItem.Next;
                    }
                }
                else
                {
                    AItem = AItem.Next;
                }
            }
            return ret;
        }

        /// <summary>
        /// Flattens a chain of nested And items into its terms, descending into both operands of
        /// each And; any other item counts as one term. Example: And, x, And, y, z yields x, y, z.
        /// </summary>
        public void DealWithOr_RAddBaseItem(List<TGSPLogicalExprItem> AList, TGSPLogicalExprItem AItem)
        {
            TGSPLogicalExprItem LItem;
            TGSPLogicalExprItem RItem;
            if (AItem.ItemType == TGSPLogicalExprItemType.itOperator && (TGSPLogicalOperatorType)AItem.Value == TGSPLogicalOperatorType.lotAnd)
            {
                LItem = AItem.Next;
                RItem = GetEndItem(LItem).Next;
                DealWithOr_RAddBaseItem(AList, LItem);
                DealWithOr_RAddBaseItem(AList, RItem);
            }
            else
            {
                AList.Add(AItem);
            }
        }

        /// <summary>
        /// Detaches the term AItem from its parent And, APItem, and the And's other operand takes
        /// the And's place. Afterwards APItem is followed directly by the term, APItem.Prev and the
        /// term's last Next are cleared, and AItem points at the term's last item. APItem must have
        /// a predecessor in the list.
        /// </summary>
        public void DealWithOr_DeleteItemFromList(TGSPLogicalExprItem APItem, ref TGSPLogicalExprItem AItem)
        {
            TGSPLogicalExprItem LItem;
            TGSPLogicalExprItem RItem;
            // The term is the first operand, so the second operand starts right after the term's
            // end.
            if (AItem.Prev == APItem)
            {
                LItem = GetEndItem(AItem);
                RItem = LItem.Next;
                LItem.Next = null;
                RItem.Prev = APItem.Prev;
                RItem.Prev.Next = RItem;
                APItem.Prev = null;
                AItem = LItem;
                return;
            }
            // The term is the second operand, so the first starts at APItem.Next. The term's
            // predecessor D ends that first operand and is linked past the term.
            LItem = GetEndItem(AItem);
            RItem = APItem.Next;
            RItem.Prev = APItem.Prev;
            RItem.Prev.Next = RItem;
            TGSPLogicalExprItem D = AItem.Prev;
            D.Next = LItem.Next;
            if (D.Next != null)
            {
                D.Next.Prev = D;
            }
            LItem.Next = null;
            APItem.Prev = null;
            APItem.Next = AItem;
            AItem.Prev = APItem;
            AItem = LItem;
        }

        /// <summary>
        /// Removes one common term, AList1[AIndex], from the Or. If the term's parent is the Or
        /// item itself, the term takes the Or's place, the other branch is dropped, and true stops
        /// the loop. Otherwise the term is unlinked from both sides and the lists are relinked
        /// around oNewItem. oNewItem returns the head of the rewritten expression.
        /// </summary>
        public bool DealWithOr_DealWithCommonExpr(List<TGSPLogicalExprItem> AList1, List<TGSPLogicalExprItem> AList2,
                                                  Int32 AIndex, ref TGSPLogicalExprItem AItem, ref TGSPLogicalExprItem oNewItem)
        {
            bool ret;
            TGSPLogicalExprItem P = AList1[AIndex];
            TGSPLogicalExprItem LItem;
            TGSPLogicalExprItem RItem;
            TGSPLogicalExprItem PP = GetParentItem(P);
            // Absorption: the Or's operand is the common term itself, so the Or reduces to that
            // term. Example: Or, x, And, x, y has x under the Or; the And side is freed and x
            // takes the Or's place.
            if (PP == AItem)
            {
                LItem = GetEndItem(P);
                RItem = LItem.Next;
                TGSPLogicalExprItem A = GetEndItem(RItem);
                LItem.Next = A.Next;
                if (LItem.Next != null)
                {
                    LItem.Next.Prev = LItem;
                }
                A.Next = null;
                FreeToEnd(RItem);
                P.Prev = AItem.Prev;
                if (P.Prev != null)
                {
                    P.Prev.Next = P;
                }
                // If the Or was the head handed back to the caller, the surviving term becomes the
                // new head.
                if (oNewItem == AItem)
                {
                    oNewItem = P;
                }
                ret = true;
            }
            else
            {
                // Same absorption when the right-hand copy of the term is a whole operand of the
                // Or.
                TGSPLogicalExprItem Q = AList2[AIndex];
                TGSPLogicalExprItem QQ = GetParentItem(Q);
                if (QQ == AItem)
                {
                    LItem = GetEndItem(Q);
                    RItem = LItem.Next;
                    TGSPLogicalExprItem A = GetEndItem(RItem);
                    LItem.Next = A.Next;
                    if (LItem.Next != null)
                    {
                        LItem.Next.Prev = LItem;
                    }
                    A.Next = null;
                    FreeToEnd(RItem);
                    Q.Prev = AItem.Prev;
                    if (Q.Prev != null)
                    {
                        Q.Prev.Next = Q;
                    }
                    if (oNewItem == AItem)
                    {
                        oNewItem = Q;
                    }
                    ret = true;
                }
                else
                {
                    // Both copies sit inside And chains. Each is detached from its And, and the
                    // left And with its copy is dropped. The right And, holding only the term,
                    // goes before oNewItem, which becomes its second operand, and QQ becomes the
                    // head. Example: Or, And, a, b, And, a, c becomes And, a, Or, b, c.
                    DealWithOr_DeleteItemFromList(PP, ref P);
                    DealWithOr_DeleteItemFromList(QQ, ref Q);
                    FreeToEnd(PP);
                    QQ.Prev = oNewItem.Prev;
                    if (QQ.Prev != null)
                    {
                        QQ.Prev.Next = QQ;
                    }
                    Q.Next = oNewItem;
                    oNewItem.Prev = Q;
                    oNewItem = QQ;
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// Both operands are simplified first. Each side is then flattened into its And terms, and
        /// only the terms found on both sides are kept and factored out in turn. True means at
        /// least one shared term existed; AItem returns the item now heading the result.
        /// </summary>
        private bool DealWithOr(ref TGSPLogicalExprItem AItem)
        {
            bool ret;
            TGSPLogicalExprItem oItem = AItem;
            TGSPLogicalExprItem LItem = AItem.Next;
            TGSPLogicalExprItem RItem = GetEndItem(LItem).Next;
            DealWithAndOr(ref LItem);
            DealWithAndOr(ref RItem);
            // 左边部分
            List<TGSPLogicalExprItem> AList1 = new List<TGSPLogicalExprItem>();
            // 右边部分
            List<TGSPLogicalExprItem> AList2 = new List<TGSPLogicalExprItem>();
            // 过滤AItem为and的情况
            DealWithOr_RAddBaseItem(AList1, LItem);
            DealWithOr_RAddBaseItem(AList2, RItem);
            GetCommonExpr(AList1, AList2);
            ret = AList1.Count > 0;
            for (Int32 I = 0; I < AList1.Count; I++)
            {
                // An absorption ends the loop, since the Or has been replaced. Each factoring
                // moves oItem to the new top, so later shared terms wrap around it.
                if (DealWithOr_DealWithCommonExpr(AList1, AList2, I, ref AItem, ref oItem))
                {
                    break;
                }
            }
            AItem = oItem;
            return ret;
        }

        /// <summary>
        /// Advances the head to the end, leaving the optimiser with an empty list.
        /// </summary>
        private void FreeMidList()
        {
            TGSPLogicalExprItem Item;
            while (FMidListHead != null)
            {
                Item = FMidListHead;
                FMidListHead = FMidListHead.Next;
            }
        }

        /// <summary>
        /// Steps by Next to the end of the chain. Each caller cuts the chain's last Next first, so
        /// the walk stays within the dropped items.
        /// </summary>
        private void FreeToEnd(TGSPLogicalExprItem AItem)
        {
            TGSPLogicalExprItem Item;
            while (AItem != null)
            {
                Item = AItem;
                AItem = Item.Next;
            }
        }

        /// <summary>
        /// An empty result means neither pass changed anything. isNotChange becomes true once a
        /// pass reports a rewrite. Xor runs first because its expansion creates Not items that
        /// DealWithNot then pushes inward.
        /// </summary>
        public static string Optimize(TGSPParser AParser)
        {
            string ret = "";
            bool isNotChange;
            TGSPLogicalExprOptimal AOptimal = new TGSPLogicalExprOptimal();
            AOptimal.BuildMidList(AParser.Parser.Root);
            try
            {
                isNotChange = AOptimal.DealWithXor();
                // DealWithNot is placed left of the Or, so it runs even after DealWithXor reported
                // a change.
                isNotChange = AOptimal.DealWithNot() || isNotChange;
                if (isNotChange)
                {
                    // A null end item lets the rebuilt range run to the end of the list.
                    AOptimal.BuildExprString(ref ret, AOptimal.FMidListHead, null);
                }
                return ret;
            }
            finally
            {
                AOptimal.FreeMidList();
            }
        }

        /// <summary>
        /// Prepends, so the last item BuildMidList adds becomes the head.
        /// </summary>
        private void AddToMidList(Object AValue, TGSPLogicalExprItemType AType)
        {
            TGSPLogicalExprItem Item = CreateNewListItem(AValue, AType);
            Item.Next = FMidListHead;
            if (FMidListHead != null)
            {
                FMidListHead.Prev = Item;
            }
            FMidListHead = Item;
        }

        /// <summary>
        /// Structural equality of two subexpressions. Operators must match. Not compares its
        /// operands, and other operators match their two operands in either order, so And, x, y
        /// equals And, y, x. Data items compare by lower-cased expression text.
        /// </summary>
        public bool GetCommonExpr_SameItem(TGSPLogicalExprItem AItem1, TGSPLogicalExprItem AItem2)
        {
            bool ret;
            if (AItem1.FItemType == TGSPLogicalExprItemType.itOperator)
            {
                if (AItem2.FItemType == TGSPLogicalExprItemType.itOperator)
                {
                    ret = AItem1.FValue.Equals(AItem2.FValue);
                    if (ret)
                    {
                        if ((TGSPLogicalOperatorType)AItem1.FValue == TGSPLogicalOperatorType.lotNot)
                        {
                            ret = GetCommonExpr_SameItem(AItem1.Next, AItem2.Next);
                        }
                        else
                        {
                            TGSPLogicalExprItem Item1 = AItem1.Next;
                            TGSPLogicalExprItem Item2 = GetEndItem(Item1).Next;
                            TGSPLogicalExprItem Item3 = AItem2.Next;
                            TGSPLogicalExprItem Item4 = GetEndItem(Item3).Next;
                            ret = (GetCommonExpr_SameItem(Item1, Item3) && GetCommonExpr_SameItem(Item2, Item4)) ||
                                  (GetCommonExpr_SameItem(Item2, Item3) && GetCommonExpr_SameItem(Item1, Item4));
                        }
                    }
                }
                else
                {
                    ret = false;
                }
            }
            else if (AItem2.FItemType == TGSPLogicalExprItemType.itOperator)
            {
                ret = false;
            }
            else
            {
                ret = ItemAsString(AItem1).ToLower().Equals(ItemAsString(AItem2).ToLower());
            }
            return ret;
        }

        /// <summary>
        /// Keeps in AList1 only terms that also occur in AList2, and swaps AList2 so the match of
        /// AList1[i] sits at index i. Example: [x, y, z] against [z, x]: x matches at 1 and swaps
        /// to 0, giving [x, z]. y finds no match from 1 on and is removed, and z matches at 1. Both
        /// lists end as [x, z].
        /// </summary>
        private void GetCommonExpr(List<TGSPLogicalExprItem> AList1, List<TGSPLogicalExprItem> AList2)
        {
            Boolean isFind;
            TGSPLogicalExprItem P1;
            Int32 I = 0;
            while (I < AList1.Count)
            {
                Int32 j;
                P1 = AList1[I];
                isFind = false;
                for (j = I; j < AList2.Count; j++)
                {
                    if (GetCommonExpr_SameItem(AList1[I], AList2[j]))
                    {
                        if (I != j)
                        {
                            TGSPLogicalExprItem P = AList2[I];
                            AList2[I] = AList2[j];
                            AList2[j] = P;
                        }
                        I++;
                        isFind = true;
                        break;
                    }
                }
                if (!isFind)
                {
                    AList1.RemoveAt(I);
                }
            }
        }

        /// <summary>
        /// Returns the last item of the subexpression starting at AItem. Data ends at itself, Not
        /// where its operand ends, and a binary operator where its second operand ends. Null or an
        /// unknown item type gives null. Example: in And, x, Not, y the And ends at y.
        /// </summary>
        private TGSPLogicalExprItem GetEndItem(TGSPLogicalExprItem AItem)
        {
            TGSPLogicalExprItem ret;
            if (AItem != null)
            {
                switch (AItem.ItemType)
                {
                    case TGSPLogicalExprItemType.itOperator:
                        if ((TGSPLogicalOperatorType)AItem.FValue == TGSPLogicalOperatorType.lotNot)
                        {
                            ret = GetEndItem(AItem.Next);
                        }
                        else
                        {
                            ret = GetEndItem(GetEndItem(AItem.Next).Next);
                        }
                        break;

                    case TGSPLogicalExprItemType.itData:
                        ret = AItem;
                        break;

                    default:
                        ret = null;
                        break;
                }
            }
            else
            {
                ret = null;
            }

            return ret;
        }

        /// <summary>
        /// Walks back from AItem to find the operator it is an operand of. An operator just before
        /// AItem is the parent. Data before it means AItem is a second operand: state 1 returns a
        /// binary operator, restarts after a Not, and moves to state 2 on more data, which skips
        /// one item. Example: in And, =, 1, a, b, the walk from b passes a, 1, skips = and returns
        /// And. Reaching the list start gives null.
        /// </summary>
        private TGSPLogicalExprItem GetParentItem(TGSPLogicalExprItem AItem)
        {
            TGSPLogicalExprItem ret;
            Int32 nStep = 0;

            ret = AItem.FPrev;
            while (ret != null)
            {
                switch (nStep)
                {
                    case 0:
                        if (ret.FItemType == TGSPLogicalExprItemType.itData)
                        {
                            nStep = 1;
                        }
                        else
                        {
                            return ret;
                        }
                        break;
                    case 1:
                        if (ret.FItemType == TGSPLogicalExprItemType.itData)
                        {
                            nStep = 2;
                        }
                        else
                        {
                            if ((TGSPLogicalOperatorType)ret.Value == TGSPLogicalOperatorType.lotNot)
                            {
                                nStep = 0;
                            }
                            else
                            {
                                return ret;
                            }
                        }
                        break;
                    case 2:
                        nStep = 0;
                        break;
                    default:
                        break;
                }
                ret = ret.Prev;
            }
            return ret;
        }

        private TGSPLogicalExprItem CreateNewListItem(Object AValue, TGSPLogicalExprItemType AType)
        {
            return new TGSPLogicalExprItem
                {
                    ItemType = AType,
                    Value = AValue
                };
        }

        /// <summary>
        /// Negated comparisons: = and &lt;&gt; swap, &gt; becomes &lt;=, &lt; becomes &gt;=, and
        /// back. Any other operator gives lotUnknown, telling DealWithNot to keep the Not.
        /// </summary>
        private TGSPLogicalOperatorType NotOfRelationOpt(TGSPLogicalOperatorType AType)
        {
            TGSPLogicalOperatorType ret;
            switch (AType)
            {
                case TGSPLogicalOperatorType.lotEqual:
                    ret = TGSPLogicalOperatorType.lotNotEqual;
                    break;
                case TGSPLogicalOperatorType.lotNotEqual:
                    ret = TGSPLogicalOperatorType.lotEqual;
                    break;
                case TGSPLogicalOperatorType.lotGreaterThan:
                    ret = TGSPLogicalOperatorType.lotLessEqual;
                    break;
                case TGSPLogicalOperatorType.lotLessThan:
                    ret = TGSPLogicalOperatorType.lotGreaterEqual;
                    break;
                case TGSPLogicalOperatorType.lotGreaterEqual:
                    ret = TGSPLogicalOperatorType.lotLessThan;
                    break;
                case TGSPLogicalOperatorType.lotLessEqual:
                    ret = TGSPLogicalOperatorType.lotGreaterThan;
                    break;
                default:
                    ret = TGSPLogicalOperatorType.lotUnknown;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Operators print their name from CLogicalOperatorNames, indexed by enum value; data
        /// prints its node's expression text.
        /// </summary>
        private String ItemAsString(TGSPLogicalExprItem AItem)
        {
            String ret;
            if (AItem.ItemType == TGSPLogicalExprItemType.itOperator)
            {
                ret = BRITETIXLogicalExprOptimal.CLogicalOperatorNames[(int)AItem.Value];
            }
            else
            {
                ret = ((IGEPNode)AItem.Value).GetExpression(null, null);
            }
            return ret;
        }

        /// <summary>
        /// Rebuilds text for the subexpression from AStartItem up to AEndItem. The list stores the
        /// right operand first, so a binary operator prints its second list operand, the name, then
        /// its first, in parentheses; Not prints as (Not x). Example: And, =, 2, b, =, 1, a gives
        /// ((a = 1) And (b = 2)).
        /// </summary>
        private void BuildExprString(ref string AExpr, TGSPLogicalExprItem AStartItem, TGSPLogicalExprItem AEndItem)
        {
            if (AStartItem != null)
            {
                if (AStartItem.ItemType == TGSPLogicalExprItemType.itOperator)
                {
                    TGSPLogicalExprItem DEndItem = GetEndItem(AStartItem.Next).Next;
                    AExpr += '(';
                    if ((TGSPLogicalOperatorType)AStartItem.Value != TGSPLogicalOperatorType.lotNot)
                    {
                        BuildExprString(ref AExpr, DEndItem, AEndItem);
                        AExpr += ' ';
                    }
                    AExpr += ItemAsString(AStartItem) + ' ';
                    BuildExprString(ref AExpr, AStartItem.Next, DEndItem);
                    AExpr += ')';
                }
                else
                {
                    // A data item must fill the whole range, so its Next has to be AEndItem.
                    BRITETIXDebug.Assert(AStartItem.Next == AEndItem, "Debug Check");
                    AExpr += ItemAsString(AStartItem);
                }
            }
        }

        /// <summary>
        /// Expands each Xor in place. Copies of both operands, LL from the first and RR from the
        /// second, are built by walking back from each end. The Xor becomes Or, and the list
        /// becomes Or, And, Not, x, y, And, x copy, Not, y copy, where x and y are the operands in
        /// list order. True means an Xor was found.
        /// </summary>
        private bool DealWithXor()
        {
            bool ret = false;
            // The scan continues from the new And, so any Xor inside the operands or their copies
            // is expanded later in the same loop.
            for (TGSPLogicalExprItem AItem = FMidListHead; AItem != null; AItem = AItem.Next)
            {
                if (AItem.ItemType == TGSPLogicalExprItemType.itOperator && (TGSPLogicalOperatorType)AItem.Value == TGSPLogicalOperatorType.lotXor)
                {
                    TGSPLogicalExprItem LStartItem = AItem.Next;
                    BRITETIXDebug.Assert(LStartItem != null, "Debug Check");
                    TGSPLogicalExprItem LEndItem = GetEndItem(LStartItem);
                    BRITETIXDebug.Assert(LEndItem != null, "Debug Check");
                    TGSPLogicalExprItem RStartItem = LEndItem.Next;
                    BRITETIXDebug.Assert(RStartItem != null, "Debug Check");
                    TGSPLogicalExprItem REndItem = GetEndItem(RStartItem);
                    BRITETIXDebug.Assert(REndItem != null, "Debug Check");

                    TGSPLogicalExprItem LLStartItem;
                    TGSPLogicalExprItem LLTailItem;
                    TGSPLogicalExprItem RRStartItem;
                    TGSPLogicalExprItem RRTailItem;
                    TGSPLogicalExprItem AAItem;
                    TGSPLogicalExprItem NewItem;
                    AAItem = LEndItem;
                    // Copies share each original Value, so a data copy refers to the same
                    // IGEPNode.
                    LLTailItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                    LLStartItem = LLTailItem;
                    if (LEndItem != LStartItem)
                    {
                        AAItem = AAItem.Prev;
                        while (AAItem != LStartItem)
                        {
                            NewItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                            NewItem.Next = LLStartItem;
                            LLStartItem.Prev = NewItem;
                            LLStartItem = NewItem;
                            AAItem = AAItem.Prev;
                        }
                        NewItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                        NewItem.Next = LLStartItem;
                        LLStartItem.Prev = NewItem;
                        LLStartItem = NewItem;
                    }
                    AAItem = REndItem;
                    RRTailItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                    RRStartItem = RRTailItem;
                    if (REndItem != RStartItem)
                    {
                        AAItem = AAItem.Prev;
                        while (AAItem != RStartItem)
                        {
                            NewItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                            NewItem.Next = RRStartItem;
                            RRStartItem.Prev = NewItem;
                            RRStartItem = NewItem;
                            AAItem = AAItem.Prev;
                        }
                        NewItem = CreateNewListItem(AAItem.Value, AAItem.ItemType);
                        NewItem.Next = RRStartItem;
                        RRStartItem.Prev = NewItem;
                        RRStartItem = NewItem;
                    }

                    // The copy of y takes over y's old successor; y itself is then followed by the
                    // new And.
                    RRTailItem.Next = REndItem.Next;
                    if (REndItem.Next != null)
                    {
                        REndItem.Next.Prev = RRTailItem;
                    }

                    // x xor y 运算符转换为 (x and not y) or (not x and y) 的形式
                    AItem.Value = TGSPLogicalOperatorType.lotOr;
                    TGSPLogicalExprItem AAEndItem;
                    TGSPLogicalExprItem LBaseItem = CreateNewListItem(TGSPLogicalOperatorType.lotAnd, TGSPLogicalExprItemType.itOperator);
                    AItem.Next = LBaseItem;
                    LBaseItem.Prev = AItem;
                    AAEndItem = LBaseItem;
                    NewItem = CreateNewListItem(TGSPLogicalOperatorType.lotNot, TGSPLogicalExprItemType.itOperator);
                    AAEndItem.Next = NewItem;
                    NewItem.Prev = AAEndItem;
                    NewItem.Next = LStartItem;
                    LStartItem.Prev = NewItem;
                    // (x and not y)

                    TGSPLogicalExprItem RBaseItem = CreateNewListItem(TGSPLogicalOperatorType.lotAnd, TGSPLogicalExprItemType.itOperator);
                    REndItem.Next = RBaseItem;
                    RBaseItem.Prev = REndItem;
                    RBaseItem.Next = LLStartItem;
                    LLStartItem.Prev = RBaseItem;
                    NewItem = CreateNewListItem(TGSPLogicalOperatorType.lotNot, TGSPLogicalExprItemType.itOperator);
                    LLTailItem.Next = NewItem;
                    NewItem.Prev = LLTailItem;
                    NewItem.Next = RRStartItem;
                    RRStartItem.Prev = NewItem;
                    // x xor y -> (x and not y) or (not x and y)
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Only a Boolean binary operator or right-param unary operator whose name is in
        /// GLogicalOperatorNames gets a type. Every other node gives lotUnknown, so BuildMidList
        /// stores it as data.
        /// </summary>
        public static TGSPLogicalOperatorType LogicalOperatorType(IGEPNode ANode)
        {
            TGSPLogicalOperatorType ret;
            if (ANode.DataType != TGEPDataType.dtBoolean || (ANode.NodeType != TGEPNodeType.ntRightParamUnaryOperator && ANode.NodeType != TGEPNodeType.ntBinaryOperator))
            {
                ret = TGSPLogicalOperatorType.lotUnknown;
            }
            else
            {
                string AName;
                if (ANode.NodeType == TGEPNodeType.ntBinaryOperator)
                {
                    AName = ((IGEPBinaryOperatorNode)ANode).Operator.Name;
                }
                else
                {
                    AName = ((IGEPUnaryOperatorNode)ANode).Operator.Name;
                }
                if (BRITETIXLogicalExprOptimal.GLogicalOperatorNames.ContainsKey(AName))
                {
                    return (TGSPLogicalOperatorType)BRITETIXLogicalExprOptimal.GLogicalOperatorNames[AName];
                }
                return TGSPLogicalOperatorType.lotUnknown;
            }
            return ret;
        }
    } 
}
