/*
 * Fills an IGSPTableSchema, and any nested table schemas inside it, from an XML element whose
 * children use prefixed names such as a:, c: and o:. Read is the entry point. It sets the table's
 * own properties, then builds its field schemas, then reads the optional master, macro, constant
 * and rule definitions from their own child elements. Field reading climbs a chain of helpers,
 * from base properties through data properties up to kind-specific ones. At each step the stored
 * data version is compared with fixed thresholds so that older encodings of field kinds, lookups
 * and expressions are converted as they are read. The simple-data flag turns calc and expression
 * fields into plain data fields and skips macro and rule definitions.
 */
using System;
using System.Collections.Generic;
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Keeps no state besides the three values fixed in the constructor, so an instance gives the
    /// same result for any table read with the same version and flag; nested tables are read by a
    /// new instance built from the same two inputs.
    /// </summary>
    public class BRITETIXTableSchemaXMLReader
    {
        /// <summary>
        /// Raw FieldKind code that files older than VER_V1816 used for the old NextField kind,
        /// compared after the pre-VER_V117 remapping. For those files every code at or above this
        /// value is shifted down by one, and a field with exactly this code is turned into an
        /// aggregate foreign key to its own table.
        /// </summary>
        private const int OLD_NEXT_FIELD_KIND = 2;

        /// <summary>
        /// Kept as the original string so ReadNestedTableFieldSchema can pass it to the reader it
        /// creates for a nested table.
        /// </summary>
        private string FDataVersion;

        /// <summary>
        /// When true, ReadFieldSchema flattens calc, expression and null-expression fields into
        /// normal data fields, and Read skips custom macro and rule definitions.
        /// </summary>
        private bool FSimpleDataIntf;

        /// <summary>
        /// With no arguments the reader treats the data as version "2.3.11", so none of the legacy
        /// conversions that test against the named thresholds are applied unless those thresholds
        /// evaluate higher.
        /// </summary>
        public BRITETIXTableSchemaXMLReader(string ADataVersion = "2.3.11", bool ASimpleDataIntf = false)
        {
            FDataVersion = ADataVersion;
            // Evaluated once here; each version check compares this number with another
            // EvaluateVersion result, never the strings themselves.
            FDataVerValue = BRITETIXHelper.EvaluateVersion(ADataVersion);
            FSimpleDataIntf = ASimpleDataIntf;
        }

        /// <summary>
        /// Almost every check is "older than" a threshold (FDataVerValue &lt;
        /// EvaluateVersion(...)); only the LookupNullStr fix in ReadDataFieldSchema tests for one
        /// exact version.
        /// </summary>
        private int FDataVerValue;

        #region  ReadFieldSchema

        /// <summary>
        /// Fills a field schema the caller has already created, choosing the reader from its
        /// existing FieldKind. Unlike the private overload below, it applies no FieldKind remapping
        /// for old versions, adds no schema to a table and ignores the simple-data flag. Unlisted
        /// kinds are left untouched.
        /// </summary>
        public void ReadFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            switch (AFieldSchema.FieldKind)
            {
                case TGSPFieldKind.fkPrimaryKey:
                    ReadPrimaryKeyFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkForeignKey:
                    ReadForeignKeyFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkNormalData:
                    ReadNormalDataFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkEnum:
                    ReadEnumFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkExpr:
                    ReadExprFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkCalc:
                    ReadCalcFieldSchema(AXMLNode, AFieldSchema);
                    break;
                // Null-expression fields share the expression reader, which casts the schema to
                // IGSPNullExprDataFieldSchema for both kinds.
                case TGSPFieldKind.fkNullExprData:
                    ReadExprFieldSchema(AXMLNode, AFieldSchema);
                    break;
                case TGSPFieldKind.fkNestedTable:
                    ReadNestedTableFieldSchema(AXMLNode, AFieldSchema);
                    break;
                default:
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Reads one table element into ATableSchema. The schema is filled in place and collections
        /// are appended to, so reading into a schema that already holds definitions adds to them.
        /// </summary>
        public void Read(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            // Properties come first because ReadFieldSchemas, for old versions, compares
            // foreign-key MasterTableName values with the table's Name and FullName, and the old
            // NextField handling writes FullName into foreign keys.
            ReadProperty(AXMLNode, ATableSchema);
            ReadFieldSchemas(AXMLNode.FindSingleChildByName("c:FieldSchemas"), ATableSchema);
            // Master definitions exist only in data older than VER_V1816 and are never read for
            // nested or temp tables; in newer data the master link is carried by foreign-key
            // fields instead.
            if (ATableSchema.TableKind != TGSPTableKind.tkNestedTable
                && ATableSchema.TableKind != TGSPTableKind.tkTempTable
                && FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V1816))
            {
                // Tag becomes null when the element is missing and an empty list when it has no
                // children, so code reading Tag should expect both.
                ATableSchema.Tag = ReadMasterDefs(AXMLNode.FindSingleChildByName("c:MasterDefs"));
            }

            if (!FSimpleDataIntf)
            {
                // Table-level and record-level macro definitions go into the same CustomMacroDefs
                // collection, table entries first, so the source list of each entry is not kept.
                ReadCustomMacroDefs(AXMLNode.FindSingleChildByName("c:TableCustomMacroDefs"), ATableSchema.CustomMacroDefs);
                ReadCustomMacroDefs(AXMLNode.FindSingleChildByName("c:RecordCustomMacroDefs"), ATableSchema.CustomMacroDefs);
            }

            // The newer element name is tried first and the older RecordMacroDef name only when it
            // is missing; if neither exists ReadKeyValueMacroDef leaves the macro definition
            // unchanged.
            IXMLNode lKeyValueMacroDefNode = AXMLNode.FindSingleChildByName("o:KeyValueMacroDef");
            if (lKeyValueMacroDefNode == null)
            {
                lKeyValueMacroDefNode = AXMLNode.FindSingleChildByName("o:RecordMacroDef");
            }
            ReadKeyValueMacroDef(lKeyValueMacroDefNode, ATableSchema);

            // Constant definitions are read in both simple and full mode, unlike the rule and
            // macro definitions around them.
            BRITETIXConstDefsXMLReader.Read(AXMLNode.FindSingleChildByName("c:ConstDefs"), ATableSchema.ConstDefs);

            if (!FSimpleDataIntf)
            {
                // Each rule collection has its own element; a missing element leaves its
                // collection as it was.
                ReadRuleDefs(AXMLNode.FindSingleChildByName("c:InsertRuleDefs"), ATableSchema.InsertRuleDefs);
                ReadRuleDefs(AXMLNode.FindSingleChildByName("c:DeleteRuleDefs"), ATableSchema.DeleteRuleDefs);
                ReadRuleDefs(AXMLNode.FindSingleChildByName("c:MoveRuleDefs"), ATableSchema.MoveRuleDefs);
                ReadRuleDefs(AXMLNode.FindSingleChildByName("c:ModifyRuleDefs"), ATableSchema.ModifyRuleDefs);
                ReadReadonlyRuleDefs(AXMLNode.FindSingleChildByName("c:ReadonlyRuleDefs"), ATableSchema.ReadonlyRuleDefs);
            }
        }

        /// <summary>
        /// Builds one TGSPMasterDef per child element, in document order, without checking the
        /// child's name. A child with no MasterName gets "" and one with no Aggregate gets false.
        /// </summary>
        private IList<TGSPMasterDef> ReadMasterDefs(IXMLNode AXMLNode)
        {
            if (AXMLNode == null)
            {
                return null;
            }

            List<TGSPMasterDef> lReturnMasterDefs = new List<TGSPMasterDef>();
            TGSPMasterDef lMasterDef;
            foreach (IXMLNode child in AXMLNode.Childs)
            {
                lMasterDef = new TGSPMasterDef();
                lMasterDef.MasterName = BRITETIXHelper.ReadStrFromXML(child, "a:MasterName", "");
                lMasterDef.Aggregate = BRITETIXHelper.ReadBoolFromXML(child, "a:Aggregate", false);
                lReturnMasterDefs.Add(lMasterDef);
            }
            return lReturnMasterDefs;
        }

        /// <summary>
        /// Appends one macro definition per child element; a null element adds nothing.
        /// </summary>
        private void ReadCustomMacroDefs(IXMLNode AXMLNode, IGSPCustomMacroDefs ACustomMacroDefs)
        {
            if (AXMLNode == null)
            {
                return;
            } 
            IGSPCustomMacroDef lCustomMacroDef;
            foreach (IXMLNode lXMLNode in AXMLNode.Childs)
            {
                // The entry is inserted before its values are read, so a child with none of the
                // expected elements still yields an entry whose text fields are all "".
                lCustomMacroDef = ACustomMacroDefs.Insert();
                ReadCustomMacroDef(lXMLNode, lCustomMacroDef);
            }
        }

        /// <summary>
        /// Reads the text fields of one macro and upgrades ValueExpr for old data.
        /// </summary>
        private void ReadCustomMacroDef(IXMLNode AXMLNode, IGSPCustomMacroDef ACustomMacroDef)
        {
            ACustomMacroDef.Code = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Code", "");
            ACustomMacroDef.AliasCode = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:AliasCode", "");
            ACustomMacroDef.Description = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Description", "");
            ACustomMacroDef.ValueExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ValueExpr", "");

            // The two expression upgrades run in this order, so for data older than both VER_V127
            // and VER_V138 the output of TransStatTypeCaption is what TransInFunction receives.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V127))
            {
                ACustomMacroDef.ValueExpr = BRITETIXModelXMLBuilder.TransStatTypeCaption(ACustomMacroDef.ValueExpr);
            }

            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V138))
            {
                ACustomMacroDef.ValueExpr = BRITETIXModelXMLBuilder.TransInFunction(ACustomMacroDef.ValueExpr);
            }
            
            // ExtData and Remark are read after the upgrades and are not passed through them.
            ACustomMacroDef.ExtData = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ExtData", "");
            ACustomMacroDef.Remark = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Remark", "");
        }

        /// <summary>
        /// Adds one field schema per child element, then, for data older than VER_V1816, rewrites
        /// calc and null-expression formulas that refer to the parent through the old NextField
        /// mechanism.
        /// </summary>
        private void ReadFieldSchemas(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            if (AXMLNode == null)
            {
                return;
            }

            // 读取所有FieldSchema
            foreach (IXMLNode lXMLNode in AXMLNode.Childs)
            {
                // Each child may add one or two schemas, since in simple mode expression fields
                // become a pair of normal fields.
                ReadFieldSchema(lXMLNode, ATableSchema);
            }

            #region 兼容旧的NextField字段(将旧的NextField字段转换为新的NextSub字段)
            // The conversion has to wait until all fields are read, because the self-referencing
            // foreign key that names the parent can come after the calc fields that use it.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V1816))
            {
                // NextSub表达式中的父对象字段名
                string lRefParentFieldName = string.Empty;
                IGSPFieldSchema fieldSchema;
                // The first foreign key whose MasterTableName equals this table's Name or FullName,
                // ignoring case, becomes the parent reference. Later matches are ignored.
                for (int i = 0; i < ATableSchema.FieldSchemas.Count; i++)
                {
                    fieldSchema = ATableSchema.FieldSchemas[i];
                    if (fieldSchema.FieldKind == TGSPFieldKind.fkForeignKey
                        && (string.Compare(
                        (fieldSchema as IGSPForeignKeyFieldSchema).MasterTableName, ATableSchema.Name, true) == 0
                        || string.Compare(
                        (fieldSchema as IGSPForeignKeyFieldSchema).MasterTableName, ATableSchema.FullName, true) == 0))
                    {
                        lRefParentFieldName = fieldSchema.FieldName;
                        break;
                    }
                }
                // With no self-referencing foreign key, nothing is rewritten and formulas stay
                // exactly as read.
                if(!string.IsNullOrEmpty(lRefParentFieldName))
                {
                    IGSPFieldSchema lFieldSchema;
                    for (int i = 0; i < ATableSchema.FieldSchemas.Count; i++)
                    {
                        lFieldSchema = ATableSchema.FieldSchemas[i];
                        // Only schemas whose kind is still fkCalc or fkNullExprData are rewritten;
                        // in simple mode those kinds were added as fkNormalData, so their formulas
                        // are left alone. Transfer is given the model's GEPEngine and the found
                        // field name; its output replaces the formula in place.
                        if (lFieldSchema.FieldKind == TGSPFieldKind.fkCalc)
                        {
                            (lFieldSchema as IGSPCalcFieldSchema).CalcExpr = BRITETIXRefParentFieldTransfer.Transfer(ATableSchema.Model.GEPEngine, (lFieldSchema as IGSPCalcFieldSchema).CalcExpr, lRefParentFieldName);
                        }
                        else if (lFieldSchema.FieldKind == TGSPFieldKind.fkNullExprData)
                        {
                            (lFieldSchema as IGSPNullExprDataFieldSchema).NullExpr = BRITETIXRefParentFieldTransfer.Transfer(ATableSchema.Model.GEPEngine, (lFieldSchema as IGSPNullExprDataFieldSchema).NullExpr, lRefParentFieldName);
                        }
                    }

                }
            } 
            #endregion
        }

        /// <summary>
        /// Sets the table-level properties and its ext prop definitions from direct child elements
        /// of the table node.
        /// </summary>
        private void ReadProperty(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            ATableSchema.NameSpace = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:NameSpace", "");
            ATableSchema.Name = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Name", "");
            ATableSchema.AliasName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:AliasName", "");
            ATableSchema.DisplayName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DisplayName", "");
            ATableSchema.Catalog = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Catalog", "");
            ATableSchema.Remark = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Remark", "");
            ATableSchema.ExtData = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ExtData", "");
            BRITETIXExtPropDefsXMLReader.Read(AXMLNode.FindSingleChildByName("c:ExtPropDefs"), ATableSchema.ExtPropDefs);
            // Data older than VER_V200 has no CommandEnable element, so commands are turned on for
            // it; newer data that omits the element gets false.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V200))
            {
                ATableSchema.CommandEnable = true;
            }
            else
            {
                ATableSchema.CommandEnable = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:CommandEnable", false);
            }
            // Missing ApplyUpdateEnabled means true, while missing RowRefEnable means false.
            ATableSchema.ApplyUpdateEnabled = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:ApplyUpdateEnabled", true);
            // ReadIntFromXML is called without a default here, so a missing PrimaryKeyMinVal takes
            // whatever that helper returns.
            ATableSchema.PrimaryKeyMinVal = BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:PrimaryKeyMinVal");
            ATableSchema.RowRefEnable = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:RowRefEnable", false);
            // The presence of the newer element decides the choice: an empty
            // KeyValueMacroFriendTableNames still wins over a filled RecordMacroFriendTableNames.
            if (AXMLNode.FindSingleChildByName("a:KeyValueMacroFriendTableNames") != null)
            {
                ATableSchema.KeyValueMacroFriendTableNames = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:KeyValueMacroFriendTableNames", "");
            }
            else
            {
                ATableSchema.KeyValueMacroFriendTableNames = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:RecordMacroFriendTableNames", "");
            }
        }

        /// <summary>
        /// Appends one read-only rule per child. Unlike ReadRuleDefs it reads separate record and
        /// field constraints instead of a single Constraint.
        /// </summary>
        private void ReadReadonlyRuleDefs(IXMLNode AXMLNode, IGSPReadonlyRuleDefs ARuleDefs)
        {
            if (AXMLNode == null)
            {
                return;
            }

            IGSPReadonlyRuleDef lRuleDef;
            foreach (IXMLNode lXMLNode in AXMLNode.Childs)
            {
                lRuleDef = ARuleDefs.Insert();
                lRuleDef.Name = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:Name", "");
                lRuleDef.RecordConstraint = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:RecordConstraint", "");
                lRuleDef.FieldConstraint = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:FieldConstraint", "");
                lRuleDef.ConstraintErrMsg = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:ConstraintErrMsg", "");
                lRuleDef.Remark = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:Remark", "");
            }
        }

        /// <summary>
        /// Used for the insert, delete, move and modify rule collections, which share one layout:
        /// name, constraint, message and remark, each "" when absent.
        /// </summary>
        private void ReadRuleDefs(IXMLNode AXMLNode, IGSPRuleDefs ARuleDefs)
        {
            if (AXMLNode == null)
            {
                return;
            }

            IGSPRuleDef lRuleDef;
            foreach (IXMLNode lXMLNode in AXMLNode.Childs)
            {
                lRuleDef = ARuleDefs.Insert();
                lRuleDef.Name = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:Name", "");
                lRuleDef.Constraint = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:Constraint", "");
                lRuleDef.ConstraintErrMsg = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:ConstraintErrMsg", "");
                lRuleDef.Remark = BRITETIXHelper.ReadStrFromXML(lXMLNode, "a:Remark", "");
            }
        }

        /// <summary>
        /// Writes into the KeyValueMacroDef object the table already owns instead of creating a new
        /// one; each missing field name becomes "".
        /// </summary>
        private void ReadKeyValueMacroDef(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            if (AXMLNode == null)
            {
                return;
            }

            ATableSchema.KeyValueMacroDef.CodeFieldName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:CodeFieldName", "");
            ATableSchema.KeyValueMacroDef.DescriptionFieldName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DescriptionFieldName", "");
            ATableSchema.KeyValueMacroDef.ValueFieldName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ValueFieldName", "");
        }

        /// <summary>
        /// Reads one field element and adds its schema or schemas to the table. Steps: normalize
        /// the raw FieldKind code for old versions, create and fill the schema, flattening some
        /// kinds in simple mode, and for old NextField codes turn the result into a
        /// self-referencing aggregate foreign key.
        /// </summary>
        private void ReadFieldSchema(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            IGSPFieldSchema lFieldSchema = null;
            IGSPFieldSchema lFieldSchema2 = null;
            TGSPFieldKind lFieldKind;
            int lVersionFieldKind = AXMLNode.Attributes["FieldKind"].AsInteger;

            // 1.1.7 以前版本ForeignKeyField和LookupField统一到了一起
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V117))
            {
                // Before VER_V117, codes 4 and 5 both become 6 and every code above 5 drops by 2,
                // for example 7 becomes 5; codes 0 to 3 are kept.
                if (lVersionFieldKind == 4 || lVersionFieldKind == 5)
                {
                    lVersionFieldKind = 6;
                }
                else if (lVersionFieldKind > 3)
                {
                    // This branch is reached only for codes 6 and above, because 4 and 5 were
                    // caught by the branch before.
                    lVersionFieldKind -= 2;
                }
            }

            // 取消主KEY项FAggregateForer后，FieldKind值发生变化
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V1816) &&
                lVersionFieldKind >= OLD_NEXT_FIELD_KIND)
            {
                // Traced for data older than both thresholds: raw 4 becomes 6 and then kind 5; raw
                // 7 becomes 5 and then kind 4; raw 2 becomes kind 1; raw 0 and 1 are cast
                // unchanged.
                lFieldKind = (TGSPFieldKind)(lVersionFieldKind - 1);
            }
            else
            {
                lFieldKind = (TGSPFieldKind)lVersionFieldKind;
            }
            // In full mode every kind gets a schema of its own kind, filled by the same dispatch
            // as the public ReadFieldSchema; other kinds get an added schema that is left
            // unfilled.
            if (!FSimpleDataIntf)
            {
                lFieldSchema = ATableSchema.FieldSchemas.Add(lFieldKind);

                switch (lFieldKind)
                {
                    case TGSPFieldKind.fkPrimaryKey:
                        ReadPrimaryKeyFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkForeignKey:
                        ReadForeignKeyFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkNormalData:
                        ReadNormalDataFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkEnum:
                        ReadEnumFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkExpr:
                        ReadExprFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkCalc:
                        ReadCalcFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkNullExprData:
                        ReadExprFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    case TGSPFieldKind.fkNestedTable:
                        ReadNestedTableFieldSchema(AXMLNode, lFieldSchema);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // Simple mode keeps these kinds as they are; the rest are replaced by one or two
                // fkNormalData schemas tagged through ext props.
                if (lFieldKind == TGSPFieldKind.fkPrimaryKey
                    || lFieldKind == TGSPFieldKind.fkForeignKey
                    || lFieldKind == TGSPFieldKind.fkNormalData
                    || lFieldKind == TGSPFieldKind.fkEnum
                    || lFieldKind == TGSPFieldKind.fkNestedTable)
                {
                    lFieldSchema = ATableSchema.FieldSchemas.Add(lFieldKind);

                    switch (lFieldKind)
                    {
                        case TGSPFieldKind.fkPrimaryKey:
                            ReadPrimaryKeyFieldSchema(AXMLNode, lFieldSchema);
                            break;
                        case TGSPFieldKind.fkForeignKey:
                            ReadForeignKeyFieldSchema(AXMLNode, lFieldSchema);
                            break;
                        case TGSPFieldKind.fkNormalData:
                            ReadNormalDataFieldSchema(AXMLNode, lFieldSchema);
                            break;
                        case TGSPFieldKind.fkEnum:
                            ReadEnumFieldSchema(AXMLNode, lFieldSchema);
                            break;
                        case TGSPFieldKind.fkNestedTable:
                            ReadNestedTableFieldSchema(AXMLNode, lFieldSchema);
                            break;
                        default:
                            break;
                    }
                }
                else if (lFieldKind == TGSPFieldKind.fkCalc)
                {
                    /// 统计字段简化计算字典： OriginFieldKind ="_OriginFieldKind"，KindCalc="5"
                    lFieldSchema = ATableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    // The calc field is read as a normal data field, so its CalcExpr is not kept;
                    // the _OriginFieldKind ext prop holds the integer value of fkCalc so the
                    // original kind can still be told apart.
                    ReadNormalDataFieldSchema(AXMLNode, lFieldSchema); 
             
                    IGSPExtPropDef lNormalExtPropDef;
                    lNormalExtPropDef = lFieldSchema.ExtPropDefs.Add();
                    lNormalExtPropDef.Code = "_OriginFieldKind";
                    lNormalExtPropDef.Value = ((int)TGSPFieldKind.fkCalc).ToString();
                }
                else if (lFieldKind == TGSPFieldKind.fkExpr)
                {
                    #region 创建Normal + Normal 支持 "ExprField"
                    // An expression field becomes two normal fields. The first holds the value
                    // under a hidden name and is marked with _OriginFieldKind; the second takes
                    // the original name and display name as text and is marked _IsExtField.
                    lFieldSchema = ATableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    ReadNormalDataFieldSchema(AXMLNode, lFieldSchema);

                    // 将DefaultValue去掉，防止反向检查
                    lFieldSchema.DefaultExpr = "";

                    // The name must be saved before the rename on the next lines, because the
                    // second field reuses it.
                    string lOrgNormalFieldName = lFieldSchema.FieldName;
                    string lOrgNormalDisplayName = lFieldSchema.DisplayName;

                    // For a field named Amount this gives _Amount_Value with an empty display
                    // name, and the added text field is named Amount.
                    lFieldSchema.FieldName = "_" + lOrgNormalFieldName + "_Value";
                    lFieldSchema.DisplayName = "";
                    
                    // 加一个判断字段类型的标志
                    IGSPExtPropDef lNormalExtPropDef;
                    lNormalExtPropDef = lFieldSchema.ExtPropDefs.Add();
                    lNormalExtPropDef.Code = "_OriginFieldKind";
                    lNormalExtPropDef.Value = ((int)TGSPFieldKind.fkExpr).ToString();

                    // The second schema is not read from XML; only its name, display name, data
                    // type and marker are set.
                    lFieldSchema2 = ATableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);

                    lFieldSchema2.FieldName = lOrgNormalFieldName;
                    lFieldSchema2.DisplayName = lOrgNormalDisplayName;
                    lFieldSchema2.DataType = Braletor.BRITETIX.Core.TGSPDataType.dtText;

                    // 加一个FIELD是额外字段的标志，

                    IGSPExtPropDef lFieldExtPropDef;
                    lFieldExtPropDef = lFieldSchema2.ExtPropDefs.Add();
                    lFieldExtPropDef.Code = "_IsExtField";
                    lFieldExtPropDef.Value = "True";

                    #endregion
                }
                else if (lFieldKind == TGSPFieldKind.fkNullExprData)
                {
                    #region 创建Normal + Normal 支持 "NullExprField"

                    // A null-expression field keeps its own name and data, and gains a companion
                    // boolean field that records whether the data is null.
                    lFieldSchema = ATableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);
                    ReadNormalDataFieldSchema(AXMLNode, lFieldSchema);

                    // 将DefaultValue去掉，防止反向检查
                    lFieldSchema.DefaultExpr = "";

                    // 加一个判断字段类型的标志
                    IGSPExtPropDef lNormalExtPropDef;
                    lNormalExtPropDef = lFieldSchema.ExtPropDefs.Add();
                    lNormalExtPropDef.Code = "_OriginFieldKind";
                    lNormalExtPropDef.Value = ((int)TGSPFieldKind.fkNullExprData).ToString();

                    lFieldSchema2 = ATableSchema.FieldSchemas.Add(TGSPFieldKind.fkNormalData);

                    // For a field named Qty the companion is _Qty_DataIsNull and shows the same
                    // display name as Qty.
                    lFieldSchema2.FieldName = "_" + lFieldSchema.FieldName + "_DataIsNull";
                    lFieldSchema2.DisplayName = lFieldSchema.DisplayName;
                    lFieldSchema2.DataType = Braletor.BRITETIX.Core.TGSPDataType.dtBoolean;

                    // 加一个FIELD是额外字段的标志，

                    IGSPExtPropDef lFieldExtPropDef;
                    lFieldExtPropDef = lFieldSchema2.ExtPropDefs.Add();
                    lFieldExtPropDef.Code = "_IsExtField";
                    lFieldExtPropDef.Value = "True";
                    #endregion
                    
                }

                #region 清除掉不需要的属性  （主要是指那些无数据库表示字段如lookuplist等)

                // Only lFieldSchema is cleared here, which for expression pairs is the first
                // field; the added companion never had lookup values set.
                if (lFieldSchema.FieldKind != TGSPFieldKind.fkPrimaryKey
                    && lFieldSchema.FieldKind != TGSPFieldKind.fkCalc
                    && lFieldSchema.FieldKind != TGSPFieldKind.fkExpr
                    && lFieldSchema.FieldKind != TGSPFieldKind.fkNestedTable)
                {
                    lFieldSchema.LookupKind = TGSPLookupKind.lkNone;
                    lFieldSchema.LookupTableName = "";
                    lFieldSchema.LookupDescription = "";
                    lFieldSchema.LookupResult = "";
                    lFieldSchema.LookupList = "";
                    lFieldSchema.LookupSQL = "";
                    lFieldSchema.LookupCondition = "";
                    lFieldSchema.LookupNullStr = "";
                }

                #endregion
            }

            // Uses the normalized code from before the shift, so only fields whose code was
            // exactly 2 after the pre-VER_V117 step get here. Their schema, created from the
            // shifted kind, is cast to a foreign key and pointed at the table's FullName, which is
            // the name ReadFieldSchemas looks for when rewriting parent references.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V1816)
                && lVersionFieldKind == OLD_NEXT_FIELD_KIND)
            {
                ((IGSPForeignKeyFieldSchema)lFieldSchema).MasterTableName = ATableSchema.FullName;
                ((IGSPForeignKeyFieldSchema)lFieldSchema).Aggregate = true;
                ((IGSPForeignKeyFieldSchema)lFieldSchema).Required = false;
            }
        }

        /// <summary>
        /// Shared by foreign-key, normal-data, enum and expression fields: base properties, then
        /// required flags, lookup settings and the readonly and default expressions.
        /// </summary>
        private void ReadDataFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadBaseFieldSchema(AXMLNode, AFieldSchema);
            AFieldSchema.Required = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:Required", false);
            AFieldSchema.RequiredErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:RequiredErrMsg", "");
            AFieldSchema.LookupList = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupList", "");
            AFieldSchema.LookupSQL = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupSQL", "");
            AFieldSchema.LookupTableName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupTableName", "");
            AFieldSchema.LookupResult = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupResult", "");
            AFieldSchema.LookupDescription = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupDescription", "");
            AFieldSchema.LookupCondition = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupCondition", "");
            AFieldSchema.LookupNullStr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:LookupNullStr", "");
            // 1528版2.0之前的LookupNullStr不符合规范
            if (!string.IsNullOrEmpty(AFieldSchema.LookupNullStr) &&
                (FDataVerValue == BRITETIXHelper.EvaluateVersion("2.1.0")))
            {
                // Applies only to data whose version equals "2.1.0" exactly. A value wrapped in
                // single quotes loses every leading and trailing quote, so 'abc' becomes abc and
                // ''x'' becomes x; any other value gains a leading "=", so abc becomes =abc.
                if (AFieldSchema.LookupNullStr.Length >= 2 && AFieldSchema.LookupNullStr.StartsWith("'") && 
                    AFieldSchema.LookupNullStr.EndsWith("'"))
                {
                    AFieldSchema.LookupNullStr = AFieldSchema.LookupNullStr.Trim('\'');
                }
                else
                {
                    AFieldSchema.LookupNullStr = "=" + AFieldSchema.LookupNullStr;
                }
            }
            

            // Before VER_V149 there is no LookupKind element, so the kind comes from
            // LookupTableName: empty gives lkNone and anything else gives lkTable.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V149))
            {
                if (string.IsNullOrEmpty(AFieldSchema.LookupTableName))
                {
                    AFieldSchema.LookupKind = TGSPLookupKind.lkNone;
                }
                else
                {
                    AFieldSchema.LookupKind = TGSPLookupKind.lkTable;
                }
            }
            else
            {
                // The stored integer is cast directly to the enum with no range check.
                AFieldSchema.LookupKind = (TGSPLookupKind)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:LookupKind");
            }

            AFieldSchema.ReadonlyExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ReadonlyExpr", "");
            AFieldSchema.DefaultExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DefaultExpr", "");
        }

        /// <summary>
        /// Base of every field reader: naming, hint, remark, ext props and data type, plus
        /// precision or string settings that depend on the data type.
        /// </summary>
        private void ReadBaseFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            AFieldSchema.FieldName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:FieldName", "");
            AFieldSchema.AliasName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:AliasName", "");
            AFieldSchema.DisplayName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DisplayName", "");
            AFieldSchema.Hint = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Hint", "");
            AFieldSchema.Remark = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Remark", "");

            // Calc fields skip this, so their ApplyUpdateEnabled keeps the value the schema
            // already had.
            if (AFieldSchema.FieldKind != TGSPFieldKind.fkCalc)
            {
                AFieldSchema.ApplyUpdateEnabled = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:ApplyUpdateEnabled", true);
            }

            AFieldSchema.ExtData = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ExtData", "");
            BRITETIXExtPropDefsXMLReader.Read(AXMLNode.FindSingleChildByName("c:ExtPropDefs"), AFieldSchema.ExtPropDefs);
            // The type-specific properties below depend on this value, so DataType must be set
            // before them.
            AFieldSchema.DataType = (TGSPDataType)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:DataType");
            if (AFieldSchema.DataType == TGSPDataType.dtDecimal)
            {
                // The integer is narrowed to a byte as the Precision property takes it.
                AFieldSchema.Precision = (byte)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:Precision");

                // Decimal fields from data older than VER_V138 always ignore zero, whatever the
                // XML says.
                if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V138))
                {
                    AFieldSchema.IgnoreZero = true;
                }
                else
                {
                    AFieldSchema.IgnoreZero = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:IgnoreZero", false);
                }
            }
            else if (AFieldSchema.DataType == TGSPDataType.dtString || 
                AFieldSchema.DataType == TGSPDataType.dtText)
            {
                AFieldSchema.IsUniCode = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:IsUniCode", false);
                // Missing string settings fall back to non-Unicode, trimmed and case-insensitive;
                // StrLength uses ReadIntFromXML without a default and is narrowed to ushort.
                AFieldSchema.StrLength = (ushort)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:StrLength");
                AFieldSchema.TrimSpace = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:TrimSpace", true);
                AFieldSchema.CaseSensitive = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:CaseSensitive", false);
            }
        }

        /// <summary>
        /// Primary keys read only base properties plus their uniqueness message, with no lookup,
        /// required or default settings.
        /// </summary>
        private void ReadPrimaryKeyFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadBaseFieldSchema(AXMLNode, AFieldSchema);
            AFieldSchema.IsUniqueErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:IsUniqueErrMsg", "");
        }

        /// <summary>
        /// Builds on the data-field reader and then sets the master-table link through
        /// IGSPForeignKeyFieldSchema, so the schema must implement that interface.
        /// </summary>
        private void ReadForeignKeyFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            // Relationship is read as an integer and cast to TGSPMasterDetailRelationship without
            // a range check.
            ReadDataFieldSchema(AXMLNode, AFieldSchema);
            ((IGSPForeignKeyFieldSchema)AFieldSchema).IsUnique = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:IsUnique", false);
            ((IGSPForeignKeyFieldSchema)AFieldSchema).IsUniqueErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:IsUniqueErrMsg", "");
            ((IGSPForeignKeyFieldSchema)AFieldSchema).Aggregate = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:Aggregate", false);
            ((IGSPForeignKeyFieldSchema)AFieldSchema).MasterTableName = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:MasterTableName", "");
            ((IGSPForeignKeyFieldSchema)AFieldSchema).Relationship = (TGSPMasterDetailRelationship)BRITETIXHelper.ReadIntFromXML(AXMLNode, "a:Relationship");
            ((IGSPForeignKeyFieldSchema)AFieldSchema).ConstraintErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ConstraintErrMsg", "");
        }

        /// <summary>
        /// Adds indexing, uniqueness and constraint settings on top of the data-field properties;
        /// enum fields and simple-mode flattened fields both pass through here.
        /// </summary>
        private void ReadNormalDataFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadDataFieldSchema(AXMLNode, AFieldSchema);
            AFieldSchema.IsIndexField = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:IsIndexField", false);
            AFieldSchema.IsUnique = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:IsUnique", false);
            AFieldSchema.IsUniqueErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:IsUniqueErrMsg", "");
            AFieldSchema.Constraint = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Constraint", "");
            AFieldSchema.ConstraintErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ConstraintErrMsg", "");
        }

        /// <summary>
        /// Reads the enum field as a normal data field, then its EnumNames text.
        /// </summary>
        private void ReadEnumFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadNormalDataFieldSchema(AXMLNode, AFieldSchema);
            ((IGSPEnumFieldSchema)AFieldSchema).EnumNames = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:EnumNames", "");

            // bug 5375 对旧版的 EnumNames格式也做兼容
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V149))
            {
                ((IGSPEnumFieldSchema)AFieldSchema).EnumNames = ((IGSPEnumFieldSchema)AFieldSchema).EnumNames.Replace(';', '\n');
            }
        }

        /// <summary>
        /// Calc fields read base properties only, so they get no lookup, required or default
        /// settings, and their formula comes from CalcExpr or an older element name.
        /// </summary>
        private void ReadCalcFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadBaseFieldSchema(AXMLNode, AFieldSchema);
            ((IGSPCalcFieldSchema)AFieldSchema).CalcResultApplyUpdateEnabled = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:CalcResultApplyUpdateEnabled", false);
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V117))
            {
                // Data older than VER_V117 may keep the formula under StaticExpr; when that
                // element exists it is used even if CalcExpr is present too.
                if (AXMLNode.FindSingleChildByName("a:StaticExpr") != null)
                {
                    ((IGSPCalcFieldSchema)AFieldSchema).CalcExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:StaticExpr", "");
                }
                else
                {
                    ((IGSPCalcFieldSchema)AFieldSchema).CalcExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:CalcExpr", "");
                }
            }
            else
            {
                ((IGSPCalcFieldSchema)AFieldSchema).CalcExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:CalcExpr", "");
            }

            // Same upgrade order as for macro values: TransStatTypeCaption before VER_V127, then
            // TransInFunction before VER_V138, so the oldest data passes through both.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V127))
            {
                ((IGSPCalcFieldSchema)AFieldSchema).CalcExpr = BRITETIXModelXMLBuilder.TransStatTypeCaption(((IGSPCalcFieldSchema)AFieldSchema).CalcExpr);
            }

            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V138))
            {
                ((IGSPCalcFieldSchema)AFieldSchema).CalcExpr = BRITETIXModelXMLBuilder.TransInFunction(((IGSPCalcFieldSchema)AFieldSchema).CalcExpr);
            }
        }

        /// <summary>
        /// Serves both fkExpr and fkNullExprData, so both kinds must implement
        /// IGSPNullExprDataFieldSchema for the cast.
        /// </summary>
        private void ReadExprFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            // ReadonlyExpr and DefaultExpr are set in ReadDataFieldSchema and then set again
            // through the cast interface from the same elements.
            ReadDataFieldSchema(AXMLNode, AFieldSchema);
            ((IGSPNullExprDataFieldSchema)AFieldSchema).CalcResultApplyUpdateEnabled = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:CalcResultApplyUpdateEnabled", false);
            ((IGSPNullExprDataFieldSchema)AFieldSchema).ReadonlyExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ReadonlyExpr", "");
            ((IGSPNullExprDataFieldSchema)AFieldSchema).DefaultExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:DefaultExpr", "");
            ((IGSPNullExprDataFieldSchema)AFieldSchema).NullExpr = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:NullExpr", "");
            ((IGSPNullExprDataFieldSchema)AFieldSchema).ConstraintErrMsg = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:ConstraintErrMsg", "");

            // Only NullExpr is upgraded for old data, in the same order as calc formulas;
            // ReadonlyExpr and DefaultExpr are kept as read.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V127))
            {
                ((IGSPNullExprDataFieldSchema)AFieldSchema).NullExpr = BRITETIXModelXMLBuilder.TransStatTypeCaption(((IGSPNullExprDataFieldSchema)AFieldSchema).NullExpr);
            }

            if (FDataVerValue < BRITETIXHelper.EvaluateVersion(BRITETIXClassHelper.VER_V138))
            {
                ((IGSPNullExprDataFieldSchema)AFieldSchema).NullExpr = BRITETIXModelXMLBuilder.TransInFunction(((IGSPNullExprDataFieldSchema)AFieldSchema).NullExpr);
            }
        }

        /// <summary>
        /// Reads base properties, then fills the schema's NestedTableSchema from its o:TableSchema
        /// child; with no such child the nested schema is left as it was.
        /// </summary>
        private void ReadNestedTableFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            ReadBaseFieldSchema(AXMLNode, AFieldSchema);
            IXMLNode lTableSchemaXMLNode = AXMLNode.FindSingleChildByName("o:TableSchema");
            if (lTableSchemaXMLNode != null)
            {
                // The nested reader gets the same version string and flag, so the nested table is
                // read under the same version rules and recursion depth follows the nesting depth
                // in the XML.
                BRITETIXTableSchemaXMLReader lTableSchemaXMLReader = new BRITETIXTableSchemaXMLReader(FDataVersion, FSimpleDataIntf);
                lTableSchemaXMLReader.Read(lTableSchemaXMLNode, ((IGSPNestedTableFieldSchema)AFieldSchema).NestedTableSchema);
            }
        }
    }
}
