/*
 * Lets a user read, write and lock regions of RFID transponder memory through an InterfaceControl
 * reader. Each region is an RWControl in a scroll panel. On load, the control opens the reader
 * connection, restores its own settings and the shared demo settings, and rebuilds the saved
 * controls. On unload, it cancels and disposes the reader and writes the connection settings and
 * the current controls back. HF and UHF transponder-found handlers run the current single control
 * from m_ControlsOperation and/or the packed range from m_PackedOperation. The read handler
 * collects returned bytes in m_localTempBytes until the "read procedure complete" step hands them
 * on and clears the buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

//from microsensys.DevTools
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using static microsensys.DevTools.Serializer.XML;

//from TextDemoApplication
using TextDemoControl.Variables;
using TextDemoControl.Settings;

//from CustomControls
using CustomControls.MemoryControls;
using CustomControls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using TextDemoControl.Logging;
using TextDemoControl.Help;
using Microsoft.Win32;
using System.Linq.Expressions;
using System.ComponentModel;


namespace TextDemoControl
{
    /// <summary>
    /// Interaction logic for TextUserControl.xaml
    /// </summary>
    public partial class TextUserControl : UserControl
    {
        //version @iff 0x3000
        private const uint m_currentlySupportedMask_3000 = 0xb2b;
        //version @iff 0x04
        private const uint m_currentlySupportedMask_v4 = 0x01;

        /// <summary>
        /// The one reader connection. InitializeConnection disposes any previous instance before
        /// replacing it, and UserControl_Unloaded cancels and disposes it.
        /// </summary>
        private InterfaceControl m_RFIDReader;
        /// <summary>
        /// Marked volatile so a write on one thread is seen by other threads without locking.
        /// </summary>
        private volatile Boolean m_stoppedByUser;

        private ThreadOperations m_threadOperation;

        //Auto mode error counter
        private int m_failCounter;
        //Temporary storing variable for UHF MemoryBank 01 and HF MemoryBank 00
        private List<Byte> m_localTempBytes;
        /// <summary>
        /// Both buffers are created empty in the constructor, so the handlers can call AddRange
        /// without null checks. m_localTempBytes keeps growing with each partial read and is
        /// cleared only after the read-complete step.
        /// </summary>
        private List<Byte> m_localBytesToComplete;

        //module event declaration
        private event TransponderFoundEventHandler HF_TransponderFound;
        /// <summary>
        /// Each of these private events is wired in the constructor to exactly one handler of this
        /// class.
        /// </summary>
        private event TransponderFoundEventHandler UHF_TransponderFound;
        private event ReadOperationEventHandler ReadOperation;
        private event WriteOperationEventHandler WriteOperation;
        private event ReadToCompareEventHandler ReadToCompareOperation;
        private event LockEventHandler LockOperation;

        //member variables
        private ControlsOperationParameters m_ControlsOperation;
        /// <summary>
        /// These parameter objects are created in UserControl_Loaded, not in the constructor, so
        /// they stay null until Loaded has run. Any handler that touches them earlier would throw a
        /// NullReferenceException.
        /// </summary>
        private PackedOperationParameters m_PackedOperation;
        private OffsetParameters m_Offset;
        private PicoTagParameters m_PicoTagParams;
        private DatasetParameters m_DatasetParams;

        /// <summary>
        /// Set to true as the last step of UserControl_Unloaded. It is volatile so threads outside
        /// the UI thread read the current value.
        /// </summary>
        public volatile Boolean IsDisposed;

        /// <summary>
        /// Used as the owner of the "port could not be opened" message box. If the caller never
        /// sets it, the box opens without an owner window.
        /// </summary>
        public Window WindowOwner;

        private WindowHelp m_helpWindow;

        private xmlLogging m_loggingData;

        /// <summary>
        /// Copied once from the global demo settings during Loaded.
        /// </summary>
        private bool m_beepEnabled;

        /// <summary>
        /// Raised with this control as the argument when the port fails to open outside INITtool
        /// mode. The null check means nothing happens when no one has subscribed.
        /// </summary>
        public event ForceRemoveEventHandler ForceRemove;

        //------------------------------------------
        #region Variables
        private bool m_advancedView;
        /// <summary>
        /// The setter updates the button caption and pushes the flag to every RWControl already in
        /// panelScroll. Controls added later get the flag through the argument passed to
        /// addNewControl.
        /// </summary>
        public bool AdvancedViewEnabled
        {
            get
            {
                return this.m_advancedView;
            }
            set
            {
                this.m_advancedView = value;

                // FindResource throws if the "ShowLess" or "ShowMore" key is not found in the
                // resource lookup chain.
                if (this.m_advancedView) this.button_AdvancedView.Content = FindResource("ShowLess");
                else this.button_AdvancedView.Content = FindResource("ShowMore");

                // Children that are not RWControl instances are skipped, so other elements in the
                // panel are unaffected.
                for (int i = 0; i < this.panelScroll.Children.Count; i++)
                {
                    if (this.panelScroll.Children[i] is RWControl) (this.panelScroll.Children[i] as RWControl).AdvancedView = this.m_advancedView;
                }
            }
        }

        private ReaderInfo m_ReaderInfo;
        private bool m_IsInitTool;
        /// <summary>
        /// Write-only. Besides the two config-file buttons, it switches APP_NAME, which is the key
        /// for both the tracer and the saved settings. It must therefore be set before Loaded runs;
        /// otherwise Loaded uses the default name and skips dataset restoring.
        /// </summary>
        public bool IsInitTool
        {
            set
            {
                this.m_IsInitTool = value;
                if (value)
                {
                    this.button_LoadConfigFile.IsEnabled = true;
                    this.button_SaveConfigFile.IsEnabled = true;
                    APP_NAME = "INITtool";
                }
                else
                {
                    this.button_LoadConfigFile.IsEnabled = false;
                    this.button_SaveConfigFile.IsEnabled = false;
                    // A verbatim string, so the backslash is literal. The value equals the field
                    // initializer of APP_NAME.
                    APP_NAME = @"iID® DEMOsoft 2013\TEXTdemo";
                }
            }
        }

        private string m_InitToolDescription;
        public string InitToolDescription
        {
            get
            {
                return m_InitToolDescription;
            }
            set
            {
                m_InitToolDescription = value;
            }
        }

        /// <summary>
        /// Sums the ActualWidth of the two labels. It returns 200 when either label is null, which
        /// is the case before InitializeComponent has created them. Before the first layout pass
        /// both widths are 0, so the sum is 0.
        /// </summary>
        public double CurrentReaderIDLabelWidth
        {
            get
            {
                if (this.label_ReaderText != null && this.labelReaderID != null) return (this.label_ReaderText.ActualWidth + this.labelReaderID.ActualWidth);
                else return 200;
            }
        }

        /// <summary>
        /// Reads the toggle state through Dispatcher.Invoke so the property can be called from the
        /// communication thread. Invoke blocks until the UI thread has run the lambda, and when
        /// called on the UI thread it runs the lambda directly.
        /// </summary>
        private bool IsLockEnable
        {
            get{
                bool result = false;
                Dispatcher.Invoke((Action)( () => { result = this.toggleButton_Lock.IsChecked.Value; }));
                return result;
            }
        }
        
        #endregion

        /// <summary>
        /// Version number string of the core application.
        /// </summary>
        public string StringVersion
        {
            get { return APPLICATION_VERSION; }
        }


        /// <summary>
        /// Settings key shared with the other demo programs. APP_NAME below is the key for this
        /// tool's own settings and tracer.
        /// </summary>
        private string GLOBAL_APP_NAME = "iID® DEMOsoft 2013";
        private string APP_NAME = @"iID® DEMOsoft 2013\TEXTdemo";

        private UIElement m_dummyDragSource = new UIElement();
        //drag and drop variables
        private bool m_isDown;
        /// <summary>
        /// Drag-and-drop state. m_isDown and m_isDragging track the mouse sequence, and
        /// m_startPoint is where the press happened.
        /// </summary>
        private bool m_isDragging;
        private Point m_startPoint;
        private System.Windows.UIElement m_realDragSource;


        public TextUserControl()
        {
            InitializeComponent();

            // The Tag holds the button's current state word, starting as "Start".
            this.button_Start.Tag = "Start";
            this.m_localTempBytes = new List<byte>();
            this.m_localBytesToComplete = new List<byte>();
            this.labelReaderID.Tag = -10;

            //event declaration
            HF_TransponderFound += new TransponderFoundEventHandler(TextUserControl_HF_TransponderFound);
            // Each private event gets its single handler here, so raising an event runs the
            // matching method of this control.
            UHF_TransponderFound += new TransponderFoundEventHandler(TextUserControl_UHF_TransponderFound);
            ReadOperation += new ReadOperationEventHandler(TextUserControl_ReadOperation);
            WriteOperation += new WriteOperationEventHandler(TextUserControl_WriteOperation);
            ReadToCompareOperation += new ReadToCompareEventHandler(TextUserControl_ReadToCompareOperation);
            LockOperation += new LockEventHandler(TextUserControl_LockOperation);

            //declare event handler for auto enable/disable "Start" button
            //VerticalScrollBarVisibilityChanged
            var scrollBarVisibilityDescriptor = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ComputedVerticalScrollBarVisibilityProperty, typeof(ScrollViewer));
            // ScrollViewer has no ordinary changed event for the computed vertical scroll-bar
            // visibility. The descriptor's AddValueChanged calls
            // VerticalScrollBarVisibilityChanged whenever that computed value changes.
            scrollBarVisibilityDescriptor.AddValueChanged(this.scrollViewerControls, VerticalScrollBarVisibilityChanged);

            //disable control buttons
            DisableButtons();
            //disable "Start" button
            this.button_Start.IsEnabled = false;
            //disable panel in scroller
            this.panelScroll.IsEnabled = false;
        }

        /// <summary>
        /// The tracer starts first so every later step can log. The connection opens before the
        /// parameter objects exist. If the port fails and ForceRemove is raised, the method keeps
        /// going and still loads settings and controls. In INITtool mode the process exits inside
        /// InitializeConnection instead.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //init tracer
            microsensys.DevTools.Tracer.Initialize(APP_NAME);
            microsensys.DevTools.Tracer.WriteLine("App version: " + StringVersion);
            microsensys.DevTools.Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
            microsensys.DevTools.Tracer.WriteLine("Loaded started");

            //init inter face control
            InitializeConnection(null);

            //init helper parameter classes
            this.m_ControlsOperation = new ControlsOperationParameters();
            // Each parameter object starts fresh on every load. m_DatasetParams is tied to
            // textBox_currentDataset so it can show the current dataset there.
            this.m_PackedOperation = new PackedOperationParameters();
            this.m_Offset = new OffsetParameters();
            this.m_PicoTagParams = new PicoTagParameters();
            this.m_DatasetParams = new DatasetParameters(this.textBox_currentDataset);
            microsensys.DevTools.Tracer.WriteLine("Variables initialized");

            //load settings
            TextDemoSettings settings = new TextDemoSettings();
            // When loading fails, the out value is replaced with a new default object so the code
            // below always has a non-null settings instance.
            if (!SaveSettings.Load(APP_NAME, out settings))
            {
                settings = new TextDemoSettings();
            }
            microsensys.DevTools.Tracer.WriteLine("Settings loaded");
            GlobalSettings.DEMOsoft_Settings globalDemoSettings = new GlobalSettings.DEMOsoft_Settings();
            // The same fallback applies to the shared demo settings, from which only BeepEnabled
            // is used.
            if(!SaveSettings.Load(GLOBAL_APP_NAME, out globalDemoSettings))
            {
                globalDemoSettings = new GlobalSettings.DEMOsoft_Settings();
            }
            this.m_beepEnabled = globalDemoSettings.BeepEnabled;
            microsensys.DevTools.Tracer.WriteLine("Settings (Demo Global) loaded");

            //initialize advanced view
            this.AdvancedViewEnabled = settings.AdvancedView;

            //Dataset initialization
            this.m_DatasetParams.LastLoadedFile = settings.LastLoadedConfigFileName;
            // The last loaded config file name is restored in every mode, but the dataset list,
            // pointer and file name are only restored in INITtool mode.
            if (this.m_IsInitTool)
            {
                microsensys.DevTools.Tracer.WriteLine("INITTool: load Datasets from settings");
                this.m_DatasetParams.DatasetList = settings.Datasets;
                this.m_DatasetParams.DatasetPointer = settings.LastSelectedDataset;
                this.m_DatasetParams.LastLoadedDatasetFile = settings.LastLoadedDatasetFileName;

                // The label shows the total after a slash, e.g. three saved datasets give "/ 3".
                // The current position is shown separately.
                if (this.m_DatasetParams.DatasetsPresent)
                {
                    ShowDatasetsControls();
                    this.label_TotalDatasets.Content = string.Format("/ {0}", m_DatasetParams.DatasetList.Count);
                }
                else HideDatasetsControls();
            }

            //load controls
            if (settings.ListOfControlInfo.Count > 0)
            {
                RWControl newControl;
                // Controls are rebuilt in their saved order. Contents and the fixed-field flag are
                // set after creation because addNewControl does not take them.
                for (int i = 0; i < settings.ListOfControlInfo.Count; i++)
                {
                    newControl = addNewControl(settings.ListOfControlInfo[i].Operation,
                                    settings.ListOfControlInfo[i].OperationTitle,
                                    settings.ListOfControlInfo[i].RWFrom,
                                    settings.ListOfControlInfo[i].RWLength,
                                    settings.ListOfControlInfo[i].IsSelectedToExecute,
                                    settings.ListOfControlInfo[i].Format,
                                    this.m_advancedView);
                    newControl.ContentString = settings.ListOfControlInfo[i].Contents;
                    newControl.IsFixedField = settings.ListOfControlInfo[i].IsFixedField;
                    
                }
                microsensys.DevTools.Tracer.WriteLine("Controls loaded from settings");
            }
            
            microsensys.DevTools.Tracer.WriteLine("Loaded");
        }

        /// <summary>
        /// The order matters: the running operation is cancelled before the reader is disposed. The
        /// connection settings are then saved from the disposed reader object, which still holds
        /// them. An empty ProfileName means no profile is open, so only the normal settings are
        /// written.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            //release comm ports -> cancels a running operation before calling dispose
            m_RFIDReader.CancelOperation();
            m_RFIDReader.Dispose();
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl class disposed");

            //save connection settings as normal settings
            m_RFIDReader.ConnectionSettings.Save();

            //save connection settings as profile if a profile is opened
            if (m_RFIDReader.ConnectionSettings.ProfileName != "")
            {
                m_RFIDReader.ConnectionSettings.SaveAsProfile(m_RFIDReader.ConnectionSettings.ProfileName);
                microsensys.DevTools.Tracer.WriteLine("ReaderConnection Profile updated");
            }
            else microsensys.DevTools.Tracer.WriteLine("No ReaderConnection Profile used");

            //get all RWControls
            List<RWControl> allControls = new List<RWControl>();
            // Only RWControl children are collected, in panel order, so the saved list matches the
            // display order used when Loaded rebuilds them.
            for (int i = 0; i < this.panelScroll.Children.Count; i++)
            {
                if (this.panelScroll.Children[i] is RWControl) allControls.Add(this.panelScroll.Children[i] as RWControl);
            }

            //save Settings
            TextDemoSettings settings = new TextDemoSettings();
            settings.ListOfControlInfo.Clear();
            settings.AdvancedView = this.AdvancedViewEnabled;
            settings.LastLoadedConfigFileName = m_DatasetParams.LastLoadedFile;

            //save current datasets
            settings.LastSelectedDataset = this.m_DatasetParams.DatasetPointer;
            settings.LastLoadedDatasetFileName = this.m_DatasetParams.LastLoadedDatasetFile;
            // Datasets are saved in every mode, even though Loaded only restores them in INITtool
            // mode.
            settings.Datasets.AddRange(this.m_DatasetParams.DatasetList);

            //save controls
            for (int i = 0; i < allControls.Count; i++)
            {
                // The argument order mirrors the fields that Loaded reads back from RWControlInfo,
                // plus contents and the fixed-field flag.
                settings.ListOfControlInfo.Add(new RWControlInfo(
                    allControls[i].Operation,
                    allControls[i].Title,
                    allControls[i].RWFrom,
                    allControls[i].RWLength,
                    allControls[i].IsSelectedToExecute,
                    allControls[i].FormatCurrent,
                    allControls[i].ContentString,
                    allControls[i].IsFixedField));
            }
            SaveSettings.Save(APP_NAME, settings);
            microsensys.DevTools.Tracer.WriteLine("Settings saved");

            //Close Help Window if still open
            if (m_helpWindow != null)
            {
                // The help window is closed only if it was ever created and has not already been
                // closed.
                if (!m_helpWindow.IsClosed)
                {
                    microsensys.DevTools.Tracer.WriteLine("Help Window still open -> CLOSE");
                    m_helpWindow.Close();
                }
            }
            //set dispose flag
            this.IsDisposed = true;

            microsensys.DevTools.Tracer.WriteLine("Unloaded and \"disposed\"");
            // Disposed last so every earlier step of the unload is still traced.
            microsensys.DevTools.Tracer.Dispose();
        }

        /// <summary>
        /// A non-null _profile loads that named profile. With null, it loads the saved connection
        /// settings if they exist, otherwise defaults of HF, serial port and P3000 protocol. Any
        /// existing reader is disposed first, so calling this again replaces the connection.
        /// </summary>
        private void InitializeConnection(string _profile)
        {
            //dispose only if object already exists
            if (m_RFIDReader != null) m_RFIDReader.Dispose();

            //init ConnectionSettings
            ReaderConnectionSettings connSettings;

            //load Settings from liked profile
            if (_profile != null) connSettings = ReaderConnectionSettings.LoadProfile(_profile);
            //load normal settings
            else if (ReaderConnectionSettings.ExistReaderConnectionSettings()) connSettings = ReaderConnectionSettings.Load();
            //load standard connection parameters
            else
            {
                connSettings = new ReaderConnectionSettings();
                connSettings.InterfaceType = ReaderConnectionSettings.InterfaceTypeEnum.HF;
                connSettings.PortType = ReaderConnectionSettings.PortTypeEnum.Serial;
                connSettings.ProtocolType = ReaderConnectionSettings.ProtocolTypeEnum.P3000;
            }

            // Reader information is reset for every new connection.
            m_ReaderInfo = new ReaderInfo();

            microsensys.DevTools.Tracer.WriteLine("ReaderConnection Settings loaded");
            microsensys.DevTools.Tracer.WriteLine(String.Format("Values-- Frequency: {0}, ProtocolType: {1}, AutoOff: {2:X}, TagSystem: {3:X}", 
                connSettings.InterfaceType, connSettings.ProtocolType, connSettings.AutoOff, connSettings.TagSystem));

            //label "Reader ID: " + profilename
            if (connSettings.ProfileName != "") label_ReaderText.Content += String.Format("[{0}]:", connSettings.ProfileName);

            m_RFIDReader = new InterfaceControl(connSettings);
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl initialized");

            // When the port fails to open, no event handlers are attached and no communication
            // thread starts. The reader object stays assigned, so Unloaded can still cancel and
            // dispose it.
            if(!m_RFIDReader.OpenPort())
            { 
                //if open failed
                microsensys.DevTools.Tracer.WriteLine("OpenPort failed. Unload control");
                MessageBox.Show(this.WindowOwner, "Port could not be opened.\nPlease check Reader ConnectionTool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                // In INITtool mode the whole process ends with exit code 0. Otherwise the host is
                // asked to remove this control through ForceRemove.
                if (this.m_IsInitTool) Environment.Exit(0);
                else
                {
                    if (this.ForceRemove != null) this.ForceRemove(this);
                }
            }
            else
            { 
                //if open Port succeeded -> add Events and start Communication Thread
                this.m_RFIDReader.CommandResultChanged += new InterfaceControl.CommandResultEventHandler(m_RFIDReader_CommandResultChanged);
                this.m_RFIDReader.ReaderInformationChanged += new InterfaceControl.ReaderInformationEventHandler(m_RFIDReader_ReaderInformationChanged);

                // Result and reader-information handlers are attached before the thread starts.
                // The pre-command handler is attached right after it starts.
                m_RFIDReader.StartCommunicationThread(true);
                microsensys.DevTools.Tracer.WriteLine("InterfaceControl Communication Thread started");
                microsensys.DevTools.Tracer.WriteLine(string.Format("AutoOff set: {0}", m_RFIDReader.SetAutoOffBeforeStart));

                //add "Pre" event here
                m_RFIDReader.PreCommandExecute += new InterfaceControl.PreCommandSendEventHandler(m_RFIDReader_PreCommandExecute);

                //UHF selected -> settings system mask disabled
                if (this.m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
                {
                    this.button_SettingsMask.IsEnabled = false;
                    microsensys.DevTools.Tracer.WriteLine("UHF selected -> Settings SystemMask disabled");
                }
                else
                {
                    this.button_SettingsMask.IsEnabled = true;
                    microsensys.DevTools.Tracer.WriteLine("HF selected -> Settings SystemMask enabled");
                }
            }
        }

        #region HF_events
                /// <summary>
        /// Occurs when a HF transponderFound event occured.
        /// </summary>
        /// <param name="e">
        /// data converted to byte[]
        /// CID
        /// SerialNumber
        /// </param>
        void TextUserControl_HF_TransponderFound(CommandResultEventArgs e)
        {
            // All HF branches pass 0xFF as the antenna argument, whereas the UHF handler passes
            // the antenna it found.
            microsensys.DevTools.Tracer.WriteLine("HF TransponderFound");

            //add received data to local list
            List<byte> localData = new List<byte>();
            // The received bytes are copied once. Each start call then gets the raw bytes and the
            // same bytes as a hex string joined with spaces.
            localData.AddRange(e.Data.ToArray());

            //if currently active, do operation
            if (m_ControlsOperation.IsActive)
            {
                //if LOCK flag, do operation, else read/write
                if (m_ControlsOperation.IsLockOperation)
                {
                    // A control lock passes null for the lock bytes and uses only the current
                    // control's RWFrom and RWLength.
                    microsensys.DevTools.Tracer.WriteLine("Controls operation -> Perform LOCK of current control");

                    //lock position
                    startLockOperation(e.OperationName, localData.ToArray(), 
                        microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                        m_ControlsOperation.GetCurrentControl().RWFrom,
                        m_ControlsOperation.GetCurrentControl().RWLength, null, 0xFF);
                }
                else
                {
                    microsensys.DevTools.Tracer.WriteLine("Controls operation -> Perform operation of current control");

                    // Only READ, WRITE and WRITE_AND_LOCK start anything. Any other operation
                    // value falls through the switch and nothing happens for this control.
                    switch (m_ControlsOperation.GetCurrentControl().Operation)
                    {
                        case RWOperations.READ:

                            this.startReadOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_ControlsOperation.GetCurrentControl().RWFrom,
                                m_ControlsOperation.GetCurrentControl().RWLength,
                                true, 0xFF);
                            break;

                        case RWOperations.WRITE:
                            this.startWriteOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_ControlsOperation.GetCurrentControl().RWFrom,                                
                                m_ControlsOperation.GetCurrentControl().RWLength,
                                m_ControlsOperation.GetCurrentControl().ContentBytes,0xFF);
                            break;

                        // WRITE_AND_LOCK starts the same write call as WRITE.
                        case RWOperations.WRITE_AND_LOCK:
                            this.startWriteOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_ControlsOperation.GetCurrentControl().RWFrom, 
                                m_ControlsOperation.GetCurrentControl().RWLength, 
                                m_ControlsOperation.GetCurrentControl().ContentBytes, 0xFF);
                            break;
                    }
                }
            }

            //if currently active do packed operation
            if (m_PackedOperation.IsActive)
            {
                //if LOCK flag, do operation, else read/write
                if (m_PackedOperation.IsLockOperation)
                {
                    microsensys.DevTools.Tracer.WriteLine("Packed operation -> LOCK of all Controls at once");

                    //lock this position
                    startLockOperation(e.OperationName, localData.ToArray(), 
                        microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                        m_PackedOperation.From, m_PackedOperation.Length, m_PackedOperation.GetLockedBytes(), 0xFF);
                }
                else
                {
                    microsensys.DevTools.Tracer.WriteLine("Packed operation -> Read/Write of all Controls at once");

                    // The packed range's own Operation decides the action, using From, Length and
                    // GetContentBytes instead of any single control's values.
                    switch (m_PackedOperation.Operation)
                    {
                        case RWOperations.READ:
                            
                            this.startReadOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_PackedOperation.From, 
                                m_PackedOperation.Length,
                                true, 0xFF);
                            break;

                        case RWOperations.WRITE:
                            this.startWriteOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_PackedOperation.From,
                                m_PackedOperation.Length,
                                m_PackedOperation.GetContentBytes(), 0xFF);
                            break;

                        case RWOperations.WRITE_AND_LOCK:
                            this.startWriteOperation(e.OperationName, 
                                localData.ToArray(), 
                                microsensys.DevTools.Converter.HEXString.FromByteArray(localData.ToArray(), " "),
                                m_PackedOperation.From, m_PackedOperation.Length, m_PackedOperation.GetContentBytes(),0xFF);
                            break;
                    }
                }
            }
        }
        #endregion

        #region UHF_events

        /// <summary>
        /// Occurs when a UHF transponderFound event occured.
        /// </summary>
        /// <param name="e">
        /// data converted to byte[]
        /// EPC PC and CRC
        /// </param>
        private void TextUserControl_UHF_TransponderFound(CommandResultEventArgs e)
        {
            microsensys.DevTools.Tracer.WriteLine("TransponderFound");
            //get only EPC, divide and reverse if CRC bit is activated and return this reversed EPC,
            //remove CRC bit and copy data to local variable
            List<byte> localEPC = new List<byte>();
            string receivedUIDString = "";
            int selectedAntenna;
            // GetEPCCode returns the EPC bytes, and its out parameters give the UID text and the
            // antenna. That text is passed on as is instead of being rebuilt from the bytes as in
            // the HF handler.
            localEPC.AddRange(this.GetEPCCode(e.Data.ToArray(), e.OperationName, out receivedUIDString, out selectedAntenna));
            
            //if currently active, do operation
            if (this.m_ControlsOperation.IsActive)
            {
                //if LOCK flag, do operation, else read/write
                if (m_ControlsOperation.IsLockOperation)
                {
                    microsensys.DevTools.Tracer.WriteLine("Controls operation -> Perform LOCK of current control");

                    //lock position
                    startLockOperation(e.OperationName, localEPC.ToArray(), receivedUIDString,
                        m_ControlsOperation.GetCurrentControl().RWFrom,
                        m_ControlsOperation.GetCurrentControl().RWLength, null, (byte) selectedAntenna);
                }
                else
                {
                    microsensys.DevTools.Tracer.WriteLine("Controls operation -> Perform operation of current control");

                    // This mirrors the HF dispatch, with the EPC bytes and the detected antenna in
                    // place of the raw data and 0xFF.
                    switch (m_ControlsOperation.GetCurrentControl().Operation)
                    {
                        case RWOperations.READ:
                            this.startReadOperation(e.OperationName, 
                                localEPC.ToArray(), 
                                receivedUIDString,
                                m_ControlsOperation.GetCurrentControl().RWFrom,
                                m_ControlsOperation.GetCurrentControl().RWLength,
                                true, (byte) selectedAntenna);
                            break;

                        case RWOperations.WRITE:
                            this.startWriteOperation(e.OperationName, 
                                localEPC.ToArray(),
                                receivedUIDString,
                                m_ControlsOperation.GetCurrentControl().RWFrom,
                                m_ControlsOperation.GetCurrentControl().RWLength,
                                m_ControlsOperation.GetCurrentControl().ContentBytes, (byte)selectedAntenna);
                            break;

                        case RWOperations.WRITE_AND_LOCK:
                            this.startWriteOperation(e.OperationName, 
                                localEPC.ToArray(),
                                receivedUIDString,
                                m_ControlsOperation.GetCurrentControl().RWFrom,
                                m_ControlsOperation.GetCurrentControl().RWLength,
                                m_ControlsOperation.GetCurrentControl().ContentBytes, (byte)selectedAntenna);
                            break;
                    }
                }
            }

            //if currently active do packed operation
            if (this.m_PackedOperation.IsActive)
            {
                //if LOCK flag, do operation, else read/write
                if (m_PackedOperation.IsLockOperation)
                {
                    microsensys.DevTools.Tracer.WriteLine("Packed operation -> LOCK of all Controls at once");

                    //lock this position
                    startLockOperation(e.OperationName, localEPC.ToArray(), receivedUIDString,
                        m_PackedOperation.From, m_PackedOperation.Length, m_PackedOperation.GetLockedBytes(), (byte)selectedAntenna);
                }
                else
                {
                    microsensys.DevTools.Tracer.WriteLine("Packed operation -> Read/Write of all Controls at once");

                    switch (m_PackedOperation.Operation)
                    {
                        case RWOperations.READ:
                            this.startReadOperation(e.OperationName, 
                                localEPC.ToArray(),
                                receivedUIDString,
                                m_PackedOperation.From, m_PackedOperation.Length,
                                true, (byte)selectedAntenna);
                            break;

                        case RWOperations.WRITE:
                            this.startWriteOperation(e.OperationName,
                                localEPC.ToArray(), 
                                receivedUIDString,
                                m_PackedOperation.From, m_PackedOperation.Length,
                                m_PackedOperation.GetContentBytes(), (byte)selectedAntenna);
                            break;

                        case RWOperations.WRITE_AND_LOCK:
                            this.startWriteOperation(e.OperationName, 
                                localEPC.ToArray(), 
                                receivedUIDString,
                                m_PackedOperation.From, m_PackedOperation.Length, m_PackedOperation.GetContentBytes(),
                                (byte)selectedAntenna);
                            break;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// shows results plus starts dependent operations
        /// - starts write operation if it was part of a write operation
        /// </summary>
        /// <param name="e">CommandResultEventArgs</param>
        void TextUserControl_ReadOperation(microsensys.DevTools.Communication.InterfaceControl.CommandResultEventArgs e)
        {
            microsensys.DevTools.Tracer.WriteLine("ReadOperation");
            switch (e.OperationName)
            {
                // The option-flag step returns no memory data to keep, so nothing is added to the
                // buffer.
                case "setting ISO15693 Option Flag":
                    //do nothing in this case
                    //just wait until receive "end of this sequence"
                    break;

                // Bit 0x20 of the sixth byte (index 5) sets Is32k. For example, 0x24 gives true
                // and 0x04 gives false. The data must hold at least six bytes, or the index
                // throws.
                case "reading PicoTAG config block (3)":
                    //read AFI/DSFID (HF Memory Bank 00, Block 03, PicoTAG)
                    this.m_PicoTagParams.Is32k = (e.Data[5] & 0x20) != 0;
                    //if PicoTAG 32k, set bit to use second part of memory
                    break;

                case "reading iID-G block 16":
                case "reading PicoTAG block 8":
                    // These block reads reset LastResult to 0 and then keep their data like any
                    // other partial read.
                    m_PicoTagParams.LastResult = 0;
                    //read block before write
                    //save read data in temporary array
                    //copy readed data to localvariable
                    this.m_localTempBytes.AddRange(e.Data);
                    break;

                // The shared buffer itself is passed in and cleared right after the call returns.
                // ReadOperationCompleted must therefore use or copy the bytes before it returns.
                case "read procedure complete":
                    //conversion to bytearray
                    this.ReadOperationCompleted(this.m_localTempBytes);
                    //clear array for next access
                    this.m_localTempBytes.Clear();
                    //Read complete, reset local values
                    m_PicoTagParams.Reset();
                    // The PicoTAG values, including Is32k, are reset, so the next read starts
                    // without the previous tag's state.
                    break;

                // Any other step name is a partial read that is appended in arrival order. For
                // example, two 4-byte replies leave 8 bytes for the completion step.
                default:
                    //copy readed data to localvariable
                    this.m_localTempBytes.AddRange(e.Data);
                    break;
            }
        }
    }
}
