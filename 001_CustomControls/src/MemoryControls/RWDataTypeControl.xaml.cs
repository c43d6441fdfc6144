/*
 * A WPF user control for one typed field of a read or write operation. It shows the operation,
 * title, data type and byte length, plus a text box holding the value. Each text change is checked
 * against the current DataType; a failure sets IsError and turns the background light coral.
 * ContentBytes turns the text into bytes (most significant byte first for numbers) and turns bytes
 * back into text. The start button toggles between SetRunning and SetIdle and raises
 * StartButtonPressed, and ExecuteOperation reaches that same path through UI Automation.
 * DataLength must be set before DataType, because the text box limit for fill and string types is
 * computed from the stored length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using microsensys.DevTools.Converter;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows;

namespace CustomControls.MemoryControls
{
    public partial class RWDataTypeControl : UserControl
    {
        #region Fields

        /// <summary>
        /// When true, SetIdle keeps the data box and close button disabled, so a fixed field can
        /// still be started but can't be edited or removed.
        /// </summary>
        private bool                        m_isFixedField;
        /// <summary>
        /// Backing field for IsRunning. The text-changed handler reads the property and skips
        /// validation while it is true.
        /// </summary>
        private bool                        m_isRunning;

        private RWOperations                m_operation;
        /// <summary>
        /// The current type drives the text box limit, the validation rule and both directions of
        /// conversion in ContentBytes; the switch statements read it either as m_DataType or
        /// through DataType.
        /// </summary>
        private DataTypeEnum                m_DataType;
        /// <summary>
        /// Stored length in bytes. Only the fill, skip and string types use it: as the target size
        /// for padding, as the bound in validation and to compute the text box limit. Fixed-size
        /// types get their size from the DataLength getter instead.
        /// </summary>
        private int                         m_DataLength;

        /// <summary>
        /// Written only through SetError. While it is true, the ContentBytes getter returns null
        /// and the start button click is ignored.
        /// </summary>
        public bool                         IsError;

        #endregion

        #region Events

        /// <summary>
        /// The handler receives the control itself, so one handler can serve many controls.
        /// </summary>
        public delegate void StartButtonPressedEventHandler(RWDataTypeControl sender);
        /// <summary>
        /// Raised on every click that passes the IsError check, after the control has already
        /// switched state. A subscriber reads IsRunning to tell a start (true) from a stop (false).
        /// </summary>
        public event StartButtonPressedEventHandler StartButtonPressed;

        #endregion

        #region Inits

        public bool IsFixedField
        {
            get
            {
                return m_isFixedField;
            }
            // Setting true disables editing and the close button at once. Setting false re-enables
            // nothing here; the cleared flag only takes effect at the next SetIdle.
            set
            {
                m_isFixedField = value;

                if (m_isFixedField)
                {
                    textBox_Data.IsEnabled = false;
                    buttonClose.IsEnabled = false;
                }
            }
        }

        public bool IsRunning
        {
            get
            {
                return m_isRunning;
            }
            // True starts the resource storyboard "sb" on this control. False stops it and sets
            // the background from IsError.
            set
            {
                m_isRunning = value;
                if (m_isRunning)
                {
                    // Gives the control its own new brush instance in place of one of the shared
                    // Brushes values that SetError and the stop branch assign.
                    this.Background = new SolidColorBrush();

                    // The storyboard is fetched from the control's resources by key, so it is
                    // pointed at this control each time before Begin.
                    Storyboard.SetTarget((Storyboard)this.FindResource("sb"), this);
                    ((Storyboard)this.FindResource("sb")).Begin();
                }
                else
                {
                    ((Storyboard)this.FindResource("sb")).Stop();

                    // The background is restored from the flag rather than simply cleared, so an
                    // error set while running (for example by a failed fill conversion in
                    // ContentBytes) stays visible once the animation stops.
                    if (IsError)
                    {
                        this.Background = Brushes.LightCoral;
                    }
                    else
                    {
                        this.Background = Brushes.Transparent;
                    }
                }
            }
        }

        public RWOperations Operation
        {
            get
            {
                return m_operation;
            }

            // Only READ, WRITE and WRITE_AND_LOCK update the header text and icon. Any other value
            // is stored but leaves the header and icon as they were.
            set
            {
                m_operation = value;
                switch (value)
                {
                    case RWOperations.READ:

                        groupBoxOperation_Type.Header = "Operation:   Read";
                        imageOperationType.Source = (ImageSource)this.FindResource("Read");

                        break;

                    case RWOperations.WRITE:

                        groupBoxOperation_Type.Header = "Operation:   Write";
                        imageOperationType.Source = (ImageSource)this.FindResource("Write");
                        break;

                    case RWOperations.WRITE_AND_LOCK:

                        groupBoxOperation_Type.Header = "Operation:   Write & Lock";
                        imageOperationType.Source = (ImageSource)this.FindResource("WriteLock");
                        break;
                }
            }
        }

        /// <summary>
        /// True only for READ. SetRunning uses it to decide between clearing the box for a read and
        /// stamping the current time into date fields for a write.
        /// </summary>
        public bool OperationRead
        {
            get
            {
                return m_operation == RWOperations.READ;
            }
        }

        public string Title
        {
            get
            {
                return label_Title.Text;
            }

            set
            {
                label_Title.Text = value;
            }
        }


        public DataTypeEnum DataType
        {
            get
            {
                return m_DataType;
            }

            // Besides storing the type, the setter updates the type label and the input limit,
            // which depend on it.
            set
            {
                m_DataType = value;

                // Strips the prefixes for display: num_ushort shows "ushort" and data_string_UTF8
                // shows "string_UTF8", while date and time names contain neither prefix and show
                // in full.
                textBlock_DataType.Text = value.ToString().Replace("num_", "").Replace("data_", "");

                // For fill and string types the new limit is computed from m_DataLength, which is
                // why the constructor sets the length before the type.
                SetTextBoxMaxLength();
            }
        }

        public int DataLength
        {
            // Fixed-size types return their own size whatever was stored, e.g. num_float gives 4
            // even if the control was built with 10. Fill, skip and string types return
            // m_DataLength. Date types give 3, the two plain date-time forms 6, the two WW forms 7
            // and the UNIX form 4.
            get
            {
            try
            {
                switch (DataType)
                {
                    #region Numbers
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
                    #endregion

                    #region Data
                    case DataTypeEnum.data_fill:
                    case DataTypeEnum.data_skip:

                        try
                        {
                            return m_DataLength;
                        }
                        catch
                        {
                        }
                        break;

                    case DataTypeEnum.data_string_ASCII:
                        try
                        {
                            return m_DataLength;
                        }
                        catch
                        {
                        }
                        break;

                    case DataTypeEnum.data_string_UTF8:
                        try
                        {
                            return m_DataLength;
                        }
                        catch
                        {
                        }
                        break;

                    case DataTypeEnum.data_string_UTF16:
                        try
                        {
                            return m_DataLength;
                        }
                        catch
                        {
                        }
                        break;

                    case DataTypeEnum.data_string_UTF32:
                        try
                        {
                            return m_DataLength;
                        }
                        catch
                        {
                        }
                        break;
                    #endregion

                    #region Date/Time
                    case DataTypeEnum.date_BCD_YYMMDD:
                    case DataTypeEnum.date_BCD_DDMMYY:
                    case DataTypeEnum.date_BCD_MMDDYY:
                        return 3;

                    case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                    case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                        return 6;

                    case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                    case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                        return 7;

                    case DataTypeEnum.dateTime_UNIX:
                        return 4;
                    #endregion
                }
            }
            catch { }

                // Reached only by enum values that no case lists.
                return 0;
            }

            set
            {
                // Stored first, because SetTextBoxMaxLength below reads the field.
                m_DataLength = value;

                // The label shows the stored value for every type, including fixed-size ones.
                textBlock_DataLength.Text = String.Format("{0} Bytes", m_DataLength);

                // Only variable-length types recompute the limit here. Number and date limits
                // don't depend on the length, so changing it leaves them untouched.
                switch (DataType)
                {
                        #region Data
                    case DataTypeEnum.data_fill:
                    case DataTypeEnum.data_skip:
                    case DataTypeEnum.data_string_ASCII:
                    case DataTypeEnum.data_string_UTF8:
                    case DataTypeEnum.data_string_UTF16:
                    case DataTypeEnum.data_string_UTF32:
                        SetTextBoxMaxLength();
                        break;
                        #endregion
                }
            }
        }

        #endregion

        #region Constructors

        public RWDataTypeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a fully configured field: operation, title, length, then type, followed by
        /// per-type adjustments to the text box and button.
        /// </summary>
        public RWDataTypeControl(RWOperations _operation,
                                 String _title,
                                 DataTypeEnum _dataType,
                                 int _dataLength)
            : this()
        {
            // Sets the header text and icon. Title is independent of the other properties.
            Operation = _operation;

            Title = _title;

            DataLength = _dataLength; //settings dataLength before dataType!! Otherwise setTextBoxMaxLength uses old _dataLength value.

            DataType = _dataType;

            // Per-type UI setup once the type is known.
            switch (DataType)
            {
                #region Data
                case DataTypeEnum.data_fill:
                    textBlock_DataLength.Text = String.Format("{0} Bytes", m_DataLength);
                    break;

                // Skip fields carry no value to edit, so the box is hidden and the start button
                // disabled. SetIdle also leaves the start button disabled for data_skip.
                case DataTypeEnum.data_skip:
                    textBlock_DataLength.Text = String.Format("{0} Bytes", m_DataLength);
                    textBox_Data.Visibility =  Visibility.Hidden;
                    button_StartOperation.IsEnabled = false;
                    break;
                #endregion

                #region DateTime
                case DataTypeEnum.date_BCD_YYMMDD:
                case DataTypeEnum.date_BCD_DDMMYY:
                case DataTypeEnum.date_BCD_MMDDYY:
                case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case DataTypeEnum.dateTime_UNIX:
                    // Date and time boxes can't be edited. SetRunning fills them with the current
                    // time for writes, and the ContentBytes setter fills them after reads. SetIdle
                    // keeps them disabled as well.
                    textBox_Data.IsEnabled = false;
                    break;
                #endregion
            }

            // The click handler compares this Tag with "Stop" to choose between stopping and
            // starting, so it must hold a string before the first click.
            button_StartOperation.Tag = "Start";
        }



        #endregion

        #region Event Handler

        #region UI Events
        /// <summary>
        /// Takes the control out of its container's Children, which expects the control to sit
        /// directly in a Panel. Handlers added through RemoveButton_AddClickHandler run on the same
        /// click.
        /// </summary>
        private void buttonClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            (this.Parent as Panel).Children.Remove(this);
        }

        /// <summary>
        /// The start button is a toggle driven by its Tag. "Stop" means the control is running, so
        /// the click returns it to idle; anything else starts it.
        /// </summary>
        private void button_StartOperation_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Invalid input blocks both starting and stopping, and no event is raised.
            if (this.IsError) return;

            if ((((sender as Button).Tag as String).CompareTo("Stop") == 0))
            {
                SetIdle();
            }
            else
            {
                // Passing false keeps the button enabled and turns it into a Stop button with Tag
                // "Stop", so the next click reaches SetIdle.
                SetRunning(false);
            }

            if (StartButtonPressed != null)
            {
                StartButtonPressed(this);
            }
        }

        /// <summary>
        /// Checks the text against the current type after each change and colours the control
        /// through SetError. Empty text counts as valid for number types. Date, time and skip types
        /// have no case, so the cleared error stays cleared for them.
        /// </summary>
        void textBox_Data_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Text written while running, by SetRunning or by the ContentBytes setter, is not
            // checked, so IsError and the background stay as they were. SetRunning sets IsRunning
            // before it writes, so its own writes are skipped here.
            if (this.IsRunning)
                return;

            // Clears the previous result first, so each case only has to set the error, never
            // clear it.
            SetError(false);
            switch (m_DataType)
            {
                #region Numbers
                case DataTypeEnum.num_byte:
                    byte tByte;
                    // For num_byte, "255" passes, while "256" and "-1" fail TryParse and mark the
                    // error. The other number cases work the same way with their own type's range,
                    // using the current culture.
                    if (textBox_Data.Text.Length > 0)
                        if (!byte.TryParse(textBox_Data.Text, out tByte))
                            SetError(true);
                    break;

                case DataTypeEnum.num_sbyte:
                    sbyte tSByte;
                    if (textBox_Data.Text.Length > 0)
                        if (!sbyte.TryParse(textBox_Data.Text, out tSByte))
                            SetError(true);
                    break;

                case DataTypeEnum.num_ushort:
                    ushort tUShort;
                    if (textBox_Data.Text.Length > 0)
                        if (!ushort.TryParse(textBox_Data.Text, out tUShort))
                            SetError(true);
                    break;

                case DataTypeEnum.num_short:
                    short tShort;

                    if (textBox_Data.Text.Length > 0)
                        if (!short.TryParse(textBox_Data.Text, out tShort))
                            SetError(true);
                    break;

                case DataTypeEnum.num_uint:
                    uint tUint;

                    if (textBox_Data.Text.Length > 0)
                        if (!uint.TryParse(textBox_Data.Text, out tUint))
                            SetError(true);
                    break;

                case DataTypeEnum.num_int:
                    int tInt;

                    if (textBox_Data.Text.Length > 0)
                        if (!int.TryParse(textBox_Data.Text, out tInt))
                            SetError(true);
                    break;

                case DataTypeEnum.num_ulong:
                    ulong tULong;
                    if (textBox_Data.Text.Length > 0)
                        if (!ulong.TryParse(textBox_Data.Text, out tULong))
                            SetError(true);
                    break;

                case DataTypeEnum.num_long:
                    long tLong;
                    if (textBox_Data.Text.Length > 0)
                        if (!long.TryParse(textBox_Data.Text, out tLong))
                            SetError(true);
                    break;

                // Uses the current culture's number format, the same one the ContentBytes getter
                // uses to parse. The text box has no length limit for this type.
                case DataTypeEnum.num_float:
                    float tFloat;
                    if (textBox_Data.Text.Length > 0)
                        if (!float.TryParse(textBox_Data.Text, out tFloat))
                            SetError(true);
                    break;
                #endregion

                #region Data
                // Accepts either a single byte, which the ContentBytes getter later repeats to
                // fill the field, or exactly m_DataLength bytes. With a length of 4, one byte or
                // four bytes pass and two bytes fail. Text that HEXString can't convert counts as
                // an error.
                case DataTypeEnum.data_fill:
                    try
                    {
                        byte[] buffer = HEXString.ToByteArray(textBox_Data.Text);
                        if ((buffer.Length > 1) && (buffer.Length != m_DataLength))
                        {
                            SetError(true);
                        }
                    }
                    catch
                    {
                        SetError(true);
                    }
                    break;

                // ASCII is checked by character count, one byte per character, which matches the
                // text box limit.
                case DataTypeEnum.data_string_ASCII:
                    if (textBox_Data.Text.Length > m_DataLength)
                        SetError(true);
                    break;

                // Counts encoded bytes rather than characters. With m_DataLength 4, "abcd" passes
                // but "abcé" is 5 bytes and fails, even though its 4 characters fit the text box
                // limit.
                case DataTypeEnum.data_string_UTF8:
                    try
                    {
                        if (Encoding.UTF8.GetByteCount(textBox_Data.Text) > m_DataLength)
                        {
                            SetError(true);
                        }
                    }
                    catch
                    {
                        SetError(true);
                    }
                    break;

                // Encoding.Unicode is UTF-16, two bytes for most characters. With m_DataLength 4,
                // "AB" passes and "ABC" (6 bytes) fails.
                case DataTypeEnum.data_string_UTF16:
                    try
                    {
                        if (Encoding.Unicode.GetByteCount(textBox_Data.Text) > m_DataLength)
                        {
                            SetError(true);
                        }
                    }
                    catch
                    {
                        SetError(true);
                    }
                    break;

                // UTF-32 takes four bytes per character, so m_DataLength 4 allows one character.
                case DataTypeEnum.data_string_UTF32:
                    try
                    {
                        if (Encoding.UTF32.GetByteCount(textBox_Data.Text) > m_DataLength)
                        {
                            SetError(true);
                        }
                    }
                    catch
                    {
                        SetError(true);
                    }
                    break;
                #endregion
            }
        }
        #endregion


        #endregion

        #region Methods

        /// <summary>
        /// Lets an owner react to the close button in addition to buttonClose_Click, which removes
        /// the control from its panel.
        /// </summary>
        public void RemoveButton_AddClickHandler(System.Windows.RoutedEventHandler _handler)
        {
            buttonClose.Click += _handler;
        }

        /// <summary>
        /// Clicks the start button through its automation peer, which raises the same Click a user
        /// would. The IsError check, the start or stop toggle and StartButtonPressed therefore all
        /// run. Invoke throws ElementNotEnabledException when the button is disabled, as it is for
        /// skip fields or after SetRunning(true).
        /// </summary>
        public void ExecuteOperation()
        {
            ButtonAutomationPeer peer = new ButtonAutomationPeer(button_StartOperation);
            IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            invokeProv.Invoke();
        }

        /// <summary>
        /// Returns the control to its idle state: stops the animation, resets the toggle to Start
        /// with the Play icon and re-enables the inputs unless the field is fixed.
        /// </summary>
        public void SetIdle()
        {
            // Stopping sets the background from IsError.
            IsRunning = false;

            button_StartOperation.Tag = "Start";
            button_StartOperation.Content = this.FindResource("Play");

            // Date and time boxes stay disabled because their value is generated, not typed.
            switch (DataType)
            {
                case DataTypeEnum.date_BCD_YYMMDD:
                case DataTypeEnum.date_BCD_DDMMYY:
                case DataTypeEnum.date_BCD_MMDDYY:
                case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case DataTypeEnum.dateTime_UNIX:
                    //do nothing
                    break;

                default:
                    textBox_Data.IsEnabled = !m_isFixedField;
                    break;
            }
            // Fixed fields keep the close button disabled.
            buttonClose.IsEnabled = !m_isFixedField;
            // Skip fields never get an enabled start button, in line with the constructor.
            if (DataType != DataTypeEnum.data_skip)
            {
                button_StartOperation.IsEnabled = true;
            }
        }

        /// <summary>
        /// Marks the control as running and prepares the box for the operation. With
        /// _disableStartButton true, the button is disabled and keeps Tag "Start", so it can't be
        /// used to stop. With false, it becomes a Stop button whose next click calls SetIdle.
        /// </summary>
        public void SetRunning(bool _disableStartButton)
        {
            // Set first, so the text written below is not checked by textBox_Data_TextChanged and
            // can't change IsError.
            IsRunning = true;
            if (OperationRead)
            {
                // A read starts from an empty box, so only what the ContentBytes setter writes
                // afterwards is shown. The setter leaves the box empty when a date type receives
                // the wrong number of bytes.
                textBox_Data.Text = "";
            }
            else
            {
                switch (DataType)
                {
                    // A write of a date type takes the current local time. It is formatted as the
                    // ten-character yyyy-MM-dd text, which fits MaxLength 10 and is parsed back
                    // with DateTime.Parse by the ContentBytes getter.
                    case DataTypeEnum.date_BCD_YYMMDD:
                    case DataTypeEnum.date_BCD_DDMMYY:
                    case DataTypeEnum.date_BCD_MMDDYY:
                        textBox_Data.Text = DateTime.Now.ToString("yyyy-MM-dd");
                        break;

                    case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                    case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                    case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                    case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                    case DataTypeEnum.dateTime_UNIX:
                        // The 19-character form with time fits MaxLength 20.
                        textBox_Data.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        break;
                    //default: do nothing
                }
            }
            // Input stays locked while running. SetIdle re-enables it according to IsFixedField
            // and the type.
            buttonClose.IsEnabled = false;
            textBox_Data.IsEnabled = false;
            if (_disableStartButton)
            {
                button_StartOperation.IsEnabled = false;
            }
            else
            {
                button_StartOperation.Tag = "Stop";
                button_StartOperation.Content = this.FindResource("Stop");
            }
        }

        /// <summary>
        /// The only writer of IsError, and it recolours the background at once. When the storyboard
        /// stops, the IsRunning setter sets the background again from the same flag.
        /// </summary>
        private void SetError(bool _set)
        {
            IsError = _set;
            if (_set)
            {
                this.Background = Brushes.LightCoral;
            }
            else
            {
                this.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Sets the typing limit for the current type and trims existing text to it, because WPF's
        /// MaxLength only limits what the user types, not text assigned in code.
        /// </summary>
        private void SetTextBoxMaxLength()
        {
            switch (m_DataType)
            {
                #region Numbers
                // Number limits are the longest decimal text of the type including a minus sign: 3
                // for "255", 4 for "-128", 5 for "65535", 6 for "-32768", 11 for "-2147483648" and
                // 20 for "-9223372036854775808". The unsigned 32- and 64-bit types share the
                // signed limits.
                case DataTypeEnum.num_byte:
                    textBox_Data.MaxLength = 3;
                    break;

                case DataTypeEnum.num_sbyte:
                    textBox_Data.MaxLength = 4;
                    break;

                case DataTypeEnum.num_ushort:
                    textBox_Data.MaxLength = 5;
                    break;

                case DataTypeEnum.num_short:
                    textBox_Data.MaxLength = 6;
                    break;

                case DataTypeEnum.num_uint:
                case DataTypeEnum.num_int:
                    textBox_Data.MaxLength = 11;
                    break;

                case DataTypeEnum.num_ulong:
                case DataTypeEnum.num_long:
                    textBox_Data.MaxLength = 20;
                    break;

                case DataTypeEnum.num_float:
                    // Zero means no limit in WPF. The trimming below and the ContentString setter
                    // both skip a zero limit.
                    textBox_Data.MaxLength = 0;
                    break;
                #endregion

                #region Data
                case DataTypeEnum.data_fill:
                    // Three characters per byte less one: 4 bytes give 11, which fits two digits
                    // per byte with one separator between bytes.
                    textBox_Data.MaxLength = (m_DataLength * 3) - 1;
                    break;

                case DataTypeEnum.data_string_ASCII:
                case DataTypeEnum.data_string_UTF8:
                case DataTypeEnum.data_string_UTF16:
                case DataTypeEnum.data_string_UTF32:
                    // One character per stored byte. For UTF-8, UTF-16 and UTF-32 the byte count
                    // is checked separately during validation, since a character can take more
                    // than one byte.
                    textBox_Data.MaxLength = m_DataLength;
                    break;
                #endregion

                #region DateTime
                case DataTypeEnum.date_BCD_YYMMDD:
                case DataTypeEnum.date_BCD_DDMMYY:
                case DataTypeEnum.date_BCD_MMDDYY:
                    // Fits the "yyyy-MM-dd" text written by SetRunning and by the ContentBytes
                    // setter.
                    textBox_Data.MaxLength = 10;
                    break;

                case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                case DataTypeEnum.dateTime_UNIX:
                    // Leaves room for the 19-character "yyyy-MM-dd HH:mm:ss".
                    textBox_Data.MaxLength = 20;
                    break;
                #endregion
            }

            // data_skip and unlisted types keep whatever limit was set before. With a limit of 3,
            // existing text "1234" is cut to "123".
            if ((textBox_Data.MaxLength > 0) &&
                textBox_Data.Text.Length>textBox_Data.MaxLength)
            {
                textBox_Data.Text = textBox_Data.Text.Substring(0, textBox_Data.MaxLength);
            }
        }

        /// <summary>
        /// Raw text of the box. The setter trims to the current limit, so "1234" becomes "123" for
        /// num_byte, while a zero limit leaves text untouched. Setting the text raises TextChanged,
        /// which validates it unless the control is running.
        /// </summary>
        public String ContentString
        {
            get
            {
                return textBox_Data.Text;
            }

            set
            {
                if (textBox_Data.MaxLength>0 && 
                    value.Length > textBox_Data.MaxLength)
                {
                    textBox_Data.Text = value.Substring(0, textBox_Data.MaxLength);
                }
                else
                {
                    textBox_Data.Text = value;
                }
            }
        }

        /// <summary>
        /// Converts between the box text and the stored bytes for the current type, with multi-byte
        /// numbers most significant byte first. Both accessors run through Dispatcher.Invoke, so
        /// they can be called from a thread other than the control's. The getter returns null when
        /// the input is flagged invalid.
        /// </summary>
        public Byte[] ContentBytes
        {
            get
            {
                List<byte> result = new List<byte>();

                // Uses the flag left by the last validation. The second check after the conversion
                // catches a data_fill failure flagged inside the lambda.
                if (IsError)
                    return null;

                // Dispatcher.Invoke runs synchronously, so result is complete when it returns.
                Dispatcher.Invoke(new Action(() =>
                {
                    switch (m_DataType)
                    {

                        #region Numbers
                        case DataTypeEnum.num_byte:
                            byte tByte;
                            // Empty or unparsable number text yields an empty array rather than
                            // null.
                            if (textBox_Data.Text.Length > 0)
                                if (byte.TryParse(textBox_Data.Text, out tByte))
                                    result.Add(tByte);
                            break;

                        case DataTypeEnum.num_sbyte:
                            sbyte tSByte;
                            if (textBox_Data.Text.Length > 0)
                                if (sbyte.TryParse(textBox_Data.Text, out tSByte))
                                    result.Add((byte)tSByte);
                            break;

                        case DataTypeEnum.num_ushort:
                            ushort tUShort;
                            if (textBox_Data.Text.Length > 0)
                                if (ushort.TryParse(textBox_Data.Text, out tUShort))
                                {
                                    // High byte first: 258 becomes 0x01, 0x02.
                                    result.Add((byte)((tUShort & 0xFF00) >> 8));
                                    result.Add((byte)(tUShort & 0x00FF));
                                }
                            break;

                        case DataTypeEnum.num_short:
                            short tShort;
                            if (textBox_Data.Text.Length > 0)
                                if (short.TryParse(textBox_Data.Text, out tShort))
                                {
                                    // The short is widened to int before masking, so -2 still
                                    // gives 0xFF, 0xFE.
                                    result.Add((byte)((tShort & 0xFF00) >> 8));
                                    result.Add((byte)(tShort & 0x00FF));
                                }
                            break;

                        case DataTypeEnum.num_uint:
                            uint tUint;
                            if (textBox_Data.Text.Length > 0)
                                if (uint.TryParse(textBox_Data.Text, out tUint))
                                {
                                    // 0x12345678 becomes 12 34 56 78.
                                    result.Add((byte)((tUint & 0xFF000000) >> 24));
                                    result.Add((byte)((tUint & 0x00FF0000) >> 16));
                                    result.Add((byte)((tUint & 0x0000FF00) >> 8));
                                    result.Add((byte)((tUint & 0x000000FF)));
                                }
                            break;

                        case DataTypeEnum.num_int:
                            int tInt;
                            if (textBox_Data.Text.Length > 0)
                                if (int.TryParse(textBox_Data.Text, out tInt))
                                {
                                    // Masking with the uint literal widens both operands to long.
                                    // The sign-extended value of -2 therefore still yields FF FF
                                    // FF FE.
                                    result.Add((byte)((tInt & 0xFF000000) >> 24));
                                    result.Add((byte)((tInt & 0x00FF0000) >> 16));
                                    result.Add((byte)((tInt & 0x0000FF00) >> 8));
                                    result.Add((byte)((tInt & 0x000000FF)));
                                }
                            break;

                        case DataTypeEnum.num_ulong:
                            ulong tULong;
                            if (textBox_Data.Text.Length > 0)
                                if (ulong.TryParse(textBox_Data.Text, out tULong))
                                {
                                    // Same pattern over eight bytes, high byte first.
                                    result.Add((byte)((tULong & 0xFF00000000000000) >> 56));
                                    result.Add((byte)((tULong & 0x00FF000000000000) >> 48));
                                    result.Add((byte)((tULong & 0x0000FF0000000000) >> 40));
                                    result.Add((byte)((tULong & 0x000000FF00000000) >> 32));
                                    result.Add((byte)((tULong & 0x00000000FF000000) >> 24));
                                    result.Add((byte)((tULong & 0x0000000000FF0000) >> 16));
                                    result.Add((byte)((tULong & 0x000000000000FF00) >> 8));
                                    result.Add((byte)(tULong & 0x00000000000000FF));
                                }
                            break;

                        case DataTypeEnum.num_long:
                            long tLong;
                            if (textBox_Data.Text.Length > 0)
                                if (long.TryParse(textBox_Data.Text, out tLong))
                                {
                                    // Shifts first, then masks, so the sign bits from the
                                    // arithmetic shift are cut off; -1 gives eight 0xFF bytes.
                                    result.Add((byte)((tLong >> 56) & 0xFF));
                                    result.Add((byte)((tLong >> 48) & 0xFF));
                                    result.Add((byte)((tLong >> 40) & 0xFF));
                                    result.Add((byte)((tLong >> 32) & 0xFF));
                                    result.Add((byte)((tLong >> 24) & 0xFF));
                                    result.Add((byte)((tLong >> 16) & 0xFF));
                                    result.Add((byte)((tLong >> 8) & 0xFF));
                                    result.Add((byte)(tLong & 0xFF));
                                }
                            break;

                        case DataTypeEnum.num_float:
                            float tFloat;
                            if (textBox_Data.Text.Length > 0)
                                if (float.TryParse(textBox_Data.Text, out tFloat))
                                {
                                    // BitConverter returns the host's byte order. Reversing yields
                                    // high byte first on a little-endian host, e.g. 1.0 becomes 3F
                                    // 80 00 00.
                                    byte[] floatBytes = BitConverter.GetBytes(tFloat);
                                    Array.Reverse(floatBytes);
                                    result.AddRange(floatBytes);
                                }
                            break;
                        #endregion

                        #region Data
                        case DataTypeEnum.data_fill:

                            try
                            {
                                result.AddRange(HEXString.ToByteArray(textBox_Data.Text));
                                // A single byte is repeated to fill the field: "AA" with length 4
                                // gives AA AA AA AA. Otherwise shorter input is padded with 0x00
                                // up to m_DataLength, and longer input is kept as is.
                                if (result.Count == 1)
                                {
                                    while (result.Count < m_DataLength)
                                    {
                                        result.Add(result[0]);
                                    }
                                }
                                else
                                {
                                    while (result.Count < m_DataLength)
                                    {
                                        result.Add(0x00);
                                    }
                                }
                            }
                            catch
                            {
                                // A conversion failure sets the flag, so the check after the
                                // lambda returns null.
                                SetError(true);
                            }
                            break;

                        case DataTypeEnum.data_string_ASCII:
                            // Converted by ASCII.ToByteArray, then padded with 0x00 up to
                            // m_DataLength.
                            result.AddRange(ASCII.ToByteArray(textBox_Data.Text));
                            while (result.Count < m_DataLength)
                                result.Add(0x00);
                            break;

                        case DataTypeEnum.data_string_UTF8:
                            try
                            {
                                // Each padding pass adds the encoding of "\0", which in UTF-8 is
                                // one 0x00 byte.
                                result.AddRange(Encoding.UTF8.GetBytes(textBox_Data.Text));
                                while (result.Count < m_DataLength)
                                    result.AddRange(Encoding.UTF8.GetBytes("\0"));
                            }
                            catch 
                            { 
                            }
                            break;

                        case DataTypeEnum.data_string_UTF16:
                            try
                            {
                                // In UTF-16, "\0" encodes to two zero bytes, so padding grows in
                                // steps of two.
                                result.AddRange(Encoding.Unicode.GetBytes(textBox_Data.Text));
                                while (result.Count < m_DataLength)
                                    result.AddRange(Encoding.Unicode.GetBytes("\0"));
                            }
                            catch 
                            { 
                            }
                            break;

                        case DataTypeEnum.data_string_UTF32:
                            try
                            {
                                // In UTF-32, padding grows in steps of four zero bytes.
                                result.AddRange(Encoding.UTF32.GetBytes(textBox_Data.Text));
                                while (result.Count < m_DataLength)
                                    result.AddRange(Encoding.UTF32.GetBytes("\0"));
                            }
                            catch 
                            { 
                            }
                            break;
                        #endregion

                        #region Date/Time
                        // BCD.DateToArray's three bytes are emitted unchanged by the YYMMDD case,
                        // and here in reverse order (indices 2, 1, 0).
                        case DataTypeEnum.date_BCD_DDMMYY:
                            DateTime tDDMMYY = DateTime.Parse(textBox_Data.Text);
                            byte[] DDMMYY = BCD.DateToArray(tDDMMYY);
                            result.Add(DDMMYY[2]);
                            result.Add(DDMMYY[1]);
                            result.Add(DDMMYY[0]);
                            break;

                        // Emits the DateToArray bytes in the order 1, 2, 0.
                        case DataTypeEnum.date_BCD_MMDDYY:
                            DateTime tMMDDYY = DateTime.Parse(textBox_Data.Text);
                            byte[] MMDDYY = BCD.DateToArray(tMMDDYY);
                            result.Add(MMDDYY[1]);
                            result.Add(MMDDYY[2]);
                            result.Add(MMDDYY[0]);
                            break;

                        case DataTypeEnum.date_BCD_YYMMDD:
                            DateTime tYYMMDD = DateTime.Parse(textBox_Data.Text);
                            // Three bytes as BCD.DateToArray returns them.
                            result.AddRange(BCD.DateToArray(tYYMMDD));
                            break;

                        case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            DateTime tSSMMHHDDMMYY = DateTime.Parse(textBox_Data.Text);
                            byte[] SSMMHHDDMMYY = BCD.DateTimeToArray(tSSMMHHDDMMYY, false);
                            // The six bytes from DateTimeToArray without the WW flag are reversed
                            // in place before being added.
                            Array.Reverse(SSMMHHDDMMYY);
                            result.AddRange(SSMMHHDDMMYY);
                            break;

                        case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                            DateTime tYYMMDDHHMMSS = DateTime.Parse(textBox_Data.Text);
                            result.AddRange(BCD.DateTimeToArray(tYYMMDDHHMMSS, false));
                            break;

                        case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            DateTime tSSMMHHWWDDMMYY = DateTime.Parse(textBox_Data.Text);
                            // With the flag set, seven bytes per the DataLength getter, reversed
                            // in place.
                            byte[] SSMMHHWWDDMMYY = BCD.DateTimeToArray(tSSMMHHWWDDMMYY, true);
                            Array.Reverse(SSMMHHWWDDMMYY);
                            result.AddRange(SSMMHHWWDDMMYY);
                            break;

                        case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                            DateTime tYYMMDDWWHHMMSS = DateTime.Parse(textBox_Data.Text);
                            result.AddRange(BCD.DateTimeToArray(tYYMMDDWWHHMMSS, true));
                            break;

                        case DataTypeEnum.dateTime_UNIX:
                            DateTime tUNIX = DateTime.Parse(textBox_Data.Text);
                            // Four bytes per the DataLength getter.
                            result.AddRange(UNIXTime.DateTimeToUnixTimeArray(tUNIX));
                            break;
                        #endregion
                    }
                }));

                if (IsError)
                    return null;

                return result.ToArray();
            }

            set
            {
                // Clears the box, then fills it from the bytes for the current type. An array
                // shorter than the type needs, or not of the exact length for date types, leaves
                // the box empty.
                Dispatcher.Invoke(new Action(() =>
                {
                    textBox_Data.Text = "";
                    switch (m_DataType)
                    {
                        #region Numbers
                        case DataTypeEnum.num_byte:
                            if (value.Length > 0)
                                textBox_Data.Text = value[0].ToString();
                            break;

                        case DataTypeEnum.num_sbyte:
                            if (value.Length > 0)
                            {
                                // The unchecked cast turns 0xFF into -1.
                                sbyte tSByte = (sbyte)value[0];
                                textBox_Data.Text = tSByte.ToString();
                            }
                            break;

                        case DataTypeEnum.num_ushort:
                            if (value.Length > 1)
                            {
                                // Reads the first two bytes high byte first: 0x01, 0x02 gives 258.
                                ushort tUShort = (ushort)((value[0] * 256 + value[1]) & 0xFFFF);
                                textBox_Data.Text = tUShort.ToString();
                            }
                            break;

                        case DataTypeEnum.num_short:
                            if (value.Length > 1)
                            {
                                // 0xFF, 0xFE sums to 65534, and the cast to short gives -2.
                                short tShort = (short)((value[0] * 256 + value[1]) & 0xFFFF);
                                textBox_Data.Text = tShort.ToString();
                            }
                            break;

                        case DataTypeEnum.num_uint:
                            if (value.Length > 3)
                            {
                                // The sum is computed in int and wraps once value[0] is 0x80 or
                                // more. Masking with the long 0xFFFFFFFF restores the unsigned
                                // value: FF FF FF FF sums to -1 and masks to 4294967295. This
                                // relies on the default unchecked arithmetic.
                                uint tUint = (uint)((value[0] * 16777216 + value[1] * 65536 + value[2] * 256 + value[3]) & 0xFFFFFFFFL);
                                textBox_Data.Text = tUint.ToString();
                            }
                            break;

                        case DataTypeEnum.num_int:
                            if (value.Length > 3)
                            {
                                // The masked long is cast back to int, so FF FF FF FE gives
                                // 4294967294 and then -2.
                                int tInt = (int)((value[0] * 16777216 + value[1] * 65536 + value[2] * 256 + value[3]) & 0xFFFFFFFFL);
                                textBox_Data.Text = tInt.ToString();
                            }
                            break;

                        case DataTypeEnum.num_ulong:
                            if (value.Length > 7)
                            {
                                // The first four terms multiply by ulong constants (2^56 down to
                                // 2^32), so no product overflows.
                                ulong tULong = ((uint)value[0] * (ulong)72057594037927936) +
                                            ((uint)value[1] * (ulong)281474976710656) +
                                            ((uint)value[2] * (ulong)1099511627776) +
                                            ((uint)value[3] * (ulong)4294967296) +
                                            ((ulong)value[4] * 16777216) +
                                            ((ulong)value[5] * 65536) +
                                            ((ulong)value[6] * 256) +
                                            value[7];
                                textBox_Data.Text = tULong.ToString();
                            }
                            break;

                        case DataTypeEnum.num_long:
                            if (value.Length > 7)
                            {
                                // value[0] times 2^56 wraps for bytes of 0x80 or more, which
                                // yields the two's complement result: 0x80 followed by seven zeros
                                // gives long.MinValue.
                                long tLong = (value[0] * 72057594037927936L) +
                                            (value[1] * 281474976710656L) +
                                            (value[2] * 1099511627776L) +
                                            (value[3] * 4294967296L) +
                                            ((long)value[4] * 16777216) +
                                            ((long)value[5] * 65536) +
                                            ((long)value[6] * 256) +
                                            value[7];
                                textBox_Data.Text = tLong.ToString();
                            }
                            break;

                        case DataTypeEnum.num_float:
                            if (value.Length > 3)
                            {
                                // Array.Reverse works in place on the passed array, so the
                                // caller's array is left reversed. The reversal turns
                                // high-byte-first data into the host's little-endian order before
                                // ToSingle.
                                Array.Reverse(value);
                                float tFloat = BitConverter.ToSingle(value, 0);
                                textBox_Data.Text = tFloat.ToString();
                            }
                            break;

                        #endregion

                        #region Data
                        case DataTypeEnum.data_fill:
                            try
                            {
                                // Any conversion error is swallowed, leaving the box empty.
                                textBox_Data.Text = HEXString.FromByteArray(value);
                            }
                            catch
                            {
                            }
                            break;

                        case DataTypeEnum.data_string_ASCII:
                            try
                            {
                                textBox_Data.Text = ASCII.FromByteArray(value);
                            }
                            catch
                            {
                            }
                            break;

                        case DataTypeEnum.data_string_UTF8:
                            try
                            {
                                // Zero padding written by the getter comes back as '\0' characters
                                // in the text.
                                textBox_Data.Text = Encoding.UTF8.GetString(value);
                            }
                            catch 
                            { 
                            }
                            break;

                        case DataTypeEnum.data_string_UTF16:
                            try
                            {
                                textBox_Data.Text = Encoding.Unicode.GetString(value);
                            }
                            catch 
                            { 
                            }
                            break;

                        case DataTypeEnum.data_string_UTF32:
                            try
                            {
                                textBox_Data.Text = Encoding.UTF32.GetString(value);
                            }
                            catch 
                            { 
                            }
                            break;
                        #endregion

                        #region Date/Time
                        case DataTypeEnum.date_BCD_DDMMYY:
                            if (value.Length == 3)
                            {
                                // Reverses the passed array in place, turning the DD MM YY order
                                // into the YY MM DD order that the YYMMDD case hands to
                                // BCD.ArrayToDate unchanged.
                                Array.Reverse(value);
                                textBox_Data.Text = BCD.ArrayToDate(value).ToString("yyyy-MM-dd");
                            }
                            break;

                        case DataTypeEnum.date_BCD_MMDDYY:
                            if (value.Length == 3)
                            {
                                // Rearranges MM DD YY into YY MM DD in a new array, so the
                                // caller's array is not changed.
                                byte[] date = new byte[3];
                                date[0] = value[2];
                                date[1] = value[0];
                                date[2] = value[1];
                                textBox_Data.Text = BCD.ArrayToDate(date).ToString("yyyy-MM-dd");
                            }
                            break;

                        case DataTypeEnum.date_BCD_YYMMDD:
                            if (value.Length == 3)
                            {
                                textBox_Data.Text = BCD.ArrayToDate(value).ToString("yyyy-MM-dd");
                            }
                            break;

                        case DataTypeEnum.dateTime_BCD_SSMMHHDDMMYY:
                            if (value.Length == 6)
                            {
                                // The six bytes are reversed in place before decoding without the
                                // WW flag.
                                Array.Reverse(value);
                                textBox_Data.Text = BCD.ArrayToDateTime(value, false).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;

                        case DataTypeEnum.dateTime_BCD_YYMMDDHHMMSS:
                            if (value.Length == 6)
                            {
                                textBox_Data.Text = BCD.ArrayToDateTime(value, false).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;


                        case DataTypeEnum.dateTime_BCD_SSMMHHWWDDMMYY:
                            if (value.Length == 7)
                            {
                                // Seven bytes, reversed in place, decoded with the WW flag.
                                Array.Reverse(value);
                                textBox_Data.Text = BCD.ArrayToDateTime(value, true).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;

                        case DataTypeEnum.dateTime_BCD_YYMMDDWWHHMMSS:
                            if (value.Length == 7)
                            {
                                textBox_Data.Text = BCD.ArrayToDateTime(value, true).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;

                        case DataTypeEnum.dateTime_UNIX:
                            if (value.Length == 4)
                            {
                                // Four bytes decoded by UNIXTime and shown with seconds.
                                textBox_Data.Text = UNIXTime.UnixTimeArrayToDateTime(value).ToString("yyyy-MM-dd HH:mm:ss");
                            }
                            break;
                        #endregion
                    }
                }));
            }
        }

        /// <summary>
        /// Re-runs the type's validation on demand, setting or clearing IsError in every branch.
        /// Unlike textBox_Data_TextChanged, it also runs while the control is running and covers
        /// every type; types with no rule (dates, times, skip) are cleared by the default case.
        /// </summary>
        public void UpdateUiError()
        {
            switch (m_DataType)
            {
                #region Numbers
                case DataTypeEnum.num_byte:

                    byte tByte;
                    // Same rule as in the text-changed handler: empty text is valid, and
                    // unparsable text is an error.
                    if (textBox_Data.Text.Length > 0 && !byte.TryParse(textBox_Data.Text, out tByte))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_sbyte:
                    sbyte tSByte;
                    if (textBox_Data.Text.Length > 0 && !sbyte.TryParse(textBox_Data.Text, out tSByte))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_ushort:
                    ushort tUShort;
                    if (textBox_Data.Text.Length > 0 && !ushort.TryParse(textBox_Data.Text, out tUShort))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_short:
                    short tShort;
                    if (textBox_Data.Text.Length > 0 && !short.TryParse(textBox_Data.Text, out tShort))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_uint:
                    uint tUint;
                    if (textBox_Data.Text.Length > 0 && !uint.TryParse(textBox_Data.Text, out tUint))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_int:
                    int tInt;
                    if (textBox_Data.Text.Length > 0 && !int.TryParse(textBox_Data.Text, out tInt))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_ulong:
                    ulong tULong;
                    if (textBox_Data.Text.Length > 0 && !ulong.TryParse(textBox_Data.Text, out tULong))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_long:
                    long tLong;
                    if (textBox_Data.Text.Length > 0 && !long.TryParse(textBox_Data.Text, out tLong))
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.num_float:
                    float tFloat;
                    if (textBox_Data.Text.Length > 0 && !float.TryParse(textBox_Data.Text, out tFloat))
                        SetError(true);
                    else
                        SetError(false);
                    break;
                #endregion

                #region Data
                case DataTypeEnum.data_fill:
                    try
                    {
                        byte[] buffer = HEXString.ToByteArray(textBox_Data.Text);
                        // One byte or exactly m_DataLength bytes pass; text HEXString can't
                        // convert is an error.
                        if ((buffer.Length > 1) && (buffer.Length != m_DataLength))
                            SetError(true);
                        else
                            SetError(false);
                    }
                    catch
                    {
                        SetError(true);
                    }
                    break;

                case DataTypeEnum.data_string_ASCII:
                    if (textBox_Data.Text.Length > m_DataLength)
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.data_string_UTF8:
                    // The string rules compare encoded byte counts with m_DataLength, as in the
                    // text-changed handler.
                    if (Encoding.UTF8.GetByteCount(textBox_Data.Text) > m_DataLength)
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.data_string_UTF16:
                    if (Encoding.Unicode.GetByteCount(textBox_Data.Text) > m_DataLength)
                        SetError(true);
                    else
                        SetError(false);
                    break;

                case DataTypeEnum.data_string_UTF32:
                    if (Encoding.UTF32.GetByteCount(textBox_Data.Text) > m_DataLength)
                        SetError(true);
                    else
                        SetError(false);
                    break;
                #endregion

                default:
                    // Types without a rule always end up valid here.
                    SetError(false);
                    break;
            }
        }

        #endregion
    }
}
