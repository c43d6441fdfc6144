using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace iIDDemo2013_Main
{
	/// <summary>
	/// Interaction logic for AboutWindow.xaml
	/// </summary>
	public partial class AboutWindow : Window
	{
		/// <summary>
		/// Write-only. The caller sets it after construction; the constructor fills only the demo
		/// versions and the platform.
		/// </summary>
		public string StringVersion
		{
			set
			{
				label_Version.Text = value;
			}
		}
		public AboutWindow()
		{
			this.InitializeComponent();
			string strAppVersions = "" + 
				string.Format("SCANdemo:\t{0}\n", ScanDemoControl.ScanUserControl.APPLICATION_VERSION) +
				string.Format("TEXTdemo:\t{0}\n",TextDemoControl.TextUserControl.APPLICATION_VERSION) +
				string.Format("SENSORdemo:\t{0}",TELIDSensorDemoControl.TELIDUserControl.APPLICATION_VERSION);
			label_AppsVersions.Text = strAppVersions;
			string strPlatform = "Windows ";
			int major = Environment.OSVersion.Version.Major;
			int minor = Environment.OSVersion.Version.Minor;
			// Maps the OSVersion major/minor to a name. Under major 5 or 6, an unlisted minor
			// leaves just "Windows ". Major 10 with a nonzero minor appends " Not defined ". Any
			// other major replaces the whole string, dropping the "Windows " prefix.
			switch (major)
			{
				case 5:
					switch (minor)
					{
						case 0: // Windows 2000
							strPlatform += "2000 ";
							break;
						case 1: // Windows XP
							strPlatform += "XP ";
							break;
						case 2: // Windows XP 64-Bit
							strPlatform += "XP 64-Bit Edition ";
							break;
					}
					break;
				case 6:
					switch (minor)
					{
						case 0:// Windows Vista
							strPlatform += "Vista ";
							break;
						case 1: // Windows 7
							strPlatform += "7 ";
							break;
						case 2: // Windows 8
							strPlatform += "8 ";
							break;
						case 3: // Windows 8.1
							strPlatform += "8.1";
							break;
					}
					break;
				case 10:
					strPlatform += (minor == 0) ? "10 " : " Not defined ";
					break;
				default: 
					strPlatform = " Not defined ";
					break;
			}
			// if Windows is x64-Version: add string " 64-Bit"
			if (strPlatform.IndexOf("XP") < 0)
			{
				// XP32 does not know about "64-Bit" so this is not required for XP
				if (Environment.Is64BitOperatingSystem)
				{
					// Skipped for every name containing XP, including "XP 64-Bit Edition", so that
					// name never gets a second 64-Bit suffix.
					strPlatform += " 64-Bit";
				}
			}
			// write platform-string to label
			label_Platform.Text = strPlatform;
		}
		/// <summary>
		/// Hyperlink click event handler. starting URI
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender,RequestNavigateEventArgs e)
		{
			try
			{
				// UseShellExecute lets the shell open the URI with its default handler; any
				// exception from starting it is swallowed.
				Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
			}
			catch
			{
			}
		}
		/// <summary>
		/// key up event window. checking for escape key
		/// </summary>
		private void Window_PreviewKeyUp(object sender,System.Windows.Input.KeyEventArgs e)
		{
			// Both Escape and Return close the dialog. The preview event sees the key even when a
			// child control has focus.
			if (e.Key == System.Windows.Input.Key.Escape)
			{
				this.Close();
			}
			if (e.Key == System.Windows.Input.Key.Return)
			{
				this.Close();
			}
		}
	}
}
