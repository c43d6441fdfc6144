/*
 * Turns one inventory reply from the UHF reader into on-screen updates and into the next batch of
 * reader commands. FoundEPCs walks the reply one antenna block at a time and cuts out each tag's
 * PC+UII entry, dropping any RSSI bytes in front of it. It wraps each entry in a UHF_TagUII and
 * finds or creates the Control4Var that shows that tag. For each tag with an MSS UID it appends to
 * one command list: an antenna select the first time an antenna appears, one-off setup steps
 * guarded by local flags, and a read sequence chosen by product group, code and version, while a
 * few tag types take their value straight from the XPC word. The list ends with optional teardown,
 * a pause and a completion marker, and goes to m_RFIDReader.StartSendingCommands unless
 * m_Disposing is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

using microsensys.DevTools;
using microsensys.DevTools.Communication.InterfaceControl;
using CustomControls.SensorControls;
using CustomControls;
using GlobalSettings;
using microsensys.DevTools.Converter;

using microsensys.DevTools.DataStructures.UHF;
using microsensys.DevTools.DataStructures;
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace TELIDSensorDemoControl
{
    /// <summary>
    /// Interaction logic for TELIDUserControl.xaml
    /// </summary>
    public partial class TELIDUserControl : UserControl
    {


        /// <summary>
        /// Expects byte 0 to be a header byte followed by antenna blocks; an empty list fails at
        /// the first index read. The caller's list keeps its contents because parsing works on a
        /// copy. Returns without queueing anything when disposing, or when no control could be
        /// found or created for a tag. Otherwise it builds one command list, hands it to the reader
        /// unless disposal began meanwhile, and resets m_failOpenCounter.
        /// </summary>
        private void FoundEPCs(List<byte> _epcReadResponse)
        {
            // The raw reply is traced before the disposal check, so replies that arrive during
            // disposal still appear in the log.
            Tracer.WriteLine(String.Format("FoundEPCs (and PCs). {0}", HEXString.FromByteArray(_epcReadResponse.ToArray(), " ")));

            // Leaving here skips the LED, the parsing and the command list, and also leaves
            // m_failOpenCounter unchanged.
            if (m_Disposing)
                return;

            // Collects the commands for every antenna block and every tag of this reply. Nothing
            // is sent until the whole reply is parsed; the list is then passed in the order of its
            // appends.
            List<Command> commandList = new List<Command>();

            // Scratch buffer for payloads built from fixed bytes plus the tag's UII. It is cleared
            // once per tag before the product switch. Branches that build two payloads for one tag
            // clear it again in between, otherwise the second payload would start with the bytes
            // of the first.
            List<byte> customExtendedDirectCommand = new List<byte>();



            UHF_TagUII tagUii;

            // Parsing consumes bytes from the front with RemoveAt and RemoveRange, so it works on
            // this copy and _epcReadResponse is not changed.
            List<byte> responseBytes = new List<byte>();
            responseBytes.AddRange(_epcReadResponse);
            // Holds the PC+UII bytes of the current tag entry without any RSSI prefix; UHF_TagUII
            // is built from it.
            List<byte> RawTagResponse = new List<byte>();
            // Length byte of one tag entry. In Ant_PC_RSSI mode it also counts the RSSI prefix, so
            // the PC+UII part is 2 or 3 bytes shorter.
            byte numberOfBytesInUII = 0;
            // Only used to decide whether the found-LED animation starts; the per-antenna counts
            // further down drive the parsing.
            byte numberOfTagsInAntenna = _epcReadResponse[0];
            byte antennaDataCount = 0;
            byte currentAntenna = 0;

            // Declared once for the whole reply and only written in Ant_PC_RSSI mode. With other
            // scan types every control therefore receives double.MinValue. In the odd-length case
            // it keeps the previous tag's value unless the flag byte is 0x00.
            double rssiValue = double.MinValue;

            // Bit set of the antennas for which a select command is already queued in this reply.
            // Example: antennas 0x01, 0x02, then 0x01 again leave enabledAntenna at 0x03 and queue
            // two select commands, not three.
            byte enabledAntenna = 0;

            // Makes sure the auto-off step is considered at most once per reply, whatever the
            // number of tags that need it.
            bool autoOffCommandCreated = false;
            // Guards the RF-on command and its charge wait. Unlike the other flags it is reset for
            // each antenna block, so every block whose tags need the field gets its own RF-on and
            // wait after its antenna select.
            bool rfFieldEnableCommandCreated = false;

            // Set by some product branches. When it is true after all tags, the close, RF-off and
            // wait commands are appended once at the end.
            bool sensorCommandAdded = false;

            if(numberOfTagsInAntenna>0)
            {
                // Started once per reply when the header byte is non-zero, before any tag is
                // parsed.
                StartFoundLEDStoryboard();
            }

            // From here responseBytes starts with the first antenna block: an antenna byte, a tag
            // count, then that many entries.
            responseBytes.RemoveAt(0); // remove the EPC=1 bit

            // Each pass consumes one antenna block. Example in Ant_PC_RSSI mode: a reply of 02,
            // then 01 01 0E followed by 2 RSSI and 12 PC+UII bytes, then 02 01 0E followed by 2
            // RSSI and 12 PC+UII bytes, is 35 bytes. After the header each block takes 1+1+1+14 =
            // 17 bytes, so two passes empty the list and the loop ends.
            while (responseBytes.Count > 0)
            {

                //parse UII BitLength & data
                currentAntenna = responseBytes[0];
                responseBytes.RemoveAt(0);
                antennaDataCount = responseBytes[0];
                responseBytes.RemoveAt(0);

                // Reset at each new antenna block so that the tags of this block get an RF-on and
                // a charge wait after their antenna select.
                rfFieldEnableCommandCreated = false;

                // antennaDataCount entries follow the two header bytes. A count of 0 gives an
                // empty block, and the outer loop moves on to the next antenna byte.
                for (int tagCounter = 0; tagCounter < antennaDataCount; tagCounter++)
                {

                    // Cleared per entry so a tag never inherits the bytes of the previous one. If
                    // the length checks below fail, it stays empty for this entry.
                    RawTagResponse.Clear();


                    // The length byte is removed before the entry's data, so responseBytes now
                    // starts at the RSSI prefix or at the PC word.
                    numberOfBytesInUII = responseBytes[0];
                    responseBytes.RemoveAt(0);

                    // Only with Ant_PC_RSSI does the reader put signal bytes in front of each
                    // PC+UII. The even or odd entry length then tells which of two prefix layouts
                    // follows.
                    if (m_ReaderInfo.SupportedUhfScan == UHFScanType.Ant_PC_RSSI)
                    {
                        // An even length means a 2-byte RSSI prefix: 14 gives 2 RSSI bytes and 12
                        // PC+UII bytes. An odd length means a 3-byte prefix: 15 gives 3 prefix
                        // bytes and again 12 PC+UII bytes.
                        if (numberOfBytesInUII % 2 == 0)
                        {
                            // Besides rssiValue this writes the range into m_ReaderInfo.UhfRssiMax
                            // and UhfRssiMin. Every SetRssiValue call below passes that range
                            // along with the value, so the latest entry sets the range handed to
                            // all controls.
                            UhfRssiHelperClass.CalculateRssiValues(responseBytes.GetRange(0, 2).ToArray(), out rssiValue, out m_ReaderInfo.UhfRssiMax, out m_ReaderInfo.UhfRssiMin);
                            responseBytes.RemoveRange(0, 2);
                            // The PC+UII part is only copied and removed when enough bytes remain;
                            // the two RSSI bytes are removed either way.
                            if (responseBytes.Count >= numberOfBytesInUII - 2)
                            {
                                RawTagResponse.AddRange(responseBytes.GetRange(0, numberOfBytesInUII - 2));
                                responseBytes.RemoveRange(0, numberOfBytesInUII - 2);
                            }
                        }
                        else
                        {
                            // The two bytes after the first prefix byte are only converted when
                            // that first byte is 0x00. All three prefix bytes are dropped
                            // regardless.
                            if (responseBytes[0] == 0x00)
                                UhfRssiHelperClass.CalculateRssiValuesInt(responseBytes.GetRange(1, 2).ToArray(), out rssiValue);
                            responseBytes.RemoveRange(0, 3);
                            if (responseBytes.Count >= numberOfBytesInUII - 3)
                            {
                                RawTagResponse.AddRange(responseBytes.GetRange(0, numberOfBytesInUII - 3));
                                responseBytes.RemoveRange(0, numberOfBytesInUII - 3);
                            }
                        }
                    }
                    else
                    {
                        // Without RSSI the whole entry is PC+UII.
                        RawTagResponse.AddRange(responseBytes.GetRange(0, numberOfBytesInUII));
                        responseBytes.RemoveRange(0, numberOfBytesInUII);
                    }

                    // Logs the entry's index within its antenna block, not within the whole reply.
                    Tracer.WriteLine(String.Format("PC+UII [{0}]: {1}", tagCounter, HEXString.FromByteArray(RawTagResponse.ToArray(), " ")));
                    // Built from RawTagResponse with the PC word included. IsMssUID, XPC_W2 and
                    // GetUIIBytes below all come from this object.
                    tagUii = new UHF_TagUII(RawTagResponse.ToArray());

                    // Entries whose UII is not recognised as an MSS UID are traced but get no
                    // control and no commands.
                    if (tagUii.IsMssUID)
                    {
                        microsensys.DevTools.DataStructures.UHF.UHF_TagUID_MSS mssUID = tagUii.Get_UHF_TagUID_MSS();

                        // The control is looked up by product group, code, version and serial
                        // number taken from the UID.
                        Control4Var control = findCustomControl_UHF(mssUID.ProductGroup, mssUID.ProductCode, mssUID.ProductVersion, mssUID.SerNum);
                        if (control != null)
                        {
                            // The antenna is only shown when the reader has several. SetFound is
                            // called for an existing control but not for a newly created one.
                            if (m_ReaderInfo.HasMultipleAntenna)
                                control.SetAntenna(currentAntenna);

                            control.SetFound();
                            // RSSI is passed with the current range and the antenna number even on
                            // single-antenna readers, unlike SetAntenna.
                            control.SetRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);
                        }
                        else
                        {
                            Control4Var userControl = null;
                            // Dispatcher.Invoke runs the delegate on the control's dispatcher
                            // thread and waits for it to finish. userControl is therefore set when
                            // the following statement reads it, and the panel and new control are
                            // only touched on that thread.
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                userControl = new Control4Var(mssUID.SerNum);
                                // New controls are appended at the end of the panel, and the
                                // viewer scrolls so the newest tag is visible.
                                panelScroll.Children.Add(userControl);
                                scrollViewerTELIDs.ScrollToBottom();

                                if (m_ReaderInfo.HasMultipleAntenna)
                                    userControl.SetAntenna(currentAntenna);


                                userControl.SetConfigurableUnits(m_Settings.GetConfigurableUnitStrings());
                                userControl.SetType_T4xx(mssUID.ProductGroup, mssUID.ProductCode, mssUID.ProductVersion);

                                userControl.SetRssiValue(rssiValue, m_ReaderInfo.UhfRssiMin, m_ReaderInfo.UhfRssiMax, currentAntenna);

                            }), null);

                            // control is now either the found control or the one just created.
                            control = userControl;
                            Tracer.WriteLine("New SensorControl added");
                        }

                        // If neither lookup nor creation gave a control, every command queued so
                        // far for this reply is dropped, a new search starts and the method
                        // returns without sending. Past this check control is non-null for the
                        // rest of the tag.
                        if (control == null)
                        {
                            Tracer.WriteLine("Error finding/initializing control!");
                            startSearchingForTELID();
                            return;
                        }

                        // Antenna commands are queued only on multi-antenna readers, and only the
                        // first time an antenna shows up in this reply. They come before that
                        // tag's own commands, so they run ahead of its reads.
                        if (m_ReaderInfo.HasMultipleAntenna && (enabledAntenna & currentAntenna) == 0)
                        {
                            enabledAntenna |= currentAntenna;

                            // For PCan, TCP and UDP readers the select command carries only a
                            // name, built from the antenna number. Other readers get a v4
                            // SelectAntenna frame.
                            if (m_RFIDReader.ConnectionSettings.IsPCanReader || m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                            {
                                commandList.Add(new Command(String.Format("{0}{1}", "select IND 0906 Antenna bus_", currentAntenna)));
                            }
                            else
                            {
                                // When bit 0x80 of the antenna byte is set, the SelectAntenna
                                // parameters get a third byte, 0x01; otherwise they are only
                                // SET_byte and the antenna.
                                if ((currentAntenna & 0x80) != 0)
                                {
                                    commandList.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", currentAntenna), m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, currentAntenna, 0x01 })));
                                }
                                else
                                {
                                    commandList.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", currentAntenna), m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, currentAntenna })));
                                }

                                // For group 'M' code 'G' tags an extra EPC read is queued right
                                // after the select. It uses ErrorHandling(true, false) instead of
                                // the (true, true) used by most commands. This happens only on
                                // non-bus readers and only when the antenna is new in this reply.
                                if(mssUID.ProductGroup=='M'&&mssUID.ProductCode=='G')
                                { // TELID B17 T465
                                    commandList.Add(new Command("dummy search EPC", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 0x01, 0x01 }), null, new CommandInfo.ErrorHandling(true, false)));
                                }
                            }

                        }

                        // Drops the payload bytes left by the previous tag.
                        customExtendedDirectCommand.Clear();


                        // Only groups 'K' and 'M' queue sensor commands. Any other group still
                        // gets its control, RSSI and antenna select but nothing else.
                        switch (mssUID.ProductGroup)
                        {
                            case 'K': //----------------- Environment -----------------

                                // Considered for the first 'K' tag of the reply only. When
                                // m_UhfAutoOffPerformed is already true the command is skipped,
                                // but the flag is still set so later tags don't check again.
                                if (!autoOffCommandCreated)
                                {
                                    if (!m_UhfAutoOffPerformed)
                                        commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));

                                    autoOffCommandCreated = true;
                                }

                                // RF-on followed by a wait of T412_02_ChargeTime_ms, at most once
                                // per antenna block; later tags in the same block share it.
                                if (!rfFieldEnableCommandCreated)
                                {
                                    commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                    // The wait follows the RF-on directly, so the charge time
                                    // passes before the open command queued next.
                                    commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                    rfFieldEnableCommandCreated = true;
                                }

                                // Open payload: the two bytes 0x01, 0x00 followed by the tag's
                                // UII, sent with the command bytes 0xD4, 0xFF. Every group 'K' tag
                                // gets this before its product-specific reads.
                                customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                commandList.Add(new Command("ISO18000-6C_Open", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));

                                // Product codes without a case here get the open command and
                                // nothing else.
                                switch (mssUID.ProductCode)
                                {
                                    // Only the open command is queued for this code.
                                    case 'A':// T400


                                        break;
                                    //-------------- Temperature --------------
                                    case 'B':
                                        // The dummy command and the named read carry the same
                                        // payload, separated by a wait of 350. Only the second
                                        // gets the sensor name with the UII in hex.
                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(350)));
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID412.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    case 'C':
                                        //first we need to get the config memory --> for calibration values


                                        if (control != null)
                                        {
                                            // Calibration is requested while the control has none
                                            // or its calibration object reports IsValid false. The
                                            // two reads are queued ahead of the measurement, so
                                            // they come first in the list. Once the control holds
                                            // a valid object, later scans skip them.
                                            if ((control.Calibration == null || !((BME280CalibrationValues)control.Calibration).IsValid))
                                            {
                                                Tracer.WriteLine("TELID 432 calibration still not read --> Read calibration");
                                                // first get calibration


                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID432.R calib1_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0f }), null, new CommandInfo.ErrorHandling(true, true)));
                                                // The two calibration reads differ only in their
                                                // payload; both come before the setup commands
                                                // below.
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID432.R calib2_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            }

                                        }


                                        // Two setup commands, a wait of 5 and then the read,
                                        // queued in that order.
                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x72, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));

                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x21, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));

                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID432.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    //-------------- Humidity and Temperature --------------
                                    case 'D':// T442
                                        //first we need to get the config memory --> for calibration values

                                        if (control != null)
                                        {
                                            if (((control.Calibration == null || !((BME280CalibrationValues)control.Calibration).IsValid)))
                                            {
                                                Tracer.WriteLine("TELID 432 calibration still not read --> Read calibration");
                                                // first get calibration
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID442.R calib1_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0f }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID442.R calib2_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            }

                                        }


                                        // Same calibration handling and read as code 'C', but only
                                        // one setup command, with a different payload.
                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x25, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID442.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    //-------------- CO2 --------------
                                    case 'E':

                                        // Versions other than '0' and '9' get the open command and
                                        // no reads.
                                        switch (mssUID.ProductVersion)
                                        {
                                            case '0':// T452.CO2
                                                // Setup, wait of 100, then read; here the setup and
                                                // read payloads differ.
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x85, 0xE3, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID452.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x05, 0xE3, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '9':// T452.CO2/H/T
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID452.R.T-ADC sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC5, 0xE2, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true))); //first get adc values
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID452.R.T-Temp sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x81, 0xFB, 0x00, 0x06 }), null, new CommandInfo.ErrorHandling(true, true))); // then calc temperature
                                                break;
                                        }

                                        break;
                                    //-------------- Crack --------------
                                    case 'K':// T482


                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0a, 0x2d, 0x02, 0x00, 0x02 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        // Built with ErrorHandling(false, true), unlike the setup
                                        // command before it.
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID482.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0b, 0x08, 0x00, 0x00, 0x03 }), null, new CommandInfo.ErrorHandling(false, true)));

                                        break;
                                    //-------------- Rotation --------------
                                    case 'L':// T492

                                        //first we need to get the config memory --> for calibration values
                                        if (control != null)
                                        {
                                            // The same two calibration reads as codes 'C' and 'D',
                                            // under the 492 names.
                                            if (((control.Calibration == null || !((BME280CalibrationValues)control.Calibration).IsValid)))
                                            {
                                                Tracer.WriteLine("TELID 492 calibration still not read --> Read calibration");
                                                // first get calibration
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID492.R calib1_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x88, 0x00, 0x00, 0x0f }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID492.R calib2_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF },
                                                                                                                                                                 new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xE1, 0x00, 0x00, 0x04 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            }

                                        }

                                        // Setup, wait and read match code 'C' apart from the
                                        // second setup payload.
                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x72, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x25, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID492.R sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));



                                        break;
                                    //-------------- Irradiation --------------
                                    case 'M':
                                        // Versions other than '0', '1' and '2' queue no read.
                                        // Version '2' queues the reads of '1' and '0' in that
                                        // order, under the names UVI and LUX.
                                        switch (mssUID.ProductVersion)
                                        {
                                            case '0':
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID422.R.l sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC7, 0xE3, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '1':// UV
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID422.R.uv sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xD7, 0xE3, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '2'://UV/Light
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID422.R.l.uv UVI sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xD7, 0xE3, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID422.R.l.uv LUX sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xC7, 0xE3, 0x00, 0x05 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;
                                }
                                break;

                            //RFMicron
                            case 'M':
                                // Unlike group 'K' there is no shared open or RF-on step here;
                                // each code queues its own prefix.
                                switch (mssUID.ProductCode)
                                {
                                    // Codes 'K' to 'O' fall through to one break. These tags get
                                    // their control, RSSI and antenna select but no commands.
                                    case 'K'://T428.IO
                                    case 'L':

                                    case 'M':

                                    case 'N':

                                    case 'O':
                                        break;
                                    case 'A':
                                        // Version '2' queues nothing. '0' and any version without
                                        // a case share the T403 command.
                                        switch (mssUID.ProductVersion)
                                        {
                                            case '1':

                                                // The same once-per-antenna-block RF-on guard as in
                                                // group 'K'.
                                                if (!rfFieldEnableCommandCreated)
                                                {
                                                    commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                    commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                                    rfFieldEnableCommandCreated = true;
                                                }

                                                customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                // The session is opened with the UII appended to
                                                // 0x01, 0x00. This Command is created without an
                                                // ErrorHandling argument, unlike the reads that
                                                // follow.
                                                commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));


                                                // Two rounds of dummy, wait of 10, read follow. The
                                                // dummy payloads differ while the two read payloads
                                                // are identical; only the names First and Second
                                                // distinguish the reads.
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA2, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x0C, 0x00, 0x06, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID402.2o1i First sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands,
                                                                                                        new byte[] { 0x01, 0x02, 0x02, 0x00, 0x61, 0x02, 0x02, 0xE0, 0x01, 0x40 }), null, new CommandInfo.ErrorHandling(true, true)));

                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA2, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x0C, 0x00, 0x04, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));

                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID402.2o1i Second sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x61, 0x02, 0x02, 0xE0, 0x01, 0x40 }), null, new CommandInfo.ErrorHandling(true, true)));


                                                // Same as setting the flag to true; it makes sure
                                                // the close, RF-off and wait commands are appended
                                                // after all tags.
                                                if (!sensorCommandAdded)
                                                {
                                                    sensorCommandAdded = true;
                                                }

                                                break;
                                            case '2':
                                                break;
                                            default:
                                            case '0':// tmp
                                                // CommandBytes.getT403_IO_Params followed by the
                                                // UII, sent with getT403_IO_CMDs. The same three
                                                // statements appear for code 'B' and for codes 'E'
                                                // and 'F'.
                                                customExtendedDirectCommand.AddRange(CommandBytes.getT403_IO_Params);
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID403 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, CommandBytes.getT403_IO_CMDs, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }

                                        break;
                                    // Only the T403 command is queued; this code requests no RF-on
                                    // and does not set sensorCommandAdded.
                                    case 'B': // T403
                                        customExtendedDirectCommand.AddRange(CommandBytes.getT403_IO_Params);
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID403 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, CommandBytes.getT403_IO_CMDs, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // A single ReadTemperature command with the Temperature412EM
                                    // parameters and the UII. No RF-on or close is requested.
                                    case 'C':
                                        customExtendedDirectCommand.AddRange(CommandBytes.getTemperature412EM_Params);
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID412 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ReadTemperature, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                        break;
                                    // RF-on, open, dummy, wait of 10 and read, in that order. The
                                    // dummy and the read use the same payload.
                                    case 'D':

                                        if (!rfFieldEnableCommandCreated)
                                        {
                                            commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                            rfFieldEnableCommandCreated = true;
                                        }

                                        customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));

                                        commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x08, 0x04, 0xE0, 0x02, 0x53, 0x08, 0x1F, 0xB0 }), null, new CommandInfo.ErrorHandling(true, true)));
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID412.HT 02 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x08, 0x04, 0xE0, 0x02, 0x53, 0x08, 0x1F, 0xB0 }),
                                                                        null, new CommandInfo.ErrorHandling(true, true)));

                                        if (!sensorCommandAdded)
                                        {
                                            sensorCommandAdded = true;
                                        }
                                        break;
                                    // All versions of codes 'E' and 'F' end in the same T403
                                    // command, since default, '0' and '1' share one block.
                                    case 'E':
                                    case 'F':

                                        switch (mssUID.ProductVersion)
                                        {
                                            default:
                                            case '0':
                                            case '1':
                                                customExtendedDirectCommand.AddRange(CommandBytes.getT403_IO_Params);
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID403 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, CommandBytes.getT403_IO_CMDs, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;
                                    // All versions share this block. Auto-off uses the same
                                    // once-per-reply guard as group 'K'.
                                    case 'G': //T412.FRAM/ACC
                                        switch (mssUID.ProductVersion)
                                        {
                                            default:
                                            case '0':
                                            case '1':

                                                if (!autoOffCommandCreated)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));

                                                    autoOffCommandCreated = true;
                                                }

                                                // Looked up again with the same four fields that
                                                // were used for control.
                                                Control4Var control2 = findCustomControl_UHF(mssUID.ProductGroup, mssUID.ProductCode, mssUID.ProductVersion, mssUID.SerNum);

                                                // Only a null Calibration triggers the calibration
                                                // request here. Any non-null object counts as
                                                // present, with no IsValid check.
                                                if (control2.Calibration == null)
                                                {
                                                    customExtendedDirectCommand.AddRange(CommandBytes.getSensor412rfmicronCalib_Params);
                                                    customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                    commandList.Add(new Command(String.Format("{0}{1}", "TELID412.Rfmicron calib_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.GetSensorUHF, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                                    // Cleared so the value request that follows starts
                                                    // with its own parameters rather than after the
                                                    // calibration bytes.
                                                    customExtendedDirectCommand.Clear();
                                                }

                                                customExtendedDirectCommand.AddRange(CommandBytes.getSensor412rfmicronValue_Params);
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                // The value request is queued on every scan, after
                                                // the calibration request when there is one.
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412.Rfmicron sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.GetSensorUHF, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                        }
                                        break;
                                    // Version '1' queues two reads, '2' takes its value from the
                                    // XPC word, and '0' or any other version queues one read.
                                    case 'H': //T451
                                        switch (mssUID.ProductVersion)
                                        {
                                            case '1':

                                                if (!rfFieldEnableCommandCreated)
                                                {
                                                    commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                    commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                                    rfFieldEnableCommandCreated = true;
                                                }

                                                customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));

                                                // The dummy payload matches neither read. The read
                                                // named Second is queued before the one named First,
                                                // each after a wait of 10.
                                                commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x07, 0x04, 0xE0, 0x02, 0x53, 0x0C, 0x1E, 0x30 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID451.2in Second sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x07, 0x04, 0xE0, 0x02, 0x53, 0x0D, 0x1E, 0x30 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID451.2in First sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x41, 0x07, 0x04, 0xE0, 0x02, 0x53, 0x05, 0x1E, 0x30 }), null, new CommandInfo.ErrorHandling(true, true)));

                                                if (!sensorCommandAdded)
                                                {
                                                    sensorCommandAdded = true;
                                                }
                                                break;

                                            case '2':
                                                // No reader command is queued; the value travels in
                                                // the second XPC word of the inventory reply itself.
                                                if (tagUii.XPC_W2 != null)
                                                {
                                                    try
                                                    {
                                                        // The upper six bits of the first byte must equal
                                                        // 0x0C, and the low two bits plus the second byte
                                                        // form a 10-bit raw value. Example: bytes 0x0D, 0x20
                                                        // give 0x0D & 0xFC = 0x0C, raw = 1 × 256 + 32 = 288,
                                                        // and (288 − 128) × 0.161 = 25.76. Raw values run
                                                        // from 0 to 1023, so results lie between −20.608 and
                                                        // 144.095.
                                                        if ((tagUii.XPC_W2[0] & 0xFC) == 0x0C)
                                                        {
                                                            UInt32 raw_value = ((uint)tagUii.XPC_W2[0] & 0x03) * 256 + (uint)tagUii.XPC_W2[1];
                                                            double calc_value = ((int)raw_value - 128) * 0.161;

                                                            // The value goes into the control, the result log
                                                            // and the LED animation. An exception, for example
                                                            // from an XPC_W2 shorter than two bytes, is caught
                                                            // and the value is skipped.
                                                            control.AddNewValues(new double[] { calc_value }, m_beepEnabled);
                                                            TracerLogResults(new double[] { calc_value });
                                                            StartValueLEDStoryboard();
                                                        }
                                                    }
                                                    catch
                                                    {
                                                    }
                                                }
                                                // Nothing in this version sets sensorCommandAdded,
                                                // so a reply made only of such tags ends without the
                                                // close and RF-off commands.
                                                break;

                                            default:
                                            case '0':

                                                // Same once-per-reply auto-off and once-per-block
                                                // RF-on guards as in group 'K'.
                                                if (!autoOffCommandCreated)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));

                                                    autoOffCommandCreated = true;
                                                }

                                                if (!rfFieldEnableCommandCreated)
                                                {
                                                    commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                    commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                                    rfFieldEnableCommandCreated = true;
                                                }

                                                customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));

                                                commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x06, 0x04, 0xE0, 0x02, 0x2B, 0x01, 0x20 }), null, new CommandInfo.ErrorHandling(true, true))); // external connector
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID451 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x06, 0x04, 0xE0, 0x02, 0x2B, 0x01, 0x20 }), null, new CommandInfo.ErrorHandling(true, true))); // external connector


                                                if (!sensorCommandAdded)
                                                {
                                                    sensorCommandAdded = true;
                                                }
                                                break;
                                        }
                                        break;

                                    // No auto-off or RF-on is queued for this code. After the open
                                    // command the buffer is cleared and rebuilt from fixed bytes,
                                    // and the result is sent as an ISO18000_6C_Direct command;
                                    // sensorCommandAdded is set directly.
                                    case 'I': //T432.strip

                                        customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));

                                        customExtendedDirectCommand.Clear();
                                        customExtendedDirectCommand.AddRange(new byte[] { 0x00, 0xA1 });
                                        customExtendedDirectCommand.AddRange(new byte[] { 0xFF, 0xFF });
                                        customExtendedDirectCommand.AddRange(new byte[] { 0x01, });
                                        customExtendedDirectCommand.AddRange(new byte[] { 0x00, 0x00, 0x00, 0x20 });
                                        customExtendedDirectCommand.AddRange(new byte[] { 0x00, 0x01, });
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());

                                        // This payload ends with the UII, whereas the open
                                        // payloads start with 0x01, 0x00 and then the UII.
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID432.strip sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ISO18000_6C_Direct, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                        sensorCommandAdded = true;
                                        break;
                                    case 'J':
                                        // Default name, used for version '0' and any version not
                                        // listed. Only the name of the final read changes with the
                                        // version, not its bytes.
                                        string command = "TELID441 sensorP-02BA_";
                                        switch (mssUID.ProductVersion)
                                        {
                                            case '1':
                                                command = "TELID441 sensorP-05BA_";
                                                break;
                                            case '2':
                                                command = "TELID441 sensorP-14BA_";
                                                break;
                                            case '3':
                                                command = "TELID441 sensorP-30BA_";
                                                break;
                                        }

                                        // Same auto-off and RF-on guards as above, followed by the
                                        // open command.
                                        if (!autoOffCommandCreated)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));

                                            autoOffCommandCreated = true;
                                        }

                                        if (!rfFieldEnableCommandCreated)
                                        {
                                            commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                            rfFieldEnableCommandCreated = true;
                                        }

                                        customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command("Custom Ext Open", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, customExtendedDirectCommand.ToArray())));

                                        commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x04, 0x04, 0xE0, 0x02, 0x23, 0x01, 0xE0 }), null, new CommandInfo.ErrorHandling(true, true))); // external connector

                                        if (control != null)
                                        {
                                            // This code checks a different calibration type than
                                            // codes 'C', 'D' and 'L' of group 'K'. When that
                                            // calibration is missing or invalid, six reads that
                                            // differ only in their last payload byte are queued
                                            // after the first dummy.
                                            if (control.Calibration == null || !((MSxxxx_CalibrationValues)control.Calibration).IsValid)
                                            {
                                                Tracer.WriteLine("TELID 432 calibration still not read --> Read calibration");
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib1_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x20 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib2_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x40 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib3_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x60 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib4_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0x80 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib5_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0xA0 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID441 calib6_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x31, 0x04, 0x04, 0xE0, 0x02, 0x2B, 0x0A, 0xC0 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            }
                                        }

                                        commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x07, 0x04, 0xE0, 0x02, 0x23, 0x04, 0x00 }), null, new CommandInfo.ErrorHandling(true, true))); // internal temperature

                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                        // Each measurement pairs a dummy with a read after a wait
                                        // of 10. Both reads use the same payload and are told
                                        // apart only by their names.
                                        commandList.Add(new Command(String.Format("{0}{1}", "TELID441 sensorT_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x39, 0x07, 0x04, 0xE0, 0x02, 0x2F, 0x00, 0x00 }), null, new CommandInfo.ErrorHandling(true, true))); // internal temperature

                                        commandList.Add(new Command("dummy_ext", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x21, 0x07, 0x04, 0xE0, 0x02, 0x23, 0x05, 0x00 }), null, new CommandInfo.ErrorHandling(true, true))); // light value
                                        commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(10)));
                                        commandList.Add(new Command(String.Format("{0}{1}", command, HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x02, 0x02, 0x00, 0x39, 0x07, 0x04, 0xE0, 0x02, 0x2F, 0x00, 0x00 }), null, new CommandInfo.ErrorHandling(true, true))); // light value


                                        if (!sensorCommandAdded)
                                        {
                                            sensorCommandAdded = true;
                                        }

                                        // Cleared each time this tag's commands are queued;
                                        // control is non-null here because of the check after the
                                        // lookup.
                                        control.T441_TBytes = null;

                                        break;
                                    // All versions of code 'P' share one block.
                                    case 'P':
                                        switch (mssUID.ProductVersion)
                                        {//T434.148, T440.157

                                            default:
                                            case '0':
                                            case '1':

                                                if (!autoOffCommandCreated)
                                                {
                                                    if (!m_UhfAutoOffPerformed)
                                                        commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));

                                                    autoOffCommandCreated = true;
                                                }

                                                //config for distance enable
                                                customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                                customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                                commandList.Add(new Command("ISO18000-6C_Open", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));
                                                // Two block writes with a wait of 320 between them,
                                                // then the read right after the second write with no
                                                // wait. No RF-on is queued for this code.
                                                commandList.Add(new Command("ISO18000-6C_BlockWrite", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA6, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x00, 0x03, 0x10, 0x11, 0x00, 0x00, 0x81, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));

                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(320)));
                                                commandList.Add(new Command("ISO18000-6C_BlockWrite", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA6, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x20, 0x02, 0x61, 0x00, 0x00, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412+Fuji sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x0F, 0x31, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));


                                                if (!sensorCommandAdded)
                                                {
                                                    sensorCommandAdded = true;
                                                }

                                                break;
                                        }
                                        break;
                                    // Same XPC formula as code 'H' version '2', but the value only
                                    // goes to the control, with no result log or LED.
                                    case 'Y'://T431

                                        if (tagUii.XPC_W2 != null)
                                        {
                                            try
                                            {
                                                if ((tagUii.XPC_W2[0] & 0xFC) == 0x0C)
                                                {
                                                    UInt32 raw_value = ((uint)tagUii.XPC_W2[0] & 0x03) * 256 + (uint)tagUii.XPC_W2[1];
                                                    double calc_value = ((int)raw_value - 128) * 0.161;

                                                    control.AddNewValues(new double[] { calc_value }, m_beepEnabled);
                                                }
                                            }
                                            catch
                                            {
                                            }
                                        }
                                        break;
                                    // Auto-off, RF-on and the open command come first for every
                                    // version; versions other than '0' to '3' stop there.
                                    case 'Z'://T830, T834, T836

                                        if (!autoOffCommandCreated)
                                        {
                                            if (!m_UhfAutoOffPerformed)
                                                commandList.Add(new Command("Set AutoOff", m_RFIDReader.getv4Command(0x10, Reader_CMDs.AutoOffUhf, CommandBytes.setAutoOffUhfParams), null, new CommandInfo.ErrorHandling(true, true)));
                                            autoOffCommandCreated = true;
                                        }


                                        if (!rfFieldEnableCommandCreated)
                                        {
                                            commandList.Add(new Command("Set RF State ON", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                            commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(m_Settings.T412_02_ChargeTime_ms)));
                                            rfFieldEnableCommandCreated = true;
                                        }


                                        customExtendedDirectCommand.AddRange(new byte[] { 0x01, 0x00 });
                                        customExtendedDirectCommand.AddRange(tagUii.GetUIIBytes());
                                        commandList.Add(new Command("ISO18000-6C_Open", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, customExtendedDirectCommand.ToArray()), null, new CommandInfo.ErrorHandling(true, true)));

                                        switch (mssUID.ProductVersion)
                                        {
                                            case '0':
                                                // The dummy and the named read carry identical
                                                // payloads, 350 apart.
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(350)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412+Rocky100+TMP121 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0x01, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '1':
                                                // Here the setup and read payloads differ, with a
                                                // wait of 100 between them.
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x81, 0xFA, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412+Rocky100+ADS1118 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x01, 0xFA, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '2':
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0x74, 0x22, 0x00, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412+Rocky100+BME280 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x00, 0xF7, 0x00, 0x00, 0x04 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                break;
                                            case '3':// Acceleration
                                                // Setup payload, read payload and
                                                // ErrorHandling(false, true) on the read match code
                                                // 'K' of group 'K'.
                                                commandList.Add(new Command("dummy_ext_iso18000", m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0A, 0x2D, 0x02, 0x00, 0x02 }), null, new CommandInfo.ErrorHandling(true, true)));
                                                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(5)));
                                                commandList.Add(new Command(String.Format("{0}{1}", "TELID412+Rocky100+ADXL362 sensor_", HEXString.FromByteArray(tagUii.GetUIIBytes())), m_RFIDReader.getv4Command(0x30, new byte[] { 0xD4, 0xFF }, new byte[] { 0x01, 0xA1, 0xFF, 0xFF, 0x03, 0x00, 0x0b, 0x08, 0x00, 0x00, 0x03 }), null, new CommandInfo.ErrorHandling(false, true)));
                                                break;
                                        }

                                        if (!sensorCommandAdded)
                                        {
                                            sensorCommandAdded = true;
                                        }
                                        break;
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
            }

            // Appended once after all tags, so the close command follows the last tag's reads
            // rather than each tag's. The field is then switched off, followed by a wait of 100.
            if (sensorCommandAdded)
            {
                commandList.Add(new Command("Custom Ext Close", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ExtendedDirectCustomCommands, new byte[] { 0x01, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));

                commandList.Add(new Command("Set RF State OFF", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
                commandList.Add(new Command("WAIT", null, new CommandInfo.FixedWaitTime(100)));
            }

            //-----------------------------------------------
            if (m_Settings.PauseBetweenScans_ms > 0)
            {
                // With a positive pause the field is switched off first when
                // TurnOfFieldDuringPauseEnabled is set. This can add a second RF-off after the one
                // above.
                if (m_Settings.TurnOfFieldDuringPauseEnabled)
                {
                    commandList.Add(new Command("Set RF State OFF", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetSetRFState, new byte[] { StdParams.SET_byte, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
                }

                // Wait of PauseBetweenScans_ms. With 0 or less, neither this wait nor the RF-off
                // before it is queued.
                commandList.Add(new Command("WAIT", new CommandInfo.FixedWaitTime(m_Settings.PauseBetweenScans_ms)));
            }
            // Name-only marker, appended last in every list that reaches this point.
            commandList.Add(new Command("get TELID Sensor values completed"));

            // Checked again because this is the last step before sending. A disposal that began
            // while the list was built leaves the list unsent.
            if (!m_Disposing)
            {
                m_RFIDReader.StartSendingCommands(commandList);
            }


            // Reset whenever parsing reaches the end, even when the list was not sent because of
            // disposal.
            m_failOpenCounter = 0;

            // Written after StartSendingCommands returns, or after the send was skipped.
            Tracer.WriteLine("Start get Sensor values");
        }
    }
}
