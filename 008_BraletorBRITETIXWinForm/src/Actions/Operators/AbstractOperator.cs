/*
 * Base for operators that act on a data source made of row nodes and view nodes. The rows form a
 * flattened tree: each row has a Level and a view node. Parent, child and sibling rows are found
 * by scanning row numbers backwards or forwards and comparing levels. The data source comes from
 * the rule matcher when one is set. BeginUpdate and EndUpdate lock and release model observers,
 * and BeginTransaction, EndTransaction and RollBack act on each distinct model behind the views.
 * DoLogCommand raises LogCommand with one chosen model.
 */
using System;
using System.Collections.Generic;
using Braletor.BRITETIX.Core;



namespace Braletor.BRITETIX.WinForm.Actions.Operators
{
	/// <summary>
	/// 数据源的抽象操作类
	/// </summary>
	public abstract class AbstractOperator
	{
		/// <summary>
		/// Message texts for BRITETIXException; SInvalidRowNo takes the offending row number as {0:d}.
		/// </summary>
		public const string SInvalidOperator = "不允许此操作";
		public const string SInvalidRowNo = "行号 {0:d} 非法";
		public const string SCanNotMoveDown = "没有后续记录,无法下移";


		public const string SCanNotCopyDiffTable = "只能拷贝同一个表的数据";
		public const string SCanNotCopyEmptyArray = "没有记录被选中，无法拷贝";
		public const string SOverflowMaxLevel = "超过最大级别";
		public const string SCanNotDeleteEmptyArray = "没有记录被选中，无法删除";
        
		public const string SAloneRowNodeCanNotLevel = "孤立节点无法做级别移动";

        
        
        public const string SCanNotLevelNoParentKeyTable = "父键不存在，无法做级别移动";
		public const string SCanNotMoveRowRefTable = "存在行引用关系，无法移动";

        
		public const string SInvalidTreeLevelDown = "当前行没有前继兄弟节点，级别无法下移";
		public const string SInvalidTreeLevelUp = "当前行没有父节点和后继兄弟节点，级别无法上移";
		public const string SMatchRejectDeleteRule = "禁止删除";
		public const string SMatchRejectMoveUpRule = "禁止上移";
		public const string SMatchRejectMoveDownRule = "禁止下移";
		public const string SMatchRejectLevelUpRule = "禁止升级";
		public const string SMatchRejectLevelDownRule = "禁止降级";
		public const string SCanNotMoveUpFirstRow = "第一行无法上移";
		public const string SLastRowCanNotMoveDown = "当前行之后没有数据行，无法下移";
		public const string SInvalidTreeMoveUp = "当前行没有前续兄弟，或者前续兄弟不是同一视图，无法上移";
		public const string SInvalidIncludeChildMoveDown = "当前行没有后继兄弟，并且没有父亲或者其父亲没有后续节点，无法下移";
		public const string SInvalidIncludeChildMoveUp = "当前行没有前续兄弟，并且没有父亲或者其父亲没有前续节点，无法上移";

		public const string SPropTableCanNotInsert = "属性表不允许插入记录";
		public const string SViewNoInDataSource = "视图非法，视图连接器中不存在此视图";
        
		public const string SHasNotParentKey = "当前视图没有父键，无法插入孩子";
		public const string SInvalidInsertParent = "当前行已是根节点，无法插入父亲";
		public const string SParentViewHasNotParentKey = "当前视图的主视图没有父键，无法插入孩子";
		public const string SMatchRejectInsertChildRule = "禁止插入孩子";
		public const string SInvalidInsert = "插入视图不是当前视图或当前视图的主视图或当前视图的子视图或当前"
			+ "视图的兄弟视图，无法插入";
		public const string SMatchRejectInsertRule = "禁止插入";
		public const string SInvalidSelfInsertLevel = "只能平级和下级插入,不能上级和跨级插入";
		public const string SInvalidInsertParentNotExists = "父键不存在,插入级别非法";
		public const string SInvalidInsertParentLevel = "父视图插入级别非法";
		public const string SInvalidInsertChildLevel = "子视图插入级别非法";
		public const string SInvalidClipbrdData = "剪切板数据非法";


		/// <summary>
		/// When set, its DataSource takes the place of _dataSource.
		/// </summary>
		protected IGSPRuleMatcher _ruleMatcher;
		protected IGSPDataSource _dataSource;
		protected PasteInfo _pasteInfo;

		public AbstractOperator()
		{
		}

