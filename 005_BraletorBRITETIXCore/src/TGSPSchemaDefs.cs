/*
 * Abstract ordered list of schema definitions, with lookup by code or alias. Clear, Delete,
 * DoInsert and Move first call CheckCanModify, then change the list, discard the code hash and
 * raise OnSchemaChanged. The hash is built by Compile or BuildCodeHash, and IndexOf uses it when
 * present; without it, IndexOf scans ignoring case. Subclasses supply CreateSchemaDef, and may
 * override CheckUniqueCode and HandleException to add checks and error messages.
 */
namespace Braletor.BRITETIX.Core
{
    using Braletor.Common;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 数组方式存储的元数据的基类，比如字段、查询参数、查询汇总项、查询变量的定义的集合均继承此类
    /// </summary>
    public unsafe abstract class TGSPSchemaDefs : ICollection<TGSPSchemaDef>
    {
        /// <summary>
        /// 表模式定义
        /// </summary>
        internal TGSPTableSchema FOwner;
        /// <summary>
        /// 编码的Hash表
        /// </summary>
        private BraletorHashtable FCodeHash;
        /// <summary>
        /// Assigned here and again in the parameterless constructor; either way the list starts
        /// empty.
        /// </summary>
        private List<TGSPSchemaDef> FList = new List<TGSPSchemaDef>();

        public TGSPSchemaDefs()
        {
            this.FList = new List<TGSPSchemaDef>();
        }
        /// <summary>
        /// With the parameterless constructor FOwner stays null. The base CheckCanModify,
        /// OnSchemaChanged and Owner then need an override, because they rely on it.
        /// </summary>
        public TGSPSchemaDefs(TGSPTableSchema AOwner)
            : this()
        {
            this.FOwner = AOwner;
        }


        protected abstract TGSPSchemaDef CreateSchemaDef();

        /// <summary>
        /// 获取数量
        /// </summary>
        public int Count
        {
            get
            {
                return this.FList.Count;
            }
        }
        /// <summary>
        /// 获取对应下标的对象
        /// AIndex为下标
        /// </summary>
        public TGSPSchemaDef this[int AIndex]
        {
            get
            {
                // An index below 0 or at Count or above goes to HandleException with id 0.
                if ((AIndex < 0) || (AIndex >= this.Count))
                    this.HandleException(0, null, "");

                return this.FList[AIndex];
            }
        }


        /// <summary>
        /// 编译
        /// </summary>
        public virtual void Compile()
        {
            // 保证已经创建
            if (this.FCodeHash == null)
                this.BuildCodeHash();

            // 编译子对象
            for (int i = 0; i < this.Count; i++)
            {
                // Definitions compile only after the code hash exists. The subclass uniqueness
                // hook runs last, once every item has compiled.
                this[i].Compile();
            }

            // 检查名称编码的惟一性
            this.CheckUniqueCode();
        }

        /// <summary>
        /// 表方案
        /// </summary>
        public TGSPTableSchema Owner
        {
            get
            {
                return this.FOwner;
            }
        }



        /// <summary>
        /// 创建编码寻址用的HashList
        /// </summary>
        public void BuildCodeHash()
        {
            if (this.FCodeHash != null)
                this.FCodeHash = null;

            // Each code, and each non-empty alias, maps to its index. Example: A with code X and
            // alias Y, then B with code Y, gives X to 0 and Y to 0, and B's Y is sent as id 11. An
            // empty code is sent as id 10 and the alias is still processed. The base handler
            // ignores ids 10 to 12, so only subclasses that handle them stop the build.
            this.FCodeHash = new BraletorHashtable();
            for (int i = 0; i < this.Count; i++)
            {
                string str = this[i].Code;
                if (string.IsNullOrEmpty(str))
                {
                    this.HandleException(10, this[i], "");
                }
                else if (!this.FCodeHash.ContainsKey(str))
                {
                    this.FCodeHash[str] = i;
                }
                else
                {
                    this.HandleException(11, this[i], "");
                }

                if (!string.IsNullOrEmpty(this[i].AliasCode))
                {
                    str = this[i].AliasCode;
                    if (!this.FCodeHash.ContainsKey(str))
                    {
                        this.FCodeHash[str] = i;
                    }
                    else
                    {
                        this.HandleException(12, this[i], "");
                    }
                }
            }
        }
        /// <summary>
        /// 检测是否可以进行修改
        /// </summary>
        public virtual void CheckCanModify()
        {
            // The base check goes to the owning table schema.
            this.FOwner.CheckCanModify();
        }
        /// <summary>
        /// 检测名称编码的惟一性，多层的情况下，检测与上级名称编码是否惟一性
        /// 由子类实现
        /// </summary>
        protected virtual void CheckUniqueCode()
        {
        }

        /// <summary>
        /// 清空列表
        /// </summary>
        public virtual void Clear()
        {
            // Every structural edit keeps the same order: permission check, change, drop the hash,
            // then notify.
            this.CheckCanModify();
            this.FList.Clear();
            this.FreeCodeHash();
            this.OnSchemaChanged();
        }
        /// <summary>
        /// 删除指定下标的对象
        /// </summary>
        /// <param name="AIndex">下标</param>
        public virtual void Delete(int AIndex)
        {
            this.CheckCanModify();
            if ((AIndex < 0) || (AIndex >= this.Count))
                this.HandleException(0, null, "");

            this.FList.RemoveAt(AIndex);
            this.FreeCodeHash();
            this.OnSchemaChanged();
        }
        /// <summary>
        /// 根据编码查找，若找到则删除
        /// </summary>
        /// <param name="ACode">编码</param>
        public void Remove(string ACode)
        {
            // An unknown code gives index -1, which Delete passes to HandleException with id 0.
            this.Delete(this.IndexOf(ACode));
        }
        /// <summary>
        /// 查找关联名称的对象，若未找到则返回null
        /// </summary>
        /// <param name="ACode"></param>
        /// <returns></returns>
        protected TGSPSchemaDef DoFind(string ACode)
        {
            // Returns null when neither a code nor an alias matches.
            int num = this.IndexOf(ACode);
            if (num == -1)
                return null;

            return this.FList[num];
        }

