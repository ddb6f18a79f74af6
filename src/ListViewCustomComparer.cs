using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;

namespace Pritara.SimpleHostMonitor.Desktop
{
    /// <summary>
    /// Custom ListView comparer
    /// </summary>
    /// <typeparam name="T">Item type</typeparam>
    public abstract class ListViewCustomComparer<T> : IListViewCustomComparer, IComparer where T : class
    {
        /// <summary>
        /// Receives the binding path of the clicked column, assigned by ListViewSorter before each
        /// sort.
        /// </summary>
        private string sortBy = string.Empty;
        private ListSortDirection direction;

        /// <summary>
        /// Method for neading custom comparison
        /// </summary>
        /// <param name="x">Object x</param>
        /// <param name="y">Object Y</param>
        /// <returns>Compare result</returns>
        public abstract int Compare(T x, T y);

        /// <summary>
        /// Compare objects by property name
        /// </summary>
        public string SortBy
        {
            get { return this.sortBy; }
            set { this.sortBy = value; }
        }

        /// <summary>
        /// Compare strings by direction
        /// </summary>
        public ListSortDirection SortDirection
        {
            // Subclasses read this to decide whether to invert their result.
            get { return this.direction; }
            set { this.direction = value; }
        }

        /// <summary>
        /// Compares the specified objects
        /// </summary>
        /// <param name="x">Object x</param>
        /// <param name="y">Object Y</param>
        /// <returns>Compare result</returns>
        public int Compare(object x, object y)
        {
            // Items that are null or not T compare as equal and write a trace line. The typed
            // Compare is only ever called with two non-null T values.
            T left = x as T;
            T right = y as T;

            if (left == null || right == null)
            {
                Trace.Write("either x or y is null in compare(x,y)");
                return 0;
            }

            return Compare(left, right);
        }
    }
}
