/*
 * Turns a table schema into XML nodes. Write is the entry point: it emits table properties, custom
 * macros, the key-value macro, constants, each non-empty rule list and finally the field schemas,
 * in that order. Each field is dispatched on its FieldKind to a writer that builds on shared
 * helpers: WriteBaseFieldSchema for every kind, WriteDataFieldSchema on top of it for the
 * data-holding kinds, then kind-specific elements. Nested-table fields recurse back into Write
 * with the same instance, so schemas of any depth use one code path.
 */
using Braletor.Common.Xml;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXTableSchemaXMLWriter
    {
        /// <summary>
        /// Writes the table-level scalar properties. The ExtPropDefs container, when present, lands
        /// between ExtData and CommandEnable, because element order inside the schema node follows
        /// the call order here.
        /// </summary>
        protected void WriteProperty(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            XmlConfigWriter.WriteChild(AXMLNode, "a:NameSpace", ATableSchema.NameSpace, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Name", ATableSchema.Name, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:AliasName", ATableSchema.AliasName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:DisplayName", ATableSchema.DisplayName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Catalog", ATableSchema.Catalog, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Remark", ATableSchema.Remark, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ExtData", ATableSchema.ExtData, null);

            BRITETIXExtPropDefsXMLWriter.Write(AXMLNode, ATableSchema.ExtPropDefs);

            XmlConfigWriter.WriteChild(AXMLNode, "a:CommandEnable", ATableSchema.CommandEnable, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ApplyUpdateEnabled", ATableSchema.ApplyUpdateEnabled, true);
            XmlConfigWriter.WriteChild(AXMLNode, "a:PrimaryKeyMinVal", ATableSchema.PrimaryKeyMinVal, 0);
            XmlConfigWriter.WriteChild(AXMLNode, "a:RowRefEnable", ATableSchema.RowRefEnable, false);
            ///当前表对应的PK主表的友表为PK值映射表对应的表字符串
            XmlConfigWriter.WriteChild(AXMLNode, "a:KeyValueMacroFriendTableNames", ATableSchema.KeyValueMacroFriendTableNames, null);
        }

        /// <summary>
        /// Splits the single CustomMacroDefs list into two containers by CustomMacroType, using two
        /// passes over the list. Each container is created lazily on its first match, so a table
        /// with only record macros gets no c:TableCustomMacroDefs element, and macros of any other
        /// type are not written. Within each container the order follows the source list.
        /// </summary>
        protected void WriteCustomMacroDefs(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            IXMLNode tmpNode = null;
            // 当customKind == 0的时候，为普通自定义UDM，写入到CustomMacroDefs节点中。
            for (int I = 0; I < ATableSchema.CustomMacroDefs.Count; I++)
                if (ATableSchema.CustomMacroDefs[I].CustomMacroType == TGSPCustomMacroType.cmtTableCustomMacro)
                {
                    if (tmpNode == null)
                    {
                        tmpNode = AXMLNode.AddChild("c:TableCustomMacroDefs");
                    }
                    WriteCustomMacroDef(tmpNode.AddChild("o:CustomMacroDef"), ATableSchema.CustomMacroDefs[I]);
                }

            // This reset is required; without it the second pass would append record macros into
            // the table-macro container created by the first pass.
            tmpNode = null;
            // 当customKind != 0的时候，为参照表自定义UDM，写入到RecordCustomMacroDefs节点中。
            for (int I = 0; I < ATableSchema.CustomMacroDefs.Count; I++)
                if (ATableSchema.CustomMacroDefs[I].CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro)
                {
                    if (tmpNode == null)
                    {
                        tmpNode = AXMLNode.AddChild("c:RecordCustomMacroDefs");
                    }
                    WriteCustomMacroDef(tmpNode.AddChild("o:CustomMacroDef"), ATableSchema.CustomMacroDefs[I]);
                }
        }

        protected void WriteCustomMacroDef(IXMLNode AXMLNode, IGSPCustomMacroDef ACustomMacroDef)
        {
            BRITETIXCustomMacroDefXMLWriter.Write(AXMLNode, ACustomMacroDef);
        }

        /// <summary>
        /// A null or empty CodeFieldName drops the whole o:KeyValueMacroDef element, even when the
        /// description or value field names are filled in.
        /// </summary>
        protected void WriteKeyValueMacroDef(IXMLNode AXMLNode, IGSPKeyValueMacroDef AKeyValueMacroDef)
        {
            if (AKeyValueMacroDef.CodeFieldName == null || AKeyValueMacroDef.CodeFieldName == "")
                return;

            IXMLNode tmpNode = AXMLNode.AddChild("o:KeyValueMacroDef");
            XmlConfigWriter.WriteChild(tmpNode, "a:CodeFieldName", AKeyValueMacroDef.CodeFieldName, null);
            XmlConfigWriter.WriteChild(tmpNode, "a:DescriptionFieldName", AKeyValueMacroDef.DescriptionFieldName, null);
            XmlConfigWriter.WriteChild(tmpNode, "a:ValueFieldName", AKeyValueMacroDef.ValueFieldName, null);
        }

        /// <summary>
        /// Writes the elements common to every field kind. Each per-kind writer starts here, either
        /// directly or through WriteDataFieldSchema.
        /// </summary>
        protected void WriteBaseFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            XmlConfigWriter.WriteChild(AXMLNode, "a:FieldName", AFieldSchema.FieldName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:AliasName", AFieldSchema.AliasName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:DisplayName", AFieldSchema.DisplayName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Hint", AFieldSchema.Hint, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Remark", AFieldSchema.Remark, null);

            // Calc fields skip ApplyUpdateEnabled; WriteCalcFieldSchema writes
            // CalcResultApplyUpdateEnabled for them instead.
            if (AFieldSchema.FieldKind != TGSPFieldKind.fkCalc)
                XmlConfigWriter.WriteChild(AXMLNode, "a:ApplyUpdateEnabled", AFieldSchema.ApplyUpdateEnabled, true);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ExtData", AFieldSchema.ExtData, null);
            BRITETIXExtPropDefsXMLWriter.Write(AXMLNode, AFieldSchema.ExtPropDefs);

            // DataType is stored as its integer enum value. Only decimal, text and string types
            // get further type-specific elements; every other data type stops after this element.
            XmlConfigWriter.WriteChild<int>(AXMLNode, "a:DataType", (int)AFieldSchema.DataType, 0);
            if (AFieldSchema.DataType == TGSPDataType.dtDecimal)
            {
                XmlConfigWriter.WriteChild<int>(AXMLNode, "a:Precision", AFieldSchema.Precision, 0);
                XmlConfigWriter.WriteChild(AXMLNode, "a:IgnoreZero", AFieldSchema.IgnoreZero, false);
            }
            else if (AFieldSchema.DataType == TGSPDataType.dtText || (AFieldSchema.DataType == TGSPDataType.dtString))
            {
                XmlConfigWriter.WriteChild<bool>(AXMLNode, "a:IsUniCode", AFieldSchema.IsUniCode, false);
                // A string field with length 0 is saved as length 255; for example, StrLength 0 on
                // dtString writes 255. A dtText field with length 0 keeps 0, because the
                // substitution checks only dtString.
                if ((AFieldSchema.DataType == TGSPDataType.dtString) && AFieldSchema.StrLength == 0)
                    XmlConfigWriter.WriteChild<int>(AXMLNode, "a:StrLength", 255, 0);
                else
                    XmlConfigWriter.WriteChild<int>(AXMLNode, "a:StrLength", AFieldSchema.StrLength, 0);
                XmlConfigWriter.WriteChild(AXMLNode, "a:TrimSpace", AFieldSchema.TrimSpace, true);
                XmlConfigWriter.WriteChild(AXMLNode, "a:CaseSensitive", AFieldSchema.CaseSensitive, false);

            }
        }

        /// <summary>
        /// Adds the required, lookup, readonly and default elements on top of the base set.
        /// Foreign-key, normal, enum and expression fields build on this method; primary-key, calc
        /// and nested-table fields do not.
        /// </summary>
        protected void WriteDataFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteBaseFieldSchema(AXMLNode, AFieldSchema);

            XmlConfigWriter.WriteChild(AXMLNode, "a:Required", AFieldSchema.Required, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:RequiredErrMsg", AFieldSchema.RequiredErrMsg, null);
            XmlConfigWriter.WriteChild<int>(AXMLNode, "a:LookupKind", (int)AFieldSchema.LookupKind, 0);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupList", AFieldSchema.LookupList, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupSQL", AFieldSchema.LookupSQL, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupTableName", AFieldSchema.LookupTableName, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupResult", AFieldSchema.LookupResult, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupDescription", AFieldSchema.LookupDescription, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupCondition", AFieldSchema.LookupCondition, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:LookupNullStr", AFieldSchema.LookupNullStr, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ReadonlyExpr", AFieldSchema.ReadonlyExpr, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:DefaultExpr", AFieldSchema.DefaultExpr, null);
        }

        /// <summary>
        /// Primary keys get only the base elements plus the uniqueness error message; no Required,
        /// lookup or IsUnique elements are written for them.
        /// </summary>
        protected void WritePrimaryKeyFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteBaseFieldSchema(AXMLNode, AFieldSchema);
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsUniqueErrMsg", AFieldSchema.IsUniqueErrMsg, null);
        }

        protected void WriteForeignKeyFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteDataFieldSchema(AXMLNode, AFieldSchema);
            // The field object must implement IGSPForeignKeyFieldSchema; otherwise the as cast
            // yields null and the next access throws.
            IGSPForeignKeyFieldSchema tmpSchema = AFieldSchema as IGSPForeignKeyFieldSchema;
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsUnique", tmpSchema.IsUnique, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsUniqueErrMsg", tmpSchema.IsUniqueErrMsg, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:Aggregate", tmpSchema.Aggregate, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:MasterTableName", tmpSchema.MasterTableName, null);
            XmlConfigWriter.WriteChild<int>(AXMLNode, "a:Relationship", (int)tmpSchema.Relationship, 0);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ConstraintErrMsg", tmpSchema.ConstraintErrMsg, null);
        }

        protected void WriteNormalDataFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            // Normal fields carry their own uniqueness, index and constraint elements, and enum
            // fields inherit them by calling this method.
            WriteDataFieldSchema(AXMLNode, AFieldSchema);
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsUnique", AFieldSchema.IsUnique, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsUniqueErrMsg", AFieldSchema.IsUniqueErrMsg, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:IsIndexField", AFieldSchema.IsIndexField, false);
            /// 数据约束
            XmlConfigWriter.WriteChild(AXMLNode, "a:Constraint", AFieldSchema.Constraint, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ConstraintErrMsg", AFieldSchema.ConstraintErrMsg, null);
        }

        protected void WriteCalcFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteBaseFieldSchema(AXMLNode, AFieldSchema);

            // Calc fields must implement IGSPCalcFieldSchema; otherwise the as cast gives null and
            // the following line throws.
            IGSPCalcFieldSchema tmpSchema = AFieldSchema as IGSPCalcFieldSchema;
            XmlConfigWriter.WriteChild(AXMLNode, "a:CalcResultApplyUpdateEnabled", tmpSchema.CalcResultApplyUpdateEnabled, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:CalcExpr", tmpSchema.CalcExpr, null);
        }

        /// <summary>
        /// Both fkExpr and fkNullExprData fields come here, so both kinds must implement
        /// IGSPNullExprDataFieldSchema for the cast below to succeed.
        /// </summary>
        protected void WriteExprFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteDataFieldSchema(AXMLNode, AFieldSchema);

            IGSPNullExprDataFieldSchema tmpSchema = AFieldSchema as IGSPNullExprDataFieldSchema;
            XmlConfigWriter.WriteChild(AXMLNode, "a:CalcResultApplyUpdateEnabled", tmpSchema.CalcResultApplyUpdateEnabled, false);
            XmlConfigWriter.WriteChild(AXMLNode, "a:NullExpr", tmpSchema.NullExpr, null);
            XmlConfigWriter.WriteChild(AXMLNode, "a:ConstraintErrMsg", tmpSchema.ConstraintErrMsg, null);
        }

        protected void WriteEnumFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteNormalDataFieldSchema(AXMLNode, AFieldSchema);
            IGSPEnumFieldSchema tmpSchema = AFieldSchema as IGSPEnumFieldSchema;

            // Only carriage returns are replaced. "A\rB" is saved as "A|B", while a CRLF list
            // "A\r\nB" becomes "A|\nB" and keeps its line feed.
            string newStr = tmpSchema.EnumNames.Replace('\r', '|');// 将回车替换成竖线，用来保存枚举列表字符串
            XmlConfigWriter.WriteChild(AXMLNode, "a:EnumNames", newStr, null);
        }

        protected void WriteNestedTableFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            WriteBaseFieldSchema(AXMLNode, AFieldSchema);
            // Recurses into Write with this same writer. It places the full nested schema,
            // including its own fields and any deeper nested tables, under an o:TableSchema child
            // of the field node.
            Write(AXMLNode.AddChild("o:TableSchema"), (AFieldSchema as IGSPNestedTableFieldSchema).NestedTableSchema);
        }

        /// <summary>
        /// Writes rule entries straight into the container the caller created. Write calls this
        /// only for non-empty lists, so no empty rule containers appear.
        /// </summary>
        protected void WriteRuleDefs(IXMLNode AXMLNode, IGSPRuleDefs ARuleDefs)
        {
            IXMLNode tmpNode;
            for (int I = 0; I < ARuleDefs.Count; I++)
            {
                tmpNode = AXMLNode.AddChild("o:RuleDef");
                XmlConfigWriter.WriteChild(tmpNode, "a:Name", ARuleDefs[I].Name, null);
                ///数据约束
                XmlConfigWriter.WriteChild(tmpNode, "a:Constraint", ARuleDefs[I].Constraint, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:ConstraintErrMsg", ARuleDefs[I].ConstraintErrMsg, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:Remark", ARuleDefs[I].Remark, null);
            }
        }

        /// <summary>
        /// Same layout as WriteRuleDefs, except that read-only rules carry separate record and
        /// field constraints instead of a single Constraint.
        /// </summary>
        protected void WriteReadonlyRuleDefs(IXMLNode AXMLNode, IGSPReadonlyRuleDefs ARuleDefs)
        {
            IXMLNode tmpNode;
            for (int I = 0; I < ARuleDefs.Count; I++)
            {
                tmpNode = AXMLNode.AddChild("o:RuleDef");
                XmlConfigWriter.WriteChild(tmpNode, "a:Name", ARuleDefs[I].Name, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:RecordConstraint", ARuleDefs[I].RecordConstraint, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:FieldConstraint", ARuleDefs[I].FieldConstraint, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:ConstraintErrMsg", ARuleDefs[I].ConstraintErrMsg, null);
                XmlConfigWriter.WriteChild(tmpNode, "a:Remark", ARuleDefs[I].Remark, null);
            }
        }

        public void Write(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            WriteProperty(AXMLNode, ATableSchema);
            WriteCustomMacroDefs(AXMLNode, ATableSchema);
            WriteKeyValueMacroDef(AXMLNode, ATableSchema.KeyValueMacroDef);
            BRITETIXConstDefsXMLWriter.Write(AXMLNode, ATableSchema.ConstDefs);

            // Each rule list gets its container only when it has entries. Insert, delete, move and
            // modify rules share WriteRuleDefs and therefore the same element layout.
            if (ATableSchema.InsertRuleDefs.Count > 0)
                WriteRuleDefs(AXMLNode.AddChild("c:InsertRuleDefs"), ATableSchema.InsertRuleDefs);
            if (ATableSchema.DeleteRuleDefs.Count > 0)
                WriteRuleDefs(AXMLNode.AddChild("c:DeleteRuleDefs"), ATableSchema.DeleteRuleDefs);
            if (ATableSchema.MoveRuleDefs.Count > 0)
                WriteRuleDefs(AXMLNode.AddChild("c:MoveRuleDefs"), ATableSchema.MoveRuleDefs);
            if (ATableSchema.ModifyRuleDefs.Count > 0)
                WriteRuleDefs(AXMLNode.AddChild("c:ModifyRuleDefs"), ATableSchema.ModifyRuleDefs);
            if (ATableSchema.ReadonlyRuleDefs.Count > 0)
                WriteReadonlyRuleDefs(AXMLNode.AddChild("c:ReadonlyRuleDefs"), ATableSchema.ReadonlyRuleDefs);
            WriteFieldSchemas(AXMLNode, ATableSchema);
        }

        public void WriteFieldSchemas(IXMLNode AXMLNode, IGSPTableSchema ATableSchema)
        {
            // An empty field list writes no c:FieldSchemas container.
            if (ATableSchema.FieldSchemas.Count == 0) return;
            IXMLNode tmpNode = AXMLNode.AddChild("c:FieldSchemas");
            for (int I = 0; I < ATableSchema.FieldSchemas.Count; I++)
            {
                IXMLNode tmpFieldNode = tmpNode.AddChild("o:FieldSchema");
                // FieldKind is written as an integer attribute on each o:FieldSchema, outside the
                // child elements. It is the only record in the output of which per-kind element
                // set follows.
                tmpFieldNode.AddAttribute("FieldKind").AsInteger = (int)ATableSchema.FieldSchemas[I].FieldKind;
                WriteFieldSchema(tmpFieldNode, ATableSchema.FieldSchemas[I]);
            }
        }

        public void WriteFieldSchema(IXMLNode AXMLNode, IGSPFieldSchema AFieldSchema)
        {
            // A kind not listed here writes no elements, leaving only the FieldKind attribute
            // added by WriteFieldSchemas. fkExpr and fkNullExprData share one writer.
            switch (AFieldSchema.FieldKind)
            {
                case TGSPFieldKind.fkPrimaryKey:
                    WritePrimaryKeyFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkForeignKey:
                    WriteForeignKeyFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkNormalData:
                    WriteNormalDataFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkEnum:
                    WriteEnumFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkExpr:
                    WriteExprFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkCalc:
                    WriteCalcFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkNullExprData:
                    WriteExprFieldSchema(AXMLNode, AFieldSchema);
                    break;

                case TGSPFieldKind.fkNestedTable:
                    WriteNestedTableFieldSchema(AXMLNode, AFieldSchema);
                    break;
            }
        }
    }
}
