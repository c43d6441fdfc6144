/*
 * Dialog that shows the target folder and asks for CSV or XML, reporting the choice in
 * IsCSVSelected.
 */
using System.Windows;
using System.Windows.Input;

namespace TELIDSensorDemoControl.SaveWindow
{
    /// <summary>
    /// Interaction logic for SaveTypeWindow.xaml
    /// </summary>
    public partial class SaveTypeWindow : Window
    {
        public bool IsCSVSelected;
        public SaveTypeWindow(string _folder)
        {
            this.InitializeComponent();
            this.textBlock_Folder.Text = "Save to: " + _folder;
        }

        private void button_CSV_Click(object sender, RoutedEventArgs e)
        {
            this.IsCSVSelected = true;
            // Setting DialogResult closes a window shown with ShowDialog, so no Close call is
            // needed.
            this.DialogResult = true;
        }

        private void button_XML_Click(object sender, RoutedEventArgs e)
        {
            this.IsCSVSelected = false;
            this.DialogResult = true;
        }

        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //close window
            {
                // DialogResult stays unset, so ShowDialog returns false; IsCSVSelected is then
                // false too, and callers must check DialogResult first.
                this.Close();
            }
        }
    }
}
