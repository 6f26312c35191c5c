/*
 * Links one schema definition to the reference data inherited from TGSPRefInfo, and keeps a list
 * of such links that turns away duplicates. Add checks every existing entry with Add_IsEqualItem
 * before appending. An entry is equal when the schema definition, table schema and foreign key
 * count all match under != and each foreign key matches at the same position.
 */
using System.Collections.Generic;

namespace Braletor.BRITETIX.Core
{
    public class TGSPAssocInfo: TGSPRefInfo
    {
        public object SchemaDef {
            get {
                return FSchemaDef;
            }
        }

        public TGSPAssocInfo(object ASchemaDef) {
            // Only a field schema, custom macro definition or rule definition is accepted.
            BRITETIXDebug.Assert(ASchemaDef is TGSPFieldSchema || ASchemaDef is TGSPCustomMacroDef || ASchemaDef is TGSPRuleDef);
            FSchemaDef = ASchemaDef;
        }
        public override void Assign(TGSPRefInfo AVarInfo) {
            base.Assign(AVarInfo);
            // The schema definition is copied only when the source is also an association. Any
            // other reference info keeps the current one after the base copy.
            if (AVarInfo is TGSPAssocInfo) {
                FSchemaDef = (AVarInfo as TGSPAssocInfo).FSchemaDef;
            }
        }

        private object FSchemaDef;
    }

    public class TGSPAssocInfos : List<TGSPAssocInfo>
    {
        /* Public methods */
        public new bool Add(TGSPAssocInfo AItem) {
            bool result = false;
            // On a duplicate, Add returns false and leaves the list unchanged, so callers can tell
            // whether the item was stored.
            for (int i = 0; i < Count; i++) {
                if (Add_IsEqualItem(AItem, this[i])) {
                    return result; //返回
                }
            }
            base.Add(AItem);
            result = true;
            return result;
        }

        /* Private methods */
        private bool Add_IsEqualItem(TGSPAssocInfo AItem1, TGSPAssocInfo AItem2) {
            bool result = false;
            // SchemaDef is typed object, so != compares references. Two distinct definition
            // objects never match, even if their content is the same.
            if ((AItem1.SchemaDef != AItem2.SchemaDef)
                || (AItem1.TableSchema != AItem2.TableSchema)
                || (AItem1.ForeignKeyCount != AItem2.ForeignKeyCount)) {
                return result; //返回
            }
            // The counts are already equal here. Keys are compared in order, so the same keys in a
            // different order count as different.
            for (int i = 0; i < AItem1.ForeignKeyCount; i++) {
                if (AItem1.ForeignKeys[i] != AItem2.ForeignKeys[i]) {
                    return result; //返回
                }
            }
            result = true;
            return result;
        }
    }
}
