/*
 * Builds an ordered list of apply commands from a command log or a stream, saves that list back to
 * a stream, and runs it against a model in runtime mode. LoadFromCommandLog walks the log through
 * DoBuildCommand, which recurses into groups and turns each field update, insert, delete, move and
 * sort into an apply command. When AForward is false the direction is reversed: undoing an insert
 * builds a delete, undoing a delete builds an insert, and old and new values or IDs swap. Tables
 * and fields whose schema disables apply-update are left out. During Execute each command reports
 * its errors back through DoExcept, whose Except event decides per error whether the run stops or
 * goes on, and CommandDoneExecute follows every command.
 */
using Braletor.Common.IO;
using Braletor.BRITETIX.Graph;
using System;
using System.Collections.Generic;
using System.IO;

namespace Braletor.BRITETIX.Core
{
    /// <summary>
    /// Apply命令集合类，目前只是Apply命令的临时集合类，只实现了加载和执行
    /// </summary>
    public class BRITETIXApplyUpdateCommands : IGSPApplyUpdateCommands
    {
        /// <summary>
        /// Read from the stream header by LoadFromStream; SaveToStream writes its own value rather
        /// than this field.
        /// </summary>
        private int FVersion;
        private List<BRITETIXApplyUpdateCommand> FList;
        /// <summary>
        /// Nesting depth of BeginApplyUpdateCommand and EndApplyUpdateCommand calls;
        /// InApplyUpdateCommand reports true while it is above zero, so the two calls must be
        /// paired.
        /// </summary>
        private int FApplyUpdateCommandCount;

        public int Count
        {
            get
            {
                int Result = FList.Count;
                return Result;
            }
        }

        public BRITETIXApplyUpdateCommand this[int AIndex]
        {
            get
            {
                return FList[AIndex];
            }
        }

        /// <summary>
        /// 完成一条命令执行后回发的事件
        /// </summary>
        public event EventHandler<BRITETIXExecuteEventArgs> CommandDoneExecute;
        /// <summary>
        /// 执行命令出现异常时回发的事件
        /// </summary>
        public event EventHandler<GSPAUCEventArgs> Except;

        /// <summary>
        /// 构建
        /// </summary>
        public BRITETIXApplyUpdateCommands()
        {
            FList = new List<BRITETIXApplyUpdateCommand>();
        }

        /// <summary>
        /// 执行命令中出现异常
        /// </summary>
        /// <param name="sender">当前执行的命令</param>
        private void OnExcept(object sender, GSPAUCEventArgs e)
        {
            if (Except != null)
            {
                Except(sender, e);
            }
        }

        /// <summary>
        /// 一条命令执行完后发射的事件
        /// </summary>
        /// <param name="sender">当前执行的命令</param>
        /// <param name="e">事件参数</param>
        private void OnCommandDoneExecute(object sender, BRITETIXExecuteEventArgs e)
        {
            if (CommandDoneExecute != null)
            {
                CommandDoneExecute(sender, e);
            }
        }

        /// <summary>
        /// 处理命令执行中出现的错误
        /// </summary>
        /// <param name="Sender">出现错误的当前命令</param>
        /// <param name="AModel">当前执行命令的Model</param>
        /// <param name="AExcept">出现的错误</param>
        /// <param name="AErrorCode">错误代码</param>
        internal void DoExcept(BRITETIXApplyUpdateCommand Sender, IGSPModel AModel, Exception AExcept, int AErrorCode = -1)
        {
            // An explicit AErrorCode other than -1 wins over the exception's own code; a
            // non-BRITETIXException with no explicit code is reported as -1.
            string vMsg = AExcept.Message;
            int code = 0;
            if (AErrorCode != -1)
            {
                code = AErrorCode;
            }
            else
            {
                if (AExcept is BRITETIXException)
                {
                    code = (AExcept as BRITETIXException).ErrorCode;
                }
                else
                {
                    code = -1;
                }
            }
            // With no Except subscriber, every error marks the command gaesExcept whatever its
            // code, so each caller that checks the state rethrows.
            if (Except != null)
            {
                GSPAUCExceptResult vResult;
                // Codes above -100 (including -1) default to stopping execution; codes of -100 and
                // below, such as -103, -104 and -105, default to being ignored. A handler may
                // change vArgs.Result, and the state below follows the handler's choice.
                if (code > -100)
                {
                    vResult = GSPAUCExceptResult.gaerExcept;
                }
                else
                {
                    vResult = GSPAUCExceptResult.gaerIgnore;
                }
                GSPAUCEventArgs vArgs = new GSPAUCEventArgs();
                {
                    vArgs.ErrorMessage = vMsg;
                    vArgs.ErrorCode = code;
                    vArgs.Result = vResult;
                };
                OnExcept(Sender, vArgs);
                if (vArgs.Result == GSPAUCExceptResult.gaerExcept)
                {
                    // The command's state is what the caller checks right after this returns to
                    // choose between throwing and carrying on.
                    Sender.ExecuteState = GSPAUCExecuteState.gaesExcept;
                }
                else
                {
                    Sender.ExecuteState = GSPAUCExecuteState.gaesIgnore;
                }
            }
            else
            {
                Sender.ExecuteState = GSPAUCExecuteState.gaesExcept;
            }
        }

