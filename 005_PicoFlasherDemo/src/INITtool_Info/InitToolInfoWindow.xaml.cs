using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace TextDemoControl.INITtool_Info
{
    /// <summary>
    /// Interaction logic for InitToolInfoWindow.xaml
    /// </summary>
    public partial class InitToolInfoWindow : Window
    {
        public string Description { set { this.label_InitToolDescription.Text = value; } }

        public InitToolInfoWindow()
        {
            this.InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // UseShellExecute makes the system open the URI with its default handler instead
                // of starting it as an executable.
                Process.Start(new ProcessStartInfo(e.Uri.ToString()) { UseShellExecute = true });
            }
            catch
            {
                //do nothing if there are any issues opening the link
            }
        }

        /// <summary>
        /// A preview event tunnels, so these keys close the window even when a focused child would
        /// handle them.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //close window by pressing Escape
            {
                this.Close();
            }
            if (e.Key == Key.Return) //also close window with <ENTER>
            {
                this.Close();
            }
        }
    }
}
