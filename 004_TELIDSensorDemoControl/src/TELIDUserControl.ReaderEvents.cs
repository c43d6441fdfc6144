/*
 * Handles reader events for the sensor-demo control and drives its command loop. When the reader
 * first reports an Ok state, a startup list of query commands is queued, followed by the "reader
 * Detected" and "start searching" markers. Each finished command comes back through
 * CommandResultChanged, which uses the operation name to store reader values, update sensor
 * controls or restart the search. FoundUID turns an HF search response into a found or new
 * Control4Var, then queues either calibration reads or a sensor value readout. Shared counters and
 * flags track repeated failures across calls, and UI changes are passed through Dispatcher.Invoke.
 */
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Converter;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CustomControls;
using CustomControls.SensorControls;
using CustomControls.SecondaryWindows;
using TELIDSensorDemoControl.Settings;
using System.Windows.Media.Animation;

namespace TELIDSensorDemoControl
{
    public partial class TELIDUserControl : UserControl
    {
        #region interface control events

        /// <summary>
        /// Runs the reader detection sequence only when the reader reports Ok and
        /// DetectionCompleted is still false. That flag is set only after the "reader Detected"
        /// marker passes CheckReaderInformation, so any Ok report that arrives before then queues
        /// the whole sequence again.
        /// </summary>
        private void m_RFIDReader_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            try
            {
                // Logs every state change, including the ones that do not start detection.
                Tracer.WriteLine(e.readerState.ToString());

                // SetReaderIdInfo runs first, so m_ReaderInfo.InterfaceType is set from the
                // connection settings before the UHF check further down reads it.
                if (e.readerState == ReaderState.Ok && !m_ReaderInfo.DetectionCompleted)
                {
                    // set known values
                    m_ReaderInfo.SetReaderIdInfo(e, m_RFIDReader.ConnectionSettings.InterfaceType);

                    // set commands for startup
                    List<Command> commands = new List<Command>();

                    // The first argument of each Command is its operation name, and
                    // CommandResultChanged switches on that exact string. Renaming a command here
                    // without changing the matching case means its result is silently ignored.
                    commands.Add(new Command
                                    (   
                                        "get HW Information",
                                        m_RFIDReader.getv4Command(16, Reader_CMDs.GetHardwareInformation, new byte[] { StdParams.GET_byte, 0x00 }),
                                        null,
                                        new CommandInfo.ErrorHandling(true, true)
                                    ));

                    // The first byte of this result is stored as m_ReaderInfo.ModeByte.
                    commands.Add(new Command
                                    (
                                        "get Reader Mode",
                                        m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1E, 0x01 }),
                                        null,
                                        new CommandInfo.ErrorHandling(true, true)
                                    ));