        /// <summary>
        /// 向集合中添加命令
        /// </summary>
        /// <param name="ACommand">待添加的命令</param>
        public void Add(BRITETIXApplyUpdateCommand ACommand)
        {
            FList.Add(ACommand);
        }

        /// <summary>
        /// 开始执行命令
        /// </summary>
        public void BeginApplyUpdateCommand()
        {
            // Nothing here runs commands; it only raises the depth that InApplyUpdateCommand
            // reads.
            FApplyUpdateCommandCount = FApplyUpdateCommandCount + 1;
        }

        /// <summary>
        /// 构建更新字段命令
        /// </summary>
        /// <param name="AModel">待执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        /// <param name="AForward">是否为正向执行命令</param>
        public void DoBuildCommand_BuildUpdateFieldCommand(IGSPModel AModel, IGSPCommand ACommand, bool AForward)
        {
            // The apply command is created first but added only at the end, so each early return
            // drops it.
            BRITETIXApplyUpdateFieldCommand vApply = new BRITETIXApplyUpdateFieldCommand(this);
            IGSPTableSchema vTableSchema;
            IGSPFieldSchema vFieldSchema;
            string vFieldName;
            IGSPExtPropDef vExtPropDef;
            IGSPUpdateFieldCommand vCommand = (IGSPUpdateFieldCommand)ACommand;
           
            vApply.RecordInfo.DatabaseName = vCommand.RecordCommandInfo.DatabaseName;
            vApply.RecordInfo.TableName = vCommand.RecordCommandInfo.TableName;
            vFieldName = vCommand.FieldName;
            vTableSchema = vApply.RecordInfo.GetTableSchema(AModel);
            vFieldSchema = vTableSchema.FieldSchemas.Find(vFieldName);
            if (vFieldSchema == null)
            {
                // An unknown field name throws out of the build instead of going through DoExcept,
                // which stops the whole LoadFromCommandLog walk.
                throw new BRITETIXException(string.Format("字段名[{0}]非法", vFieldName));
            }
            else
            { 
                //表结构或者字段设计为不启用数据更新后不对该字段进行更新
                if (!vFieldSchema.ApplyUpdateEnabled || !vFieldSchema.TableSchema.ApplyUpdateEnabled)
                    return;
                // A field that carries the _OriginFieldName extended property is stored under that
                // property's value, and Execute later looks the field up by that name.
                vExtPropDef = vFieldSchema.ExtPropDefs.Find("_OriginFieldName");
                if (vExtPropDef == null)
                {
                    vApply.FieldName = vFieldName;
                }
                else
                {
                    vApply.FieldName = vExtPropDef.Value;
                }
                vApply.RecordInfo.RecordID = vCommand.RecordCommandInfo.RecordID;
                // Forward keeps old and new as logged; backward swaps them, so a field changed
                // from A to B replays with B as the expected old value and A as the value to
                // write.
                if (AForward)
                {
                    if (vCommand.OldValue != null)
                    {
                        // The bytes are copied into fresh arrays, so the apply command holds its
                        // own buffers.
                        vApply.OldValue = new byte[vCommand.OldValue.Length];
                        Buffer.BlockCopy(vCommand.OldValue, 0, vApply.OldValue, 0, vCommand.OldValue.Length);
                    }
                    else
                    {
                        vApply.OldValue = null;
                    }
                    if (vCommand.NewValue != null)
                    {
                        vApply.NewValue = new byte[vCommand.NewValue.Length];
                        Buffer.BlockCopy(vCommand.NewValue, 0, vApply.NewValue, 0, vCommand.NewValue.Length);
                    }
                    else
                    {
                        vApply.NewValue = null;
                    }
                }
                else
                {
                    if (vCommand.NewValue != null)
                    {
                        vApply.OldValue = new byte[vCommand.NewValue.Length];
                        Buffer.BlockCopy(vCommand.NewValue, 0, vApply.OldValue, 0, vCommand.NewValue.Length);
                    }
                    else
                    {
                        vApply.OldValue = null;
                    }
                    if (vCommand.OldValue != null)
                    {
                        vApply.NewValue = new byte[vCommand.OldValue.Length];
                        Buffer.BlockCopy(vCommand.OldValue, 0, vApply.NewValue, 0, vCommand.OldValue.Length);
                    }
                    else
                    {
                        vApply.NewValue = null;
                    }
                }
                Add(vApply);
            }
        }

