/*
 * A WPF editor panel for one data-type entry: the user picks a type from a combo box filled from
 * DataTypeEnum and, for the string, fill and skip types, types a length. DataType parses the
 * selected item's text back into the enum, and DataLength turns that choice and the length box
 * into a byte count. Choosing a type or entering a positive length raises ParameterChanged so a
 * listener can re-read both properties. The close button detaches the control from its Panel
 * parent and then raises ControlRemoved. A second constructor preloads the editor from an existing
 * RWDataTypeControl and clears IsNew.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls.MemoryControls
{
    /// <summary>
    /// Interaction logic for RWDataType_ConfigControl.xaml
    /// </summary>
    public partial class RWDataType_ConfigControl : UserControl
    {
        /// <summary>
        /// Raised after the selection or a valid length changes; listeners read DataType and
        /// DataLength from the sender.
        /// </summary>
        public delegate void ParameterChangedEventHandler(object sender);
        public event ParameterChangedEventHandler ParameterChanged;
        /// <summary>
        /// Raised only after the control has already been taken out of its parent panel.
        /// </summary>
        public delegate void ControlRemovedEventHandler(object sender);
        public event ControlRemovedEventHandler ControlRemoved;

        public string OperationTitle
        {
            get { return textBox_OperationTitle.Text; }
            set { textBox_OperationTitle.Text = value; }
        }
        /// <summary>
        /// The getter parses the selected item's text by enum name and falls back to data_skip when
        /// nothing is selected or the text is empty or not a member name. The setter relies on
        /// combo item i matching the enum member with numeric value i, as the constructor adds
        /// names in declaration order.
        /// </summary>
        public DataTypeEnum DataType
        {
            get
            {
                try
                {
                    string datatype = (comboBox_DataType.SelectedItem as ComboBoxItem).Content.ToString();
                    if (datatype.Length > 0)
                    {
                        return (DataTypeEnum)Enum.Parse(typeof(DataTypeEnum), datatype);
                    }
                }
                catch { }
                return DataTypeEnum.data_skip;
            }
            set { comboBox_DataType.SelectedIndex = (int)value; }
        }
        /// <summary>
        /// Byte count for the current type. Numeric and date types have fixed sizes, while the
        /// length-entered types read textBox_Length. ASCII, fill and skip use the number as is, and
        /// the UTF variants multiply it by 4, so "5" with UTF8 gives 20. Non-numeric text falls
        /// through to 0.
        /// </summary>
        public int DataLength
        {
            get
            {
                try
                {
                    switch (DataType)
                    {
                        case DataTypeEnum.num_byte:
                        case DataTypeEnum.num_sbyte:
                            return 1;
                        case DataTypeEnum.num_ushort:
                        case DataTypeEnum.num_short:
                            return 2;
                        case DataTypeEnum.num_uint:
                        case DataTypeEnum.num_int:
                        case DataTypeEnum.num_float:
                            return 4;
                        case DataTypeEnum.num_ulong:
                        case DataTypeEnum.num_long:
                            return 8;
                        case DataTypeEnum.data_fill:
                        case DataTypeEnum.data_skip:
                        case DataTypeEnum.data_string_ASCII:
                            // A failed parse is swallowed and the break leads to the final return
                            // of 0.
                            try { return int.Parse(textBox_Length.Text); } catch { }
                            break;
                        case DataTypeEnum.data_string_UTF8:
                            try { return int.Parse(textBox_Length.Text) * 4; } catch { }
                            break;
                        case DataTypeEnum.data_string_UTF16:
                            try { return int.Parse(textBox_Length.Text) * 4; } catch { }
                            break;
                        case DataTypeEnum.data_string_UTF32:
                            try { return int.Parse(textBox_Length.Text) * 4; } catch { }
                            break;
                        case DataTypeEnum.date_BCD_YYMMDD:
                        case DataTypeEnum.date_BCD_DDMMYY:
                        case DataTypeEnum.date_BCD_MMDDYY:
                            return 3;
                        case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            return 6;
                        // These two names include a weekday byte, so they are one longer than the
                        // six-byte date-time forms.
                        case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            return 7;
                        case DataTypeEnum.dateTime_UNIX:
                            return 4;
                    }
                }
                catch { }
                return 0;
            }
        }
        /// <summary>
        /// True for an editor built empty and false when built from an existing RWDataTypeControl.
        /// </summary>
        public bool IsNew = true;

        public RWDataType_ConfigControl()
        {
            InitializeComponent();
            OperationTitle = "";

            // Fill the datatypes
            string[] names = Enum.GetNames(typeof(DataTypeEnum));
            // The loop stops one short, so the last enum name never appears as a choice and
            // DataType cannot return it from the combo box.
            for (int i = 0; i < names.Length - 1; i++)      // Not the last one
            {
                comboBox_DataType.Items.Add(new ComboBoxItem() { Content = names[i] });
            }
            // Selecting the first entry runs comboBox_DataType_SelectionChanged, which sets the
            // example text and length box visibility for that type.
            comboBox_DataType.SelectedIndex = 0;
            // Starts the length at 1, a value textBox_Length_TextChanged accepts.
            textBox_Length.Text = "1";

        }
        /// <summary>
        /// Runs the default constructor first, so the combo box is already filled before DataType
        /// is assigned.
        /// </summary>
        public RWDataType_ConfigControl(RWDataTypeControl _rwc)
            : this()
        {
            IsNew = false;      // Modifying existing one (NOT new)
            DataType = _rwc.DataType;
            switch (DataType)
            {
                case DataTypeEnum.data_fill:
                case DataTypeEnum.data_skip:
                case DataTypeEnum.data_string_ASCII:
                case DataTypeEnum.data_string_UTF8:
                case DataTypeEnum.data_string_UTF16:
                case DataTypeEnum.data_string_UTF32:
                    // The length box is only used by these data types
                    textBox_Length.Text = string.Format("{0}", _rwc.DataLength);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Assumes the parent is a Panel. Removal happens before the event, so subscribers see the
        /// control already detached.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Removed from Parent
            (this.Parent as Panel).Children.Remove(this);

            if (ControlRemoved != null)
                ControlRemoved(this);
        }

        /// <summary>
        /// Updates the hint text beside the combo box for the new type and then notifies listeners,
        /// with any exception swallowed.
        /// </summary>
        private void comboBox_DataType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Hidden by default so that only the length-typed cases below show the box again.
                textBox_Length.Visibility = Visibility.Hidden;

                switch (DataType)
                {
                    case DataTypeEnum.num_byte:
                        textBlock_DataTypeExample.Text = "0..255";
                        // The exponent block sits beside the example text, which is how "x 10"
                        // with "18" reads as a power of ten. Types with plain ranges hide it.
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_sbyte:
                        textBlock_DataTypeExample.Text = "±127";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_ushort:
                        textBlock_DataTypeExample.Text = "0..65535";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_short:
                        textBlock_DataTypeExample.Text = "±32767";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_uint:
                        textBlock_DataTypeExample.Text = "0..4294967295";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_int:
                        textBlock_DataTypeExample.Text = "±2147483647";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.num_ulong:
                        textBlock_DataTypeExample.Text = "0..18.8 x 10";
                        textBlock_Exponent.Text = "18";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;
                    case DataTypeEnum.num_long:
                        textBlock_DataTypeExample.Text = "±9.22 x 10";
                        textBlock_Exponent.Text = "18";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;
                    case DataTypeEnum.num_float:
                        textBlock_DataTypeExample.Text = "±3.4 x 10";
                        textBlock_Exponent.Text = "38";
                        textBlock_Exponent.Visibility = Visibility.Visible;
                        break;
                    case DataTypeEnum.data_fill:
                    case DataTypeEnum.data_skip:
                    case DataTypeEnum.data_string_ASCII:
                    case DataTypeEnum.data_string_UTF8:
                    case DataTypeEnum.data_string_UTF16:
                    case DataTypeEnum.data_string_UTF32:
                        // These types need a count, so the example text becomes a label for the
                        // now visible length box.
                        textBlock_DataTypeExample.Text = "Length: ";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        textBox_Length.Visibility = Visibility.Visible;
                        break;
                    case DataTypeEnum.date_BCD_DDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.date_BCD_MMDDYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x010220";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.date_BCD_YYMMDD:
                        textBlock_DataTypeExample.Text = "2020-01-02 --> 0x200102";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 --> 0x200102131530";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 --> 0x301513020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0x20010204131530";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0x30151304020120";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                    case DataTypeEnum.dateTime_UNIX:
                        textBlock_DataTypeExample.Text = "2020-01-02 13:15:30 (Thursday) --> 0xF2EC0D5E";
                        textBlock_Exponent.Visibility = Visibility.Hidden;
                        break;
                }

                // Raised after the hint text is updated, and it fires for every selection change,
                // including the one made in the constructor.
                if (ParameterChanged != null)
                    ParameterChanged(this);
            }
            catch { }
        }

        /// <summary>
        /// Checks each edit of the length box. Only a positive integer raises ParameterChanged and
        /// clears the red background. Zero, negative, empty, non-numeric or overflowing text marks
        /// the control LightCoral without notifying anyone, so listeners keep the last valid
        /// length.
        /// </summary>
        private void textBox_Length_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                int length_update = int.Parse(textBox_Length.Text);
                if (length_update > 0)
                {
                    // Parsing ok
                    if (ParameterChanged != null)
                        ParameterChanged(this);
                    // The return skips the error color below, which is reached both by a parse
                    // exception and by a non-positive value.
                    this.Background = Brushes.Transparent;
                    return;
                }
            }
            catch { }   // Just to show back color
            this.Background = Brushes.LightCoral;
        }
    }
}
