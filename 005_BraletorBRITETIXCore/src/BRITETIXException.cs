/*
 * Defines BRITETIXException, which adds an integer ErrorCode to ApplicationException. It also
 * holds static helpers that each throw one exception type, subclasses that store the object an
 * error concerns, and TransException, which maps some errors to a fixed cannot-delete message. The
 * table, record, field and rule helpers first trim the message. When it then starts with '=', they
 * replace it with the result of evaluating the rest as an expression on the given object. The
 * other helpers pass the message unchanged, and the Fmt variants fill no placeholders and throw
 * just as the plain helpers do.
 */
using System;

namespace Braletor.BRITETIX.Core
{
    //+ ----------------------------------------------------------------------
    // GSP异常类
    // + ----------------------------------------------------------------------

    /**
     * GSP异常类
     */
    public class BRITETIXException : ApplicationException
    {
        /// <summary>
        /// 无法删除时的文本
        /// </summary>
        public const string SCannotDeleteUnknow = "数据无法删除，可能该数据已经被其他数据引用。";
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// Leaves ErrorCode at 0 and HResult unchanged; none of the static helpers use this
        /// overload, so their exceptions carry -1 or the code passed in instead.
        /// </summary>
        public BRITETIXException(string msg)
            : base(msg)
        {
        }

