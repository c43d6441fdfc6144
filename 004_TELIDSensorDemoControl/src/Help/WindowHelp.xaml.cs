/*
 * Help window closed by Escape or Return; IsClosed is volatile, so a thread other than the UI
 * thread that reads it sees the flag set when closing starts.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;

namespace TELIDSensorDemoControl.Help
{
    /// <summary>
    /// Interaction logic for WindowHelp.xaml
    /// </summary>
    public partial class WindowHelp : Window
    {
        public volatile Boolean IsClosed;

        public WindowHelp()
        {
            InitializeComponent();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.Return:
                    Close();
                    break;
            }
        }

        /// <summary>
        /// Set in Closing, so it is already true while the window is still closing.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosed = true;
        }
    }
}
