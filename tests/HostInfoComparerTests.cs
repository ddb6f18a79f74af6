/*
 * Exercises HostInfoComparer through a helper that sets the sort column name and the direction and
 * returns the raw Compare result, of which the tests check only the sign. They fix that State
 * values such as "5ms" are ordered numerically, that Descending flips the sign, and that an
 * argument that is not a HostInfo compares equal.
 */
using System.ComponentModel;
using Pritara.SimpleHostMonitor.Desktop;
using Xunit;

namespace SimpleHostMonitor.Tests
{
    public class HostInfoComparerTests
    {
        private static int Compare(string sortBy, ListSortDirection direction, HostInfo x, HostInfo y)
        {
            var comparer = new HostInfoComparer { SortBy = sortBy, SortDirection = direction };
            return comparer.Compare(x, y);
        }

        [Fact]
        public void StateSortsRoundTripTimesAsNumbersAndOtherStatesAsText()
        {
            var fast = new HostInfo { State = "5ms" };
            // As plain text "12ms" would sort before "5ms", so this pair shows that the numbers
            // are parsed.
            var slow = new HostInfo { State = "12ms" };

            Assert.True(Compare("State", ListSortDirection.Ascending, fast, slow) < 0);
            Assert.True(Compare("State", ListSortDirection.Descending, fast, slow) > 0);
            // Expects "TimedOut" to sort before a host whose State is left at its default.
            Assert.True(Compare("State", ListSortDirection.Ascending, new HostInfo { State = "TimedOut" }, new HostInfo()) < 0);
        }

        [Fact]
        public void AddressSortsAsText()
        {
            Assert.True(Compare("Address", ListSortDirection.Ascending, new HostInfo { Address = "a.example" }, new HostInfo { Address = "b.example" }) < 0);
        }

        [Fact]
        public void ItemsThatAreNotHostsCompareEqual()
        {
            Assert.Equal(0, new HostInfoComparer { SortBy = "Address" }.Compare(new HostInfo { Address = "a" }, (object) "b"));
        }
    }
}