        /// <summary>
        /// Sets ErrorCode and keeps innerException as InnerException, but unlike the two-argument
        /// overload it does not touch HResult.
        /// </summary>
        public BRITETIXException(string msg, int errorCode, Exception innerException)
            : base(msg, innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The only constructor here that sets HResult, so subclasses built through the
        /// three-argument overload keep the base class HResult instead.
        /// </summary>
        public BRITETIXException(string msg, int errorCode)
            : base(msg)
        {
            this.ErrorCode = errorCode;
            HResult = -2147151776;
        }

        #region data ex

        /// <summary>
        /// The BRITETIX*Error helpers never return; each one always throws. They are void methods, so
        /// the compiler does not know this, and callers that need a value after the call must still
        /// return or throw themselves.
        /// </summary>
        public static void BRITETIXError(string AErrMsg, int AErrorCode = -1)
        {
            throw new BRITETIXException(AErrMsg, AErrorCode);
        }

        /// <summary>
        /// Keeps ex as the InnerException; this path goes through the three-argument constructor,
        /// so HResult is not set.
        /// </summary>
        public static void BRITETIXError(string AErrMsg, int AErrorCode, Exception ex)
        {
            throw new BRITETIXException(AErrMsg, AErrorCode, ex);
        }

        /// <summary>
        /// Throws the Invalid subtype, so callers can tell these apart by catch clause; the message
        /// is used as given.
        /// </summary>
        public static void BRITETIXInvalidError(string AErrMsg, int AErrorCode = -1)
        {
            throw new BRITETIXInvalidException(AErrMsg, AErrorCode);
        }

        public static void BRITETIXInvalidError(string AErrMsg, Exception ex)
        {
            throw new BRITETIXInvalidException(AErrMsg, -1, ex);
        }

        /// <summary>
        /// A one-argument call binds to this overload rather than to the one with an optional code,
        /// because C# prefers candidates without omitted optional parameters; the outcome is the
        /// same code -1.
        /// </summary>
        public static void BRITETIXInvalidError(string AErrMsg)
        {
            BRITETIXInvalidError(AErrMsg, -1);
        }

        /// <summary>
        /// Passes AErrMsg through as is, so any {0} in it reaches the exception text unchanged.
        /// </summary>
        public static void BRITETIXInvalidErrorFmt(string AErrMsg, int AErrorCode)
        {
            throw new BRITETIXInvalidException(AErrMsg, AErrorCode);
        }

        public static void BRITETIXInvalidErrorFmt(string AErrMsg)
        {
            BRITETIXInvalidErrorFmt(AErrMsg, -1);
        }

        public static void BRITETIXErrorFmt(string AErrMsg, int AErrorCode = -1)
        {
            throw new BRITETIXException(AErrMsg, AErrorCode);
        }

        public static void BRITETIXErrorFmt(string AErrMsg, Exception ex)
        {
            throw new BRITETIXException(AErrMsg, -1, ex);
        }

        /// <summary>
        /// Stores AModel on the exception, which may be null; ex, when given, becomes the
        /// InnerException.
        /// </summary>
        public static void BRITETIXModelError(string AMessage, TGSPModel AModel, int AErrorCode = -1, Exception ex = null)
        {
            throw new BRITETIXModelException(AMessage, AModel, AErrorCode, ex);
        }

        public static void BRITETIXModelErrorFmt(string AMessage, TGSPModel AModel, int AErrorCode = -1)
        {
            throw new BRITETIXModelException(AMessage, AModel, AErrorCode);
        }

        public static void BRITETIXDatabaseError(string AMessage, TGSPDatabase ADatabase, int AErrorCode = -1, Exception ex = null)
        {
            throw new BRITETIXDatabaseException(AMessage, ADatabase, AErrorCode, ex);
        }

        public static void BRITETIXDatabaseErrorFmt(string AMessage, TGSPDatabase ADatabase, int AErrorCode = -1)
        {
            throw new BRITETIXDatabaseException(AMessage, ADatabase, AErrorCode);
        }

        /// <summary>
        /// Unlike the Fmt variant, AErrorCode has no default and must be supplied.
        /// </summary>
        public static void BRITETIXTablesError(string AMessage, TGSPTables ATables, int AErrorCode)
        {
            throw new BRITETIXTablesException(AMessage, ATables, AErrorCode);
        }

        public static void BRITETIXTablesErrorFmt(string AMessage, TGSPTables ATables, int AErrorCode = -1)
        {
            throw new BRITETIXTablesException(AMessage, ATables, AErrorCode);
        }

        /// <summary>
        /// Trims AMessage first, so a null message throws NullReferenceException before any
        /// BRITETIX exception. Example: "  =expr " trims to "=expr" and "expr" is evaluated with
        /// ATable.EvalExpr; text without a leading '=' is only trimmed.
        /// </summary>
        public static void BRITETIXTableError(string AMessage, TGSPTable ATable, int AErrorCode)
        {
            string realMsg = AMessage.Trim();
            // Evaluation needs a table and a non-empty message; the empty check also keeps
            // realMsg[0] from an index error on a message of spaces only.
            if (ATable != null && !string.IsNullOrEmpty(realMsg) && realMsg[0] == '=')
            {
                // Any error from evaluation is dropped by the empty catch; the trimmed text, '='
                // included, then stays the message and BRITETIXTableException is still thrown.
                try
                {
                    realMsg = ATable.EvalExpr(realMsg.Substring(1)).AsString;
                }
                catch { }
            }
            throw new BRITETIXTableException(realMsg, ATable, AErrorCode);
        }

        public static void BRITETIXTableErrorFmt(string AMessage, TGSPTable ATable, int AErrorCode = -1)
        {
            // Goes through BRITETIXTableError, so the '=' expression rule applies here too.
            BRITETIXTableError(AMessage, ATable, AErrorCode);
        }

        public static void BRITETIXTableSchemaError(string AMessage, IGSPTableSchema ATableSchema, int AErrorCode = -1, Exception ex = null)
        {
            throw new BRITETIXTableSchemaException(AMessage, ATableSchema, AErrorCode, ex);
        }

        public static void BRITETIXTableSchemaErrorFmt(string AMessage, IGSPTableSchema ATableSchema, int AErrorCode = -1)
        {
            // Forwards with a null inner exception; the overload below passes one on.
            BRITETIXTableSchemaError(AMessage, ATableSchema, AErrorCode, null);
        }

        public static void BRITETIXTableSchemaErrorFmt(string AMessage, IGSPTableSchema ATableSchema, int AErrorCode, Exception ex)
        {
            BRITETIXTableSchemaError(AMessage, ATableSchema, AErrorCode, ex);
        }

        /// <summary>
        /// The exception constructor reads AFieldSchema.TableSchema, so a null AFieldSchema ends in
        /// NullReferenceException instead of BRITETIXFieldSchemaException.
        /// </summary>
        public static void BRITETIXFieldSchemaError(string AMessage, IGSPFieldSchema AFieldSchema, int AErrorCode = -1, Exception ex = null)
        {
            throw new BRITETIXFieldSchemaException(AMessage, AFieldSchema, AErrorCode, ex);
        }

        /// <summary>
        /// AErrorCode has no default here, unlike BRITETIXFieldSchemaError.
        /// </summary>
        public static void BRITETIXFieldSchemaErrorFmt(string AMessage, IGSPFieldSchema AFieldSchema, int AErrorCode, Exception ex = null)
        {
            BRITETIXFieldSchemaError(AMessage, AFieldSchema, AErrorCode, ex);
        }

        /// <summary>
        /// Like BRITETIXTableError, but the text after the '=' is evaluated with the record's EvalExpr.
        /// Example: "=X" evaluates "X". AMessage must not be null.
        /// </summary>
        public static void BRITETIXRecordError(string AMessage, TGSPRecord ARecord, int AErrorCode)
        {
            string realMsg = AMessage.Trim();
            if (ARecord != null && !string.IsNullOrEmpty(realMsg) && realMsg[0] == '=')
            {
                try
                {
                    realMsg = ARecord.EvalExpr(realMsg.Substring(1)).AsString;
                }
                catch { }
            }
            // ARecord may be null; the exception then holds no record and the message is only
            // trimmed.
            throw new BRITETIXRecordException(realMsg, ARecord, AErrorCode);
        }

        public static void BRITETIXRecordErrorFmt(string AMessage, TGSPRecord ARecord, int AErrorCode)
        {
            BRITETIXRecordError(AMessage, ARecord, AErrorCode);
        }

        public static void BRITETIXFieldError(string AMessage, IGSPField AField, int AErrorCode = -1, Exception ex = null)
        {
            string realMsg = AMessage.Trim();
            // Expressions are evaluated on the field's Owner, so a null field or a field without
            // an owner keeps the trimmed text as the message.
            if (AField != null && AField.Owner != null && !string.IsNullOrEmpty(realMsg) && realMsg[0] == '=')
            {
                try
                {
                    realMsg = AField.Owner.EvalExpr(realMsg.Substring(1)).AsString;
                }
                catch { }
            }
            // ex, when given, becomes the InnerException; the field is stored on the exception.
            throw new BRITETIXFieldException(realMsg, AField, AErrorCode, ex);
        }

        public static void BRITETIXFieldErrorFmt(string AMessage, IGSPField AField, int AErrorCode)
        {
            BRITETIXFieldError(AMessage, AField, AErrorCode, null);
        }

        public static void BRITETIXViewError(string AMessage, IGSPView AView, int AErrorCode)
        {
            // The view is stored on the exception; the message is not trimmed or evaluated.
            throw new BRITETIXViewException(AMessage, AView, AErrorCode);
        }

        public static void BRITETIXViewErrorFmt(string AMessage, IGSPView AView, int AErrorCode)
        {
            throw new BRITETIXViewException(AMessage, AView, AErrorCode);
        }

        public static void BRITETIXIndexFileError(string AMessage, IGSPIndexFile AIndexFile, int AErrorCode)
        {
            throw new BRITETIXIndexFileException(AMessage, AIndexFile, AErrorCode);
        }

        public static void BRITETIXIndexFileErrorFmt(string AMessage, IGSPIndexFile AIndexFile, int AErrorCode)
        {
            throw new BRITETIXIndexFileException(AMessage, AIndexFile, AErrorCode);
        }

        public static void BRITETIXIndexFilesError(string AMessage, IGSPIndexFiles AIndexFiles, int AErrorCode)
        {
            throw new BRITETIXIndexFilesException(AMessage, AIndexFiles, AErrorCode);
        }

        public static void BRITETIXIndexFilesErrorFmt(string AMessage, IGSPIndexFiles AIndexFiles, int AErrorCode)
        {
            throw new BRITETIXIndexFilesException(AMessage, AIndexFiles, AErrorCode);
        }

        public static void BRITETIXCommandError(string AMessage, IGSPCommand ACommand, int AErrorCode)
        {
            throw new BRITETIXCommandException(AMessage, ACommand, AErrorCode);
        }

        /// <summary>
        /// Forwards with code -1.
        /// </summary>
        public static void BRITETIXCommandError(string AMessage, IGSPCommand ACommand)
        {
            BRITETIXCommandError(AMessage, ACommand, -1);
        }

        public static void BRITETIXCommandErrorFmt(string AMessage, IGSPCommand ACommand, int AErrorCode)
        {
            throw new BRITETIXCommandException(AMessage, ACommand, AErrorCode);
        }

        public static void BRITETIXRuleDefError(string AMessage, IGSPRuleDef ARule, int AErrorCode, Exception ex = null)
        {
            // ex may be null; when given it becomes the InnerException.
            throw new BRITETIXRuleDefException(AMessage, ARule, AErrorCode, ex);
        }

        public static void BRITETIXRuleDefErrorFmt(string AMessage, IGSPRuleDef ARule, int AErrorCode, Exception ex = null)
        {
            throw new BRITETIXRuleDefException(AMessage, ARule, AErrorCode, ex);
        }

        public static void BRITETIXReadonlyRuleDefError(string AMessage, IGSPReadonlyRuleDef ARule, int AErrorCode)
        {
            throw new BRITETIXReadonlyRuleDefException(AMessage, ARule, AErrorCode);
        }

        public static void BRITETIXReadonlyRuleDefErrorFmt(string AMessage, IGSPReadonlyRuleDef ARule, int AErrorCode)
        {
            throw new BRITETIXReadonlyRuleDefException(AMessage, ARule, AErrorCode);
        }

        /// <summary>
        /// Evaluates an '=' message against the record but throws BRITETIXRuleException on the
        /// record's Table; the record itself is not kept. A null ARecord skips evaluation and gives
        /// a null table.
        /// </summary>
        public static void BRITETIXRuleError(TGSPRecord ARecord, string AMessage, int AErrorCode = -1)
        {
            string realMsg = AMessage.Trim();
            if (ARecord != null && !string.IsNullOrEmpty(realMsg) && realMsg[0] == '=')
            {
                try
                {
                    realMsg = ARecord.EvalExpr(realMsg.Substring(1)).AsString;
                }
                catch { }
            }
            if (ARecord != null)
            {
                throw new BRITETIXRuleException(realMsg, ARecord.Table, AErrorCode);
            }
            else
            {
                throw new BRITETIXRuleException(realMsg, null, AErrorCode);
            }
        }

        /// <summary>
        /// Same as the record overload, but the expression is evaluated on the table and the table
        /// is stored directly.
        /// </summary>
        public static void BRITETIXRuleError(TGSPTable ATable, string AMessage, int AErrorCode = -1)
        {
            string realMsg = AMessage.Trim();
            if (ATable != null && !string.IsNullOrEmpty(realMsg) && realMsg[0] == '=')
            {
                try
                {
                    realMsg = ATable.EvalExpr(realMsg.Substring(1)).AsString;
                }
                catch { }
            }
            throw new BRITETIXRuleException(realMsg, ATable, AErrorCode);
        }

        /// <summary>
        /// Returns true only for the exact types listed below. ATransMsg is then either the
        /// cannot-delete text or the original message, and AOriginMsg is always e.Message. Example:
        /// a BRITETIXTableException with ErrorCode 6005 returns true with ATransMsg =
        /// SCannotDeleteUnknow, and one with code 1 and an unrelated message returns true with both
        /// outputs equal. e must not be null.
        /// </summary>
        public static bool TransException(BRITETIXException e, out string ATransMsg, out string AOriginMsg)
        {
            // Both out values start as the original text, so every return path leaves them
            // assigned.
            ATransMsg = e.Message;
            AOriginMsg = e.Message;
            // Matching is by the exact runtime type name. Subclasses not listed here, such as
            // BRITETIXRuleException, BRITETIXInvalidException or BRITETIXTableSchemaException, make the method
            // return false with both messages unchanged.
            string name = e.GetType().Name.ToLower();
            bool isBRITETIXException =
                string.Equals(name, "BRITETIXException", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "BRITETIXModelException", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "BRITETIXDatabaseException", StringComparison.CurrentCultureIgnoreCase)

                || string.Equals(name, "BRITETIXTableException", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "BRITETIXViewException", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "BRITETIXRecordException", StringComparison.CurrentCultureIgnoreCase)
                || string.Equals(name, "BRITETIXFieldException", StringComparison.CurrentCultureIgnoreCase);
            if (!isBRITETIXException)
            {
                return false;
            }

            int hr = e.ErrorCode;
            // The code check runs before the text check, so a matching code wins whatever the
            // message says; with neither match ATransMsg keeps e.Message.
            if (hr == 6005 || hr == 6009)
            {
                // 级联删除时的特殊报错
                ATransMsg = SCannotDeleteUnknow;
            }
            else if (AOriginMsg.IndexOf("记录无法删除") >= 0 || AOriginMsg.IndexOf("有子表记录") >= 0)
            {
                // 兜底转换报错
                ATransMsg = SCannotDeleteUnknow;
            }

            // Reached for every listed type, including when the message was left as is.
            return true;
        }

        #endregion
    }