		/// <summary>
		/// 获取或设置规则匹配器实例
		/// </summary>
		public IGSPRuleMatcher RuleMatcher
		{
            get { return _ruleMatcher; }
			set
			{
				if (_ruleMatcher != value)
				{
					_ruleMatcher = value;
				}
			}
		}
		/// <summary>
		/// 获取或设置数据源连接器实例
		/// RuleMatcher优先，如果设置了RuleMatcher,则使用RuleMatcher的DataSource
		/// 如果没有设置RuleMatcher,则用本身的属性对象
		/// </summary>
		public virtual IGSPDataSource DataSource
		{
			// The rule matcher's data source wins while a matcher is set, even if a different one
			// was assigned here; the assigned value only shows once RuleMatcher is null.
			get
			{
				if (_ruleMatcher != null)
				{
					return _ruleMatcher.DataSource;
				}
				return _dataSource;
			}
			set
			{
				if (this._dataSource != value)
				{
					this._dataSource = value;
				}
			}
		}

		/// <summary>
		/// Backing delegate for LogCommand; each add or remove replaces it with a new delegate
		/// instead of changing it.
		/// </summary>
		private DSLogCommandEventHandler logCommand = null;
		/// <summary>
		/// 日志事件句柄
		/// </summary>
		public event DSLogCommandEventHandler LogCommand
		{
			add
			{
				DSLogCommandEventHandler oldHandler;
				DSLogCommandEventHandler assumed;
				// Lock-free add: a combined delegate is swapped in only if the field still holds
				// the delegate that was read. If another thread changed the field in between,
				// CompareExchange returns that other value and the loop retries from it.
				do
				{
					oldHandler = logCommand;
					DSLogCommandEventHandler newHandler = (DSLogCommandEventHandler)Delegate.Combine(oldHandler, value);
					assumed = System.Threading.Interlocked.CompareExchange(ref logCommand, newHandler, oldHandler);
				}
				while (assumed != oldHandler);
			}
			remove
			{
				DSLogCommandEventHandler oldHandler;
				DSLogCommandEventHandler assumed;
				// The same retry loop for removal, so concurrent adds and removes don't lose each
				// other's handlers.
				do
				{
					oldHandler = logCommand;
					DSLogCommandEventHandler newHandler = (DSLogCommandEventHandler)Delegate.Remove(oldHandler, value);
					assumed = System.Threading.Interlocked.CompareExchange(ref logCommand, newHandler, oldHandler);
				}
				while (assumed != oldHandler);
			}
		}

		/// <summary>
		/// Collects each distinct model once, in view-node order, and skips view nodes with no view
		/// and views on temp tables. An unset DataSource gives an empty list. Transactions and
		/// logging use this list, so a model shared by several views is handled once.
		/// </summary>
		private List<IGSPModel> BuildRefModels()
		{
			List<IGSPModel> refList = new List<IGSPModel>();
			if (DataSource == null)
			{
				return refList;
			}

			for (int i = 0; i < DataSource.ViewNodes.Count; ++i)
			{
				IGSPModel model = null;
				IGSPView view = DataSource.ViewNodes[i].ViewIntf;
				if ((view != null) && (view.Table.TableKind != TGSPTableKind.tkTempTable))
				{
					model = view.Table.Model;
				}
				if ((model != null) && !refList.Contains(model))
				{
					refList.Add(model);
				}
			}

			return refList;
		}

		/// <summary>
		/// 根据行号获取行节点,内部使用
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>相应的行节点,如果行号非法则返回null</returns>
		protected RowNode GetRowNode(int rowNo)
		{
			// Valid row numbers run from 0 to RowNodes.Count - 1. Anything else, including the -1
			// returned by the search helpers, gives null instead of an exception.
			if ((rowNo < 0) || (rowNo >= DataSource.RowNodes.Count))
			{
				return null;
			}
			else
			{
				return DataSource.RowNodes[rowNo];
			}
		}
		/// <summary>
		/// 检查行号是否合法
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <exception cref="BRITETIXException">
		/// <para>1 行号非法</para>
		/// </exception>
		protected void CheckRowNo(int rowNo)
		{
			// Same range as GetRowNode, but it throws; e.g. rowNo 7 with 5 rows throws with 7 in
			// the message.
			if ((rowNo < 0) || (rowNo >= DataSource.RowNodes.Count))
			{
				throw new BRITETIXException(SInvalidRowNo, rowNo);
			}
		}

