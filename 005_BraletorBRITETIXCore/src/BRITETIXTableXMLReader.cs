/*
 * Loads a temporary table from XML. Read(IXMLDocument) checks the root name. Read(IXMLNode) takes
 * the data version from the node, then switches the table's Mode to design to read the schema, to
 * load to read the records, and finally to runtime. The numeric version in FDataVerValue selects
 * the record format. Records may be a Base64 compressed stream, a level-0 layout with one child
 * node per field, or level-1 comma-delimited rows. The version also decides which expression
 * upgrade passes run for older data. FSimpleDataIntf decides how delimited values map onto fields.
 * Nested-table fields are filled recursively into their own tables using the same version.
 */
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Xml;
using System;
using System.Collections.Generic;
using System.IO;
namespace Braletor.BRITETIX.Core
{
    public class BRITETIXTableXMLReader : IGSPTableXMLReader
    {
        /// <summary>
        /// The string form is passed to the schema reader. The numeric form drives every version
        /// comparison. The constructor sets both, and Read(IXMLNode) overwrites both.
        /// </summary>
        private string FDataVersion;
        private int FDataVerValue;
        /// <summary>
        /// Passed on to the schema reader and the binary stream reader. In delimited rows it also
        /// selects the field-index mapping over the one-value-per-field layout.
        /// </summary>
        private bool FSimpleDataIntf;

        public BRITETIXTableXMLReader(string ADataVersion = "2.3.11", bool ASimpleDataIntf = false)
        {
            FDataVersion = ADataVersion;
            FDataVerValue = BRITETIXHelper.EvaluateVersion(FDataVersion);
            FSimpleDataIntf = ASimpleDataIntf;
        }

        protected void DoReadTableRecords(IXMLNode AXMLNode, IGSPTable ATable)
        {
            IXMLNode LNode;
            bool LFlag;
            // Data older than 1.5.11 is always treated as compressed. Newer data is compressed
            // only when an a:CompressData child says so; a missing child means the records are
            // uncompressed.
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.5.11"))
            {
                LFlag = true;
            }
            else
            {
                if (AXMLNode.FindSingleChildByName("a:CompressData") == null)
                {
                    LFlag = false;
                }
                else
                {
                    LFlag = BRITETIXHelper.ReadBoolFromXML(AXMLNode, "a:CompressData", false);
                }
            }

            int LLevel;
            // The table's ID-value handler is detached for the whole load. The finally block puts
            // it back even if reading throws.
            BRITETIXQueryIDValueEvent LOldEvent = ATable.OnQueryIDValueEvent;
            ATable.OnQueryIDValueEvent = null;
            try
            {
                if (LFlag)
                {
                    // The compressed form is the text of o:Records. An empty value reads no
                    // records.
                    DoDecompressRecords(ATable, BRITETIXHelper.ReadStrFromXML(AXMLNode, "o:Records", ""));
                }
                else
                {
                    LNode = AXMLNode.FindSingleChildByName("c:Records");
                    if (LNode != null)
                    {
                        // A Format attribute takes precedence over a:Level, and having neither
                        // means level 0. Levels other than 0 and 1 read nothing.
                        if (LNode.HasAttribute("Format"))
                        {
                            LLevel = BRITETIXHelper.ReadIntFromXMLAttr(LNode, "Format", 0);
                        }
                        else if (LNode.HasAttribute("a:Level"))
                        {
                            LLevel = BRITETIXHelper.ReadIntFromXMLAttr(LNode, "a:Level", 0);
                        }
                        else
                        {
                            LLevel = 0;
                        }
                        if (LLevel == 0)
                        {
                            DoTrans0LevelRecords(LNode, ATable);
                        }
                        else if (LLevel == 1)
                        {
                            DoTrans1LevelRecords(LNode, ATable);
                        }

                    }
                }
            }
            finally
            {
                ATable.OnQueryIDValueEvent = LOldEvent;
            }
        }

        /// <summary>
        /// Uses whatever version the reader currently holds: the constructor's, or the one set by
        /// the last Read(IXMLNode).
        /// </summary>
        public void ReadTableRecords(IXMLNode AXMLNode, IGSPTable ATable)
        {
            DoReadTableRecords(AXMLNode, ATable);
        }

