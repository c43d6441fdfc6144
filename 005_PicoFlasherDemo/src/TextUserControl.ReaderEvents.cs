/*
 * Runs the RFID reader side of the text demo control. When a reader attaches it runs reader
 * detection. It routes successful command results to reader info, to the transponder-found events,
 * or to the handler for the current m_threadOperation. It also rewrites outgoing commands in
 * place. Failing results update LastResult, the search failure counter, user-stop handling and
 * error messages. The write, compare and lock handlers fill m_localTempBytes,
 * m_localBytesToComplete and m_PicoTagParams; m_RFIDReader_PreCommandExecute reads them to merge
 * tag bytes into partial first and last blocks and to set PicoTAG/iID-G option bits.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.Protocols;
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools;
using CustomControls;
using CustomControls.MemoryControls;
using TextDemoControl.Variables;
using TextDemoControl.Functions;
using TextDemoControl.Logging;

namespace TextDemoControl
{
    /// <summary>
    /// Interaction logic for TextUserControl.xaml
    /// </summary>
    public partial class TextUserControl : UserControl
    {
        /// <summary>
        /// Handles results of the write procedure by operation name. The offset and complete-block
        /// reads must fill the two buffers before m_RFIDReader_PreCommandExecute rebuilds the block
        /// writes that use them.
        /// </summary>
        private void TextUserControl_WriteOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("WriteOperation");
            switch (e.OperationName)
            {                   
                case "reading PicoTAG config block (3)":
                    // Bit 0x20 of the sixth returned byte marks a 32k tag, and later P3000
                    // commands then get the 0x08 PAGESEL bit. Example: Data[5] = 0x24 gives 0x24 &
                    // 32 = 0x20, so Is32k is true. Data must hold at least six bytes.
                    m_PicoTagParams.Is32k = ((e.Data[5] & 32) != 0) ? true : false;
                    break;
                case "reading offset bytes":
                    // Both buffers get the same tag bytes. m_localTempBytes is later cut to its
                    // first BlockByteOffset bytes for the first block. m_localBytesToComplete
                    // keeps them until a 'reading bytes to complete block' result replaces them.
                    m_localTempBytes.Clear();
                    m_localTempBytes.AddRange(e.Data);
                    m_localBytesToComplete.Clear();
                    m_localBytesToComplete.AddRange(e.Data);
                    break;
                case "reading bytes to complete block":
                    // Only the last-block buffer is replaced; m_localTempBytes keeps the offset
                    // bytes for the first block.
                    m_localBytesToComplete.Clear();
                    m_localBytesToComplete.AddRange(e.Data);
                    break;
                case "writing PicoTAG block 8":
                case "writing iID-G block 16":
                    // A successful block write sets LastResult back to 0, so
                    // m_RFIDReader_PreCommandExecute sets the SELECT bit again on the next
                    // PicoTAG/iID-G command.
                    m_PicoTagParams.LastResult = 0;
                    break;
                case "writing last block needed":
                    // The last block ends the write; m_PicoTagParams is reset only after
                    // WriteCompleted has run.
                    WriteCompleted();
                    m_PicoTagParams.Reset();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Collects the bytes read back after a write. When the read ends it compares them, and a
        /// match moves m_threadOperation to LOCKING.
        /// </summary>
        private void TextUserControl_ReadToCompareOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("ReadToCompareOperation");
            switch (e.OperationName)
            {                
                case "setting ISO15693 Option Flag":
                    // Listed only so its reply bytes are not appended to the compare buffer by the
                    // default branch.
                    break;                
                case "reading PicoTAG config block (3)":
                    // As in the write handler, bit 0x20 of Data[5] sets Is32k for the reads that
                    // follow.
                    m_PicoTagParams.Is32k = ((e.Data[5] & 32) != 0) ? true : false;
                    break;                
                case "reading iID-G block 16":
                case "reading PicoTAG block 8":
                    // A successful PicoTAG/iID-G block read clears LastResult, so the next read
                    // keeps the SELECT bit, and its data joins the compare buffer.
                    m_PicoTagParams.LastResult = 0;
                    m_localTempBytes.AddRange(e.Data);
                    break;
                case "read procedure complete":                   
                    // The buffer starts at the block boundary, so the first BlockByteOffset bytes
                    // lie before the written data and are dropped before comparing. Example:
                    // offset 2 with 8 bytes read leaves 6. The buffer must hold at least
                    // BlockByteOffset bytes, or RemoveRange throws.
                    m_localTempBytes.RemoveRange(0,m_Offset.BlockByteOffset);
                    if (ReadToCompareOperationCompleted(m_localTempBytes.ToArray()))
                    {
                        // LOCKING sends later results to the lock handler. If the compare fails,
                        // m_threadOperation stays as it was.
                        m_threadOperation = ThreadOperations.LOCKING;
                    }
                    // The buffer is emptied after every compare so the next run starts from zero
                    // bytes.
                    m_localTempBytes.Clear();
                    m_PicoTagParams.Reset();
                    break;
                default:
                    // Any other read step, such as a plain block read, appends its data to the
                    // compare buffer.
                    m_localTempBytes.AddRange(e.Data);
                    break;
            }             
        }

        /// <summary>
        /// Handles lock results. Only the two final outcomes end the operation; the intermediate
        /// lock steps are ignored, and so is any unlisted name, since the switch has no default.
        /// </summary>
        private void TextUserControl_LockOperation(CommandResultEventArgs e)
        {
            Tracer.WriteLine("LockOperation");
            switch (e.OperationName)
            {
                case "writing PicoTAG config block (3)":
                    // The config block result also updates Is32k here from bit 0x20 of Data[5].
                    m_PicoTagParams.Is32k = ((e.Data[5] & 32) != 0) ? true : false;
                    break;
                case "setting ISO15693 Option Flag":
                    break;
                case "locking ISO15693 block":
                    break;
                case "locking iID-G block":
                    break;
                case "locking PicoTAG block":
                    break;
                case "lock completed":
                    // A finished lock ends through LockCompleted.
                    LockCompleted();
                    break;
                case "lock is not possible with this TAG":
                    // A tag that cannot be locked ends through OperationCompleted rather than
                    // LockCompleted.
                    OperationCompleted();
                    break;
            }
        }

        
        /// <summary>
        /// Starts reader detection when a reader is reported attached. Once DetectionCompleted is
        /// set, later attach events do not run it again.
        /// </summary>
        private void m_RFIDReader_ReaderInformationChanged(object sender, ReaderInformationEventArgs e)
        {
            try
            {
                Tracer.WriteLine(e.readerState.ToString());
                if ((e.readerState == ReaderState.READER_ATTACHED) && (!m_ReaderInfo.DetectionCompleted))
                {
                    // The reader ID and the connection's interface type are stored before the
                    // detection queries are queued.
                    m_ReaderInfo.SetReaderIdInfo(e, m_RFIDReader.ConnectionSettings.InterfaceType);
                    List<Command> commands = new List<Command>();
                    // Each query uses ErrorHandling(true, true). Its result comes back through
                    // m_RFIDReader_CommandResultChanged, which fills m_ReaderInfo by the operation
                    // name given here.
                    commands.Add(new Command("get HW Information", m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.GetHardwareInformation, new byte[] { iIDv4.StdParams.GET_byte, 0x00 }), null, new CommandInfo.ErrorHandling(true, true)));
                    commands.Add(new Command("get Reader Mode", m_RFIDReader.get3000Command(0xE3, new byte[] { 0x00, 0x00, 0x1E, 0x01 }), null, new CommandInfo.ErrorHandling(true, true)));
                    commands.Add(new Command("get Antenna Info", m_RFIDReader.getv4Command(0x10, iIDv4.Reader_CMDs.SelectAntenna, iIDv4.StdParams.GET), null, new CommandInfo.ErrorHandling(true, true)));
                    // Queued last. m_RFIDReader_CommandResultChanged treats its result as the end
                    // of detection and checks the collected reader information then.
                    commands.Add(new Command("reader Detected"));
                    Tracer.WriteLine(String.Format("Reader ID: {0}", e.readerIDAsInteger));
                    Tracer.WriteLine("Reader detect commands added");
                    // The list is handed over in this order, so 'reader Detected' comes after the
                    // three queries.
                    m_RFIDReader.StartSendingCommands(commands);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced with their stack and not rethrown.
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Central result handler. Result 0 is success and is dispatched by OperationName; any
        /// other value is handled as a failure code.
        /// </summary>
        private void m_RFIDReader_CommandResultChanged(object sender, CommandResultEventArgs e)
        {
            try
            {
                // Every result is traced with its code and operation name before it is dispatched.
                Tracer.WriteCMD_Result((byte)e.Result, e.OperationName);
                if (e.Result == 0)
                {
                    switch (e.OperationName)
                    {
                        case "reading Reader-ID":
                            break;
                        case "select IND 0906 Antenna completed":
                            // Execute after select command                
                            EnableButtons();
                            break;
                        case "get HW Information":
                            // Hardware information is stored only when the reply carries data.
                            if (e.Data != null)
                                m_ReaderInfo.SetHardwareInfo(e.Data.ToArray());
                            break;
                        case "get Reader Mode":
                            // The mode byte is the first data byte; an empty Data throws, and the
                            // catch below traces it.
                            m_ReaderInfo.ModeByte = e.Data[0];
                            break;
                        case "get Antenna Info":
                            // The antenna count is taken from the first data byte.
                            m_ReaderInfo.NumberOfSupportedAntenna = e.Data[0];
                            break;
                        case "Stop Script":
                            // A 'Stop Script' result sets the stored mode byte to 0.
                            m_ReaderInfo.ModeByte = 0;
                            break;
                        case "reader Detected":
                            Tracer.WriteLine("Reader Detect Procedure completed");
                            Tracer.WriteLine(m_ReaderInfo.ToString());
                            // If the check fails, DetectionCompleted stays false, so the next
                            // READER_ATTACHED event runs detection again.
                            if (!CheckReaderInformation())
                                break;                            
                            m_ReaderInfo.DetectionCompleted = true;
                            break;
                        case "search for 64Bit RO transponder":
                        case "search for ICODE transponder":
                        case "search for iID-D transponder":
                        case "search for iID-G transponder":                        
                        case "search for ISO14443-B transponder":
                        case "search for iID-L transponder":
                        case "search for ISO14443-A transponder":
                        case "search for ISO15693 transponder":
                        case "search for LEGIC transponder":
                        case "search for inside contactless pico-TAG transponder":
                            // A found HF tag resets the failure counter used by the search timeout
                            // below, then raises HF_TransponderFound if it has subscribers.
                            m_failCounter = 0;
                            if (HF_TransponderFound != null)
                            {
                                HF_TransponderFound(e);
                            }
                            break;
                        case "search for UHF transponder":
                        case "search for UHF transponder IND0906":
                        case "search for UHF transponder extended":                            
                            // UHF searches reset the same counter and raise UHF_TransponderFound
                            // instead.
                            m_failCounter = 0;
                            if (UHF_TransponderFound != null)
                            {
                                UHF_TransponderFound(e);
                            }
                            break;
                        default:
                            // Select results whose names contain 'select IND 0906 Antenna_' are
                            // ignored rather than forwarded.
                            if (e.OperationName.IndexOf("select IND 0906 Antenna_") >= 0)
                            {
                                break;
                            }
                            // All other successful results go to the event for the current
                            // m_threadOperation. States without a case, such as SEARCHING_TAG,
                            // drop them.
                            switch (m_threadOperation)
                            {
                                case ThreadOperations.READING_TAG:
                                    if (ReadOperation != null)
                                    {
                                        ReadOperation(e);
                                    }
                                    break;
                                case ThreadOperations.WRITING_TAG:
                                    if (WriteOperation != null)
                                    {
                                        WriteOperation(e);
                                    }
                                    break;
                                case ThreadOperations.READING_TO_COMPARE:
                                    if (ReadToCompareOperation != null)
                                    {
                                        ReadToCompareOperation(e);
                                    }
                                    break;
                                case ThreadOperations.LOCKING:
                                    if (LockOperation != null)
                                    {
                                        LockOperation(e);
                                    }
                                    break;
                                default:
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // On failure, PicoTAG/iID-G block reads store the result code in LastResult.
                    // The next command then goes out with the SELECT bit cleared.
                    if (e.OperationName.CompareTo("reading iID-G block 16") == 0 || e.OperationName.CompareTo("reading PicoTAG block 8") == 0)
                    {
                        m_PicoTagParams.LastResult = e.Result;
                    }

                    // Offset reads, complete-block reads and the block writes store their failing
                    // code the same way.
                    if (e.OperationName.CompareTo("reading offset bytes") == 0 || e.OperationName.CompareTo("reading bytes to complete block") == 0 ||
                        e.OperationName.CompareTo("writing iID-G block 16") == 0 || e.OperationName.CompareTo("writing PicoTAG block 8") == 0 || e.OperationName.CompareTo("writing last block needed") == 0)
                    {
                        m_PicoTagParams.LastResult = e.Result;
                    }

                    // After a user stop, the next failure ends the procedure. The flag is cleared
                    // so that failures after it are handled normally.
                    if (m_stoppedByUser)
                    {
                        Tracer.WriteLine("Stopped by user");
                        m_PicoTagParams.Reset();
                        m_stoppedByUser = false;
                        ProcessCompleted();
                    }
                    else
                    {
                        // Failure codes 254 and 255 are handled on their own; every other code
                        // counts toward the failure counter.
                        switch (e.Result)
                        {
                            case 254://Operation failed
                                // While searching, code 254 ends the search only once more than 20
                                // failures have been counted. This branch does not increment
                                // m_failCounter; only the default branch does.
                                if (m_threadOperation == ThreadOperations.SEARCHING_TAG)
                                {
                                    if (m_failCounter > 20)
                                    {
                                        Tracer.WriteLine("TAG not found");
                                        MessageBox.Show("TAG not found");
                                        ResetOperationVariables();
                                        ProcessCompleted();
                                    }
                                }
                                break;
                            case 255://Tag area already defined / loop condition true
                                // PicoTAG state is reset for code 255 whatever the operation name.
                                m_PicoTagParams.Reset();
                                // A result named STOPPED only resets the PicoTAG state. Any other
                                // name ends the procedure and shows the operation name followed by
                                // ERROR.
                                if (e.OperationName.CompareTo("STOPPED") != 0)
                                {
                                    ResetOperationVariables();
                                    ProcessCompleted();
                                    MessageBox.Show(e.OperationName + " -> ERROR");
                                }
                                break;
                            default:
                                // The counter is checked before it is incremented. From 0,
                                // failures 1 to 21 raise it to 21, and the 22nd failure sees 21 >
                                // 20 and cancels the reader operation. The counter is incremented
                                // whatever m_threadOperation is.
                                if (m_threadOperation == ThreadOperations.SEARCHING_TAG)
                                {
                                    if (m_failCounter > 20)
                                    {
                                        m_RFIDReader.CancelOperation();
                                    }                                    
                                }
                                m_failCounter++;                                
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// Rewrites _cmd.Bytes in place for PicoTAG/iID-G reads and for writes. It sets or clears
        /// option bits and merges tag bytes read earlier into partial first and last blocks. In
        /// P3000 frames wrapper[1] is read as the operation, wrapper[2] as the payload length and
        /// wrapper[3] as the first option byte, and the data loops stop before the last two bytes.
        /// </summary>
        private void m_RFIDReader_PreCommandExecute(Command _cmd)
        {
            // Masks for wrapper[3]: 0x08 is added for 32k tags, and 0x10 is the SELECT bit driven
            // by LastResult.
            byte PICOTAG_BIT_HIFLANK     = 0x08;
            byte PICOTAG_BIT_SELECT      = 0x10;

            // The read path runs only while reading a tag with active PicoTAG parameters.
            if (m_threadOperation == ThreadOperations.READING_TAG && m_PicoTagParams.IsActive)
            {
                List<byte> wrapper = new List<byte>();
                if (m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                {
                    // TCP and UDP readers pass the bytes through both converters; otherwise the
                    // PCan conversion is tried, and last the raw bytes are copied. Each step runs
                    // only while wrapper is still empty, so a non-empty command never leaves it
                    // empty.
                    wrapper.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                }
                if (wrapper.Count == 0 && m_RFIDReader.ConnectionSettings.IsPCanReader)
                {
                    wrapper.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }
                if (wrapper.Count == 0)
                {
                    wrapper.AddRange(_cmd.Bytes.ToArray());
                }
                // LastResult 0 sets SELECT if it is clear; a nonzero LastResult clears it if set.
                // Only P3000 frames change, and the rebuilt read keeps just two option bytes,
                // wrapper[3] and wrapper[4].
                if (m_PicoTagParams.LastResult == 0)
                {
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000 && (wrapper[3] & PICOTAG_BIT_SELECT) == 0)// SELECT 0x10
                    {
                        byte operation = wrapper[1];
                        byte[] optionbytes = new byte[] { (byte)(wrapper[3] | PICOTAG_BIT_SELECT), wrapper[4] };
                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes));                        
                        wrapper[3] = optionbytes[0]; // the PAGESEL rebuild below keeps the SELECT bit
                        Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG SELECT bit SET");
                    }
                }
                else
                {
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000 && (wrapper[3] & PICOTAG_BIT_SELECT) != 0)// SELECT  0x10                    
                    {
                        byte operation = wrapper[1];
                        byte[] optionbytes = new byte[] { (byte)(wrapper[3] & (0xFF - PICOTAG_BIT_SELECT)), wrapper[4] };
                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes));
                        wrapper[3] = optionbytes[0]; // the PAGESEL rebuild below keeps the SELECT bit
                        Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG SELECT bit CLEARED");
                    }
                }
                // For 32k tags the command is rebuilt once more with 0x08 added to the updated
                // wrapper[3]. Example: option 0x01 with LastResult 0 becomes 0x11 and then 0x19.
                if (m_PicoTagParams.Is32k && m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                {
                    byte operation = wrapper[1];
                    byte[] optionbytes = new byte[] { (byte)(wrapper[3] | PICOTAG_BIT_HIFLANK), wrapper[4] };
                    _cmd.Bytes.Clear();
                    _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes));
                    Tracer.WriteLine("PreCommandExecute Read: Pico/iIDG PAGESEL bit SET");
                }
            }            

            // Write path: merge the first partial block, then the last one, then apply the PicoTAG
            // bits, in that order.
            if (m_threadOperation == ThreadOperations.WRITING_TAG)
            {
                // Pass command that is used to read Bytes to complete, SplitCommand does this for us
                if (_cmd.Name.CompareTo("reading offset bytes") == 0 || _cmd.Name.CompareTo("reading bytes to complete block") == 0)
                {
                    // Returning here sends these reads unchanged and skips the merging and
                    // SELECT/PAGESEL steps below as well.
                    return;
                }
                List<byte> wrapper = new List<byte>();
                if (m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader)
                {
                    wrapper.AddRange(ProtocolCheckPCan.GetCommandBytes(ProtocolCheckUdp.GetPCanCommandBytes(_cmd.Bytes.ToArray())));
                }
                if (wrapper.Count == 0 && m_RFIDReader.ConnectionSettings.IsPCanReader)
                {
                    wrapper.AddRange(ProtocolCheckPCan.GetCommandBytes(_cmd.Bytes.ToArray()));
                }
                if (wrapper.Count == 0)
                {
                    wrapper.AddRange(_cmd.Bytes.ToArray());
                }
                // Runs when the write starts inside a block and 'reading offset bytes' has filled
                // m_localTempBytes. The first write is rebuilt from the tag's first
                // BlockByteOffset bytes, followed by the command's own bytes from the offset on.
                if (m_Offset.BlockByteOffset != 0)//first overlap
                {
                    if (m_localTempBytes.Count > 0)
                    {
                        //remove bytes from offset till end
                        while (m_localTempBytes.Count > m_Offset.BlockByteOffset)
                        {
                            m_localTempBytes.RemoveAt(m_localTempBytes.Count - 1);
                        }
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            if (m_RFIDReader.IsBTDevice)
                            {
                                // For Bluetooth devices the last byte is removed before the length
                                // is matched. wrapper stays shortened for the steps below.
                                wrapper.RemoveAt(wrapper.Count - 1);
                            }

                            // The frame length decides where the header ends. The header bytes
                            // from index 3 are put back in front, and data is copied from header
                            // end plus BlockByteOffset up to the two trailing bytes. Example,
                            // length 10 with offset 2: data is wrapper[4..7], so wrapper[6] and
                            // wrapper[7] follow tag bytes r0 and r1, and wrapper[3] goes first.
                            switch (wrapper.Count)
                            {
                                case 10:
                                case 14:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 4; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                case 15:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 5; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[4]);
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                case 23:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 5; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[4]);
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                // This length has a seven-byte header, wrapper[3..9], so data
                                // starts at index 10.
                                case 44:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 10; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[9]);
                                    m_localTempBytes.Insert(0, wrapper[8]);
                                    m_localTempBytes.Insert(0, wrapper[7]);
                                    m_localTempBytes.Insert(0, wrapper[6]);
                                    m_localTempBytes.Insert(0, wrapper[5]);
                                    m_localTempBytes.Insert(0, wrapper[4]);
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                case 71:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 5; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[4]);
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                // This length has a three-byte header, wrapper[3..5], with data
                                // from index 6.
                                case 72:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 6; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    //add pica/iid g flag on first position
                                    m_localTempBytes.Insert(0, wrapper[5]);
                                    m_localTempBytes.Insert(0, wrapper[4]);
                                    m_localTempBytes.Insert(0, wrapper[3]);
                                    break;
                                default:
                                    // An unlisted length returns at once. The command goes out
                                    // unchanged, and the last-block and SELECT steps are skipped.
                                    return;
                            }
                            //add operation (usually 0xB1)
                            byte operationByte = wrapper[1];

                            // The merged block replaces the command. BlockByteOffset is zeroed and
                            // the buffer cleared, so only this first block is merged.
                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operationByte, m_localTempBytes.ToArray()));
                            m_Offset.BlockByteOffset = 0;
                            m_localTempBytes.Clear();
                            Tracer.WriteLine("PreCommandExecute Write: First Block bytes loaded");
                        }
                        // In Pv4 frames the code reads the command byte from wrapper[4] and the
                        // two option bytes from wrapper[5] and wrapper[6]. Header size and data
                        // start depend on the command byte.
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4)
                        {
                            byte operationByte = wrapper[4];
                            switch (operationByte)
                            {
                                // For 0x30, the header bytes wrapper[7..11] go in front in their
                                // frame order, and data from index 12 + BlockByteOffset follows
                                // the kept tag bytes.
                                case 0x30:
                                    //add data after offset till end
                                    for (int counter = m_Offset.BlockByteOffset + 12; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }

                                    m_localTempBytes.Insert(0, wrapper[11]);
                                    m_localTempBytes.Insert(0, wrapper[10]);
                                    m_localTempBytes.Insert(0, wrapper[9]);
                                    m_localTempBytes.Insert(0, wrapper[8]);

                                    operationByte = wrapper[4];
                                    byte[] option = new byte[2];
                                    option[0] = wrapper[5];
                                    option[1] = wrapper[6];

                                    m_localTempBytes.Insert(0, wrapper[7]);

                                    _cmd.Bytes.Clear();
                                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(operationByte, option, m_localTempBytes.ToArray()));
                                    m_Offset.BlockByteOffset = 0;
                                    m_localTempBytes.Clear();
                                    Tracer.WriteLine("PreCommandExecute Write: First Block bytes loaded");

                                    break;
                                case 0x50: // ISO15693: option, block, data
                                    // Here the header is wrapper[7] and wrapper[8], and data is
                                    // copied from index 9 + BlockByteOffset.
                                    for (int counter = m_Offset.BlockByteOffset + 9; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localTempBytes.Add(wrapper[counter]);
                                    }
                                    m_localTempBytes.Insert(0, wrapper[8]);
                                    m_localTempBytes.Insert(0, wrapper[7]);
                                    _cmd.Bytes.Clear();
                                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(operationByte, new byte[] { wrapper[5], wrapper[6] }, m_localTempBytes.ToArray()));
                                    m_Offset.BlockByteOffset = 0;
                                    m_localTempBytes.Clear();
                                    break;
                                default:
                                    // Any other Pv4 command byte returns and leaves the command
                                    // unchanged.
                                    return;
                            }
                        }
                    }
                }
                // Runs when the write ends inside a block. Only the command named 'writing last
                // block needed' is rebuilt: the command's first NumBytesToCopy data bytes,
                // followed by the tag's remaining bytes of that block.
                if (m_Offset.CompleteLastBlockToWrite)
                {
                    if (_cmd.Name.CompareTo("writing last block needed") == 0)
                    {                        
                        if (!m_RFIDReader.ConnectionSettings.IsTcpReader && !m_RFIDReader.ConnectionSettings.IsUdpReader && !m_RFIDReader.ConnectionSettings.IsPCanReader)
                            wrapper = new List<byte>(_cmd.Bytes); // the first block bytes may have been completed above
                        if (m_Offset.ISO14443Operation)
                        {
                            m_localBytesToComplete.RemoveRange(4, 12);//remove unused option and blank sector
                        }
                        //remove bytes that should be default after offseted place
                        while (m_localBytesToComplete.Count > m_Offset.NumBytesToCopy + m_Offset.NumBytesToComplete) // read from the block on: keep the block
                            m_localBytesToComplete.RemoveAt(m_localBytesToComplete.Count - 1);
                        // After the tail trim the list holds NumBytesToCopy + NumBytesToComplete
                        // bytes. Dropping from the front leaves the tag bytes after the copied
                        // part. Example: 8 bytes read, copy 3, complete 5: nothing is cut from the
                        // tail and bytes 3 to 7 remain.
                        while (m_localBytesToComplete.Count > m_Offset.NumBytesToComplete)
                        {
                            m_localBytesToComplete.RemoveAt(0);
                        }

                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            if (m_RFIDReader.IsBTDevice)
                            {
                                wrapper.RemoveAt(wrapper.Count - 1);
                            }
                            
                            // Same length table as the first block. The first NumBytesToCopy data
                            // bytes are inserted ahead of the kept tag bytes, and the header goes
                            // in front. Example, length 10 with copy 1 and complete 3: r1..r3 are
                            // kept, wrapper[4] goes before them, and wrapper[3] goes first.
                            switch (wrapper.Count)
                            {
                                case 10:
                                case 14:
                                    //insert dataaccording dataglock respect offset
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 4]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                case 15:
                                    //insert dataaccording dataglock respect offset
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 5]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[4]);
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                case 23:
                                    //insert dataaccording dataglock respect offset
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 5]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[4]);
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                case 44:
                                    //insert data according dataglock respect offset
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 10]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[9]);
                                    m_localBytesToComplete.Insert(0, wrapper[8]);
                                    m_localBytesToComplete.Insert(0, wrapper[7]);
                                    m_localBytesToComplete.Insert(0, wrapper[6]);
                                    m_localBytesToComplete.Insert(0, wrapper[5]);
                                    m_localBytesToComplete.Insert(0, wrapper[4]);
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                case 71:
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 5]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[4]);
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                case 72:
                                    //insert data according dataglock respect offset
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 6]);
                                    }
                                    //insert picoflag
                                    m_localBytesToComplete.Insert(0, wrapper[5]);
                                    m_localBytesToComplete.Insert(0, wrapper[4]);
                                    m_localBytesToComplete.Insert(0, wrapper[3]);
                                    break;
                                default:
                                    // An unlisted length returns without clearing
                                    // CompleteLastBlockToWrite.
                                    return;
                            }
                            //write last cmd byte (usually 0xB1)
                            byte commandByte = wrapper[1];

                            // NumBytesToCopy and BlockByteOffset are zeroed.
                            // m_localBytesToComplete is not cleared here; the next complete-block
                            // read replaces it.
                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(commandByte, m_localBytesToComplete.ToArray()));
                            m_Offset.BlockByteOffset = 0;
                            m_Offset.NumBytesToCopy = 0;
                            m_localTempBytes.Clear();
                            Tracer.WriteLine("PreCommandExecute Write: Last Block bytes loaded");
                        }
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4)
                        {
                            byte commandByte = wrapper[4];
                            switch (commandByte)
                            {
                                // For 0x30, the first NumBytesToCopy data bytes from index 12 go
                                // ahead of the tag bytes, and the header wrapper[7..11] goes in
                                // front.
                                case 0x30:
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 12]);
                                    }
                                    //rest data insert
                                    for (int counter = 14; counter < wrapper.Count - 2; counter++)
                                    {
                                        m_localBytesToComplete.Add(wrapper[counter]);
                                    }

                                    //insert data according dataglock respect offset
                                    m_localBytesToComplete.Insert(0, wrapper[11]);
                                    m_localBytesToComplete.Insert(0, wrapper[10]);
                                    m_localBytesToComplete.Insert(0, wrapper[9]);
                                    m_localBytesToComplete.Insert(0, wrapper[8]);

                                    commandByte = wrapper[4];
                                    byte[] option = new byte[2];
                                    option[0] = wrapper[5];
                                    option[1] = wrapper[6];

                                    m_localBytesToComplete.Insert(0, wrapper[7]);

                                    _cmd.Bytes.Clear();
                                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(commandByte, option, m_localBytesToComplete.ToArray()));
                                    m_Offset.BlockByteOffset = 0;
                                    m_Offset.NumBytesToCopy = 0;
                                    m_localTempBytes.Clear();
                                    Tracer.WriteLine("PreCommandExecute Write: Last Block bytes loaded");
                                    break;
                                case 0x50: // ISO15693: option, block, data
                                    // Data is copied from index 9 and the header is wrapper[7..8],
                                    // as in the first-block case.
                                    for (int counter = 0; counter < m_Offset.NumBytesToCopy; counter++)
                                    {
                                        m_localBytesToComplete.Insert(counter, wrapper[counter + 9]);
                                    }
                                    m_localBytesToComplete.Insert(0, wrapper[8]);
                                    m_localBytesToComplete.Insert(0, wrapper[7]);
                                    _cmd.Bytes.Clear();
                                    _cmd.Bytes.AddRange(m_RFIDReader.getv4Command(commandByte, new byte[] { wrapper[5], wrapper[6] }, m_localBytesToComplete.ToArray()));
                                    m_Offset.BlockByteOffset = 0;
                                    m_Offset.NumBytesToCopy = 0;
                                    m_localTempBytes.Clear();
                                    break;
                                default:
                                    return;
                            }
                        }
                        // Cleared only after a recognized frame was rebuilt, so the last block is
                        // completed at most once.
                        m_Offset.CompleteLastBlockToWrite = false;
                    }
                }
                // For PicoTAG/iID-G writes the SELECT and PAGESEL bits are applied after any
                // merging, to the possibly rebuilt command.
                if (m_PicoTagParams.IsActive)
                {
                    if (_cmd.Name.CompareTo("reading PicoTAG config block (3)") == 0)
                    {
                        // The config block read goes out unchanged; its result sets Is32k for the
                        // commands after it.
                        return;
                    }
                    if (!m_RFIDReader.ConnectionSettings.IsTcpReader && !m_RFIDReader.ConnectionSettings.IsUdpReader && !m_RFIDReader.ConnectionSettings.IsPCanReader)
                        wrapper = new List<byte>(_cmd.Bytes); // the offset/last block bytes may have been completed above
                    // Unlike the read path, all wrapper[2] payload bytes from index 3 are kept, so
                    // the block data survives the rebuild; only the first option byte changes.
                    if (m_PicoTagParams.LastResult == 0)
                    {
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000 && (wrapper[3] & PICOTAG_BIT_SELECT) == 0)// SELECT 0x10
                        {
                            byte operation = wrapper[1];
                            List<byte> optionbytes = new List<byte>();
                            for (int i = 0; i < wrapper[2]; i++)
                            {
                                optionbytes.Add(wrapper[i + 3]);
                            }

                            optionbytes[0] = (byte)(wrapper[3] | PICOTAG_BIT_SELECT);
                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes.ToArray()));
                            wrapper[3] = optionbytes[0]; // the PAGESEL rebuild below keeps the SELECT bit
                            Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG SELECT bit SET");
                        }
                    }
                    else
                    {
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000 && (wrapper[3] & PICOTAG_BIT_SELECT) != 0)// SELECT  0x10                    
                        {
                            byte operation = wrapper[1];
                            List<byte> optionbytes = new List<byte>();
                            for (int i = 0; i < wrapper[2]; i++)
                            {
                                optionbytes.Add(wrapper[i + 3]);
                            }

                            optionbytes[0] = (byte)(wrapper[3] & (0xFF - PICOTAG_BIT_SELECT));
                            _cmd.Bytes.Clear();
                            _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes.ToArray()));
                            wrapper[3] = optionbytes[0]; // the PAGESEL rebuild below keeps the SELECT bit
                            Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG SELECT bit CLEARED");
                        }
                    }
                    // 32k tags get 0x08 on top of the SELECT state set above, because wrapper[3]
                    // was updated there.
                    if (m_PicoTagParams.Is32k && m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                    {
                        byte operation = wrapper[1];
                        List<byte> optionbytes = new List<byte>();
                        for (int i = 0; i < wrapper[2]; i++)
                        {
                            optionbytes.Add(wrapper[i + 3]);
                        }

                        optionbytes[0] = (byte)(wrapper[3] | PICOTAG_BIT_HIFLANK);
                        _cmd.Bytes.Clear();
                        _cmd.Bytes.AddRange(m_RFIDReader.get3000Command(operation, optionbytes.ToArray()));
                        Tracer.WriteLine("PreCommandExecute Write: Pico/iIDG PAGESEL bit SET");
                    }
                }                
            }
        }

        /// <summary>
        /// The button's Tag holds 'Start' or 'Stop' and decides whether this click stops the
        /// running procedure or starts a new one.
        /// </summary>
        private void button_Start_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (((string)(sender as Button).Tag).CompareTo("Stop") == 0)
                {
                    Tracer.WriteLine("General Stop pressed");
                    // The button goes back to Start and the progress bar stops after
                    // PerformUserStop returns.
                    PerformUserStop();
                    (sender as Button).Tag = "Start";
                    (sender as Button).Content = this.FindResource("Play");
                    progressBar1.IsIndeterminate = false;
                }
                else
                {
                    Tracer.WriteLine("Genral Play pressed");

                    List<RWControl> selectedControls = new List<RWControl>();
                    // Only selected RWControls in panelScroll take part. With none selected,
                    // nothing starts and the button stays on Start.
                    selectedControls.AddRange(RWControlFunctions.GetSelectedControls(panelScroll.Children));
                    if (selectedControls.Count > 0)
                    {
                        // Each run gets a new xmlLogging.
                        m_loggingData = new xmlLogging();                        
                        bool oneControlAtATime = false;
                        CustomControls.MemoryControls.RWOperations operation = RWControlFunctions.GetOperationFromControls(selectedControls.ToArray());
                        // Write-and-lock or mixed (NULL) selections run one control at a time
                        // through m_ControlsOperation, as do selections that fail
                        // CheckOneOperation. Otherwise all controls run together through
                        // m_PackedOperation.
                        if (operation == CustomControls.MemoryControls.RWOperations.WRITE_AND_LOCK || operation == CustomControls.MemoryControls.RWOperations.NULL) // NULL: read and write mixed
                        {
                            oneControlAtATime = true;
                        }
                        if (!RWControlFunctions.CheckOneOperation(selectedControls.ToArray()))
                        {
                            oneControlAtATime = true;
                        }
                        if (oneControlAtATime)
                        {
                            m_ControlsOperation.SetProcedureParameters(selectedControls.ToArray());
                        }
                        else
                        {
                            m_PackedOperation.SetProcedureParameters(selectedControls.ToArray());
                        }
                        Tracer.WriteLine("Operation Variables initialized");
                        // Cleared before starting, so failures in this run are not mistaken for a
                        // user stop in m_RFIDReader_CommandResultChanged.
                        m_stoppedByUser = false;
                        (sender as Button).Tag = "Stop";
                        (sender as Button).Content = this.FindResource("Stop");
                        progressBar1.IsIndeterminate = true;
                        CheckLockEnabled();
                        // StartProcedure runs last, after the parameters, button state and lock
                        // check are set.
                        StartProcedure();
                    }
                    else
                    {
                        Tracer.WriteLine("No control selected");
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(ex.ToString());
                Tracer.WriteLine(ex.StackTrace);
            }
        }
    }
}
