/*
 * Writes a table, its schema and optionally its rows into XML, either into an existing node or,
 * for temp tables, as a standalone file. DoWrite holds the shared path: pick or create the table
 * node, write the full schema or just a name reference, then write the rows through
 * DoWriteRecords. Rows are stored either as one compressed, Base64-encoded blob or as one
 * comma-joined text line per record, with each field turned into text by DoTransFieldToStr.
 * Nested-table fields reuse the compression path for their contents.
 */
using System;
using Braletor.Common;
using Braletor.Common.IO;
using Braletor.Common.Xml;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.Core
{
    public class BRITETIXTableXMLWriter : IGSPTableXMLWriter
    {
        /// <summary>
        /// Writes the table's data to an in-memory stream with BRITETIXModelStreamBuilder,
        /// compresses the bytes and returns them as Base64 text so they fit in an XML text node. It
        /// is used for whole-table compressed records and for each nested-table field value.
        /// </summary>
        private string DoCompressRecords(IGSPTable ATable)
        {
            // 先写内存流
            using (StreamReaderWriter tmpInStream = new StreamReaderWriter(new MemoryStreamEx(), true))
            {
                tmpInStream.Flush();
                BRITETIXModelStreamBuilder.WriteData(tmpInStream, ATable, true);
                tmpInStream.Position = 0;

                // 再 压缩与编码
                byte[] tmpBuffer = GrandCompressUtils.CompressBuffer(((MemoryStreamEx)tmpInStream.BaseStream).ToArray(), GrandCompressUtils.TZCompressionLevel.zcDefault);
                return Convert.ToBase64String(tmpBuffer);
            }
        }

        /// <summary>
        /// A null value gives an empty string. Text and string values are single-quoted through
        /// QuotedStr, blobs go through BlobToString, booleans become 1 or 0, and all other types
        /// use AsString.
        /// </summary>
        private string DoTransFieldValToStr(IGSPField AField)
        {
            string result = string.Empty;
            if (AField.IsNull)
                result = string.Empty;
            else if (AField.DataType == TGSPDataType.dtText || (AField.DataType == TGSPDataType.dtString))
                result = GrandStrUtils.QuotedStr(AField.AsString, '\'');
            else if (AField.DataType == TGSPDataType.dtBlob)
                result = BRITETIXHelper.BlobToString(AField.AsBlob, true);
            else if (AField.DataType == TGSPDataType.dtBoolean)
                result = (AField.AsBoolean) ? "1" : "0";
            else
                result = AField.AsString;
            return result;
        }

        /// <summary>
        /// The expression kinds are tested before the null/invalid check, so they produce text even
        /// when the field is null; every other kind yields an empty string when null or invalid. An
        /// fkExpr field writes its value text, a colon, then its expression quoted by QuotedStr;
        /// for example, value 5 gives 5: followed by the quoted expression.
        /// </summary>
        private string DoTransFieldToStr(IGSPField AField)
        {
            string result = null;
            if (AField.FieldKind == TGSPFieldKind.fkNullExprData)
            {
                // A null-expression field whose data is null is prefixed with "1:" ahead of its
                // value text; when data is present, only the value text is written.
                if (!AField.DataIsNull)
                    result = DoTransFieldValToStr(AField);
                else
                    result = string.Format("{0}:{1}", 1, DoTransFieldValToStr(AField));
            }
            else if (AField.FieldKind == TGSPFieldKind.fkExpr)
                result = string.Format("{0}:{1}", DoTransFieldValToStr(AField), GrandStrUtils.QuotedStr(AField.Expression, '\''));
            else if (AField.IsInvalid || AField.IsNull)
            {
                result = string.Empty;
            }
            else if (AField.FieldKind == TGSPFieldKind.fkNestedTable)
            {
                // Nested tables are compressed and wrapped in brackets, which marks the value as
                // embedded table data rather than a scalar.
                result = string.Format("[{0}]", DoCompressRecords(AField.AsTable));
            }
            else if (AField.FieldKind == TGSPFieldKind.fkEnum)
            {
                // Enum fields store their integer value, not a name.
                result = AField.AsInteger.ToString();
            }
            else
                result = DoTransFieldValToStr(AField);
            return result;
        }

        /// <summary>
        /// Joins the field texts with commas in schema order, and a null field leaves an empty
        /// slot. For example, an integer 7, a null and an integer 3 give 7,,3.
        /// </summary>
        private string DoTransRecordToStr(IGSPTable ATable, IGSPRecordProxy ARecord)
        {
            string result = DoTransFieldToStr(ARecord[0]);
            for (int I = 1; I < ATable.TableSchema.FieldSchemas.Count; I++)
                result = result + ',' + DoTransFieldToStr(ARecord[I]);
            return result;
        }

        private void DoWriteRecords(IXMLNode AXMLNode, IGSPTable ATable, bool ACompressData)
        {
            // CompressData is written before the empty check, so even a table with no records
            // carries the flag.
            XmlConfigWriter.WriteChild(AXMLNode, "a:CompressData", ACompressData, false);

            if (ATable.RecordCount == 0)
            {
                return;
            }

            if (ACompressData)
            {
                // Compressed mode writes one o:Records element holding the Base64 blob, with no
                // per-record children.
                XmlConfigWriter.WriteChild(AXMLNode, "o:Records", DoCompressRecords(ATable), null);
                return;
            }

            IXMLNode tmpRecordsNode = AXMLNode.AddChild("c:Records");
            // Uncompressed records are marked with a Format attribute of 1 on the container.
            XmlConfigWriter.WriteAttribute<int>(tmpRecordsNode, "Format", 1, 0);

            // One proxy is reused and repointed at each row, instead of one being created per
            // record.
            IGSPRecordProxy tmpRecordProxy = ATable.CreateRecordProxy();
            for (int I = 0; I < ATable.RecordCount; I++)
            {
                IXMLNode tmpRecord = tmpRecordsNode.AddChild("o:Record");
                tmpRecordProxy.Record = ATable[I];
                tmpRecord.AsString = DoTransRecordToStr(ATable, tmpRecordProxy);
            }
        }

        /// <summary>
        /// A temp table is written into the given node, with the data version and namespace
        /// prefixes; any other table is added as a child o:Table.
        /// </summary>
        internal void DoWrite(IXMLNode AXMLNode, IGSPTable ATable, bool ACompressData, bool AWriteSchema, bool AWriteData)
        {
            IXMLNode tmpTableNode;
            if (ATable.TableKind == TGSPTableKind.tkTempTable)
            {
                tmpTableNode = AXMLNode;
                tmpTableNode.AddAttribute("DataFormatVersion").AsString = ATable.Version;

                tmpTableNode.AddAttribute("xmlns:a").AsString = "attribute";
                tmpTableNode.AddAttribute("xmlns:c").AsString = "collection";
                tmpTableNode.AddAttribute("xmlns:o").AsString = "object";
            }
            else
                tmpTableNode = AXMLNode.AddChild("o:Table");
            // TableKind is recorded on whichever node was chosen: the given node itself for temp
            // tables, or the new o:Table element otherwise.
            tmpTableNode.Attributes["TableKind"].AsInteger = (int)ATable.TableKind;

            if (AWriteSchema)
            {
                BRITETIXTableSchemaXMLWriter tmpSchemaWriter = new BRITETIXTableSchemaXMLWriter();
                tmpSchemaWriter.Write(tmpTableNode.AddChild("o:TableSchema"), ATable.TableSchema);
            }
            else
            {
                // Without the full schema, only NameSpace and Name are written, which identify the
                // schema by reference.
                IXMLNode tmpSchemaNode = tmpTableNode.AddChild("o:TableSchema");
                XmlConfigWriter.WriteChild(tmpSchemaNode, "a:NameSpace", ATable.TableSchema.NameSpace, null);
                XmlConfigWriter.WriteChild(tmpSchemaNode, "a:Name", ATable.TableSchema.Name, null);
            }

            if (AWriteData)
            {
                DoWriteRecords(tmpTableNode.AddChild("o:TableData"), ATable, ACompressData);
            }
        }

        public void Write(IXMLNode AXMLNode, IGSPTable ATable, bool ACompressData)
        {
            DoWrite(AXMLNode, ATable, ACompressData, true, true);
        }

        /// <summary>
        /// Only temp tables may be saved to a file; other kinds raise a BRITETIX error before any file
        /// is written.
        /// </summary>
        public void Write(string AXMLFile, IGSPTable ATable, bool ACompressData = false, bool AEncryptData = true)
        {
            if (ATable.TableKind != TGSPTableKind.tkTempTable)
                BRITETIXException.BRITETIXError("只有临时表才能使用当前操作", -1);

            IXMLDocument tmpDoc = XMLUtils.Create(true, true);
            Write(tmpDoc, ATable, ACompressData);
            tmpDoc.SaveToFile(AXMLFile);
            // Encryption is applied to the file through the file system only after it has been
            // saved, and it is on by default unless the caller passes false.
            if (AEncryptData)
                System.IO.File.Encrypt(AXMLFile);
        }

        public void Write(IXMLDocument AXMLDoc, IGSPTable ATable, bool ACompressData)
        {
            // A document without a root gets a BRITETIXTempTable element created as its root.
            IXMLNode tmpNode = AXMLDoc.DocumentElement;
            if (tmpNode == null)
                tmpNode = AXMLDoc.CreateElement("BRITETIXTempTable");
            // 增加属性定义
            tmpNode.AddAttribute("xmlns:a").AsString = "attribute";
            tmpNode.AddAttribute("xmlns:c").AsString = "collection";
            tmpNode.AddAttribute("xmlns:o").AsString = "object";

            Write(tmpNode, ATable, ACompressData);
        }

        /// <summary>
        /// Writes only the record data into the caller's node, with no o:Table wrapper, schema or
        /// TableKind.
        /// </summary>
        public void WriteRecords(IXMLNode AXMLNode, IGSPTable ATable, bool ACompressData)
        {
            DoWriteRecords(AXMLNode, ATable, ACompressData);
        }
    }
}