        /// <summary>
        /// 构建字符串字段值的长度
        /// </summary>
        /// <param name="AStream">包含字段值得流</param>
        /// <returns>字段值长度</returns>
        public int DoBuildCommand_GetStrFieldValueLen(Stream AStream)
        {
            int vResult;
            int vLen = 0;
            vLen = BRITETIXHelper.ReadWordFromStream(AStream);
            // The string value is stored as a two-byte length followed by that many bytes, so the
            // total is 2 + length; a length of 10 gives 12.
            vResult = 2 + vLen;
            // Rewinding leaves the stream at the length prefix, so the caller can copy prefix and
            // data together.
            AStream.Position = AStream.Position - 2;
            return vResult;
        }

        /// <summary>
        /// 构建文本字段值的长度
        /// </summary>
        /// <param name="AStream">包含字段值得流</param>
        /// <returns>字段值长度</returns>
        public int DoBuildCommand_GetTextFieldValueLen(Stream AStream)
        {
            int vResult = 0;
            BRITETIXHelper.ReadIntFromStream(AStream, ref vResult);
            // Text and blob values carry a four-byte length prefix; a 100-byte value gives 104,
            // and the position is restored afterwards.
            vResult += 4;
            AStream.Position = AStream.Position - 4;
            return vResult;
        }

        /// <summary>
        /// 构建子表字段值的长度
        /// </summary>
        /// <param name="AStream">包含字段值的流</param>
        /// <returns>字段值长度</returns>
        public int DoBuildCommand_GetNestedTableFieldValueLen(Stream AStream)
        {
            int vResult = 0;
            BRITETIXHelper.ReadIntFromStream(AStream, ref vResult);
            // Nested table values use the same four-byte length prefix as text, so the result is
            // the stored length plus 4.
            vResult += 4;
            AStream.Position = AStream.Position - 4;
            return vResult;
        }

