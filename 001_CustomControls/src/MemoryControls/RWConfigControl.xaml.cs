/*
 * Provides a WPF user control for configuring one read/write memory operation: the operation kind
 * chosen by radio buttons, a title, and an address range. The From, Length and To text boxes are
 * kept consistent, so editing one recomputes another. The parsed values live in the public From,
 * Length and To fields, where -1 means unset or invalid. Whenever a range or the operation
 * changes, ParameterChanged is raised, and the control's own handler turns the background red
 * until all three numbers are non-negative. The close button takes the control out of its parent
 * panel and then raises ControlRemoved.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CustomControls.MemoryControls
{
    public partial class RWConfigControl : UserControl
    {
        /// <summary>
        /// Raised with this control as sender after a full range has been computed or a radio
        /// button has been checked; the control also subscribes to it to recolour itself.
        /// </summary>
        public delegate void ParameterChangedEventHandler(object sender);
        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// Raised after the close button has already detached the control from its parent panel.
        /// </summary>
        public delegate void ControlRemovedEventHandler(object sender);
        public event ControlRemovedEventHandler ControlRemoved;

        public bool OperationRead
        {
            get
            {
                return radioButton_Read.IsChecked.Value;
            }
            set
            {
                radioButton_Read.IsChecked = value;
            }
        }

        public bool OperationWrite
        {
            get
            {
                return radioButton_Write.IsChecked.Value;
            }
            set
            {
                radioButton_Write.IsChecked = value;
            }
        }

        public bool OperationWriteAndLock
        {
            get
            {
                return radioButton_WriteAndLock.IsChecked.Value;
            }
            set
            {
                radioButton_WriteAndLock.IsChecked = value;
            }
        }

        /// <summary>
        /// The setter only checks the matching button; the getter reads the buttons in the order
        /// Read, Write, WriteAndLock and returns READ when none is checked.
        /// </summary>
        public RWOperations Operation
        {
            set
            {
                switch (value)
                {
                    case RWOperations.READ:
                        radioButton_Read.IsChecked = true;
                        break;

                    case RWOperations.WRITE:
                        radioButton_Write.IsChecked = true;
                        break;

                    case RWOperations.WRITE_AND_LOCK:
                        radioButton_WriteAndLock.IsChecked = true;
                        break;
                }
            }
            get
            {
                if (radioButton_Read.IsChecked.Value)
                {
                    return RWOperations.READ;
                }
                else if (radioButton_Write.IsChecked.Value)
                {
                    return RWOperations.WRITE;
                }
                else if (radioButton_WriteAndLock.IsChecked.Value)
                {
                    return RWOperations.WRITE_AND_LOCK;
                }
                else
                {
                    return RWOperations.READ;
                }
            }
        }

        public string OperationTitle
        {
            set
            {
                textBox_OperationTitle.Text = value;
            }
            get
            {
                return textBox_OperationTitle.Text;
            }
        }

        /// <summary>
        /// Set to false only by the constructor that copies an existing RWControl.
        /// </summary>
        public bool IsNew = true;
        /// <summary>
        /// From, Length and To hold the parsed range; -1 marks a field that is empty, cleared or
        /// failed to parse.
        /// </summary>
        public int From = -1;
        public int Length = -1;
        public int To = -1;

        public RWConfigControl()
        {
            // Required to initialize variables
            InitializeComponent();

            this.OperationTitle = "";

            // A new control starts red, because its range is still empty.
            this.Background = Brushes.Tomato;

            this.ParameterChanged += new ParameterChangedEventHandler(RWConfigControl_ParameterChanged);
        }

        /// <summary>
        /// Copies the operation, title, start and length from an existing RWControl; To is not
        /// copied, because it is derived from From and Length.
        /// </summary>
        public RWConfigControl(RWControl _cntr)
            : this()
        {
            IsNew = false;
            this.Operation = _cntr.Operation;
            this.OperationTitle = _cntr.Title;
            textBox_From.Text = String.Format("{0}", _cntr.RWFrom);
            textBox_Length.Text = String.Format("{0}", _cntr.RWLength);

            this.ParameterChanged += new ParameterChangedEventHandler(RWConfigControl_ParameterChanged);
        }

        /// <summary>
        /// Turns the background transparent only when From, Length and To are all zero or greater,
        /// and red otherwise.
        /// </summary>
        private void RWConfigControl_ParameterChanged(object sender)
        {
            if ((From >= 0) && (Length >= 0) && (To >= 0))
            {
                this.Background = Brushes.Transparent;
            }
            else
            {
                this.Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// Parses the start; once Length is known it derives To as From + Length - 1, for example
        /// From 10 and Length 4 giving To 13.
        /// </summary>
        private void textBox_From_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    From = Convert.ToInt32((sender as TextBox).Text);

                    if (Length != -1)
                    {
                        To = From + Length - 1;
                        // Writes To with its handler detached, so that To's handler does not
                        // recompute Length from the value just derived.
                        ModifyTextBoxText(textBox_To, String.Format("{0}", To), textBox_To_TextChanged);
                        if (ParameterChanged != null)
                        {
                            ParameterChanged(this);
                        }
                    }

                }
                else
                {
                    // An emptied start also invalidates To, so To is cleared while Length is kept.
                    From = -1;
                    To = -1;
                    ModifyTextBoxText(textBox_To, "", textBox_To_TextChanged);
                    this.Background = Brushes.Tomato;
                }

            }
            catch
            {
                // On a parse failure only From is reset; the box then shows an error marker and
                // the control turns red.
                From = -1;
                (sender as TextBox).Text = "-Error-";
                this.Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// Mirrors the From handler: a parsed Length derives To only when From is already set.
        /// </summary>
        private void textBox_Length_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    Length = Convert.ToInt32((sender as TextBox).Text);

                    if (From != -1)
                    {
                        To = From + Length - 1;
                        ModifyTextBoxText(textBox_To, String.Format("{0}", To), textBox_To_TextChanged);
                        if (ParameterChanged != null)
                        {
                            ParameterChanged(this);
                        }
                    }

                }
                else
                {
                    Length = -1;
                    To = -1;
                    ModifyTextBoxText(textBox_To, "", textBox_To_TextChanged);
                    this.Background = Brushes.Tomato;
                }

            }
            catch
            {
                Length = -1;
                (sender as TextBox).Text = "-Error-";
                this.Background = Brushes.Tomato;
            }
        }
        /// <summary>
        /// Works backwards from the end: Length = To - From + 1, so From 10 and To 13 give Length
        /// 4. It needs From to be set and leaves From unchanged.
        /// </summary>
        private void textBox_To_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if ((sender as TextBox).Text.Length > 0)
                {
                    To = Convert.ToInt32((sender as TextBox).Text);

                    if (From != -1)
                    {
                        Length = To - From + 1;
                        // Length is written with its handler detached, so the Length handler does
                        // not derive To again and loop back into this method.
                        ModifyTextBoxText(textBox_Length, String.Format("{0}", Length), textBox_Length_TextChanged);
                        if (ParameterChanged != null)
                        {
                            ParameterChanged(this);
                        }
                    }
                }
                else
                {
                    To = -1;
                    Length = -1;
                    ModifyTextBoxText(textBox_Length, "", textBox_Length_TextChanged);
                    this.Background = Brushes.Tomato;
                }
            }
            catch
            {
                To = -1;
                (sender as TextBox).Text = "-Error-";
                this.Background = Brushes.Tomato;
            }
        }

        /// <summary>
        /// Sets a box's text without running the given TextChanged handler, by removing it for the
        /// assignment and then adding it back; the handlers use it to update each other's boxes.
        /// </summary>
        private void ModifyTextBoxText(TextBox _tbox, string _text, TextChangedEventHandler _handler)
        {
            _tbox.TextChanged -= _handler;
            _tbox.Text = _text;
            _tbox.TextChanged += _handler;
        }

        /// <summary>
        /// Assumes the parent is a Panel; listeners are told only after the control has been
        /// removed.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            (this.Parent as Panel).Children.Remove(this);
            if (ControlRemoved != null)
            {
                ControlRemoved(this);
            }
        }

        /// <summary>
        /// A change of operation counts as a parameter change, so listeners can pick up the new
        /// selection.
        /// </summary>
        private void radioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (ParameterChanged != null)
            {
                ParameterChanged(this);
            }
        }
    }
}
