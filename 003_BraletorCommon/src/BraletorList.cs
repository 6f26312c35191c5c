using System;
using System.Collections.Generic;

namespace Braletor.Common
{
    public class BraletorList<T> : List<T>
    {
        /// <summary>
        /// 描述：替换List<T>的Add方法而增加了返回该项对应的下标的功能
        /// </summary>
        /// <param name="AItem">T</param>
        /// <returns>该项对应的下标</returns>
        public virtual Int32 Add(T AItem)
        {
            // Declared without override, this Add hides List<T>.Add, so calls through a List<T>
            // reference skip it. The returned index is Count - 1 after appending.
            base.Add(AItem);
            return base.Count - 1;
        }

        /// <summary>
        /// 描述：用于删除指定位置的Item
        /// </summary>
        /// <param name="AIndex">要删除的下标</param>
        public void Delete(Int32 AIndex)
        {
            base.RemoveAt(AIndex);
        }

        /// <summary>
        /// 描述：交换两个单元的值
        /// </summary>
        /// <param name="AIndex1">要交换的下标1</param>
        /// <param name="AIndex2">要交换的下标2</param>
        public void Exchange(Int32 AIndex1, Int32 AIndex2)
        {
            // Equal indexes leave the list unchanged.
            T itemTemp = base[AIndex1];
            base[AIndex1] = base[AIndex2];
            base[AIndex2] = itemTemp;
        }

        /// <summary>
        /// 描述：移动对象，即从当前位置删除后添加到目标位置，其它项的顺序会发生变化
        /// </summary>
        /// <remarks>
        /// [被移动对象]Remove(AFromIndex)=[其它移动对象]
        /// [被移动对象]Insert(AToIndex, [被移动对象])=[其它被移动对象]
        /// </remarks>
        /// <param name="AFromIndex">对象在集合中的下标</param>
        /// <param name="AToIndex">目标位置的下标</param>
        public void Move(Int32 AFromIndex, Int32 AToIndex)
        {
            // AToIndex counts positions after the removal: Move(1, 3) on [A,B,C,D] gives
            // [A,C,D,B]. Valid targets are 0..Count-1.
            T item = this[AFromIndex]; //被移动对象

            this.RemoveAt(AFromIndex); //删除，其它对象的Index会发生变化
            base.Insert(AToIndex, item); //移动
        }

        /// <summary>
        /// 描述：按值从列表中删除Item，实际上是替换了List<T>的Remove
        /// </summary>
        /// <param name="AItem">T</param>
        public virtual void Remove(T AItem)
        {
            // Like Add, this hides the base method, and it removes only the first equal item.
            base.Remove(AItem);
        }
    }
}
