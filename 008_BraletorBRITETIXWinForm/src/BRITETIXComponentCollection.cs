/*
 * Holds the child components of one owner and keeps each child's Owner in step with membership.
 * Inserting a child sets its Owner to the collection's owner, while removing or clearing sets it
 * to null. Add ignores duplicates and puts Control items at the front. Find matches names without
 * regard to case.
 */
using System;
using System.Collections;
using Braletor.BRITETIX.Core;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// GSP子组件集合。
    /// </summary>
    public class BRITETIXComponentCollection : CollectionBase
    {
		private IGSPComponent _owner;

		/// <summary>
		/// 构造函数。
		/// </summary>
		/// <param name="owner">拥有者</param>
		public BRITETIXComponentCollection(IGSPComponent owner)
		{
			_owner = owner;
		}

        /// <summary>
		/// 获取指定索引处的组件。
        /// </summary>
		public IGSPComponent this[int index]
        {
			get { return (IGSPComponent)InnerList[index]; }
			set { InnerList[index] = value; }
        }

		/// <summary>
		/// 查找指定组件在集合中的序号。
		/// </summary>
		public int IndexOf(IGSPComponent item)
		{
			return InnerList.IndexOf(item);
		}

		/// <summary>
		/// 添加一个组件到集合中。
		/// </summary>
		/// <returns>返回组件在列表中的索引号</returns>
		public int Add(IGSPComponent item)
		{
			// An item already present keeps its position and returns that index, so it never
			// appears twice.
			int p = IndexOf(item);
			if (p != -1)
				return p;

			// 如果是Control那么强制保证Control在最顶端以防止遮挡了其它组件。
			if (item is System.Windows.Forms.Control)
			{
				// Goes through List rather than InnerList so OnInsertComplete runs and sets Owner.
				// Each new Control pushes earlier ones back, so the most recently added Control
				// sits at index 0.
				List.Insert(0, item);
				return 0;
			}
			else return List.Add(item);
		}

		/// <summary>
		/// 移除组件。
		/// </summary>
		public void Remove(IGSPComponent item)
		{
			// List.RemoveAt is used so that OnRemoveComplete clears the Owner; an absent item is a
			// no-op.
			int index = InnerList.IndexOf(item);
			if (index >= 0)
				List.RemoveAt(index);
		}
        
		/// <summary>
		/// 当clear后更防止clear掉parent后遗留的内存未释放
		/// </summary>
		protected override void OnClear()
		{
			// Owners are cleared here because no per-item removal hook fires for Clear, and the
			// items are gone afterwards.
			for (int i = Count - 1; i >= 0; --i)
				this[i].Owner = null;
			
			base.OnClear();
		}

		/// <summary>
		/// 当添加完组件后。
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			IGSPComponent component = value as IGSPComponent;
			// Values that are not IGSPComponent are stored without an owner being set.
			if (component != null) component.Owner = _owner;
            
			base.OnInsertComplete(index, value);
		}

		/// <summary> 
		/// 当移除组件后。
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			IGSPComponent component = value as IGSPComponent;
			if (component != null) component.Owner = null;
            
			base.OnRemoveComplete(index, value);
		}

		/// <summary>
		/// 查找子组件。
		/// </summary>
		/// <param name="name">名称</param>
		/// <returns>返回找到的子组件</returns>
		public IGSPComponent Find(string name)
		{
			for (int i=0; i<Count; i++)
			{
				// Compares case-insensitively in list order, so the first match wins; Controls
				// come first in that order.
				if (String.Compare(this[i].Name, name, true) == 0)
					return this[i];
			}
			return null;
		}

		/// <summary>
		/// 获取子组件数组。
		/// </summary>
		/// <returns>返回子组件数组</returns>
		public IGSPComponent[] ToArray()
		{
			// Returns a snapshot copy, so later changes to the collection do not affect it.
			IGSPComponent[] tobjs = new IGSPComponent[Count];
			for (int i=0; i<Count; i++)
			{
				tobjs[i] = this[i];
			}
			return tobjs;
		}
	}
}
