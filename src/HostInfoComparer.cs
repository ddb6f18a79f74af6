/*
 * Orders HostInfo rows by the column name held in SortBy, and negates each result for descending
 * sorts; a SortBy outside the two handled names compares every pair as equal.
 */
using System;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public class HostInfoComparer : ListViewCustomComparer<HostInfo>
    {     
        public override int Compare(HostInfo x, HostInfo y)
        {           
            if (ReferenceEquals(x, y))
              return 0;
           
            var factor = this.SortDirection == System.ComponentModel.ListSortDirection.Ascending ? 1 : -1;
           
            switch(SortBy)
            {
                case "Address":
                     return factor * x.Address.CompareTo(y.Address);
                case "State":
                     int resultX;
                     int resultY;
                     // State is compared as a number after dropping its last two characters, so
                     // "9xx" sorts before "10xx" (9 < 10), where a string comparison would put
                     // "10xx" first; if either value fails to parse, both full strings are
                     // compared.
                     if (Int32.TryParse(x.State.Substring(0, x.State.Length - 2), out resultX) &&
                         Int32.TryParse(y.State.Substring(0, y.State.Length - 2), out resultY))
                         return factor * resultX.CompareTo(resultY);
                     else
                         return factor * x.State.CompareTo(y.State);
            }
            
            return 0;
        }
    }
}
