/*
 * Keeps a persistent undo/redo history for a model in a stream. The stream holds a 12-byte header
 * (save point, current position, invalid length, each a 32-bit integer via BitConverter) followed
 * by command packets that can be read forward or backward. LogCommand appends a serialized command
 * at Position. Undo and Redo move Position one packet back or forward, run the command on the
 * model and rewrite the position field; the prompt methods walk the same way without running
 * anything. Commands undone past the save point and then superseded stay as an invalid region just
 * before it: Undo and Redo jump over it, RedoFromSavePoint and VisitCommand replay it, and
 * MakeSavePoint removes it.
 */
namespace Braletor.BRITETIX.Core
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using Braletor.Common.IO;

    public abstract class BRITETIXCommandLog : IGSPCommandLog, IDisposable
    {
        #region 变量
        /// <summary>
        /// Offset recorded by MakeSavePoint; IsDirty compares Position against it.
        /// </summary>
        private int _savePoint;
        /// <summary>
        /// Stream offset separating applied commands (before it) from commands that can still be
        /// redone (after it).
        /// </summary>
        private int _position;
        /// <summary>
        /// Byte length of the invalid region [SavePoint - InvalidLength, SavePoint), holding
        /// commands undone past the save point before a new command was logged; 0 when there is
        /// none.
        /// </summary>
        private int _invalidLength;
        #endregion

        #region 常量
        public const int SAVEPOINT_BYTES = 4;
        public const int POSITION_BYTES = 4;
        public const int INVALIDLENGTH_BYTES = 4;
        /// <summary>
        /// Commands start at this offset (12), so a stream of exactly this length holds no
        /// commands.
        /// </summary>
        public const int HEADER_LENGTH = SAVEPOINT_BYTES + POSITION_BYTES + INVALIDLENGTH_BYTES;
        #endregion.

        #region 事件
        /// <summary>
        /// Backing delegate for AfterExecute, raised by ExecuteCommand after each command it runs.
        /// </summary>
        private ExecuteCommandEventHandler _afterExecute;
        public event ExecuteCommandEventHandler AfterExecute
        {
            add
            {
                ExecuteCommandEventHandler oldValue;
                ExecuteCommandEventHandler newValue;
                // Lock-free update: the combined delegate is built from a snapshot and installed
                // only if no other thread replaced the field meanwhile; otherwise the loop retries
                // with the newer value.
                do
                {
                    oldValue = _afterExecute;
                    newValue = (ExecuteCommandEventHandler)Delegate.Combine(oldValue, value);
                }
                while (ReferenceEquals(System.Threading.Interlocked.CompareExchange<ExecuteCommandEventHandler>
                (ref _afterExecute, newValue, oldValue), oldValue) == false);
            }
            remove
            {
                ExecuteCommandEventHandler oldValue;
                ExecuteCommandEventHandler newValue;
                // Same compare-and-swap retry as add, removing the handler instead.
                do
                {
                    oldValue = _afterExecute;
                    newValue = (ExecuteCommandEventHandler)Delegate.Remove(oldValue, value);
                }
                while (ReferenceEquals(System.Threading.Interlocked.CompareExchange<ExecuteCommandEventHandler>
                (ref _afterExecute, newValue, oldValue), oldValue) == false);
            }
        }
        #endregion

        #region 属性
        public IGSPModel Model { get; private set; }
        protected Stream BaseStream { get; private set; }
        public int SavePoint
        {
            get
            {
                return _savePoint;
            }
        }

        /// <summary>
        /// Setting only moves backward: commands are undone one at a time until Position is at or
        /// below the value or nothing more can be undone, so it can stop below the value; a larger
        /// value changes nothing.
        /// </summary>
        public int Position
        {
            get
            {
                return _position;
            }
            set
            {
                while ((_position > value) && (Undo() != BRITETIXCommandType.cmdNone))
                {
                }
            }
        }

        /// <summary>
        /// undo/redo之后，SavePoint之前需要无效的字节数，默认值: 0
        /// </summary>
        public int InvalidLength
        {
            get
            {
                return _invalidLength;
            }
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// A non-empty stream is expected to start with a header, and its three fields are read
        /// back; an empty stream gets a fresh header from Clear.
        /// </summary>
        public BRITETIXCommandLog(IGSPModel model, Stream stream)
        {
            Model = model;
            BaseStream = stream;
            if (BaseStream.Length > 0)
            {
                ReadSavePoint();
                ReadInvalidLength();
                ReadPosition();
            }
            else
            {
                //清空，必须新文件
                Clear();
            }
        }

        /// <summary>
        /// Calls Dispose; OnDispose checks and nulls BaseStream, so a stream already released is
        /// not touched again.
        /// </summary>
        ~BRITETIXCommandLog()
        {
            Dispose();
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Each header accessor seeks to its own fixed offset (0, 4 or 8), so they can be called in
        /// any order.
        /// </summary>
        private void ReadSavePoint()
        {
            BaseStream.Seek(0, SeekOrigin.Begin);
            byte[] buf = new byte[SAVEPOINT_BYTES];
            BaseStream.Read(buf, 0, buf.Length);
            _savePoint = BitConverter.ToInt32(buf, 0);
        }

        private void WriteSavePoint()
        {
            BaseStream.Seek(0, SeekOrigin.Begin);
            byte[] buf = BitConverter.GetBytes(SavePoint);
            BaseStream.Write(buf, 0, buf.Length);
        }

        private void ReadPosition()
        {
            BaseStream.Seek(SAVEPOINT_BYTES, SeekOrigin.Begin);
            byte[] buf = new byte[POSITION_BYTES];
            BaseStream.Read(buf, 0, buf.Length);
            _position = BitConverter.ToInt32(buf, 0);
        }

        private void WritePosition()
        {
            BaseStream.Seek(SAVEPOINT_BYTES, SeekOrigin.Begin);
            byte[] buf = BitConverter.GetBytes(Position);
            BaseStream.Write(buf, 0, buf.Length);
        }

        private void ReadInvalidLength()
        {
            BaseStream.Seek(SAVEPOINT_BYTES + POSITION_BYTES, SeekOrigin.Begin);
            byte[] buf = new byte[INVALIDLENGTH_BYTES];
            BaseStream.Read(buf, 0, buf.Length);
            _invalidLength = BitConverter.ToInt32(buf, 0);
        }

        private void WriteInvalidLength()
        {
            BaseStream.Seek(SAVEPOINT_BYTES + POSITION_BYTES, SeekOrigin.Begin);
            byte[] buf = BitConverter.GetBytes(InvalidLength);
            BaseStream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Only undo and redo modes run the command; any other mode returns without raising
        /// AfterExecute.
        /// </summary>
        private void ExecuteCommand(IGSPCommand cmd, TGSPDoCommandMode mode)
        {
            switch (mode)
            {
                case TGSPDoCommandMode.dcmUndo: cmd.Undo(); break;
                case TGSPDoCommandMode.dcmRedo: cmd.Redo(); break;
                default: return;
            }
            if (_afterExecute != null)
            {
                _afterExecute(this, new ExecuteCommandEventArgs(cmd, mode));
            }
        }

        /// <summary>
        /// 从数据流中读取下一条命令
        /// </summary>
        /// <param name="reverse">读取方向：正序或者倒序</param>
        private IGSPCommand ReadCommand(bool reverse)
        {
            // Reads the packet next to Position in the chosen direction and moves _position by its
            // total length, so a backward read ends at the packet's start and a forward read at
            // its end; the header field is not rewritten here.
            BaseStream.Seek(Position, SeekOrigin.Begin);
            CommandPacket packet = CommandPacket.ReadFrom(BaseStream, reverse);
            if (reverse)
            {
                _position -= packet.TotalLength;
            }
            else
            {
                _position += packet.TotalLength;
            }
            // The model maps the packet ID to a command object; when it returns null, the packet
            // is still consumed and null is returned.
            IGSPCommand cmd = Model.CreateCommand(packet.ID);
            if (cmd != null)
            {
                using (MemoryStreamEx stream = new MemoryStreamEx())
                {
                    // The packet is re-serialized into memory so the command can load from a plain
                    // stream; offset 2 skips the ID written first.
                    packet.Save(stream, true);
                    stream.Flush();
                    stream.Position = 2; //跳过ID(2bytes)
                    cmd.LoadFromStream(stream);
                }
            }
            return cmd;
        }

        /// <summary>
        /// 将命令定义写入数据流, 不判断stream剩余大小
        /// </summary>
        private void LogCommandInternal(IGSPCommand cmd)
        {
            bool logInvalidLengthChanged = false;
            // At or past the save point, any redoable commands after Position are discarded by
            // truncating the stream there.
            if (Position >= SavePoint)
            {
                //清掉无效命令区的历史记录
                BaseStream.Seek(Position, SeekOrigin.Begin);
                if (BaseStream.Length > Position)
                {
                    BaseStream.SetLength(Position);
                }
            }
            else
            {
                // Before the save point, the undone commands between Position and SavePoint become
                // the invalid region, everything after SavePoint is cut, and the new command goes
                // at SavePoint. Example: header 12, A at 12–32, B at 32–52, SavePoint 52; after
                // two undos Position is 12, so InvalidLength becomes 40, Position 52, and the new
                // packet starts at 52.
                _invalidLength = SavePoint - Position;
                _position = SavePoint;
                logInvalidLengthChanged = true;
                BaseStream.Seek(SavePoint, SeekOrigin.Begin);
                if (BaseStream.Length > SavePoint)
                {
                    BaseStream.SetLength(SavePoint);
                }
            }
            using (MemoryStreamEx stream = new MemoryStreamEx())
            {
                cmd.SaveToStream(stream);
                stream.Flush();
                // The command's bytes are wrapped in a packet and written where the seek above
                // left the stream, which is the new Position.
                CommandPacket packet = new CommandPacket(stream.ToArray());
                packet.Save(BaseStream);
                _position += packet.TotalLength;
                // Header fields are written only after the packet, so a failed packet write leaves
                // them unchanged in the stream.
                WritePosition();
            }
            if (logInvalidLengthChanged)
            {
                WriteInvalidLength();
            }            
        }

        /// <summary>
        /// Replaces destStream's whole content with srcStream's: both start at 0 and dest is sized
        /// to the source length first. srcStream's position is restored even on failure;
        /// destStream's is left after the copied data.
        /// </summary>
        private void CopyStream(Stream srcStream, Stream destStream)
        {
            long tempPosition = srcStream.Position;
            srcStream.Position = 0;
            destStream.Position = 0;
            destStream.SetLength(srcStream.Length);
            try
            {
                byte[] buffer = new byte[512];
                int count = 0;
                do
                {
                    count = srcStream.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                    {
                        destStream.Write(buffer, 0, count);
                    }
                } while (count != 0);
            }
            finally
            {
                srcStream.Position = tempPosition;
            }
        }
        #endregion

        #region 公共属性
        public bool IsDirty
        {
            get
            {
                // Dirty whenever Position differs from SavePoint.
                return !(Position == SavePoint);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return (HEADER_LENGTH == BaseStream.Length);
            }
        }

        /// <summary>
        /// Mirrors Undo's jump: at the save point with an invalid region, undo continues from
        /// SavePoint - InvalidLength, so something is left only if that offset is above the header.
        /// Example: SavePoint 52 and InvalidLength 40 give 12, so nothing can be undone.
        /// </summary>
        public bool CanUndo
        {
            get
            {
                //只要没到头部大家总还是能撤销点什么吧...
                if (Position > SavePoint)
                {
                    return true;
                }
                else if (Position == SavePoint)
                {
                    return Position - InvalidLength > HEADER_LENGTH;
                }
                else
                {
                    return Position > HEADER_LENGTH;
                }
            }
        }

        /// <summary>
        /// Below the save point, a redo from the region's start jumps to SavePoint, so adding
        /// InvalidLength tests whether a packet exists past the region.
        /// </summary>
        public bool CanRedo
        {
            get
            {
                //只要没到尾巴大家还是能重做点什么的...
                if (Position >= SavePoint)
                {
                    return Position < BaseStream.Length;
                }
                else
                {
                    return Position + InvalidLength < BaseStream.Length;
                }
            }
        }
        #endregion

        #region 公共接口
        /// <summary>
        /// A null command is ignored. The whole log is first copied to memory. On any exception the
        /// fields, the stream content and its position are restored and the write is retried, up to
        /// five attempts 50 ms apart, and the fifth failure is rethrown.
        /// </summary>
        public void LogCommand(IGSPCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }
            int old_position = Position;
            int old_savePoint = SavePoint;
            int old_invalidLength = InvalidLength;
            long old_position_stream = BaseStream.Position;
            using (MemoryStreamEx memStream = new MemoryStreamEx())
            {
                CopyStream(BaseStream, memStream); //先备份当前命令log，防止写失败时，不能回滚数据
                int r = 5;
                while (r > 0)
                {
                    try
                    {
                        LogCommandInternal(cmd);
                        break;
                    }
                    catch //write error, may be outofspace
                    {
                        _position = old_position;
                        _savePoint = old_savePoint;
                        _invalidLength = old_invalidLength;
                        CopyStream(memStream, BaseStream);
                        BaseStream.Position = old_position_stream;
                        r--;
                        if (r == 0)
                        {
                            throw;
                        }
                        Thread.Sleep(50);
                    }
                }
            }
        }

        public BRITETIXCommandType Undo()
        {
            if (!CanUndo)
            {
                return BRITETIXCommandType.cmdNone;
            }
            // At the save point with an invalid region, undo first jumps to the region's start, so
            // that region's commands are never undone by Undo itself.
            if ((Position == SavePoint) && (InvalidLength > 0))
            {
                _position = Position - InvalidLength;
            }
            // Covers a jump that lands on the header, where no packet precedes Position.
            if (Position <= HEADER_LENGTH)
            {
                return BRITETIXCommandType.cmdNone;
            }
            // Reads the previous packet, runs its Undo, raises AfterExecute and persists the new
            // Position; the command's kind is returned, or cmdNone when nothing was undone.
            IGSPCommand cmd = ReadCommand(true);
            ExecuteCommand(cmd, TGSPDoCommandMode.dcmUndo);
            WritePosition();
            return cmd.CommandKind;
        }

        public BRITETIXCommandType Redo()
        {
            if (!CanRedo)
            {
                return BRITETIXCommandType.cmdNone;
            }
            // Mirror of Undo: from the start of the invalid region, redo jumps to SavePoint and
            // skips the region.
            if ((InvalidLength > 0) && (Position == (SavePoint - InvalidLength)))
            {
                _position = SavePoint;
            }
            if (Position >= BaseStream.Length)
            {
                return BRITETIXCommandType.cmdNone;
            }
            IGSPCommand cmd = ReadCommand(false);
            ExecuteCommand(cmd, TGSPDoCommandMode.dcmRedo);
            WritePosition();
            return cmd.CommandKind;
        }

        /// <summary>
        /// Walks backward exactly as Undo does but only collects UndoPrompt texts without running
        /// commands. Position is restored in finally. The result has fewer than steps entries when
        /// the header is reached, and none when steps is 0 or less.
        /// </summary>
        public string[] GetUndoPrompts(int steps)
        {
            List<string> result = new List<string>();
            int tempPosition = Position;
            try
            {
                while (steps > 0)
                {
                    if ((Position == SavePoint) && (InvalidLength > 0))
                    {
                        _position = Position - InvalidLength;
                    }
                    if (Position <= HEADER_LENGTH)
                    {
                        return result.ToArray();
                    }
                    IGSPCommand cmd = ReadCommand(true);
                    result.Add(cmd.UndoPrompt);
                    steps--;
                }
                return result.ToArray();
            }
            finally
            {
                _position = tempPosition;
            }
        }

        /// <summary>
        /// Forward counterpart of GetUndoPrompts: jumps over the invalid region like Redo, stops at
        /// the stream end and restores Position.
        /// </summary>
        public string[] GetRedoPrompts(int steps)
        {
            List<string> result = new List<string>();
            int tempPosition = Position;
            try
            {
                while (steps > 0)
                {
                    if ((InvalidLength > 0) && (Position == (SavePoint - InvalidLength)))
                    {
                        _position = SavePoint;
                    }
                    if (Position >= BaseStream.Length)
                    {
                        return result.ToArray();
                    }
                    IGSPCommand cmd = ReadCommand(false);
                    result.Add(cmd.RedoPrompt);
                    steps--;
                }
                return result.ToArray();
            }
            finally
            {
                _position = tempPosition;
            }
        }

        /// <summary>
        /// Removes the invalid region by reading every byte from SavePoint to the end, truncating
        /// at the region's start and writing them back there. A Position at or after SavePoint
        /// shifts down by InvalidLength; one below the region is unaffected. Example: SavePoint 52,
        /// InvalidLength 40, Position 80 moves bytes from 52 to 12, leaving SavePoint and Position
        /// at 40.
        /// </summary>
        public void MakeSavePoint()
        {
            if (InvalidLength > 0)
            {
                BaseStream.Seek(SavePoint, SeekOrigin.Begin);
                byte[] buf = new byte[BaseStream.Length - SavePoint];
                BaseStream.Read(buf, 0, buf.Length);
                BaseStream.Seek(SavePoint - InvalidLength, SeekOrigin.Begin);
                BaseStream.SetLength(BaseStream.Position);
                BaseStream.Write(buf, 0, buf.Length);
                //Position修改后的处理(Position关系到文件的长度变化)
                if (Position >= SavePoint)
                {
                    _position -= _invalidLength;
                }
            }
            // SavePoint takes the adjusted Position and all three header fields are written.
            _savePoint = Position;
            _invalidLength = 0;
            WriteSavePoint();
            WritePosition();
            WriteInvalidLength();
        }

        /// <summary>
        /// Reloads the header, then drives the model from the save-point state to the logged
        /// Position. It undoes the invalid region from SavePoint back to its start, then either
        /// redoes forward from SavePoint up to Position or, when Position is not past SavePoint,
        /// undoes further back from the region's start. AfterExecute fires for each command.
        /// Example: SavePoint 52, region 12–52, Position 80: undo B then A, then redo the packet at
        /// 52.
        /// </summary>
        public void RedoFromSavePoint()
        {
            ReadSavePoint();
            ReadInvalidLength();
            ReadPosition();
            BaseStream.Seek(SavePoint, SeekOrigin.Begin);
            int tempPosition = Position;
            int targetPosition = Position;
            if (InvalidLength > 0)
            {
                _position = SavePoint;
                while (Position > (SavePoint - InvalidLength))
                {
                    ExecuteCommand(ReadCommand(true), TGSPDoCommandMode.dcmUndo);
                }
            }
            if (targetPosition > SavePoint)
            {
                _position = SavePoint;
                while (Position < targetPosition)
                {
                    ExecuteCommand(ReadCommand(false), TGSPDoCommandMode.dcmRedo);
                }
            }
            else
            {
                _position = SavePoint - InvalidLength;
                while (_position > targetPosition)
                {
                    ExecuteCommand(ReadCommand(true), TGSPDoCommandMode.dcmUndo);
                }
            }
            // Position is reset to the value read from the header and is not rewritten.
            _position = tempPosition;
        }

        /// <summary>
        /// Undoes until Position is no longer past SavePoint or Undo reports cmdNone; from below
        /// SavePoint it does nothing.
        /// </summary>
        public void UndoToSavePoint()
        {
            while ((Position > SavePoint) && (Undo() != BRITETIXCommandType.cmdNone))
            {
            }
        }

        /// <summary>
        /// Copies the entire log, header included, over the target stream's content.
        /// </summary>
        public void Save(Stream stream)
        {
            CopyStream(BaseStream, stream);
        }

        public void Clear()
        {
            // The header is written before truncating, which also grows an empty stream to header
            // size; then every command is dropped and the stream is left at the first command
            // offset.
            _position = HEADER_LENGTH;
            _savePoint = _position;
            _invalidLength = 0;
            WriteSavePoint();
            WriteInvalidLength();
            WritePosition();
            BaseStream.SetLength(Position);
            BaseStream.Seek(Position, SeekOrigin.Begin);
        }

        public void Close()
        {
            if (BaseStream != null)
            {
                BaseStream.Close();
            }
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Closes and disposes the stream, then drops the stream and model references so a later
        /// Dispose (such as from the finalizer) has nothing left to release; subclasses can extend
        /// it.
        /// </summary>
        protected virtual void OnDispose()
        {
            Close();
            if (BaseStream != null)
            {
                BaseStream.Dispose();
                BaseStream = null;
            }
            Model = null;
        }

        #endregion

        /// <summary>
        /// Walks the same path as RedoFromSavePoint, reading the header first, but hands each
        /// command to the visitor instead of running it. It passes true for commands met going
        /// forward and false for those met going backward, then restores Position.
        /// </summary>
        public void VisitCommand(BRITETIXCommandVisitor visitor)
        {
            ReadPosition();
            ReadInvalidLength();
            ReadSavePoint();
            BaseStream.Seek(SavePoint, SeekOrigin.Begin);
            int tempPosition = Position;
            int targetPosition = Position;
            if (InvalidLength > 0)
            {
                _position = SavePoint;
                while (_position > (SavePoint - InvalidLength))
                {
                    visitor(Model, ReadCommand(true), false);
                }
            }
            if (tempPosition > SavePoint)
            {
                _position = SavePoint;
                while (_position < tempPosition)
                {
                    IGSPCommand cmd = ReadCommand(false);
                    visitor(Model, cmd, true);
                }
            }
            else
            {
                _position = SavePoint - InvalidLength;
                while (_position > tempPosition)
                {
                    visitor(Model, ReadCommand(true), false);
                }
            }
            _position = targetPosition;
        }
    }
}
