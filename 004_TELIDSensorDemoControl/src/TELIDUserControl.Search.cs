/*
 * Drives the sensor search screen: the buttons and check boxes here pause, resume and configure a
 * polling loop that runs on an RFID reader, and the reader's results come back through FoundValue.
 * startSearchingForTELID builds the command list sent through m_RFIDReader.StartSendingCommands,
 * with a UHF branch and an HF branch, and button_Start_Click sends a stop list in its place.
 * CheckReaderInformation decides whether the reader can be used and shows only the antenna boxes
 * it has. The find helpers look up an existing Control4Var in panelScroll. FoundValue then writes
 * decoded readings to the control held in m_lastFoundControl and clears that field.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;
using iID3000Pro = microsensys.DevTools.Communication.Protocols.iID3000Pro;
using microsensys.DevTools.Converter;

using CustomControls;
using CustomControls.SensorControls;
using TELIDSensorDemoControl.Settings;
using TELIDSensorDemoControl.SecondaryWindows;

namespace TELIDSensorDemoControl
{
    public partial class TELIDUserControl : UserControl
    {
        /// <summary>
        /// Pauses any running search while the units dialog is open, then resumes it. The pause and
        /// resume go through the Start button's automation peer, so button_Start_Click runs exactly
        /// as if the user had pressed it twice.
        /// </summary>
        private void button_Settings_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Tracer.WriteLine("Settings [Mask] button pressed");

                // Invoking the Invoke pattern raises the Start button's Click event, which toggles
                // it between search and stop; wasOn records whether a second toggle is needed
                // afterwards.
                ButtonAutomationPeer peer = new ButtonAutomationPeer(button_Start);
                IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
                bool wasOn = false;
                // A Tag of "Pause" means a search is running. If Tag holds anything other than a
                // string, the cast throws and the catch below logs the error.
                if (((String)button_Start.Tag).CompareTo("Pause") == 0)
                {
                    invokeProv.Invoke();
                    wasOn = true;
                    Tracer.WriteLine("Procedure paused from Settings button");
                }

                SettingsWindow window = new SettingsWindow(this.m_Settings.TemperatureUnit, this.m_Settings.PressureUnit);

                if(WindowOwner!=null)
                    window.Owner = WindowOwner;

                // ShowDialog blocks until the dialog closes. The units are copied back only when
                // DialogResult is true, so cancelling leaves m_Settings unchanged.
                window.ShowDialog();
                if (window.DialogResult == true)
                {
                    // The displayed controls are cleared when either the temperature or the
                    // pressure unit differs from the current setting. Re-choosing the same units
                    // keeps them.
                    bool restart = this.m_Settings.TemperatureUnit != window.SelectedUnitTemp || this.m_Settings.PressureUnit != window.SelectedUnitPress;
                    if (restart)
                        button_Clear_Click(null,null);

                    this.m_Settings.TemperatureUnit = window.SelectedUnitTemp;
                    this.m_Settings.PressureUnit = window.SelectedUnitPress;
                }

                // The second Invoke toggles the Start button back, so the search resumes with the
                // new units already stored in m_Settings.
                if (wasOn == true)
                {
                    invokeProv.Invoke();
                    Tracer.WriteLine("Procedure re-started from Settings button");
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Toggles between stopping and starting the search. IsSearchEnabled selects the branch,
        /// and the button's Tag and Content are swapped to match the new state.
        /// </summary>
        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.IsSearchEnabled)
                {
                    Tracer.WriteLine("Pause pressed");

                    // The stop list depends on the interface type. UHF first turns RF off, with
                    // its own error handling, then reads the reader ID under the label "Stopped by
                    // user". HF only reads the ID. Any other interface type sends an empty list.
                    List<Command> stopPollCommand = new List<Command>();
                    switch (m_RFIDReader.ConnectionSettings.InterfaceType)
                    {
                        case ReaderConnectionSettings.InterfaceTypeEnum.UHF:
                            stopPollCommand.Add(new Command("Set RF State OFF", m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.GetSetRFState, new byte[] { iIDv4.StdParams.SET_byte, 0 }), null, new CommandInfo.ErrorHandling(true, true)));
                            stopPollCommand.Add(new Command("Stopped by user", iIDv4.CMDs.Reader_ReadReaderID()));
                            break;
                        case ReaderConnectionSettings.InterfaceTypeEnum.HF:
                            stopPollCommand.Add(new Command("Stopped by user", iID3000Pro.CMDs.Reader_ReadReaderID(this.m_RFIDReader.IsBTDevice)));
                            break;
                    }

                    // The stop list is passed to StartSendingCommands in the same way as the
                    // search list in startSearchingForTELID.
                    m_RFIDReader.StartSendingCommands(stopPollCommand);

                    (sender as Button).Tag = "Start";
                    (sender as Button).Content = FindResource("Play");
                    this.progressBar1.IsIndeterminate = false;
                    // Failures while setting the taskbar progress are swallowed, so they cannot
                    // stop the button state from being updated.
                    try
                    {
                        if (WindowTaskbarProgress != null)
                            this.WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.None;
                    }
                    catch
                    {
                    }
                }
                else
                {
                    Tracer.WriteLine("Play pressed");
                    (sender as Button).Tag = "Pause";
                    (sender as Button).Content = FindResource("Pause");
                    this.progressBar1.IsIndeterminate = true;
                    try
                    {
                        if (WindowTaskbarProgress != null)
                            this.WindowTaskbarProgress.ProgressState = TaskbarItemProgressState.Indeterminate;
                    }
                    catch
                    {
                    }

                    // Runs after the UI is switched to the running state. startSearchingForTELID
                    // itself rechecks IsSearchEnabled to decide whether to append the search
                    // command.
                    startSearchingForTELID();
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        private void button_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes every child of panelScroll, including all Control4Var instances. After
                // this, the find helpers return null until new controls are added.
                this.panelScroll.Children.Clear();

                Tracer.WriteLine("All controls deleted");
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// On any scroll change, the background of the most recently found control fades from gray
        /// to transparent over three seconds, if such a control is still set.
        /// </summary>
        private void scrollViewerTELIDs_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                ColorAnimation animation = new ColorAnimation();
                animation.From = Colors.Gray;
                animation.To = Colors.Transparent;
                animation.Duration = new Duration(TimeSpan.FromSeconds(3));
                // BeginAnimation replaces any running animation on the brush's Color. A failure
                // here, for example on a brush that cannot be animated, is logged by the catch.
                if (this.m_lastFoundControl != null) this.m_lastFoundControl.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Rebuilds and resends the command list, so a new antenna selection takes effect at once.
        /// </summary>
        private void checkBox_Antenna_Checked(object sender, RoutedEventArgs e)
        {
            startSearchingForTELID();
        }

        /// <summary>
        /// Checks only the antenna boxes that are visible. Hidden boxes keep their state, but
        /// CheckReaderInformation unchecks the ones beyond the reader's antenna count.
        /// </summary>
        private void button_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.checkBox_Ant1.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant1.IsChecked = true;
            }
            if (checkBox_Ant2.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant2.IsChecked = true;
            }
            if (this.checkBox_Ant3.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant3.IsChecked = true;
            }
            if (checkBox_Ant4.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant4.IsChecked = true;
            }
            if (this.checkBox_Ant5.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant5.IsChecked = true;
            }
            if (checkBox_Ant6.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant6.IsChecked = true;
            }
            if (this.checkBox_Ant7.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant7.IsChecked = true;
            }
            if (checkBox_Ant8.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant8.IsChecked = true;
            }
        }

        /// <summary>
        /// Unchecks only the visible antenna boxes. With every visible box cleared,
        /// startSearchingForTELID computes an antenna mask of 0.
        /// </summary>
        private void button_UncheckAll_Click(object sender, RoutedEventArgs e)
        {
            if (this.checkBox_Ant1.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant1.IsChecked = false;
            }
            if (checkBox_Ant2.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant2.IsChecked = false;
            }
            if (this.checkBox_Ant3.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant3.IsChecked = false;
            }
            if (checkBox_Ant4.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant4.IsChecked = false;
            }
            if (this.checkBox_Ant5.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant5.IsChecked = false;
            }
            if (checkBox_Ant6.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant6.IsChecked = false;
            }
            if (this.checkBox_Ant7.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant7.IsChecked = false;
            }
            if (checkBox_Ant8.Visibility == Visibility.Visible)
            {
                this.checkBox_Ant8.IsChecked = false;
            }
        }

        /// <summary>
        /// Builds the command list that (re)starts polling and sends it. Nothing is built or sent
        /// while the control is being disposed.
        /// </summary>
        private void startSearchingForTELID()
        {
            if (m_Disposing)
                return;

            List<Command> initSearchCommand = new List<Command>();
            if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
            {
                // Reader-ID
                if (m_ReaderInfo.HasMultipleAntenna)
                {
                    // antenna Select
                    byte antSelect = 0;
                    {
                        // Dispatcher.Invoke is synchronous, so antSelect is fully built from the
                        // check boxes before the next step reads it. Each box sets one bit. For
                        // example, with Ant1 and Ant3 checked, the mask is 0x01 | 0x04 = 0x05.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (this.checkBox_Ant1.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x01);
                            }
                            if (this.checkBox_Ant2.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x02);
                            }
                            if (this.checkBox_Ant3.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x04);
                            }
                            if (this.checkBox_Ant4.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x08);
                            }
                            if (this.checkBox_Ant5.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x10);
                            }
                            if (this.checkBox_Ant6.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x20);
                            }
                            if (this.checkBox_Ant7.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x40);
                            }
                            if (this.checkBox_Ant8.IsChecked == true)
                            {
                                antSelect = (byte)(antSelect | 0x80);
                            }
                        }), null);
                    }
                    // For PCan, TCP and UDP readers, the antenna mask is sent as the low byte of
                    // RemotePCanAddr, not as a command. That byte is written only when it differs.
                    // For example, 0x12345601 with mask 0x05 becomes 0x12345605.
                    if (m_RFIDReader.ConnectionSettings.IsPCanReader
                        || m_RFIDReader.ConnectionSettings.IsTcpReader
                        || m_RFIDReader.ConnectionSettings.IsUdpReader)
                    {
                        if ((m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFF) != antSelect)
                        {
                            m_RFIDReader.ConnectionSettings.RemotePCanAddr = (m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) | antSelect;
                        }
                    }
                    else
                    {
                        // A mask with the Ant8 bit (0x80) set gets an extra trailing 0x01
                        // parameter byte in the select command. Any other mask sends only the SET
                        // byte and the mask.
                        if ((antSelect & 0x80) != 0)
                        {
                            initSearchCommand.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", antSelect),
                                m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[] { iIDv4.StdParams.SET_byte, antSelect, 0x01 })));
                        }
                        else
                        {
                            initSearchCommand.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", antSelect),
                                m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, new byte[] { iIDv4.StdParams.SET_byte, antSelect })));
                        }
                    }
                }

                // The reader-information request is inserted at index 0, so it is sent before any
                // antenna-select command already in the list.
                initSearchCommand.Insert(0, new Command("Reader-ID", m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.GetReaderInformation, iIDv4.StdParams.GET)));
                if (this.IsSearchEnabled)
                {
                    // The wait time comes from the reader info, with a floor of 500 ms. For
                    // example, a reported 200 ms becomes 500, and 800 stays 800.
                    int maxDurationExpected_ms = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                    if (maxDurationExpected_ms < 500)
                        maxDurationExpected_ms = 500;
                    // search for a TELID
                    switch (m_ReaderInfo.SupportedUhfScan)
                    {
                        case UHFScanType.Ant_PC_RSSI:
                            initSearchCommand.Add(new Command("search for a TELID", m_RFIDReader.getv4Command(0x30, iIDv4.UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 0x01, 0x05 }), new CommandInfo.MaxWaitTime(maxDurationExpected_ms), new CommandInfo.ErrorHandling(true, false)));
                            break;
                        // Any scan type other than Ant_PC_RSSI falls through to the Ant_PC
                        // request. The two requests differ only in their last parameter byte.
                        default:
                        case UHFScanType.Ant_PC:
                            initSearchCommand.Add(new Command("search for a TELID", m_RFIDReader.getv4Command(0x30, iIDv4.UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 0x01, 0x01 }), new CommandInfo.MaxWaitTime(maxDurationExpected_ms), new CommandInfo.ErrorHandling(true, false)));
                            break;
                    }
                }
            }
            else
            {
                // Reader-ID
                initSearchCommand.Add(new Command("Reader-ID", m_RFIDReader.get3000Command(0xF6, null)));

                // HF search is a sensor data command with no explicit maximum wait time, sent
                // after the reader-ID request.
                if (this.IsSearchEnabled)
                {
                    // search for a TELID
                    initSearchCommand.Add(new Command("search for a TELID",
                        m_RFIDReader.get3000Command(iID3000Pro.Sensors.CMDs.iIDL_Sensor_CMD, iID3000Pro.Sensors.CMDs.iIDL_TELIDData_Param),
                        null,
                        new CommandInfo.ErrorHandling(true, false)));
                }
            }
            // Disposal is checked again just before sending, because it can begin while the list
            // is being built, including during the synchronous Dispatcher.Invoke. The trace line
            // below is written even when nothing is sent.
            if (!m_Disposing)
                m_RFIDReader.StartSendingCommands(initSearchCommand);

            Tracer.WriteLine("StartSendingCommands searching procedure");
        }
        /// <summary>
        /// Queues a stop-script command, with its own error handling, followed by two commands that
        /// carry only a name and no frame, all in one list.
        /// </summary>
        private void PerformStopScript()
        {
            List<Command> initSearchCommand = new List<Command>();

            initSearchCommand.Add(new Command("Stop SCRIPT", 
                m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.StopScript, iIDv4.StdParams.SET),
                null,
                new CommandInfo.ErrorHandling(true, true)));
            initSearchCommand.Add(new Command("reader Detected"));
            initSearchCommand.Add(new Command("start searching"));
            m_RFIDReader.StartSendingCommands(initSearchCommand);
        }


        /// <summary>
        /// Validates the reader after its information has been read. It returns false and stops the
        /// flow for SPC mode, an unsupported frequency, or firmware that is too old. Otherwise it
        /// updates the reader-ID label and antenna boxes on the UI thread and returns true.
        /// </summary>
        private bool CheckReaderInformation()
        {
            if (this.m_ReaderInfo.IsSpcMode)
            {
                // The message box blocks inside the synchronous Invoke until the user answers.
                // "No" cancels the reader operation and raises ForceRemove. "Yes" queues
                // PerformStopScript.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (MessageBox.Show(WindowOwner, "Reader is configured in SPC Mode.\nIf the script is running, do you wish to temporary stop the script execution and continue using the iID® DEMOsoft?", "Warning", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Unload control");
                        m_RFIDReader.CancelOperation();
                        if (ForceRemove != null) ForceRemove(this);
                    }
                    else
                    {
                        Tracer.WriteLine("Reader is configured in SPC mode. Stop Script");
                        PerformStopScript();
                    }
                }));

                // False is returned for either answer. After "Yes", the reader continues through
                // the commands that PerformStopScript queued.
                return false;
            }

            if (!m_ReaderInfo.IsFrequencyOk)
            {
                Tracer.WriteLine("Configured frequency is not supported by Reader. Unload control");
                // The reader operation is cancelled before the error is shown. ForceRemove is
                // raised only after the user closes the message box.
                this.m_RFIDReader.CancelOperation();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    MessageBox.Show(WindowOwner, "Selected Frequency is not supported.\nPlease check Reader CONNECTIONtool parameters", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    if (ForceRemove != null) ForceRemove(this);
                }));
                return false;
            }

            // Firmware checks apply only to configurations 0x98 and 0xF1; any other value passes.
            // For 0x98, index 0x02 is rejected and 0x03 accepted.
            switch (m_ReaderInfo.FwConfig)
            {
                case 0x98:
                    // 0x9803
                    if (m_ReaderInfo.FwIndex < 0x03)
                    {
                        Tracer.WriteLine("FW Version not supported. Unload control");
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(WindowOwner, "The FW Version of your reader is too old for this functionality.\n\nPlease, check for a FW Update (using our iID® Interface Configuration Tool) or contact with Example Devices Support Team", "RFID Reader not supported", MessageBoxButton.OK, MessageBoxImage.Hand);
                            if (ForceRemove != null) ForceRemove(this);
                        }));
                        return false;
                    }
                    break;
                // For 0xF1, only index 0 with a build below 0x0B is rejected. For example,
                // F1.00.0A fails, while F1.00.0B and F1.01.00 pass.
                case 0xF1:
                    // 0xF1xx
                    if (m_ReaderInfo.FwIndex <= 0x00 && m_ReaderInfo.FwBuild < 0x0B)
                    {
                        Tracer.WriteLine("FW Version not supported. Unload control");
                        Tracer.WriteLine("FW Version: " + HEXString.FromByteArray(new byte[] { (byte)m_ReaderInfo.FwConfig, (byte)m_ReaderInfo.FwIndex, (byte)m_ReaderInfo.FwBuild }, "."));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBox.Show(WindowOwner, "The FW Version of your reader is too old for this functionality.\n\nPlease, check for a FW Update (using our iID® Interface Configuration Tool) or contact with Example Devices Support Team", "RFID Reader not supported", MessageBoxButton.OK, MessageBoxImage.Hand);
                            if (ForceRemove != null) ForceRemove(this);
                        }));
                        return false;
                    }
                    break;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                this.labelReaderID.Content = string.Format("{0}", m_ReaderInfo.IdNumber);
                this.labelReaderID.Tag = m_ReaderInfo.IdNumber;
                if(m_ReaderInfo.HasMultipleAntenna)
                {
                    // A negative antenna count falls back to DefaultNumAntenna. Each further box
                    // is shown when the count exceeds its position minus one, and unchecked
                    // otherwise. This keeps boxes the reader does not have out of the mask that
                    // startSearchingForTELID builds.
                    int numOfAntenna = m_ReaderInfo.NumberOfSupportedAntenna;
                    if (numOfAntenna < 0)
                        numOfAntenna = m_ReaderInfo.DefaultNumAntenna;
                    // The antenna label, the first two boxes and the select/uncheck buttons appear
                    // only for two or more antennas. For example, a count of 4 shows Ant1 to Ant4
                    // and unchecks Ant5 to Ant8.
                    if (numOfAntenna > 1)
                    {
                        this.label_Antennas.Visibility = Visibility.Visible;
                        this.checkBox_Ant1.Visibility = Visibility.Visible;
                        this.checkBox_Ant2.Visibility = Visibility.Visible;
                        this.button_SelectAll.Visibility = Visibility.Visible;
                        this.button_UncheckAll.Visibility = Visibility.Visible;
                    }
                    if (numOfAntenna > 2)
                        this.checkBox_Ant3.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant3.IsChecked = false;

                    if (numOfAntenna > 3)
                        this.checkBox_Ant4.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant4.IsChecked = false;

                    if (numOfAntenna > 4)
                        this.checkBox_Ant5.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant5.IsChecked = false;

                    if (numOfAntenna > 5)
                        this.checkBox_Ant6.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant6.IsChecked = false;

                    if (numOfAntenna > 6)
                        this.checkBox_Ant7.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant7.IsChecked = false;

                    if (numOfAntenna > 7)
                        this.checkBox_Ant8.Visibility = Visibility.Visible;
                    else
                        this.checkBox_Ant8.IsChecked = false;
                }
            }));

            return true;
        }

        /// <summary>
        /// Finds the displayed control whose SerialNumber equals the decimal text of the number
        /// getTELID_ID derives from the UID. It throws for a UID shorter than 4 bytes and returns
        /// null when nothing matches.
        /// </summary>
        private Control4Var findCustomControl_HF(byte[] _uid)
        {
            if (_uid.Length < 4)
                throw new Exception("uid length error");
            uint telidSN = getTELID_ID(_uid);

            List<Control4Var> controlList = new List<Control4Var>();
            Control4Var retVal = null;
            // The panel is read on the UI thread, and the synchronous Invoke guarantees retVal is
            // set before it is returned.
            this.Dispatcher.Invoke(new Action(() =>
            {
                for (int i = 0; i < this.panelScroll.Children.Count; i++)
                {
                    if (this.panelScroll.Children[i] is Control4Var)
                        controlList.Add((Control4Var)this.panelScroll.Children[i]);
                }
                retVal = controlList.Find(x => (x.SerialNumber == telidSN.ToString()));
            }));
            return retVal;
        }
        /// <summary>
        /// Narrows the displayed controls step by step: those with UHF product info, then matching
        /// group, code and version, then serial number. It returns null as soon as any step leaves
        /// nothing.
        /// </summary>
        private Control4Var findCustomControl_UHF(char _pg, char _pc, char _pv, string _serNum)
        {
            List<Control4Var> controlList = new List<Control4Var>();
            Control4Var retVal = null;
            this.Dispatcher.Invoke(new Action(() =>
            {
                for (int i = 0; i < this.panelScroll.Children.Count; i++)
                {
                    if (this.panelScroll.Children[i] is Control4Var)
                        controlList.Add((Control4Var)this.panelScroll.Children[i]);
                }
                if (controlList.Count == 0) return;

                // Controls without UHF product info are removed first, so the following filters
                // can read its fields without a null check.
                controlList = controlList.FindAll(x => (x.TELID_UHF_ProductInfo != null));
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x => (x.TELID_UHF_ProductInfo.ProductGroup == _pg));
                if (controlList == null) return;
                if (controlList.Count == 0) return;
                
                controlList = controlList.FindAll(x => (x.TELID_UHF_ProductInfo.ProductCode == _pc));
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                controlList = controlList.FindAll(x => (x.TELID_UHF_ProductInfo.ProductVersion == _pv));
                if (controlList == null) return;
                if (controlList.Count == 0) return;

                if(controlList!=null)
                    retVal = controlList.Find(x => (x.SerialNumber == _serNum));
            }));
            return retVal;
        }

        /// <summary>
        /// Decodes one sensor reading according to its first byte and adds it to
        /// m_lastFoundControl, flashing the value LED. Nothing happens when no control was found
        /// before this call.
        /// </summary>
        private void FoundValue(byte[] _valueArray)
        {
            Tracer.WriteLine(string.Format("FoundValue. Length: {0}", _valueArray.Length));
            try
            {
                if (this.m_lastFoundControl != null)
                {
                    // Types 0x02 and 0x06 and any unlisted type are ignored. An empty array makes
                    // this index throw, which the catch logs together with the array bytes.
                    switch (_valueArray[0])
                    {
                        default:
                            break;
                        case 0x00:
                            Tracer.WriteLine("IO Sensor");
                            // A short IO reading is only logged here; getSensor_0 still runs and
                            // may throw, which the catch handles.
                            if (_valueArray.Length < 3)
                            {
                                Tracer.WriteLine("NOT ENOUGH BYTES RECEIVED!");
                            }
                            this.m_lastFoundControl.AddNewValues(getSensor_0(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x01:
                            Tracer.WriteLine("TEMP Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_1(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x03:
                            Tracer.WriteLine("HUMID (%) Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_3(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x04:
                            Tracer.WriteLine("PRESSURE Sensor");
                            // The pressure, multi-sensor and 0x80 decoders also take the control's
                            // Calibration, so their values depend on the control found for this
                            // reading.
                            this.m_lastFoundControl.AddNewValues(getSensor_4(this.m_lastFoundControl.Calibration, _valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x05:
                            Tracer.WriteLine("ADC Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_5(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x07:
                            Tracer.WriteLine("MAGNETIC Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_7(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x08:
                            Tracer.WriteLine("Vibration/Inclination Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_8(_valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x09:
                            Tracer.WriteLine("Multi Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_9(this.m_lastFoundControl.Calibration, _valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x80:
                            Tracer.WriteLine("Vibration/Inclination Sensor");
                            this.m_lastFoundControl.AddNewValues(getSensor_BME280(this.m_lastFoundControl.Calibration, _valueArray), m_beepEnabled);
                            StartValueLEDStoryboard();
                            break;
                        case 0x02:
                        case 0x06:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                Tracer.WriteLine(string.Format("FoundValue. {0}", HEXString.FromByteArray(_valueArray, " ")));
                Tracer.WriteLine(e.ToString());
                Tracer.WriteLine(e.StackTrace);
            }
            // Cleared whether decoding succeeded or failed, so each reading applies to at most one
            // found control. A reading that arrives without a new find is dropped.
            this.m_lastFoundControl = null;
        }
    }
}
