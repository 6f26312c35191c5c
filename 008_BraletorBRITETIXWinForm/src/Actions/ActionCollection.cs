/*
 * Keeps each Action's ActionList reference in line with membership. Inserting or replacing an item
 * points it at the owning list, while removing, replacing or clearing sets the outgoing items'
 * reference to null.
 */
using System.Collections.ObjectModel;

namespace Braletor.BRITETIX.WinForm.Actions
{
    /// <summary>
    /// Action集合
    /// </summary>
    public class ActionCollection : Collection<Action>
    {
        // Private fields
        private ActionList parent;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="parent">ActionList</param>
        public ActionCollection(ActionList parent)
        {
            this.parent = parent;
        }


        public ActionList Parent
        {
            get
            {
                return this.parent;
            }
        }
        /// <summary>
        /// Hides Collection&lt;T&gt;.Add, so duplicates are skipped only when called through an
        /// ActionCollection reference. base.Add goes through InsertItem, which sets ActionList
        /// again.
        /// </summary>
        public void Add(Action item)
        {
            if (!Contains(item))
            {
                item.ActionList = this.Parent;
                base.Add(item);
            }
        }

        protected override void ClearItems()
        {
            foreach (Action item in this)
            {
                item.ActionList = null;
            }
            base.ClearItems();
        }

        protected override void InsertItem(int index, Action item)
        {
            base.InsertItem(index, item);
            item.ActionList = this.Parent;
        }

        protected override void RemoveItem(int index)
        {
            this[index].ActionList = null;
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, Action item)
        {
            if (this.Count > index)
            {
                this[index].ActionList = null;
            }
            base.SetItem(index, item);
            item.ActionList = this.Parent;
        }
    }
}
