using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using WinForms = System.Windows.Forms;

namespace Pritara.SimpleHostMonitor.Desktop
{
	/// <summary>
	/// Notification area icon backed by a Windows Forms NotifyIcon.
	/// </summary>
	[ContentProperty("Text")]
    [DefaultEvent("MouseDoubleClick")]
	public class SystemTrayIcon : FrameworkElement
	{
		/// <summary>
		/// These routed events re-raise NotifyIcon input through the WPF element tree and bubble
		/// from this element, so handlers can be attached in XAML.
		/// </summary>
		public static readonly RoutedEvent MouseClickEvent = EventManager.RegisterRoutedEvent("MouseClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(SystemTrayIcon));
		public static readonly RoutedEvent MouseDoubleClickEvent = EventManager.RegisterRoutedEvent("MouseDoubleClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(SystemTrayIcon));
		public static readonly RoutedEvent BalloonTipClickedEvent = EventManager.RegisterRoutedEvent("BalloonTipClicked", RoutingStrategy.Bubble, typeof(EventHandler), typeof(SystemTrayIcon));
		
		public static readonly DependencyProperty BalloonTipTitleProperty = DependencyProperty.Register("BalloonTipTitle", typeof(string), typeof(SystemTrayIcon));
		public static readonly DependencyProperty BalloonTipTextFormatProperty = DependencyProperty.Register("BalloonTipTextFormat", typeof(string), typeof(SystemTrayIcon));
		/// <summary>
		/// Defaults to 0, which OnInitialized replaces with 2000 ms.
		/// </summary>
		public static readonly DependencyProperty BalloonTipTimeoutProperty = DependencyProperty.Register("BalloonTipTimeout", typeof(int), typeof(SystemTrayIcon));		
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(SystemTrayIcon));
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(SystemTrayIcon));
        /// <summary>
        /// The default list in the metadata is shared, so the constructor gives each SystemTrayIcon
        /// a list of its own.
        /// </summary>
        public static readonly DependencyProperty MenuItemsProperty = DependencyProperty.Register("MenuItems", typeof(List<WinForms.MenuItem>), typeof(SystemTrayIcon), new PropertyMetadata(new List<WinForms.MenuItem>()));		

		private WinForms.NotifyIcon _notifyIcon;

		public SystemTrayIcon()
		{
			MenuItems = new List<WinForms.MenuItem>();
		}

		/// <summary>
		/// Property values are copied to the NotifyIcon once here. No change callbacks are
		/// registered, so later changes to Text, Icon, Visibility or MenuItems do not reach it.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// 0 is both the int default and an explicit 0, so either becomes 2000 ms.
			if (BalloonTipTimeout == 0)
				BalloonTipTimeout = 2000;			

            _notifyIcon = new WinForms.NotifyIcon();
            _notifyIcon.Text = Text;

			// Skipped in design mode, so the designer never opens the icon resource stream.
			if (!DesignerProperties.GetIsInDesignMode(this))								
				_notifyIcon.Icon = FromImageSource(Icon);
			
			// Only Visible shows the icon. Hidden and Collapsed both hide it.
			_notifyIcon.Visible = FromVisibility(Visibility);
			
			// A context menu is created only when there are items, so a null or empty list leaves
			// the icon without one.
			if (MenuItems != null && MenuItems.Count > 0)
				_notifyIcon.ContextMenu = new WinForms.ContextMenu(MenuItems.ToArray());						
			
			_notifyIcon.MouseDown += OnMouseDown;
			_notifyIcon.MouseUp += OnMouseUp;
			_notifyIcon.MouseClick	+= OnMouseClick;
			_notifyIcon.MouseDoubleClick += OnMouseDoubleClick;
			_notifyIcon.BalloonTipClicked += OnBalloonTipClicked;

			// Disposing on dispatcher shutdown removes the icon from the notification area when
			// the application exits.
			Dispatcher.ShutdownStarted += OnDispatcherShutdownStarted;
		}

		void OnDispatcherShutdownStarted(object sender, EventArgs e)
		{
			// Assumes OnInitialized ran, since the handler is only subscribed there.
			_notifyIcon.Dispose();
		}
   