    #region Sub Class

    /// <summary>
    /// Carries no extra data; callers can catch it apart from other BRITETIXException types.
    /// </summary>
    public class BRITETIXInvalidException : BRITETIXException
    {
        public BRITETIXInvalidException(string AMessage, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
        }
    }

    /// <summary>
    /// Exposes the model passed to the constructor, read-only; built through the three-argument
    /// base constructor, so HResult is not set.
    /// </summary>
    public class BRITETIXModelException : BRITETIXException
    {
        private TGSPModel FModel;
        public TGSPModel Model
        {
            get { return FModel; }
        }

        public BRITETIXModelException(string AMessage, TGSPModel AModel, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
            FModel = AModel;
        }
    }

    /// <summary>
    /// Exposes the database passed in, read-only; it may be null.
    /// </summary>
    public class BRITETIXDatabaseException : BRITETIXException
    {
        private TGSPDatabase FDatabase;
        public TGSPDatabase Database
        {
            get { return FDatabase; }
        }
        public BRITETIXDatabaseException(string AMessage, TGSPDatabase ADatabase, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
            FDatabase = ADatabase;
        }
    }

    /// <summary>
    /// Stores the tables object given to BRITETIXTablesError or its Fmt variant.
    /// </summary>
    public class BRITETIXTablesException : BRITETIXException
    {
        private TGSPTables FTables;
        public TGSPTables Tables
        {
            get { return FTables; }
        }
        public BRITETIXTablesException(string AMessage, TGSPTables ATables, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            ErrorCode = AErrorCode;
            FTables = ATables;
        }
    }

