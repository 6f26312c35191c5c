/*
 * Gives field access to whichever record is attached, backed by one prebuilt spare field object
 * per schema field. The constructor creates the spares from the table schema, with none for
 * nested-table fields. GetProxyFields returns the record's own field when it has one, and
 * otherwise points the spare at that record. The Record setter accepts only records of the proxy's
 * table. FFieldsLocker holds one flag per field.
 */
namespace Braletor.BRITETIX.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// 记录代理
    /// </summary>
    public class TGSPRecordProxy : IGSPRecordProxy
    {
        /// <summary>
        /// 表
        /// </summary>
        private TGSPTable FTable;
        /// <summary>
        /// 记录
        /// </summary>
        private TGSPRecord FRecord;
        /// <summary>
        /// 字段数量
        /// </summary>
        private byte FFieldCount;
        /// <summary>
        /// 字段集合
        /// </summary>
        private  List<TGSPField> FFields = new List<TGSPField>();
        /// <summary>
        /// 指定字段是否锁定
        /// </summary>
        internal List<bool> FFieldsLocker = new List<bool>();

        public byte FieldCount
        {
            get
            {
                return this.FFieldCount;
            }
        }

        /// <summary>
        /// 访问代理记录，见ProtoType.RecordProxy.Record
        /// </summary>
        public TGSPRecord Record
        {
            get
            {
                return this.FRecord;
            }
            set
            {
                // Null is allowed and detaches the proxy. A record from another table raises an
                // error.
                if (value != null && value.Table != FTable)
                {
                    BRITETIXException.BRITETIXError("指定记录代理记录表不对应", BRITETIXStrings.CECRecordProxyTableNotMatch);
                }
                if (this.FRecord != null)
                {
                    this.FRecord = null;
                }
                this.FRecord = value;
            }
        }
        /// <summary>
        /// 访问代理字段，见ProtoType.RecordProxy.Field
        /// </summary>
        public TGSPField this[int AIndex]
        {
            get
            {
                // Uses the attached record, so reading a field before Record is set raises the
                // null-record error.
                return this.GetProxyFields(this.FRecord, AIndex);
            }
        }
        
        /// <summary>
        /// 构造函数
        /// ATable表
        /// </summary>
        public TGSPRecordProxy(TGSPTable ATable)
        {
            BRITETIXDebug.Assert(ATable != null, "");
            this.FTable = ATable;
            this.FFieldCount = (byte)ATable.TableSchema.FieldSchemas.Count;
            for (int i = 0; i < this.FFieldCount; i++)
            {
                TGSPFieldSchema fieldSchema;
                TGSPField field = null;
                fieldSchema = ATable.TableSchema.FieldSchemas[i];
                // Nested-table fields get no spare, but the list still keeps a null slot so
                // indexes line up with the schema.
                if (fieldSchema.FieldKind == TGSPFieldKind.fkNestedTable)
                {
                    field = null;
                }
                else
                {
                    // The spare is created with no owner record and given its schema now, so only
                    // the owner needs setting at access time.
                    field = UnityContainer.GetTGSPField(fieldSchema.FieldKind, (TGSPRecord)null, 0);
                    field.SetFieldSchema(fieldSchema);
                }
                this.FFields.Add(field);
                // One lock flag per field, all starting false.
                this.FFieldsLocker.Add(false);
            }
        }



        public TGSPField GetProxyFields(TGSPRecord ARecord, int AFieldIndex)
        {
            if (ARecord == null)
            {
                BRITETIXException.BRITETIXError("记录接口不能为空", BRITETIXStrings.CECRecordIsNil);
            }
            if (AFieldIndex < 0 || AFieldIndex >= this.FFieldCount)
            {
                BRITETIXException.BRITETIXError("下标访问越界", BRITETIXStrings.CECIndexOutOfBounds);
            }
            // The record's own field object is preferred. Otherwise the shared spare is handed out
            // with its Owner switched to this record, so a spare obtained earlier for another
            // record now points at this one.
            TGSPField field = ARecord.FieldList[AFieldIndex].Field;
            if (field == null)
            {
                field = this.FFields[AFieldIndex];
                field.Owner = ARecord;
            }
            return field;
        }


        IGSPRecord IGSPRecordProxy.Record
        {
            get
            {
                return Record;
            }
            set
            {
                // The cast requires the value to be a TGSPRecord. Null passes through to the
                // setter and detaches the proxy.
                Record = (TGSPRecord)value;
            }
        }

        IGSPField IGSPRecordProxy.this[int AIndex]
        {
            get { return this[AIndex]; }
        }
        public IGSPField GetFields(int AIndex)
        {
            return this.GetProxyFields(this.FRecord, AIndex);
        }
    }
}
