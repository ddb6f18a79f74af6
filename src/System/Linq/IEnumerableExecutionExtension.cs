using System;
using System.Collections.Generic;

namespace System.Linq
{
    /// <summary>
    /// Extension methods for LINQ to support another syntax for enumeration execution
    /// </summary>
    public static class IEnumerableExecutionExtension
    {
        /// <summary>
        /// Executes the specified action for each element of the source
        /// </summary>
        /// <typeparam name="TSource">Type of source objects</typeparam>
        /// <param name="source">Source collection</param>
        /// <param name="action">Action for execution</param>
        /// <example>
        /// list.ForEach(element => 
        ///     {
        ///         Console.WriteLine(element);
        ///     });
        /// </example>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action)
        {
            // Runs eagerly in source order. A lazy source is enumerated here, and an exception
            // from the action stops the loop.
            foreach (var element in source)
            {
                action(element);
            }
        }

        /// <summary>
        /// Executes the specified action for each element of the source
        /// </summary>
        /// <typeparam name="TSource">Type of source objects</typeparam>
        /// <param name="source">Source collection</param>
        /// <param name="action">Action for execution</param>
        /// <example>
        /// list.ForEach((element, index) => 
        ///     {
        ///         Console.WriteLine("{0} - {1}", index, element);
        ///     });
        /// </example>
        public static void ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource, int> action)
        {
            // The index is zero-based and counts every element, so three items get 0, 1 and 2. It
            // lives in System.Linq so it is available wherever LINQ is imported.
            int index = 0;
            foreach (var element in source)
            {
                action(element, index++);
            }
        }
    }
}