                    // Only firmware configs 0xF1 and 0xF3 get the button-mode query. For any other
                    // config, ConfigByte is left as it was.
                    switch (e.firmwareConfig)
                    {
                        case 0xF1: // LF/HF iID® EXR
                        case 0xF3: // UHF iID® EXR
                            commands.Add(new Command
                                            (
                                                "get Reader Button Mode",
                                                m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x0C, 0x01 }),
                                                null,
                                                new CommandInfo.ErrorHandling(true, true)
                                            ));
                            break;
                        default:
                            break;
                    }

                    // Both interface types use the same operation name but a different parameter
                    // byte (0x2D for UHF, 0x1D for HF), so either result lands in AutoOffValue.
                    // Any other interface type skips this query.
                    switch (m_RFIDReader.ConnectionSettings.InterfaceType)
                    {
                        case ReaderConnectionSettings.InterfaceTypeEnum.UHF: // UHF
                            commands.Add(new Command
                                            (
                                                "get Auto Off HF/UHF",
                                                m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x2D, 0x01 }),
                                                null,
                                                new CommandInfo.ErrorHandling(true, true)
                                            ));
                            break;
                        case ReaderConnectionSettings.InterfaceTypeEnum.HF: // HF
                            commands.Add(new Command
                                            (
                                                "get Auto Off HF/UHF",
                                                m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1D, 0x01 }),
                                                null,
                                                new CommandInfo.ErrorHandling(true, true)
                                            ));

                            break;
                        default:
                            break;
                    }

                    // get other values
                    commands.Add(new Command
                                    (
                                        "get Antenna Info",
                                        m_RFIDReader.getv4Command(16, Reader_CMDs.SelectAntenna, StdParams.GET),
                                        null,
                                        new CommandInfo.ErrorHandling(true, true)
                                    ));


                    // The UHF parameter block is requested only for UHF readers. Its result is
                    // passed to SetUhfParameters.
                    if (m_ReaderInfo.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
                    {
                        commands.Add(new Command
                                            (
                                                "get UHF parameters",
                                                m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x01, 0x40, 0x10 }),
                                                null,
                                                new CommandInfo.ErrorHandling(true, true)
                                            ));
                    }

                    // These name-only commands act as markers and must stay after every query.
                    // This way m_ReaderInfo is filled before "reader Detected" runs
                    // CheckReaderInformation, and searching starts only after that.
                    commands.Add(new Command("reader Detected"));
                    commands.Add(new Command("start searching"));

                    Tracer.WriteLine(string.Format("Reader ID: {0}", e.readerIDAsInteger));
                    Tracer.WriteLine("Reader detect commands added");

                    // Nothing is sent while the control is being disposed.
                    if(!m_Disposing)
                        m_RFIDReader.StartSendingCommands(commands);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, and detection is not retried from here.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Central handler for every finished command. A result of 0x00 is dispatched by operation
        /// name, and any other result is dispatched by its code.
        /// </summary>
        private void m_RFIDReader_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            // Filled only by the "select IND 0906 Antenna bus_" branch.
            uint antennaBusNumber;
            try
            {
                Tracer.WriteCMD_Result((byte)e.Result, e.OperationName);
                // A result of 0x00 is treated as success.
                if (e.Result == 0x00)
                {
                    // Every success except "Reader-ID" and "REPEAT_ALL" resets the wrong-state
                    // counter. The 20-error limit below therefore counts only wrong-state errors
                    // that have no real success between them. "Reader-ID" is the field-off command
                    // queued during scan pauses.
                    switch (e.OperationName)
                    {
                        case "Reader-ID":
                        case "REPEAT_ALL":
                            break;

                        default:
                            m_failWrongStateCounter = 0;
                            break;
                    }

                    switch (e.OperationName)
                    {
                        // Acknowledges the calibration start. The data is read by the next command
                        // in the list.
                        case "start get calibration":
                            {
                                break;
                            }
                        case "get HW Information":
                            {
                                // The hardware-info and UHF-parameter cases check for null data.
                                // The byte cases below index e.Data[0] directly, so null or empty
                                // data throws, and the catch block restarts searching.
                                if (e.Data != null)
                                    m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                                break;
                            }
                        case "get Reader Mode":
                            {
                                m_ReaderInfo.ModeByte = e.Data[0];
                                break;
                            }
                        case "get Reader Button Mode":
                            {
                                m_ReaderInfo.ConfigByte = e.Data[0];
                                break;
                            }
                        case "get Auto Off HF/UHF":
                            {
                                m_ReaderInfo.AutoOffValue = e.Data[0];
                                break;
                            }
                        case "get Antenna Info":
                            {
                                m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                                break;
                            }
                        case "get UHF parameters":
                            {
                                if (e.Data != null)
                                    m_ReaderInfo.SetUhfParameters(e.Data.ToArray());
                                break;
                            }
                        case "Stop SCRIPT":
                            {
                                // Stopping the script clears the stored mode byte.
                                m_ReaderInfo.ModeByte = 0x00;
                                break;
                            }
                        // Marks the control disposed and closes the tracer.
                        case "DISPOSE":
                            {
                                IsDisposed = true;
                                Tracer.WriteLine("Unloaded and \"disposed\"");
                                Tracer.Dispose();
                                break;
                            }
                        case "reader Detected":
                            {
                                Tracer.WriteLine("Reader Detect Procedure completed");
                                Tracer.WriteLine(m_ReaderInfo.ToString());

                                // If the check fails, DetectionCompleted stays false, so a later
                                // Ok reader event runs the detection sequence again.
                                if (!CheckReaderInformation())
                                {
                                    break;
                                }
                                m_ReaderInfo.DetectionCompleted = true;
                                break;
                            }
                        // Closes the "detecting" window on the UI thread. The field is cleared
                        // after Invoke returns, and searching starts in both cases.
                        case "start searching":
                            {
                                if (m_detectingWindow != null)
                                {
                                    Dispatcher.Invoke(new Action(() => {
                                        m_detectingWindow.Close();
                                    }));

                                    m_detectingWindow = null;
                                }
                                startSearchingForTELID();
                                break;
                            }
                        case "search for a TELID":
                            {
                                // Chooses how to parse the search response from the interface
                                // type: UHF goes to FoundEPCs, everything else to FoundUID.
                                if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF) // UHF
                                    FoundEPCs(e.Data);
                                else // HF
                                    FoundUID(e.Data);

                                // Clears debug text that a 0x24/0x90 failure may have set.
                                ResetTextBlockDebugInfo();
                                break;
                            }
                        case "get TELID 241 calibration":
                            {
                                // Stores the parsed calibration on the last found control and
                                // restarts the search. On the next detection of that tag
                                // Calibration is no longer null, so FoundUID goes straight to the
                                // value readout.
                                if(m_lastFoundControl != null)
                                    m_lastFoundControl.Calibration = new MSxxxx_CalibrationValues(e.Data.ToArray());

                                startSearchingForTELID();
                                break;
                            }

                        case "get TELID 243 calibration":
                            {
                                // T243CalibrationValues takes the data list itself, while the T241
                                // case above passes a copied array.
                                if(m_lastFoundControl != null)
                                    m_lastFoundControl.Calibration = new T243CalibrationValues(e.Data);

                                startSearchingForTELID();
                                break;
                            }
                        case "get Calibration values D8101A (IMMMS)":
                            {
                                // The first two data bytes are skipped. For example, 26 bytes of
                                // data become GetRange(2, 24), and only those 24 bytes are parsed.
                                if (m_lastFoundControl != null)
                                    m_lastFoundControl.Calibration = new BME280CalibrationValues(e.Data.GetRange(2,e.Data.Count-2));

                                startSearchingForTELID();
                                break;
                            }
                        case "get Weight Module calibration":
                            {
                                if(m_lastFoundControl != null)
                                    m_lastFoundControl.Calibration = new WeightCalibrationValues(e.Data);

                                startSearchingForTELID();
                                break;
                            }
                        case "get TELID sensor values":
                            {
                                // Passes the raw sensor bytes to the control logic. Searching
                                // restarts later, on the "completed" marker.
                                FoundValue(e.Data.ToArray());
                                break;
                            }
                        case "get TELID Sensor values completed":
                            {
                                // Closes the loop started in FoundUID by starting the next search.
                                startSearchingForTELID();
                                break;
                            }
                        case "Set AutoOff":
                            {
                                // Records that auto-off was applied. The flag is only ever set to
                                // true here.
                                if (!m_UhfAutoOffPerformed)
                                    m_UhfAutoOffPerformed = true;
                                break;
                            }
                        case "Custom Ext Open":
                            {
                                // A successful open resets the open-failure counter. The first two
                                // data bytes are kept in RN16, so data with fewer than two bytes
                                // throws and is caught below.
                                m_failOpenCounter = 0;

                                if (e.Data != null)
                                {
                                    RN16[0] = e.Data[0];
                                    RN16[1] = e.Data[1];

                                    Tracer.WriteLine("Custom OPEN OK ->RN16 received");
                                }
                                break;
                            }
                        case "ISO18000-6C_Open":
                            {
                                m_failOpenCounter = 0;

                                if (e.Data != null)
                                {
                                    RN16[0] = e.Data[0];
                                    RN16[1] = e.Data[1];

                                    Tracer.WriteLine("ISO18000-6C OPEN OK ->RN16 received");
                                }
                                break;
                            }
                        default:
                            {
                                // Operation names that start with "TELID4" are UHF readouts. The
                                // listed calibration prefixes go to FoundUhfCalib, and every other
                                // TELID4 name goes to FoundUHFValue along with its full name.
                                if (e.OperationName.StartsWith("TELID4"))
                                {
                                    if (e.OperationName.StartsWith("TELID412.Rfmicron calib_") || 
                                        e.OperationName.StartsWith("TELID492.R calib1_") || 
                                        e.OperationName.StartsWith("TELID492.R calib2_") || 
                                        e.OperationName.StartsWith("TELID432.R calib1_") || 
                                        e.OperationName.StartsWith("TELID432.R calib2_") || 
                                        e.OperationName.StartsWith("TELID442.R calib1_") || 
                                        e.OperationName.StartsWith("TELID442.R calib2_") ||
                                        e.OperationName.StartsWith("TELID441 calib1_") ||
                                        e.OperationName.StartsWith("TELID441 calib2_") ||
                                        e.OperationName.StartsWith("TELID441 calib3_") ||
                                        e.OperationName.StartsWith("TELID441 calib4_") ||
                                        e.OperationName.StartsWith("TELID441 calib5_") ||
                                        e.OperationName.StartsWith("TELID441 calib6_"))
                                    {
                                        FoundUhfCalib(e.OperationName, e.Data.ToArray());
                                    }
                                    else
                                    {
                                        FoundUHFValue(e.OperationName, e.Data.ToArray());
                                    }
                                }

                                // The bus number is the text after the last underscore. For
                                // "..._3", the low byte of RemotePCanAddr is replaced: 0x12345600
                                // + 3 = 0x12345603. A non-numeric suffix makes Parse throw, which
                                // the catch block handles.
                                if (e.OperationName.StartsWith("select IND 0906 Antenna bus_"))
                                {
                                    antennaBusNumber = UInt32.Parse(e.OperationName.Substring(e.OperationName.LastIndexOf('_') + 1));
                                    m_RFIDReader.ConnectionSettings.RemotePCanAddr = (m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + antennaBusNumber;
                                }
                                break;
                            }
                    }
                }
                else
                {
                    // Failure codes that are not listed here are ignored.
                    switch (e.Result)
                    {
                        // 0x25 is logged above, and no other action is taken.
                        case 0x25:
                            // search for new TELIDs, do nothing
                            break;
                        // These three codes share one counter. On the 21st in a row (counter > 20)
                        // with button mode off, the operation is cancelled and the user is warned.
                        // The control is then removed through ForceRemove if it has a handler.
                        // With button mode enabled, the counter grows but never triggers this.
                        case 0x26:
                        case 0x54:
                        case 0x56:
                            m_failWrongStateCounter++;

                            if (!m_ReaderInfo.IsButtonModeEnabled && m_failWrongStateCounter>20)
                            {
                                Tracer.WriteLine("Reader is only returning 0x26/0x54/0x56 errors. Unload control");
                                m_RFIDReader.CancelOperation();

                                Dispatcher.Invoke(new Action(() => {
                                    MessageBox.Show(WindowOwner, "microsensys RFID interface detected. Due to permanent scanning errors it seems, that there are configuration issues.\nPlease check iID® CONNECTIONtool and try again!", "Warning", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        
                                    if(ForceRemove != null)
                                        ForceRemove(this);
                                }));                    
                            }

                            break;
                        // 0xFF and 0xFE work as a pair. 0xFF arms the flag, and a later 0xFE
                        // restarts searching and clears it. A 0xFE with no 0xFF before it does
                        // nothing.
                        case 0xFF:
                            m_repeatedErrors = true;
                            break;
                        case 0xFE:
                            if (m_repeatedErrors)
                            {
                                startSearchingForTELID();
                                m_repeatedErrors = false;
                            }
                            break;
                        // These codes reset the wrong-state counter. Open commands are counted,
                        // and on the sixth failure in a row (counter > 5) the command pointer is
                        // moved to 1 and the counter is reset. Any other operation shows its debug
                        // info on the first failure.
                        case 0x24:
                        case 0x90:
                            {
                                m_failWrongStateCounter = 0;

                                if (e.OperationName == "Custom Ext Open" ||
                                    e.OperationName == "ISO18000-6C_Open")
                                {
                                    m_failOpenCounter++;

                                    if (m_failOpenCounter > 5)
                                    {
                                        m_RFIDReader.SetModifyCommandPointer(1); //pointer of OPEN command is set to 1 -> check, if there's any UHF
                                        m_failOpenCounter = 0;

                                        SetTextBlockDebugInfo(e.OperationName);
                                    }
                                }
                                else
                                {
                                    SetTextBlockDebugInfo(e.OperationName);
                                }

                                break;
                            }

                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example from empty data or a bad parse, is logged and the
                // search restarts, so one bad response does not stop the loop.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
                startSearchingForTELID();
            }
        }
        #endregion interface control events 

        
        #region data handling   
        
        /// <summary>
        /// Expects exactly 15 bytes. Bytes 0–1 are passed to the calibration command, byte 1 also
        /// selects the ID format, and byte 14 sets the wait before a value read. An 0xFF in byte 14
        /// means the tag does not support value readout.
        /// </summary>
        private void FoundUID(List<byte> _readData)
        {
            Tracer.WriteLine(string.Format("FoundUID. {0}", HEXString.FromByteArray(_readData.ToArray(), " ")));

            // During disposal, the response is logged but no commands or controls are created.
            if (m_Disposing)
                return;

            // Any length other than 15 is rejected and searching starts again.
            if (_readData.Count != 15)
            {
                Tracer.WriteLine("Not enough bytes received");
                startSearchingForTELID();
                return;
            }

            microsensys.DevTools.DataStructures.UHF.UHF_TagUID_MSS dinUidMss = null;
            byte[] uid = null;
            // If byte 1 is in 0x80–0x9F, the 12 bytes from index 2 are decoded as 6-bit ASCII into
            // a UHF_TagUID_MSS. Otherwise, the 8 bytes from index 2 are the UID, and bytes 10 and
            // 11 are logged as PC and VC.
            if (_readData[1] >= 0x80 && _readData[1]<0xA0)
            {
                dinUidMss = new microsensys.DevTools.DataStructures.UHF.UHF_TagUID_MSS(ASCII_6bit.ToASCIIString(_readData.GetRange(2, 12).ToArray(),0));
                
                Tracer.WriteLine(String.Format("PG: {0}, PC: {1}, VC: {2}, WaitTimeByte: 0x{3:X}", dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion, _readData[14]));
            }
            else
            {
                uid = _readData.GetRange(2, 8).ToArray();
                Tracer.WriteLine(String.Format("PC: 0x{0:X}, VC: 0x{1:X}, WaitTimeByte: 0x{2:X}", _readData[10], _readData[11], _readData[14]));
            }

            List<Command> commands = new List<Command>();

            StartFoundLEDStoryboard();

            // Looks for an existing control: UHF-style IDs by group, code, version and serial
            // number, and HF UIDs by UID.
            if (dinUidMss != null)
                m_lastFoundControl = findCustomControl_UHF(dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion, dinUidMss.SerNum);
            else
                m_lastFoundControl = findCustomControl_HF(uid);

            if (m_lastFoundControl != null)
            {
                // An existing control is scrolled into view on the UI thread and then marked as
                // found.
                Dispatcher.Invoke(new Action(() => { 
                    m_lastFoundControl.BringIntoView();
                }));

                m_lastFoundControl.SetFound();
            }
            else
            {
                if (dinUidMss != null)
                {
                    // New controls are created and added inside Invoke. Invoke waits for the UI
                    // thread, so m_lastFoundControl is already set when the null check below runs.
                    Dispatcher.Invoke(new Action(() => { 
                        m_lastFoundControl = new Control4Var(dinUidMss.SerNum);
                        m_lastFoundControl.SetConfigurableUnits(m_Settings.GetConfigurableUnitStrings());
                        m_lastFoundControl.SetType_T4xx(dinUidMss.ProductGroup, dinUidMss.ProductCode, dinUidMss.ProductVersion);
                        panelScroll.Children.Add(m_lastFoundControl);
                        scrollViewerTELIDs.ScrollToBottom();
                    }));
                }
                else
                {
                    Dispatcher.Invoke(new Action(() => { 
                        m_lastFoundControl = new Control4Var(String.Format("{0}", getTELID_ID(uid)));
                        m_lastFoundControl.SetConfigurableUnits(m_Settings.GetConfigurableUnitStrings());
                        // Bytes 10–13 of the response define the type of a new HF control.
                        m_lastFoundControl.SetType_T2xx(_readData.GetRange(10, 4));
                        panelScroll.Children.Add(m_lastFoundControl);
                        scrollViewerTELIDs.ScrollToBottom();
                    }));
                }
                Tracer.WriteLine("New SensorControl added");
            }

            // If the lookup found nothing and creation failed, searching starts again.
            if (m_lastFoundControl == null)
            {
                Tracer.WriteLine("Error finding/initializing control!");
                startSearchingForTELID();
                return;
            }

            // if 0xFF is returned as last byte, the response doesn't support a value readout
            if (_readData[14] == 0xFF)
            {
                // The control was still found and shown, but no calibration or value read is
                // queued.
                Tracer.WriteLine("GetSensor NOT SUPPORTED");
                startSearchingForTELID();
                return;
            }

            // get product type specific bytes (e.g. Code type, calibration values)
            if (m_lastFoundControl.TELID_HF_BytesCodes != null)
            {
                // Product code 0x28 with version 0x10 is rejected before any calibration is
                // queued.
                if (m_lastFoundControl.TELID_HF_BytesCodes.ProductCode == 0x28 && m_lastFoundControl.TELID_HF_BytesCodes.VersionCode == 0x10)
                {
                    Tracer.WriteLine("TELID® 381.3Da found -> NOT SUPPORTED in this DEMO");

                    startSearchingForTELID();
                    return;
                }

                // Each calibration read has three steps: "start get calibration" with response
                // bytes 0 and 1, a 100 ms wait, then a read whose operation name picks the parser
                // in CommandResultChanged. Each read is queued only while the control has no
                // calibration.
                switch (m_lastFoundControl.TELID_HF_BytesCodes.ProductCode)
                {
                    case 0x24: // T241
                        {
                            if (m_lastFoundControl.Calibration == null)
                            {
                                commands.Add(new Command("start get calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));

                                // Version codes 0x31 and 0x32 are parsed as T243 calibration.
                                // Every other version, listed or not, uses the T241 parser.
                                switch (m_lastFoundControl.TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 0x31:
                                    case 0x32: // T243(keller) 
                                        {
                                            Tracer.WriteLine("T243(keller) Calibration still not read -> Read T243(keller) Calibration");

                                            commands.Add(new Command("get TELID 243 calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                                            break;
                                        }
                                    case 0x11:
                                    case 0x21:
                                    case 0x22:
                                    case 0x23: // T241 
                                        {
                                            Tracer.WriteLine("T241 Calibration still not read -> Read T241 Calibration");
                                            commands.Add(new Command("get TELID 241 calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                                            break;
                                        }
                                    default:
                                        commands.Add(new Command("get TELID 241 calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                                        break;
                                }
                            }
                            break;
                        }
                    case 0x50: // T343
                        {
                            if (m_lastFoundControl.Calibration == null)
                            {
                                Tracer.WriteLine("T343(keller) Calibration still not read -> Read T343(keller) Calibration");
                                commands.Add(new Command("start get calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                commands.Add(new Command("get TELID 243 calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                            }
                            break;
                        }
                    case 0x00:
                        {
                            // D8101A
                            if (m_lastFoundControl.Calibration == null || !(m_lastFoundControl.Calibration as BME280CalibrationValues).IsValid)
                            {
                                Tracer.WriteLine("TELID D8101A (OBREVIO Admont) Calibration still not read -> Read BME280 Sensor Calibration");
                                commands.Add(new Command("start get calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                commands.Add(new Command("get Calibration values D8101A (IMMMS)", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                            }
                            break;
                        }
                    case 0x59: // T244
                        {
                            // For code 0x59, only version 0x00 reads the weight calibration.
                            if (m_lastFoundControl.TELID_HF_BytesCodes.VersionCode == 0x00 && m_lastFoundControl.Calibration == null)
                            {
                                commands.Add(new Command("start get calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                                commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                                commands.Add(new Command("get Weight Module calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                            }
                            break;
                        }
                    default:
                        break;
                }
            }

            // UHF product
            if (m_lastFoundControl.TELID_UHF_ProductInfo != null)
            {
                switch (m_lastFoundControl.TELID_UHF_ProductInfo.ProductCode)
                {
                    case 'D':
                    {
                        // Get T241 calibration, if queried for the first time.
                        if (m_lastFoundControl.Calibration == null)
                        {
                            Tracer.WriteLine("T241.03 Calibration still not read -> Read T241 Calibration");
                            commands.Add(new Command("start get calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_GetSensor_GetCalibrationParams(_readData[0], _readData[1]))));
                            commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(100)));
                            commands.Add(new Command("get TELID 241 calibration", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));
                        }

                        break;
                    }
                    default:
                        break;
                }
            }


            // When a calibration read is queued, no values are read in this pass. The calibration
            // handler restarts searching, and the next detection of this tag reads values.
            if (commands.Count > 0)
            {
                if(!m_Disposing)
                    m_RFIDReader.StartSendingCommands(commands);

                Tracer.WriteLine("Start get Calibration values");
                return;
            }

            // The wait is 10 ms per unit of byte 14. For example, 0x05 gives 50 ms and 0x14 gives
            // 200 ms. 0xFF returned earlier, so the longest wait is 254 × 10 = 2540 ms.
            commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(10 * _readData[14])));
            commands.Add(new Command("get TELID sensor values", m_RFIDReader.get3000Command(CommandBytes.get_iIDL_Sensor_CMD, CommandBytes.get_iIDL_SensorData_Param)));

            // Only product 0x20 version 0x05 gets its output LED set, using the state held by its
            // control, after the value read.
            if (m_lastFoundControl.TELID_HF_BytesCodes != null && m_lastFoundControl.TELID_HF_BytesCodes.ProductCode == 0x20 && m_lastFoundControl.TELID_HF_BytesCodes.VersionCode == 0x05)
            {
                commands.Add(new Command("set TELID 201 out LED", m_RFIDReader.get3000Command(CommandBytes.set_T201_Out_CMD, new byte[] {m_lastFoundControl.T201_LED_State})));
            }

            // An optional pause between scans. If field-off is enabled, the 0xF6 "Reader-ID"
            // command is queued before the wait, and its success does not reset the wrong-state
            // counter.
            if (m_Settings.PauseBetweenScans_ms > 0)
            {
                if (m_Settings.TurnOfFieldDuringPauseEnabled)
                    commands.Add(new Command("Reader-ID", m_RFIDReader.get3000Command(0xf6, null)));

                commands.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(m_Settings.PauseBetweenScans_ms)));
            }

            // This marker's result calls startSearchingForTELID, which starts the next scan cycle
            // after the values and the pause.
            commands.Add(new Command("get TELID Sensor values completed"));

            if(!m_Disposing)
                m_RFIDReader.StartSendingCommands(commands);

            Tracer.WriteLine("Start get Sensor values");
        }
        #endregion
    }
}
