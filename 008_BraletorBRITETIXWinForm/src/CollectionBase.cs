using System;

namespace Braletor.BRITETIX.WinForm
{
    /// <summary>
    /// 集合基类
    /// </summary>
    /// <typeparam name="T">W:类型</typeparam>
    public class CollectionBase<T> : System.Collections.CollectionBase
    {
        /// <summary>
        /// 获取或设置指定索引处的元素
        /// </summary>
        /// <param name="index">W:指定的索引</param>
        /// <returns>T:返回对应类型</returns>
        public virtual T this[int index]
        {
            get
            {
                return (T)InnerList[index];
            }

            set
            {
                InnerList[index] = value;
            }
        }

        /// <summary>
        /// 搜索指定对象并返回整个集合中第一个匹配项的从零开始的索引
        /// </summary>
        /// <param name="item">W:搜索元素</param>
        /// <returns>T:返回对应元素索引</returns>
        public virtual int IndexOf(T item)
        {
            return InnerList.IndexOf(item);
        }

        /// <summary>
        /// 将元素插入 CollectionBase 实例中的指定索引处
        /// </summary>
        /// <param name="index">W:元素的插入位置 </param>
        /// <param name="item">W:要插入的元素</param>
        public virtual void Insert(int index, T item)
        {
            // Any index outside the range, including Count itself or a negative one, appends
            // instead of throwing.
            if ((index < 0) || (index >= Count))
            {
                Add(item);
                return;
            }
            InnerList.Insert(index, item);
        }

        /// <summary>
        /// 将指定对象添加到集合的结尾处
        /// </summary>
        /// <param name="item">W:该指定对象 </param>
        /// <returns>T:返回该对象位置</returns>
        public virtual int Add(T item)
        {
            return InnerList.Add(item);

        }

        /// <summary>
        /// 从 CollectionBase 实例中移除特定元素的第一个匹配项
        /// </summary>
        /// <param name="item">W:特定元素 </param>
        public virtual void Remove(T item)
        {
            InnerList.Remove(item);
        }

        /// <summary>
        /// 从集合中删除指定对象
        /// </summary>
        /// <param name="index">W:该指定的对象  </param>
        public virtual void Delete(int index)
        {
            InnerList.RemoveAt(index);
        }

        /// <summary>
        /// 将集合中的一项移动到指定索引处
        /// </summary>
        /// <param name="formIndex">W:其原来的索引   </param>
        /// <param name="toIndex">W:要移动到的索引  </param>
        public virtual void Move(int formIndex, int toIndex)
        {
            T tmpItem = this[formIndex];
            // Shifts the items between the two positions by one step, then puts the moved item in
            // place; for example, moving 1 to 3 in [a,b,c,d] gives [a,c,d,b]. Equal indexes change
            // nothing.
            if (formIndex < toIndex)
            {
                for (int i = formIndex; i < toIndex; i++)
                {
                    this[i] = this[i + 1];
                }
                this[toIndex] = tmpItem;
            }
            else if (formIndex > toIndex)
            {
                for (int i = formIndex; i > toIndex; i--)
                {
                    this[i] = this[i - 1];
                }
                this[toIndex] = tmpItem;
            }
        }

        /// <summary>
        /// 将集合中的一项移动到指定索引处
        /// </summary>
        /// <param name="item">W:需要移动的项 </param>
        /// <param name="index">W:要移动到的索引号，和Move方法不同，Move方法第二个参数是该项的实际索引号，而
        /// 该参数的真实索引号是插入点后新的In项的索引号   </param>
        public virtual void MoveItemTo(T item, int index)
        {

            // Only an index that is too high is rejected here; an item that is not found gives -1
            // and makes Move throw.
            if (index >= Count)
            {
                throw new ArgumentException("试图移动到的索引超出了集合范围!");
            }
            int curIndex = IndexOf(item);
            Move(curIndex, index);
        }
    }
}