        /// <summary>
        /// Each child node holds one record as comma-delimited text. DoBuildReadFieldInfos fills
        /// the two lists, which are used only when FSimpleDataIntf is set. A property table fills
        /// its existing row 0 from every child, so the last child wins, and nothing is appended.
        /// Every other table gets a new record that is appended after it is filled. A single proxy
        /// is reused and pointed at each record in turn.
        /// </summary>
        private void DoTrans1LevelRecords(IXMLNode ARecordsNode, IGSPTable ATable)
        {
            List<int> LFieldIndexArray = new List<int>();
            List<TGSPFieldKind> LOriginFieldKindArray = new List<TGSPFieldKind>();
            BRITETIXModelStreamBuilder.DoBuildReadFieldInfos(ATable, FSimpleDataIntf, LFieldIndexArray, LOriginFieldKindArray);

            IGSPRecordProxy LRecordProxy = ATable.CreateRecordProxy();
            foreach (IXMLNode LNode in ARecordsNode.Childs)
            {
                IGSPRecord LRecord;
                if (ATable.TableKind != TGSPTableKind.tkPropTable)
                {
                    LRecord = ATable.NewRecord();
                }
                else
                {
                    LRecord = ATable[0];
                }
                LRecordProxy.Record = LRecord;
                DoTransStrToRecord(ATable, LRecordProxy, LNode.AsString, LFieldIndexArray, LOriginFieldKindArray);
                if (ATable.TableKind != TGSPTableKind.tkPropTable)
                {
                    ATable.Append(LRecord);
                }
            }
        }

        private void DoTransStrToRecord(IGSPTable ATable, IGSPRecordProxy ARecord, String ARecordData, List<int> AFieldIndexArray, List<TGSPFieldKind> AOriginFieldKindArray)
        {
            // An empty row leaves the record untouched, so a non-property table still appends a
            // record with default values.
            if (String.IsNullOrEmpty(ARecordData))
            {
                return;
            }
            TStringDynArray LDataArray = BRITETIXHelper.ExtractDelimitedStrings(ARecordData, ',');
            if (!FSimpleDataIntf)
            {
                // In full mode the number of values must equal the number of field schemas, and
                // the i-th value goes to the i-th field.
                if (LDataArray.Count != ATable.TableSchema.FieldSchemas.Count)
                {
                    BRITETIXException.BRITETIXErrorFmt(string.Format("表[{0}]记录数据和字段个数不匹配", ATable.Name), -1);
                }

                for (int i = 0; i < LDataArray.Count; i++)
                {
                    DoTransStrToField(ARecord[i], LDataArray[i]);
                }
            }
            else
            {
                // In simple mode the i-th value goes to the field at AFieldIndexArray[i]. It is
                // interpreted using the stored original kind rather than that field's current
                // kind.
                for (int i = 0; i < AFieldIndexArray.Count; i++)
                {
                    int LFieldIndex = AFieldIndexArray[i];
                    DoTransStrToField(ARecord[LFieldIndex], AOriginFieldKindArray[i], LDataArray[i]);
                }
            }
        }

        /// <summary>
        /// A "1:" prefix marks the data as null, and the rest is still parsed as the value. For
        /// example, "1:5" sets value 5 and reports null, while "5" sets value 5 and reports not
        /// null.
        /// </summary>
        private void DoTransStrToNullExprDataField(IGSPField AField, String AFieldData, out Boolean ADataIsNull)
        {
            if (!AFieldData.StartsWith("1:"))
            {
                DoTransStrToFieldVal(AField, AFieldData);
                ADataIsNull = false;
            }
            else
            {
                DoTransStrToFieldVal(AField, AFieldData.Substring(2));
                ADataIsNull = true;
            }
        }

