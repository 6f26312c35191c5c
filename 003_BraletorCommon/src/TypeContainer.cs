/*
 * Keeps an ordered list of type descriptors, and each descriptor creates instances of its type by
 * reflection.
 */
using System;
using System.Collections.Generic;

namespace Braletor.Common
{
    /// <summary>
    /// 类型容器
    /// </summary>
    public class TypeContainer
    {

        private List<TypeDescriptor> _typeDescriptors;
        public TypeDescriptor[] Types
        {
            get
            {
                // Returns a copy, so changing the array does not change the container.
                return _typeDescriptors.ToArray();
            }
        }

        public TypeContainer()
        {
            _typeDescriptors = new List<TypeDescriptor>();
        }

        public void Add(TypeDescriptor typeDescriptor)
        {
            _typeDescriptors.Add(typeDescriptor);
        }

        public void Remove(TypeDescriptor typeDescriptor)
        {
            // List.Remove drops only the first matching entry, compared by reference since
            // equality is not overridden here, and does nothing when the entry is absent.
            _typeDescriptors.Remove(typeDescriptor);

        }
    }

    /// <summary>
    /// Type描述类
    /// </summary>
    public class TypeDescriptor
    {
        /// <summary>
        /// Type类型
        /// </summary>
        public Type Type
        {
            get;
            set;
        }

        public TypeDescriptor()
        {

        }

        public T GetInstance<T>(params Object[] args) where T : class
        {
            // Activator picks the constructor that matches args and throws when Type is null or no
            // constructor fits; `as` yields null when the instance is not a T.
            return Activator.CreateInstance(Type, args) as T;
        }

    }
}