        /// <summary>
        /// 根据批量操作命令信息构建批量操作对象
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ARecordInfo">命令信息</param>
        /// <param name="ANextRecordID">下一个记录ID</param>
        /// <param name="ARecordMemento">记录数据</param>
        /// <returns>新建的批量操作命令</returns>
        public BRITETIXApplyInsertRecordInfo DoBuildCommand_CreateApplyInsertRecordInfo(IGSPModel AModel, IGSPRecordCommandInfo ARecordInfo, int ANextRecordID, Stream ARecordMemento)
        {
            // Each field in the memento starts with a state byte, in schema order; the loop works
            // out each field's full length, state byte included, and copies the enabled fields
            // into the new info's memento. Their names are collected alongside. Null is returned
            // when the table disables apply-update.
            BRITETIXApplyInsertRecordInfo vResult;
            IGSPTableSchema vTableSchema;
            IGSPFieldSchema vFieldSchema;
            int i, vLen;
            byte vFieldState = 0;
            vResult = new BRITETIXApplyInsertRecordInfo();
            vResult.RecordInfo.DatabaseName = ARecordInfo.DatabaseName;
            vResult.RecordInfo.TableName = ARecordInfo.TableName;
            vResult.RecordInfo.RecordID = ANextRecordID;
            vTableSchema = vResult.RecordInfo.GetTableSchema(AModel);
            if (!vTableSchema.ApplyUpdateEnabled)
                return null;
            // Parsing starts from the first byte; the memento has to hold the fields in the same
            // order as FieldSchemas.
            ARecordMemento.Position = 0;
            for (i = 0; i < vTableSchema.FieldSchemas.Count; i++)
            {
                vFieldSchema = vTableSchema.FieldSchemas[i];
                // Reading the state byte moves the position past it; every length below counts
                // that byte, which is why the position steps back by one before copying.
                BRITETIXHelper.ReadByteFromStream(ARecordMemento, ref vFieldState);
                // Bit 0 of the state byte marks a null field, stored as the state byte alone.
                if ((vFieldState & 1) != 0)
                {
                    //字段的值为NULL
                    vLen = 1;
                }
                else
                {
                    switch (vFieldSchema.DataType)
                    {
                        case TGSPDataType.dtString:
                            // A string is the state byte, a two-byte length and the characters, so
                            // a 10-byte string gives 1 + 2 + 10 = 13.
                            vLen = 1 + DoBuildCommand_GetStrFieldValueLen(ARecordMemento);
                            break;
                        case TGSPDataType.dtBoolean:
                        case TGSPDataType.dtShortInt:
                        case TGSPDataType.dtByte:
                            // Fixed-width types are the state byte plus a 1, 2, 4 or 8 byte
                            // payload, so a LongInt takes 1 + 4 = 5 bytes.
                            vLen = 2;
                            break;
                        case TGSPDataType.dtLongInt:
                            vLen = 5;
                            break;
                        case TGSPDataType.dtSmallInt:
                        case TGSPDataType.dtWord:
                            vLen = 3;
                            break;
                        case TGSPDataType.dtDouble:
                        case TGSPDataType.dtDecimal:
                        case TGSPDataType.dtDateTime:
                        case TGSPDataType.dtInt64:
                            vLen = 9;
                            break;
                        case TGSPDataType.dtText:
                        case TGSPDataType.dtBlob:
                            vLen = 1 + DoBuildCommand_GetTextFieldValueLen(ARecordMemento);
                            break;
                        case TGSPDataType.dtTable:
                            vLen = 1 + DoBuildCommand_GetNestedTableFieldValueLen(ARecordMemento);
                            break;
                        default:
                            // Types not listed are treated as having no payload beyond the state
                            // byte.
                            vLen = 1;
                            break;
                    }
                }
                //如果是表达式则要多算一个表达式的长度
                if (vFieldSchema.FieldKind == TGSPFieldKind.fkExpr)
                {
                    // Expression fields store an int-prefixed text after the value; the position
                    // moves just past the value (vLen - 1, since the state byte has already been
                    // read), peeks that length and returns. A 13-byte string with a 20-byte
                    // expression gives 13 + 24 = 37.
                    Int64 vSavePos = ARecordMemento.Position;
                    ARecordMemento.Position = ARecordMemento.Position + vLen - 1;
                    vLen = vLen + DoBuildCommand_GetTextFieldValueLen(ARecordMemento);
                    ARecordMemento.Position = vSavePos;
                }
                //字段回指
                ARecordMemento.Position = ARecordMemento.Position - 1;
                //该字段不用于更新记录
                if (!vFieldSchema.ApplyUpdateEnabled)
                {
                    // Disabled fields are skipped by their full length so the next state byte
                    // lines up.
                    ARecordMemento.Position = ARecordMemento.Position + vLen;
                    continue;
                }
                //拷贝数据
                BRITETIXHelper.CopyFrom(vResult.RecordMemento, ARecordMemento, vLen);
                string vFieldName;
                IGSPExtPropDef vExtPropDef;
                vExtPropDef = vFieldSchema.ExtPropDefs.Find("_OriginFieldName");
                if (vExtPropDef == null)
                {
                    vFieldName = vFieldSchema.FieldName;
                }
                else
                {
                    vFieldName = vExtPropDef.Value;
                }
                // The first name is stored alone and later ones are joined with ';', giving for
                // example A;B;C.
                if (vResult.FieldNames == "")
                {
                    vResult.FieldNames = vFieldName;
                }
                else
                {
                    vResult.FieldNames = vResult.FieldNames + ';' + vFieldName;
                }
            }
            return vResult;
        }