        /// <summary>
        /// The text must split on `:` into exactly two parts: value, then the quoted expression.
        /// For example, "12:'A+B'" gives value "12" and the expression taken from the second part.
        /// </summary>
        private void DoTransStrToExprField(IGSPField AField, String AFieldData, out String AExpression)
        {
            TStringDynArray LDataArray = BRITETIXHelper.ExtractDelimitedStrings(AFieldData, ':');
            if (LDataArray.Count != 2)
            {
                BRITETIXException.BRITETIXErrorFmt(string.Format("表{0}表达式字段{1}存储内容非法", AField.Record.Table.Name, AField.FieldName), -1);
            }
            AExpression = GrandStrUtils.DequotedStr(LDataArray[1], '\'');
            DoTransStrToFieldVal(AField, LDataArray[0]);
        }

        /// <summary>
        /// DataIsNull is set only when the prefix is present; otherwise it is left as it was.
        /// </summary>
        private void DoTransStrToNullExprDataField(IGSPField AField, String AFieldData)
        {
            Boolean LDataIsNull;
            DoTransStrToNullExprDataField(AField, AFieldData, out LDataIsNull);
            if (LDataIsNull)
            {
                AField.DataIsNull = true;
            }
        }

        private void DoTransStrToExprField(IGSPField AField, String AFieldData)
        {
            string LExpression;
            DoTransStrToExprField(AField, AFieldData, out LExpression);
            AField.Expression = LExpression;
        }

        /// <summary>
        /// Empty text makes the field null. String and text values are dequoted, and blobs are
        /// converted with StringToBlob. A boolean is true only for exactly "1". Any other type is
        /// assigned through AsString.
        /// </summary>
        private void DoTransStrToFieldVal(IGSPField AField, String AFieldData)
        {
            if (String.IsNullOrEmpty(AFieldData))
            {
                AField.IsNull = true;
                return;
            }
            switch (AField.DataType)
            {
                case TGSPDataType.dtString:
                    AField.AsString = GrandStrUtils.DequotedStr(AFieldData, '\'');
                    break;
                case TGSPDataType.dtBlob:
                    AField.AsBlob = BRITETIXHelper.StringToBlob(AFieldData, true);
                    break;
                case TGSPDataType.dtText:
                    AField.AsString = GrandStrUtils.DequotedStr(AFieldData, '\'');
                    break;
                case TGSPDataType.dtBoolean:
                    AField.AsBoolean = AFieldData == "1";
                    break;
                default:
                    AField.AsString = AFieldData;
                    break;
            }
        }

        /// <summary>
        /// This is the simple-layout path. For a value whose original kind was fkNullExprData or
        /// fkExpr, the null flag or the expression is written into the next field (Index + 1) of
        /// the same record. So this layout relies on a companion field placed directly after the
        /// value field.
        /// </summary>
        private void DoTransStrToField(IGSPField AField, TGSPFieldKind AOriginFieldKind, String AFieldData)
        {
            if (AOriginFieldKind == TGSPFieldKind.fkNullExprData)
            {
                Boolean LDataIsNull;
                DoTransStrToNullExprDataField(AField, AFieldData, out LDataIsNull);
                AField.Record[AField.Index + 1].AsBoolean = LDataIsNull;
            }
            else if (AOriginFieldKind == TGSPFieldKind.fkExpr)
            {
                string LExpression;
                DoTransStrToExprField(AField, AFieldData, out LExpression);
                AField.Record[AField.Index + 1].AsString = LExpression;
            }
            else
            {
                if (String.IsNullOrEmpty(AFieldData))
                {
                    AField.IsNull = true;
                    return;
                }
                // A nested table value has its surrounding square brackets removed, then is
                // decoded and decompressed into that field's own table. Enum values must be
                // integer text, or Int32.Parse throws.
                if (AField.FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    DoDecompressRecords(AField.AsTable, BRITETIXHelper.ExcludeSquareBracketPair(AFieldData));
                }
                else if (AField.FieldKind == TGSPFieldKind.fkEnum)
                {
                    AField.AsInteger = Int32.Parse(AFieldData);
                }
                else
                {
                    DoTransStrToFieldVal(AField, AFieldData);
                }
            }
        }