    /// <summary>
    /// Keeps the table that an '=' message was evaluated on; BRITETIXRuleException derives from it.
    /// </summary>
    public class BRITETIXTableException : BRITETIXException
    {
        private TGSPTable FTable;
        public TGSPTable Table
        {
            get { return FTable; }
        }
        public BRITETIXTableException(string AMessage, TGSPTable ATable, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FTable = ATable;
        }
    }

    /// <summary>
    /// Stores the table schema given to BRITETIXTableSchemaError; ex, when present, becomes the
    /// InnerException.
    /// </summary>
    public class BRITETIXTableSchemaException : BRITETIXException
    {
        private IGSPTableSchema FTableSchema;
        public IGSPTableSchema TableSchema
        {
            get { return FTableSchema; }
        }
        public BRITETIXTableSchemaException(string AMessage, IGSPTableSchema ATableSchema, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
            FTableSchema = ATableSchema;
        }
    }

    /// <summary>
    /// Keeps the record passed to BRITETIXRecordError, which may be null.
    /// </summary>
    public class BRITETIXRecordException : BRITETIXException
    {
        private TGSPRecord FRecord;
        public TGSPRecord Record
        {
            get { return FRecord; }
        }
        public BRITETIXRecordException(string AMessage, TGSPRecord ARecord, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FRecord = ARecord;
        }
    }

