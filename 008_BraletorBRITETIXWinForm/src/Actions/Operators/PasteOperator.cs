/*
 * Pastes records from a clipboard executer into the data source at a chosen row. Paste works out
 * the target view, the record to insert next to, the before/after flag and the parent-key field
 * index, stores them in _pasteInfo, and calls the executer's DoPaste. The executer hands records
 * back through its OnExecuteInsert event, and DoExecuteInsert reads that shared state to insert
 * them. The state is reset in a finally block, so it is valid only while DoPaste runs. CanPaste
 * checks whether any view's table accepts the clipboard data and insertion is allowed, then lets
 * QueryCanPaste subscribers override the result.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;
using Braletor.BRITETIX.WinForm.Actions.Clipboard;

namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
    /// <summary>
    /// 粘贴记录时携带的信息。
    /// </summary>
    public struct PasteInfo
    {
        private IGSPView _view;
        private IGSPRecord _currentRecord;
        private bool _before;
        /// <summary>
        /// -1 means the table has no foreign key to a parent table, and DoExecuteInsert then
        /// positions every record.
        /// </summary>
        private int _parentKeyIndex;

        /// <summary>
        /// 要粘贴的视图对象。
        /// </summary>
        public IGSPView View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
            }
        }

        /// <summary>
        /// 当前对象。
        /// </summary>
        /// <remarks>
        /// 在粘贴行不是在最后的行时，用来标识粘贴的哪一行。
        /// </remarks>
        public IGSPRecord CurrentRecord
        {
            get
            {
                return _currentRecord;
            }
            set
            {
                _currentRecord = value;
            }
        }


        /// <summary>
        /// 是否粘贴到当前行之前。
        /// </summary>
        public bool Before
        {
            get
            {
                return _before;
            }
            set
            {
                _before = value;
            }
        }


        /// <summary>
        /// 外键字段(跟父表关联的字段)序号。
        /// </summary>
        public int ParentKeyIndex
        {
            get
            {
                return _parentKeyIndex;
            }
            set
            {
                _parentKeyIndex = value;
            }
        }
    }

    /// <summary>
    /// 粘贴记录的高级操作逻辑类。
    /// </summary>
    public class PasteOperator : InsertOperator
    {
        /// <summary>
        /// Holds the clipboard logic; the public clipboard events below forward subscriptions
        /// directly to it.
        /// </summary>
        private TGSPClipbrdExecuter _clipbrdExecuter;
        /// <summary>
        /// Order field name from the current Paste call, kept for DoExecuteInsert, which gets no
        /// such argument from the event.
        /// </summary>
        private string _tempOrderFieldName;
        
        #region  自定义事件
        /// <summary>
        /// 查询是否允许粘贴触发的事件。
        /// </summary>
        public event DSCanPasteEventHandler QueryCanPaste;

        /// <summary>
        /// 当生成使用规则之后触发。
        /// </summary>
        public event TGSPAfterBuildDataTransferRuleEventHandler AfterBuildDataTransferRule
        {
            add { _clipbrdExecuter.OnAfterBuildDataTransferRule += value; }
            remove { _clipbrdExecuter.OnAfterBuildDataTransferRule -= value; }
        }

        /// <summary>
        /// 当粘入剪贴板中数据前触发。
        /// </summary>
        public event TGSPBeforePasteFromClipbrdEventHandler BeforePasteFromClipbrd
        {
            add { _clipbrdExecuter.OnBeforePasteFromClipbrd += value; }
            remove { _clipbrdExecuter.OnBeforePasteFromClipbrd -= value; }
        }

        /// <summary>
        /// 当插入数据库后触发。
        /// </summary>
        public event TGSPClipbrdAfterInsertEventHandler ClipbrdAfterInsert
        {
            add { _clipbrdExecuter.OnClipbrdAfterInsert += value; }
            remove { _clipbrdExecuter.OnClipbrdAfterInsert -= value; }
        }

        /// <summary>
        /// 当要插入数据库前触发。
        /// </summary>
        public event TGSPClipbrdBeforeInsertEventHandler ClipbrdBeforeInsert
        {
            add { _clipbrdExecuter.OnClipbrdBeforeInsert += value; }
            remove { _clipbrdExecuter.OnClipbrdBeforeInsert -= value; }
        }

        /// <summary>
        /// 当匹配数据时触发。
        /// </summary>
        public event TGSPMatchRecordEventHandler MatchRecord
        {
            add { _clipbrdExecuter.OnMatchRecord += value; }
            remove { _clipbrdExecuter.OnMatchRecord -= value; }
        }
        #endregion
        

        /// <summary>
        /// 构造函数。
        /// </summary>
        public PasteOperator()
        {
            _clipbrdExecuter = new TGSPClipbrdExecuter();
            // This subscription routes every insert the executer requests through this operator's
            // Insert logic.
            _clipbrdExecuter.OnExecuteInsert += new TGSPClipbrdExecuteInsertEventHandler(DoExecuteInsert);
        }

        private void DoExecuteInsert(object sender, TGSPClipbrdExecuteInsertEventArgs e)
        {
            // Records with a null parent key, or any record when the table has no parent key, are
            // placed relative to CurrentRecord. Records that already carry a parent key value are
            // appended to the table without positioning.
            if (_pasteInfo.ParentKeyIndex == -1 || e.Record.GetIsNullOf(_pasteInfo.ParentKeyIndex))
            {
                int rowNo;
                if(_pasteInfo.CurrentRecord == null)
                {
                    rowNo = -1;
                }
                else
                {
                    // When the record appears on several rows the first row is used; when it is
                    // not found the position is -1.
                    IList<int> masterRows = this._dataSource.RowNodes.FindRows(_pasteInfo.CurrentRecord);
                    if (masterRows != null)
                        rowNo = masterRows[0];
                    else
                        rowNo = -1;
                }
                this.Insert(_pasteInfo.View, rowNo, e.Record, _pasteInfo.Before, true, 
                    _tempOrderFieldName, -1);
                // When inserting after, CurrentRecord moves to the new record, so the next one
                // lands after it and clipboard order is kept: pasting A then B after row X gives
                // X, A, B. When inserting before, CurrentRecord stays on X, giving A, B, X.
                if (!_pasteInfo.Before)
                {
                    _pasteInfo.CurrentRecord = e.Record;
                }
            }
            else
            {
                _pasteInfo.View.Table.Append(e.Record);
            }
            // Set in both branches, telling the executer the record has been inserted.
            e.Inserted = true;
        }

        /// <summary>
        /// Tries the row's own view first, or the first view node when the row has none. It then
        /// tries each child view, then the parent view, and returns the first whose table accepts
        /// the clipboard data. Only for the parent view is rowNo rewritten to the parent row, when
        /// one exists, so the paste lands next to that row.
        /// </summary>
        private IGSPView GetCanPasteView(ref int rowNo)
        {
            base.CheckRowNo(rowNo);
            ViewNode node = GetViewNode(rowNo);
            if (node == null)
            {
                node = DataSource.ViewNodes[0];
            }
            if (_clipbrdExecuter.CanPaste(rowNo, node.TableIntf))
            {
                return node.ViewIntf;
            }
            IList<ViewNode> lst = node.Childs;
            for (int i = 0; i < lst.Count; i++)
            {
                ViewNode item = lst[i];
                if (_clipbrdExecuter.CanPaste(rowNo, item.TableIntf))
                {
                    return item.ViewIntf;
                }
            }
            node = node.Parent;
            if (node != null && _clipbrdExecuter.CanPaste(rowNo, node.TableIntf))
            {
                int parentNo = GetParentRowNo(node.ViewIntf, rowNo);
                if (parentNo != -1)
                {
                    rowNo = parentNo;
                }
                return node.ViewIntf;
            }
            return null;
        }

        private bool InnerCheckCanPaste(int rowNo)
        {
            IGSPView pasteView = null;
            // The first view node whose database and table name accept the data wins; tables
            // without a database are matched with an empty database name.
            for (int i = 0; i < DataSource.ViewNodes.Count; i++)
            {
                string dbName;
                string tbName;
                if(DataSource.ViewNodes[i].TableIntf.Database == null)
                {
                    dbName = "";
                    tbName = DataSource.ViewNodes[i].TableIntf.FullName;
                }
                else
                {
                    dbName = DataSource.ViewNodes[i].TableIntf.Database.Name;
                    tbName = DataSource.ViewNodes[i].TableIntf.FullName;
                }
                if (_clipbrdExecuter.CanPaste(rowNo, dbName, tbName))
                {
                    pasteView = DataSource.ViewNodes[i].ViewIntf;
                    break;
                }
            }
            if (pasteView == null)
            {
            	// The message is kept in _lastErrorMsg so CheckCanPaste can throw it.
            	_lastErrorMsg = SInvalidClipbrdData;
                return false;
            }
            return this.CanInsert(pasteView, rowNo, -1, true, true);
        }
        
        private void CheckCanPaste(int rowNo)
        {
            if(!InnerCheckCanPaste(rowNo))
            {
            	throw new BRITETIXException(_lastErrorMsg);
            }
        }

        /// <summary>
        /// 检查是否可以粘贴数据。
        /// </summary>
        /// <remarks>
        /// 确定是否能够粘贴成功，并触发QueryCanPaste事件。
        /// </remarks>
        /// <param name="rowNo">指定粘贴的行号。</param>
        /// <param name="before">是否插入到指定的行之前。</param>
        /// <returns>返回判断的结果。</returns>
        /// <exception cref="BRITETIXException">当表采用了不支持的权限检查方式时触发。</exception>
        public bool CanPaste(int rowNo, bool before)
        {
            // Unlike the move operators, subscribers are asked even when the built-in check fails.
            // IsAllow starts at that result, so a handler can reverse either answer.
            bool result = InnerCheckCanPaste(rowNo);
            if (this.QueryCanPaste != null)
            {
                DSCanOperateEventArgs<int> args = new DSCanOperateEventArgs<int>(rowNo);
                args.IsAllow = result;
                this.QueryCanPaste(this, args);
                result = args.IsAllow;
            }
            return result;
        }

        /// <summary>
        /// 将剪贴板中的记录指定位置。
        /// </summary>
        /// <remarks>
        /// 如果检查失败则抛出GSPException异常。
        /// </remarks>
        /// <param name="rowNo">指定粘贴的行号。</param>
        /// <param name="before">是否插入到指定的行之前。</param>
        /// <param name="orderFieldName">序号字段名。</param>
        /// <exception cref="BRITETIXException">当表采用了不支持的权限检查方式时触发。</exception>
        public void Paste(int rowNo, bool before, string orderFieldName)
        {
            _tempOrderFieldName = orderFieldName;
            // A negative row pastes into the first view node and skips the row and paste checks.
            if (rowNo >= 0)
            {
                CheckRowNo(rowNo);
                // The checks run first; GetCanPasteView then picks the view used for the paste and
                // may move rowNo to a parent row.
                CheckCanPaste(rowNo);
                _pasteInfo.View = GetCanPasteView(ref rowNo);
                if (_pasteInfo.View == null)
                    throw new BRITETIXException(SInvalidClipbrdData);
            }
            else
            {
                _pasteInfo.View = _dataSource.ViewNodes[0].ViewIntf;
            }
            // The current record is read after rowNo may have moved to a parent row. Rows out of
            // range leave it null, so DoExecuteInsert inserts at row -1.
            if(rowNo >= 0 && rowNo < _dataSource.RowNodes.Count)
            {
                _pasteInfo.CurrentRecord = _dataSource.RowNodes[rowNo].RecordIntf;
            }
            else
            {
                _pasteInfo.CurrentRecord = null;
            }
            _pasteInfo.Before = before;
            // The foreign key found by the table's own full name gives the parent-key field index,
            // or -1 when there is none.
            IGSPForeignKeyFieldSchema pkf = _pasteInfo.View.Table.TableSchema.FindForeignKey(
                _pasteInfo.View.Table.FullName);
            if(pkf != null)
                _pasteInfo.ParentKeyIndex = pkf.Index;
            else
                _pasteInfo.ParentKeyIndex = -1;
            try
            {
                _clipbrdExecuter.DoPaste(rowNo, _pasteInfo.View.Table, -1);
            }
            finally
            {
                // Reset after DoPaste even when it throws, so no view or record from this paste
                // carries over to a later one.
                _pasteInfo.View = null;
                _pasteInfo.CurrentRecord = null;
                _pasteInfo.Before = false;
                _pasteInfo.ParentKeyIndex = -1;
            }
            // Logged only when DoPaste returns normally.
            this.DoLogCommand();
        }
        
    }
}