        /// <summary>
        /// 构建插入记录命令
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        public void DoBuildCommand_BuildInsertRecordCommand(IGSPModel AModel, IGSPCommand ACommand)
        {
            // Used forward for inserts and backward to undo deletes; each record's memento is
            // converted into an insert info, and records whose table disables apply-update come
            // back null and are skipped.
            BRITETIXApplyAppendRecordsCommand vApplyAppendRecords;
            BRITETIXApplyInsertRecordInfo vInfo;
            int i;
            if (ACommand.CommandKind == BRITETIXCommandType.cmdInsertRecord)
            {
                IGSPInsertRecordCommand vInsertRecordCommand;
                vInsertRecordCommand = (IGSPInsertRecordCommand)ACommand;
                vApplyAppendRecords = new BRITETIXApplyAppendRecordsCommand(this);
                for (i = 0; i < vInsertRecordCommand.Count; i++)
                {
                    using (MemoryStreamEx vStream = new MemoryStreamEx())
                    {
                        // A null memento leaves the stream empty before conversion.
                        if (vInsertRecordCommand[i].RecordMemento != null)
                        {
                            vStream.Write(vInsertRecordCommand[i].RecordMemento, 0, vInsertRecordCommand[i].RecordMemento.Length);
                        }
                        // The record ID of the new info is taken from NextRecordID, not from the
                        // logged record ID.
                        vInfo = DoBuildCommand_CreateApplyInsertRecordInfo(AModel, vInsertRecordCommand[i].RecordCommandInfo, vInsertRecordCommand[i].NextRecordID, vStream);
                    }
                    if (vInfo != null)
                    {
                        vApplyAppendRecords.Add(vInfo);
                    }
                }
                // The append command is added only if at least one record survived the filtering.
                if (vApplyAppendRecords.CommandInfoCount > 0)
                {
                    Add(vApplyAppendRecords);
                }
            }
            else if (ACommand.CommandKind == BRITETIXCommandType.cmdDeleteRecord)
            {
                IGSPDeleteRecordCommand vDeleteRecordCommand;
                vDeleteRecordCommand = (IGSPDeleteRecordCommand)ACommand;
                vApplyAppendRecords = new BRITETIXApplyAppendRecordsCommand(this);
                // Undoing a delete walks the records from last to first, so the re-inserts happen
                // in the reverse of the logged order.
                for (i = vDeleteRecordCommand.Count - 1; i >= 0; i--)
                {
                    using (MemoryStreamEx vStream = new MemoryStreamEx())
                    {
                        if (vDeleteRecordCommand[i].RecordMemento != null)
                        {
                            vStream.Write(vDeleteRecordCommand[i].RecordMemento, 0, vDeleteRecordCommand[i].RecordMemento.Length);
                        }
                        vInfo = DoBuildCommand_CreateApplyInsertRecordInfo(AModel, vDeleteRecordCommand[i].RecordCommandInfo, vDeleteRecordCommand[i].NextRecordID, vStream);
                    }
                    if (vInfo != null)
                    {
                        vApplyAppendRecords.Add(vInfo);
                    }
                }
                if (vApplyAppendRecords.CommandInfoCount > 0)
                {
                    Add(vApplyAppendRecords);
                }
            }
        }

