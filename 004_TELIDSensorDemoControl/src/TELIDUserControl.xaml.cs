/*
 * Hosts an RFID reader session inside a WPF control and adjusts reader commands at the moment they
 * are sent. UserControl_Loaded restores the antenna mask and beep flag from the shared global
 * settings, loads this control's own settings and the reader connection profile, opens the port,
 * shows the detecting window, hooks the reader events and starts the communication thread.
 * UserControl_Unloaded does the reverse: it queues closing commands that differ for UHF and HF
 * readers, closes any open child windows, saves both settings sets and unhooks the handlers Loaded
 * added. m_RFIDReader_PreCommandExecute runs for each outgoing command and rewrites the bytes of
 * some named commands in place, splicing in RN16 or the last found LED state.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using static microsensys.DevTools.Serializer.XML;
using microsensys.DevTools.Communication.Protocols.iID3000Pro;
using CustomControls;
using CustomControls.SecondaryWindows;
using CustomControls.SensorControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using TELIDSensorDemoControl.Help;
using TELIDSensorDemoControl.Settings;
using GlobalSettings;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using System.Threading;
using System.Windows.Shell;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using ErrorHandling = microsensys.DevTools.Communication.InterfaceControl.CommandInfo.ErrorHandling;
using CMDs = microsensys.DevTools.Communication.Protocols.iID3000Pro.CMDs;

namespace TELIDSensorDemoControl
{
    /// <summary>
    /// TELID Reader Control to display TELID data format corresponding to the
    /// selected sensor information coming from TELID tag.
    /// </summary>
    public partial class TELIDUserControl : UserControl
    {
        #region public/private members

        /// <summary>
        /// Exposed through StringVersion and written to the trace log by the constructor.
        /// </summary>
        public static String APPLICATION_VERSION = "1.4.35";

        /// <summary>
        /// Raised only when the port fails to open during UserControl_Loaded, so the host can take
        /// the control out of its layout.
        /// </summary>
        public delegate void ForceRemoveEventHandler(object sender);
        public event ForceRemoveEventHandler ForceRemove;

        public string StringVersion { get { return APPLICATION_VERSION; } } 
        /// <summary>
        /// Created in UserControl_Loaded from the loaded or default connection settings; all
        /// command traffic, the event hooks and the closing sequence go through this instance.
        /// </summary>
        private InterfaceControl m_RFIDReader;

        /// <summary>
        /// Created fresh on every load; during unload its AutoOffValue is what gets written back to
        /// the reader.
        /// </summary>
        private ReaderInfo m_ReaderInfo;

        /// <summary>
        /// Supports Fail Control to check wrong reader information 
        /// -> indicates wrong configuration
        /// </summary>
        private bool m_repeatedErrors = false;

        private bool m_UhfAutoOffPerformed = false;

        /// <summary>
        /// Control of the transponder found last, if available
        /// </summary>
        private Control4Var m_lastFoundControl;

        /// <summary>
        /// Read from the global settings on load and written back unchanged on unload.
        /// </summary>
        private bool m_beepEnabled;

        /// <summary>
        /// Owner for the error message box and the detecting window; set it before the control
        /// loads, otherwise the detecting window gets no owner.
        /// </summary>
        public Window WindowOwner;

        /// <summary>
        /// Supports the task bar progress
        /// </summary>
        public TaskbarItemInfo WindowTaskbarProgress;

        /// <summary>
        /// Closed during unload if it is still open.
        /// </summary>
        WindowHelp m_helpWindow;

        /// <summary>
        /// Shown once the port is open in UserControl_Loaded and closed during unload if still
        /// open.
        /// </summary>
        DetectingReaderWindow m_detectingWindow;

        /// <summary>
        /// Loaded under APP_NAME in UserControl_Loaded and saved under the same key in
        /// UserControl_Unloaded.
        /// </summary>
        private TELIDSensorDemoControl.Settings.SensorDemoSettings m_Settings;

        /// <summary>
        /// Two bytes spliced into outgoing custom commands by m_RFIDReader_PreCommandExecute, with
        /// RN16[0] used as the high byte.
        /// </summary>
        private byte[] RN16 = new byte[2];

        /// <summary>
        /// Set as the first step of UserControl_Unloaded; volatile so that reads on other threads
        /// see the change without caching.
        /// </summary>
        public volatile bool m_Disposing = false;

        public volatile bool IsDisposed = false;

        /// <summary>
        /// Settings key shared with other parts of the demo; the antenna mask and the beep flag are
        /// read and written under it.
        /// </summary>
        private string GLOBAL_APP_NAME =            "iID® DEMOsoft 2013";

        /// <summary>
        /// Key for this control's own settings and for its trace log.
        /// </summary>
        private string APP_NAME =                   "iID® DEMOsoft 2013\\SENSORdemo";

        /// <summary>
        /// True while button_Start.Tag equals "Pause"; the constructor starts it in that state.
        /// </summary>
        private bool IsSearchEnabled
        {
            get
            {
                bool searchEnabled = false;
                // Invoke blocks until the UI thread has run the lambda, so searchEnabled is
                // assigned before the getter returns, even when the caller is not on the UI
                // thread.
                Dispatcher.Invoke((Action)(() =>
                    {
                        searchEnabled = ((string)button_Start.Tag).CompareTo("Pause") == 0;
                    }));
                return searchEnabled;
            }
        }

        private int m_failWrongStateCounter;
        private int m_failOpenCounter;

        #endregion

        #region UserControl Events

        /// <summary>
        /// Sets up the visual state and starts tracing; the reader itself is not touched until the
        /// Loaded event.
        /// </summary>
        public TELIDUserControl()
        {
            InitializeComponent();            

            // use of button_Start.Tag to indicate that search should be enabled
            button_Start.Tag = "Pause";

            labelReaderID.Tag = -10;

            /*** Start - Hide Antennas ***/
            label_Antennas.Visibility = Visibility.Hidden;
            // The label is only Hidden, so it keeps its layout space, while the eight checkboxes
            // and both buttons are Collapsed and take none.
            checkBox_Ant1.Visibility = Visibility.Collapsed;
            checkBox_Ant2.Visibility = Visibility.Collapsed;
            checkBox_Ant3.Visibility = Visibility.Collapsed;
            checkBox_Ant4.Visibility = Visibility.Collapsed;
            checkBox_Ant5.Visibility = Visibility.Collapsed;
            checkBox_Ant6.Visibility = Visibility.Collapsed;
            checkBox_Ant7.Visibility = Visibility.Collapsed;
            checkBox_Ant8.Visibility = Visibility.Collapsed;
            button_SelectAll.Visibility = Visibility.Collapsed;
            button_UncheckAll.Visibility = Visibility.Collapsed;
            /*** End - Hide Antennas ***/

            Tracer.Initialize(APP_NAME);
            // Tracer.Initialize above must run before these writes so they land in the APP_NAME
            // log.
            Tracer.WriteLine("", "App version: " + StringVersion);
            Tracer.WriteLine("", "DevTools version: " + microsensys.DevTools.Version.GetDevToolsVersion);
            
        }

        /// <summary>
        /// code to run interface thread after clicked tab item
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Loaded started");

            /*** Start - Support MultiAntenna ***/

            GlobalSettings.DEMOsoft_Settings globalSettings;
            // When no global settings can be loaded, a default instance is used, so the mask and
            // beep flag take their default values.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load(GLOBAL_APP_NAME, out globalSettings))
            {
                globalSettings = new GlobalSettings.DEMOsoft_Settings();
            }

            // Bit n of the mask checks antenna n+1, for example mask 0x05 checks Ant1 and Ant3;
            // checkboxes are only ever set, never cleared, here.
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x01) != 0) checkBox_Ant1.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x02) != 0) checkBox_Ant2.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x04) != 0) checkBox_Ant3.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x08) != 0) checkBox_Ant4.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x10) != 0) checkBox_Ant5.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x20) != 0) checkBox_Ant6.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x40) != 0) checkBox_Ant7.IsChecked = true;
            if ((globalSettings.IND0906_ANTENNA_MASK & 0x80) != 0) checkBox_Ant8.IsChecked = true;

            m_beepEnabled = globalSettings.BeepEnabled;

            Tracer.WriteLine("Settings (Demo Global) loaded");

            // Handlers are attached only after the mask has been restored, so restoring the
            // checkboxes does not fire checkBox_Antenna_Checked; Unloaded removes them again so a
            // later load does not add duplicates.
            checkBox_Ant1.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant1.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant2.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant2.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant3.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant3.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant4.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant4.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant5.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant5.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant6.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant6.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant7.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant7.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            checkBox_Ant8.Checked += new RoutedEventHandler(checkBox_Antenna_Checked);
            checkBox_Ant8.Unchecked += new RoutedEventHandler(checkBox_Antenna_Checked);

            /*** End - Support MultiAntenna ***/

            m_Settings = TELIDSensorDemoControl.Settings.SensorDemoSettings.Load(APP_NAME);

            Tracer.WriteLine("Settings loaded");

            ReaderConnectionSettings connectionSettings;
            // Without a stored connection profile the reader defaults to HF over a serial port
            // using the P3000 protocol.
            if (ReaderConnectionSettings.ExistReaderConnectionSettings())
            {
                connectionSettings = ReaderConnectionSettings.Load();
            }
            else
            {
                connectionSettings = new ReaderConnectionSettings();
                connectionSettings.InterfaceType = ReaderConnectionSettings.InterfaceTypeEnum.HF;
                connectionSettings.PortType = ReaderConnectionSettings.PortTypeEnum.Serial;
                connectionSettings.ProtocolType = ReaderConnectionSettings.ProtocolTypeEnum.P3000;
            }

            m_ReaderInfo = new ReaderInfo();

            Tracer.WriteLine("ReaderConnection Settings loaded");
            Tracer.WriteLine(string.Format("Values-- Frequency: {0}, ProtocolType: {1}, AutoOff: {2:X}, TagSystem: {3:X}",
                connectionSettings.InterfaceType, connectionSettings.ProtocolType,
                connectionSettings.AutoOff, connectionSettings.TagSystem));

            // A non-empty profile name is appended to the reader label as "[name]:".
            if (connectionSettings.ProfileName != "")
            {
                label_ReaderText.Content += string.Format("[{0}]:", connectionSettings.ProfileName);
            }

            m_RFIDReader = new InterfaceControl(connectionSettings);

            Tracer.WriteLine("InterfaceControl initialized");

            /// support power management of RFID interface by set
            /// the AutoOff Value directly before starting thread
            /// to avoid NOK issues
            m_RFIDReader.AutoOffValue = 103;
            m_RFIDReader.SetAutoOffBeforeStart = true;

            //opening port in early case avoids DirectoryService issues
            if (!m_RFIDReader.OpenPort())
            {
                // On failure the method returns before any window is shown, any handler is hooked
                // or the communication thread is started; whether the control is removed is left
                // to the ForceRemove subscriber.
                Tracer.WriteLine("OpenPort failed. Unload control");

                MessageBox.Show(WindowOwner, "Port could not be opened.\nPlease check Reader ConnectionTool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);

                // run event handler
                if (ForceRemove != null)
                {
                    ForceRemove(this);
                }

                return;
            }

            // Shown modelessly, so loading continues while it is visible.
            m_detectingWindow = new DetectingReaderWindow();
            if (WindowOwner != null)
            {
                m_detectingWindow.Owner = WindowOwner;
            }
            m_detectingWindow.Show();

            // The handlers are subscribed before StartCommunicationThread, so results the thread
            // raises from its first commands reach them.
            m_RFIDReader.CommandResultChanged += new InterfaceControl.CommandResultEventHandler(m_RFIDReader_CommandResultChanged);
            m_RFIDReader.ReaderInformationChanged += new InterfaceControl.ReaderInformationEventHandler(m_RFIDReader_ReaderInformationChanged);

            m_RFIDReader.PreCommandExecute += new InterfaceControl.PreCommandSendEventHandler(m_RFIDReader_PreCommandExecute);

            m_RFIDReader.StartCommunicationThread(true);

            Tracer.WriteLine("InterfaceControl Communication Thread started");
            Tracer.WriteLine(string.Format("AutoOff set: {0}", m_RFIDReader.SetAutoOffBeforeStart));

            /// during startup send 3 Info commands, during search cylces
            /// maximum 2 times to stop
            m_RFIDReader.MaxFailCounter = 3;
            
            if (connectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
            {
                // in ISO64 search mode support max 20 failed attempts
                // try to find the maximum of read label
                m_RFIDReader.MaxFailCounter = 20;
            }

            //Select TELIDs Logic
            scrollViewerTELIDs.ScrollChanged += new ScrollChangedEventHandler(scrollViewerTELIDs_ScrollChanged);

            // Any exception from setting the taskbar state is swallowed, so it cannot abort the
            // rest of loading.
            try
            {
                // support TaskbarItemInfo
                if (WindowTaskbarProgress != null) WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate;
            }
            catch
            {
            }

            Tracer.WriteLine("Loaded");
        }// UserControl_Loaded

        /// <summary>
        /// disposes all objects inclusive background worker thread
        /// before closing.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Set before the closing commands are queued, so code that checks it sees the control
            // as going away from this point on.
            m_Disposing = true;

            // Command order matters: the closing steps run first and "DISPOSE" is added last, so
            // the communication thread ends only after the reader has been reset.
            List<Command> L_closeCommands = new List<Command>();
            
            if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
            {
                // UHF sequence: an extended custom close, then RF field off, then the AutoOff
                // value held in m_ReaderInfo restored with a SET request.
                L_closeCommands.Add(new Command("Custom Ext Close"
                    , m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands
                        , new byte[] { 0x01, 0x01 }), null, new ErrorHandling(true, true)));

                L_closeCommands.Add(new Command("Set RF State OFF"
                    , m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState
                        , new byte[] { StdParams.SET_byte, 0x00 }), null, new ErrorHandling(true, true)));

                L_closeCommands.Add(new Command("Set AutoOff"
                    , m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf
                        , new byte[] { StdParams.SET_byte, m_ReaderInfo.AutoOffValue }), null, new ErrorHandling(true, true)));

                // Final entry of the UHF list.
                L_closeCommands.Add(new Command("DISPOSE"));
                Tracer.WriteLine("InterfaceControl sent CMDs to turn off UHF Field, reset AutoOff & dispose communication thread");
            }
            else
            {
                // read reader sw & sn
                L_closeCommands.Add(new Command("Reader-ID"
                    , CMDs.Reader_ReadReaderID(m_RFIDReader.IsBTDevice), null, new ErrorHandling(true, true)));

                // HF sequence: read the reader ID, then write the AutoOff value from m_ReaderInfo
                // through a 3000-protocol command.
                L_closeCommands.Add(new Command("ReSet AutoOff"
                    , m_RFIDReader.get3000Command(0xF5, new byte[] { m_ReaderInfo.AutoOffValue }), null, new ErrorHandling(true, true)));

                L_closeCommands.Add(new Command("DISPOSE"));
                Tracer.WriteLine("InterfaceControl sent CMDs to turn off HF Field, reset AutoOff & dispose communication thread");
            }

            // execution of close commands (ID & UHF off)
            m_RFIDReader.StartSendingCommands(L_closeCommands);


            // Both child windows are closed only if they still exist and report not closed.
            if (m_helpWindow != null && !m_helpWindow.IsClosed)
            {
                Tracer.WriteLine("Help Window still open -> CLOSE");
                m_helpWindow.Close();
            }

            if (m_detectingWindow != null && !m_detectingWindow.IsClosed)
            {
                Tracer.WriteLine("Reader Detect Window still open -> CLOSE");
                m_detectingWindow.Close();
            }

            // Saves this control's settings under APP_NAME, the key they were loaded from.
            m_Settings.Save(APP_NAME);

            /*** Start - Support MultiAntenna ***/

            GlobalSettings.DEMOsoft_Settings globalSettings = new DEMOsoft_Settings();

            // A new settings object is built from scratch, so only the antenna mask and the beep
            // flag are set here; every other global field is saved with its default value.
            globalSettings.IND0906_ANTENNA_MASK = 0;

            // Mirrors the restore in Loaded: for example Ant1 and Ant4 checked give 0x01 | 0x08 =
            // 0x09.
            if (checkBox_Ant1.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x01;
            if (checkBox_Ant2.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x02;
            if (checkBox_Ant3.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x04;
            if (checkBox_Ant4.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x08;
            if (checkBox_Ant5.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x10;
            if (checkBox_Ant6.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x20;
            if (checkBox_Ant7.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x40;
            if (checkBox_Ant8.IsChecked.Value) globalSettings.IND0906_ANTENNA_MASK |= 0x80;

            globalSettings.BeepEnabled = m_beepEnabled;

            // Written under GLOBAL_APP_NAME, the same key UserControl_Loaded reads, so the next
            // load restores these antenna boxes.
            microsensys.DevTools.Serializer.XML.SaveSettings.Save(GLOBAL_APP_NAME, globalSettings);
            Tracer.WriteLine("Settings (Demo Global) saved");

            /*** End - Support MultiAntenna ***/

            // handlers are added again by UserControl_Loaded
            foreach (CheckBox lAntenna in new CheckBox[] { checkBox_Ant1, checkBox_Ant2, checkBox_Ant3, checkBox_Ant4, checkBox_Ant5, checkBox_Ant6, checkBox_Ant7, checkBox_Ant8 })
            {
                // Removing a new delegate instance works because delegates compare equal when
                // target and method match.
                lAntenna.Checked -= new RoutedEventHandler(checkBox_Antenna_Checked);
                lAntenna.Unchecked -= new RoutedEventHandler(checkBox_Antenna_Checked);
            }
            // Also re-added by UserControl_Loaded, so it must be removed here to avoid double
            // handling after a reload.
            scrollViewerTELIDs.ScrollChanged -= new ScrollChangedEventHandler(scrollViewerTELIDs_ScrollChanged);

            Tracer.WriteLine("Unloaded");
        }// UserControl_Unloaded
        #endregion

        /// <summary>
        /// Handler for InterfaceControl.PreCommandExecute; it can rewrite _cmd.Bytes in place, so
        /// the bytes actually sent reflect state at send time rather than when the command was
        /// queued.
        /// </summary>
        private void m_RFIDReader_PreCommandExecute(Command _cmd)
        {
            // If the queued LED command carries a byte 3 that differs from the last found
            // control's T201_LED_State, the command is rebuilt with the current state; without a
            // last found control it is sent as queued.
            if (_cmd.Name == "set TELID 201 out LED"
                && m_lastFoundControl != null
                && _cmd.Bytes[3] != m_lastFoundControl.T201_LED_State)
            {
                _cmd.Bytes.Clear();
                _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(CommandBytes.set_T201_Out_CMD, new byte[] { m_lastFoundControl.T201_LED_State }));
            }

            // First group: named custom sensor commands that are rewritten with RN16 added after
            // the existing payload.
            if (_cmd.Name == "dummy_ext"
                || _cmd.Name.StartsWith("TELID412.HT 02 sensor_")
                || _cmd.Name.StartsWith("TELID451 sensor_")
                || _cmd.Name.StartsWith("TELID441 calib1_")
                || _cmd.Name.StartsWith("TELID441 calib2_")
                || _cmd.Name.StartsWith("TELID441 calib3_")
                || _cmd.Name.StartsWith("TELID441 calib4_")
                || _cmd.Name.StartsWith("TELID441 calib5_")
                || _cmd.Name.StartsWith("TELID441 calib6_")
                || _cmd.Name.StartsWith("TELID441 sensorT_")
                || _cmd.Name.StartsWith("TELID441 sensorP-02BA_")
                || _cmd.Name.StartsWith("TELID441 sensorP-05BA_")
                || _cmd.Name.StartsWith("TELID441 sensorP-14BA_")
                || _cmd.Name.StartsWith("TELID441 sensorP-30BA_")
                || _cmd.Name.StartsWith("TELID451.2in First sensor_")
                || _cmd.Name.StartsWith("TELID451.2in Second sensor_")
                || _cmd.Name.StartsWith("TELID402.2o1i First sensor_")
                || _cmd.Name.StartsWith("TELID402.2o1i Second sensor_")
)
            {
                // Gets the plain command bytes, whatever transport framing _cmd.Bytes carries.
                List<byte> L_commandBytes = new List<byte>();

                #region Support UDP (iIDv4 command during RF Field on, except during Field off)
                // TCP and UDP readers are unwrapped through the UDP and PCan helpers; each later
                // branch runs only while the list is still empty, so the first branch that fills
                // it wins.
                if (m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                {
                    L_commandBytes.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())).ToArray());
                }
                #endregion
                // inclusive for RS232, RS485_01 & LibUSB/HID and to fill the buffer only
                if (L_commandBytes.Count == 0 && m_RFIDReader.ConnectionSettings.IsPCanReader == true)
                {
                    L_commandBytes.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }
                // For any other connection the command bytes are taken unchanged.
                if (L_commandBytes.Count == 0)
                {
                    L_commandBytes.AddRange(_cmd.Bytes.ToArray());
                }

                // Only commands longer than 16 bytes are rewritten; shorter ones go out as queued.
                if (L_commandBytes.Count > 16)
                {
                    List<Byte> L_L4payload = new List<byte>();
                    // Drops the first seven and the last two bytes, for example a 20-byte command
                    // yields indices 7 to 17, an 11-byte payload; the length gate guarantees at
                    // least eight bytes, so index 6 below exists.
                    for (int i = 7; i < L_commandBytes.Count - 2; i++)
                    {
                        L_L4payload.Add(L_commandBytes[i]);
                    }

                    // Payload byte 6 decides how RN16 is joined: zero appends it as two whole
                    // bytes, any other value bit-shifts it into the last payload byte.
                    byte shift = L_L4payload[6];

                    if (shift > 0)
                    {
                        // Worked example: RN16 {0x12,0x34}, shift 4, last byte 0xA0 gives 0x1234
                        // << 4 = 0x012340, OR 0xA00000 = 0xA12340, and the last byte is replaced
                        // by A1 23 40.
                        int result = 0;
                        //append RN16
                        result = RN16[0] * 256 + RN16[1];
                        result = result << (8 - shift);

                        result = result | (L_L4payload[L_L4payload.Count - 1] * 65536);

                        L_L4payload.RemoveAt(L_L4payload.Count - 1);

                        L_L4payload.Add((byte)((result & 0xFF0000) >> 16));
                        L_L4payload.Add((byte)((result & 0x00FF00) >> 8));
                        L_L4payload.Add((byte)((result & 0x0000FF)));
                    }
                    else
                    {
                        L_L4payload.Add(RN16[0]);
                        L_L4payload.Add(RN16[1]);
                    }

                    // Byte 5 is reset to the count of bytes after the first seven; for example 11
                    // payload bytes plus 2 RN16 bytes give 13 - 7 = 6.
                    L_L4payload[5] = (byte)(L_L4payload.Count - 7);

                    _cmd.Bytes.Clear();
                    // Re-wrapped as an iIDv4 extended direct custom command, the same form the UHF
                    // close sequence uses.
                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, L_L4payload.ToArray()));
                }
            }

            // Second group: named ISO 18000-6C and sensor commands in which RN16 overwrites fixed
            // positions instead of being appended.
            if (_cmd.Name == "dummy_ext_iso18000"
                || _cmd.Name == "ISO18000-6C_BlockWrite"
                || _cmd.Name.StartsWith("TELID412+Fuji sensor_")
				|| _cmd.Name.StartsWith("TELID412+Rocky100+TMP121 sensor_")
                || _cmd.Name.StartsWith("TELID412+Rocky100+ADS1118 sensor_")
                || _cmd.Name.StartsWith("TELID412+Rocky100+BME280 sensor_")
                || _cmd.Name.StartsWith("TELID412+Rocky100+ADXL362 sensor_")
                || _cmd.Name.StartsWith("TELID412.R sensor_")
                || _cmd.Name.StartsWith("TELID452.R sensor_")
                || _cmd.Name.StartsWith("TELID452.R.T-ADC sensor_")
                || _cmd.Name.StartsWith("TELID452.R.T-Temp sensor_")
                || _cmd.Name.StartsWith("TELID482.R sensor_")
                || _cmd.Name.StartsWith("TELID492.R calib1_")
                || _cmd.Name.StartsWith("TELID492.R calib2_")
                || _cmd.Name.StartsWith("TELID492.R sensor_")
                || _cmd.Name.StartsWith("TELID432.R calib1_")
                || _cmd.Name.StartsWith("TELID432.R calib2_")
                || _cmd.Name.StartsWith("TELID432.R sensor_")
                || _cmd.Name.StartsWith("TELID432.strip sensor_")
                || _cmd.Name.StartsWith("TELID442.R calib1_")
                || _cmd.Name.StartsWith("TELID442.R calib2_")
                || _cmd.Name.StartsWith("TELID442.R sensor_")
                || _cmd.Name.StartsWith("TELID422.R.l sensor_")
                || _cmd.Name.StartsWith("TELID422.R.uv sensor_")
                || _cmd.Name.StartsWith("TELID422.R.l.uv LUX sensor_")
                || _cmd.Name.StartsWith("TELID422.R.l.uv UVI sensor_")
                )
            {
                // Same transport unwrapping as in the first group: the first branch that fills the
                // list wins.
                List<byte> L_commandBytes = new List<byte>();
                #region Support UDP (iIDv4 command during RF Field on, except during Field off)
                if (m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                {
                    L_commandBytes.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())).ToArray());
                }
                #endregion
                // inclusive for RS232, RS485_01 & LibUSB/HID and to fill the buffer only
                if (L_commandBytes.Count == 0 && m_RFIDReader.ConnectionSettings.IsPCanReader == true)
                {
                    L_commandBytes.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }
                if (L_commandBytes.Count == 0)
                {
                    L_commandBytes.AddRange(_cmd.Bytes.ToArray());
                }

                // Same length gate and the same trimming of seven leading and two trailing bytes;
                // more than 16 bytes leaves at least eight, so indices 2 and 3 exist.
                if (L_commandBytes.Count > 16)
                {
                    List<Byte> L_ISO_part = new List<byte>();
                    for (int i = 7; i < L_commandBytes.Count - 2; i++)
                    {
                        L_ISO_part.Add(L_commandBytes[i]);
                    }

                    // Bytes 2 and 3 of the extracted part are replaced with RN16, high byte first;
                    // the length of the part does not change.
                    L_ISO_part[2] = RN16[0];
                    L_ISO_part[3] = RN16[1];

                    _cmd.Bytes.Clear();
                    // Sent under the same 0x30 prefix as the first group, but with the explicit
                    // command code pair instead of ExtendedDirectCustomCommands.
                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(0x30, new byte[] { 0xd4, 0xff }, L_ISO_part.ToArray()));
                }
            }
        } // m_RFIDReader_PreCommandExecute
    } // class TELIDUserControl
} // namespace TELIDSensorDemoControl
