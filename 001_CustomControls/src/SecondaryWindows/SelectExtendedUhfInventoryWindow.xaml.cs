using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace CustomControls.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for SelectExtendedUhfInventoryWindow.xaml
    /// </summary>
    public partial class SelectExtendedUhfInventoryWindow : Window
    {
        /// <summary>
        /// Equals the selected UhfScan
        /// </summary>
        public UHFScanType SelectedExtendedScan;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_selectedExtendedScan">type of scan that has to be marked</param>
        public SelectExtendedUhfInventoryWindow(UHFScanType _selectedExtendedScan)
        {
            InitializeComponent();

            // Remember the preselected extended scan
            this.SelectedExtendedScan = _selectedExtendedScan;

            // Select the preselected scan type
            switch (_selectedExtendedScan)
            {
                // Any other scan type leaves every radio button unchecked by this code.
                case UHFScanType.Ext_Ant_RSSI_PC_EPC:
                    this.radioButton_EPC.IsChecked = true;
                    break;

                case UHFScanType.Ext_Ant_RSSI_PC_EPC_TID:
                    this.radioButton_EPCTID.IsChecked = true;
                    break;

                case UHFScanType.Ext_Ant_RSSI_TID:
                    this.radioButton_TID.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Escape closes without setting DialogResult, so ShowDialog reports false and the caller
        /// should ignore SelectedExtendedScan.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // on 'ESC' key press
            if (e.Key == Key.Escape)
            {
                // cancel scanning
                Close();
            }

            // if enter pressed
            // click OK
            if (e.Key == Key.Return)
            {
                // Enter is routed through the OK button's automation peer, so it runs the same
                // Click handler as a mouse click.
                ButtonAutomationPeer peer = new ButtonAutomationPeer(this.button_OK);
                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                invokeProv.Invoke();
            }
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Return scan command based on current selection
            if (radioButton_EPC.IsChecked == true)
            {
                SelectedExtendedScan = UHFScanType.Ext_Ant_RSSI_PC_EPC;
            }

            if (radioButton_EPCTID.IsChecked == true)
            {
                SelectedExtendedScan = UHFScanType.Ext_Ant_RSSI_PC_EPC_TID;
            }

            if (radioButton_TID.IsChecked == true)
            {
                SelectedExtendedScan = UHFScanType.Ext_Ant_RSSI_TID;
            }

            // Return as success and close
            this.DialogResult = true;
            this.Close();
        }
    }
}