        /// <summary>
        /// This is the full-layout path. It dispatches on the field's own kind, and stores the null
        /// flag and the expression on the field itself.
        /// </summary>
        private void DoTransStrToField(IGSPField AField, String AFieldData)
        {
            if (AField.FieldKind == TGSPFieldKind.fkNullExprData)
            {
                DoTransStrToNullExprDataField(AField, AFieldData);
            }
            else if (AField.FieldKind == TGSPFieldKind.fkExpr)
            {
                DoTransStrToExprField(AField, AFieldData);
            }
            else
            {
                if (String.IsNullOrEmpty(AFieldData))
                {
                    AField.IsNull = true;
                    return;
                }

                if (AField.FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    DoDecompressRecords(AField.AsTable, BRITETIXHelper.ExcludeSquareBracketPair(AFieldData));
                }
                else if (AField.FieldKind == TGSPFieldKind.fkEnum)
                {
                    AField.AsInteger = Int32.Parse(AFieldData);
                }
                else
                {
                    DoTransStrToFieldVal(AField, AFieldData);
                }
            }

        }

        /// <summary>
        /// Each child node is one record, and each field is read from a grandchild named after the
        /// field. A property table reuses row 0, while other tables append a new record per child.
        /// </summary>
        private void DoTrans0LevelRecords(IXMLNode ARecordsNode, IGSPTable ATable)
        {
            // IgnoreRefreshCalcField is turned off on the owning model before loading. Tables
            // without a model skip this step.
            if (ATable.Model != null)
            {
                (ATable.Model as IGSPModelModeSwitchOptimize).IgnoreRefreshCalcField = false;
            }
            IGSPRecordProxy LRecordProxy = ATable.CreateRecordProxy();
            foreach (IXMLNode LNode in ARecordsNode.Childs)
            {
                IGSPRecord LRecord;
                if (ATable.TableKind != TGSPTableKind.tkPropTable)
                {
                    LRecord = ATable.NewRecord();
                }
                else
                {
                    LRecord = ATable[0];
                }
                LRecordProxy.Record = LRecord;
                for (Int32 i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
                {
                    IGSPFieldSchema LSchema = ATable.TableSchema.FieldSchemas[i];
                    String LFieldName = LSchema.FieldName;
                    IXMLNode LFieldNode = LNode.FindSingleChildByName(LFieldName);
                    if (LFieldNode != null)
                    {
                        switch (LSchema.FieldKind)
                        {
                            // A nested table node goes back through DoReadTableRecords, so it
                            // carries its own compression and format markers.
                            case TGSPFieldKind.fkNestedTable:
                                DoReadTableRecords(LFieldNode, LRecordProxy[i].AsTable);
                                break;
                            case TGSPFieldKind.fkExpr:
                                LRecordProxy[i].Expression = LFieldNode.AsString;
                                break;
                            case TGSPFieldKind.fkEnum:
                                // Enum values were stored as text before 1.10.18 and as integers
                                // from that version on.
                                if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.10.18"))
                                {
                                    LRecordProxy[i].AsString = LFieldNode.AsString;
                                }
                                else
                                {
                                    LRecordProxy[i].AsInteger = LFieldNode.AsInteger;
                                }
                                break;
                            default:
                                if (LSchema.DataType == TGSPDataType.dtBlob)
                                {
                                    // Blob values were stored as text before 1.14.25 and as a
                                    // variant from that version on.
                                    if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.14.25"))
                                    {
                                        LRecordProxy[i].AsString = LFieldNode.AsString;
                                    }
                                    else
                                    {
                                        LRecordProxy[i].Value = LFieldNode.AsVariant;
                                    }
                                }
                                else
                                {
                                    LRecordProxy[i].AsString = LFieldNode.AsString;
                                }
                                break;
                        }
                    }
                    else
                    {
                        // A missing field node makes the field null, except for nested table
                        // fields, which keep their table as it is.
                        if (LRecordProxy[i].FieldKind != TGSPFieldKind.fkNestedTable)
                        {
                            LRecordProxy[i].IsNull = true;
                        }
                    }
                }
                

                if (ATable.TableKind != TGSPTableKind.tkPropTable)
                {
                    ATable.Append(LRecord);
                }
            }
        }

        /// <summary>
        /// The text is decoded from Base64 and then decompressed. The resulting bytes are read as a
        /// binary record stream using this reader's version and mode. Null or empty text reads
        /// nothing, and text that is not valid Base64 makes FromBase64String throw.
        /// </summary>
        private void DoDecompressRecords(IGSPTable ATable, String ARecords)
        {
            if (String.IsNullOrEmpty(ARecords))
            {
                return;
            }

            Byte[] LBuffer = Convert.FromBase64String(ARecords);
            LBuffer = GrandCompressUtils.DecompressBuffer(LBuffer);

            using (MemoryStreamEx LStream = new MemoryStreamEx(LBuffer))
            {
                using (StreamReaderWriter LReader = new StreamReaderWriter(LStream, true))
                {
                    BRITETIXModelStreamBuilder.ReadData(LReader, ATable, FDataVerValue, FSimpleDataIntf);
                }
            }
        }

        /// <summary>
        /// The schema is read from the o:TableSchema child when one exists. For data older than
        /// 1.1.7, calculated-field expressions and record custom macro expressions are rewritten
        /// with the table's FullName. For example, "[?A]" becomes "[?FullName.A]". This rewrite
        /// runs whether or not a schema node was found.
        /// </summary>
        public void ReadSchema(IXMLNode AXMLNode, IGSPTable ATable)
        {
            IXMLNode LNode = AXMLNode.FindSingleChildByName("o:TableSchema");
            if (LNode != null)
            {
                // 读取元数据
                BRITETIXTableSchemaXMLReader tableShemaReader = new BRITETIXTableSchemaXMLReader(FDataVersion, FSimpleDataIntf);
                tableShemaReader.Read(LNode, ATable.TableSchema);
            }
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.1.7"))
            {
                int i = 0;
                for (i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
                {
                    if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkCalc)
                    {
                        string LExpr = (ATable.TableSchema.FieldSchemas[i] as IGSPCalcFieldSchema).CalcExpr;
                        (ATable.TableSchema.FieldSchemas[i] as IGSPCalcFieldSchema).CalcExpr =  BRITETIXModelXMLBuilder.TransParamFieldName(LExpr, ATable.FullName);
                    }
                }

                for (i = 0; i < ATable.TableSchema.CustomMacroDefs.Count; i++)
                {
                    if (ATable.TableSchema.CustomMacroDefs[i].CustomMacroType == TGSPCustomMacroType.cmtRecordCustomMacro)
                    {
                        string LExpr = ATable.TableSchema.CustomMacroDefs[i].ValueExpr;
                        ATable.TableSchema.CustomMacroDefs[i].ValueExpr = BRITETIXModelXMLBuilder.TransParamFieldName(LExpr, ATable.FullName);
                    }
                }
            }

        }

        /// <summary>
        /// Records come from o:TableData. The upgrade passes below use cumulative version checks,
        /// so data older than 1.2.7 goes through all three in order: stat captions, then `in`
        /// brackets, then row-reference macros. Each pass covers this table's expression fields and
        /// the nested table held in each record's nested-table fields, one level deep.
        /// </summary>
        internal void ReadData(IXMLNode AXMLNode, IGSPTable ATable)
        {
            IXMLNode LNode = AXMLNode.FindSingleChildByName("o:TableData");
            if (LNode != null)
            {
                DoReadTableRecords(LNode, ATable);
            }
            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.2.7"))
            {
                TransExpression(ATable);

                for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
                {
                    if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        for (int j = 0; j < ATable.RecordCount; j++)
                        {
                            TransExpression(ATable[j][i].AsTable);
                        }
                    }
                }
            }

            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.3.8"))
            {
                TransExpression2(ATable);
                for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
                {
                    if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        for (int j = 0; j < ATable.RecordCount; j++)
                        {
                            TransExpression2(ATable[j][i].AsTable);
                        }
                    }
                }
            }

