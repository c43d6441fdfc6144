using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using CustomControls;
using MaskControls = CustomControls.MaskControls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TextDemoControl
{
    public partial class TextUserControl
    {
        #region Function Declarations and Methodsets

        /// <summary>
        /// Returns each operation that is still active to idle and resets it. The idle change runs
        /// on the UI thread; Reset runs afterwards on the calling thread, once Dispatcher.Invoke
        /// has returned.
        /// </summary>
        private void ResetOperationVariables()
        {
            if (m_ControlsOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(() => m_ControlsOperation.SetCurrentIdle()));
                m_ControlsOperation.Reset();
            }
            if (m_PackedOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(() => m_PackedOperation.SetControlsIdle()));
                m_PackedOperation.Reset();
            }
        }

        /// <summary>
        /// The active operation is marked running on the UI thread before its tag search is queued.
        /// DisableButtons runs even when neither operation is active.
        /// </summary>
        private void StartProcedure()
        {
            Tracer.WriteLine("StartProcedure");
            if (m_ControlsOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(()=>m_ControlsOperation.SetCurrentRunning()));
                startSearchingForTAG();
            }
            if (m_PackedOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(() => m_PackedOperation.SetControlsRunning()));
                startSearchingForTAG();
            }
            DisableButtons();
            Tracer.WriteLine("Procedure started");
        }

        /// <summary>
        /// The flag is set before CancelOperation is called, so it is already true while the reader
        /// cancels. After that, active operations go back to idle the same way as in
        /// ResetOperationVariables.
        /// </summary>
        private void PerformUserStop()
        {
            m_stoppedByUser = true;
            m_RFIDReader.CancelOperation();

            if (m_ControlsOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(()=>m_ControlsOperation.SetCurrentIdle()));
                m_ControlsOperation.Reset();
            }
            if (m_PackedOperation.IsActive)
            {
                Dispatcher.Invoke(new Action(()=>m_PackedOperation.SetControlsIdle()));
                m_PackedOperation.Reset();
            }
        }

        /// <summary>
        /// The whole body runs through Dispatcher.Invoke, so this can be called from a non-UI
        /// thread. Both operations are reset whether or not they were active.
        /// </summary>
        private void ProcessCompleted()
        {
            Dispatcher.Invoke(new Action(()=>
            {
                Tracer.WriteLine("ProcessCompleted");
                progressBar1.IsIndeterminate = false;
                button_Start.Tag = "Start";
                button_Start.Content = FindResource("Play");
    
    
                EnableButtons();
                Tracer.WriteLine("Buttons enabled");
    
                // The dataset pointer moves forward by one after every completed process, not only
                // for some tools.
                m_ControlsOperation.Reset();
                m_PackedOperation.Reset();
                // select a new dataset --> only necessary if INITTool
                m_DatasetParams.DatasetPointer = m_DatasetParams.DatasetPointer + 1;
                LoadDatasetContentsToControls(m_DatasetParams.CurrentDataset);
                Tracer.WriteLine("Next Dataset selected if INITTool");
            }));
        }

        /// <summary>
        /// Builds one dataset per non-empty line, in file order, with IDs starting at 1. Each line
        /// is split on ';' into ContentList. For the lines "a;b", "", "c" the result is dataset 1
        /// {a, b} and dataset 2 {c}. A whitespace-only line is not skipped. Exceptions from
        /// File.OpenRead reach the caller.
        /// </summary>
        private List<Settings.DataSet> GetDatasetsFromFile(string fileName)
        {
            using StreamReader file = new StreamReader(System.IO.File.OpenRead(fileName)); // closed when the method returns or fails

            if (file != null)
            {
                string line;
                List<string[]> splitLines = new List<string[]>();

                while (!file.EndOfStream)
                {
                    line = file.ReadLine();
                    if (line != "")
                        splitLines.Add(line.Split(';'));
                }
                Tracer.WriteLine("Lines saved in String");

                List<Settings.DataSet> datasets = new List<Settings.DataSet>();

                for (int i = 0; i < splitLines.Count; i++)
                {
                    datasets.Add(new Settings.DataSet((uint)(i + 1)));
                    datasets[datasets.Count - 1].ContentList.AddRange(splitLines[i]);
                }
                Tracer.WriteLine("Dataset list initialized");
                return datasets;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the line has no ';' (fewer than two cells). Otherwise returns every
        /// field, including empty ones: "a;;c" gives "a", "", "c", and "a;" gives "a", "".
        /// </summary>
        public string[] GetFieldsInCSVLine(string _csvLine)
        {
            // One more cell than there are separators.
            int cellCnt = _csvLine.Count(c => c == ';') + 1;
            if (cellCnt < 2) return null;

            List<string> Fields = new List<string>();
            List<int> Positions = new List<int>();

            int lastPos = -1;
            bool endFound = false;

            // Collecting positions of Separators
            while (!endFound)
            {
                // The search starts at lastPos + 1, so the first search begins at index 0 and
                // later searches begin just past the previous separator.
                lastPos = _csvLine.IndexOf(";", lastPos + 1);
                if (lastPos != -1)
                {
                    //Added another Separator
                    Positions.Add(lastPos);
                }
                else
                    //last Separator Position found
                    endFound = true; //End of Line
            }

            // Collectiong fields
            Fields.Add(_csvLine.Substring(0, Positions[0]));
            // Takes the text between each pair of neighbouring separators. For "a;b;c" the
            // positions are [1, 3], which yields "a" and "b" here.
            for (int i = 1; i < Positions.Count; i++)
            {
                Fields.Add(_csvLine.Substring(Positions[i - 1] + 1, Positions[i] - Positions[i - 1] - 1));
            }

            // The loop above yields one field fewer than cellCnt. This adds the text after the
            // last separator, for example "c" in "a;b;c".
            if (Fields.Count != cellCnt)
            {
                Fields.Add(_csvLine.Substring((Positions[Positions.Count - 1] + 1)));
            }
            return Fields.ToArray();
        }

        #endregion

        /// <summary>
        /// Queues the tag search for the current interface. The fail counter and buffered bytes are
        /// cleared first, so results from an earlier run do not carry over. If no branch matches,
        /// for example a protocol that is neither P3000 nor Pv4, the list holds only REPEAT_ALL.
        /// </summary>
        private void startSearchingForTAG()
        {
            m_threadOperation = ThreadOperations.SEARCHING_TAG;
            Tracer.WriteLine("ThreadOperation = SEARCHING_TAG");
            m_failCounter = 0;
            m_localTempBytes.Clear();

            List<Command> commandList = new List<Command>();

            #region Identify Reader

            if (m_RFIDReader.ConnectionSettings.InterfaceType == ReaderConnectionSettings.InterfaceTypeEnum.UHF)
            {
                if (m_ReaderInfo.HasMultipleAntenna)
                {
                    if (m_RFIDReader.ConnectionSettings.IsPCanReader || m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                    {
                        // setze IND 0906 Antenna_ID zu Reader-ID, wenn erforderlich
                        if ((m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFF) != 0xFF)
                        {
                            // Keeps the upper 24 bits and forces the low byte to 0xFF, for example
                            // 0x00001203 becomes 0x000012FF. startReadOperation writes the found
                            // tag's antenna into this low byte, so it is set back to 0xFF here
                            // before each new search.
                            m_RFIDReader.ConnectionSettings.RemotePCanAddr = (m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + 255u;
                        }
                    }
                }
                commandList.Add(new Command("reading Reader-ID", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));
                // The reader's EPC read duration has a floor of 500 ms: 300 becomes 500, while 800
                // stays 800.
                int getUidWaitTime = m_ReaderInfo.GetMaxReadEpcDuration_ms();
                if (getUidWaitTime < 500)
                    getUidWaitTime = 500; // minimum = 500 ms
                // These three command names are the same literal strings startReadOperation
                // switches on. A name changed in only one place leaves that case unmatched there.
                switch (m_ReaderInfo.SupportedUhfScan)
                {
                    case CustomControls.UHFScanType.Standard:
                        commandList.Add(new Command("search for UHF transponder", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ReadEPCCode, StdParams.GET), new CommandInfo.MaxWaitTime(getUidWaitTime), new CommandInfo.ErrorHandling(false, true)));
                        break;
                    case CustomControls.UHFScanType.Ant:
                        // Networked readers (PCAN, TCP, UDP) pick the antenna through the address
                        // low byte set above, so only the other multi-antenna readers get a select
                        // command. Readers with 8 or more antennas get one extra payload byte.
                        if (m_ReaderInfo.HasMultipleAntenna && !m_RFIDReader.ConnectionSettings.IsPCanReader && !m_RFIDReader.ConnectionSettings.IsTcpReader && !m_RFIDReader.ConnectionSettings.IsUdpReader)  // no parameter for PCAN, TCP/IP, UCP from uFR side
                        {
                            // select Antenna IND 0906
                            if (m_ReaderInfo.NumberOfSupportedAntenna >= 8)
                                commandList.Add(new Command("select IND 0906 Antenna_", m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 255, 1 })));
                            else
                                commandList.Add(new Command("select IND 0906 Antenna_", m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 255 })));
                        }
                        // search for any Tag IND 0906
                        commandList.Add(new Command("search for UHF transponder IND0906", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 1 }), new CommandInfo.MaxWaitTime(getUidWaitTime), new CommandInfo.ErrorHandling(false, true)));
                        break;
                    default:
                        if (m_ReaderInfo.HasMultipleAntenna && !m_RFIDReader.ConnectionSettings.IsPCanReader && !m_RFIDReader.ConnectionSettings.IsTcpReader && !m_RFIDReader.ConnectionSettings.IsUdpReader)  // no parameter for PCAN, TCP/IP, UCP from uFR side
                        {
                            // select Antenna
                            if (m_ReaderInfo.NumberOfSupportedAntenna >= 8)
                                commandList.Add(new Command("select IND 0906 Antenna_", m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 255, 1 })));
                            else
                                commandList.Add(new Command("select IND 0906 Antenna_", m_RFIDReader.getv4Command(0x10, Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, 255 })));
                        }
                        // search for any Tag
                        commandList.Add(new Command("search for UHF transponder extended", m_RFIDReader.getv4Command(0x30, UHF_CMDs.ReadEPCCode, new byte[] { 0x09, 1, 1 }), new CommandInfo.MaxWaitTime(getUidWaitTime), new CommandInfo.ErrorHandling(false, true)));
                        break;
                }
            }
            else
            {
                // A transponder family is searched only when its bit is set in TagSystem. The
                // order of the list sets the search order.
                switch (m_RFIDReader.ConnectionSettings.ProtocolType)
                {
                    // The reader ID query comes first, ahead of every transponder search.
                    case (int)ProtocolTypes.P3000: // protocol 3000
                        commandList.Add(new Command("reading Reader-ID", m_RFIDReader.get3000Command(0xF6, null)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO15693) != 0)
                            commandList.Add(new Command("search for ISO15693 transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getISO15693_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO14443B) != 0)
                            commandList.Add(new Command("search for ISO14443-B transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getISO14443B_CMD, new byte[1]), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_iIDL) != 0)
                            commandList.Add(new Command("search for iID-L transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getIIDL_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_iIDG) != 0)
                            commandList.Add(new Command("search for iID-G transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getIIDG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ICODE) != 0)
                            commandList.Add(new Command("search for ICODE transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getICODE_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_PICOTAG) != 0)
                            commandList.Add(new Command("search for inside contactless pico-TAG transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getPicoTAG_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_iIDD) != 0)
                            commandList.Add(new Command("search for iID-D transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getIIDD_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_LEGIC) != 0)
                            commandList.Add(new Command("search for LEGIC transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getLEGIC_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO14443A) != 0)
                            commandList.Add(new Command("search for ISO14443-A transponder", m_RFIDReader.get3000Command(ScanCommandBytes.getISO14443A_CMD, null), null, new CommandInfo.ErrorHandling(false, true)));
                        break;

                    // Only five families are searched over iIDv4. LEGIC uses 0x70 while the others
                    // use 0x50.
                    case (int)ProtocolTypes.Pv4: // protocol iIDv4
                        commandList.Add(new Command("reading Reader-ID", m_RFIDReader.getv4Command(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO15693) != 0)
                            commandList.Add(new Command("search for ISO15693 transponder", m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO15693_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO14443A) != 0)
                            commandList.Add(new Command("search for ISO14443-A transponder", m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443A_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_ISO14443B) != 0)
                            commandList.Add(new Command("search for ISO14443-B transponder", m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_ISO14443B_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_iIDG) != 0)
                            commandList.Add(new Command("search for iID-G transponder", m_RFIDReader.getv4Command(0x50, ScanCommandBytes.getHF_iIDG_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        if ((m_RFIDReader.ConnectionSettings.TagSystem & MaskControls.MaskValues.Mask_LEGIC) != 0)
                            commandList.Add(new Command("search for LEGIC transponder", m_RFIDReader.getv4Command(0x70, ScanCommandBytes.getLEGIC_UID_CMDs, StdParams.GET), null, new CommandInfo.ErrorHandling(false, true)));
                        break;

                }
            }
            #endregion
            // Added last, so it follows every search command in the list.
            commandList.Add(new Command("REPEAT_ALL"));
            m_RFIDReader.StartSendingCommands(commandList);
            Tracer.WriteLine("StartSendingCommands searching procedure");
        }
    }
}
