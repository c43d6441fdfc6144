/*
 * Builds the list of reader commands that reads a byte range (_from, _length) from a found
 * transponder, with the tag family chosen by matching the operation name string. For most families
 * the byte range is turned into block numbers from a block size and a block offset, and the
 * remainder within the first block is stored in the shared m_Offset.BlockByteOffset. Commands are
 * built in the 3000 or v4 protocol format depending on the reader connection settings. The method
 * then sets m_threadOperation to READING_TAG and appends a closing marker command. It either hands
 * the list to the reader for sending or only returns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CustomControls;
using CustomControls.MemoryControls;
using microsensys.DevTools;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using microsensys.DevTools.Converter;
using System.Windows.Threading;
using GlobalSettings;
using TextDemoControl.Logging;
using TextDemoControl.Variables;

namespace TextDemoControl
{
    public partial class TextUserControl : UserControl
    {
        /// <summary>
        /// Returns every command it built, with the marker last. An operation name that matches no
        /// case, or the LEGIC case, yields only the marker. With _startSending false the caller
        /// must send the array itself. _antenna is used only by the UHF cases, and its default 0xFF
        /// reaches them unchanged.
        /// </summary>
        private Command[] startReadOperation(string _operationName, byte[] _uid, string _tagID, int _from, int _length, bool _startSending = true, byte _antenna = 0xFF)
        {
            Tracer.WriteLine(String.Format("StartRead. TagFound: {0}, ID: {1}, From: {2}, Length: {3}", _operationName, HEXString.FromByteArray(_uid, " "), _from, _length));
            // Empties the shared temporary byte list so that nothing from an earlier read remains
            // in it when this read starts.
            m_localTempBytes.Clear();

            // blockSize and blockOffset stay 0 for ICODE and LEGIC, and those cases never divide
            // by them.
            byte blockSize = 0x00;
            byte blockOffset = 0x00;
            // The PicoTAG parameters are reset for every read, but only the PicoTAG case and the
            // iID-G case under P3000 mark them active again.
            m_PicoTagParams.Reset();
            List<Command> cmds = new List<Command>();
            switch (_operationName) {
                case "search for inside contactless pico-TAG transponder":
                    // Reads the config block before any data block, so its reply comes first in
                    // the sequence.
                    cmds.Add(new Command("reading PicoTAG config block (3)", m_RFIDReader.get3000Command(ReadCommandBytes.IIDG_ReadBlock8_CMD, new byte[] { 0x01 })));

                    byte _blockNumberSelectFlags = 0x40;
                    blockSize = 0x08;
                    blockOffset = 0x03;

                    //calculate block numbers
                    int firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    // Worked example with 8-byte blocks: _from=10 and _length=20 give first block
                    // 1, byte offset 2 and last block 29/8=3. The offset of 3 then turns these
                    // into blocks 4 to 6.
                    int lastBlockNumber = (_from + _length - 1) / blockSize;

                    firstBlockNumber += blockOffset;
                    lastBlockNumber += blockOffset;

                    byte blockNumberSelectFlags = 0x00;

                    // blockNumberSelectFlags is declared outside the loop, so once 0x40 is set it
                    // stays set for every later block number.
                    for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                        // A block number above 255 does not fit the address byte. It is sent as
                        // i-256+3 with flag 0x40 set, so i=260 goes out as block 7 with flags
                        // 0x40.
                        if (i > 255) {
                            int blockNumber = i - 256;
                            blockNumber += 3;
                            blockNumberSelectFlags |= _blockNumberSelectFlags;
                            cmds.Add(new Command("reading PicoTAG block 8", m_RFIDReader.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { blockNumberSelectFlags, (byte)blockNumber })));
                        } else {
                            cmds.Add(new Command("reading PicoTAG block 8", m_RFIDReader.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { blockNumberSelectFlags, (byte)i })));
                        }
                    }
                    // Marks the PicoTAG state as active with LastResult 0xFF and no read/write
                    // operation pending.
                    m_PicoTagParams.Is32k = false;
                    m_PicoTagParams.LastResult = 0xFF;
                    m_PicoTagParams.Operation = RWOperations.NULL;
                    m_PicoTagParams.IsActive = true;
                    break;
                case "search for iID-L transponder":
                    blockSize = 64;
                    blockOffset = 0x04;

                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    lastBlockNumber = (_from + _length - 1) / blockSize;

                    firstBlockNumber += blockOffset;
                    lastBlockNumber += blockOffset;

                    for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                        // Block numbers that need more than 16 bits are sent as three big-endian
                        // bytes, and all others as two. For example, i=5 is sent as {0x00, 0x05}.
                        if ((i & 0xFF0000) > 0) {
                            cmds.Add(new Command("reading iID-L block 64", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(i >> 16), (byte)(i >> 8), (byte)(i & 0xFF) })));
                        } else {
                            cmds.Add(new Command("reading iID-L block 64", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(i >> 8), (byte)(i & 0xFF) })));
                        }
                    }
                    break;
                case "search for ICODE transponder":
                    // ICODE data is fetched by a single command, whatever the range.
                    cmds.Add(new Command("reading ICODE data", m_RFIDReader.get3000Command(ReadCommandBytes.ICODE_ReadData_CMD, new byte[] { 0x00 })));
                    // No block split is done here, so the whole _from value becomes the byte
                    // offset into the returned data.
                    m_Offset.BlockByteOffset = _from; // the data is read from the first byte on
                    break;
                case "search for ISO15693 transponder":
                    // The type flag taken from the UID picks the layout. 0x81 gives 8-byte blocks
                    // with offset 0 for iID F and 13 otherwise, 0xA0 gives 8-byte blocks with
                    // offset 3, and any other value gives 4-byte blocks with no offset.
                    byte transType = TagType.getTAGISOTypeFlag(_uid);
                    switch (transType) {
                        case 0x81:
                            blockSize = 8;
                            if (TagType.is_iIDF(_uid))
                                blockOffset = 0x00;   //for iID F
                            else
                                blockOffset = 13;
                            break;
                        case 0xA0:
                            blockSize = 8;
                            blockOffset = 0x03;
                            break;
                        default:
                            blockSize = 4;
                            blockOffset = 0x00;
                            break;
                    }
                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    lastBlockNumber = (_from + _length - 1) / blockSize;

                    firstBlockNumber += blockOffset;
                    lastBlockNumber += blockOffset;
                    // Worked example with 4-byte blocks: _from=2 and _length=4 give blocks 0 to
                    // 5/4=1 and offset 2. The added block makes the range 0 to 2.
                    if (m_Offset.BlockByteOffset != 0) {
                        lastBlockNumber += 1;      // if offset is there we need one more block
                    }
                    // The option flag command must come before the block reads. A protocol type
                    // other than P3000 or Pv4 adds no ISO15693 commands.
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000) {
                        cmds.Add(new Command("setting ISO15693 Option Flag", m_RFIDReader.get3000Command(ReadCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[] { transType })));
                        for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                            // The block number is cast to a single byte here.
                            cmds.Add(new Command("reading ISO15693 block", m_RFIDReader.get3000Command(ReadCommandBytes.ISO15693_ReadBlock_CMD, new byte[] { (byte)i })));
                        }
                    }
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4) {
                        // In v4 format the SET byte comes before the type flag, and each block
                        // read carries the GET byte before the block number.
                        cmds.Add(new Command("setting ISO15693 Option Flag",
                            m_RFIDReader.getv4Command(0x50,
                            ReadCommandBytes.v4_ISO15693_SetOptionFlag_CMDs,
                            new byte[] { StdParams.SET_byte, transType })));
                        for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                            cmds.Add(new Command("reading ISO15693 block",
                                m_RFIDReader.getv4Command(0x50,
                                ReadCommandBytes.v4_ISO15693_ReadBlock_CMDs,
                                new byte[] { StdParams.GET_byte, (byte)i })));
                        }
                    }
                    break;
                case "search for iID-G transponder":
                    // iID-G addresses start at block 0, so no offset is added.
                    blockSize = 16;
                    blockOffset = 0x00;

                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    lastBlockNumber = (_from + _length - 1) / blockSize;

                    // Commands and PicoTAG activation happen only under P3000. Under any other
                    // protocol this case contributes nothing but the final marker.
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000) {
                        for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                            cmds.Add(new Command("reading iID-G block 16", m_RFIDReader.get3000Command(ReadCommandBytes.IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)i })));
                        }
                        m_PicoTagParams.LastResult = 0xFF;
                        m_PicoTagParams.Is32k = false;
                        m_PicoTagParams.Operation = RWOperations.NULL;
                        m_PicoTagParams.IsActive = true;
                    }

                    break;
                case "search for ISO14443-A transponder":
                    blockSize = 16;
                    // Worked example: _from=20 and _length=10 give byte offset 4 and block
                    // 20/16+1=2 for both first and last.
                    blockOffset = 0x01;

                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    lastBlockNumber = (_from + _length - 1) / blockSize;

                    firstBlockNumber += blockOffset;
                    lastBlockNumber += blockOffset;
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000) {
                        for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                            // The address byte is four times the block number, so block 2 is sent
                            // as address 8.
                            cmds.Add(new Command("reading ISO14443-A block 16", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443A_ReadBlock16_CMD, new byte[] { (byte)(i * 4) })));
                        }
                    }

                    break;
                case "search for ISO14443-B transponder":
                    blockSize = 32;
                    blockOffset = 0x00;

                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;
                    lastBlockNumber = (_from + _length - 1) / blockSize;

                    firstBlockNumber += blockOffset;
                    lastBlockNumber += blockOffset;
                    if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000) {
                        // One 7-byte array is reused for every block. Only bytes 5 and 6 are set,
                        // and the other bytes stay zero.
                        byte[] cmdBytes = new byte[7];
                        for (int i = firstBlockNumber; i <= lastBlockNumber; i++) {
                            // Byte 5 is i*32/480 and byte 6 is i%15. For i=20 these are 640/480=1
                            // and 5, and for i=14 they are 0 and 14.
                            cmdBytes[5] = (byte)((i * 32) / 480); //special for pre-Programmed Tags without CRC
                            cmdBytes[6] = (byte)(i % 15);

                            cmds.Add(new Command("reading ISO14443-B block 32", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443B_ReadBlock32_CMD, cmdBytes)));
                        }
                    }

                    break;
                case "search for LEGIC transponder":
                    // LEGIC adds no read commands.
                    break;
                case "search for UHF transponder":
                case "search for UHF transponder IND0906":
                case "search for UHF transponder extended":
                    // Antenna selection happens only when the reader reports more than one
                    // antenna.
                    if (m_ReaderInfo.HasMultipleAntenna) {
                        // For PCAN, TCP and UDP readers the antenna is chosen through the
                        // connection address instead of a reader command.
                        if (m_RFIDReader.ConnectionSettings.IsPCanReader || m_RFIDReader.ConnectionSettings.IsTcpReader || m_RFIDReader.ConnectionSettings.IsUdpReader) {
                            //overwrite the lowerByte with the new Antenna number
                            if (((m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFF)) != _antenna) {
                                // Keeps the upper 24 bits and puts the antenna number in the low
                                // byte. For example, 0x00001203 with antenna 0x05 becomes
                                // 0x00001205.
                                m_RFIDReader.ConnectionSettings.RemotePCanAddr = (m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + _antenna;
                            }
                        } else if (_antenna == 0x80) //both antennas
                        {
                            // For 0x80 the command carries 0x01, 0x01 after the SET byte instead
                            // of the antenna number.
                            cmds.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna),
                                    m_RFIDReader.getv4Command(
                                    0x10,
                                    Reader_CMDs.SelectAntenna,
                                    new byte[] { StdParams.SET_byte, 0x01, 0x01 })));
                        } else {
                            cmds.Add(new Command(string.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna),
                                        m_RFIDReader.getv4Command(0x10,
                                        Reader_CMDs.SelectAntenna, new byte[] { StdParams.SET_byte, _antenna })));
                        }
                    }

                    // Memory is addressed in 2-byte words, so _from=5 gives start word 2 and byte
                    // offset 1.
                    blockSize = 2;
                    blockOffset = 0x00;

                    //calculate block numbers
                    firstBlockNumber = _from / blockSize;
                    m_Offset.BlockByteOffset = _from % blockSize;

                    // At most 31 UID bytes are kept, because the UID is appended to every read
                    // command.
                    if (_uid.Length > 31) {
                        List<byte> truncatedUid = new List<byte>();
                        truncatedUid.AddRange(_uid);
                        truncatedUid.RemoveRange(31, truncatedUid.Count - 31);
                        _uid = truncatedUid.ToArray();
                    }

                    // Requests above 64 bytes are split into several reads of at most 32 words
                    // each.
                    if (_length > 64) // big read together with extended read, xt_read
                    {
                        int readTotalBytes = _length;

                        // An odd start adds one byte, so the word reads reach the last requested
                        // byte. For example, _from=1 and _length=4 give 5 bytes, which is 3 words,
                        // covering bytes 0 to 5.
                        if (m_Offset.BlockByteOffset != 0)
                            readTotalBytes++;

                        // This is the ceiling of readTotalBytes/64. For 150 bytes, 150/64=2
                        // remainder 22, so 3 commands are needed.
                        int numCommands = readTotalBytes / 64;
                        if ((readTotalBytes % 64) != 0)           //rest
                            numCommands++;
                        List<int> readPointerList = new List<int>();
                        readPointerList.Add(firstBlockNumber);
                        for (int i = 1; i < numCommands; i++) {
                            // Each further read starts 32 words (64 bytes) after the one before
                            // it.
                            readPointerList.Add(firstBlockNumber + (32 * i));
                        }


                        List<byte> cmdBytes = new List<byte>();
                        byte readLengthWords = 32;
                        // Every command except the last reads a full 32 words. The last one is
                        // built below with the remaining length.
                        for (int i = 0; i < (numCommands - 1); i++) {
                            cmdBytes.Clear();
                            cmdBytes.Add(0x01);                         //for ext read is always 0x01, no masking possible
                            cmdBytes.Add(0x03);

                            // The word pointer is sent as three big-endian bytes.
                            cmdBytes.Add((byte)(readPointerList[i] >> 16));
                            cmdBytes.Add((byte)(readPointerList[i] >> 8));
                            cmdBytes.Add((byte)(readPointerList[i] & 0xFF));

                            cmdBytes.Add(readLengthWords);
                            cmdBytes.AddRange(_uid);
                            cmds.Add(new Command("reading EPC UHF words", m_RFIDReader.getv4Command(
                                0x30,
                                ReadCommandBytes.v4_EPC_ReadWords_CMDs,
                                cmdBytes.ToArray())));
                        }

                        // With 150 bytes, 150-2*64=22 bytes remain, so the last read asks for 11
                        // words, and an odd remainder rounds up.
                        readTotalBytes -= ((numCommands - 1) * 64);
                        readLengthWords = (byte)(readTotalBytes / 2);
                        if ((readTotalBytes % 2) != 0)
                            readLengthWords++;

                        cmdBytes.Clear();
                        cmdBytes.Add(0x01);                         //for ext read is always 0x01, no masking possible
                        cmdBytes.Add(0x03);
                        cmdBytes.Add((byte)(readPointerList[readPointerList.Count - 1] >> 16));
                        cmdBytes.Add((byte)(readPointerList[readPointerList.Count - 1] >> 8));
                        cmdBytes.Add((byte)(readPointerList[readPointerList.Count - 1] & 0xFF));

                        cmdBytes.Add(readLengthWords);
                        cmdBytes.AddRange(_uid);
                        cmds.Add(new Command("reading EPC UHF words", m_RFIDReader.getv4Command(
                            0x30,
                            ReadCommandBytes.v4_EPC_ReadWords_CMDs,
                            cmdBytes.ToArray())));
                    }
                    else {
                        int readTotalBytes = _length;

                        if (m_Offset.BlockByteOffset != 0)
                            readTotalBytes++;

                        // Worked example: _length=7 at an even _from gives 7 bytes, which is 4
                        // words after rounding up.
                        byte readLengthWords = (byte)(readTotalBytes / 2);
                        if ((readTotalBytes % 2) != 0)
                            readLengthWords++;
                        List<byte> cmdBytes = new List<byte>();
                        cmdBytes.Add(0x01);                         //for ext read is always 0x01, no masking possible
                        cmdBytes.Add(0x03);
                        cmdBytes.Add((byte)(firstBlockNumber >> 16));
                        cmdBytes.Add((byte)(firstBlockNumber >> 8));
                        cmdBytes.Add((byte)(firstBlockNumber & 0xFF));

                        cmdBytes.Add(readLengthWords);
                        cmdBytes.AddRange(_uid);
                        cmds.Add(new Command("reading EPC UHF words", m_RFIDReader.getv4Command(
                            0x30,
                            ReadCommandBytes.v4_EPC_ReadWords_CMDs,
                            cmdBytes.ToArray())));

                    }

                    break;
            }


            // The read state is set after the commands are built and before they are sent.
            m_threadOperation = ThreadOperations.READING_TAG;
            Tracer.WriteLine("ThreadOperation = READING_TAG");
            if (m_loggingData != null) {
                // The tag ID is recorded only when logging data exists.
                m_loggingData.TransponderID = _tagID;
            }

            // The payload-free marker is appended in every case, including unmatched names, so it
            // always ends the sequence.
            cmds.Add(new Command("read procedure complete"));
            // When _startSending is false, nothing is sent here and the caller receives the array.
            if (_startSending) {
                m_RFIDReader.StartSendingCommands(cmds);
                Tracer.WriteLine("StartSendingCommands read procedure");
            }

            return cmds.ToArray();
        }

    }
}
