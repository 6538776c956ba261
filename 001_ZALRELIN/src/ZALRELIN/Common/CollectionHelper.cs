using System;
using System.Collections; 
using System.Collections.Generic; 

namespace ZALRELIN.Common
{
    /// <summary>
    /// 为 ICollection 和 Dictionary 的某些常用功能提供额外的扩展方法
    /// </summary>
    public static class CollectionHelper
    {
        /// <summary>
        /// 将 ICollection 中的所有项复制到一个数组中。相当于 ICollection 的 CopyTo 方法。
        /// </summary>
        /// <typeparam name="T">数组及集合中数据的类型</typeparam>
        /// <param name="This">要操作的 ICollection 对象。这是一个隐式参数，使用 C# 的扩展方法语法直接对该对象调用该扩展方法即可。</param>
        /// <returns>新建的数组，其中包含了原始集合的所有元素。
        /// 该数组的长度为所复制的集合的 Count 属性，而非该集合的容量。</returns>
        public static T[] ToArray<T>(this ICollection This)
        {
            // Locking SyncRoot keeps Count and CopyTo consistent only against other code that
            // locks the same object. The array is sized from Count, so an empty collection gives a
            // zero-length array. CopyTo throws if an element cannot be stored as T.
            lock (This.SyncRoot)
            {
                T[] items = new T[This.Count];
                This.CopyTo(items, 0);
                return items;
            }
        }

        /// <summary>
        /// 获取指定字典中的值，并将其放置到一个数组中。相当于 ICollection 的 CopyTo 方法。
        /// </summary>
        /// <typeparam name="TKey">字典中键的类型</typeparam>
        /// <typeparam name="TValue">字典中值的类型</typeparam>
        /// <param name="This">要操作的字典的值集。
        /// 这是一个隐式参数，使用 C# 的扩展方法语法直接对该对象调用该扩展方法即可。</param>
        /// <returns>新建的数组，其中包含了原始集合的所有值。
        /// 该数组的长度为所复制的集合的 Count 属性，而非该集合的容量。</returns>
        public static TValue[] ToArray<TKey, TValue>(this Dictionary<TKey, TValue>.ValueCollection This)
        {
            // No lock is taken here. Changing the dictionary at the same time as this copy can
            // make CopyTo throw because the array is too small.
            TValue[] items = new TValue[This.Count];
            This.CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// 获取指定字典中的值，并将其放置到一个数组中。相当于 ICollection 的 CopyTo 方法。
        /// </summary>
        /// <param name="This">要操作的字典的值集。
        /// 这是一个隐式参数，使用 C# 的扩展方法语法直接对该对象调用该扩展方法即可。</param>
        /// <returns>新建的数组，其中包含了原始集合的所有值。
        /// 该数组的长度为所复制的集合的 Count 属性，而非该集合的容量。</returns>
        public static string[] ToArray(this Dictionary<string, string>.ValueCollection This)
        {
            // The array length equals Count, so an empty dictionary yields an empty array rather
            // than null.
            string[] items = new string[This.Count];
            This.CopyTo(items, 0);
            return items;
        }

        /// <summary>
        /// 获取指定字典中的值，并将其放置到一个数组中。相当于 ICollection 的 CopyTo 方法。
        /// </summary>
        /// <param name="This">要操作的字典的值集。
        /// 这是一个隐式参数，使用 C# 的扩展方法语法直接对该对象调用该扩展方法即可。</param>
        /// <returns>新建的数组，其中包含了原始集合的所有值。
        /// 该数组的长度为所复制的集合的 Count 属性，而非该集合的容量。</returns>
        public static string[] ToArray(this Dictionary<string, object>.ValueCollection This)
        {
            // Each value is given as its text; a null value stays null.
            string[] items = new string[This.Count];
            int i = 0;
            foreach (object value in This)
                items[i++] = null == value ? null : value.ToString();
            return items;
        }
    }
}
