/*
 * Checkbox editor for an HF transponder mask, where each checkbox's Tag holds its bit as a hex
 * string. The constructor loads the starting mask into the boxes and only then wires Checked, so
 * later ticks OR bits in. Unticking clears bits, and SetSupportedMask greys out the boxes the
 * reader cannot use. The iIDG and PicoTAG boxes exclude each other.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CustomControls.MaskControls
{
    public partial class Mask_3000 : UserControl
    {
        private UInt32 m_Mask;
        public UInt32 Mask
        {
            get { return this.m_Mask; }
            set
            {
                // set value
                this.m_Mask = value;
            }
        }

        public Mask_3000(UInt32 _mask)
        {
            InitializeComponent();

            this.m_Mask = _mask;
            // Runs before Checked is wired here, so ticking boxes for the starting mask does not
            // enter checkBox_Checked or trigger the iIDG/PicoTAG exclusion.
            this.UpdateCheckBoxes();

            // register the checkbox eventhandler
            for (int i = 0; i < this.groupBoxGrid.Children.Count; ++i)
            {
                if (this.groupBoxGrid.Children[i] is CheckBox)
                    (this.groupBoxGrid.Children[i] as CheckBox).Checked += new RoutedEventHandler(this.checkBox_Checked);
            }
        }

        public void SetSupportedMask(UInt32 _supportedMask)
        {
            // disable unsupported checkboxes
            for (int i = 0; i < this.groupBoxGrid.Children.Count; ++i)
            {
                // Only disables, never re-enables, and leaves IsChecked alone, so a disabled box
                // that was ticked keeps its bit in Mask.
                if (this.groupBoxGrid.Children[i] is CheckBox)
                    if ((_supportedMask & System.Convert.ToUInt32((string)((this.groupBoxGrid.Children[i] as CheckBox).Tag), 16)) == 0)
                        (this.groupBoxGrid.Children[i] as CheckBox).IsEnabled = false;
            }
        }

        private void UpdateCheckBoxes()
        {
            // set all check boxes
            for (int i = 0; i < this.groupBoxGrid.Children.Count; ++i)
            {
                if (this.groupBoxGrid.Children[i] is CheckBox)
                    if ((this.m_Mask & System.Convert.ToUInt32((string)((this.groupBoxGrid.Children[i] as CheckBox).Tag), 16)) != 0)
                        (this.groupBoxGrid.Children[i] as CheckBox).IsChecked = true;
            }
        }

        private void checkBox_Checked(object sender, RoutedEventArgs e)
        {
            // set mask
            this.m_Mask |= System.Convert.ToUInt32((string)(sender as CheckBox).Tag, 16);

            // uncheck fore/counter parts
            if (System.Convert.ToUInt32((string)(sender as CheckBox).Tag, 16) == MaskValues.Mask_iIDG)
                this.checkBox_PicoTAG.IsChecked = false;
            if (System.Convert.ToUInt32((string)(sender as CheckBox).Tag, 16) == MaskValues.Mask_PICOTAG)
                this.checkBox_iIDG.IsChecked = false;
        }

        /// <summary>
        /// Subtracting the tag from 0xFFF builds the AND mask: tag "4" gives 0xFFB, which clears
        /// bit 2 and keeps the other low twelve bits.
        /// </summary>
        private void checkBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // reset mask
            this.m_Mask &= 0xFFF - System.Convert.ToUInt32((string)(sender as CheckBox).Tag, 16);
        }
    }
}