		/// <summary>
		/// 检查视图是否合法
		/// </summary>
		/// <param name="AView">视图</param>
		/// <exception cref="BRITETIXException">
		/// <para>1 属性表不允许插入</para>
		/// <para>2 视图非法</para>
		/// </exception>
		protected void CheckView(IGSPView view)
		{
			// Property tables are rejected before the membership test.
			if (view.Table.TableKind == TGSPTableKind.tkPropTable)
			{
				throw new BRITETIXException(SPropTableCanNotInsert);
			}

			bool isFound = false;
			// Membership compares the view object held by each view node by reference.
			for (int i = 0; i < DataSource.ViewNodes.Count; ++i)
			{
				if (DataSource.ViewNodes[i].ViewIntf == view)
				{
					isFound = true;
					break;
				}
			}

			if (!isFound)
			{
				throw new BRITETIXException(SViewNoInDataSource);
			}
		}

		/// <summary>
		/// 检查行号数组是否合法
		/// </summary>
		/// <param name="rowNoArray">行号数组</param>
		/// <exception cref="BRITETIXException">
		/// <para>1 行号非法</para>
		/// </exception>
		protected void CheckRowNo(int[] rowNoArray)
		{
			// Throws for the first invalid entry in array order.
			for (int i = 0, l = rowNoArray.Length; i < l; i++)
			{
				CheckRowNo(rowNoArray[i]);
			}
		}

		/// <summary>
		/// 根据行号获取记录对象
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>相应的记录对象，如果行号非法则返回null</returns>
		protected IGSPRecord GetRecord(int rowNo)
		{
			return GetRowNode(rowNo).RecordIntf;
		}
		/// <summary>
		/// 根据行号数组获取多行记录
		/// </summary>
		/// <param name="rowNoArray">行号数组</param>
		/// <returns>行记录集,行号数组如果是null返回null,行号非法记录为null</returns>
		protected IGSPRecordList GetRecords(int[] rowNoArray)
		{
			// A null array gives an empty list from the engine.
			IGSPRecordList result = BRITETIXEngine.Instance().CreateRecordList();
			if (rowNoArray != null)
			{
				for (int i = 0, l = rowNoArray.Length; i < l; i++)
				{
					result.Add(GetRowNode(rowNoArray[i]).RecordIntf);
				}
			}
			return result;
		}

		/// <summary>
		/// 日志操作
		/// </summary>
		protected void DoLogCommand()
		{
			// Without subscribers nothing is done, and the model list is not built.
			if (logCommand == null)
			{
				return;
			}

			List<IGSPModel> refList = BuildRefModels();
			IGSPModel model = null;
			// The current view's model is preferred, even for a temp table. Otherwise the first
			// collected model is used. If the current view's table has no model, no event is
			// raised even when other models exist.
			if (DataSource.CurrentViewNode != null)
			{
				model = DataSource.CurrentViewNode.ViewIntf.Table.Model;
			}
			else if (refList.Count > 0)
			{
				model = refList[0];
			}

			if (model != null)
			{
				logCommand(this, new DSLogCommandEventArgs(model));
			}
		}

		/// <summary>
		/// Stands for the remote table mode, whose models delay observer notifications and run
		/// transactions. Every model of this engine does both; only a table without a model
		/// (a free temp table) does not.
		/// </summary>
		private static bool InRemoteMode(IGSPModel model)
		{
			return model != null;
		}

		/// <summary>
		/// 开始数据源更新
		/// </summary>
		protected void BeginUpdate()
		{			
			// Each view node's model gets one BeginLockObservers call, so a model shared by two
			// views is locked twice. EndUpdate walks the same view nodes and makes the matching
			// EndLockObservers calls, as long as the nodes haven't changed in between.
			for (int i = 0; i < DataSource.ViewNodes.Count; ++i)
			{
				if (InRemoteMode(DataSource.ViewNodes[i].TableIntf.Model))
				{
					DataSource.ViewNodes[i].TableIntf.Model.BeginLockObservers();
				}
			}
		}
		/// <summary>
		/// 结束数据源更新,由于在Remote模式下经常会通过延迟刷新的方法来执行
		/// 绝大部分和数据集有关的操作，但这还是会出现触发视图观察者无法
		/// 更新数据源的情况。在这种情况下，需要判断数据集是否处于延迟
		/// 刷新的状态，如果不是则主动触发数据源的更新
		/// </summary>
		protected void EndUpdate()
		{
			// Set when any view's table has no model; such tables get no observer locking, so the
			// whole data source is rebuilt afterwards instead.
			bool isDelayDirty = false;
			for (int i = 0; i < DataSource.ViewNodes.Count; ++i)
			{
				if (!InRemoteMode(DataSource.ViewNodes[i].TableIntf.Model))
				{
					isDelayDirty = true;
				}
				else
				{
					DataSource.ViewNodes[i].TableIntf.Model.EndLockObservers();
				}
			}

			if (isDelayDirty)
			{
				DataSource.Rebuild();
			}
		}

