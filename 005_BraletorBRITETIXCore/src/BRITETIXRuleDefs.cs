/*
 * Holds the ordered rule definitions of one table schema, plus a small holder for two GEP query
 * callbacks. Each change first asks the owning schema through CheckCanModify, then edits the list,
 * then reports back through OnSchemaChanged. Compile compiles the rules in list order. Subclasses
 * override CreateRuleDef so that DoInsert creates their own rule type, which their typed indexers
 * then cast back.
 */
using Braletor.GEP.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.BRITETIX.Core
{
    public class TGSPSetExprParam
    {
        public IGEPQueryVarDataTypeEvent OnQueryVarType;
        public IGEPQueryConstValueEvent OnQueryConstValue;
    }
    public class TGSPRuleDefs : IGSPRuleDefs
    {
        /* Public methods */
        public void CheckCanModify() {
            FOwner.CheckCanModify();
        }
        public void Clear() {
            CheckCanModify();
            FList.Clear();
            OnSchemaChanged();
        }
        public virtual void Compile() {
            // Each rule compiles in place. An exception from one rule stops the loop, and the
            // later rules are left uncompiled.
            for (int i = 0; i < Count; i++) {
                ((TGSPRuleDef)this[i]).Compile();
            }
        }
        public TGSPRuleDefs(TGSPTableSchema AOwner) {
            FOwner = AOwner;
            FList = new List<TGSPRuleDef>();
        }
        protected virtual TGSPRuleDef CreateRuleDef() {
            TGSPRuleDef result = new TGSPRuleDef(this);
            return result;
        }
        public void Delete(int AIndex) {
            CheckCanModify();
            // An out-of-range index is reported as schema error code 50 before RemoveAt runs.
            if ((AIndex < 0) || (AIndex >= Count)) {
                BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
            }
            FList.RemoveAt(AIndex);
            OnSchemaChanged();
        }
        protected int DoInsert(int AIndex) {
            int result = -1;
            CheckCanModify();
            TGSPRuleDef newItem = CreateRuleDef();
            // An index of -1, or Count or above, appends. With three rules, Insert(5) returns 3.
            // Insert(1) shifts the old items 1 and 2 to positions 2 and 3 and returns 1.
            if ((AIndex < 0) || (AIndex >= Count)) {
                //从0开始的，所以要减1
                FList.Add(newItem);
                result = FList.Count - 1;
            } else {
                FList.Insert(AIndex, newItem);
                result = AIndex;
            }
            OnSchemaChanged();
            return result;
        }
        public IGSPRuleDef Insert(int AIndex) {
            IGSPRuleDef result;
            int newDefIndex = DoInsert(AIndex);
            // The new rule is read back through the indexer, so the caller gets it as IGSPRuleDef.
            result = this[newDefIndex]; //创建一条
            return result;
        }
        /// <summary>
        /// Move removes the item and then inserts it at the target index. Moving 0 to 2 in [A,B,C]
        /// gives [B,C,A], and moving 2 to 0 gives [C,A,B].
        /// </summary>
        public void Move(int AFromIndex, int AToIndex) {
            CheckCanModify();
            if ((AFromIndex < 0) || (AFromIndex >= Count)) {
                BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
            }
            if ((AToIndex < 0) || (AToIndex >= Count)) {
                BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
            }
            // When the two indexes are equal, the method returns before any notification, so no
            // schema change is reported.
            if (AFromIndex == AToIndex) {
                return;
            }
            if (AFromIndex != AToIndex) {
                if ((AToIndex < 0) || (AToIndex >= FList.Count)) {
                    throw new Exception(string.Format("List index out of bounds {0}", AToIndex));
                }
                TGSPRuleDef item = FList[AFromIndex];
                FList.RemoveAt(AFromIndex);
                FList.Insert(AToIndex, item);
            }
            OnSchemaChanged();
        }
        /// <summary>
        /// Change reports go straight to the owning table schema, so every list edit marks the
        /// whole schema as modified.
        /// </summary>
        public void OnSchemaChanged() {
            FOwner.OnSchemaChanged();
        }

        /* Public properties */
        public int Count {
            get {
                return FList.Count;
            }
        }
        public IGSPRuleDef this[int AIndex] {
            get {
                if ((AIndex < 0) || (AIndex >= Count)) {
                    BRITETIXException.BRITETIXTableSchemaError("下标访问越界", FOwner, 50);
                }
                return FList[AIndex];
            }
        }
        public object Tag {
            get {
                return this.FTag;
            }
            set {
                this.FTag = value;
            }
        }
        public TGSPTableSchema Owner {
            get {
                return FOwner;
            }
        }

        protected TGSPTableSchema FOwner;
        /// <summary>
        /// Holds whatever CreateRuleDef produced. Subclass indexers read it directly and cast to
        /// their own rule type.
        /// </summary>
        internal List<TGSPRuleDef> FList;
        protected object FTag;
    }
}
