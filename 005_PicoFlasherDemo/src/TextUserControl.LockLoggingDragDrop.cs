using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using microsensys.DevTools;
using microsensys.DevTools.Converter;
using microsensys.DevTools.Communication.Protocols;
using microsensys.DevTools.DataStructures.UHF;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Communication.InterfaceControl;
using static microsensys.DevTools.Communication.InterfaceControl.CommandInfo;

using GlobalSettings;

using Settings = TextDemoControl.Settings;
using Variables = TextDemoControl.Variables;
using Logging = TextDemoControl.Logging;
using SecondaryWindows = TextDemoControl.SecondaryWindows;
using Functions = TextDemoControl.Functions;
using CustomControls;

using System.IO;
using System.Xml.Serialization;
using Help = TextDemoControl.Help;
using System.Runtime.InteropServices;
using CustomControls.MemoryControls;

namespace TextDemoControl
{
    /// <summary>
    /// Interaction logic for TextUserControl.xaml
    /// </summary>
    unsafe public partial class TextUserControl : UserControl
    {
        #region Public Methods

        /// <summary>
        /// This method returns an instance of the RWControl class reference with the selected parameters
        /// </summary>
        /// <param name="_operation">Read / Write</param>
        /// <param name="_operationTitle">Title of the Control item</param>
        /// <param name="_from">Offset of the first byte to Read/Write</param>
        /// <param name="_length">Length of the bytes involved during the READ/WRITE</param>
        /// <param name="_isSelected">True if the operation has to be executed, else False</param>
        /// <param name="_format">Which format has to be displayed</param>
        /// <param name="_advancedView">True if the advanced view must be enabled</param>
        /// <returns>A RWControl class reference has been add to the texdemo user control</returns>
        public RWControl addNewControl( RWOperations _operation, string _operationTitle,
                                        int _from, int _length, bool _isSelected,
                                        Formats _format, bool _advancedView )
        {
            // Create the new control
            RWControl NewRWControl = new RWControl(_operation, _operationTitle, _from, _length, _isSelected, _format);
            // Events are wired before the control joins panelScroll, so it never sits in the list
            // without its start and remove handlers.
            NewRWControl.AdvancedView = _advancedView;
            NewRWControl.StartButtonPressed += new RWControl.StartButtonPressedEventHandler(rwControl_StartButtonPressed);
            NewRWControl.RemoveButton_AddClickHandler(new RoutedEventHandler(button_RWControlRemove_Click));
            
            // Add it to the list of the RWControls
            panelScroll.Children.Add(NewRWControl);
            NewRWControl.BringIntoView();

            // return the RWControl instance
            return NewRWControl;
        }

        /// <summary>
        /// This method returns an instance of the RWControl class reference with the selected parameters
        /// </summary>
        /// <param name="_index">Index of the panelScroll children where the control has to be added</param>
        /// <param name="_operation">Read / Write</param>
        /// <param name="_operationTitle">Title of the Control item</param>
        /// <param name="_from">Offset of the first byte to Read/Write</param>
        /// <param name="_length">Length of the bytes involved during the READ/WRITE</param>
        /// <param name="_isSelected">True if the operation has to be executed, else False</param>
        /// <param name="_format">Which format has to be displayed</param>
        /// <param name="_advancedView">True if the advanced view must be enabled</param>
        /// <returns>A RWControl class reference has been add to the texdemo user control</returns>
        public RWControl insertNewControl(int _index, RWOperations _operation, string _operationTitle,
                                        int _from, int _length, bool _isSelected,
                                        Formats _format, bool _advancedView)
        {
            // Create the new control
            RWControl NewRWControl = new RWControl(_operation, _operationTitle, _from, _length, _isSelected, _format);
            // Same setup as addNewControl; only the placement differs. An _index equal to Count or
            // higher appends, and a smaller one inserts before the control at that position.
            NewRWControl.AdvancedView = _advancedView;
            NewRWControl.StartButtonPressed += new RWControl.StartButtonPressedEventHandler(rwControl_StartButtonPressed);
            NewRWControl.RemoveButton_AddClickHandler(new RoutedEventHandler(button_RWControlRemove_Click));

            // Insert it to the list of the RWControls
            if (_index <= panelScroll.Children.Count)
                panelScroll.Children.Insert(_index, NewRWControl);
            else
                panelScroll.Children.Add(NewRWControl);

            NewRWControl.BringIntoView();
            
            // return the RWControl instance
            return NewRWControl;
        }

        /// <summary>
        /// This method shows the help window
        /// </summary>
        public void ShowHelp()
        {
            // Show the help window only if it is not already open
            if (m_helpWindow != null && m_helpWindow.IsClosed == false)
                return;

            // Reaching here means no help window exists or the previous one was closed. The
            // reference is replaced, so this control keeps at most one help window open.
            m_helpWindow = new Help.WindowHelp();
            m_helpWindow.Owner = this.WindowOwner;
            m_helpWindow.Show();
        }

