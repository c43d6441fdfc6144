/*
 * Dialog that shows the target path and asks whether the scan list is saved as CSV or XML,
 * reporting the choice in IsXMLFormatType.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ScanDemoControl.SaveWindow
{
    /// <summary>
    /// Interaction logic for WindowSave.xaml - selects the format (CSV or XML) of the file to save
    /// </summary>
    public partial class WindowSave : Window
    {
        public bool IsXMLFormatType;

        public WindowSave(String _path)
        {
            this.InitializeComponent();
            this.textBlock_Path.Text = _path;
        }

        private void button_SaveCSV_Click(object sender, RoutedEventArgs e)
        {
            this.IsXMLFormatType = false;
            // Setting DialogResult needs the window to be shown with ShowDialog, which then
            // returns true.
            this.DialogResult = true;
            this.Close();
        }

        private void button_SaveXML_Click(object sender, RoutedEventArgs e)
        {
            this.IsXMLFormatType = true;
            this.DialogResult = true;
            this.Close();
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //close window
            {
                // Escape leaves DialogResult unset, so ShowDialog returns false and
                // IsXMLFormatType keeps its previous value.
                this.Close();
            }
        }
    }
}
