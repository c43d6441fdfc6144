/*
 * Help window that fills its root panel with help content when loaded and closes on Escape or
 * Return. For any UI language other than Spanish ("es") it sets the title and adds the English
 * help control with its advanced view enabled; for Spanish nothing is added. Closing sets IsClosed
 * so other code can check whether the window is gone.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Globalization;

namespace TextDemoControl.Help
{
    /// <summary>
    /// Interaction logic for WindowHelp.xaml
    /// </summary>
    public partial class WindowHelp : Window
    {
        /// <summary>
        /// Volatile so a read on another thread sees the value written in Window_Closing.
        /// </summary>
        public volatile Boolean IsClosed;

        public WindowHelp()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CultureInfo ci = CultureInfo.CurrentUICulture;

            switch (ci.TwoLetterISOLanguageName)
            {
                case "es":
                    break;
                default:
                    this.Title = "Help";
                    TEXTdemoHelp_en helpForm =
                        new TEXTdemoHelp_en();
                    helpForm.AdvancedViewEnabled
                        = true;
                    root.Children.Add(helpForm);
                    break;
            }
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

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosed = true;
        }
    }
}