		/// <summary>
		/// 开始事务处理
		/// </summary>
		protected void BeginTransaction()
		{
			// Each distinct model begins one transaction. EndTransaction and RollBack rebuild the
			// same list, so they close every begun transaction only if the views haven't changed
			// in between.
			List<IGSPModel> refList = BuildRefModels();
			for (int i = 0; i < refList.Count; ++i)
			{
				if (InRemoteMode(refList[i]))
				{
					refList[i].BeginTransaction();
				}
			}
		}

		/// <summary>
		/// 结束事务处理
		/// </summary>
		protected void EndTransaction()
		{
			List<IGSPModel> refList = BuildRefModels();
			for (int i = 0; i < refList.Count; ++i)
			{
				if (InRemoteMode(refList[i]))
				{
					refList[i].EndTransaction();
				}
			}
		}

		/// <summary>
		/// 恢复事务处理
		/// </summary>
		protected void RollBack()
		{
			List<IGSPModel> refList = BuildRefModels();
			for (int i = 0; i < refList.Count; ++i)
			{
				if (InRemoteMode(refList[i]))
				{
					refList[i].Rollback();
				}
			}
		}

		/// <summary>
		/// 根据行号获取视图节点
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>视图节点，如果行号非法则返回null</returns>
		protected ViewNode GetViewNode(int rowNo)
		{
			// Same range rule as GetRowNode; returns the view node that the row belongs to.
			if ((rowNo < 0) || (rowNo >= DataSource.RowNodes.Count))
			{
				return null;
			}
			else
			{
				return DataSource.RowNodes[rowNo].ViewNode;
			}
		}
		/// <summary>
		/// 根据视图获取视图节点
		/// </summary>
		/// <param name="AView">视图</param>
		/// <returns>视图节点，如果视图不在数据源中则返回null</returns>
		protected ViewNode GetViewNode(IGSPView AView)
		{
            // Reference comparison; the first matching node wins.
            for (int i = 0, l = DataSource.ViewNodes.Count; i < l; i++)
			{
                if (DataSource.ViewNodes[i].ViewIntf == AView)
				{
					return DataSource.ViewNodes[i];
				}
			}
			return null;
		}

