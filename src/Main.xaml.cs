/*
 * Runs the monitor's main window. It holds the host list, pings every host on a timer, and turns
 * the results into state text, sort refreshes and tray balloon alerts. Hosts come from
 * HostFileLoader at start-up, and the list is saved again when hosts are added or removed or an
 * address changes. The timer tick and balloon calls reach the UI thread through the Dispatcher.
 * Consecutive failures are counted per host before a balloon is shown. Closing the window only
 * hides it; it really closes, and the timer stops, only after OnMenuItemExitClick runs.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

using MenuItem = System.Windows.Controls.MenuItem;
using Button = System.Windows.Controls.Button;

namespace Pritara.SimpleHostMonitor.Desktop
{
    public partial class Main
    {
        /// <summary>
        /// Win32 message sent when a system menu item is chosen; WndProc filters on it.
        /// </summary>
        private const int WM_SYSCOMMAND = 0x0112;
        private const int MF_SEPARATOR = 0x00000800;
        private const int MF_BYPOSITION = 0x00000400;
        private const int MF_STRING = 0;
        /// <summary>
        /// Command IDs given to the About and Exit items added in Main_Loaded; WndProc compares
        /// wParam against them.
        /// </summary>
        private const int _AboutSysMenuID = 0x1000;
        private const int _ExitSysMenuID = 0x1001;

        private readonly ObservableCollection<HostInfo> _hostList = new ObservableCollection<HostInfo>();
        private WindowState _lastWindowState;
        /// <summary>
        /// A failure balloon fires each time a host's consecutive failure count reaches this value,
        /// and recordFailure then resets the count; with 3, the alert comes on the 3rd, 6th, 9th
        /// failure in a row.
        /// </summary>
        private int _failureCountToShowBalloonTip = 3;
        /// <summary>
        /// Set only by OnMenuItemExitClick; while false, OnClosing hides the window instead of
        /// closing it.
        /// </summary>
        private bool _shouldClose;
        private readonly Timer _pingTimer;

        public Main()
        {
            InitializeComponent();
            Loaded += Main_Loaded;
            // Subscribed before the hosts are loaded so each loaded host also gets its
            // PropertyChanged handler; each of those adds also passes through the save in
            // HostList_CollectionChanged.
            _hostList.CollectionChanged += HostList_CollectionChanged;
            HostFileLoader.Load().ForEach(p => _hostList.Add(p));
            // First tick after 2 seconds, then every 3 seconds.
            _pingTimer = new Timer(OnTimerTick, null, 2000, 3000);
            // With -b on the command line the window starts hidden, leaving only the tray icon.
            if((Application.Current as App).CommandLineArguments.Contains("-b"))
            {
                Hide();
            }
        }

        public ObservableCollection<HostInfo> HostList
        {
            get { return _hostList; }
        }

        private IntPtr Handle
        {
            // The HWND exists only once the window has a source, so this is read in Main_Loaded
            // rather than in the constructor.
            get { return new WindowInteropHelper(this).Handle; }
        }

        void HostList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only added hosts are hooked, but the file is saved for every kind of change,
            // including removals.
            if(NotifyCollectionChangedAction.Add == e.Action)
            {
                foreach(HostInfo item in e.NewItems)
                {
                    item.PropertyChanged += HostInfo_PropertyChanged;
                }
            }
            HostFileLoader.Save(HostList);
        }

        void HostInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An address edit is persisted, and a new ping result refreshes the sort so the order
            // follows the latest State values.
            switch (e.PropertyName)
            {
                case "Address":
                    HostFileLoader.Save(HostList);
                    break;
                case "State":
                    // Ping callbacks arrive on the UI thread, where this runs the sort refresh at
                    // once; from any other thread it is marshalled to the dispatcher.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        ListViewSorter.Refresh();
                    }));
                    break;
            }
        }

        void Main_Loaded(object sender, RoutedEventArgs routedEventArgs)
        {
            var pSysMenu = GetSystemMenu(Handle, false);

            // Inserted by position, in this order: a separator, About, another separator, then
            // Exit occupy positions 5 to 8.
            InsertMenu(pSysMenu, 5, MF_BYPOSITION | MF_SEPARATOR, 0, string.Empty);
            InsertMenu(pSysMenu, 6, MF_BYPOSITION, _AboutSysMenuID, "About...");
            InsertMenu(pSysMenu, 7, MF_BYPOSITION | MF_SEPARATOR, 0, string.Empty);
            InsertMenu(pSysMenu, 8, MF_BYPOSITION, _ExitSysMenuID, "Exit");

            var src = HwndSource.FromHwnd(Handle);
            src.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, Int32 msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (WM_SYSCOMMAND == msg)
            {
                // Only the two custom IDs are marked handled; any other system command, such as
                // move or close, goes on to default processing.
                handled = true;
                switch (wParam.ToInt32())
                {
                    case _AboutSysMenuID:
                        OnMenuItemAboutClick(this, EventArgs.Empty);
                        break;
                    case _ExitSysMenuID:
                        OnMenuItemExitClick(this, EventArgs.Empty);
                        break;
                    default:
                        handled = false;
                        break;
                }
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool InsertMenu(IntPtr hMenu, Int32 wPosition, Int32 wFlags, Int32 wIDNewItem, string lpNewItem);

        private void OnTimerTick(object state)
        {
            // Runs on the timer thread, so the list is walked on the UI thread, where hosts are
            // added and removed. Pings started there also post their completions back to it.
            Dispatcher.Invoke(new Action(() =>
            {
                HostList.ForEach((item) =>
                {
                    Pinger.Ping(item.Address, OnPingCompleted);
                });
            }));
        }

        private void OnPingCompleted(object sender, PingCompletedEventArgs e)
        {
            // The Ping that raised this event is disposed once its result has been applied.
            using (var ping = sender as Ping)
            {
                // The host is found by the address carried in UserState; if it was deleted while
                // the ping was in flight, nothing is updated.
                var hostInfo = HostList.FirstOrDefault(q => q.Address == (string) e.UserState);
                if (hostInfo == null)
                {
                    return;
                }

                // An error here counts toward the failure alert whatever the host's NotifyStrategy
                // is.
                if (e.Error != null)
                {
                    hostInfo.State = "Error";
                    recordFailure(hostInfo, e.Error.Message);
                    return;
                }

                if (e.Reply.Status == IPStatus.Success)
                {
                    // A 12 ms reply, for example, shows as "12ms" and resets the failure run.
                    hostInfo.State = e.Reply.RoundtripTime + "ms";
                    clearFailure(hostInfo);
                    if(hostInfo.NotifyStrategy == HostInfo.NotifyStrategies.Success)
                    {
                        invokeShowBalloonTip(hostInfo.Address, "succeeded", e.Reply.RoundtripTime + "ms");
                    }
                    return;
                }

                hostInfo.State = e.Reply.Status.ToString();
                // Other statuses show their name but count toward the alert only under the Fail
                // strategy.
                if(hostInfo.NotifyStrategy == HostInfo.NotifyStrategies.Fail)
                {
                    recordFailure(hostInfo, e.Reply.Status.ToString());
                }
            }
        }

        private void recordFailure(HostInfo hostInfo, string errorMsg)
        {
            if((++hostInfo.FailureCount) == _failureCountToShowBalloonTip)
            {
                clearFailure(hostInfo);
                invokeShowBalloonTip(hostInfo.Address, "failed", errorMsg);
            }
        }

        private void clearFailure(HostInfo hostInfo)
        {
            hostInfo.FailureCount = 0;
        }

        private void invokeShowBalloonTip(params object[] args)
        {
            // The array is wrapped in another array so Dispatcher.Invoke passes it as the
            // delegate's single params argument; for example, ("host", "failed", "TimedOut")
            // reaches showBalloonTip as that same three-item array rather than as three separate
            // arguments.
            Dispatcher.Invoke(new ShowBalloonTipDelegate(showBalloonTip), new object[] {args});
        }

        private void showBalloonTip(params object[] args)
        {
            // Runs on the UI thread, where invokeShowBalloonTip sends this call; the disable box
            // mutes balloons but leaves failure counting untouched.
            if(! _disableAlertCheckBox.IsChecked.Value)
            {
                _trayIcon.ShowBalloon(args);
            }
        }

        protected override void OnStateChanged(EventArgs e)
        {
            // Minimized is never stored, so Open restores the window to its normal or maximized
            // state instead of leaving it minimized.
            if (WindowState != WindowState.Minimized)
            {
                _lastWindowState = WindowState;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (!_shouldClose)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            // The timer is stopped before disposal so no further ticks are scheduled as the window
            // closes.
            _pingTimer.Change(Timeout.Infinite, Timeout.Infinite);
            _pingTimer.Dispose();
        }

        private void OnSystemTrayIconDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left double-clicks toggle the window between hidden and shown.
            if (MouseButton.Left == e.ChangedButton)
            {
                if (Visibility == Visibility.Visible)
                {
                    Hide();
                    return;
                }
                Open();
            }
        }

        private delegate void ShowBalloonTipDelegate(params object[] args);

        private void OnMenuItemOpenClick(object sender, EventArgs e)
        {
            Open();
        }

        private void Open()
        {
            Show();
            WindowState = _lastWindowState;
            Activate();
        }

        private void OnMenuItemExitClick(object sender, EventArgs e)
        {
            _shouldClose = true;
            Close();
        }

        private void OnAddHost(object sender, RoutedEventArgs e)
        {
            // The duplicate check ignores case, while OnDeleteHost matches addresses exactly.
            if(HostList.All(p => string.Compare(p.Address, _siteAddress.Text, true) != 0))
            {
                HostList.Add(new HostInfo { Address = _siteAddress.Text });
            }
            // Clears the selection after every add attempt, including a rejected duplicate.
            _hostListView.SelectedIndex = -1;
        }

        private void OnDeleteHost(object sender, RoutedEventArgs e)
        {
            // When no host matches, Remove receives null and the list is left unchanged.
            HostList.Remove(HostList.FirstOrDefault(p => p.Address == _siteAddress.Text));
        }

        private void OnUpdateHost(object sender, RoutedEventArgs e)
        {
            // Pushes the text box's current text to its bound source at once; if that source is a
            // host's Address, the change is saved through HostInfo_PropertyChanged.
            _siteAddress.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            ((TextBox) sender).SelectAll();
        }

        private void OnMenuItemAboutClick(object sender, EventArgs e)
        {
            new About(this).ShowDialog();
        }

        private void OnSystemTrayBalloonTipClicked(object sender, EventArgs e)
        {
        }
    }
}
