/*
 * Adds click-to-sort to GridView list views. Setting the CustomListViewSorter attached property on
 * a named ListView registers it by Name with an optional comparer and a Click handler. Each header
 * click picks a direction, sorts the list's default collection view, swaps the header arrow
 * templates and records the column and direction in that list's ListViewSortItem. Refresh
 * reapplies the recorded sort of the most recently clicked list, and all of this state is static,
 * so every registered list shares it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public static class ListViewSorter
    {
        private static ListView _lastView;
        private static GridViewColumnHeader _lastHeaderClicked;
        private static ListSortDirection _lastSortDirection;

        /// <summary>
        /// Keyed by ListView.Name, so each sortable list needs a distinct Name; registering a
        /// second list under the same name makes Add throw.
        /// </summary>
        private static Dictionary<string, ListViewSortItem> _listViewDefinitions = new Dictionary<string, ListViewSortItem>();

        /// <summary>
        /// The default is the empty string, so the callback runs only when a value is assigned; the
        /// value is a type name that Type.GetType must resolve.
        /// </summary>
        public static readonly DependencyProperty CustomListViewSorterProperty =  DependencyProperty.RegisterAttached("CustomListViewSorter", typeof(string), typeof(ListViewSorter), new FrameworkPropertyMetadata("", OnRegisterSortableGrid));

        public static string GetCustomListViewSorter(DependencyObject obj)
        {
            return (string)obj.GetValue(CustomListViewSorterProperty);
        }

        public static void SetCustomListViewSorter(DependencyObject obj, string value)
        {
            obj.SetValue(CustomListViewSorterProperty, value);
        }

        /// <summary>
        /// Receives Click events bubbling up inside the list, so clicks from other buttons also
        /// arrive here and are dropped by the GridViewColumnHeader check.
        /// </summary>
        public static void GridViewColumnHeaderClickedHandler(Object sender, RoutedEventArgs e)
        {           
            // Stored before the checks so that Refresh works on the last list that raised a click.
            var clickedView = _lastView = sender as ListView;
            if (clickedView == null)
                return;

            var listViewSortItem = _listViewDefinitions.ContainsKey(clickedView.Name) ? _listViewDefinitions[clickedView.Name] : null;
            if (listViewSortItem == null)
                return;

            var columnHeader = _lastHeaderClicked = e.OriginalSource as GridViewColumnHeader;
            if (columnHeader == null)
                return;

            // Only a ListCollectionView can take a CustomSort, so any other default view ends the
            // handler.
            var view = CollectionViewSource.GetDefaultView(clickedView.ItemsSource) as ListCollectionView;
            if (view == null)
                return;
            
            var direction = _lastSortDirection =  GetSortingDirection(columnHeader, listViewSortItem);
                
            // Columns without a DisplayMemberBinding are not sortable; returning here leaves the
            // recorded column and direction unchanged.
            if (columnHeader.Column.DisplayMemberBinding == null)
                return;

            // The binding path, for example "Address", is the name handed to the comparer as
            // SortBy.
            var sortBy = (columnHeader.Column.DisplayMemberBinding as Binding).Path.Path;
            if (string.IsNullOrEmpty(sortBy))
                return;
                            
            // Comparer is null when the registered type does not implement
            // IListViewCustomComparer, and the list then falls back to a plain SortDescription.
            if (listViewSortItem.Comparer != null)
            {
                listViewSortItem.Comparer.SortBy = sortBy;
                listViewSortItem.Comparer.SortDirection = direction;
                view.CustomSort = listViewSortItem.Comparer;
                clickedView.Items.Refresh();
            }                
            else
            {
                clickedView.Items.SortDescriptions.Clear();
                // Uses the header text, not the binding path, as the property name, so this branch
                // sorts correctly only when the header equals the property name.
                clickedView.Items.SortDescriptions.Add(new SortDescription(columnHeader.Column.Header.ToString(), direction));  
                clickedView.Items.Refresh();
            }

            // Must run before LastColumnHeaderClicked is overwritten below, because it resets the
            // previously clicked header to the no-sorting template before returning the arrow
            // template for the new one.
            columnHeader.Column.HeaderTemplate = GetHeaderColumnsDataTemplate(clickedView, listViewSortItem, direction);
            listViewSortItem.LastColumnHeaderClicked = columnHeader;
            listViewSortItem.LastSortDirection = direction;
        }

        /// <summary>
        /// Reapplies the recorded sort, for example after items change; it does nothing until a
        /// sortable column of the last clicked list has been clicked.
        /// </summary>
        public static void Refresh()
        {
            if (_lastView == null)
                return;

            var listViewSortItem = _listViewDefinitions.ContainsKey(_lastView.Name) ? _listViewDefinitions[_lastView.Name] : null;
            if (listViewSortItem == null || listViewSortItem.LastColumnHeaderClicked == null)
                return;

            var view = CollectionViewSource.GetDefaultView(_lastView.ItemsSource) as ListCollectionView;
            if (view == null)
                return;

            if (listViewSortItem.Comparer != null)
            {
                listViewSortItem.Comparer.SortBy = (listViewSortItem.LastColumnHeaderClicked.Column.DisplayMemberBinding as Binding).Path.Path;
                listViewSortItem.Comparer.SortDirection = listViewSortItem.LastSortDirection;
                view.CustomSort = listViewSortItem.Comparer;
                _lastView.Items.Refresh();
            }
            else
            {
                _lastView.Items.SortDescriptions.Clear();
                _lastView.Items.SortDescriptions.Add(new SortDescription(listViewSortItem.LastColumnHeaderClicked.Column.Header.ToString(), listViewSortItem.LastSortDirection));
                _lastView.Items.Refresh();
            }
        }

        private static void OnRegisterSortableGrid(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            // Reads the default of IsInDesignMode, which is true inside the designer, so nothing
            // registers at design time.
            if ((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
                return;

            var listView = obj as ListView;
            if (listView != null)
            {
                // Starts with no clicked column and Ascending, so the first click on any header
                // sorts ascending.
                _listViewDefinitions.Add(listView.Name, new ListViewSortItem(Activator.CreateInstance(Type.GetType(GetCustomListViewSorter(obj))) as IListViewCustomComparer, null , ListSortDirection.Ascending));
                listView.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new System.Windows.RoutedEventHandler(GridViewColumnHeaderClickedHandler));            
            }
        }

        /// <summary>
        /// Templates are looked up as resources from the list view upward; a missing key yields
        /// null.
        /// </summary>
        private static DataTemplate GetHeaderColumnsDataTemplate(ListView view, ListViewSortItem listViewSortItem, ListSortDirection sortDirection)
        {
            if (listViewSortItem.LastColumnHeaderClicked != null)
                listViewSortItem.LastColumnHeaderClicked.Column.HeaderTemplate = view.TryFindResource("ListViewHeaderTemplateNoSorting") as System.Windows.DataTemplate;
            switch (sortDirection)
            {
                case ListSortDirection.Ascending:
                    return view.TryFindResource("ListViewHeaderTemplateAscendingSorting") as System.Windows.DataTemplate;
                case ListSortDirection.Descending:
                    return view.TryFindResource("ListViewHeaderTemplateDescendingSorting") as System.Windows.DataTemplate;
            }
            
            return null;
        }

        /// <summary>
        /// A different column always starts ascending, and repeated clicks on the same column
        /// alternate, so clicking Address three times gives Ascending, Descending, Ascending.
        /// </summary>
        private static ListSortDirection GetSortingDirection(GridViewColumnHeader headerClicked, ListViewSortItem listViewSortItem)
        {
            if (headerClicked != listViewSortItem.LastColumnHeaderClicked)
                return ListSortDirection.Ascending;
            else
                switch (listViewSortItem.LastSortDirection)
                {
                    case ListSortDirection.Ascending:
                        return ListSortDirection.Descending;
                    case ListSortDirection.Descending:
                        return ListSortDirection.Ascending;
                }
 
            return ListSortDirection.Ascending;
        }
    }

    /// <summary>
    /// Holds the sort state of one list: the comparer is fixed at registration, while the last
    /// header and direction change on each sortable click.
    /// </summary>
    public class ListViewSortItem
    {
        public ListViewSortItem(IListViewCustomComparer comparer, GridViewColumnHeader lastColumnHeaderClicked, ListSortDirection lastSortDirection)
        {
            Comparer = comparer;
            LastColumnHeaderClicked = lastColumnHeaderClicked;
            LastSortDirection = lastSortDirection;
        }

        public IListViewCustomComparer Comparer { get; private set; }
        public GridViewColumnHeader LastColumnHeaderClicked { get; set; }
        public ListSortDirection LastSortDirection { get; set; }      
    }
}
