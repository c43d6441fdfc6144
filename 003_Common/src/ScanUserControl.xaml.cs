/*
 * A WPF user control connects to an RFID reader through InterfaceControl, detects the reader's
 * configuration, and then scans for HF or UHF transponders over and over, showing one ScanControl
 * per distinct tag in panelScroll. InitializeConnection opens the port and starts the
 * communication thread. The reader-information event queues the detection commands, and the
 * command-result handler routes every reply by its operation name: it fills m_ReaderInfo, acts on
 * name-only markers such as "reader Detected" and "start searching", or passes tag data to the
 * Found* parsers. The command lists built by startSearchingForTAG, PerformSelectAntenna and
 * PerformStopScript all return through that one handler, so the names given to new Command(...)
 * must match its case labels exactly. The Start and Until-Success buttons keep the search mode in
 * their Tag strings, which the handler reads back, and a one-second timer turns the shared
 * counters into a tags-per-second figure.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Shell;
using System.Windows.Threading;
using System.IO;
using Microsoft.Win32;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Converter;
using microsensys.DevTools.DataStructures.UHF;


using CustomControls;
using CustomControls.MaskControls;
using CustomControls.SecondaryWindows;

using GlobalSettings;

using ScanDemoControl.Settings;

namespace ScanDemoControl
{
    /// <summary>
    /// Interaction logic for ScanUserControl.xaml
    /// </summary>
    public partial class ScanUserControl : UserControl
    {
        SaveFileDialog saveDialog = new SaveFileDialog();
        
        #region PRIVATE OBJECTS

        /// <summary>
        /// Sub-path used in three places: the tracer log name, this control's own settings store
        /// (ScanDemoSettings Load and Save), and the folder under the documents directory where
        /// Button_CreateFile writes logs. Changing it moves all three together.
        /// </summary>
        private String APP_NAME = "iID® DEMOsoft 2013\\SCANdemo";
        /// <summary>
        /// Key of the settings shared with the other demo applications (DEMOsoft_Settings), which
        /// hold the antenna mask and the beep flag. They are read in UserControl_Loaded and written
        /// back in UserControl_Unloaded.
        /// </summary>
        private String GLOBAL_APP_NAME = "iID® DEMOsoft 2013";

        /// <summary>
        /// Reader connection. InitializeConnection replaces it, after disposing any previous
        /// instance, and UserControl_Unloaded disposes it. Almost every handler uses it without a
        /// null check, so it has to exist before any button or event handler runs.
        /// </summary>
        private InterfaceControl m_RFIDReader;

        /// <summary>
        /// Set by a 0xFF result. The next 0xFE result consumes it and restarts the search. A 0xFE
        /// that arrives without a preceding 0xFF therefore changes nothing.
        /// </summary>
        private bool m_repeatedErrors = false;
        /// <summary>
        /// Copied from the shared settings on load and saved back on unload. BeepAndAnimation
        /// checks it before it plays the system beep.
        /// </summary>
        private bool m_BeepEnabled = false;

        /// <summary>
        /// The control of the most recently seen tag. Every Found* method sets it, whether the tag
        /// was new or already shown. The scroll handler animates its background to highlight it.
        /// </summary>
        private ScanControl m_lastFoundControl = null;

        /// <summary>
        /// Set just before this control cancels a running operation (Pause, Stop, or a finished
        /// Until-Success run). This makes the command-result handler ignore the next error result
        /// once. It is volatile because button handlers write it and the result handler reads it,
        /// and the result handler may be called from a thread other than the UI thread.
        /// </summary>
        private volatile bool m_stoppedByUser = false;
        /// <summary>
        /// True while a Search-Until-Success run is active. The first successful reply that is not
        /// the Reader-ID read clears it, cancels the reader and resets the buttons.
        /// </summary>
        private volatile bool m_searchingUntilSuccess = false;

        /// <summary>
        /// Reader capabilities gathered during detection: modes, antenna count, UHF scan type and
        /// RSSI range. InitializeConnection creates a new instance for every connection, so
        /// DetectionCompleted starts out false each time.
        /// </summary>
        private ReaderInfo m_ReaderInfo = null;
        /// <summary>
        /// Counts 0x26/0x54/0x56 results in a row. Successes other than the Reader-ID read and
        /// REPEAT_ALL reset it to 0, and so does a 0x24 result. Above 20, with the reader's button
        /// mode off, the control stops and asks to be removed.
        /// </summary>
        private int m_failWrongStateCounter = 0;

        /// <summary>
        /// Per-application settings. ExtendedInventoryOption is copied into m_ReaderInfo on load
        /// and copied back from there before saving on unload.
        /// </summary>
        private ScanDemoControl.Settings.ScanDemoSettings m_Settings = null;
        
        /// <summary>
        /// Tags found since the last timer tick, search start or clear. The UHF parsers add the tag
        /// count from each response, and FoundUID adds one per UID.
        /// </summary>
        private int m_TagPerformanceCounter = 0;

        /// <summary>
        /// Successful scan results and 0x24 results in the current interval. They are used only for
        /// the OK percentage that the tick adds when Platform.IsMSSComputer is true, and each tick
        /// resets both.
        /// </summary>
        private int m_ScanOkCounter = 0;
        private int m_ScanErrorCounter = 0;

        /// <summary>
        /// Start of the current measuring interval. The tick divides m_TagPerformanceCounter by the
        /// time elapsed since this instant.
        /// </summary>
        private DateTime m_TagPerformanceLastTime;
        /// <summary>
        /// Timer on the UI thread with a one-second interval. startSearchingForTAG starts it, and
        /// Pause, Stop and unload stop it.
        /// </summary>
        private DispatcherTimer m_TagPerformanceTimer;

        /// <summary>
        /// Kept so that ShowHelp reuses a help window that is still open and UserControl_Unloaded
        /// can close it.
        /// </summary>
        private ScanDemoControl.Help.WindowHelp m_helpWindow;
        /// <summary>
        /// Shown while the reader is detected. It is closed and set to null when the "start
        /// searching" marker is handled, or closed on unload if detection never got that far.
        /// </summary>
        private CustomControls.SecondaryWindows.DetectingReaderWindow m_detectingWindow;

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Set only at the very end of UserControl_Unloaded, after the reader is disposed and the
        /// settings are saved. It is volatile so other threads see the change.
        /// </summary>
        public volatile bool IsDisposed = false;

        /// <summary>
        /// Written to the trace in the constructor and into the CSV log header through
        /// StringVersion.
        /// </summary>
        public static String APPLICATION_VERSION = "1.4.35";
        /// <summary>
        /// Return as string the version of control
        /// </summary>
        public String StringVersion { get { return APPLICATION_VERSION; } }


        /// <summary>
        /// Raised when the control cannot go on: the port did not open, the reader kept returning
        /// wrong-state errors, SPC mode was declined, or the frequency is not supported.
        /// Subscribers receive this control as sender. After raising it the control only returns,
        /// so taking the control out is left to the subscriber.
        /// </summary>
        public delegate void ForceRemoveEventHandler(object sender);
        public event ForceRemoveEventHandler ForceRemove;

        /// <summary>
        /// Owner for the secondary windows. Each dialog assigns it only when it is not null, so the
        /// control also works without an owner window.
        /// </summary>
        public System.Windows.Window WindowOwner;
        /// <summary>
        /// Optional taskbar progress. It is set to Indeterminate while scanning and to Normal when
        /// idle, and every write checks for null and sits in an empty try/catch.
        /// </summary>
        public System.Windows.Shell.TaskbarItemInfo WindowTaskbarProgress;

        /// <summary>
        /// Reads the Start button's Tag through a synchronous Dispatcher.Invoke, so the
        /// command-result handler can query it too. A Tag of "Pause" means a continuous search is
        /// running, because the button then offers to pause it.
        /// </summary>
        private bool IsSearchContinuous
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    result = ((String)button_Start.Tag).CompareTo("Pause") == 0;
                }));
                return result;
            }
        }

        /// <summary>
        /// Same pattern for the Until-Success button: "Pause" means a single-tag search is running.
        /// </summary>
        private bool IsSearchUntilFound
        {
            get
            {
                bool result = false;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    result = ((String)button_SearchUntilSuccess.Tag).CompareTo("Pause") == 0;
                }));
                return result;
            }
        }

        #endregion

        #region CONSTRUCTOR/DESTRUCTOR

        public ScanUserControl()
        {
            InitializeComponent();

            // The Start button begins in the running state. When detection ends with the "start
            // searching" marker, the handler sees IsSearchContinuous and starts scanning without a
            // click.
            this.button_Start.Tag = "Pause";
            this.button_SearchUntilSuccess.Tag = "Start";

            // Placeholder until CheckReaderInformation stores the detected ID number in this Tag.
            this.labelReaderID.Tag = -10;
            // panelScroll_LayoutUpdated casts this Tag to int, so it needs an int before the first
            // layout pass.
            this.label_NumOfControls.Tag = 0;
            // All antenna controls stay hidden until CheckReaderInformation knows how many
            // antennas the reader has.
            this.label_Antennas.Visibility = Visibility.Hidden;
            this.checkBox_Ant1.Visibility = Visibility.Collapsed;
            this.checkBox_Ant2.Visibility = Visibility.Collapsed;
            this.checkBox_Ant3.Visibility = Visibility.Collapsed;
            this.checkBox_Ant4.Visibility = Visibility.Collapsed;
            this.checkBox_Ant5.Visibility = Visibility.Collapsed;
            this.checkBox_Ant6.Visibility = Visibility.Collapsed;
            this.checkBox_Ant7.Visibility = Visibility.Collapsed;
            this.checkBox_Ant8.Visibility = Visibility.Collapsed;
            this.button_SelectAll.Visibility = Visibility.Collapsed;
            this.button_UncheckAll.Visibility = Visibility.Collapsed;

            // The tick handler runs on the UI thread, so it can write label_TagsPerSec directly.
            m_TagPerformanceTimer = new DispatcherTimer();
            m_TagPerformanceTimer.Interval = TimeSpan.FromSeconds(1);
            m_TagPerformanceTimer.Tick += new EventHandler(m_TagPerformanceTimer_Tick);

            // The tracer is initialised first so all later steps can log. UserControl_Unloaded
            // disposes it as its last action.
            microsensys.DevTools.Tracer.Initialize(APP_NAME);
            microsensys.DevTools.Tracer.WriteLine("", "App version: " + this.StringVersion);
            microsensys.DevTools.Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
        }

        #endregion

        #region PRIVATE FUNCTIONS - INTERNAL EVENTS

        //Function called when the Control has been loaded
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once the control is loaded. It connects the reader first, which also creates
            // m_ReaderInfo for use further down, then restores the shared and per-application
            // settings and hooks the remaining handlers.
            microsensys.DevTools.Tracer.WriteLine("Loaded started");

            // Passing null selects the saved connection settings or the built-in defaults. If the
            // port fails to open, ForceRemove has already been raised by the time this returns,
            // and the rest of this method still runs.
            this.InitializeConnection(null);

            this.scrollViewerTELIDs.ScrollChanged += new ScrollChangedEventHandler(scrollViewerTELIDs_ScrollChanged);

            // demosoftSettings is kept only when Load returns true. Otherwise a fresh default
            // instance replaces whatever the out parameter holds.
            DEMOsoft_Settings demosoftSettings = new DEMOsoft_Settings();
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load<DEMOsoft_Settings>(GLOBAL_APP_NAME, out demosoftSettings))
                demosoftSettings = new DEMOsoft_Settings();

            #region DEMO GLOBAL SETTINGS

            // Each bit of the saved mask checks one box, from bit 0 for antenna 1 up to bit 7 for
            // antenna 8. For example, 0x05 checks Ant1 and Ant3. Boxes are only ever set to
            // checked here and never cleared.
            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x01) != 0)
                this.checkBox_Ant1.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x02) != 0)
                this.checkBox_Ant2.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x04) != 0)
                this.checkBox_Ant3.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x08) != 0)
                this.checkBox_Ant4.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x10) != 0)
                this.checkBox_Ant5.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x20) != 0)
                this.checkBox_Ant6.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x40) != 0)
                this.checkBox_Ant7.IsChecked = true;

            if ((demosoftSettings.IND0906_ANTENNA_MASK & 0x80) != 0)
                this.checkBox_Ant8.IsChecked = true;

            // The beep flag is loaded together with the antenna mask and saved with it in
            // UserControl_Unloaded.
            this.m_BeepEnabled = demosoftSettings.BeepEnabled;

            microsensys.DevTools.Tracer.WriteLine("Settings (Demo Global) loaded");

            #endregion

            //REGISTER TO CheckBoxes Checked/Unchecked Events - used to change Antenna selection
            this.checkBox_Ant1.Checked += checkBox_Antenna_Checked;
            // The handlers are hooked only after the saved mask has been applied, so restoring it
            // does not send antenna-selection commands before the reader is detected. From here
            // on, every check or uncheck calls PerformSelectAntenna.
            this.checkBox_Ant1.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant2.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant2.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant3.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant3.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant4.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant4.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant5.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant5.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant6.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant6.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant7.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant7.Unchecked += checkBox_Antenna_Checked;
            this.checkBox_Ant8.Checked += checkBox_Antenna_Checked;
            this.checkBox_Ant8.Unchecked += checkBox_Antenna_Checked;
            //REGISTER TO CheckBoxes Checked/Unchecked Events - used to change Antenna selection

            this.m_Settings = ScanDemoSettings.Load(this.APP_NAME);
            // m_ReaderInfo exists at this point even when the port failed, because
            // InitializeConnection creates it before it calls OpenPort.
            this.m_ReaderInfo.ExtendedUhfScanSelected = this.m_Settings.ExtendedInventoryOption;
            microsensys.DevTools.Tracer.WriteLine("Settings loaded");

            // Keeps label_NumOfControls in step with the number of tag controls after each layout
            // pass.
            this.panelScroll.LayoutUpdated += panelScroll_LayoutUpdated;

            try
            {
                // The taskbar shows activity from the start, matching the Start button's initial
                // "Pause" state.
                if (this.WindowTaskbarProgress != null)
                    WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate;
            }
            catch { }

            microsensys.DevTools.Tracer.WriteLine("Loaded");
        }

        /// <summary>
        /// Allows one help window at a time. A window that is still open is left as it is, and a
        /// new one is created only when none exists or the last one was closed. It opens modeless,
        /// owned by WindowOwner.
        /// </summary>
        public void ShowHelp()
        {
            if (this.m_helpWindow != null && !this.m_helpWindow.IsClosed)
                return;

            this.m_helpWindow = new ScanDemoControl.Help.WindowHelp();

            this.m_helpWindow.Owner = this.WindowOwner;
            this.m_helpWindow.Show();
        }

        //Function called when the Control has been unloaded
        private void UserControl_Unloaded(object sender, RoutedEventArgs e) 
        {        
            //IMPORTANT - CancelOperation cancel the current operation, stop the thread if is running
            this.m_RFIDReader.CancelOperation();
            // The teardown runs in a set order. The running operation is cancelled and the rate
            // timer stopped before the reader is disposed. The settings are saved afterwards. The
            // tracer is disposed last because every earlier step writes to it.
            m_TagPerformanceTimer.Stop();

            //IMPORTANT - Always call function Dispose if the InterfaceControl is not continued
            this.m_RFIDReader.Dispose();
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl class disposed");

            #region SAVE DEMOSOFT SETTINGS

            // Saving custom ConnectionSettings for Unload of UserControl
            this.m_RFIDReader.ConnectionSettings.Save();

            //If is loaded some Profile:
            if (this.m_RFIDReader.ConnectionSettings.ProfileName != "")
            {
                //Before of close you can save a copy of setting to the Profile used
                this.m_RFIDReader.ConnectionSettings.SaveAsProfile(this.m_RFIDReader.ConnectionSettings.ProfileName);
                microsensys.DevTools.Tracer.WriteLine("ReaderConnection Profile updated");
            }
            else
            {
                microsensys.DevTools.Tracer.WriteLine("No ReaderConnection Profile used");
            }

            // The mask is rebuilt from the boxes instead of reusing the loaded value. This way,
            // boxes the user toggled, and boxes CheckReaderInformation unchecked for missing
            // antennas, are saved as they are now. For example, Ant2 and Ant4 checked saves 0x0A.
            DEMOsoft_Settings demosoftSettings = new DEMOsoft_Settings();

            demosoftSettings.IND0906_ANTENNA_MASK = 0x00;
            if (this.checkBox_Ant1.IsChecked == true)  
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x01;          

            if (this.checkBox_Ant2.IsChecked == true)   
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x02; 

            if (this.checkBox_Ant3.IsChecked == true)   
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x04; 

            if (this.checkBox_Ant4.IsChecked == true)   
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x08; 

            if (this.checkBox_Ant5.IsChecked == true)    
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x10; 

            if (this.checkBox_Ant6.IsChecked == true)    
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x20; 

            if (this.checkBox_Ant7.IsChecked == true)    
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x40; 

            if (this.checkBox_Ant8.IsChecked == true)    
                demosoftSettings.IND0906_ANTENNA_MASK |= 0x80; 

            demosoftSettings.BeepEnabled = this.m_BeepEnabled;

            microsensys.DevTools.Serializer.XML.SaveSettings.Save<DEMOsoft_Settings>(this.GLOBAL_APP_NAME, demosoftSettings);
            microsensys.DevTools.Tracer.WriteLine("Settings (Demo Global) saved");

            #endregion

            // During the session the UHF inventory choice lives in m_ReaderInfo, where the
            // settings window changes it, so it is copied back before m_Settings is saved.
            this.m_Settings.ExtendedInventoryOption = this.m_ReaderInfo.ExtendedUhfScanSelected;
            this.m_Settings.Save(this.APP_NAME);
            microsensys.DevTools.Tracer.WriteLine("Settings saved");

            //Check if Help window is still open
            if (this.m_helpWindow != null && !this.m_helpWindow.IsClosed)
            {
                // The secondary windows are separate top-level windows, so they are closed
                // explicitly when this control goes away.
                microsensys.DevTools.Tracer.WriteLine("Help Window still open -> CLOSE");
                m_helpWindow.Close();
            }

            //Check if Reader detection window is still open
            if (this.m_detectingWindow != null && !this.m_detectingWindow.IsClosed)
            {
                microsensys.DevTools.Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
                m_detectingWindow.Close();
            }

            try
            {
                if (this.WindowTaskbarProgress != null)
                    WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Normal;
            }
            catch { }

            // Set only after every save above has finished, for code that checks whether this
            // control is done.
            this.IsDisposed = true;
            microsensys.DevTools.Tracer.WriteLine("Unloaded and \"disposed\"");
            microsensys.DevTools.Tracer.Dispose();
        }

        private void m_TagPerformanceTimer_Tick(object sender, EventArgs e)
        {
            // The rate uses the time that actually elapsed rather than a nominal second. For
            // example, 12 tags counted over 1.5 s shows "8.0 TAGs/sec".
            double performance = m_TagPerformanceCounter / ((DateTime.Now - m_TagPerformanceLastTime).TotalSeconds);
            String performanceText = String.Format("{0:0.0} TAGs/sec", performance);
            if (Platform.IsMSSComputer)
            {
                int total = this.m_ScanErrorCounter + this.m_ScanOkCounter;
                // Share of successes among successes plus 0x24 results. For example, 9 OK and 3
                // errors give 900 / 12 = 75, shown as "75 % OK". With no results at all it shows 0
                // instead of dividing by zero.
                double percent = total == 0 ? 0 : (this.m_ScanOkCounter * 100) / (double)total;
                performanceText += String.Format(" {0} % OK", Math.Round(percent));
            }
            // All counters restart with every tick, so each figure covers only the last interval.
            this.m_TagPerformanceCounter = 0;
            this.m_ScanErrorCounter = 0;
            this.m_ScanOkCounter = 0;
            this.m_TagPerformanceLastTime = DateTime.Now;
            this.label_TagsPerSec.Text = performanceText;
        }

        #endregion

        #region FUNCTIONS INITIALIZE / START / STOP COMMUNICATION

        /// <summary>
        /// Function to Open the port, detect the Reader and start communication thread of InterfaceControl
        /// </summary>
        private void InitializeConnection(string _profile)
        {
            //Check if the InterfaceControl object is null = Normally is null at First Time. But other times is not null
            if (this.m_RFIDReader != null) //Verify that is not null
            {
                microsensys.DevTools.Tracer.WriteLine("RFIDReader != null -> Dispose");
                // Disposing stops the previous instance's communication thread before a new
                // InterfaceControl replaces it below.
                this.m_RFIDReader.Dispose(); //If is different to null call the function Dispose to stop the thread.
            }

            // The connection settings come from the named profile if one is given, otherwise from
            // the saved settings, otherwise from HF/serial/P3000 defaults.
            ReaderConnectionSettings readerConnectionSettings;
            
            if (_profile != null)
            {
                readerConnectionSettings = ReaderConnectionSettings.LoadProfile(_profile);
            }
            else if (ReaderConnectionSettings.ExistReaderConnectionSettings())
            {
                readerConnectionSettings = ReaderConnectionSettings.Load();
            }
            else
            {
                readerConnectionSettings = new ReaderConnectionSettings();
                readerConnectionSettings.InterfaceType = ReaderConnectionSettings.InterfaceTypeEnum.HF;
                readerConnectionSettings.PortType = ReaderConnectionSettings.PortTypeEnum.Serial;
                readerConnectionSettings.ProtocolType = ReaderConnectionSettings.ProtocolTypeEnum.P3000;
            }

            // A fresh ReaderInfo per connection resets DetectionCompleted, so the
            // reader-information handler queues the detection commands again for the new reader.
            m_ReaderInfo = new ReaderInfo();

            microsensys.DevTools.Tracer.WriteLine("ReaderConnection Settings loaded");
            microsensys.DevTools.Tracer.WriteLine(String.Format("Values-- Frequency: {0}, ProtocolType: {1}, AutoOff: {2:X}, TagSystem: {3:X}",
                                                                             readerConnectionSettings.InterfaceType,
                                                                             readerConnectionSettings.ProtocolType,
                                                                             readerConnectionSettings.AutoOff,
                                                                             readerConnectionSettings.TagSystem));

            // The profile name is appended to the label's existing content with +=, so any text
            // already in the label is kept in front of it.
            if (readerConnectionSettings.ProfileName != "")
                this.label_ReaderText.Content += String.Format("[{0}]:", readerConnectionSettings.ProfileName);  

            //Assigns to InterfaceControl object with the readerConnectionSettings as parameter
            this.m_RFIDReader = new InterfaceControl(readerConnectionSettings);
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl initialized");

            // If the port does not open, the method stops before the detection window appears and
            // before any reader event is hooked, so this connection never sends commands.
            if (this.m_RFIDReader.OpenPort() == false)
            {
                microsensys.DevTools.Tracer.WriteLine("OpenPort failed. Unload control");
                MessageBox.Show(this.WindowOwner, "Port could not be opened.\nPlease check Reader ConnectionTool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);

                if (this.ForceRemove != null) //Send event forced remove the UserControl
                    this.ForceRemove(this);

                return;
            }

            // The detection window stays open until the "start searching" marker is handled.
            this.m_detectingWindow = new CustomControls.SecondaryWindows.DetectingReaderWindow();
            if (this.WindowOwner != null)
                this.m_detectingWindow.Owner = this.WindowOwner;
            this.m_detectingWindow.Show();

            //REGISTER EVENT for data return
            this.m_RFIDReader.CommandResultChanged += new InterfaceControl.CommandResultEventHandler(m_RFIDReader_CommandResultChanged);
            //REGISTER EVENT for information about the Reader
            this.m_RFIDReader.ReaderInformationChanged += new InterfaceControl.ReaderInformationEventHandler(m_RFIDReader_ReaderInformationChanged);

            //Starts the thread to communicate with the Reader
            this.m_RFIDReader.StartCommunicationThread(true); //On Unload the function Dispose is called to abort the thread

            // Both reader events were hooked before the thread started, so the first
            // reader-information report and the first command results already reach this control.
            microsensys.DevTools.Tracer.WriteLine("InterfaceControl Communication Thread started");
            microsensys.DevTools.Tracer.WriteLine(string.Format("AutoOff set: {0}", this.m_RFIDReader.SetAutoOffBeforeStart));

            // UHF readers start with the mask button disabled, and CheckReaderInformation enables
            // it later only if extended inventory is supported. HF readers can always choose a
            // tag-system mask.
            if (readerConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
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

        #endregion      

        #region EVENTS FROM INTERFACE CONTROL CLASS AND METHODS TO MANAGE DATA TO SHOW

        /// <summary>
        /// Events to receive information about the Reader. When the Reader-ID was read, the commands
        /// to detect the Reader configuration are sent
        /// </summary>
        private void m_RFIDReader_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            // Runs for each reader-state report. Only a Reader-ID read that arrives while
            // detection is still pending queues the detection sequence, so later ID reads do not
            // start it again.
            try
            {
                microsensys.DevTools.Tracer.WriteLine(e.readerState.ToString());
                //If is Reader State is ReadedReaderByCommand the Reader-ID was readed
                if (e.readerState == ReaderState.ReadedReaderByCommand && m_ReaderInfo.DetectionCompleted == false)
                {
                    // The ID details and the interface type are stored first, because the UHF
                    // check below reads the interface type from m_ReaderInfo.
                    this.m_ReaderInfo.SetReaderIdInfo(e, this.m_RFIDReader.ConnectionSettings.InterfaceType);

                    // Each query uses ErrorHandling(true, true) and no wait-time setting. Its
                    // reply comes back to m_RFIDReader_CommandResultChanged under the name given
                    // here, where the matching case stores the data in m_ReaderInfo.
                    List<Command> commands = new List<Command>();
                    commands.Add(new Command("get HW Information",
                                             this.m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetHardwareInformation, new byte[] { StdParams.GET_byte, 0x00 }),
                                             null,
                                             new CommandInfo.ErrorHandling(true, true)));
                    commands.Add(new Command("get Reader Mode",
                                             this.m_RFIDReader.get3000Command(0xE3, new byte[]{ 0x00, 0x00, 0x1E, 0x01}),
                                             null,
                                             new CommandInfo.ErrorHandling(true, true)));
                    // The button-mode query is added only for firmware configurations 0xF1 and
                    // 0xF3. For any other configuration, ConfigByte keeps whatever value
                    // ReaderInfo starts with.
                    switch (e.firmwareConfig)
                    {
                        case 0xF1:
                        case 0xF3:
                            commands.Add(new Command("get Button Mode",
                                                     this.m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x0C, 0x01 }),
                                                     null,
                                                     new CommandInfo.ErrorHandling(true, true)));
                            break;
                    }
                    commands.Add(new Command("get Antenna Info",
                                             this.m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, StdParams.GET),
                                             null,
                                             new CommandInfo.ErrorHandling(true, true)));
                    // UHF parameters are requested only from UHF readers. Their reply goes to
                    // SetUhfParameters, and it is skipped when the data is null.
                    if (this.m_ReaderInfo.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
                        commands.Add(new Command("get UHF parameters",
                                                 this.m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x01, 0x40, 0x10 }),
                                                 null,
                                                 new CommandInfo.ErrorHandling(true, true)));
                    // Name-only entries carry no bytes and act as markers after the queries.
                    // "reader Detected" runs CheckReaderInformation. "start searching" closes the
                    // detection window and starts the scan mode that the buttons show.
                    commands.Add(new Command("reader Detected"));
                    commands.Add(new Command("start searching"));
                    microsensys.DevTools.Tracer.WriteLine(String.Format("Reader ID: {0}", e.readerIDAsInteger));
                    microsensys.DevTools.Tracer.WriteLine("Reader detect commands added");
                    this.m_RFIDReader.StartSendingCommands(commands);
                }
            }
            catch (Exception exc)
            {
                // Exceptions are only traced, so a failed detection step leaves DetectionCompleted
                // false and nothing else changes.
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Handles the result of each command sent to the Reader
        /// </summary>
        private void m_RFIDReader_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            try
            {
                // Every reply from every queued list arrives here, and the operation name decides
                // what the data means. A name that differs by one character from these case labels
                // falls into the default branch and is treated as an HF tag.
                microsensys.DevTools.Tracer.WriteCMD_Result((byte)e.Result, e.OperationName);

                //is success
                if (e.Result == 0x00)
                {
                    // RESET COUNTER only if is first command is successful -> Reply to first command for the search until you press Pause
                    switch (e.OperationName)
                    {
                        // Reader-ID reads and the REPEAT_ALL marker succeed in every cycle even
                        // when no tag answers, so they must not clear the wrong-state counter. Any
                        // other successful reply does clear it.
                        case "reading Reader-ID":
                        case "REPEAT_ALL":
                            break;
                        default:
                            this.m_failWrongStateCounter = 0;
                            break;
                    }
                    // RESET COUNTER only if is first command is successful -> Reply to first command for the search until you press Pause

                    switch (e.OperationName)
                    {
                        case "get HW Information":
                            {
                                if (e.Data != null)
                                    m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                            }
                            break;
                        case "get Reader Mode":
                            {
                                // Only the first byte of the mode, button-mode and antenna replies
                                // is kept. Unlike the HW and UHF cases, these assume Data is
                                // present.
                                this.m_ReaderInfo.ModeByte = e.Data[0];
                            }
                            break;
                        case "get Button Mode":
                            {
                                this.m_ReaderInfo.ConfigByte = e.Data[0];
                            }
                            break;
                        case "get Antenna Info":
                            {
                                this.m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                            }
                            break;
                        case "get UHF parameters":
                            {
                                if (e.Data != null)
                                    m_ReaderInfo.SetUhfParameters(e.Data.ToArray());
                            }
                            break;
                        case "Stop Script":
                            {
                                //Simulate SCRIPT mode 0 = STANDARD
                                this.m_ReaderInfo.ModeByte = 0;
                            }
                            break;
                        // If CheckReaderInformation refuses, the return skips setting
                        // DetectionCompleted. On the SPC path, the "reader Detected" marker that
                        // PerformStopScript queued runs the check again later.
                        case "reader Detected":
                            {
                                microsensys.DevTools.Tracer.WriteLine("Reader Detect Procedure completed");
                                microsensys.DevTools.Tracer.WriteLine(m_ReaderInfo.ToString());
                                if (CheckReaderInformation() == false)
                                    return;
                                m_ReaderInfo.DetectionCompleted = true;
                            }
                            break;
                        //Option avaliable only for UHF Frequency 869.500
                        case "search for UHF transponder":
                            // Each parsed UHF response counts as one OK result for the percentage,
                            // however many tags it lists. The parsers add the tag count to the
                            // rate separately.
                            m_ScanOkCounter++;
                            FoundEPCs(e.Data.ToArray());
                            break;
                        //Option avaliable only for UHF Frequency 869.500
                        case "search for UHF transponder and Antenna":
                            m_ScanOkCounter++;
                            FoundEPCsAndAntenna(e.Data.ToArray());
                            break;
                        //Option avaliable only for UHF Frequency 869.500
                        case "search for UHF transponder, Antenna and PC":
                            m_ScanOkCounter++;
                            FoundEPCs_AntPC(e.Data.ToArray());
                            break;
                        //Option avaliable only for UHF Frequency 869.500
                        case "search for UHF transponder, Antenna, PC and RSSI":
                            m_ScanOkCounter++;
                            FoundEPCs_AntRssiPc(e.Data.ToArray());
                            break;
                        //Option avaliable only for UHF Frequency 869.500
                        case "Ext. search for Ant, RSSI, PC+EPC":
                        case "Ext. search for Ant, RSSI, PC+EPC+TID":
                        case "Ext. search for Ant, RSSI, TID":
                            m_ScanOkCounter++;
                            FoundEPCs_ExtInventory(e.Data.ToArray());
                            break;
                        // Antenna-selection steps carry no tag data. Returning here also skips the
                        // Until-Success check below.
                        case "select IND 0906 Antenna":
                        case "select IND 0906 Antenna completed":
                            return;
                        case "start searching":
                            {
                                // Closing the window and reading the button Tags happen on the UI
                                // thread. Until-Success is checked first, so if both buttons
                                // showed "Pause" the single-tag search would win. If neither does,
                                // nothing is restarted and the reader stays idle.
                                this.Dispatcher.Invoke(() =>
                                {
                                    if (this.m_detectingWindow != null)
                                    {
                                        this.m_detectingWindow.Close();
                                        this.m_detectingWindow = null;
                                    }

                                    //Restart the searching procedure
                                    if (this.IsSearchUntilFound)
                                    {
                                        startSearchForTAGUntilFound();
                                        microsensys.DevTools.Tracer.WriteLine("Search Unitl Success restarted after Antenna selected");
                                    }
                                    else if (this.IsSearchContinuous)
                                    {
                                        startSearchingForTAG();
                                        microsensys.DevTools.Tracer.WriteLine("Search restarted after Antenna selected");
                                    }
                                });
                                return;
                            }
                        //End of the command list, the searching commands are repeated
                        case "REPEAT_ALL":
                            // The marker ends one pass of the list. Returning keeps it from being
                            // taken as a tag or from ending an Until-Success run.
                            return;
                        //Default because there is different names in the commands
                        default:
                            // Every other name comes from the HF searches in startSearchingForTAG,
                            // and FoundUID turns the name into the tag-type text. Reader-ID
                            // replies also reach this branch and are skipped.
                            if (e.OperationName.CompareTo("reading Reader-ID") != 0) // Is an Transponder
                            {
                                m_ScanOkCounter++;
                                FoundUID(e.OperationName, e.Data.ToArray());
                            }
                            break;
                    }

                    // The first successful reply that is not the per-cycle Reader-ID read ends an
                    // Until-Success run. The flag is cleared, m_stoppedByUser is set so the error
                    // caused by the cancellation is ignored, and only the Until-Success button and
                    // the progress display are reset.
                    if (e.OperationName.CompareTo("reading Reader-ID") != 0 && //Is an Transponder
                        m_searchingUntilSuccess == true) //Search until success
                    {
                        m_searchingUntilSuccess = false;
                        m_stoppedByUser = true;
                        m_RFIDReader.CancelOperation();
                        ResetUI_TagFound();
                        microsensys.DevTools.Tracer.WriteLine("Search Until Success -> Completed");
                    }

                }
                else
                {
                    //Maybe return wrong comunication error.. but we stooped scripting by user
                    if (m_stoppedByUser == true)
                    {
                        // The flag is used up by the first error after a stop, so later errors go
                        // through the normal handling below.
                        m_stoppedByUser = false;
                        microsensys.DevTools.Tracer.WriteLine("Stopped by user");
                        return;
                    }

                    // Codes not listed below fall through to default and change nothing.
                    switch (e.Result)
                    {
                        //Show if the IDD/IND sensor don't found any tag with the specified command
                        case 0x25:
                        case 0x55:
                            break;
                        //Show if Reader is not in correct state. If it is returning a lot of errors of 0x26/0x54/0x56 then show error to user about the problem
                        case 0x26:
                        case 0x54:
                        case 0x56:
                            // Counted per wrong-state reply. On the 21st in a row with no
                            // qualifying success in between, and only while the reader's button
                            // mode is off, scanning is cancelled and the host is asked to remove
                            // the control. With button mode on, the counter grows without effect.
                            m_failWrongStateCounter++;
                            if (m_ReaderInfo.IsButtonModeEnabled == false && //Verify if enable switch is OFF to show message
                                m_failWrongStateCounter > 20)
                            {
                                microsensys.DevTools.Tracer.WriteLine("Reader is only returning 0x26/0x54/0x56 errors. Unload control");
                                this.m_RFIDReader.CancelOperation();
                                //Show message to the user and unload the control after van error
                                this.Dispatcher.Invoke(() =>
                                {
                                    MessageBox.Show(this.WindowOwner, "microsensys RFID interface detected. Due to permanent scanning errors it seems, that there are configuration issues.\nPlease check iID® CONNECTIONtool and try again!", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                                    if (this.ForceRemove != null) //Send event forced remove the UserControl
                                        this.ForceRemove(this);
                                });
                            }
                            break;
                        //Success reply but then the IDD/IND sensor don't found any tag with the specified command, but the reader don't return this error
                        case 0x24:
                            {
                                // 0x24 ends the wrong-state streak and is the only result counted
                                // as a scan error in the OK percentage.
                                m_failWrongStateCounter = 0;
                                m_ScanErrorCounter++;
                                break;
                            }
                        //Error when the IDD/IND perform 3 scans without detecting anything -> Have to restart scripting again
                        case 0xFF:
                            {
                                // 0xFF only arms the restart, and the search is restarted when a
                                // 0xFE follows. For example, 0xFF then 0xFE restarts once, while a
                                // 0xFE on its own is ignored.
                                m_repeatedErrors = true;
                                break;
                            }
                        //Error indicating only invalid state -> Restart Scripting
                        case 0xFE:
                            {
                                if (m_repeatedErrors == true)
                                {
                                    // startSearchingForTAG leaves m_searchingUntilSuccess as it
                                    // was, so an Until-Success run is still one after this
                                    // restart.
                                    startSearchingForTAG();
                                    m_repeatedErrors = false;
                                    return;
                                }
                                break;
                            }
                        default:
                            break;
                    }
                } //End success result
            }
            catch (Exception exc)
            {
                // Exceptions while handling a reply are traced and not passed back to
                // InterfaceControl.
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Shows a found HF transponder: marks the existing control or adds a new one
        /// </summary>
        private void FoundUID(string _operationName, byte[] _uid)
        {
            // Null data is ignored: nothing is counted, no beep plays and no control is added.
            if (_uid == null)
                return;

            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundUID. {0} -- {1}", _operationName, HEXString.FromByteArray(_uid, " ")));
            // Counted before the lookup, so repeated reads of a tag that is already shown also
            // raise the rate.
            m_TagPerformanceCounter++;

            // An empty UID is shown as "<empty code>", the same text that
            // findCustomControl(byte[]) builds, so all empty replies share one control.
            String uidStr;
            if (_uid.Length == 0)
                uidStr = "<empty code>";
            else
                uidStr = HEXString.FromByteArray(_uid, " ");

            // The lookup uses the displayed text. A match is marked found again and scrolled into
            // view instead of being added twice.
            m_lastFoundControl = findCustomControl(uidStr);
            if (m_lastFoundControl != null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    m_lastFoundControl.setFound();
                    m_lastFoundControl.BringIntoView();
                }));
            }
            else
            {
                // The tag type comes from the operation name of the search command. A name that is
                // not listed leaves the type empty.
                String tagType = "";
                switch (_operationName)
                {
                    case "search for ISO15693 transponder":
                        tagType = "ISO 15693";
                        break;
                    case "search for inside contactless pico-TAG transponder":
                        tagType = "inside PicoTag™";
                        break;
                    case "search for iID-L transponder":
                        tagType = "iID®-L";
                        break;
                    case "search for iID-G transponder":
                        tagType = "iID®-G";
                        break;
                    case "search for ICODE transponder":
                        tagType = "I-Code™ UID";
                        break;
                    case "search for iID-D transponder":
                        tagType = "iID®-D";
                        break;
                    case "search for 64Bit RO transponder":
                        tagType = "iID®-N";
                        break;
                    case "search for LEGIC transponder":
                        tagType = "LEGIC® Prime UID";
                        break;
                    case "search for ISO14443-A transponder":
                        tagType = "ISO 14443-A";
                        break;
                    case "search for ISO14443-B transponder":
                        tagType = "ISO 14443-B";
                        break;
                }

                ScanControl userControl = null;
                // The control is created on the UI thread. Because Invoke is synchronous,
                // userControl is already set when it is stored in m_lastFoundControl below.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    userControl = new ScanControl(m_RFIDReader.ConnectionSettings.InterfaceType, uidStr, false);
                    userControl.setFound();
                    userControl.TagType = tagType;
                    panelScroll.Children.Add(userControl);
                    userControl.BringIntoView();
                }));
                m_lastFoundControl = userControl;
                microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
            }

            // Beeps once per UID, for known and new tags alike.
            BeepAndAnimation();
        }

        /// <summary>
        /// Shows the found UHF transponders (EPC only)
        /// </summary>
        private void FoundEPCs(byte[] _epcs)
        {
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundEPCs. {0}", HEXString.FromByteArray(_epcs, " ")));

            // Layout: a tag count, then for each tag a length byte followed by that many EPC
            // bytes. index starts on the first length byte, the inner loop increments before it
            // reads, and the final index++ steps onto the next length byte. For example, {02, 02,
            // AA, BB, 01, CC} gives two tags: "AA BB" from positions 2–3, then length 1 at
            // position 4 and "CC" at position 5.
            List<byte> epc = new List<byte>();
            int index = 1;
            byte epcLength = 0;
            byte numOfEpcs = _epcs[0];

            // One beep per response. The rate grows by the reported count even when those tags
            // were already shown.
            if (numOfEpcs > 0)
                BeepAndAnimation();
            m_TagPerformanceCounter += numOfEpcs;

            for (int loop = 0; loop < numOfEpcs; loop++)
            {
                epc.Clear();
                epcLength = _epcs[index];
                for (int loopByte = 0; loopByte < epcLength; loopByte++)
                {
                    index++;
                    epc.Add(_epcs[index]);
                }
                microsensys.DevTools.Tracer.WriteLine(String.Format("EPC [{0}]: {1}", loop, HEXString.FromByteArray(epc.ToArray(), " ")));

                String idStr;
                if (epc.Count == 0)
                    idStr = "<empty code>";
                else
                    idStr = HEXString.FromByteArray(epc.ToArray(), " ");

                // Looked up through the byte overload, which builds the same text as idStr.
                m_lastFoundControl = findCustomControl(epc.ToArray());
                if (m_lastFoundControl != null)
                {
                    m_lastFoundControl.setFound();
                }
                else
                {
                    ScanControl userControl = null;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        userControl = new ScanControl(m_RFIDReader.ConnectionSettings.InterfaceType, idStr, false);
                        userControl.TagType = "ISO 18000-6";
                        userControl.setFound();
                        panelScroll.Children.Add(userControl);
                        // Scrolls to the end and then brings the new control into view, so the
                        // newest tag is visible at the bottom.
                        scrollViewerTELIDs.ScrollToBottom();
                        userControl.BringIntoView();
                    }));
                    m_lastFoundControl = userControl;
                    microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
                }
                index++;
            }
        }

        /// <summary>
        /// Shows the found UHF transponders with the Antenna where they were found
        /// </summary>
        private void FoundEPCsAndAntenna(byte[] _epcs_Ant)
        {
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundEPCsAndAntenna. {0}", HEXString.FromByteArray(_epcs_Ant, " ")));

            // Works on a copy and consumes it from the front. After the total tag count, groups of
            // antenna number, tag count in that group, and per tag a length byte plus EPC bytes
            // repeat until no bytes remain. For example, {01, 02, 01, 02, AA, BB} is one tag in
            // total: antenna 2 with one tag of length 2, "AA BB".
            List<byte> data = new List<byte>();
            data.AddRange(_epcs_Ant);
            List<byte> epc = new List<byte>();
            byte epcLength = 0;
            byte numOfEpcs = 0;
            byte currentAntenna = 0;

            if (data[0] > 0)
                BeepAndAnimation();
            // The rate uses the leading total, not the per-group counts.
            m_TagPerformanceCounter += data[0];
            data.RemoveAt(0);

            while (data.Count > 0)
            {
                currentAntenna = data[0];
                data.RemoveAt(0);
                numOfEpcs = data[0];
                data.RemoveAt(0);
                for (int loop = 0; loop < numOfEpcs; loop++)
                {
                    epc.Clear();
                    epcLength = data[0];
                    data.RemoveAt(0);
                    epc.AddRange(data.GetRange(0, epcLength));
                    data.RemoveRange(0, epcLength);
                    microsensys.DevTools.Tracer.WriteLine(String.Format("EPC [{0}]: {1}", loop, HEXString.FromByteArray(epc.ToArray(), " ")));

                    String idStr;
                    if (epc.Count == 0)
                        idStr = "<empty code>";
                    else
                        idStr = HEXString.FromByteArray(epc.ToArray(), " ");

                    m_lastFoundControl = findCustomControl(idStr);
                    if (m_lastFoundControl != null)
                    {
                        // With several antennas, the control records the antenna the tag was seen
                        // on through setAntenna. On a single-antenna reader the control is only
                        // marked found.
                        if (m_ReaderInfo.HasMultipleAntenna)
                            m_lastFoundControl.setAntenna(currentAntenna);
                        else
                            m_lastFoundControl.setFound();
                    }
                    else
                    {
                        ScanControl userControl = null;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            userControl = new ScanControl(m_RFIDReader.ConnectionSettings.InterfaceType, idStr, false);
                            userControl.TagType = "ISO 18000-6";
                            if (m_ReaderInfo.HasMultipleAntenna)
                                userControl.setAntenna(currentAntenna);
                            else
                                userControl.setFound();
                            panelScroll.Children.Add(userControl);
                            scrollViewerTELIDs.ScrollToBottom();
                            userControl.BringIntoView();
                        }));
                        m_lastFoundControl = userControl;
                        microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the found UHF transponders with Antenna and PC
        /// </summary>
        private void FoundEPCs_AntPC(byte[] _epcs_Ant_PC)
        {
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundEPCs_AntPC. {0}", HEXString.FromByteArray(_epcs_Ant_PC, " ")));

            // Same group layout as FoundEPCsAndAntenna, but each entry holds PC plus UII bytes.
            // UHF_TagUII decodes them into the text used both for display and for the lookup.
            List<byte> data = new List<byte>();
            data.AddRange(_epcs_Ant_PC);
            List<byte> pcUii = new List<byte>();
            byte pcUiiLength = 0;
            byte numOfTags = 0;
            byte currentAntenna = 0;

            if (data[0] > 0)
                BeepAndAnimation();
            m_TagPerformanceCounter += data[0];
            data.RemoveAt(0);

            while (data.Count > 0)
            {
                currentAntenna = data[0];
                data.RemoveAt(0);
                numOfTags = data[0];
                data.RemoveAt(0);
                for (int loop = 0; loop < numOfTags; loop++)
                {
                    pcUii.Clear();
                    pcUiiLength = data[0];
                    data.RemoveAt(0);
                    pcUii.AddRange(data.GetRange(0, pcUiiLength));
                    data.RemoveRange(0, pcUiiLength);
                    microsensys.DevTools.Tracer.WriteLine(String.Format("PC+UII [{0}]: {1}", loop, HEXString.FromByteArray(pcUii.ToArray(), " ")));

                    // The decoded text, not raw hex, is the lookup key. A tag read by this scan
                    // therefore matches only controls whose TagID uses the same text
                    // representation.
                    UHF_TagUII tagUII = new UHF_TagUII(pcUii.ToArray());
                    String idTag;
                    if (tagUII != null)
                        idTag = tagUII.GetDefaultTextRepresentation();
                    else
                        idTag = "";

                    m_lastFoundControl = findCustomControl(idTag);
                    if (m_lastFoundControl != null)
                    {
                        if (m_ReaderInfo.HasMultipleAntenna)
                            m_lastFoundControl.setAntenna(currentAntenna);
                        else
                            m_lastFoundControl.setFound();
                    }
                    else
                    {
                        ScanControl userControl = null;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // The third argument marks the entry as a UID when the UII decodes as
                            // one.
                            userControl = new ScanControl(m_RFIDReader.ConnectionSettings.InterfaceType, idTag, tagUII.IsUID);
                            userControl.TagType = "ISO 18000-6";
                            // A UII recognised by IsMssUID with a product version other than a
                            // blank gets the extended type label instead of the plain one.
                            if (tagUII.IsMssUID && tagUII.Get_UHF_TagUID_MSS().ProductVersion != ' ')
                                userControl.TagType = "ISO 18000-6 / TELID®";
                            if (m_ReaderInfo.HasMultipleAntenna)
                                userControl.setAntenna(currentAntenna);
                            else
                                userControl.setFound();
                            panelScroll.Children.Add(userControl);
                            scrollViewerTELIDs.ScrollToBottom();
                            userControl.BringIntoView();
                        }));
                        m_lastFoundControl = userControl;
                        microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the found UHF transponders with Antenna, RSSI and PC
        /// </summary>
        private void FoundEPCs_AntRssiPc(byte[] _epcs_Ant_Rssi_Pc)
        {
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundEPCs_AntRssiPc. {0}", HEXString.FromByteArray(_epcs_Ant_Rssi_Pc, " ")));

            // Same group layout as FoundEPCs_AntPC, but each tag entry also carries RSSI bytes in
            // front of its PC+UII, and the length byte counts them too.
            List<byte> data = new List<byte>();
            data.AddRange(_epcs_Ant_Rssi_Pc);
            List<byte> pcUii = new List<byte>();
            byte pcUiiLength = 0;
            byte numOfTags = 0;
            byte currentAntenna = 0;
            double rssiValue = double.MinValue;

            if (data[0] > 0)
                BeepAndAnimation();
            m_TagPerformanceCounter += data[0];
            data.RemoveAt(0);

            while (data.Count > 0)
            {
                currentAntenna = data[0];
                data.RemoveAt(0);
                numOfTags = data[0];
                data.RemoveAt(0);
                for (int loop = 0; loop < numOfTags; loop++)
                {
                    // Reset for each tag, so a tag without usable RSSI shows double.MinValue
                    // instead of the previous tag's value.
                    rssiValue = double.MinValue;
                    byte[] rssiBytes;
                    pcUii.Clear();
                    pcUiiLength = data[0];
                    data.RemoveAt(0);
                    // The parity of the length byte tells which RSSI format comes first. An even
                    // length such as 16 means 2 RSSI bytes, then 14 PC+UII bytes. An odd length
                    // such as 17 means a 3-byte RSSI block, then 14 PC+UII bytes.
                    if (pcUiiLength % 2 == 0)
                    {
                        rssiBytes = data.GetRange(0, 2).ToArray();
                        data.RemoveRange(0, 2);
                        pcUiiLength -= 2;
                        try
                        {
                            // This format also writes the RSSI maximum and minimum straight into
                            // m_ReaderInfo, and setRssiValue below uses them as the scale.
                            UhfRssiHelperClass.CalculateRssiValues(rssiBytes, out rssiValue, out m_ReaderInfo.UhfRssiMax, out m_ReaderInfo.UhfRssiMin);
                        }
                        catch (Exception exc)
                        {
                            microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                            microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
                        }
                    }
                    else
                    {
                        pcUiiLength -= 3;
                        // In the 3-byte block, a value is read only when the first byte is 0;
                        // otherwise rssiValue stays at double.MinValue. All 3 bytes are dropped
                        // either way.
                        if (data[0] == 0)
                        {
                            rssiBytes = data.GetRange(1, 2).ToArray();
                            try
                            {
                                UhfRssiHelperClass.CalculateRssiValuesInt(rssiBytes, out rssiValue);
                            }
                            catch (Exception exc)
                            {
                                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
                            }
                        }
                        data.RemoveRange(0, 3);
                    }

                    // A truncated entry stops reading the remaining tags of this group instead of
                    // letting GetRange throw.
                    if (data.Count < pcUiiLength)
                        break;

                    pcUii.AddRange(data.GetRange(0, pcUiiLength));
                    data.RemoveRange(0, pcUiiLength);
                    microsensys.DevTools.Tracer.WriteLine(String.Format("PC+UII [{0}]: {1}", loop, HEXString.FromByteArray(pcUii.ToArray(), " ")));

                    UHF_TagUII tagUII = new UHF_TagUII(pcUii.ToArray());
                    String idTag;
                    if (tagUII != null)
                        idTag = tagUII.GetDefaultTextRepresentation();
                    else
                        idTag = "";

                    m_lastFoundControl = findCustomControl(idTag);
                    if (m_lastFoundControl != null)
                    {
                        if (m_ReaderInfo.HasMultipleAntenna)
                            m_lastFoundControl.setAntenna(currentAntenna);
                        else
                            m_lastFoundControl.setFound();
                        // Existing controls get the new RSSI together with the current min/max and
                        // antenna, so the display follows the latest read.
                        m_lastFoundControl.setRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);
                    }
                    else
                    {
                        ScanControl userControl = null;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            userControl = new ScanControl(m_RFIDReader.ConnectionSettings.InterfaceType, idTag, tagUII.IsUID);
                            userControl.TagType = "ISO 18000-6";
                            if (tagUII.IsMssUID && tagUII.Get_UHF_TagUID_MSS().ProductVersion != ' ')
                                userControl.TagType = "ISO 18000-6 / TELID®";
                            if (m_ReaderInfo.HasMultipleAntenna)
                                userControl.setAntenna(currentAntenna);
                            else
                                userControl.setFound();
                            userControl.setRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);
                            panelScroll.Children.Add(userControl);
                            scrollViewerTELIDs.ScrollToBottom();
                            userControl.BringIntoView();
                        }));
                        m_lastFoundControl = userControl;
                        microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
                    }
                }
            }
        }

        /// <summary>
        /// Shows the UHF transponders found with the extended inventory (Antenna, RSSI, PC+EPC and/or TID)
        /// </summary>
        private void FoundEPCs_ExtInventory(byte[] _extInventoryBytes)
        {
            // An empty reply is traced and ignored. Otherwise the first byte is the total tag
            // count, used for the beep and the rate.
            if (_extInventoryBytes.Length == 0)
            {
                microsensys.DevTools.Tracer.WriteLine("FoundEPCs_ExtInventory. ");
                return;
            }
            microsensys.DevTools.Tracer.WriteLine(String.Format("FoundEPCs_ExtInventory. {0}", HEXString.FromByteArray(_extInventoryBytes, " ")));

            if (_extInventoryBytes[0] > 0)
                BeepAndAnimation();
            m_TagPerformanceCounter += _extInventoryBytes[0];

            // After the count, groups of antenna number and tag count repeat. Each tag has a
            // 3-byte RSSI block, an EPC length, a TID length, then the PC+EPC bytes and the TID
            // bytes. For example, the tag entry {00, r1, r2, 04, 00, e1, e2, e3, e4} gives RSSI
            // from r1 r2, a 4-byte PC+EPC and no TID.
            List<byte> data = new List<byte>();
            data.AddRange(_extInventoryBytes);
            List<byte> buffer = new List<byte>();
            byte epcLength = 0;
            byte tidLength = 0;
            byte numOfTags = 0;
            byte currentAntenna = 0;
            double rssiValue = double.MinValue;
            data.RemoveAt(0);

            while (data.Count > 0)
            {
                currentAntenna = data[0];
                data.RemoveAt(0);
                numOfTags = data[0];
                data.RemoveAt(0);
                for (int loop = 0; loop < numOfTags; loop++)
                {
                    rssiValue = double.MinValue;
                    UHF_TagUII tagUII = null;
                    String epcUidStr = null;
                    String tidStr = null;

                    // Only an RSSI block that starts with 0 yields a value. Any other first byte
                    // keeps double.MinValue, and the block's 3 bytes are removed in both cases.
                    if (data[0] == 0)
                    {
                        byte[] rssiBytes = data.GetRange(1, 2).ToArray();
                        try
                        {
                            UhfRssiHelperClass.CalculateRssiValuesInt(rssiBytes, out rssiValue);
                        }
                        catch (Exception exc)
                        {
                            microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                            microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
                        }
                    }
                    data.RemoveRange(0, 3);
                    epcLength = data[0];
                    data.RemoveAt(0);
                    tidLength = data[0];
                    data.RemoveAt(0);

                    // A zero EPC length leaves tagUII and epcUidStr null, as in the TID-only scan,
                    // and the tag is then matched and shown by its TID alone.
                    if (epcLength > 0)
                    {
                        buffer.Clear();
                        if (data.Count < epcLength)
                            break;
                        buffer.AddRange(data.GetRange(0, epcLength).ToArray());
                        data.RemoveRange(0, epcLength);
                        microsensys.DevTools.Tracer.WriteLine(String.Format("PC+UII [{0}]: {1}", loop, HEXString.FromByteArray(buffer.ToArray(), " ")));
                        tagUII = new UHF_TagUII(buffer.ToArray());
                        if (tagUII != null)
                            epcUidStr = tagUII.GetDefaultTextRepresentation();
                    }

                    if (tidLength > 0)
                    {
                        buffer.Clear();
                        if (data.Count < tidLength)
                            break;
                        buffer.AddRange(data.GetRange(0, tidLength).ToArray());
                        data.RemoveRange(0, tidLength);
                        tidStr = HEXString.FromByteArray(buffer.ToArray(), " ");
                    }

                    // The TID is compared first. The EPC/UID text is used only when no control has
                    // a matching TID.
                    m_lastFoundControl = findCustomControlUhf(tidStr, epcUidStr);
                    if (m_lastFoundControl != null)
                    {
                        if (m_ReaderInfo.HasMultipleAntenna)
                            m_lastFoundControl.setAntenna(currentAntenna);
                        else
                            m_lastFoundControl.setFound();
                        m_lastFoundControl.setRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);
                        // Lets a control that was found through one identifier take on the other.
                        // For example, a tag first shown by EPC gains its TID when a later scan
                        // reports both.
                        m_lastFoundControl.UpdateEpcUidTid(tidStr, epcUidStr);
                    }
                    else
                    {
                        ScanControl userControl = null;
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            // Without a decoded EPC, the control is built from the TID only and is
                            // never marked as a UID.
                            if (tagUII != null)
                            {
                                userControl = new ScanControl(epcUidStr, tidStr, tagUII.IsUID);
                                userControl.TagType = "ISO 18000-6";
                                if (tagUII.IsMssUID && tagUII.Get_UHF_TagUID_MSS().ProductVersion != ' ')
                                    userControl.TagType = "ISO 18000-6 / TELID®";
                            }
                            else
                            {
                                userControl = new ScanControl(null, tidStr, false);
                                userControl.TagType = "ISO 18000-6";
                            }
                            if (m_ReaderInfo.HasMultipleAntenna)
                                userControl.setAntenna(currentAntenna);
                            else
                                userControl.setFound();
                            userControl.setRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);
                            panelScroll.Children.Add(userControl);
                            scrollViewerTELIDs.ScrollToBottom();
                            userControl.BringIntoView();
                        }));
                        m_lastFoundControl = userControl;
                        microsensys.DevTools.Tracer.WriteLine("New control for the Transponder added");
                    }
                }
            }
        }

        #endregion

        #region PRIVATE FUNCTIONS - BUTTONS EVENTS

        /// <summary>
        /// Function called when is clicked the button for start scripting
        /// </summary>
        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            // The button toggles between pausing a continuous search and starting one. Its Tag
            // string is the state that IsSearchContinuous reads, so Tag and Content are always
            // changed together.
            try
            {
                if (IsSearchContinuous)//If is enable continuous search the label is started
                {
                    microsensys.DevTools.Tracer.WriteLine("Pause pressed");
                    // Set before cancelling, so the command-result handler ignores the error
                    // result that the cancellation produces.
                    this.m_stoppedByUser = true;
                    this.m_RFIDReader.CancelOperation();
                    (sender as Button).Tag = "Start";
                    (sender as Button).Content = this.FindResource("Play");
                    this.progressBar1.IsIndeterminate = false;
                    try
                    {
                        if (this.WindowTaskbarProgress != null)
                            WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Normal;
                    }
                    catch { }

                    // Stopping the timer freezes the last rate shown.
                    m_TagPerformanceTimer.Stop();
                }
                else //If is enable searching until  select the label Pause for stop the searching
                {
                    microsensys.DevTools.Tracer.WriteLine("Play pressed");
                    //If press play, .. and if is on, stop find one...
                    if (IsSearchUntilFound == true)
                    {
                        // Starting a continuous search takes over from an Until-Success search
                        // that is running, and that button goes back to its start state.
                        this.button_SearchUntilSuccess.Tag = "Start";
                        this.button_SearchUntilSuccess.Content = this.FindResource("PlayOnce");
                        microsensys.DevTools.Tracer.WriteLine("Reset button \"SearchUntilSuccess\"");
                    }
                    // Both flags are cleared before the new list starts: the first tag no longer
                    // ends the search, and a stale stop flag cannot swallow the first real error.
                    this.m_stoppedByUser = false;
                    this.m_searchingUntilSuccess = false;
                    (sender as Button).Tag = "Pause";
                    (sender as Button).Content = this.FindResource("Pause");
                    this.progressBar1.IsIndeterminate = true;
                    try
                    {
                        if (this.WindowTaskbarProgress != null)
                            WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate;
                    }
                    catch { }
                    // Builds a fresh command list from the current settings, so mask, inventory
                    // and antenna changes take effect from here.
                    this.startSearchingForTAG();
                }
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Function called to clear the values in the control
        /// </summary>
        private void button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes every tag control. The count label follows on the next layout pass
                // through panelScroll_LayoutUpdated.
                this.panelScroll.Children.Clear();

                // The counters and the interval start are reset together, so the next tick's rate
                // does not include tags counted before the clear.
                this.m_TagPerformanceCounter = 0;
                this.m_ScanErrorCounter = 0;
                this.m_ScanOkCounter = 0;
                this.m_TagPerformanceLastTime = DateTime.Now;

                microsensys.DevTools.Tracer.WriteLine("All controls deleted");
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Function called to open a Window for change the mask (13.56 MHz) or the extended inventory option (UHF)
        /// </summary>
        private void button_SettingsMask_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                microsensys.DevTools.Tracer.WriteLine("Settings [Mask] button pressed");
                //Pause Searching, but only if is scripting..
                AutomationPeer searchUntilSuccessPeer = new ButtonAutomationPeer(button_SearchUntilSuccess);
                // Running searches are paused by invoking the buttons through UI Automation. The
                // same Click handlers run as for a mouse click, so the Tag states and the stop
                // flags stay consistent.
                IInvokeProvider invokeSearchUntilSuccess = searchUntilSuccessPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                // An Until-Success run is stopped here and is not resumed after the dialog.
                if (IsSearchUntilFound)
                {
                    invokeSearchUntilSuccess.Invoke();
                    microsensys.DevTools.Tracer.WriteLine("Procedure paused from Settings button");
                }
                AutomationPeer startPeer = new ButtonAutomationPeer(button_Start);
                IInvokeProvider invokeStart = startPeer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                bool scriptingAfterShow = false;
                // A continuous search is paused and remembered in scriptingAfterShow, so it can be
                // resumed once the dialog closes.
                if (IsSearchContinuous)
                {
                    invokeStart.Invoke();
                    scriptingAfterShow = true;
                    microsensys.DevTools.Tracer.WriteLine("Procedure paused from Settings button");
                }

                // Only UHF and HF open a window. Any other interface type just pauses and resumes.
                switch (this.m_RFIDReader.ConnectionSettings.InterfaceType)
                {
                    //Open Selection for UHF
                    case ReaderConnectionSettings.InterfaceTypeEnum.UHF:
                    {
                        // UHF: the extended-inventory choice changes only when the dialog returns
                        // true. startSearchingForTAG picks the scan command from m_ReaderInfo the
                        // next time it builds its list.
                        SelectExtendedUhfInventoryWindow select = new SelectExtendedUhfInventoryWindow(this.m_ReaderInfo.ExtendedUhfScanSelected);
                        if (this.WindowOwner != null)
                            select.Owner = this.WindowOwner;
                        select.ShowDialog();
                        if (select.DialogResult.Value == true) //If press Apply
                        {
                            this.m_ReaderInfo.ExtendedUhfScanSelected = select.SelectedExtendedScan;
                        }
                        microsensys.DevTools.Tracer.WriteLine("Selected Extended UHF Scan: " + this.m_ReaderInfo.ExtendedUhfScanSelected);
                    }
                    break;
                    //Open Selection for HF
                    case ReaderConnectionSettings.InterfaceTypeEnum.HF:
                    {
                        // HF: the selected tag-system mask goes into ConnectionSettings.TagSystem.
                        // startSearchingForTAG tests it bit by bit to decide which searches to
                        // queue.
                        MaskWindow popup = new MaskWindow(this.m_RFIDReader.ConnectionSettings.InterfaceType, this.m_RFIDReader.ConnectionSettings.TagSystem);
                        if (this.WindowOwner != null)
                            popup.Owner = this.WindowOwner;
                        popup.ShowDialog();
                        if (popup.DialogResult.Value == true) //If press Apply
                            this.m_RFIDReader.ConnectionSettings.TagSystem = popup.SelectedMask;
                        microsensys.DevTools.Tracer.WriteLine(String.Format("Selected Mask: {0:X}", this.m_RFIDReader.ConnectionSettings.TagSystem));
                    }
                    break;
                }

                if (scriptingAfterShow == true)//If continuous search was paused to show the window, restart the scanning
                {
                    // Resuming clicks Start again, which rebuilds the command list with the new
                    // settings.
                    invokeStart.Invoke();                    
                    microsensys.DevTools.Tracer.WriteLine("Procedure re-started from Settings button");
                }
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }
        /// <summary>
        /// Function called when is clicked the Play -> Until Success button
        /// </summary>
        private void button_SearchUntilSuccess_Click(object sender, RoutedEventArgs e)
        {
            // Toggles a search that ends at the first tag. A Tag of "Pause" means such a search is
            // running, and the button then shows the Stop icon.
            try
            {
                if (IsSearchUntilFound)//If is enable continuous search the label is started
                {
                    // Same stop order as pausing the continuous search: the flag first, then the
                    // cancel.
                    this.m_stoppedByUser = true;
                    this.m_RFIDReader.CancelOperation();
                    (sender as Button).Tag = "Start";
                    (sender as Button).Content = this.FindResource("PlayOnce");
                    this.progressBar1.IsIndeterminate = false;
                    try
                    {
                        if (this.WindowTaskbarProgress != null)
                            WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Normal;
                    }
                    catch { }

                    m_TagPerformanceTimer.Stop();
                    microsensys.DevTools.Tracer.WriteLine("Stop button pressed");
                }
                else //If is enable searching until  select the label Pause for stop the searching
                {
                    microsensys.DevTools.Tracer.WriteLine("SearchUntilSuccess button pressed");
                    (sender as Button).Tag = "Pause";
                    (sender as Button).Content = this.FindResource("Stop");
                    // A running continuous search only has its button reset here. The
                    // Until-Success list started below is then sent to the reader.
                    if (IsSearchContinuous)
                    {
                        button_Start.Content = this.FindResource("Play");
                        button_Start.Tag = "Start";
                        microsensys.DevTools.Tracer.WriteLine("Reset Play button");
                    }
                    this.progressBar1.IsIndeterminate = true;
                    try
                    {
                        if (this.WindowTaskbarProgress != null)
                            WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate;
                    }
                    catch { }
                    this.startSearchForTAGUntilFound();
                }
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        /// <summary>
        /// Select all antenna
        /// </summary>
        private void button_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Only visible boxes are changed, which are the antennas the reader reported. Each box
            // whose state actually changes raises Checked and so calls PerformSelectAntenna. For
            // example, checking four unchecked boxes queues four selection sequences.
            if (this.checkBox_Ant1.Visibility == Visibility.Visible)
                this.checkBox_Ant1.IsChecked = true;
            if (this.checkBox_Ant2.Visibility == Visibility.Visible)
                this.checkBox_Ant2.IsChecked = true;
            if (this.checkBox_Ant3.Visibility == Visibility.Visible)
                this.checkBox_Ant3.IsChecked = true;
            if (this.checkBox_Ant4.Visibility == Visibility.Visible)
                this.checkBox_Ant4.IsChecked = true;
            if (this.checkBox_Ant5.Visibility == Visibility.Visible)
                this.checkBox_Ant5.IsChecked = true;
            if (this.checkBox_Ant6.Visibility == Visibility.Visible)
                this.checkBox_Ant6.IsChecked = true;
            if (this.checkBox_Ant7.Visibility == Visibility.Visible)
                this.checkBox_Ant7.IsChecked = true;
            if (this.checkBox_Ant8.Visibility == Visibility.Visible)
                this.checkBox_Ant8.IsChecked = true;
        }

        /// <summary>
        /// Un-select the antenna
        /// </summary>
        private void button_UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern in reverse. With every box unchecked, the mask sent is 0.
            if (this.checkBox_Ant1.Visibility == Visibility.Visible)
                this.checkBox_Ant1.IsChecked = false;
            if (this.checkBox_Ant2.Visibility == Visibility.Visible)
                this.checkBox_Ant2.IsChecked = false;
            if (this.checkBox_Ant3.Visibility == Visibility.Visible)
                this.checkBox_Ant3.IsChecked = false;
            if (this.checkBox_Ant4.Visibility == Visibility.Visible)
                this.checkBox_Ant4.IsChecked = false;
            if (this.checkBox_Ant5.Visibility == Visibility.Visible)
                this.checkBox_Ant5.IsChecked = false;
            if (this.checkBox_Ant6.Visibility == Visibility.Visible)
                this.checkBox_Ant6.IsChecked = false;
            if (this.checkBox_Ant7.Visibility == Visibility.Visible)
                this.checkBox_Ant7.IsChecked = false;
            if (this.checkBox_Ant8.Visibility == Visibility.Visible)
                this.checkBox_Ant8.IsChecked = false;
        }

        /// <summary>
        /// Opens the Help window
        /// </summary>
        private void button_Help_Click(object sender, RoutedEventArgs e)
        {
            microsensys.DevTools.Tracer.WriteLine("Help button pressed");
            ShowHelp();
        }

        #endregion

        #region PRIVATE FUNCTIONS - BUTTONS SCROLL EVENTS

        /// <summary>
        /// Every scroll change, including the ScrollToBottom calls made when tags are added, fades
        /// the last found control's background from gray to transparent over 3 s. Any exception is
        /// traced and ignored.
        /// </summary>
        void scrollViewerTELIDs_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ColorAnimation myAnim = new ColorAnimation();
                myAnim.From = Colors.Gray;
                myAnim.To = Colors.Transparent;
                myAnim.Duration = new Duration(TimeSpan.FromSeconds(3));
                if (m_lastFoundControl != null)
                    m_lastFoundControl.Background.BeginAnimation(SolidColorBrush.ColorProperty, myAnim);
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }


        /// <summary>
        /// LayoutUpdated fires on every layout pass. The count cached in the label's Tag lets the
        /// text be rewritten only when the number of children has changed.
        /// </summary>
        void panelScroll_LayoutUpdated(object sender, EventArgs e)
        {
            if ((int)this.label_NumOfControls.Tag != this.panelScroll.Children.Count)
            {
                this.label_NumOfControls.Text = String.Format("{0}", this.panelScroll.Children.Count);
                this.label_NumOfControls.Tag = this.panelScroll.Children.Count;
            }
        }

        #endregion

        #region PRIVATE FUNCTIONS - BASIC

        /// <summary>
        /// Function to start the cycle to request the Reader-ID and search for the selected transponders
        /// </summary>
        private void startSearchingForTAG()
        {
            // Each started list opens a new measuring interval and starts the rate timer,
            // including restarts after 0xFE and after an antenna change.
            m_TagPerformanceCounter = 0;
            m_ScanErrorCounter = 0;
            m_ScanOkCounter = 0;
            m_TagPerformanceLastTime = DateTime.Now;
            m_TagPerformanceTimer.Start();

            List<Command> commands = new List<Command>();

            // A UHF list is a Reader-ID read, one scan command and the REPEAT_ALL marker.
            if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
            {
                commands.Add(new Command("reading Reader-ID",
                                         m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));

                // The scan wait time is the reader's maximum EPC read duration, but never below
                // 500 ms. For example, 300 becomes 500, while 1200 stays 1200.
                int maxDuration = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                if (maxDuration < 500)
                    maxDuration = 500;

                // Exactly one UHF scan is queued, chosen by SupportedUhfScan. Its operation name
                // picks the parser in the result handler: the RSSI variant goes to
                // FoundEPCs_AntRssiPc, and the three extended variants go to
                // FoundEPCs_ExtInventory. Any other value falls back to the plain EPC scan.
                switch (m_ReaderInfo.SupportedUhfScan)
                {
                    case UHFScanType.Ant:
                        commands.Add(new Command("search for UHF transponder and Antenna",
                                                 m_RFIDReader.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, new byte[] { 0x09, 0x01 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"search for UHF transponder and Antenna\" Command");
                        break;
                    case UHFScanType.Ant_PC:
                        commands.Add(new Command("search for UHF transponder, Antenna and PC",
                                                 m_RFIDReader.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, new byte[] { 0x09, 0x01, 0x01 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"search for UHF transponder, Antenna and PC\" Command");
                        break;
                    case UHFScanType.Ant_PC_RSSI:
                        commands.Add(new Command("search for UHF transponder, Antenna, PC and RSSI",
                                                 m_RFIDReader.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, new byte[] { 0x09, 0x01, 0x05 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"search for UHF transponder, Antenna, PC and RSSI\" Command");
                        break;
                    case UHFScanType.Ext_Ant_RSSI_PC_EPC:
                        commands.Add(new Command("Ext. search for Ant, RSSI, PC+EPC",
                                                 m_RFIDReader.getv4Command(0x30, UHF_CMDs.UhfExtendedInventory, new byte[] { 0x09, 0x01, 0x00 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"Ext. search for Ant, RSSI, PC+EPC\" Command");
                        break;
                    case UHFScanType.Ext_Ant_RSSI_PC_EPC_TID:
                        commands.Add(new Command("Ext. search for Ant, RSSI, PC+EPC+TID",
                                                 m_RFIDReader.getv4Command(0x30, UHF_CMDs.UhfExtendedInventory, new byte[] { 0x09, 0x01, 0x01, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"Ext. search for Ant, RSSI, PC+EPC+TID\" Command");
                        break;
                    case UHFScanType.Ext_Ant_RSSI_TID:
                        commands.Add(new Command("Ext. search for Ant, RSSI, TID",
                                                 m_RFIDReader.getv4Command(0x30, UHF_CMDs.UhfExtendedInventory, new byte[] { 0x09, 0x01, 0x05, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00 }),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"Ext. search for Ant, RSSI, TID\" Command");
                        break;
                    default:
                        commands.Add(new Command("search for UHF transponder",
                                                 m_RFIDReader.getv4Command(0x30, ScanCommandBytes.getUHF_EPC_CMDs, StdParams.GET),
                                                 new CommandInfo.MaxWaitTime(maxDuration),
                                                 new CommandInfo.ErrorHandling(false, false, true)));
                        microsensys.DevTools.Tracer.WriteLine("Added \"search for UHF transponder\" Command");
                        break;
                }
            }
            else
            {
                // The HF searches depend on the protocol. Any protocol other than P3000 and Pv4
                // queues no command at all, only the REPEAT_ALL marker.
                switch (m_RFIDReader.ConnectionSettings.ProtocolType)
                {
                    case (int)ProtocolTypes.P3000:
                        commands.Add(new Command("reading Reader-ID", m_RFIDReader.get3000Command(0xF6, null)));
                        // Each set bit in TagSystem adds one search. For example, a mask with only
                        // Mask_ISO15693 and Mask_ICODE set queues those two after the Reader-ID
                        // read. The names must match FoundUID's tag-type switch, or the tags show
                        // an empty type.
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO15693) != 0)
                            commands.Add(new Command("search for ISO15693 transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getISO15693_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443B) != 0)
                            commands.Add(new Command("search for ISO14443-B transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getISO14443B_UID_CMD, new byte[] { 0x00 }),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_iIDL) != 0)
                            commands.Add(new Command("search for iID-L transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getIIDL_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ARIO) != 0)
                            commands.Add(new Command("search for 64Bit RO transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getARIO_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_iIDG) != 0)
                            commands.Add(new Command("search for iID-G transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getIIDG_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ICODE) != 0)
                            commands.Add(new Command("search for ICODE transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getICODE_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_PICOTAG) != 0)
                            commands.Add(new Command("search for inside contactless pico-TAG transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getPicoTAG_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_iIDD) != 0)
                            commands.Add(new Command("search for iID-D transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getIIDD_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_LEGIC) != 0)
                            commands.Add(new Command("search for LEGIC transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getLEGIC_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443A) != 0)
                            commands.Add(new Command("search for ISO14443-A transponder",
                                                     m_RFIDReader.get3000Command(ScanCommandBytes.getISO14443A_UID_CMD, null),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        break;
                    // Under Pv4 only five tag systems have a search, and bits for the others are
                    // ignored.
                    case (int)ProtocolTypes.Pv4:
                        commands.Add(new Command("reading Reader-ID",
                                                 m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO15693) != 0)
                            commands.Add(new Command("search for ISO15693 transponder",
                                                     m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO15693_CMDs, StdParams.GET),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443A) != 0)
                            commands.Add(new Command("search for ISO14443-A transponder",
                                                     m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443A_CMDs, StdParams.GET),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_ISO14443B) != 0)
                            commands.Add(new Command("search for ISO14443-B transponder",
                                                     m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443B_CMDs, StdParams.GET),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_iIDG) != 0)
                            commands.Add(new Command("search for iID-G transponder",
                                                     m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_iIDG_CMDs, StdParams.GET),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskValues.Mask_LEGIC) != 0)
                            commands.Add(new Command("search for LEGIC transponder",
                                                     m_RFIDReader.getv4Command(0x70, ScanCommandBytes.getLEGIC_UID_CMDs, StdParams.GET),
                                                     null,
                                                     new CommandInfo.ErrorHandling(false, false, true)));
                        break;
                }
            }

            // The marker closes the list. The handler discards its result, so it never counts as a
            // tag.
            commands.Add(new Command("REPEAT_ALL"));
            m_RFIDReader.StartSendingCommands(commands);
            microsensys.DevTools.Tracer.WriteLine("StartSendingCommands searching procedure");
        }

        /// <summary>
        /// Starts the searching procedure that stops when the first transponder is found
        /// </summary>
        private void startSearchForTAGUntilFound()
        {
            // The flag has to be set before the list starts, so the first successful tag reply
            // already ends the run.
            m_searchingUntilSuccess = true;
            microsensys.DevTools.Tracer.WriteLine("Start search until success");
            startSearchingForTAG();
        }

        /// <summary>
        /// Resets the UI after the Search Until Success procedure found a transponder
        /// </summary>
        private void ResetUI_TagFound()
        {
            // Only the Until-Success button and the progress display are reset. The caller has
            // already cancelled the reader.
            this.Dispatcher.Invoke(new Action(() =>
            {
                progressBar1.IsIndeterminate = false;
                try
                {
                    if (this.WindowTaskbarProgress != null)
                        WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Normal;
                }
                catch { }
                button_SearchUntilSuccess.Tag = "Start";
                button_SearchUntilSuccess.Content = this.FindResource("PlayOnce");
                microsensys.DevTools.Tracer.WriteLine("Search buttons reset");
            }));
        }

        /// <summary>
        /// Beeps (if enabled) and starts the "found" animation
        /// </summary>
        private void BeepAndAnimation()
        {
            // The beep and the LED animation run on the UI thread. The "sb_Found" storyboard comes
            // from the resources, and any exception stays inside this method, so tag handling
            // carries on.
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (m_BeepEnabled)
                        System.Media.SystemSounds.Beep.Play();
                    ((Storyboard)this.FindResource("sb_Found")).Begin(TagFoundLED);
                }));
            }
            catch { }
        }

        /// <summary>
        /// Checks the detected Reader information and updates the UI. Returns false if the control can't continue
        /// </summary>
        private bool CheckReaderInformation()
        {
            // Returns false and leaves DetectionCompleted unset when the reader is in SPC mode or
            // its frequency is not supported. Otherwise it updates the reader ID and the antenna
            // controls and returns true.
            if (m_ReaderInfo.IsSpcMode)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // No ends the session: scanning is cancelled and ForceRemove is raised. Yes
                    // queues PerformStopScript, whose "Stop Script" result sets ModeByte to 0 and
                    // whose own "reader Detected" marker runs this check again.
                    if (MessageBox.Show(this.WindowOwner, "Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the iID® DEMOsoft?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        microsensys.DevTools.Tracer.WriteLine("Reader is configured in SPC mode. Unload control");
                        m_RFIDReader.CancelOperation();
                        if (this.ForceRemove != null) //Send event forced remove the UserControl
                            this.ForceRemove(this);
                    }
                    else
                    {
                        microsensys.DevTools.Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                        PerformStopScript();
                    }
                }));
                // Returned for both answers, because detection is either abandoned or repeated by
                // the commands PerformStopScript queued.
                return false;
            }

            // An unsupported frequency always ends the session. The reader is cancelled before the
            // message is shown.
            if (!m_ReaderInfo.IsFrequencyOk)
            {
                microsensys.DevTools.Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
                m_RFIDReader.CancelOperation();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(this.WindowOwner, "Selected Frequency is not supported.\nPlease check Reader CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    if (this.ForceRemove != null) //Send event forced remove the UserControl
                        this.ForceRemove(this);
                }));
                return false;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                labelReaderID.Content = String.Format("{0}", m_ReaderInfo.IdNumber);
                labelReaderID.Tag = m_ReaderInfo.IdNumber;

                // Enables the settings button for UHF readers that support extended inventory,
                // reversing the disabled state set in InitializeConnection.
                if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF && m_ReaderInfo.IsUhfExtendedInventorySupported)
                    button_SettingsMask.IsEnabled = true;

                if (m_ReaderInfo.HasMultipleAntenna)
                {
                    // A negative count from the reader falls back to DefaultNumAntenna.
                    int numOfAntenna = m_ReaderInfo.NumberOfSupportedAntenna;
                    if (numOfAntenna < 0)
                        numOfAntenna = m_ReaderInfo.DefaultNumAntenna;

                    // Boxes are shown for the antennas the reader has and unchecked for the ones
                    // it lacks, so a stored mask cannot select missing antennas. For example, with
                    // 4 antennas, Ant1–Ant4 show and Ant5–Ant8 are unchecked. Ant1, Ant2 and the
                    // select buttons appear only from two antennas up. Each box that gets
                    // unchecked here fires its own selection sequence.
                    if (numOfAntenna > 1)
                    {
                        label_Antennas.Visibility = Visibility.Visible;
                        checkBox_Ant1.Visibility = Visibility.Visible;
                        checkBox_Ant2.Visibility = Visibility.Visible;
                        button_SelectAll.Visibility = Visibility.Visible;
                        button_UncheckAll.Visibility = Visibility.Visible;
                    }
                    if (numOfAntenna > 2)
                        checkBox_Ant3.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant3.IsChecked = false;
                    if (numOfAntenna > 3)
                        checkBox_Ant4.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant4.IsChecked = false;
                    if (numOfAntenna > 4)
                        checkBox_Ant5.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant5.IsChecked = false;
                    if (numOfAntenna > 5)
                        checkBox_Ant6.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant6.IsChecked = false;
                    if (numOfAntenna > 6)
                        checkBox_Ant7.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant7.IsChecked = false;
                    if (numOfAntenna > 7)
                        checkBox_Ant8.Visibility = Visibility.Visible;
                    else
                        checkBox_Ant8.IsChecked = false;

                    // The final mask is sent once all boxes are set, ending with its own "start
                    // searching" marker.
                    PerformSelectAntenna();
                }
            }));
            return true;
        }

        #endregion

        #region PUBLIC FUNCTIONS - CREATE FILE

        /// <summary>
        /// Saves the shown tags as XML or CSV in the documents folder under APP_NAME. A running
        /// continuous search is paused first and resumed before each early return and after
        /// writing.
        /// </summary>
        public void Button_CreateFile(object sender, RoutedEventArgs e) //Dialog to files
        {
            try
            {
                microsensys.DevTools.Tracer.WriteLine("Save Log button pressed");
                //Paths and Directories strings
                string path = Folder.SpecialFolders.MicrosensysDocuments + this.APP_NAME; //Path to Custom folder in Documents

                //Create the filename string using the local time.
                String filename;
                // The name comes from the local time of the click, following the
                // yyyy-MM-dd__HH-mm-ss pattern.
                filename = "SCAN_" + DateTime.Now.ToString("yyyy-MM-dd__HH-mm-ss");
                
                #region OBTAIN DATA to SAVE ON THE FILE

                // Taken before pausing, as a snapshot of the tag controls in display order.
                List<ScanControl> controlList = GetControlList();
                microsensys.DevTools.Tracer.WriteLine("List of controls obtained");

                //Pause CMD to request data. Has to be enough with the clear and show data.
                AutomationPeer peer = new ButtonAutomationPeer(this.button_Start);
                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                bool searchingAfterSave = false;
                // Pausing goes through the real Start button handler, so m_stoppedByUser hides the
                // cancellation error.
                if (IsSearchContinuous)//If is enable continuous search the label is started
                {
                    invokeProv.Invoke();
                    searchingAfterSave = true;
                }
                #endregion


                //Check if there is some control saved to save option
                if (controlList == null || controlList.Count == 0)
                {
                    // Nothing to save: the user is told, and the search is resumed if it was
                    // paused.
                    System.Windows.MessageBox.Show(this.WindowOwner, "Don't exist data to save. Please scan some Transponder", "Information", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                    microsensys.DevTools.Tracer.WriteLine("No data to save");

                    if (searchingAfterSave == true)
                        invokeProv.Invoke();

                    return;
                }

                ScanDemoControl.SaveWindow.WindowSave oWindow = new ScanDemoControl.SaveWindow.WindowSave(path);
                if (this.WindowOwner != null)
                    oWindow.Owner = this.WindowOwner;
                
                // ShowDialog returns a nullable bool, and only an explicit false is treated as
                // cancel here.
                if (oWindow.ShowDialog() == false)
                {
                    microsensys.DevTools.Tracer.WriteLine("DialogResult = false -> Cancelled to save file");
                    if (searchingAfterSave == true)
                        invokeProv.Invoke();
                    return;
                }

                microsensys.DevTools.Tracer.WriteLine("DialogResult = true -> Saved file");

                // The target folder is created if needed. If creation fails, the save is abandoned
                // and scanning resumes.
                if (!Folder.Exists(path))
                {
                    if (!Folder.Create(path))
                    {
                        System.Windows.MessageBox.Show(this.WindowOwner, "The Folder can't be created.", "Failed", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                        if (searchingAfterSave == true)
                            invokeProv.Invoke();
                        return;
                    }
                }
                #region GET SELECTED ANTENNA

                // Count and mask of the checked boxes, in the same bit order as
                // PerformSelectAntenna. A hidden box that is checked also counts.
                int numOfSelectedAntenna = 0;
                byte antennaMask = 0x00;
                if (this.checkBox_Ant1.IsChecked.Value)
                {
                    antennaMask |= 0x01;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant2.IsChecked.Value)
                {
                    antennaMask |= 0x02;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant3.IsChecked.Value)
                {
                    antennaMask |= 0x04;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant4.IsChecked.Value)
                {
                    antennaMask |= 0x08;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant5.IsChecked.Value)
                {
                    antennaMask |= 0x10;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant6.IsChecked.Value)
                {
                    antennaMask |= 0x20;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant7.IsChecked.Value)
                {
                    antennaMask |= 0x40;
                    numOfSelectedAntenna++;
                }
                if (this.checkBox_Ant8.IsChecked.Value)
                {
                    antennaMask |= 0x80;
                    numOfSelectedAntenna++;
                }

                #endregion

                if (oWindow.IsXMLFormatType)
                {
                    try
                    {
                        // The XML log holds the file name, the reader ID shown in the label, the
                        // antenna count and one entry per tag.
                        xml.XMLInfo info = new xml.XMLInfo();
                        info.Name = filename;
                        info.ReaderID = this.labelReaderID.Content.ToString();
                        info.NumOfSelectedAntenna = (byte)numOfSelectedAntenna;
                        foreach (ScanControl control in controlList)
                        {
                            // Each tag contributes its scan count, ID, type, and the per-read
                            // timestamps and RSSI values.
                            xml.TagInfo tag = new ScanDemoControl.xml.TagInfo(control.NumberOfScans, 
                                                                              control.TagID, control.TagType,
                                                                              control.Timestamps, control.RSSIvalues);
                            info.Transponders.Add(tag);
                        }

                        if (microsensys.DevTools.File.Exists(path + "\\" + filename + ".xml"))
                        {
                            MessageBoxResult msgResult = System.Windows.MessageBox.Show(this.WindowOwner, "The file already exists. Do you want overwrite it?", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.None);
                            switch (msgResult)
                            {
                                case MessageBoxResult.Yes:   //Do nothing -> Overwrite the current file
                                    break;
                                case MessageBoxResult.No:    //Create different file to original to not overwrite the current file
                                    // No picks a new name from the current time with "(1)"
                                    // appended. That name is written without another existence
                                    // check.
                                    filename = "SCAN_" + DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") + "(1)";
                                    break;
                                case MessageBoxResult.Cancel:
                                    if (searchingAfterSave == true)// If Scanning was canceled prev. short Pause to show the window
                                        invokeProv.Invoke();
                                    return;
                            }
                        }

                        
                        String msg = "";
                        // A failed save is traced with the serializer's message and reported to
                        // the user, and the search is resumed anyway.
                        if (microsensys.DevTools.Serializer.XML.SaveToXML<xml.XMLInfo>(path + "\\" + filename + ".xml", info, out msg) == false)
                        {
                            microsensys.DevTools.Tracer.WriteLine("XML File can't saved " + msg);
                            System.Windows.MessageBox.Show(this.WindowOwner, "Failed to save file. The file can't be save.", "Failed", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.None);
                        }

                        if (searchingAfterSave == true)// If Scanning was canceled prev. short Pause to show the window
                            invokeProv.Invoke();

                    }
                    catch (IOException exceptionIO)
                    {
                        System.Windows.MessageBox.Show(this.WindowOwner, exceptionIO.ToString(), "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                }
                else // CSV
                {
                    try
                    {
                        if (microsensys.DevTools.File.Exists(path + "\\" + filename + ".csv"))
                        {
                            MessageBoxResult msgResult = System.Windows.MessageBox.Show(this.WindowOwner, "The file already exists. Do you want overwrite it?", "File Exist", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning, MessageBoxResult.None);
                            switch (msgResult)
                            {
                                case MessageBoxResult.Yes:   //Do nothing -> Overwrite the current file
                                    break;
                                case MessageBoxResult.No:    //Create different file to original to not overwrite the current file
                                    filename = "SCAN_" + DateTime.Now.ToString("yyyy-MM-dd__HH_mm_ss") + "(1)";
                                    break;
                                case MessageBoxResult.Cancel://Cancel save
                                    if (searchingAfterSave == true)// If Scanning was canceled prev. short Pause to show the window
                                        invokeProv.Invoke();
                                    return;
                            }
                        }
                        using StreamWriter SWstream = new StreamWriter(System.IO.File.Open(path + "\\" + filename + ".csv", FileMode.Create), System.Text.Encoding.UTF8);

                        //Set the file to autoflush. All data written to this string is immediately sent to the file so there is no need to use the flush function.
                        SWstream.AutoFlush = true;

                        // Header block: file name, reader ID and number of selected antennas, one
                        // per line, with semicolons separating label and value.
                        String fileContent = "";
                        fileContent += "File name;" + String.Format("{0}", filename) + "\n";
                        fileContent += "Reader-ID;" + String.Format("{0}", this.labelReaderID.Content.ToString()) + "\n";
                        fileContent += String.Format("Num. selected Antenna;{0}\n", numOfSelectedAntenna);

                        SWstream.WriteLine("iID DEMOsoft 2013: ScanDemo\n");
                        SWstream.WriteLine(String.Format("Version;{0}", StringVersion));
                        SWstream.WriteLine("\n");
                        SWstream.WriteLine("Logging File Info: \n");
                        SWstream.WriteLine(fileContent);

                        SWstream.WriteLine("Transponder Read:");
                        //Write the title of the columns
                        bool hasUII = this.m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF ? true : false;
                        // UHF logs label the ID column UII, and HF logs label it UID.
                        String title = hasUII ? "Scan Number;Timestamps;UII;TagType" : "Scan Number;Timestamps;UID;TagType";
                        if (Platform.IsMSSComputer)
                        {
                            // RSSI columns are added only when Platform.IsMSSComputer is true, one
                            // per selected antenna within the reader's antenna count. For example,
                            // mask 0x05 on a 4-antenna reader appends ";RSSI Ant1 (dBm);RSSI Ant3
                            // (dBm)".
                            for (int loop = 0; loop < m_ReaderInfo.NumberOfSupportedAntenna; loop++)
                            {
                                if ((antennaMask & (1 << loop)) != 0)
                                    title += String.Format(";RSSI Ant{0} (dBm)", (loop + 1));
                            }
                        }
                        SWstream.WriteLine(title);
                        SWstream.WriteLine("\n");

                        foreach (ScanControl control in controlList)
                        {
                            // One row per recorded read, numbered from 0 within each tag. A blank
                            // line separates tags.
                            for (int loop = 0; loop < control.Timestamps.Count; loop++)
                            {
                                if (Platform.IsMSSComputer)
                                {
                                    // RSSIvalues is indexed in step with Timestamps. NaN means no
                                    // RSSI for that read and produces a row with only an empty
                                    // trailing column.
                                    if (!Double.IsNaN(control.RSSIvalues[loop].Value))
                                    {
                                        SWstream.Write(String.Format("{0};{1};{2};{3}", loop,
                                                                              control.Timestamps[loop].ToString("yyyy-MM-dd HH:mm:ss,fff"),
                                                                              control.TagID,
                                                                              control.TagType));
                                        // The value goes into the column whose bit is set in
                                        // AntNumber, and selected columns without that bit get an
                                        // empty cell. For example, mask 0x05, AntNumber 0x04 and
                                        // value -45.3 write ";" for antenna 1, nothing for antenna
                                        // 2 and ";-45.3" for antenna 3.
                                        for (int loopAnt = 0; loopAnt < m_ReaderInfo.NumberOfSupportedAntenna; loopAnt++)
                                        {
                                            if ((control.RSSIvalues[loop].AntNumber & (1 << loopAnt)) != 0)
                                                SWstream.Write(String.Format(";{0:00.0}", control.RSSIvalues[loop].Value));
                                            else if ((antennaMask & (1 << loopAnt)) != 0) //Only print ";" if the antenna index was selected
                                                SWstream.Write(";");
                                        }
                                        SWstream.WriteLine("");
                                    }
                                    else
                                    {
                                        SWstream.WriteLine(String.Format("{0};{1};{2};{3};", loop,
                                                                  control.Timestamps[loop].ToString("yyyy-MM-dd HH:mm:ss,fff"),
                                                                  control.TagID,
                                                                  control.TagType));
                                    }
                                }
                                else
                                {
                                    // Without the platform flag, rows carry only scan number,
                                    // timestamp, ID and type.
                                    SWstream.WriteLine(String.Format("{0};{1};{2};{3}", loop,
                                                          control.Timestamps[loop].ToString("yyyy-MM-dd HH:mm:ss,fff"),
                                                          control.TagID,
                                                          control.TagType));
                                }
                            }
                            SWstream.WriteLine("");
                        }
                        SWstream.Close();
                        microsensys.DevTools.Tracer.WriteLine("CSV File saved under: " + path);

                        if (searchingAfterSave == true)// If Scanning was canceled prev. short Pause to show the window
                            invokeProv.Invoke();
                    }
                    catch (IOException exceptionIO)
                    {
                        System.Windows.MessageBox.Show(this.WindowOwner, exceptionIO.ToString(), "Warning!", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }

        #endregion

        #region PRIVATE FUNCTIONS - HANDLING INFO

        /// <summary>
        /// Children that are not ScanControl are skipped. The list keeps display order, which is
        /// the order in which tags were first found.
        /// </summary>
        private List<ScanControl> GetControlList()
        {
            List<ScanControl> controlList = new List<ScanControl>();
            for (int loop = 0; loop < panelScroll.Children.Count; loop++)
            {
                if (panelScroll.Children[loop] is ScanControl)
                {
                    controlList.Add((ScanControl)panelScroll.Children[loop]);
                }
            }
            return controlList;
        }

        /// <summary>
        /// Searches the control that shows the transponder with the given UID
        /// </summary>
        private ScanControl findCustomControl(byte[] _uid)
        {
            // Builds the same text that the Found* methods show, including "<empty code>" for an
            // empty array, so lookups by bytes and by string agree.
            String uidStr;
            if (_uid.Length == 0)
                uidStr = "<empty code>";
            else
                uidStr = HEXString.FromByteArray(_uid, " ");

            List<ScanControl> controlList = new List<ScanControl>();
            ScanControl result = null;
            // The children are read on the UI thread, and the first control whose TagID equals the
            // text exactly is returned. Null means the tag is not shown yet.
            this.Dispatcher.Invoke(new Action(() =>
            {
                for (int loop = 0; loop < panelScroll.Children.Count; loop++)
                {
                    if (panelScroll.Children[loop] is ScanControl)
                        controlList.Add((ScanControl)panelScroll.Children[loop]);
                }
                result = controlList.Find(x => x.TagID.CompareTo(uidStr) == 0);
            }));
            return result;
        }

        /// <summary>
        /// Searches the control that shows the transponder with the given ID text
        /// </summary>
        private ScanControl findCustomControl(String _tagId)
        {
            // Same search as the byte overload, with the caller's text used unchanged.
            List<ScanControl> controlList = new List<ScanControl>();
            ScanControl result = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                for (int loop = 0; loop < panelScroll.Children.Count; loop++)
                {
                    if (panelScroll.Children[loop] is ScanControl)
                        controlList.Add((ScanControl)panelScroll.Children[loop]);
                }
                result = controlList.Find(x => x.TagID.CompareTo(_tagId) == 0);
            }));
            return result;
        }

        /// <summary>
        /// Searches the control of a UHF transponder, first by TID and then by EPC/UID
        /// </summary>
        private ScanControl findCustomControlUhf(String _tidStr, String _epcUidStr)
        {
            List<ScanControl> controlList = new List<ScanControl>();
            ScanControl result = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                for (int loop = 0; loop < panelScroll.Children.Count; loop++)
                {
                    if (panelScroll.Children[loop] is ScanControl)
                        controlList.Add((ScanControl)panelScroll.Children[loop]);
                }
                // A TID match is tried only when a TID was read. Without a TID, or without a
                // match, the EPC/UID text is compared with TagID.
                if (!String.IsNullOrEmpty(_tidStr))
                    result = controlList.Find(x => x.TagUhfTID.CompareTo(_tidStr) == 0);
                if (result == null)
                    result = controlList.Find(x => x.TagID.CompareTo(_epcUidStr) == 0);
            }));
            return result;
        }

        #endregion

        #region FUNCTION ANTENNA SELECTION

        /// <summary>
        /// Shared by Checked and Unchecked of all eight boxes. The sender is not needed because
        /// PerformSelectAntenna rebuilds the whole mask from every box.
        /// </summary>
        private void checkBox_Antenna_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                PerformSelectAntenna();
                microsensys.DevTools.Tracer.WriteLine("Change selected Antenna using CheckBoxes");
            }
            catch (Exception exc)
            {
                microsensys.DevTools.Tracer.WriteLine(exc.ToString());
                microsensys.DevTools.Tracer.WriteLine(exc.StackTrace);
            }
        }
        #endregion

        /// <summary>
        /// The mask uses bit n-1 for antenna n. For example, Ant1 and Ant3 checked gives 0x05.
        /// </summary>
        private void PerformSelectAntenna()
        {
            byte antennaMask = 0;
            if (this.checkBox_Ant1.IsChecked == true)
                antennaMask |= 0x01;
            if (this.checkBox_Ant2.IsChecked == true)
                antennaMask |= 0x02;
            if (this.checkBox_Ant3.IsChecked == true)
                antennaMask |= 0x04;
            if (this.checkBox_Ant4.IsChecked == true)
                antennaMask |= 0x08;
            if (this.checkBox_Ant5.IsChecked == true)
                antennaMask |= 0x10;
            if (this.checkBox_Ant6.IsChecked == true)
                antennaMask |= 0x20;
            if (this.checkBox_Ant7.IsChecked == true)
                antennaMask |= 0x40;
            if (this.checkBox_Ant8.IsChecked == true)
                antennaMask |= 0x80;

            List<Command> commands = new List<Command>();

            // Readers reached over PCan, TCP or UDP get the mask in the lowest byte of
            // RemotePCanAddr instead of a command. For example, 0x00001203 with mask 0x05 becomes
            // 0x00001205. The upper bytes are kept, and nothing is written when the byte already
            // matches.
            if (this.m_RFIDReader.ConnectionSettings.IsPCanReader || this.m_RFIDReader.ConnectionSettings.IsTcpReader || this.m_RFIDReader.ConnectionSettings.IsUdpReader) //If USB/TCP/UDP
            {
                if ((this.m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0x000000FF) != antennaMask)
                    this.m_RFIDReader.ConnectionSettings.RemotePCanAddr = (this.m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + antennaMask;
            }
            else if ((antennaMask & 0x80) != 0) //If UART and selection Antenna 8
            {
                // Serial readers get a select-antenna command carrying the mask. When antenna 8 is
                // included, one more parameter byte, 0x01, follows the mask.
                commands.Add(new Command("select IND 0906 Antenna",
                                         this.m_RFIDReader.getv4Command(0x10, ScanCommandBytes.setANTENNA, new byte[] { StdParams.SET_byte, antennaMask, 0x01 })));
            }
            else
            {
                commands.Add(new Command("select IND 0906 Antenna",
                                         this.m_RFIDReader.getv4Command(0x10, ScanCommandBytes.setANTENNA, new byte[] { StdParams.SET_byte, antennaMask })));
            }
            //Added to send always after select antenna
            commands.Add(new Command("select IND 0906 Antenna completed", new CommandInfo.FixedWaitTime(100)));
            // Every path ends with a 100 ms wait marker and "start searching". Its handler closes
            // the detection window and restarts the search mode the buttons show, and during
            // detection this starts the first scan.
            commands.Add(new Command("start searching"));
            this.m_RFIDReader.StartSendingCommands(commands);
        }


        /// <summary>
        /// Queues the stop-script command, followed by the two detection markers. "reader Detected"
        /// rechecks the reader with ModeByte reset to 0, and "start searching" closes the detection
        /// window and restarts the active search mode.
        /// </summary>
        private void PerformStopScript()
        {
            List<Command> commands = new List<Command>();
            commands.Add(new Command("Stop Script",
                                     this.m_RFIDReader.getv4Command(0x10, Reader_CMDs.StopScript, StdParams.SET),
                                     null,
                                     new CommandInfo.ErrorHandling(true, true)));
            commands.Add(new Command("reader Detected"));
            commands.Add(new Command("start searching"));
            this.m_RFIDReader.StartSendingCommands(commands);
        }
    }
}
