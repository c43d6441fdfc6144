using System;
using System.Windows;

namespace CustomControls.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for DetectingReaderWindow.xaml - shown (modeless) while the Reader is detected
    /// </summary>
    public partial class DetectingReaderWindow : Window
    {
        /// <summary>
        /// True once the window has been closed
        /// </summary>
        public volatile Boolean IsClosed;

        public DetectingReaderWindow()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
        }
    }
}