        /// <summary>
        /// 构建删除记录命令
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        public void DoBuildCommand_BuildDeleteRecordCommand(IGSPModel AModel, IGSPCommand ACommand)
        {
            // Used forward for deletes and backward to undo inserts; only locators are copied, and
            // each record looks up its own table schema, so records of a disabled table are
            // dropped one by one.
            BRITETIXApplyDeleteRecordCommand vApply = new BRITETIXApplyDeleteRecordCommand(this);
            BRITETIXRecordCommandInfo vInfo;
            IGSPTableSchema vTableSchema;
            int i;
            if (ACommand.CommandKind == BRITETIXCommandType.cmdDeleteRecord)
            {
                IGSPDeleteRecordCommand vCommand = (IGSPDeleteRecordCommand)ACommand;
                for (i = 0; i < vCommand.Count; i++)
                {
                    vInfo = new BRITETIXRecordCommandInfo();
                    vInfo.DatabaseName = vCommand[i].RecordCommandInfo.DatabaseName;
                    vInfo.TableName = vCommand[i].RecordCommandInfo.TableName;
                    vInfo.RecordID = vCommand[i].RecordCommandInfo.RecordID;
                    vTableSchema = vInfo.GetTableSchema(AModel);
                    if (vTableSchema.ApplyUpdateEnabled)
                    {
                        vApply.Add(vInfo);
                    }
                }
            }
            else if (ACommand.CommandKind == BRITETIXCommandType.cmdInsertRecord)
            {
                IGSPInsertRecordCommand vCommand = (IGSPInsertRecordCommand)ACommand;
                for (i = 0; i < vCommand.Count; i++)
                {
                    vInfo = new BRITETIXRecordCommandInfo();
                    vInfo.DatabaseName = vCommand[i].RecordCommandInfo.DatabaseName;
                    vInfo.TableName = vCommand[i].RecordCommandInfo.TableName;
                    vInfo.RecordID = vCommand[i].RecordCommandInfo.RecordID;
                    vTableSchema = vInfo.GetTableSchema(AModel);
                    if (vTableSchema.ApplyUpdateEnabled)
                    {
                        vApply.Add(vInfo);
                    }
                }
            }
            // Nothing is added when every record was filtered out, or when the command is of
            // neither kind.
            if (vApply.RecordInfoCount > 0)
            {
                Add(vApply);
            }
        }

        /// <summary>
        /// 构建移动记录命令
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        /// <param name="AForward">是否为正向执行命令</param>
        public void DoBuildCommand_BuildMoveRecordCommand(IGSPModel AModel, IGSPCommand ACommand, bool AForward)
        {
            BRITETIXApplyMoveRecordCommand vApply = new BRITETIXApplyMoveRecordCommand(this);
            IGSPMoveRecordCommand vCommand = (IGSPMoveRecordCommand)ACommand;
            IGSPTableSchema vTableSchema;
            vApply.RecordInfo.DatabaseName = vCommand.RecordCommandInfo.DatabaseName;
            vApply.RecordInfo.TableName = vCommand.RecordCommandInfo.TableName;
            vTableSchema = vApply.RecordInfo.GetTableSchema(AModel);
            // A disabled table yields no command at all.
            if (!vTableSchema.ApplyUpdateEnabled)
                return;
            if (AForward)
            {
                vApply.RecordInfo.RecordID = vCommand.RecordCommandInfo.RecordID;
                vApply.FromRecordID = vCommand.FromRecordID;
            }
            else
            {
                vApply.RecordInfo.RecordID = vCommand.FromRecordID;
                vApply.FromRecordID = vCommand.RecordCommandInfo.RecordID;
            }
            Add(vApply);
        }

        /// <summary>
        /// 构建表排序命令
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        /// <param name="AForward">是否为正向执行命令</param>
        public void DoBuildCommand_BuildTableSortCommand(IGSPModel AModel, IGSPCommand ACommand, bool AForward)
        {
            // This locator serves only to find the table schema before the sort command is built.
            BRITETIXRecordCommandInfo vRecordInfo = new BRITETIXRecordCommandInfo();
            {
                vRecordInfo.DatabaseName = ((IGSPTableSortCommand)ACommand).DatabaseName;
                vRecordInfo.TableName = ((IGSPTableSortCommand)ACommand).TableName;
            };
            IGSPTableSchema vTableSchema = vRecordInfo.GetTableSchema(AModel);
            if (!vTableSchema.ApplyUpdateEnabled)
            {
                return;
            }
            BRITETIXApplyTableSortCommand vApply = new BRITETIXApplyTableSortCommand(this);
            {
                IGSPTableSortCommand vS = (IGSPTableSortCommand)ACommand;
                vApply.DatabaseName = vS.DatabaseName;
                vApply.TableName = vS.TableName;
                // The new order, or the old one when going backwards, is copied into the list, so
                // later changes to the log do not affect it.
                vApply.IDList = new BRITETIXIntegerList();
                vApply.IDList.AddRange(AForward ? vS.NewIDs : vS.OldIDs);
            };
            Add(vApply);
        }