    /// <summary>
    /// Keeps the field whose Owner evaluated an '=' message.
    /// </summary>
    public class BRITETIXFieldException : BRITETIXException
    {
        private IGSPField FField;
        public IGSPField Field
        {
            get { return FField; }
        }
        public BRITETIXFieldException(string AMessage, IGSPField AField, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
            FField = AField;
        }
    }

    public class BRITETIXFieldSchemaException : BRITETIXException
    {
        private IGSPTableSchema FTableSchema;
        private IGSPFieldSchema FFieldSchema;
        public IGSPFieldSchema FieldSchema
        {
            get { return FFieldSchema; }
        }
        /// <summary>
        /// Also reads the table schema from AFieldSchema, so AFieldSchema must not be null; only
        /// FieldSchema is exposed.
        /// </summary>
        public BRITETIXFieldSchemaException(string AMessage, IGSPFieldSchema AFieldSchema, int AErrorCode, Exception ex = null)
            : base(AMessage, AErrorCode, ex)
        {
            FFieldSchema = AFieldSchema;
            FTableSchema = FFieldSchema.TableSchema;
        }
    }

    /// <summary>
    /// Exposes the index files object passed in, read-only.
    /// </summary>
    public class BRITETIXIndexFilesException : BRITETIXException
    {
        private IGSPIndexFiles FIndexFiles;
        public IGSPIndexFiles IndexFiles
        {
            get { return FIndexFiles; }
        }
        public BRITETIXIndexFilesException(string AMessage, IGSPIndexFiles AIndexFiles, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FIndexFiles = AIndexFiles;
        }
    }