            if (FDataVerValue < BRITETIXHelper.EvaluateVersion("1.7.14"))
            {
                TransExpression3(ATable);
                for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
                {
                    if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkNestedTable)
                    {
                        for (int j = 0; j < ATable.RecordCount; j++)
                        {
                            TransExpression3(ATable[j][i].AsTable);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Each expression in every record of an expression field is passed through
        /// BRITETIXRowRefMacroTransfer using the table's GEP engine.
        /// </summary>
        private void TransExpression3(IGSPTable ATable)
        {
            for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
            {
                if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkExpr)
                {
                    for (int j = 0; j < ATable.RecordCount; j++)
                    {
                        ATable[j][i].Expression = BRITETIXRowRefMacroTransfer.Transfer(ATable.GEPEngine, ATable[j][i].Expression);
                    }
                }
            }
        }

        /// <summary>
        /// Each expression in every record of an expression field is passed through
        /// TransInFunction.
        /// </summary>
        private void TransExpression2(IGSPTable ATable)
        {
            for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
            {
                if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkExpr)
                {
                    for (int j = 0; j < ATable.RecordCount; j++)
                    {
                        ATable[j][i].Expression = BRITETIXModelXMLBuilder.TransInFunction(ATable[j][i].Expression);
                    }
                }
            }
        }

        /// <summary>
        /// Each expression in every record of an expression field is passed through
        /// TransStatTypeCaption.
        /// </summary>
        private void TransExpression(IGSPTable ATable)
        {
            for (int i = 0; i < ATable.TableSchema.FieldSchemas.Count; i++)
            {
                if (ATable.TableSchema.FieldSchemas[i].FieldKind == TGSPFieldKind.fkExpr)
                {
                    for (int j = 0; j < ATable.RecordCount; j++)
                    {
                        ATable[j][i].Expression = BRITETIXModelXMLBuilder.TransStatTypeCaption(ATable[j][i].Expression);
                    }
                }
            }
        }

        public void Read(IXMLNode AXMLNode, IGSPTable ATable)
        {
            // Only temporary tables may be loaded this way.
            if (ATable.TableKind != TGSPTableKind.tkTempTable)
            {
                BRITETIXException.BRITETIXError(BRITETIXModelXMLBuilder.SNeedTempTable, -1);
            }
            // The DataFormatVersion attribute takes precedence over an a:Version child. The value
            // found replaces the version given to the constructor.
            if (AXMLNode.HasAttribute("DataFormatVersion"))
            {
                FDataVersion = AXMLNode.Attributes["DataFormatVersion"].AsString;
            }
            else
            {
                FDataVersion = BRITETIXHelper.ReadStrFromXML(AXMLNode, "a:Version", "");
            }
            FDataVerValue = BRITETIXHelper.EvaluateVersion(FDataVersion);
            // The schema is read in design mode and the records in load mode. Only after both does
            // the table switch to runtime mode.
            ATable.Mode = TGSPMode.gmDesign;
            ReadSchema(AXMLNode, ATable);
            ATable.Mode = TGSPMode.gmLoad;
            ReadData(AXMLNode, ATable);
            ATable.Mode = TGSPMode.gmRuntime;
        }

        public void Read(String AXMLFile, IGSPTable ATable)
        {
            if (!File.Exists(AXMLFile))
            {
                // A missing file is reported with the file name before any attempt is made to load
                // it.
                BRITETIXException.BRITETIXErrorFmt(String.Format(BRITETIXModelXMLBuilder.SFileNotExist, AXMLFile), -1);
            }
            IXMLDocument LDoc = XMLUtils.Create();
            LDoc.LoadFromFile(AXMLFile);
            this.Read(LDoc, ATable);
        }

        /// <summary>
        /// A document whose root is not BRITETIXTempTable (compared ignoring case) is ignored without an
        /// error.
        /// </summary>
        public void Read(IXMLDocument AXMLDoc, IGSPTable ATable)
        {
            if (AXMLDoc.DocumentElement != null
                &&
                String.Compare(AXMLDoc.DocumentElement.Name, "BRITETIXTempTable", true) == 0)
            {
                // The root element itself is treated as the table node, so the version, schema and
                // data are read from its children and attributes.
                this.Read(AXMLDoc.DocumentElement, ATable);
            }
        }
    }
}