        /// <summary>
        /// 生成执行的命令数据
        /// </summary>
        /// <param name="AModel">命令执行的模型</param>
        /// <param name="ACommand">需要执行的命令</param>
        /// <param name="AForward">是否为正向执行命令</param>
        private void DoBuildCommand(IGSPModel AModel, IGSPCommand ACommand, bool AForward)
        {
            // Group members are built in order with the same direction; kinds not listed build
            // nothing.
            switch (ACommand.CommandKind)
            {
                case BRITETIXCommandType.cmdCommandGroup:
                    IGSPCommandGroup vGroup = (IGSPCommandGroup)ACommand;
                    for (int i = 0; i < vGroup.Count; i++)
                    {
                        DoBuildCommand(AModel, vGroup.GetCommands(i), AForward);
                    }
                    break;
                case BRITETIXCommandType.cmdUpdateField:
                    DoBuildCommand_BuildUpdateFieldCommand(AModel, ACommand, AForward);
                    break;
                case BRITETIXCommandType.cmdInsertRecord:
                    // An insert replayed forward appends the records; undone, it deletes them
                    // again.
                    if (AForward)
                    {
                        DoBuildCommand_BuildInsertRecordCommand(AModel, ACommand);
                    }
                    else
                    {
                        DoBuildCommand_BuildDeleteRecordCommand(AModel, ACommand);
                    }
                    break;
                case BRITETIXCommandType.cmdDeleteRecord:
                    if (AForward)
                    {
                        DoBuildCommand_BuildDeleteRecordCommand(AModel, ACommand);
                    }
                    else
                    {
                        DoBuildCommand_BuildInsertRecordCommand(AModel, ACommand);
                    }
                    break;
                case BRITETIXCommandType.cmdMoveRecord:
                    DoBuildCommand_BuildMoveRecordCommand(AModel, ACommand, AForward);
                    break;
                case BRITETIXCommandType.cmdTableSort:
                    // Going backwards restores the ID order from before the sort.
                    DoBuildCommand_BuildTableSortCommand(AModel, ACommand, AForward);
                    break;
            }
        }

        /// <summary>
        /// 清空集合
        /// </summary>
        public void Clear()
        {
            FList.Clear();
        }

        /// <summary>
        /// 执行一条命令结束
        /// </summary>
        public void EndApplyUpdateCommand()
        {
            FApplyUpdateCommandCount = FApplyUpdateCommandCount - 1;
        }

        /// <summary>
        /// 从IGSPCommandLog来加载内容
        /// </summary>
        /// <param name="ACommandLog">IGSPCommandLog对象</param>
        public void LoadFromCommandLog(IGSPCommandLog ACommandLog)
        {
            // Clearing first means the list holds only commands built from this log.
            Clear();
            ACommandLog.VisitCommand(new BRITETIXCommandVisitor(DoBuildCommand));
        }

        /// <summary>
        /// 从流中加载内容
        /// </summary>
        /// <param name="AStream">输入服</param>
        public void LoadFromStream(Stream AStream)
        {
            BRITETIXApplyUpdateCommand vApply;
            byte vCommandType = 0;
            int i;
            int vCount = 0;
            // Loading replaces the list; the stream begins with a version int and a command count.
            FList.Clear();
            BRITETIXHelper.ReadIntFromStream(AStream, ref FVersion);
            BRITETIXHelper.ReadIntFromStream(AStream, ref vCount);
            for (i = 0; i < vCount; i++)
            {
                BRITETIXHelper.ReadByteFromStream(AStream, ref vCommandType);
                // The type byte picks the class to load into; auctInsertRecord and
                // auctAppendRecords both load as append commands.
                switch ((BRITETIXApplyUpdateCommandType)vCommandType)
                {
                    case BRITETIXApplyUpdateCommandType.auctUpdateField:
                        vApply = new BRITETIXApplyUpdateFieldCommand(this);
                        break;
                    case BRITETIXApplyUpdateCommandType.auctInsertRecord:
                        vApply = new BRITETIXApplyAppendRecordsCommand(this);
                        break;
                    case BRITETIXApplyUpdateCommandType.auctDeleteRecord:
                        vApply = new BRITETIXApplyDeleteRecordCommand(this);
                        break;
                    case BRITETIXApplyUpdateCommandType.auctMoveRecord:
                        vApply = new BRITETIXApplyMoveRecordCommand(this);
                        break;
                    case BRITETIXApplyUpdateCommandType.auctAppendRecords:
                        vApply = new BRITETIXApplyAppendRecordsCommand(this);
                        break;
                    case BRITETIXApplyUpdateCommandType.auctTableSort:
                        vApply = new BRITETIXApplyTableSortCommand(this);
                        break;
                    default:
                        vApply = null;
                        break;
                }
                vApply.LoadFromStream(AStream);
                FList.Add(vApply);
            }
        }