        #endregion

        #region Private Methods

        private void button_Help_Click(object sender, RoutedEventArgs e)
        {
            Tracer.WriteLine("Help button pressed");

            this.ShowHelp();
        }

        /// <summary>
        /// This method disables all the buttons in the main windows
        /// </summary>
        private void DisableButtons()
        {
            // Goes through the Dispatcher so it can be called from a thread other than the UI
            // thread; Invoke waits until the buttons are disabled. button_Start and panelScroll
            // are not touched here.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (button_EditControlList.IsEnabled == true) button_EditControlList.IsEnabled = false;
                if (button_Clear.IsEnabled == true) button_Clear.IsEnabled = false;
                if (button_Help.IsEnabled == true) button_Help.IsEnabled = false;
                if (button_LoadConfigFile.IsEnabled == true) button_LoadConfigFile.IsEnabled = false;
                if (button_SaveConfigFile.IsEnabled == true) button_SaveConfigFile.IsEnabled = false;
                if (button_SelectAll.IsEnabled == true) button_SelectAll.IsEnabled = false;
                if (button_UncheckAll.IsEnabled == true) button_UncheckAll.IsEnabled = false;
                if (toggleButton_Lock.IsEnabled == true) toggleButton_Lock.IsEnabled = false;
            })
            );
        }

        /// <summary>
        /// This method enables all the buttons in the main window
        /// </summary>
        private void EnableButtons()
        {
            // Also enables button_Start and panelScroll, which DisableButtons leaves alone.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (button_EditControlList.IsEnabled == false) button_EditControlList.IsEnabled = true;
                if (button_Clear.IsEnabled == false) button_Clear.IsEnabled = true;
                if (button_Help.IsEnabled == false) button_Help.IsEnabled = true;
                if (button_LoadConfigFile.IsEnabled == false) button_LoadConfigFile.IsEnabled = true;
                if (button_SaveConfigFile.IsEnabled == false) button_SaveConfigFile.IsEnabled = true;
                if (button_SelectAll.IsEnabled == false) button_SelectAll.IsEnabled = true;
                if (button_UncheckAll.IsEnabled == false) button_UncheckAll.IsEnabled = true;
                if (toggleButton_Lock.IsEnabled == false) toggleButton_Lock.IsEnabled = true;
                if (button_Start.IsEnabled == false) button_Start.IsEnabled = true;
                if (panelScroll.IsEnabled == false) panelScroll.IsEnabled = true;
            })
            );
        }

        #endregion

        #region Lock methods

        /// <summary>
        /// This method build the required commands to perform the locking operation
        /// </summary>
        private void startLockOperation(string _opName, byte[] _UID, string _tagID, int _from, int _length, bool[] _bytesToLock=null, byte _antenna=255)
        {
            // Only ISO15693 tags can be locked. The queued list is the read commands from
            // startReadOperation, then the option flag and one lock command per block, then the
            // "lock completed" marker.
            Tracer.WriteLine(string.Format("StartLock. TagFound: {0}, ID: {1}, From: {2}, Length: {3}",
                                    _opName, HEXString.FromByteArray(_UID, " "), _from, _length));

            // Initialize Variables
            m_localTempBytes.Clear();

            // blockSize is bytes per block. Offset is a count of blocks added to every computed
            // block number, not a byte offset.
            byte blockSize = 0;
            byte Offset    = 0;

            // Reset PicoTag Parameters container
            m_PicoTagParams.Reset();

            // Create list of commands to be sent to the reader
            List<Command> commandList = new List<Command>();

            // Start locking
            switch (_opName)
            {
                /// For ISO15693 transponder
                case "search for ISO15693 transponder":
                {
                    // First Start Read operation to compare the reading areas
                    commandList.AddRange(this.startReadOperation(_opName, _UID, _tagID, _from, _length, false, _antenna));

                    // Find the TAG type flag
                    byte option_flag = CustomControls.TagType.getTAGISOTypeFlag(_UID);

                    // define blockSize and Offset, according to the TAG type and Capability container
                    switch (option_flag)
                    {
                        // The option flag decides block size and block shift. The same flag is
                        // sent to the reader ahead of the lock commands.
                        case 0x81: //iID-F / iID-Tag
                            blockSize = 8;
                            if (CustomControls.TagType.is_iIDF(_UID))
                                Offset = 0;
                            else
                                Offset = 13;
                            break;
                        case 0xA0: //iID-M
                            blockSize = 8;
                            Offset = 3;
                            break;
                        default: //ST Microelectronics
                            blockSize = 4;
                            Offset = 0;
                            break;
                    }

                    // Holds block numbers in ascending order, each at most once. An empty list
                    // still queues the option flag and the marker.
                    List<byte> blocksToLock = new List<byte>();

                    // With _bytesToLock, each entry stands for one byte starting at _from, and a
                    // block is locked when any of its bytes is marked. Otherwise every block
                    // touched by bytes _from to _from+_length-1 is locked.
                    if (_bytesToLock != null)
                    {
                        // In this case, the locking operation is performed on selected bits for each byte

                        int i;

                        // Create a list of bits in the order to be locked
                        List<bool> individualBits = new List<bool>();
                        // Leading false entries align the list to the start of the block holding
                        // _from. Example: _from 6 and blockSize 4 give 2 leading entries.
                        for (i = 0; i < _from % blockSize; i++)
                            individualBits.Insert(0, false);
                        individualBits.AddRange(_bytesToLock);
                        // Pads with false up to a multiple of 8, which is also a multiple of 4.
                        // GetRange below therefore always finds a full block.
                        while (individualBits.Count % 8 != 0) // Truncate list to made its size multiple of 8
                            individualBits.Add(false);

                        // Calculate blocks to be locked
                        byte blockNumber = (byte)(_from / blockSize + Offset);
                        // Example: _from 6, blockSize 4, Offset 0, entries {T,F,F,F,F,T}. The list
                        // becomes {F,F,T,F, F,F,F,T}, so blocks 1 and 2 are locked.
                        while (individualBits.Count > 0)
                        {
                            bool[] individualBitsInCurrentBlock = individualBits.GetRange(0, blockSize).ToArray();
                            for (int j = 0; j < individualBitsInCurrentBlock.Length; j++) // For each Block 
                            {
                                if (individualBitsInCurrentBlock[j])
                                {
                                    blocksToLock.Add(blockNumber);
                                    // One marked byte is enough; stopping here adds the block only
                                    // once.
                                    break;
                                }
                            }

                            blockNumber++;
                            individualBits.RemoveRange(0, blockSize);
                        }
                    }
                    else
                    {
                        // In this case the complete block has to be locked.
                        int start = _from / blockSize;
                        // Only this branch updates m_Offset.BlockByteOffset.
                        m_Offset.BlockByteOffset = _from % blockSize;
                        // Example: _from 10, _length 12, blockSize 8, Offset 13. Bytes 10 to 21
                        // span blocks 1 to 2, shifted to 14 and 15.
                        int end = (_from + _length - 1) / blockSize;

                        // shift pointers according to the Offset
                        start += Offset;
                        end += Offset;

                        // Block numbers are sent as one byte, so the cast keeps only the low 8
                        // bits of each number.
                        for (int blockNumber = start; blockNumber <= end; blockNumber++)
                            blocksToLock.Add((byte)blockNumber);
                    }

                    // For Version 3 -> Add Command to set the Option Flag according to the Tag type
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                    {
                        // Add command to set the TAG Type flag
                        commandList.Add(new Command("setting ISO15693 Option Flag",
                                    m_RFIDReader.get3000Command(LockCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[1] { option_flag })));

                        // Add Lock commands for each block to be locked
                        foreach (byte block in blocksToLock)
                        {
                            // The flag command is queued before the lock commands. These command
                            // names repeat LockCommandNames texts as literals and must stay
                            // identical to them.
                            commandList.Add(new Command("locking ISO15693 block",
                                    m_RFIDReader.get3000Command(LockCommandBytes.ISO15693_LockBlock_CMD, new byte[1] { block })));
                        }

                    }
                    // For Version 4 -> Add Command to set the Option Flag according to the Tag type                    
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4)
                    {
                        // Add command to set the TAG Type flag
                        commandList.Add(new Command("setting ISO15693 Option Flag",
                                    m_RFIDReader.getv4Command(80,
                                        LockCommandBytes.v4_ISO15693_SetOptionFlag_CMDs,
                                        new byte[2] { StdParams.SET_byte, option_flag}))
                                        );

                        // Add Lock commands for each block to be locked
                        foreach (byte block in blocksToLock)
                        {
                            // Unlike P3000, Pv4 sends StdParams.SET_byte ahead of the flag or
                            // block number.
                            commandList.Add(new Command("locking ISO15693 block",
                                        m_RFIDReader.getv4Command(80,
                                            LockCommandBytes.v4_ISO15693_LockBlock_CMDs,
                                            new byte[2] { StdParams.SET_byte, block}))
                                        );
                        }
                    }

                    // For a protocol type other than P3000 or Pv4, no flag or lock command is
                    // queued, yet the read commands and the marker still are.
                    break ;
                }
                // Unsupported tag types queue only the marker, with m_threadOperation set to
                // LOCKING, and return before "lock completed" is added. m_localTempBytes and
                // m_PicoTagParams have already been reset by then.
                default:
                {
                    // Not supported
                    MessageBox.Show("Lock functionality is not supported for this type of TAG", "Lock Not supported!", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Tracer.WriteLine("Lock not supported");
                    
                    // Add Command to inform user about the current operation
                    commandList.Add(new Command("lock is not possible with this TAG"));

                    // Set the current thread operation
                    m_threadOperation = ThreadOperations.LOCKING;

                    // Start sending commands
                    m_RFIDReader.StartSendingCommands(commandList);
                    
                    return;
                }
            }

            // Add Command to inform user about the current operation
            commandList.Add(new Command("lock completed"));

            // Set the current thread operation
            m_threadOperation = ThreadOperations.READING_TO_COMPARE;

            // Start sending commands
            m_RFIDReader.StartSendingCommands(commandList);
        }

        /// <summary>
        /// It performs STOP SCRIPT
        /// </summary>
        private void PerformStopScript()
        {
            // Create list of commands to be sent to the reader
            List<Command> commandList = new List<Command>();
            // Add command to Stop Script
            commandList.Add(new Command("Stop Script",
                                        m_RFIDReader.getv4Command(16,
                                            Reader_CMDs.StopScript, StdParams.SET),
                                        null, new ErrorHandling(true, true)));
            // Do a reader detected to verify Tag availability
            commandList.Add(new Command("reader Detected"));
            // Start sending commands
            m_RFIDReader.StartSendingCommands(commandList);

        }

        #endregion

        #region Obtain Calculated Parameters Methods

        /// <summary>
        /// According to the _opName, the method parse the received _epcArray to obtain the required TAG information
        /// It also verify if it is necessary to prompt the user, that indicates which is the antenna that has to be used
        /// in the next command.
        /// </summary>
        /// <param name="_epcArray"></param>
        /// <param name="_opName"></param>
        /// <param name="_tagIDstr"></param>
        /// <param name="_selectedAntenna"></param>
        /// <returns>Returns a list of bytes with the Tag ID</returns>
        private List<byte> GetEPCCode(byte[] _epcArray, string _opName, out string _tagIDstr, out int _selectedAntenna)
        {
            // These are the results when nothing is chosen or parsed: an empty string,
            // int.MaxValue as antenna and an empty list.
            _tagIDstr = "";
            _selectedAntenna = int.MaxValue;

            // Create list for EPCCode and antenna
            List<byte> EPCCode = new List<byte>();

            // _epcArray needs at least one byte. A first byte above 1 opens the selection dialog;
            // anything else is parsed below according to _opName.
            if (_epcArray[0] > 1) // More than one epc found
            {
                // Show EPC Select Dialog to choose the EPC to use
                Tracer.WriteLine("More than one EPC found -> Select EPC to be used to read/write");

                // Out parameters cannot be used inside a lambda, so the dialog result goes through
                // these locals and is copied out after Invoke returns.
                int ant = int.MaxValue;
                string tagId = "";

                // The dialog must be created on the UI thread. ShowDialog inside Invoke blocks the
                // calling thread until the user closes it.
                this.Dispatcher.Invoke(new Action(() =>
                    {
                        SecondaryWindows.EPCSelectWindow EPCSelect;
                        switch (_opName)
                        {
                            case "search for UHF transponder":
                                EPCSelect = new SecondaryWindows.EPCSelectWindow(_epcArray, false, false, m_ReaderInfo.HasMultipleAntenna);
                                break;
                            case "search for UHF transponder extended":
                                EPCSelect = new SecondaryWindows.EPCSelectWindow(_epcArray, true, true, m_ReaderInfo.HasMultipleAntenna);
                                break;
                            case "search for UHF transponder IND0906":
                                EPCSelect = new SecondaryWindows.EPCSelectWindow(_epcArray, true, false, m_ReaderInfo.HasMultipleAntenna);
                                break;
                            default:
                                EPCSelect = new SecondaryWindows.EPCSelectWindow(_epcArray, false, false, m_ReaderInfo.HasMultipleAntenna);
                                break;
                        }

                        ant = int.MaxValue;

                        if (this.WindowOwner != null)
                            EPCSelect.Owner = this.WindowOwner;

                        Tracer.WriteLine("Show EPCSelect dialog");
                        EPCSelect.ShowDialog();

                        // On cancel EPCCode stays empty, tagId stays empty and ant stays
                        // int.MaxValue.
                        if (EPCSelect.DialogResult.Value)
                        {
                            // Update epc
                            EPCCode.AddRange(EPCSelect.SelectedUII);
                            tagId = EPCSelect.SelectedUIIstr;
                            ant = EPCSelect.AntennaToSelect;
                        }
                    })
                    );

                // Update Antenna
                _selectedAntenna = ant;
                _tagIDstr = tagId;
            }
            else
            {
                // One EPC Found
                // Clone EPCArray list content
                List<byte> allEPCs = new List<byte>();
                // Works on a copy, because the parsing below consumes bytes from the front with
                // RemoveAt.
                allEPCs.AddRange(_epcArray);

                // Parse data according to the _opName
                switch (_opName)
                {
                    // The layout is {search number, EPC number, EPC bytes...}, so {1, 1, 0xA1,
                    // 0xA2} yields {0xA1, 0xA2}. Unknown op names are parsed the same way.
                    case "search for UHF transponder":
                    default:
                        {
                            // Get only the EPCs
                            _selectedAntenna = int.MaxValue;

                            // Remove search number and epc number
                            allEPCs.RemoveAt(0);
                            allEPCs.RemoveAt(0);

                            EPCCode.AddRange(allEPCs.ToArray());
                            _tagIDstr = HEXString.FromByteArray(EPCCode.ToArray());
                            break;
                        }
                    // After the search number comes one group per antenna: antenna number, tag
                    // count and, when the count is above zero, a length byte and that many UII
                    // bytes. Only the first antenna that reports a tag is used.
                    case "search for UHF transponder extended":
                        {
                            _selectedAntenna = 1;
                            // Remove search number
                            allEPCs.RemoveAt(0);

                            // Example: {1, 1, 0, 2, 1, 2, 0xA1, 0xA2}. Antenna 1 reports 0 tags
                            // and antenna 2 reports UII {0xA1, 0xA2}, so _selectedAntenna becomes
                            // 2. If no antenna reports a tag, EPCCode stays empty and
                            // _selectedAntenna keeps the last antenna number read, or 1.
                            while (allEPCs.Count > 0) // for each antenna
                            {
                                _selectedAntenna = allEPCs[0];
                                allEPCs.RemoveAt(0);
                                if (allEPCs[0] > 0) // if some TAGs found
                                {
                                    allEPCs.RemoveAt(0);
                                    // Add EPC to the list - Header and Value
                                    UHF_TagUII uhfTag = new UHF_TagUII(allEPCs.GetRange(1, allEPCs[0]).ToArray());
                                    if (uhfTag.IsUID)
                                    {
                                        _tagIDstr = uhfTag.Get_UHF_TagUID().UIDString;
                                    }
                                    else
                                    {
                                        _tagIDstr = uhfTag.GetStringHEX();
                                    }
                                    EPCCode.AddRange(uhfTag.GetUIIBytes());
                                    break;
                                }
                                else
                                    allEPCs.RemoveAt(0);
                            }
                            break;
                        }
                    // Same per-antenna layout as the extended search, but the UII bytes are copied
                    // unparsed and shown as plain hex.
                    case "search for UHF transponder IND0906":
                        {
                            _selectedAntenna = 1;
                            // Remove search number
                            allEPCs.RemoveAt(0);

                            while (allEPCs.Count > 0) // for each antenna
                            {
                                _selectedAntenna = allEPCs[0];
                                allEPCs.RemoveAt(0);
                                if (allEPCs[0] > 0) // if some TAGs found
                                {
                                    allEPCs.RemoveAt(0);
                                    // Add EPC to the list
                                    EPCCode.AddRange(allEPCs.GetRange(1, allEPCs[0]));
                                    _tagIDstr = HEXString.FromByteArray(EPCCode.ToArray());
                                    break;
                                }
                                else
                                    allEPCs.RemoveAt(0);
                            }
                            break;
                        }
                }
            }
            
            return EPCCode;
        }

        #endregion

        #region Logging
        /// <summary>
        /// This method write the current logging information into a xml file
        /// </summary>
        /// <param name="controlList">Controls whose contents are logged</param>
        /// <param name="_locked">Locking state of each logged field</param>
        private void LogResult(RWControl[] controlList, bool[] _locked=null)
        {
            // Logs are written only when m_IsInitTool is set. Every normal exit sets m_loggingData
            // to null, so a record is written at most once and a new one is needed before the next
            // call.
            if ( m_IsInitTool && m_loggingData != null )
            {
                // Obtain which type of operation has been completed
                switch (Functions.RWControlFunctions.GetOperationFromControls(controlList))
                {
                    case RWOperations.READ:
                        m_loggingData.OperationType = "READ";
                        break;
                    case RWOperations.WRITE:
                    case RWOperations.CONTINUOUS_WRITE:
                        m_loggingData.OperationType = "WRITE";
                        break;
                    // Controls that are neither read nor write produce no file, and the record is
                    // discarded.
                    default:
                        m_loggingData = null;
                        return;
                }

                // XML main data
                m_loggingData.Timestamp     = DateTime.Now;
                m_loggingData.ReaderID      = m_ReaderInfo.IdNumber;
                m_loggingData.SystemMask    = m_RFIDReader.ConnectionSettings.TagSystem;

                m_loggingData.ConfigFileName    = m_DatasetParams.LastLoadedFile;
                m_loggingData.DatasetNumber     = m_DatasetParams.DatasetPointer;
                m_loggingData.DatasetsFileName  = m_DatasetParams.LastLoadedDatasetFile;

                // Logging fields
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // RWControl properties belong to the UI thread, hence the Dispatcher.Invoke.
                    // Fields are appended in controlList order.
                    foreach (RWControl rw in controlList)
                    {
                        Logging.FieldInfo fieldInfo = new Logging.FieldInfo();

                        fieldInfo.Description   = rw.Title;
                        fieldInfo.From          = rw.RWFrom;
                        fieldInfo.Length        = rw.RWLength;
                        fieldInfo.Content       = rw.ContentString;
                        fieldInfo.BytesHex      = microsensys.DevTools.Converter.HEXString.FromByteArray(rw.ContentBytes, " ");

                        m_loggingData.FieldList.Add(fieldInfo);
                    }
                }));

                // Lock states are matched to fields by index and applied only when the counts are
                // equal; otherwise no field's Locked is set here.
                if (_locked != null && ( m_loggingData.FieldList.Count == _locked.Length ))
                {
                    // Add Locking information (currently only iID TAGS supported)
                    for (int i = 0; i < _locked.Length; i++)
                        m_loggingData.FieldList[i].Locked = _locked[i];
                }

                // Construct XML file and folder name
                string fileName     = m_loggingData.TransponderID.Replace(" ", "_") + " - " + m_loggingData.Timestamp.ToString("yyyy_MM_dd__HH_mm_ss") + ".xml";
                // Creates one folder per day under the "INITtool" documents folder. The file name
                // is TransponderID with spaces turned into underscores, followed by the time to
                // the second. A second log for the same transponder in the same second gets the
                // same name, and FileMode.Create below replaces the earlier CSV.
                string folderName   = Folder.SpecialFolders.getMicrosensysDocumentsFolder("INITtool") + "\\" + m_loggingData.Timestamp.ToString("yyyy_MM_dd") + "\\";

                // Create xml daily folder if necessary
                if (Folder.Exists(folderName) == false)
                    Folder.Create(folderName);

                // Save configuration to a xml file
                Serializer.XML.SaveToXML<Logging.xmlLogging>(folderName + fileName, m_loggingData);

                // Construct CSV file and folder name
                fileName = fileName.Replace(".xml", ".csv");

                // Save csv file
                using (StreamWriter StreamCsv = new StreamWriter(System.IO.File.Open(folderName + fileName, FileMode.Create), Encoding.UTF8))
                {
                    StreamCsv.AutoFlush = true;

                    StreamCsv.WriteLine("*******************************************************");
                    StreamCsv.WriteLine("INITtool ver.: " + APPLICATION_VERSION + " logging file");
                    StreamCsv.WriteLine("*******************************************************");

                    StreamCsv.WriteLine("");
                    StreamCsv.WriteLine("");

                    StreamCsv.WriteLine("Transponder ID;" + m_loggingData.TransponderID);

                    StreamCsv.WriteLine("Timestamp;" + m_loggingData.Timestamp.ToString("yyyy-MM-dd HH:mm:ss"));

                    StreamCsv.WriteLine("");

                    StreamCsv.WriteLine("Configuration file name;" + m_loggingData.ConfigFileName);
                    StreamCsv.WriteLine("Datasets file name;" + m_loggingData.DatasetsFileName);
                    StreamCsv.WriteLine("Dataset Number;" + m_loggingData.DatasetNumber);

                    StreamCsv.WriteLine("System Mask;" + m_loggingData.SystemMask);
                    StreamCsv.WriteLine("Operation Type;" + m_loggingData.OperationType);
                    StreamCsv.WriteLine("Reader ID;" + m_loggingData.ReaderID);
                
                    StreamCsv.WriteLine("");

                    // Columns are ';'-separated with no quoting. The header and the row format
                    // below must keep the same six columns in the same order.
                    StreamCsv.WriteLine("Description;From(byte);Length(byte);Contents;Contents HEX;Locked");
                    foreach (Logging.FieldInfo entry in m_loggingData.FieldList)
                        StreamCsv.WriteLine("{0};{1};{2};{3:s};{4};{5}",
                            entry.Description, entry.From, entry.Length, entry.Content, entry.BytesHex, entry.Locked);

                    StreamCsv.Flush();
                    StreamCsv.Close();
                }
            }

            // Restore logging information
            m_loggingData = null;
        }
        #endregion

        /// <summary>
        /// This method prepares the GUI to show the datasets controls
        /// </summary>
        private void ShowDatasetsControls()
        {
            this.button_PrevDataset.Visibility      = System.Windows.Visibility.Visible;
            this.label_Dataset.Visibility           = System.Windows.Visibility.Visible;
            this.textBox_currentDataset.Visibility  = System.Windows.Visibility.Visible;
            this.label_TotalDatasets.Visibility     = System.Windows.Visibility.Visible;
            this.button_NextDataset.Visibility      = System.Windows.Visibility.Visible;
        }

        /// <summary>
        /// This method prepares the GUI to hide the datasets controls
        /// </summary>
        private void HideDatasetsControls()
        {
            // Collapsed frees the layout space, whereas Hidden would keep it.
            this.button_PrevDataset.Visibility = System.Windows.Visibility.Collapsed;
            this.label_Dataset.Visibility = System.Windows.Visibility.Collapsed;
            this.textBox_currentDataset.Visibility = System.Windows.Visibility.Collapsed;
            this.label_TotalDatasets.Visibility = System.Windows.Visibility.Collapsed;
            this.button_NextDataset.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// This method loads the content selected to the RWControls. Overload of this method
        /// </summary>
        /// <param name="_selectedDataset">Number of the Dataset to be loaded</param>
        private void LoadDatasetContentsToControls(uint _selectedDataset)
        {
            // Nothing is loaded unless datasets are present, a dataset with this number exists and
            // it has exactly one entry per control. Find returns the first dataset with a matching
            // number.
            if (m_DatasetParams.DatasetsPresent)
            {
                // Retrieve the DataSet object with number equal to _selectedDataset parameter
                Settings.DataSet ds = null;
                ds = m_DatasetParams.DatasetList.Find((set) => { return (set.DatasetNumber == _selectedDataset); });

                if (ds != null)
                {
                    // Contents are assigned by position: entry i goes to the i-th child of
                    // panelScroll.
                    if (ds.ContentList.Count != panelScroll.Children.Count)
                        return;

                    // For each control in the panel scroll
                    for (int i = 0; i < panelScroll.Children.Count; i++)
                    {
                        // Cast to rwcontrol
                        (panelScroll.Children[i] as RWControl).ContentString = ds.ContentList[i];
                    }
                }
            }
        }
        
        /// <summary>
        /// This method loads the content selected to the RWControls. Overload of this method
        /// </summary>
        /// <param name="_dataset">Dataset to be loaded</param>
        private void LoadDatasetContentsToControls(Settings.DataSet _dataset)
        {
            if (_dataset != null)
            {
                // Same count rule and positional mapping as the overload taking a dataset number.
                if (_dataset.ContentList.Count != panelScroll.Children.Count)
                    return;

                // For each control in the panel scroll
                for (int i = 0; i < panelScroll.Children.Count; i++)
                {
                    // Cast to rwcontrol
                    (panelScroll.Children[i] as RWControl).ContentString = _dataset.ContentList[i];
                }
            }
        }

        #region DRAG AND DROP

        #region ELEMENT DRAG METHODS

        /// <summary>
        /// This method sets the private variable m_isDown to true if the element clicked is under the panelScroll. 
        /// And stores the mouse position
        /// </summary>
        /// <param name="sender">panelScroll</param>
        /// <param name="e">MouseButtonEventArgs -> Which element is captured?</param>
        private void panelScroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reordering is off while m_IsInitTool is set; every drag handler below has the same
            // guard.
            if (m_IsInitTool) return;

            // It happens if elements is dragged from upper container
            if (e.Source == this.panelScroll)
                return;

            try
            {
                // Capture start point and m_isDown flag
                m_isDown = true;
                // The start point is relative to panelScroll, as is the position compared against
                // it in PreviewMouseMove.
                m_startPoint = e.GetPosition(this.panelScroll);
            }
            catch { }
        }

        /// <summary>
        /// This method sets the private variable m_isDown to false and m_isDragging to false. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void panelScroll_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_IsInitTool) return;

            // Clearing both flags ends any pending or running drag. Capture taken in
            // PreviewMouseMove is released here when the button comes up without a drop.
            m_isDown = false;
            m_isDragging = false;

            try
            {
                if (m_realDragSource != null)
                    m_realDragSource.ReleaseMouseCapture();
            }
            catch { }
        }

        /// <summary>
        /// This method handles the drag movements
        /// </summary>
        /// <param name="sender">panelScroll</param>
        /// <param name="e">MouseEventArgs</param>
        private void panelScroll_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_IsInitTool) return;

            if (m_isDown)
            {
                try
                {
                    if (m_isDragging == false)
                    {
                        Point position = e.GetPosition(this.panelScroll);

                        // A drag starts only when vertical movement exceeds horizontal movement
                        // and also exceeds the system minimum vertical drag distance.
                        if (Math.Abs( position.Y - m_startPoint.Y ) > Math.Abs( position.X - m_startPoint.X ) )
                        {
                            if ((Math.Abs(e.GetPosition(this.panelScroll).Y - m_startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)) // Vertical drag only allowed!
                            {
                                m_isDragging = true;
                                // The pressed element is kept in m_realDragSource and captures the
                                // mouse; DoDragDrop is given m_dummyDragSource instead.
                                m_realDragSource = e.Source as UIElement;
                                m_realDragSource.CaptureMouse();

                                // The "UIElement" format name must match the checks in DragEnter
                                // and Drop.
                                DataObject data = new DataObject("UIElement", e.Source, true);
                                // DoDragDrop blocks until the drop finishes or is cancelled.
                                DragDrop.DoDragDrop(m_dummyDragSource, data, DragDropEffects.Move);
                            }
                        }
                    }
                }
                catch { }
            }
        }

        #endregion

        #region DRAG / DROP METHODS

        /// <summary>
        /// This methods let the DROP the element only if a IDataObject with identifier "UIElement" is found in the DragEventArgs
        /// </summary>
        /// <param name="sender">panelScroll</param>
        /// <param name="e">DragEventArgs</param>
        private void panelScroll_DragEnter(object sender, DragEventArgs e)
        {
            if (m_IsInitTool) return;

            try
            {
                if (e.Data.GetDataPresent("UIElement"))
                {
                    e.Effects = DragDropEffects.Move;
                }
            }
            catch { }
        }

        /// <summary>
        /// This method inserts the dragged element to the first position of the current panelScroll.
        /// </summary>
        /// <param name="sender">panelScroll</param>
        /// <param name="e">DragEventArgs</param>
        private void panelScroll_Drop(object sender, DragEventArgs e)
        {
            if (m_IsInitTool) return;

            try
            {
                if (e.Data.GetDataPresent("UIElement"))
                {
                    // The drop target is looked up among the direct children of panelScroll. If
                    // e.Source is not one of them, index stays -1 and nothing moves.
                    UIElement DroppedElement = e.Source as UIElement;

                    // Identify index where the dragged element has to be positioned
                    int index = -1;
                    int position = 0;
                    foreach (UIElement child in panelScroll.Children)
                    {
                        if (child.Equals(DroppedElement))
                        {
                            index = position;
                            break;
                        }
                        position++;
                    }

                    if (index != -1)
                    {
                        // Drop it in its position
                        this.panelScroll.Children.Remove(m_realDragSource);
                        // index was taken before the removal, so the dragged control lands in the
                        // target's place. With {A, B, C}, dropping A onto C gives {B, C, A}, and
                        // dropping C onto A gives {C, A, B}.
                        this.panelScroll.Children.Insert(index, m_realDragSource);
                        
                        // Add animation Effect (from gray to transparent background color)
                        RWControl editedControl = m_realDragSource as RWControl;

                        // Color animation
                        ColorAnimation animation = new ColorAnimation();
                        animation.From      = Colors.Gray; // Last color of mouse down animation
                        animation.To        = Colors.Transparent;
                        animation.Duration  = new Duration(TimeSpan.FromMilliseconds(1000));

                        // Height Animation
                        DoubleAnimation animationHeight = new DoubleAnimation();
                        animationHeight.From        = 0.0;
                        // Height grows from 0 to the height measured before the drop. With the
                        // default HoldEnd fill, Height stays at that value after the storyboard
                        // ends.
                        animationHeight.To          = editedControl.ActualHeight;
                        animationHeight.Duration    = new Duration(TimeSpan.FromMilliseconds(500));
                        Storyboard.SetTarget(animationHeight, editedControl);
                        Storyboard.SetTargetProperty(animationHeight, new PropertyPath(RWControl.HeightProperty));
                        Storyboard storyBoard = new Storyboard();
                        storyBoard.Children.Add(animationHeight);
                        storyBoard.Begin(editedControl);

                        // Animate
                        editedControl.Background.BeginAnimation(SolidColorBrush.ColorProperty, animation);

                        // Bring to view

                        editedControl.BringIntoView();
                    }

                    // Drag state is reset whether or not the control moved.
                    m_isDown = false;
                    m_isDragging = false;
                    m_realDragSource.ReleaseMouseCapture();
                }
            }
            catch { }
        }

        /// <summary>
        /// This method scrolls the scrollviewer if the mouse is close to the upper or lower margin
        /// </summary>
        /// <param name="sender">panelScroll</param>
        /// <param name="e">DragEventArgs</param>
        private void panelScroll_DragOver(object sender, DragEventArgs e)
        {
            if (m_IsInitTool) return;

            try
            {
                double currentY = e.GetPosition(this.scrollViewerControls).Y;

                // Within 10 px of the top or bottom edge of scrollViewerControls, each DragOver
                // event scrolls 10 px, so scroll speed follows how often DragOver fires.
                double nearMarginThreshold = 10;
                double scrollStep = 10;

                if (currentY < nearMarginThreshold)
                    this.scrollViewerControls.ScrollToVerticalOffset(this.scrollViewerControls.VerticalOffset - scrollStep);
                else if (currentY > (this.scrollViewerControls.ActualHeight - nearMarginThreshold))
                    this.scrollViewerControls.ScrollToVerticalOffset(this.scrollViewerControls.VerticalOffset + scrollStep);
            }
            catch { }
        }
        #endregion
        #endregion
    }
}
