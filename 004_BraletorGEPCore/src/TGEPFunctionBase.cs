/*
 * Root of all functions and operators. It holds the data type center that each instance uses for
 * type matching and for its null policy. It also declares the name, catalog, function type,
 * priority and result type members that subclasses supply.
 */
namespace Braletor.GEP.Core
{
    // 自定义函数基础类
    public abstract class TGEPFunctionBase : IGEPCustomFunction
    {
        // 所属数据类型中心
        private IGEPDataTypeCenter FDataTypeCenter;
        /// <summary>
        /// Most MatchParam overrides, and CheckAnsiNulls, read this without a null check, so it
        /// must be set before either is used.
        /// </summary>
        public IGEPDataTypeCenter DataTypeCenter
        {
            get { return FDataTypeCenter; }
            set { FDataTypeCenter = value; }
        }

        // 函数术语
        public abstract string Name { get; }
        // 函数分类
        public virtual string Catalog
        {
            get { return "未分类"; }
        }
        public virtual string Description
        {
            get { return string.Empty; }
        }
        // 函数类型
        public abstract TGEPFuncType FuncType { get; }
        // 函数优先级
        public abstract byte Priority { get; }
        // 函数当前返回结果的数据类型
        public abstract byte ResultDataType { get; }
        // 是否抽象操作符
        public virtual bool IsAbstract
        {
            get { return false; }
        }
        // 是否可以将空值视为空值
        protected virtual bool CheckAnsiNulls
        {
            // Read from the data type center on each call, so changing AnsiNulls there affects
            // every operator sharing that center.
            get { return FDataTypeCenter.AnsiNulls; }
        }
    }
}
