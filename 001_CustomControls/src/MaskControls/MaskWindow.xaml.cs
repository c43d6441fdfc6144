/*
 * Dialog that hosts one of two mask editors, chosen by the reader interface value passed in, and
 * exposes the bit mask the user picks. The constructor creates a Mask_3000 for HF or a Mask_v4 for
 * UHF and places it in the grid. SetSupportedMask and SelectedMask then forward to whichever
 * editor exists. Callers set the supported mask after construction, show the window, and read
 * SelectedMask once it returns accepted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using microsensys.DevTools.Communication;

namespace CustomControls.MaskControls
{
    public partial class MaskWindow : Window
    {
        /// <summary>
        /// Null when the interface value matched neither case, which is why each member that uses
        /// it checks for null first.
        /// </summary>
        private UserControl m_maskControl = null;
        public UInt32 SelectedMask
        {
            get
            {
                // Read live from the editor, so it reflects checkbox changes made while the dialog
                // was open.
                if (this.m_maskControl != null)
                {
                    if (this.m_maskControl is Mask_3000)
                        return (this.m_maskControl as Mask_3000).Mask;
                    else if (this.m_maskControl is Mask_v4)
                        return (this.m_maskControl as Mask_v4).Mask;
                    else
                        return 0x0FFF; //enable all trasponders
                }
                else
                    return 0x0FFF; //enable all trasponders

            }
        }


        public MaskWindow(Int16 _frequency, UInt32 _mask)
        {
            InitializeComponent();

            switch (_frequency)
            {
                case ReaderConnectionSettings.InterfaceTypeEnum.HF:
                    this.m_maskControl = new Mask_3000(_mask);
                    break;
                case ReaderConnectionSettings.InterfaceTypeEnum.UHF:
                    this.m_maskControl = new Mask_v4(_mask);
                    break;
            }

            // With an unknown interface value the grid stays empty and SelectedMask falls back to
            // 0x0FFF.
            if (this.m_maskControl != null)
                this.grid.Children.Add(this.m_maskControl); // add control to grid
        }

        public void SetSupportedMask(UInt32 _supportedMask)
        {
            if (this.m_maskControl != null)
            {
                if (this.m_maskControl is Mask_3000)
                    (this.m_maskControl as Mask_3000).SetSupportedMask(_supportedMask);
                else if (this.m_maskControl is Mask_v4)
                    (this.m_maskControl as Mask_v4).SetSupportedMask(_supportedMask);
            }
        }

        // OK
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            // Marks the dialog accepted; ESC closes without setting this, so the caller sees a
            // non-accepted result.
            this.DialogResult = true;
            this.Close();
        }

        //  keypress
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // press ESC
            if (e.Key == Key.Escape)
                this.Close();
            // press ENTER
            else if (e.Key == Key.Return)
            {
                // Enter goes through the OK button's automation Invoke pattern, so the same click
                // handler runs and sets DialogResult.
                System.Windows.Automation.Peers.ButtonAutomationPeer peer = new System.Windows.Automation.Peers.ButtonAutomationPeer(this.button_OK);
                System.Windows.Automation.Provider.IInvokeProvider invokeProv = peer.GetPattern(System.Windows.Automation.Peers.PatternInterface.Invoke) as System.Windows.Automation.Provider.IInvokeProvider;
                invokeProv.Invoke();
            }
        }
    }
}
