/*
 * Window that shows either the start panel or one of three demo controls in root. A panel button
 * creates its demo control, hooks the control's ForceRemove event, adds it to root and switches to
 * a larger, resizable white layout. The back button drops the controls and restores the start
 * layout and size. The user can click it, or ClickBackButton and ForceRemove can invoke it. When
 * the window is closing and any control is not yet disposed, the close is cancelled and retried
 * once they are.
 */
namespace iIDDemo2013_Main
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Automation.Peers;
	using System.Windows.Automation.Provider;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.ComponentModel;
	using System.Windows;
	using System.Threading;

	/// <summary>
	/// This is the main class for demo run as a stand alone program. 
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// The About dialog shows this value through StringVersion.
		/// </summary>
		public const string APPLICATION_VERSION = "1.4.35";
		private TELIDSensorDemoControl.TELIDUserControl m_TELIDDemoControl;
		private ScanDemoControl.ScanUserControl m_ScanDemoControl;
		private TextDemoControl.TextUserControl m_TextDemoControl;
		private Brush m_originalBackground;
		/// <summary>
		/// Both sizes are taken right after InitializeComponent, and AddPanel restores them each
		/// time the start panel returns.
		/// </summary>
		private double m_originalWidth;
		private double m_originalHeight;
		public string StringVersion
		{
			get { return APPLICATION_VERSION; }
		}
		/// <summary>
		/// This one panel is added to and removed from root again and again, so its handlers are
		/// attached only once.
		/// </summary>
		private ButtonPanel m_panel = new ButtonPanel();
		/// <summary>
		/// Initializes a new instance of the <see cref="MainWindow"/> class.
		/// </summary>
		public MainWindow()
		{
			// The culture is chosen before InitializeComponent so the English strings come first
			// when the window's resources are resolved.
			App.SelectUICulture("en");
			this.InitializeComponent();
			this.m_originalHeight = this.Height;
			this.m_originalWidth = this.Width;
			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			m_panel.AddClickEventHandlers(button_ScanDemo_Click,button_TextDemo_Click,button_TELIDDemo_Click);
			this.AddPanel();
		}
		/// <summary>
		/// restore the basic start window / content
		/// </summary>
		private void AddPanel()
		{
			root.Children.Add(this.m_panel);
			button_Close.Visibility = Visibility.Collapsed;
			button_Information.Visibility = Visibility.Visible;
			this.m_originalBackground = this.Background;
			this.Background = new ImageBrush((ImageSource)this.FindResource("BackgroundImage"));
			image_currentOpen.Source = null;
			label_currentVersion.Text = "";
			// The window leaves the maximized state first so that the Width and Height set below
			// apply to the visible window.
			if (this.WindowState == WindowState.Maximized)
			{
				this.WindowState = WindowState.Normal;
			}
			// MinWidth goes back to the original width because RemovePanel raises it to 750.
			// Without this, the window could not shrink back.
			this.Width = this.MinWidth = this.m_originalWidth;
			this.Height = this.m_originalHeight;
			this.ResizeMode = ResizeMode.CanMinimize;
			// Any error from clearing the taskbar progress is ignored, so restoring the panel
			// still completes.
			try
			{
				taskBarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
			}
			catch { }
		}
		/// <summary>
		/// restores the original window-sizes and remove the start button panel
		/// </summary>
		private void RemovePanel()
		{
			root.Children.Remove(this.m_panel);
			button_Close.IsEnabled = true;
			button_Close.Visibility = Visibility.Visible;
			button_Information.Visibility = Visibility.Collapsed;
			this.Background = Brushes.White;
			this.ResizeMode = ResizeMode.CanResize;
			this.Width = 750;
			this.MinWidth = 750;
			this.MinHeight = 500;
		}
		/// <summary>
		/// making sure all content is disposed prior to close
		/// </summary>
		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Root is emptied before the disposal check. When Close runs again after the wait,
			// root is already empty and the close goes ahead.
			while (root.Children.Count > 0)
			{
				root.Children.RemoveAt(0);
			}
			if ( !this.AllDisposed())
			{
				// The close is cancelled while any control is still not disposed. The worker waits
				// off the UI thread, and its completion handler calls Close again, which runs this
				// handler once more.
				e.Cancel = true;
				BackgroundWorker bgw = new BackgroundWorker();
				bgw.DoWork += delegate(object o, DoWorkEventArgs args)
				{
					// The controls are checked one after another every 100 ms with no time limit.
					// The wait ends only when each control that is not null reports IsDisposed.
					if (this.m_ScanDemoControl != null)
					{
						while ( !this.m_ScanDemoControl.IsDisposed)
						{
							Thread.Sleep( 100);
						}
					}
					if (this.m_TELIDDemoControl != null)
					{
						while ( !this.m_TELIDDemoControl.IsDisposed)
						{
							Thread.Sleep( 100);
						}
					}
					if (this.m_TextDemoControl != null)
					{
						while ( !this.m_TextDemoControl.IsDisposed)
						{
							Thread.Sleep( 100);
						}
					}
				};
				bgw.RunWorkerCompleted += delegate(object o, RunWorkerCompletedEventArgs args)
				{
					this.Close();
				};
				bgw.RunWorkerAsync();
			}
		}
		/// <summary>
		/// redirect code of click of the back button. can be triggered by code
		/// </summary>
		public void ClickBackButton()
		{
			// The automation Invoke pattern raises button_Close's normal Click. It needs the
			// button to be enabled, which RemovePanel ensures.
			var peer = new ButtonAutomationPeer(this.button_Close);
			var invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
			invokeProv.Invoke();
		}
		/// <summary>
		/// code for clicking the back button. is also invoked by remote call
		/// </summary>
		private void button_Close_Click(object sender, RoutedEventArgs e)
		{
			// ForceRemove is unhooked before the reference is dropped. Setting the field to null
			// also means AllDisposed and Window_Closing stop waiting for that control.
			if (this.m_ScanDemoControl != null)
			{
				this.m_ScanDemoControl.ForceRemove -= this.Control_ForceRemove;
				root.Children.Remove(this.m_ScanDemoControl);
				this.m_ScanDemoControl = null;
			}
			if (this.m_TELIDDemoControl != null)
			{
				this.m_TELIDDemoControl.ForceRemove -= this.Control_ForceRemove;
				root.Children.Remove(this.m_TELIDDemoControl);
				this.m_TELIDDemoControl = null;
			}
			if (this.m_TextDemoControl != null)
			{
				this.m_TextDemoControl.ForceRemove -= this.Control_ForceRemove;
				root.Children.Remove(this.m_TextDemoControl);
				this.m_TextDemoControl = null;
			}
			this.AddPanel();
		}
		/// <summary>
		/// checking if all controls are disposed
		/// </summary>
		private bool AllDisposed()
		{
			// A null field counts as disposed. For example, if only the text demo is open and it
			// is not disposed, the result is false.
			bool allDisposed = true;
			if (this.m_ScanDemoControl != null)
			{
				if ( !this.m_ScanDemoControl.IsDisposed)
				{
					allDisposed = false;
				}
			}
			if (this.m_TELIDDemoControl != null)
			{
				if ( !this.m_TELIDDemoControl.IsDisposed)
				{
					allDisposed = false;
				}
			}
			if (this.m_TextDemoControl != null)
			{
				if ( !this.m_TextDemoControl.IsDisposed)
				{
					allDisposed = false;
				}
			}
			return allDisposed;
		}
		/// <summary>
		/// Click event handler for button "ScanDemo": add control for ScanDemo to UI
		/// </summary>
		private void button_ScanDemo_Click(object sender,RoutedEventArgs e)
		{
			// Each launch builds a new control and gives it this window as owner and the taskbar
			// item so it can show progress.
			m_ScanDemoControl = new ScanDemoControl.ScanUserControl();
			m_ScanDemoControl.WindowOwner = this;
			m_ScanDemoControl.WindowTaskbarProgress = this.taskBarItemInfo;
			m_ScanDemoControl.ForceRemove += this.Control_ForceRemove;
			root.Children.Add(m_ScanDemoControl);
			image_currentOpen.Source = (ImageSource)this.FindResource("Image_SCANdemo");
			label_currentVersion.Text = string.Format("[Version {0}]",m_ScanDemoControl.StringVersion);
			// RemovePanel runs after the demo control is added to root. It takes the start panel
			// out and switches to the demo layout.
			this.RemovePanel();
		}
		/// <summary>
		/// Click event handler for button "TextDemo": add control for TextDemo to UI
		/// </summary>
		private void button_TextDemo_Click(object sender,RoutedEventArgs e)
		{
			m_TextDemoControl = new TextDemoControl.TextUserControl();
			m_TextDemoControl.WindowOwner = this;
			m_TextDemoControl.ForceRemove += this.Control_ForceRemove;
			// The text demo gets two string resources joined by a blank line. Both are looked up
			// in whichever culture dictionary is in front.
			m_TextDemoControl.InitToolDescription = this.FindResource("FeatureNotAvailable").ToString() + "\n\n" +
				this.FindResource("InitToolDescription").ToString();
			root.Children.Add(m_TextDemoControl);
			image_currentOpen.Source = (ImageSource)this.FindResource("Image_TEXTdemo");
			label_currentVersion.Text = string.Format("[Version {0}]",m_TextDemoControl.StringVersion);
			this.RemovePanel();
		}
		/// <summary>
		/// Click event handler for button "TELID Sensor-demo"
		/// </summary>
		private void button_TELIDDemo_Click(object sender,RoutedEventArgs e)
		{
			m_TELIDDemoControl = new TELIDSensorDemoControl.TELIDUserControl();
			m_TELIDDemoControl.WindowOwner = this;
			m_TELIDDemoControl.WindowTaskbarProgress = this.taskBarItemInfo;
			m_TELIDDemoControl.ForceRemove += this.Control_ForceRemove;
			root.Children.Add(m_TELIDDemoControl);
			image_currentOpen.Source = (ImageSource)this.FindResource("Image_SENSORdemo");
			label_currentVersion.Text = string.Format("[Version {0}]",m_TELIDDemoControl.StringVersion);
			this.RemovePanel();
		}
		/// <summary>
		/// force remove delegate
		/// </summary>
		void Control_ForceRemove( object sender)
		{
			// This is the same invoke path as ClickBackButton, so a control asking to be removed
			// goes through the normal back-button cleanup.
			var peer = new ButtonAutomationPeer(this.button_Close);
			var invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
			invokeProv.Invoke();
		}
		/// <summary>
		/// Click event handler for "Information" button
		/// </summary>
		private void button_Information_Click(object sender,RoutedEventArgs e)
		{
			AboutWindow aWin = new AboutWindow();
			aWin.Owner = this;
			// Only the main version is passed in. AboutWindow reads the three demo versions from
			// the controls' own constants.
			aWin.StringVersion = this.StringVersion;
			aWin.ShowDialog();
		}
		/// <summary>
		/// Click event handler for button "Help"
		/// </summary>
		private void button_Help_Click(object sender,RoutedEventArgs e)
		{
			// Help goes to every demo field that is set. In the flow shown only one is set at a
			// time, because launching a demo removes the panel and the back button clears all
			// three.
			if (this.m_ScanDemoControl != null)
			{
				this.m_ScanDemoControl.ShowHelp();
			}
			if (this.m_TELIDDemoControl != null)
			{
				this.m_TELIDDemoControl.ShowHelp();
			}
			if (this.m_TextDemoControl != null)
			{
				this.m_TextDemoControl.ShowHelp();
			}
		}
	}
}
