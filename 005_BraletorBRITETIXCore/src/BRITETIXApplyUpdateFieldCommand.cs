/*
 * Replays one field change on one record: it finds the record and field, checks the live value
 * against the expected old value, then writes the new value from its stored bytes. The old value
 * is decoded into a field of a new record created from the same table, so the two can be compared
 * field to field. Each failure goes to the owning collection's DoExcept with a code: -103 for the
 * record lookup, -104 for a missing field or a mismatch, -105 for a failed comparison and -1 for a
 * failed write. The ExecuteState that results decides whether to throw or carry on. The stream
 * form is the record locator, the field name and two int-length-prefixed byte blocks, where length
 * 0 means null.
 */
using Braletor.Common.IO;
using System;
using System.IO;
namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// 更新字段命令
    /// </summary>
    public class BRITETIXApplyUpdateFieldCommand : BRITETIXApplyUpdateCommand
    {
        private BRITETIXRecordCommandInfo FRecordInfo;
        private string FFieldName = String.Empty;
        private byte[] FOldValue;
        private byte[] FNewValue;

        /// <summary>
        /// 记录命令的表数据
        /// </summary>
        public BRITETIXRecordCommandInfo RecordInfo
        {
            get
            {
                return FRecordInfo;
            }
        }

        /// <summary>
        /// 更新字段命令
        /// </summary>
        public string FieldName
        {
            get
            {
                return FFieldName;
            }
            set
            {
                // Names are trimmed when set, so " Name " is stored as "Name".
                FFieldName = value.Trim();
            }
        }

        /// <summary>
        /// 更新字段命令的原字段值
        /// </summary>
        public byte[] OldValue
        {
            get
            {
                return FOldValue;
            }
            set
            {
                FOldValue = value;
            }
        }

        /// <summary>
        /// 更新字段命令的新数据
        /// </summary>
        public byte[] NewValue
        {
            get
            {
                return FNewValue;
            }
            set
            {
                FNewValue = value;
            }
        }

        /// <summary>
        /// 返回命令的标识
        /// </summary>
        public override String Identity
        {
            get
            {
                // Identity gives database, table, record ID and field name in one bracket.
                String Result = String.Format("更新字段[{0}.{1}.{2}.{3}]", FRecordInfo.DatabaseName, FRecordInfo.TableName, FRecordInfo.RecordID, FFieldName);
                return Result;
            }
        }

        /// <summary>
        /// 比较两个字段的数据
        /// </summary>
        /// <param name="AField1">字段1</param>
        /// <param name="AField2">字段2</param>
        /// <returns>返回是否相同</returns>
        private string CompareFieldData(IGSPField AField1, IGSPField AField2)
        {
            // Returns an empty string on a match, otherwise a message built from the field name,
            // the live value and the expected value. Key, data and enum fields use Compare;
            // expression fields compare their Expression text ignoring case. Null-expression
            // fields count two nulls as equal and null against non-null as a mismatch. Any other
            // kind is never compared.
            String Result = "";
            switch (AField1.FieldKind)
            {
                case TGSPFieldKind.fkPrimaryKey:
                case TGSPFieldKind.fkForeignKey:
                case TGSPFieldKind.fkNormalData:
                case TGSPFieldKind.fkEnum:
                    //主键、外键、普通数据字段、枚举字段
                    if (AField1.Compare(AField2) != 0)
                    {
                        Result = String.Format(SInvalidFieldOldVal, AField1.FieldName, AField1.AsString, AField2.AsString);
                    }
                    break;
                case TGSPFieldKind.fkExpr:
                    //表达式字段
                    if (String.Compare(AField1.Expression, AField2.Expression, true) != 0)
                    {
                        Result = String.Format(SInvalidFieldOldVal, AField1.FieldName, AField1.Expression, AField2.Expression);
                    }
                    break;
                case TGSPFieldKind.fkNullExprData:
                    //NULL为表达式的普通数据
                    if (AField1.DataIsNull && !AField2.DataIsNull)
                    {
                        Result = String.Format(SInvalidFieldOldVal, AField1.FieldName, "DataIsNull", AField2.AsString);
                    }
                    else if (!AField1.DataIsNull && AField2.DataIsNull)
                    {
                        Result = String.Format(SInvalidFieldOldVal, AField1.FieldName, AField1.AsString, "DataIsNull");
                    }
                    else if (!AField1.DataIsNull && !AField2.DataIsNull && AField1.Compare(AField2) != 0)
                    {
                        Result = String.Format(SInvalidFieldOldVal, AField1.FieldName, AField1.AsString, AField2.AsString);
                    }
                    break;
            }
            return Result;
        }

        /// <summary>
        /// 构建
        /// </summary>
        public BRITETIXApplyUpdateFieldCommand(BRITETIXApplyUpdateCommands AOwner)
            : base(AOwner)
        {
            FRecordInfo = new BRITETIXRecordCommandInfo();
        }

        /// <summary>
        /// 返回执行命令的类型
        /// </summary>
        /// <returns>返回更新字段命令</returns>
        public override BRITETIXApplyUpdateCommandType ActionType()
        {
            BRITETIXApplyUpdateCommandType Result = BRITETIXApplyUpdateCommandType.auctUpdateField;
            return Result;
        }

        /// <summary>
        /// 执行更新字段命令
        /// </summary>
        /// <param name="AModel">待执行的模型</param>
        public override void Execute(IGSPModel AModel)
        {
            IGSPRecord vRecord = null;
            IGSPField vField, vOldField;
            String vErrMsg = null;
            try
            {
                // If the failure is ignored, the command is skipped.
                vRecord = FRecordInfo.GetRecord(AModel);
            }
            catch (Exception E)
            {
                FOwner.DoExcept(this, AModel, E, -103);
                if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(E.Message, -103, E);
                }
                return;
            }
            // The live field is the one that gets written. If the name is missing and the error is
            // ignored, the command is skipped.
            vField = vRecord.FindField(FFieldName);
            if (vField == null)
            {
                FOwner.DoExcept(this, AModel, new BRITETIXException(String.Format(SInvalidFieldName, FFieldName)), -104);
                if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(String.Format(SInvalidFieldName, FFieldName), -104);
                }
                return;
            }
            try
            {
                // vRecord now holds a new record from the table; the live field was already
                // captured in vField.
                vRecord = FRecordInfo.GetTable(AModel).NewRecord();
                vOldField = vRecord.FindField(FFieldName);
                // With no stored old value, the new record's field is compared as it was created.
                if (FOldValue != null)
                {
                    using (StreamReaderWriter vSR = new StreamReaderWriter(new MemoryStreamEx(FOldValue), true))
                    {
                        BRITETIXModelStreamBuilder.Read(vSR, vOldField, true, -1, false);
                    }
                }
                vErrMsg = CompareFieldData(vField, vOldField);
            }
            catch (Exception E)
            {
                // No state check follows here, so execution goes on to the write; the state
                // DoExcept sets is what the collection reports for this command.
                FOwner.DoExcept(this, AModel, E, -105);
            }
            if (!String.IsNullOrEmpty(vErrMsg))
            {
                // A mismatch between the live value and the expected old value is reported; unless
                // the handler stops execution, the new value is still written.
                FOwner.DoExcept(this, AModel, new BRITETIXException(vErrMsg), -104);
                if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    throw new BRITETIXException(vErrMsg, -104);
                }
            }

            vOldField = null;
            vRecord = null;
            try
            {
                // A null new value leaves the live field unchanged.
                if (FNewValue != null)
                {
                    using (StreamReaderWriter vSR = new StreamReaderWriter(new MemoryStreamEx(FNewValue), true))
                    {
                        BRITETIXModelStreamBuilder.Read(vSR, vField, true, -1, false);
                    }
                }
            }
            catch (Exception E)
            {
                FOwner.DoExcept(this, AModel, E);
                if (ExecuteState == GSPAUCExecuteState.gaesExcept)
                {
                    // Write failures use -1, which is above -100, so with a handler the default is
                    // to stop.
                    throw new BRITETIXException(E.Message, -1, E);
                }
            }
        }

        /// <summary>
        /// 从流中加载
        /// </summary>
        /// <param name="AStream">输入流</param>
        public override void LoadFromStream(Stream AStream)
        {
            // Reads in the order SaveToStream writes; a length of 0 becomes null, so an empty
            // array and null load the same.
            FRecordInfo.LoadFromStream(AStream);
            BRITETIXHelper.ReadStrFromStream(AStream, ref FFieldName);
            int vFieldLen = BRITETIXHelper.ReadIntFromStream(AStream);
            if (vFieldLen > 0)
            {
                using (MemoryStreamEx vStream = new MemoryStreamEx())
                {
                    BRITETIXHelper.CopyFrom(vStream, (AStream), vFieldLen);
                    FOldValue = vStream.ToArray();
                }
            }
            else
            {
                FOldValue = null;
            }
            vFieldLen = BRITETIXHelper.ReadIntFromStream(AStream);
            if (vFieldLen > 0)
            {
                using (MemoryStreamEx vStream = new MemoryStreamEx())
                {
                    BRITETIXHelper.CopyFrom(vStream, (AStream), vFieldLen);
                    FNewValue = vStream.ToArray();
                }
            }
            else
            {
                FNewValue = null;
            }
        }

        /// <summary>
        /// 保存到流中
        /// </summary>
        /// <param name="AStream">输出流</param>
        public override void SaveToStream(Stream AStream)
        {
            FRecordInfo.SaveToStream(AStream);
            BRITETIXHelper.WriteStrToStream(AStream, FFieldName);
            // The length is written as an int, followed by the raw bytes when it is above zero.
            Int64 vFieldLen = FOldValue == null ? 0 : FOldValue.Length;
            BRITETIXHelper.WriteIntToStream(AStream, (int)vFieldLen);
            if (vFieldLen > 0)
            {
                using (MemoryStreamEx vMemoryStream = new MemoryStreamEx(FOldValue))
                {
                    BRITETIXHelper.CopyFrom(AStream, vMemoryStream, 0);
                }
            }
            vFieldLen = FNewValue == null ? 0 : FNewValue.Length;
            BRITETIXHelper.WriteIntToStream(AStream, (int)vFieldLen);
            if (vFieldLen > 0)
            {
                using (MemoryStreamEx vMemoryStream = new MemoryStreamEx(FNewValue))
                {
                    BRITETIXHelper.CopyFrom(AStream, vMemoryStream, 0);
                }
            }
        }
    }
}
