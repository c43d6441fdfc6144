/*
 * Dialog for editing read/write configurations alongside a memory map. The caller passes existing
 * controls through SetCurrentRWControls, each parameter change redraws the map from GetControls,
 * and OK or Enter remove invalid entries before closing with DialogResult true, so GetControls
 * afterwards returns only the kept ones. Escape closes without a result.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using CustomControls.MemoryControls;


namespace TextDemoControl.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for NewRWConfigWindow.xaml
    /// </summary>
    public partial class NewRWConfigWindow : Window
    {
        public NewRWConfigWindow()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates both linked controls.
            rwconfigListControl.LinkToMemRepresentationControl(memRepresentation);
        }

        public void SetCurrentRWControls(RWControl[] _presentControls)
        {
            rwconfigListControl.SetCurrentRWControls(_presentControls);
        }

        private void button_AddNew_Click(object sender, RoutedEventArgs e)
        {

        }

        public RWConfigControl[] GetControls()
        {
            return rwconfigListControl.GetControls();
        }

        private void rwcc_ParameterChanged(object sender)
        {
            memRepresentation.SetMemory(GetControls());
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            SetResultOK();
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.Return:
                    SetResultOK();
                    break;
            }
        }

        private void SetResultOK()
        {
            rwconfigListControl.RemoveInvalidControls();
            DialogResult = true;
            Close();
        }
    }
}
