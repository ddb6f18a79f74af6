/*
 * Defines an IComparer for list views whose sort key and direction can be set before comparing.
 */
using System.Collections;
using System.ComponentModel;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public interface IListViewCustomComparer : IComparer
    {
        string SortBy { get; set; }
        ListSortDirection SortDirection { get; set; }
    }
}