    /// <summary>
    /// Exposes the index file passed in, read-only.
    /// </summary>
    public class BRITETIXIndexFileException : BRITETIXException
    {
        private IGSPIndexFile FIndexFile;
        public IGSPIndexFile IndexFile
        {
            get { return FIndexFile; }
        }
        public BRITETIXIndexFileException(string AMessage, IGSPIndexFile AIndexFile, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FIndexFile = AIndexFile;
        }
    }

    /// <summary>
    /// Exposes the view passed in, read-only.
    /// </summary>
    public class BRITETIXViewException : BRITETIXException
    {
        private IGSPView FView;
        public IGSPView View
        {
            get { return FView; }
        }
        public BRITETIXViewException(string AMessage, IGSPView AView, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FView = AView;
        }
    }

    /// <summary>
    /// Exposes the command passed in, read-only.
    /// </summary>
    public class BRITETIXCommandException : BRITETIXException
    {
        private IGSPCommand FCommand;
        public IGSPCommand Command
        {
            get { return FCommand; }
        }
        public BRITETIXCommandException(string AMessage, IGSPCommand ACommand, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FCommand = ACommand;
        }
    }

    /// <summary>
    /// Exposes the rule definition passed in; the constructor requires an inner exception argument,
    /// which may be null.
    /// </summary>
    public class BRITETIXRuleDefException : BRITETIXException
    {
        private IGSPRuleDef FRule;
        public IGSPRuleDef RuleDef
        {
            get { return FRule; }
        }
        public BRITETIXRuleDefException(string AMessage, IGSPRuleDef ARule, int AErrorCode, Exception ex)
            : base(AMessage, AErrorCode, ex)
        {
            FRule = ARule;
        }
    }

    /// <summary>
    /// Exposes the read-only rule definition passed in; there is no inner exception.
    /// </summary>
    public class BRITETIXReadonlyRuleDefException : BRITETIXException
    {
        private IGSPReadonlyRuleDef FRule;
        public IGSPReadonlyRuleDef RuleDef
        {
            get { return FRule; }
        }
        public BRITETIXReadonlyRuleDefException(string AMessage, IGSPReadonlyRuleDef ARule, int AErrorCode)
            : base(AMessage, AErrorCode)
        {
            FRule = ARule;
        }
    }

    /// <summary>
    /// Derives from BRITETIXTableException, so catch blocks for table errors also catch rule errors.
    /// </summary>
    public class BRITETIXRuleException : BRITETIXTableException
    {
        public BRITETIXRuleException(string AMessage, TGSPTable ATable, int AErrorCode)
            : base(AMessage, ATable, AErrorCode)
        {
        }
    }

    /// <summary>
    /// Has an empty message and ErrorCode 0, because it uses the one-argument base constructor.
    /// </summary>
    public class BRITETIXSilentException : BRITETIXException
    {
        public BRITETIXSilentException()
            : base(string.Empty)
        {

        }
    }

    #endregion
}
