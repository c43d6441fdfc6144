/*
 * Modal choice dialog asking whether a file to load is a configuration file or a dataset file.
 * Either button sets IsConfigFile, sets DialogResult to true and closes, so the caller reads
 * IsConfigFile once ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TextDemoControl.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for LoadFileTypeSelectWindow.xaml
    /// </summary>
    public partial class LoadFileTypeSelectWindow : Window
    {
        public bool IsConfigFile;
        public LoadFileTypeSelectWindow()
        {
            this.InitializeComponent();
        }

        private void button_ConfigLoad_Click(object sender, RoutedEventArgs e)
        {
            this.IsConfigFile = true;
            this.DialogResult = true;
            this.Close();
        }

        private void button_DatasetLoad_Click(object sender, RoutedEventArgs e)
        {
            this.IsConfigFile = false;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Escape closes without setting DialogResult, so ShowDialog returns false and IsConfigFile
        /// keeps its default of false.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //close window
            {
                this.Close();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // A Storyboard resource keyed "sb" must exist, because the result is used without a
            // null check.
            System.Windows.Media.Animation.Storyboard sb = (System.Windows.Media.Animation.Storyboard)this.TryFindResource("sb");

            sb.Begin(this);
        }
    }
}