        /// <summary>
        /// 保存到流中
        /// </summary>
        /// <param name="AStream">输出流</param>
        public void SaveToStream(Stream AStream)
        {
            // The layout is a version int, the command count, then for each command its ActionType
            // byte and its payload, the same order LoadFromStream reads.
            BRITETIXHelper.WriteIntToStream(AStream, BRITETIXHelper.EvaluateVersion("2.3.11"));
            BRITETIXHelper.WriteIntToStream(AStream, Count);//保存命令个数
            for (int i = 0; i < Count; i++)
            {
                BRITETIXHelper.WriteByteToStream(AStream, (byte)this[i].ActionType());//保存命令类型
                this[i].SaveToStream(AStream);//保存命令数据
            }
        }

        /// <summary>
        /// 是否处于执行命令期
        /// </summary>
        /// <returns>如果为真代表正在执行命令</returns>
        public bool InApplyUpdateCommand()
        {
            // True while begin calls outnumber end calls.
            bool Result = FApplyUpdateCommandCount > 0;
            return Result;
        }

        /// <summary>
        /// 获取命令的下标
        /// </summary>
        /// <param name="AItem">命令</param>
        /// <returns>命令所在的下标</returns>
        public int IndexOf(BRITETIXApplyUpdateCommand AItem)
        {
            int Result = FList.IndexOf(AItem);
            return Result;
        }

        /// <summary>
        /// 在模型中执行命令
        /// </summary>
        /// <param name="AModel">待执行的模型</param>
        public void Execute(IGSPModel AModel)
        {
            // Running outside runtime mode throws at once with error code 46, before any state is
            // touched.
            if (AModel.Mode != TGSPMode.gmRuntime)
            {
                throw new BRITETIXException("当前操作只能在运行期执行", 46);
            }
            int i;
            bool vInIgnoreFieldConstraint = false;
            // The whole run sits inside one model update with field constraints ignored, so a
            // failure can cancel all of it.
            AModel.BeginUpdate();
            try
            {
                AModel.BeginIgnoreFieldConstraint();
                for (i = 0; i < Count; i++)
                {
                    // Every state is reset first so a state left over from an earlier run is not
                    // mistaken for this one.
                    this[i].ExecuteState = GSPAUCExecuteState.gaesNone;
                }
                for (i = 0; i < Count; i++)
                {
                    try
                    {
                        this[i].Execute(AModel);
                        // A command that ends without DoExcept setting its state is marked
                        // completed; an ignored error leaves it at gaesIgnore.
                        if (this[i].ExecuteState == GSPAUCExecuteState.gaesNone)
                        {
                            this[i].ExecuteState = GSPAUCExecuteState.gaesCompleted;
                        }
                    }
                    finally
                    {
                        // The event is raised in finally, so it also reports the state of a
                        // command that throws, before the exception leaves the loop.
                        if (CommandDoneExecute != null)
                        {
                            OnCommandDoneExecute(this[i], new BRITETIXExecuteEventArgs() { Index = i, State = this[i].ExecuteState });
                        }
                    }
                }
                AModel.EndIgnoreFieldConstraint();
                // The flag is set only after EndIgnoreFieldConstraint has run, so the catch can
                // tell whether constraint ignoring is still open.
                vInIgnoreFieldConstraint = true;
                AModel.EndUpdate();
            }
            catch (Exception E)
            {
                if (vInIgnoreFieldConstraint)
                {
                    // When constraint ignoring has already ended, it is begun again so that
                    // CancelIgnoreFieldConstraint below has a matching begin.
                    AModel.BeginIgnoreFieldConstraint();
                }
                AModel.CancelUpdate();
                AModel.CancelIgnoreFieldConstraint();
                throw E;
            }
        }
    }
}
