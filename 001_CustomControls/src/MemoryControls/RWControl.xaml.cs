/*
 * A user control for one memory read or write range: it shows start, length and end, lets the user
 * edit the content as ASCII or hex text, and starts or stops the operation with one button. The
 * content lives both as text in the text box and as bytes in m_ContentBytes. The
 * m_TextboxChangesHandled flag records whether the text has been edited since the last sync, so a
 * format switch first parses the old text into bytes and then redraws them in the new format.
 * SetRunning and SetIdle switch which inputs are enabled and whether the button acts as Start or
 * Stop, while IsRunning starts or stops the "sb" storyboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using microsensys.DevTools.Converter;

namespace CustomControls.MemoryControls
{
    /// <summary>
    /// Interaction logic for RWControl.xaml
    /// </summary>
    public partial class RWControl : UserControl
    {
        private bool m_advancedView = true;
        /// <summary>
        /// False while the text box holds edits not yet parsed into m_ContentBytes;
        /// textBox_TextChanged clears it, and both Update methods set it again.
        /// </summary>
        private bool m_TextboxChangesHandled = true;

        #region Events
        /// <summary>
        /// Raised after the start/stop button has already switched the control to running or idle,
        /// so subscribers can read IsRunning to tell which.
        /// </summary>
        public delegate void StartButtonPressedEventHandler(RWControl sender);
        public event StartButtonPressedEventHandler StartButtonPressed;

        #endregion //Events
        #region Attributes
        #region Properties

        /// <summary>
        /// Gets or sets the state of the checkbox IsSelectedToExecute.
        /// </summary>
        /// <value>
        /// <c>true</c> if [checkbox state]; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelectedToExecute
        {
            // Assumes the checkbox is never indeterminate, because .Value on a null IsChecked
            // throws.
            get { return checkBox_ExecuteSelected.IsChecked.Value; }
            set { checkBox_ExecuteSelected.IsChecked = value; }
        }

        private bool m_isFixedField;
        /// <summary>
        /// Gets or sets the state of the textbox
        /// </summary>
        /// <value>
        ///   <c>true</c> if textbox is not editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsFixedField
        {
            get { return m_isFixedField; }
            // Setting true disables the text box and close button, but setting false re-enables
            // nothing by itself; SetIdle reads the field to decide what to re-enable.
            set
            {
                m_isFixedField = value;
                if (m_isFixedField)
                {
                    textBox.IsEnabled = false;
                    buttonClose.IsEnabled = false;
                }
            }

        }

        private bool m_isRunning;
        public bool IsRunning
        {
            get { return m_isRunning; }
            set
            {
                m_isRunning = value;

                // Running retargets the storyboard resource at this control and begins it;
                // otherwise it is stopped and Background is explicitly set back to Transparent.
                if(m_isRunning)
                {
                    Storyboard.SetTarget((FindResource("sb") as Storyboard), this);
                    (FindResource("sb") as Storyboard).Begin();
                    return;
                }
                (FindResource("sb") as Storyboard).Stop();
                Background = Brushes.Transparent; 
            }
        }

        /// <summary>
        /// Content bytes of the textbox, padded with blanks at the end if to short.
        /// </summary>
        /// <value>
        /// The content bytes.
        /// </value>
        private byte[] m_ContentBytes;

        /// <summary>
        /// Gets or sets the content bytes.
        /// </summary>
        /// <value>
        /// The content bytes.
        /// </value>
        public byte[] ContentBytes
        {
            // Parses the current text first, so unsynced edits are included, then fits the result
            // to m_RWLength. With RWLength 8, a parse yielding 3 bytes gets 5 bytes of 32
            // appended; a parse yielding 10 bytes loses its last 2.
            get
            {
                List<byte> contentBytes = new List<byte>();

                UpdateContentBytes();
                contentBytes.AddRange(m_ContentBytes);

                while (contentBytes.Count < m_RWLength)
                {
                    contentBytes.Add(32);
                }
                while (contentBytes.Count > m_RWLength)
                    contentBytes.RemoveAt(contentBytes.Count - 1);

                return contentBytes.ToArray();
            }
             // Only truncates to m_RWLength and does not pad; the text box is then redrawn from
             // the stored bytes in the current format.
             set
            {
                List<byte> contentBytes = new List<byte>();
                contentBytes.AddRange(value);

                while (contentBytes.Count > m_RWLength)
                {
                    contentBytes.RemoveAt((contentBytes.Count - 1));
                }
                m_ContentBytes = contentBytes.ToArray();

                UpdateTextBox();
            }
        }

        /// <summary>
        /// Gets or sets the content string.
        /// This may differ from ContentBytes because of white spaces.
        /// </summary>
        /// <value>
        /// The content string.
        /// </value>
        public string ContentString
        {
            get
            {
                return textBox.Text;
            }
            // Text is cut to MaxLength, which depends on both RWLength and the format, so it must
            // be set after those.
            set
            {
                if (value.Length > textBox.MaxLength)
                {
                    textBox.Text = value.Substring(0, textBox.MaxLength);
                }
                else
                {
                    textBox.Text = value;
                }
            }
        }

        private RWOperations m_operation;
        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        /// <value>
        /// The operation.
        /// </value>
        public RWOperations Operation
        {
            get
            {
                return m_operation;
            }
            set
            {
                m_operation = value;
                // Values other than the three handled leave the header and image unchanged.
                switch(m_operation)
                {
                    case RWOperations.READ:
                        groupBoxOperation_Type.Header = "Operation:   Read";
                        imageOperationType.Source = (ImageSource)FindResource("Read");
                        break;
                    case RWOperations.WRITE:
                        groupBoxOperation_Type.Header = "Operation:   Write";
                        imageOperationType.Source = (ImageSource)FindResource("Write");
                        break;
                    case RWOperations.WRITE_AND_LOCK:
                        groupBoxOperation_Type.Header = "Operation:   Write & Lock";
                        imageOperationType.Source = (ImageSource)FindResource("WriteLock");
                        break;
                }
            }
        }

        /// <summary>
        /// Is the current control for read operation
        /// </summary>
        /// <value>
        ///   <c>true</c> if operation is read; otherwise, <c>false</c>.
        /// </value>
        public bool OperationRead
        {
            get
            {
                return (m_operation == RWOperations.READ);
            }
        }

        private Int32 m_RWFrom;
        /// <summary>
        /// Gets or sets the RW start address.
        /// </summary>
        /// <value>
        /// The RW address.
        /// </value>
        public Int32 RWFrom
        {
            get { return m_RWFrom; }
            set
            {
                m_RWFrom = value;
                label_From.Content = string.Format("{0}", value);
            }
        }

        private Int32 m_RWLength;
        /// <summary>
        /// Gets or sets the length of the RW operation.
        /// </summary>
        /// <value>
        /// The length of the RW operation.
        /// </value>
        public Int32 RWLength
        {
            get { return m_RWLength; }
            set
            {
                // MaxLength is derived from FormatCurrent, so the format must be set before the
                // length; the constructors follow this order, and the format handler reassigns
                // RWLength to recompute it. For HEX with 8 bytes the limit is 8*3-1 = 23
                // characters, e.g. "01 02 03 04 05 06 07 08".
                m_RWLength = value;
                label_Length.Content = string.Format("{0} Bytes",value);
                switch (FormatCurrent)
                {
                    case Formats.ASCII:
                        textBox.MaxLength = value;
                        break;
                    case Formats.HEX:
                        textBox.MaxLength = (value * 3) - 1; // eg. 01 02 xx: 7 = 8*3 -1 (remove last space) 
                        break;               
                }
            }
        }

        private Int32 m_RWTo;
        /// <summary>
        /// Gets or sets the RW to value.
        /// </summary>
        /// <value>
        /// The RW to.
        /// </value>
        public Int32 RWTo
        {
            get { return m_RWTo; }
            set
            {
                m_RWTo = value;
                label_To.Content = string.Format("{0}", value);
            }
        }

        /// <summary>
        /// The m_format current
        /// </summary>
        private Formats m_formatCurrent;

        /// <summary>
        /// Gets or sets the format current.
        /// </summary>
        /// <value>
        /// The format current.
        /// </value>
        public Formats FormatCurrent
        {
            get { return m_formatCurrent; }
            set
            {
                // Assumes ASCII is the first combo box item and HEX the second. When
                // comboBox_Format_SelectionChanged is subscribed, changing the index here can run
                // that handler.
                m_formatCurrent = value;
                if (m_formatCurrent == Formats.ASCII)
                {
                    comboBox_Format.SelectedIndex = 0;
                }

                if (m_formatCurrent == Formats.HEX)
                {
                    comboBox_Format.SelectedIndex = 1;
                }
            }
        }
        
        #region Dependency Properties

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get { return label_Title.Content.ToString(); }
            set { label_Title.Content = value; }
        }

        /// <summary>
        /// The m_advanced view
        /// </summary>
        public bool AdvancedView
        {
            get
            {
                return m_advancedView; 
            }
            set
            {
                m_advancedView = value;
                // Advanced view shows the range grid and format selector and grows the control to
                // at least 117; the simple view hides them, keeping their layout space, and caps
                // the height at 85.
                if (m_advancedView)
                {
                    gridFromLength.Visibility = Visibility.Visible;
                    comboBox_Format.Visibility = Visibility.Visible;
                    if (Height < 117)
                    {
                        Height = 117; // represents the old value at 117
                    }
                }
                else
                {
                    gridFromLength.Visibility = Visibility.Hidden;
                    comboBox_Format.Visibility = Visibility.Hidden;
                    // With the selector hidden, the format is forced back to the first item,
                    // ASCII.
                    comboBox_Format.SelectedIndex = 0;
                    if (Height > 85)
                    {
                        Height = 85;
                    }
                }
            }
        }
        #endregion //Dependency Properties

        #endregion //Properties
        #region Constructors
        public RWControl()
        {
            // FormatCurrent is assigned before RWLength so that MaxLength is computed for ASCII.
            InitializeComponent();
            Title = "Example";
            Operation = RWOperations.READ;
            groupBoxOperation_Type.Header = "Operation:   Read";
            IsSelectedToExecute = false;
            FormatCurrent = Formats.ASCII;          
            RWFrom = 0;
            RWLength = 8;
            RWTo = RWFrom + RWLength - 1; 
        }

        /// <summary>
        /// The format is set before the length so that MaxLength matches it. SelectionChanged is
        /// subscribed only after the initial values are set, so those assignments do not reach the
        /// handler through this subscription. The Tag "Start" makes the first click read as a
        /// start.
        /// </summary>
        public RWControl(RWOperations _operation, string _title, int _from, int _length, bool _isSelected, Formats _format)
        {
            InitializeComponent(); 
            Title = _title;
            Operation = _operation;
            IsSelectedToExecute = _isSelected;
            FormatCurrent = _format;
            RWFrom = _from;
            RWLength = _length;
            RWTo = RWFrom + RWLength - 1;
            comboBox_Format.SelectionChanged += comboBox_Format_SelectionChanged;
            button_StartOperation.Tag = "Start";
        }


        /// <summary>
        /// Delegates to the full constructor with the control unselected and in ASCII format.
        /// </summary>
        public RWControl(RWOperations _operation, string _title, int _from, int _length )
            :this(_operation,_title, _from, _length, false,Formats.ASCII)
        {
        }
        #endregion //Constructors

        /// <summary>
        /// Handlers added here run alongside the control's own Click handling of the start button.
        /// </summary>
        public void ExecuteButton_AddClickHandler(RoutedEventHandler _handler)
        {
            button_StartOperation.Click += _handler;
        }

        /// <summary>
        /// Attaches the handler to the close button, next to buttonClose_Click, which removes the
        /// control.
        /// </summary>
        public void RemoveButton_AddClickHandler(RoutedEventHandler _handler)
        {
            buttonClose.Click += _handler;
        }

        public void RemoveButton_RemoveClickHandler(RoutedEventHandler _handler)
        {
            buttonClose.Click -= _handler;
        }   

        /// <summary>
        /// The control must sit directly in a Panel; otherwise the as-cast yields null.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Panel).Children.Remove(this);
        }

        /// <summary>
        /// Order matters: unsynced text is parsed while FormatCurrent still holds the old format.
        /// UpdateTextBox then reads the new selection, updates FormatCurrent and redraws the bytes,
        /// and reassigning RWLength recomputes MaxLength. E.g. 4 bytes of ASCII "ABCD" switched to
        /// HEX gives a limit of 11 characters.
        /// </summary>
        private void comboBox_Format_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Store changes to Bytearray
            if (!m_TextboxChangesHandled)
            {
                    UpdateContentBytes();
            }
            UpdateTextBox();
            RWLength = m_RWLength;
        }
        #endregion //Attributes

        /// <summary>
        /// Invokes the button through its UI automation peer, so the same Click handlers run as for
        /// a user click, including any added through ExecuteButton_AddClickHandler.
        /// </summary>
        public void ExecuteOperation()
        {
            ButtonAutomationPeer peer = new ButtonAutomationPeer(button_StartOperation);
            IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            invokeProv.Invoke();
        }

        private void button_StartOperation_Click(object sender, RoutedEventArgs e)
        {
            // The Tag "Stop" means the operation is running, so this click stops it; otherwise it
            // starts with the button left enabled so that it turns into a Stop button.
            if ((sender as Button).Tag as string == "Stop")
            {
                SetIdle();
            }
            else
            {
                SetRunning(false);               
            }
            if (StartButtonPressed != null)
            {
                StartButtonPressed(this);
            }           
        }

        /// <summary>
        /// The text box and close button are re-enabled only when the field is not fixed.
        /// </summary>
        public void SetIdle()
        {
            IsRunning = false;
            button_StartOperation.Tag = "Start";
            button_StartOperation.Content = FindResource("Play");
            textBox.IsEnabled = !m_isFixedField;
            comboBox_Format.IsEnabled = true;
            buttonClose.IsEnabled = !m_isFixedField;
            checkBox_ExecuteSelected.IsEnabled = true;
            button_StartOperation.IsEnabled = true;
        }

        /// <summary>
        /// With _disableStartButton true, the start button is disabled and keeps its Start tag and
        /// content, so it cannot stop the run; with false it becomes a Stop button.
        /// </summary>
        public void SetRunning(bool _disableStartButton)
        {
            IsRunning = true;
            comboBox_Format.IsEnabled = false;
            if (OperationRead)
            {
                // A read clears the old text so results appear fresh; this also fires TextChanged
                // and marks the bytes as unsynced.
                textBox.Text = "";
            }

            textBox.IsEnabled = false;
            buttonClose.IsEnabled = false;
            checkBox_ExecuteSelected.IsEnabled = false;

            if (_disableStartButton)
            {
                button_StartOperation.IsEnabled = false;
            }
            else
            {
                button_StartOperation.Tag = "Stop";
                button_StartOperation.Content = FindResource("Stop");
            }
        }
        #region Update()
        /// <summary>
        /// Dispatcher: Updates the content bytes.
        /// </summary>
        private void UpdateContentBytes()
        {
            // Dispatcher.Invoke runs the parse synchronously on the UI thread, so ContentBytes can
            // be read from other threads. The format in FormatCurrent chooses the parser, and
            // parse errors are not caught here.
            Dispatcher.Invoke(new Action(() =>
            {
                if (FormatCurrent == Formats.HEX)
                {
                    m_ContentBytes = HEXString.ToByteArray(textBox.Text);
                } 
                if (FormatCurrent == Formats.ASCII)
                {
                    m_ContentBytes = microsensys.DevTools.Converter.ASCII.ToByteArray(textBox.Text);
                }
                m_TextboxChangesHandled = true;
            }));
        }

        /// <summary>
        /// Dispatcher: Updates the textbox.
        /// </summary>
        private void UpdateTextBox()
        {
            // First syncs FormatCurrent with the combo item by matching "ASCII" or "HEX" in its
            // string form, then renders m_ContentBytes, as hex pairs separated by single spaces
            // for HEX. A null array or a conversion error leaves the text as it was.
            Dispatcher.Invoke(new Action(() =>
            {
                if (comboBox_Format.SelectedItem.ToString().Contains("ASCII"))
                {
                    FormatCurrent = Formats.ASCII;
                }
                if (comboBox_Format.SelectedItem.ToString().Contains("HEX"))
                {
                    FormatCurrent = Formats.HEX;
                }

                if (FormatCurrent == Formats.HEX && m_ContentBytes != null )
                {
                    try
                    {
                        textBox.Text = microsensys.DevTools.Converter.HEXString.FromByteArray(m_ContentBytes, " ");
                    }
                    catch 
                    { 
                        //Do nothing 
                    }
                }
                if (FormatCurrent == Formats.ASCII && m_ContentBytes != null )
                {
                    try
                    {
                        textBox.Text = microsensys.DevTools.Converter.ASCII.FromByteArray(m_ContentBytes);
                    }
                    catch
                    {
                        //Do nothing 
                    }
                }
                // Setting textBox.Text above raises TextChanged, which clears the flag, so it is
                // set back here because the text now matches the bytes.
                m_TextboxChangesHandled = true;
            }));
        }
        #endregion

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any change, including programmatic ones, marks m_ContentBytes as stale.
            m_TextboxChangesHandled = false;
        }
    }
}