        /// <summary>
        /// 根据指定类的类型插入指定下标位置，-1则表示追加在最后
        /// </summary>
        /// <param name="AIndex">下标</param>
        /// <returns></returns>
        protected int DoInsert(int AIndex)
        {
            this.CheckCanModify();
            int num;
            TGSPSchemaDef item = this.CreateSchemaDef();
            // Any index out of range, including -1 or Count, appends; otherwise the item is
            // inserted before the one at AIndex. Example: with Count 3, AIndex 1 inserts at 1 and
            // returns 1, while AIndex 5 appends and returns 3.
            if ((AIndex < 0) || (AIndex >= this.Count))
            {
                this.FList.Add(item);
                num = this.FList.Count - 1;
            }
            else
            {
                this.FList.Insert(AIndex, item);
                num = AIndex;
            }

            // The hash must go because indexes after the insertion point have shifted.
            this.FreeCodeHash();
            this.OnSchemaChanged();
            return num;
        }
        /// <summary>
        /// 释放编码寻址的HashList
        /// </summary>
        public void FreeCodeHash()
        {
            // IndexOf falls back to a linear scan until the hash is built again.
            this.FCodeHash = null;
        }
        /// <summary>
        /// 并将指定下标的对象移动到指定的下标位置
        /// AFromIndex：源下标
        /// AToIndex：目标下标
        /// </summary>
        /// <param name="AFromIndex">源下标</param>
        /// <param name="AToIndex">目标下标</param>
        public virtual void Move(int AFromIndex, int AToIndex)
        {
            this.CheckCanModify();
            if ((AFromIndex < 0) || (AFromIndex >= this.Count))
                this.HandleException(0, null, "");

            if ((AToIndex < 0) || (AToIndex >= this.Count))
                this.HandleException(0, null, "");

            // Moving to the same place changes nothing and skips both the hash reset and the
            // notice.
            if (AFromIndex == AToIndex)
                return;

            if (AFromIndex != AToIndex)
            {
                if ((AToIndex < 0) || (AToIndex >= this.FList.Count))
                    throw new System.Exception(string.Format("List index out of bounds {0}", AToIndex));

                // Remove then insert: moving 0 to 2 in A, B, C gives B, C, A.
                TGSPSchemaDef schemaDef = this.FList[AFromIndex];
                this.FList.RemoveAt(AFromIndex);
                this.FList.Insert(AToIndex, schemaDef);
            }

            this.FreeCodeHash();
            this.OnSchemaChanged();

        }

        /// <summary>
        /// 当表方案元数据定义改变时
        /// 提供出去，可由用户部分方法
        /// </summary>
        public virtual void OnSchemaChanged()
        {
            // Forwards the notice to the owning table schema.
            this.FOwner.OnSchemaChanged();
        }

        /// <summary>
        /// 异常处理,用来处理异常
        /// AExceptionID: 异常编号id
        /// ASchemaDef: 异常所对应的构架定义项
        /// exception : 异常字符串
        /// ex : 异常对象
        /// </summary>
        public virtual void HandleException(int AExceptionID, TGSPSchemaDef ASchemaDef = null, string exception = "", System.Exception ex = null)
        {
            // Only id 0 is handled here. All other ids are ignored unless a subclass handles them.
            switch (AExceptionID)
            {
                case 0://下标访问越界
                    BRITETIXException.BRITETIXTableSchemaError("下标访问越界", this.FOwner, 50, ex);
                    break;
                default:
                    break;
            }
            return;
        }

        /// <summary>
        /// 根据编码查下标位置
        /// ACode为编码字符串
        /// </summary>
        /// <param name="ACode">编码名称</param>
        /// <returns></returns>
        public int IndexOf(string ACode)
        {
            if (this.FCodeHash != null)
            {
                // With a hash, a miss returns -1 and does not fall back to the scan.
                object obj2 = this.FCodeHash[ACode];
                if (obj2 != null)
                    return (int)obj2;

            }
            else
            {
                for (int i = 0; i < this.Count; i++)
                {
                    TGSPSchemaDef target = this[i];
                    // The scan ignores case, matches either the code or the alias, and returns the
                    // first hit.
                    if ((string.Compare(target.Code, ACode, true) == 0) || (string.Compare(target.AliasCode, ACode, true) == 0))
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// These ICollection members work on the list directly: no modify check and no change
        /// notice; changes drop the code hash.
        /// </summary>
        public void Add(TGSPSchemaDef item)
        {
            this.FList.Add(item);
            this.FreeCodeHash();
        }

        public bool Contains(TGSPSchemaDef item)
        {
            return this.FList.Contains(item);
        }

        public void CopyTo(TGSPSchemaDef[] array, int arrayIndex)
        {
            this.FList.CopyTo(array, arrayIndex);
        }

        public bool Remove(TGSPSchemaDef item)
        {
            // The hash is dropped even when the item turns out not to be in the list.
            this.FreeCodeHash();
            return this.FList.Remove(item);
        }

        public IEnumerator<TGSPSchemaDef> GetEnumerator()
        {
            return this.FList.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.FList.GetEnumerator();
        }
    }
}