		/// <summary>
		/// 根据行号获取视图
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>视图接口，如果行号非法则返回null</returns>
		protected IGSPView GetView(int rowNo)
		{
			ViewNode node = this.GetViewNode(rowNo);
			if (node == null)
			{
				return null;
			}
			return node.ViewIntf;
		}
		/// <summary>
		/// 获取某个行的上一个同一视图的兄弟行
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个同一视图的兄弟行的行号，如果不存在则返回-1</returns>
		protected int GetPrevSiblingRowNo(IGSPView view, int rowNo)
		{
			// Walks back from the row above. A row with a smaller level is the parent and ends the
			// search, and deeper rows in between are descendants of earlier siblings. Example with
			// levels 0,1,1,0,1: row 2 finds row 1 if that row has the given view, and row 4 stops
			// at row 3 and gets -1.
			RowNode rowNode = GetRowNode(rowNo);

			for (int i = rowNo - 1; i >= 0; --i)
			{
				RowNode curRow = GetRowNode(i);
				if (curRow.Level < rowNode.Level)
				{
					return -1;
				}
				if ((curRow.Level == rowNode.Level) && (curRow.ViewNode.ViewIntf == view))
				{
					return i;
				}
			}

			return -1;
		}
		/// <summary>
		/// 获取某个行的上一个同一视图的兄弟行
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个同一视图的兄弟行对象，如果不存在则返回null</returns>
		protected RowNode GetPrevSibling(IGSPView view, int rowNo)
		{
			// A -1 from the search turns into null through GetRowNode.
			int brotherRowNo = this.GetPrevSiblingRowNo(view, rowNo);
			return GetRowNode(brotherRowNo);
		}
		/// <summary>
		/// 获取某个行在列表布局中顺序上一个同一视图的行
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个同一视图的行对象，如果不存在则返回null</returns>
		protected RowNode GetPrevSiblingByListStyle(IGSPView view, int rowNo)
		{
			int prevSiblingRowNo = this.GetPrevSiblingRowNoByListStyle(view, rowNo);
			if (prevSiblingRowNo < 0)
			{
				return null;
			}
			return this.GetRowNode(prevSiblingRowNo);
		}
		/// <summary>
		/// 获取某个行在列表布局中顺序上一个同一视图行的行号
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个同一视图的行对象的行号，如果不存在则返回-1</returns>
		protected int GetPrevSiblingRowNoByListStyle(IGSPView view, int rowNo)
		{
			// Ignores levels: any earlier row with the same view counts, whatever its depth or
			// parent.
			for (int i = rowNo - 1; i >= 0; --i)
			{
				if (this.GetView(i) == view)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// 获取某个行的父行
		/// </summary>
		/// <param name="parentView">父视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>父行的行号，如果不存在则返回-1</returns>
		protected int GetParentRowNo(IGSPView parentView, int rowNo)
		{
			// Finds the structural parent first, then rejects it if it belongs to another view
			// instead of searching further up.
			int parentRowNo = this.GetParentRowNo(rowNo);
			if (parentRowNo < 0)
			{
				return parentRowNo;
			}
			if (this.GetView(parentRowNo) != parentView)
			{
				return -1;
			}
			return parentRowNo;
		}
		/// <summary>
		/// 获取某个行的父行的行号
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>父行的行号，如果不存在则返回-1</returns>
		protected int GetParentRowNo(int rowNo)
		{
			// Returns the nearest earlier row with a smaller level. Example with levels 0,1,2,1:
			// row 3 skips rows 2 and 1 and returns 0, and a row at level 0 gets -1.
			RowNode rowNode = GetRowNode(rowNo);

			for (int i = rowNo - 1; i >= 0; --i)
			{
				if (GetRowNode(i).Level < rowNode.Level)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// 获取某个行的父行
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>父行对象，如果不存在则返回null</returns>
		protected RowNode GetParent(int rowNo)
		{
			int parentRowNo = this.GetParentRowNo(rowNo);
			return GetRowNode(parentRowNo);
		}
		/// <summary>
		/// 获取某个行的父行
		/// </summary>
		/// <param name="parentView">父视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>父行对象，如果父视图不正确或者不存在则返回null</returns>
		protected RowNode GetParent(IGSPView parentView, int rowNo)
		{
			RowNode parentRow = this.GetParent(rowNo);
			if (parentRow == null || parentRow.ViewNode.ViewIntf != parentView)
			{
				return null;
			}
			return parentRow;
		}
		/// <summary>
		/// 获取某个行的最后一个特定视图的孩子行
		/// </summary>
		/// <param name="view">孩子视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>最后一个孩子视图的行，如果不存在则返回null</returns>
		protected RowNode GetLastChild(IGSPView view, int rowNo)
		{
			// Scans the row's subtree, which ends at the first row whose level is not deeper. Only
			// rows one level deeper are direct children, and the last one with the given view is
			// kept. Example with levels 0,1,2,1,0 from row 0: rows 1 and 3 are children, row 2 is
			// a grandchild and row 4 ends the scan, so row 3 is returned if its view matches.
			RowNode rowNode = GetRowNode(rowNo);
			RowNode lastChild = null;

			for (int i = rowNo + 1; i < DataSource.RowNodes.Count; ++i)
			{
				RowNode curRow = GetRowNode(i);
				if (curRow.Level <= rowNode.Level)
				{
					return lastChild;
				}
				if ((curRow.Level <= rowNode.Level + 1) && (curRow.ViewNode.ViewIntf == view))
				{
					lastChild = curRow;
				}
			}
			return lastChild;
		}
		/// <summary>
		/// 获取某个行的第一个特定视图的孩子行
		/// </summary>
		/// <param name="view">孩子视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>第一个孩子视图的行，如果不存在则返回null</returns>
		protected RowNode GetFirstChild(IGSPView view, int rowNo)
		{
			// Same subtree scan as GetLastChild, but it returns at the first direct child with the
			// view. With levels 0,1,2,1 from row 0, that is row 1 if its view matches, otherwise
			// row 3.
			RowNode rowNode = GetRowNode(rowNo);

			for (int i = rowNo + 1; i < DataSource.RowNodes.Count; ++i)
			{
				RowNode curRow = GetRowNode(i);
				if (curRow.Level <= rowNode.Level)
				{
					return null;
				}
				if ((curRow.Level <= rowNode.Level + 1) && (curRow.ViewNode.ViewIntf == view))
				{
					return curRow;
				}
			}
			return null;
		}

        /// <summary>
        /// 判断孤立节点
        /// </summary>
        /// <param name="rowNo"></param>
        /// <returns></returns>
	    protected bool IsAloneRowNo(int rowNo)
        {
            return false;
        }

		/// <summary>
		/// 获取某个行的下一个同一视图的兄弟行
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>下一个同一视图的兄弟行，如果不存在则返回null</returns>
		protected RowNode GetNextSibling(IGSPView view, int rowNo)
		{
			int nextRowNo = GetNextSiblingRowNo(view, rowNo);
			return GetRowNode(nextRowNo);
		}
		/// <summary>
		/// 获取某个行的下一个同一视图的兄弟行的行号
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>下一个同一视图的兄弟行的行号，如果不存在则返回-1</returns>
		protected int GetNextSiblingRowNo(IGSPView view, int rowNo)
		{
			// Mirror of GetPrevSiblingRowNo going forward: a row with a smaller level closes the
			// parent's subtree and ends the search. Example with levels 0,1,2,1 from row 1: row 2
			// is deeper and skipped, and row 3 is returned if its view matches.
			RowNode rowNode = GetRowNode(rowNo);

			for (int i = rowNo + 1; i < DataSource.RowNodes.Count; ++i)
			{
				RowNode curRow = GetRowNode(i);
				if (curRow.Level < rowNode.Level)
				{
					return -1;
				}
				if ((curRow.Level == rowNode.Level) && (curRow.ViewNode.ViewIntf == view))
				{
					return i;
				}
			}
			return -1;
		}

        /// <summary>
        /// 获取某些行的后续兄弟行
        /// </summary>
        /// <param name="rowNo"></param>
        /// <returns></returns>
        protected List<RowNode> GetNextSiblingRowNodes(int rowNo, bool includeSelf)
        {
            // The row's own view is used for every sibling. Each sibling found becomes the start
            // of the next search, so the list follows row order. Rows of other views at the same
            // level are skipped without ending the search.
            List<RowNode> nextSi = new List<RowNode>();
            if (includeSelf)
                nextSi.Add(this.GetRowNode(rowNo));
            IGSPView view = this.GetView(rowNo);
            int nsiRowNo = this.GetNextSiblingRowNo(view, rowNo);
            while (nsiRowNo != -1)
            {
                nextSi.Add(this.GetRowNode(nsiRowNo));
                nsiRowNo = this.GetNextSiblingRowNo(view, nsiRowNo);
            }
            return nextSi;
        }

		/// <summary>
		/// 获取某个行的上一个特定视图的行
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个特定视图的行的行号，如果不存在则返回-1</returns>
		protected int GetPrevRowNo(IGSPView view, int rowNo)
		{
			// A level-blind backward search like GetPrevSiblingRowNoByListStyle; -1 when no
			// earlier row has the view.
			for (int i = rowNo - 1; i >= 0; --i)
			{
				if (GetView(i) == view)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// 判断指定行是否主从视图记录
		/// </summary>
		/// <param name="masterRowNo">主视图的行号</param>
		/// <param name="detailRowNo">从视图的行号</param>
		/// <returns>是否一对多</returns>
		protected bool IsMasterDetailView(int masterRowNo, int detailRowNo)
		{
			// The row's view serves as master and the row's view node as detail; detailRowNo must
			// be a valid row number, because the view node is dereferenced.
			return IsMasterDetailView(this.GetView(masterRowNo), this.GetViewNode(detailRowNo));
		}
		
		/// <summary>
		/// 判断两个视图是否满足主从视图关系
		/// </summary>
		/// <param name="masterView">主视图</param>
		/// <param name="detailViewNode">从视图的节点对象</param>
		/// <returns></returns>
		protected bool IsMasterDetailView(IGSPView masterView, ViewNode detailViewNode)
		{
			// True only when the detail node's parent view node holds exactly this view;
			// detailViewNode must not be null.
			return (detailViewNode.Parent != null) && (detailViewNode.Parent.ViewIntf == masterView);
		}

		/// <summary>
		/// 判断两个视图是否满足主从视图关系
		/// </summary>
		/// <param name="masterViewNode">主视图节点 </param>
		/// <param name="detailView">从视图对象 </param>
		/// <returns></returns>
		protected bool IsMasterDetailView(ViewNode masterViewNode, IGSPView detailView)
		{
			if(masterViewNode == null)
				return false;
			// Walks only the master node's direct children, so grandchildren don't count; a null
			// master or a node without children gives false.
			ViewNode curNode = masterViewNode.FirstChild;
			if(curNode == null)
				return false;
			do
			{
				if(curNode .ViewIntf == detailView)
					return true;
                curNode = curNode.NextSibling;
			}
			while(curNode != null);
			return false;
		}

		/// <summary>
		/// 获取某个行的上一个记录的行号
		/// </summary>
		/// <param name="rowNo">行号</param>
		/// <returns>上一个记录的行号，如果不存在则返回-1</returns>
		protected int GetPrevRecordRowNo(int rowNo)
		{
			// Pure arithmetic: 0 gives -1 and 5 gives 4; the row's content and view are not looked
			// at.
			int result = rowNo - 1;
			if (result < 0)
			{
				result = -1;
			}
			return result;
		}
		/// <summary>
		/// 检索一个视图中特定表的外键字段的顺序号
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="masterTableName">特定表的表名</param>
		/// <returns>特定表的外键字段的顺序号，如果没有找到则返回-1</returns>
		public int GetForeignKeyIndex(IGSPView view, string masterTableName)
		{
			// Finds the foreign key that references the named master table, then turns its field
			// name into a position in the table's field list.
			IGSPForeignKeyFieldSchema fkSchema = view.Table.TableSchema.FindForeignKey(masterTableName);
			if (fkSchema == null)
			{
				return -1;
			}
			return view.Table.TableSchema.FieldSchemas.IndexOf(fkSchema.FieldName);
		}

		/// <summary>
		/// 设置视图的父键外的其他外键
		/// </summary>
		/// <param name="view">视图</param>
		/// <param name="record">记录对象</param>
		protected void DoSetOtherForeignKey(IGSPView view, IGSPRecord record)
		{
			// Copies foreign keys that the record shares with its parent record. The parent is the
			// master row that the view node's foreign key points to. Each further foreign key
			// field of the record that is null takes the parent's value for the same master table,
			// while keys to the master table itself or to the view's own table are left alone.
			// Example: a line under an order, both with a key to a customer table, takes the
			// order's customer id when its own is empty.
			ViewNode viewNode = this.GetViewNode(view);
			if (viewNode.Parent == null)
			{
				return;
			}
			int parentKeyIndex = viewNode.ForeignKeyIndex;
			if (parentKeyIndex == -1)
			{
				return;
			}
			// Without a parent id there is no parent record to copy from.
			if (record.GetIsNullOf(parentKeyIndex))
			{
				return;
			}
			IGSPView masterView = viewNode.Parent.ViewIntf;
			// The parent is looked up in the master table's index on the primary key field named
			// by the view node, using the integer value of the record's parent key.
			IGSPIndexFile parentIndex = masterView.Table.IndexFiles.Find(viewNode.MasterPrimaryKeyFieldName);
			object id = record.GetAsIntegerOf(parentKeyIndex);
			IGSPRecord parentRecord = parentIndex.Find(id);
			if (parentRecord == null)
			{
				return;
			}
			for (int i = 0; i < view.Table.TableSchema.FieldSchemas.Count; ++i)
			{
				IGSPFieldSchema field = view.Table.TableSchema.FieldSchemas[i];
				if (field.FieldKind != TGSPFieldKind.fkForeignKey)
				{
					continue;
				}
				string masterTableName = ((IGSPForeignKeyFieldSchema)field).MasterTableName;
				if ((string.Compare(masterTableName, masterView.Table.FullName, true) == 0) ||
					(string.Compare(masterTableName, view.Table.FullName, true) == 0))
				{
					continue;
				}
				int masterForeignKeyIndex = this.GetForeignKeyIndex(masterView, masterTableName);
				if (masterForeignKeyIndex == -1)
				{
					continue;
				}
				parentKeyIndex = this.GetForeignKeyIndex(view, masterTableName);
				// Copies only when the parent has a value and the record's own field is still
				// null, so values already set are kept.
				if (parentRecord.GetIsNullOf(masterForeignKeyIndex) || !record.GetIsNullOf(parentKeyIndex))
				{
					continue;
				}
				record.SetAsInteger(record.GetFields(parentKeyIndex).FieldName, parentRecord.GetAsIntegerOf(masterForeignKeyIndex));
			}
		}

		/// <summary>
		/// 获取视图的父键在父视图中的字段序号
		/// </summary>
		/// <param name="view">视图对象</param>
		/// <returns>父键外键的顺序号，如果视图没有父视图则返回 -1</returns>
		protected int GetParentKeyIndex(IGSPView view)
		{
			// Returns the ParentKeyIndex stored on the first view node holding this view.
			for (int i = 0; i < DataSource.ViewNodes.Count; ++i)
			{
				if (DataSource.ViewNodes[i].ViewIntf == view)
				{
					return DataSource.ViewNodes[i].ParentKeyIndex;
				}
			}
			return -1;
		}

		/// <summary>
		/// 判断ViewNode的兄弟节点是否包含view对象
		/// </summary>
		/// <param name="viewNode"></param>
		/// <param name="view"></param>
		/// <returns></returns>
		protected bool IsSiblingView(ViewNode viewNode, IGSPView view)
		{
			if (viewNode == null)
			{
				return false;
			}

			// Checks siblings in both directions but not viewNode itself, so passing the node's
			// own view gives false unless another sibling holds it too.
			ViewNode tmpNode = viewNode.PrevSibling;
			while (tmpNode != null)
			{
				if (tmpNode.ViewIntf == view)
				{
					return true;
				}
				tmpNode = tmpNode.PrevSibling;
			}

            tmpNode = viewNode.NextSibling;
			while (tmpNode != null)
			{
				if (tmpNode.ViewIntf == view)
				{
					return true;
				}
				tmpNode = tmpNode.NextSibling;
			}

			return false;
		}

		/// <summary>
		/// 获取关联视图行号
		/// </summary>
		/// <param name="rowno">行号</param>
		/// <returns></returns>
		protected int GetAssocRowNo(int rowno)
		{
			// Returns the row number unchanged when it is valid, otherwise -1.
			RowNode r = GetRowNode(rowno);

			if (r == null)
			{
				return -1;
			}
			return rowno;
		}

		/// <summary>
		/// 根据ID查询Table对象
		/// </summary>
		/// <param name="table">表对象</param>
		/// <param name="id">ID的值</param>
		/// <returns>记录对象</returns>
		protected IGSPRecord FindRecordByID(IGSPTable table, int id)
		{
			// Boxed to object for the index's Find.
			object vid = id;

			return table.PrimaryIndexFile.Find(vid);
		}

		/// <summary>
		/// 获取与子结点视图对应的父结点对象
		/// </summary>
		/// <param name="masterView">父结点对应的主视图</param>
		/// <param name="rowno">子结点所在的位置</param>
		/// <returns>相应父结点行对象</returns>
		protected IGSPRecord GetParentRecord(IGSPView masterView, int rowno)
		{
			// Reads the row's foreign key at the position stored on the row's view node and looks
			// that id up in masterView's primary index. A null key gives null, and rowno must be a
			// valid row number.
			RowNode r = GetRowNode(rowno);
			int index = GetViewNode(rowno).ForeignKeyIndex;
			IGSPRecord pr = null;

			if (!r.RecordIntf.GetFields(index).IsNull)
			{
				int ID = r.RecordIntf.GetFields(index).AsInteger;
				pr = FindRecordByID(masterView.Table, ID);
			}
			return pr;
		}

		/// <summary>
		/// 获取相应的结点是否有孩子结点
		/// </summary>
		/// <param name="view">相应的结点视图</param>
		/// <param name="rowno">所在的行号</param>
		/// <returns>是否有孩子结点表示</returns>
		public bool GetHasChild(IGSPView view, int rowno)
		{
			// Only direct children of the given view count; a deeper descendant of that view does
			// not.
			return GetFirstChild(view, rowno) != null;
		}

		static public int GetInsertIndex(IGSPView view, IGSPRecord record, bool isBefore)
		{
			int insertIndex;
			// For a table, the record's RecNo is the position: RecNo 4 gives 4 before or 5 after.
			// For another view the position comes from IndexOf, and a record not in the view stays
			// -1 in both modes.
			if (view is IGSPTable)
			{
				if (isBefore)
				{
					insertIndex = record.RecNo;
				}
				else
				{
					insertIndex = record.RecNo + 1;
				}
			}
			else
			{
				insertIndex = view.IndexOf(record);
				if ((insertIndex != -1) && (!isBefore))
				{
					insertIndex += 1;
				}
			}

			return insertIndex;
		}

		protected int MinRowNo()
		{
			return 0;
		}

		protected int MaxRowNo()
		{
			// -1 when there are no rows.
			int maxRowNo = DataSource.RowNodes.Count - 1;
			return maxRowNo;
		}

		/// <summary>
		/// 获取相应视图下一条记录
		/// </summary>
		/// <param name="AView">视图</param>
		/// <param name="ARowNo">指定的行</param>
		/// <returns>下一条记录,如果不存在返回-1</returns>
		public int  GetNextRecord(IGSPView AView, int ARowNo)
		{
			int result = -1;

			// Starts at ARowNo itself, so a row that already has AView is returned as is. Example:
			// with AView at rows 1 and 3 of 5 rows, ARowNo 2 gives 3 and ARowNo 4 gives -1.
			// Negative start positions are passed over by the null check.
			for (int i = ARowNo; i <= MaxRowNo(); i ++)
			{
				if (GetRowNode(i) != null)
					if (GetView(i) == AView)
					{
						return  result = i;
					}
			}
			return result;
		}
	}
}