		void OnMouseDown(object sender, WinForms.MouseEventArgs e)
		{            
            // Reuses WPF's MouseDown routed event. The timestamp is 0 because the Forms event
            // carries none.
            OnRaiseEvent(UIElement.MouseDownEvent, new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, ToMouseButton(e.Button))); 
		}

		void OnMouseUp(object sender, WinForms.MouseEventArgs e)
		{
            OnRaiseEvent(UIElement.MouseUpEvent, new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, ToMouseButton(e.Button))); 
		}		

		void OnMouseDoubleClick(object sender, WinForms.MouseEventArgs e)
		{					
			OnRaiseEvent(MouseDoubleClickEvent, new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, ToMouseButton(e.Button))); 
		}

		void OnMouseClick(object sender, WinForms.MouseEventArgs e)
		{														
			OnRaiseEvent(MouseClickEvent, new MouseButtonEventArgs(InputManager.Current.PrimaryMouseDevice, 0, ToMouseButton(e.Button)));
		}

		void OnBalloonTipClicked(object sender, EventArgs e)
		{						
            OnRaiseEvent(BalloonTipClickedEvent, new RoutedEventArgs()); 
		}

		/// <summary>
		/// RaiseEvent needs RoutedEvent set on the arguments, so it is assigned first.
		/// </summary>
		void OnRaiseEvent(RoutedEvent handler, RoutedEventArgs e)
		{
			e.RoutedEvent = handler;
			RaiseEvent(e);
		}
        
		/// <summary>
        /// MenuItems property is the System.Windows.Forms.Menuitem collection used to populate the context menu for the NotifyIcon.
		/// </summary>
        public List<WinForms.MenuItem> MenuItems
		{
            get { return (List<WinForms.MenuItem>)GetValue(MenuItemsProperty); }
            set { SetValue(MenuItemsProperty, value); }
        }

        /// <summary>
        /// Icon property is the System.Windows.Media.ImageSource instance used to initialize the System.Drawing.Icon instance.
		/// This is required because NotifyIcon.Icon only accepts an instance of System.Drawing.Icon.
		/// 
		/// Supports both System.Windows.Media.Imaging.BitmapImage and URIs.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}

        /// <summary>
        /// Text property is the test used when hovering over the NotifyIcon. This property maps
		/// directly to the NotifyIcon.Text property so the value must be fewer than 64 characters.
        /// </summary>
        public string Text
		{
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Adding/removing MouseClick handler.
        /// </summary>
		public event MouseButtonEventHandler MouseClick
		{
			add { AddHandler(MouseClickEvent, value); }
			remove { RemoveHandler(MouseClickEvent, value); }
		}

        /// <summary>
        /// Adding/removing MouseDoubleClick handler.
        /// </summary>
		public event MouseButtonEventHandler MouseDoubleClick
		{
			add { AddHandler(MouseDoubleClickEvent, value); }
			remove { RemoveHandler(MouseDoubleClickEvent, value); }
		}

        /// <summary>
        /// Adding/removing BalloonTipClicked handler.
        /// </summary>
		public event EventHandler BalloonTipClicked
		{
			add { AddHandler(BalloonTipClickedEvent, value); }
			remove { RemoveHandler(BalloonTipClickedEvent, value); }
		}

        /// <summary>
        /// BalloonTipTitle property maps to the NotifyIcon.BalloonTip.Title property.
		/// It's content is formatted using the BalloonTipTextFormatProperty and the ShowBalloon method.
        /// If the formatting string does not have any parameters, the BalloonTipTitle content will simply be used as is.
        /// </summary>
        public string BalloonTipTitle
		{
            get { return (string)GetValue(BalloonTipTitleProperty); }
            set { SetValue(BalloonTipTitleProperty, value); }
        }

        /// <summary>
        /// BalloonTipTextFormat property maps to the NotifyIcon.BalloonTip.Text property.
		/// It's content is formatted using the ShowBalloon method and Formatting options of the String.Format.
        /// If the formatting string does not have a "{0}" in it, for example "no formatting options", the BalloonTipTextFormat content will simply be used as is.
        /// </summary>
        public string BalloonTipTextFormat
		{
            get { return (string)GetValue(BalloonTipTextFormatProperty); }
            set { SetValue(BalloonTipTextFormatProperty, value); }
        }

        /// <summary>
        /// BalloonTipTimeout property maps to the NotifyIcon.BalloonTip.Timeout property.
        /// This is value is in milliseconds.
        /// </summary>
        public int BalloonTipTimeout
		{
            get { return (int)GetValue(BalloonTipTimeoutProperty); }
            set { SetValue(BalloonTipTimeoutProperty, value); }
        }

        public void ShowBalloon(params object[] args)
		{
			// Only the text is passed through string.Format, e.g. "Host {0} is {1}" with ("a",
			// "up") gives "Host a is up". Literal braces must be doubled, and the title is shown
			// unformatted.
			_notifyIcon.ShowBalloonTip(BalloonTipTimeout, BalloonTipTitle, string.Format(BalloonTipTextFormat, args), WinForms.ToolTipIcon.None);
        }

		/// <summary>
		/// NotifyIcon needs a System.Drawing.Icon, so the ImageSource's URI is reopened as an
		/// application resource stream. That resource must hold icon-format data.
		/// </summary>
		private static Icon FromImageSource(ImageSource icon)
		{
			if (icon == null)
				return null;
			
			var iconUri = new Uri(icon.ToString());
			// The Icon copies the stream's data, so the stream can be closed.
			using (var iconStream = Application.GetResourceStream(iconUri).Stream)
			{
				return new Icon(iconStream);
			}
		}

		private static bool FromVisibility(Visibility visibility)
		{
			return visibility == Visibility.Visible;
		}

		/// <summary>
		/// Any value other than a single listed button, such as None or a combination, throws
		/// InvalidOperationException.
		/// </summary>
		private MouseButton ToMouseButton(WinForms.MouseButtons button)
		{
			switch (button)
			{
				case WinForms.MouseButtons.Left:
					return MouseButton.Left;

				case WinForms.MouseButtons.Right:
					return MouseButton.Right;

				case WinForms.MouseButtons.Middle:
					return MouseButton.Middle;

				case WinForms.MouseButtons.XButton1:
					return MouseButton.XButton1;

				case WinForms.MouseButtons.XButton2:
					return MouseButton.XButton2;

				default:
					throw new InvalidOperationException();
			}
		}
	}
}
