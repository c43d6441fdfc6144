/*
 * Builds and starts a transponder write. The byte range (_from, _length) and the payload become a
 * list of reader commands, whose form depends on the tag family named by _operationName and, for
 * several families, on the reader protocol. For each family the range is mapped onto fixed-size
 * blocks or words. A read of the first or last block is queued when the range starts or ends
 * partway through one, and the partial-block counts go into the shared m_Offset object. Then one
 * write per block is queued, with the data padded by 0x00. After the switch, m_threadOperation is
 * set to WRITING_TAG, the list goes to m_RFIDReader.StartSendingCommands, and the same commands
 * come back as an array.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using microsensys.DevTools.Communication.InterfaceControl;
using System.Linq;
using microsensys.DevTools;
using microsensys.DevTools.Converter;
using TextDemoControl.Logging;
using TextDemoControl.Variables;
using CustomControls;
using CustomControls.MemoryControls;

namespace TextDemoControl
{
    public partial class TextUserControl : UserControl
    {
        #region STARTWRITEOPERATION FUNCTIONS

        /// <summary>
        /// Returns the queued commands in order. The list is empty for an unmatched name or for a
        /// family with no branch for the current protocol, and it is still passed to
        /// StartSendingCommands. _uid is appended to the UHF commands and chooses the ISO15693
        /// layout, _tagID is only stored for logging, and _antenna is read only by the UHF cases,
        /// defaulting to 0xFF. Payload bytes beyond the last computed block are never sent, and
        /// block space past the end of _data is filled with 0x00.
        /// </summary>
        private Command[] startWriteOperation(string _operationName, byte[] _uid, string _tagID, int _from, int _length, byte[] _data, byte _antenna = 0xFF)
        {
           
            // Logs the operation name, the UID and the payload as space-separated hex before any
            // shared state is touched.
            Tracer.WriteLine(String.Format("StartRead. TagFound: {0}, ID: {1}, From: {2}, Length: {3}, DataToWrite: {4}", _operationName, HEXString.FromByteArray(_uid, " "), _from, _length, HEXString.FromByteArray(_data, " ")));
            // These resets come first because each case below sets only the m_Offset fields it
            // needs. For example, CompleteLastBlockToWrite is set only when the range ends inside
            // a block. Any field a case leaves alone therefore keeps what Reset gives it, not a
            // value from an earlier operation.
            m_Offset.Reset();
            m_localTempBytes.Clear();
            m_localBytesToComplete.Clear();
            m_PicoTagParams.Reset();
            // _dataToSend is a working copy consumed from the front as blocks are filled, so the
            // caller's _data array is not modified.
            List<byte> _dataToSend = new List<byte>();
            _dataToSend.AddRange(_data);

            // _byteSize is the block or word size and _offsetNum the first user block for the
            // chosen family. Both stay 0 in cases that never set them.
            byte _byteSize = 0;
            byte _offsetNum = 0;
            int _firstBlock, _lastBlock;
            List<Command> commandsToSend = new List<Command>();
            // Reused buffer holding one block's data, and for several families its header, while a
            // write command is built; it is cleared after every block.
            List<byte> _dataHandle = new List<byte>();
            // Switch for tag type
            switch (_operationName)
            {
                // Pico-TAG memory is handled as 8-byte blocks with the user range starting at
                // block 3. The config block read is queued before anything else, so it is always
                // the first command in this case.
                case "search for inside contactless pico-TAG transponder":
                    {
                        // Searchin TAG config block to define size
                        commandsToSend.Add(new Command("reading PicoTAG config block (3)", m_RFIDReader.get3000Command(ReadCommandBytes.IIDG_ReadBlock8_CMD, new byte[] { 0x01 })));
                        byte _blockID = 0x40;
                        _byteSize = 0x08;
                        _offsetNum = 3;
                        // With _from = 10 and _length = 4: _firstBlock = 10 / 8 = 1,
                        // BlockByteOffset = 10 % 8 = 2, _lastBlock = 13 / 8 = 1, and adding 3
                        // gives block 4 for both ends.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        // Integer division truncates toward zero. With _from = 0 and _length = 0,
                        // _lastBlock is -1 / 8 = 0, so one block of zeros is still written. With
                        // _from = 8 and _length = 0, _lastBlock falls below _firstBlock and no
                        // write is queued.
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        _firstBlock += _offsetNum;
                        _lastBlock += _offsetNum;
                        byte _commandByte = 0x00;

                        //command to send offset bytes
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            // The offset read sends the command byte (0x00 at this point) followed
                            // by the first block number as a single byte.
                            commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { _commandByte, (byte)_firstBlock })));
                        }
                        // command to prepare data to send after offset
                        if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                        {
                            // The threshold is 2 because the config read is already in the list.
                            // The completing read is skipped only when an offset read exists and
                            // the range starts and ends in the same block, since that block is
                            // then read already. In the example, (2 + 4) % 8 = 6, the list already
                            // holds two reads and both ends are block 4, so no second read is
                            // queued.
                            if (commandsToSend.Count < 2 || _lastBlock != _firstBlock)
                            {
                                commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.PicoTAG_ReadBlock8_CMD, new byte[] { _commandByte, (byte)_lastBlock})));
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            // NumBytesToComplete is the tail of the last block the range does not
                            // cover, and NumBytesToCopy is the part it does. In the example they
                            // are 8 - 6 = 2 and 6.
                            m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                        }
                        _dataHandle.Clear();
                        // copy bytes to complete block with 0 value
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            // The first BlockByteOffset positions of the first block are 0x00
                            // placeholders for bytes the range does not cover. In the example, two
                            // zeros, then the four payload bytes, then two zero pads make up the
                            // 8-byte block.
                            _dataHandle.Add(0x00);
                        }
                        
                        // loop to add blocks containing data to send
                        for (int i = (_firstBlock); i <= _lastBlock; i++)
                        {
                            // Fills _dataHandle to exactly _byteSize bytes, taking payload bytes
                            // in order and padding with 0x00 once they run out. Only the first
                            // block starts with placeholders, because the buffer is cleared after
                            // each write.
                            while (_dataHandle.Count < _byteSize)
                            {
                                if (_dataToSend.Count > 0)
                                {
                                    _dataHandle.Add(_dataToSend[0]);
                                    _dataToSend.RemoveAt(0);
                                }
                                else
                                {
                                    _dataHandle.Add(0x00);
                                }
                            }
                            // Block numbers above 0xFF do not fit one byte. The number is rebased
                            // by 256, _offsetNum is added, and _blockID is ORed into the command
                            // byte; for i = 0x102 the block byte becomes 2 + 3 = 5. _commandByte
                            // is changed in place, so the bit stays set for every later block in
                            // this call.
                            if (i > 0xFF)
                            {
                                int _blockNumber = i - 256;
                                _blockNumber += _offsetNum;
                                _commandByte |= _blockID;
                                _dataHandle.Insert(0, (byte)_blockNumber);
                                _dataHandle.Insert(0, _commandByte);
                            }
                            else
                            {
                                // Inserting at index 0, block number first and command byte
                                // second, gives a payload of command byte, block number, then the
                                // 8 data bytes.
                                _dataHandle.Insert(0, (byte)(i));
                                _dataHandle.Insert(0, _commandByte);
                            }
                            // Both branches build the same write command from the current buffer;
                            // only the description text marks the last block.
                            if (i == _lastBlock)
                            {
                                commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.PicoTAG_WriteBlock8_CMD, _dataHandle.ToArray())));
                            }
                            else
                            {
                                commandsToSend.Add(new Command("writing iID-G block 16", m_RFIDReader.get3000Command(WriteCommandBytes.PicoTAG_WriteBlock8_CMD, _dataHandle.ToArray())));
                            }
                            // Clearing here keeps the next block from inheriting this block's
                            // header or data bytes.
                            _dataHandle.Clear();
                        }
                        // Marks the shared pico-tag state as an active write with LastResult 0xFF.
                        // Only this case and the P3000 iID-G branch set these fields, so other
                        // families leave them as Reset left them.
                        m_PicoTagParams.LastResult = 0xFF;
                        m_PicoTagParams.Operation = RWOperations.WRITE;
                        m_PicoTagParams.IsActive = true;

                        break;
                    }

                // iID-L uses 64-byte blocks starting at block 4. No command precedes the offset
                // read, so the completing-read check below uses a threshold of 1.
                case "search for iID-L transponder":
                    {
                        _byteSize = 0x40;
                        _offsetNum = 4;
                        // With _from = 100 and _length = 40: _firstBlock = 1 + 4 = 5,
                        // BlockByteOffset = 36, and _lastBlock = 139 / 64 + 4 = 6. Block 5 is read
                        // for the offset, and (36 + 40) % 64 = 12, so block 6 is read too, with 52
                        // bytes to complete and 12 to copy.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        _firstBlock += _offsetNum;
                        _lastBlock += _offsetNum;
                        //command to send offset bytes
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            // Block addresses are sent big-endian in two bytes, or in three when
                            // bits 16 to 23 are set. Block 0x010203 is sent as 01 02 03 and block
                            // 0x0105 as 01 05.
                            if ((_firstBlock & 0xFF0000) > 0)
                            {
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(_firstBlock >> 16), (byte)(_firstBlock >> 8), (byte)(_firstBlock & 0xFF) })));
                            }
                            else
                            {
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(_firstBlock >> 8), (byte)(_firstBlock & 0xFF) })));
                            }
                        }
                        // command to prepare data to send after offset
                        if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                        {
                            // The completing read is skipped only when the offset read was queued
                            // and both ends fall in the same block, which that read already
                            // covers.
                            if (commandsToSend.Count < 1 || _lastBlock != _firstBlock)
                            {
                                if ((_lastBlock & 0xFF0000) > 0)
                                {
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(_lastBlock >> 16), (byte)(_lastBlock >> 8), (byte)(_lastBlock & 0xFF) })));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.IIDL_ReadBlock64_CMD, new byte[] { (byte)(_lastBlock >> 8), (byte)(_lastBlock & 0xFF) })));
                                }
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                        }
                        _dataHandle.Clear();
                        // copy bytes to complete block with 0 value
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            _dataHandle.Add(0x00);
                        }
                        // loop to add blocks containing data to send
                        for (int i = (_firstBlock); i <= _lastBlock; i++)
                        {
                            while (_dataHandle.Count < _byteSize)
                            {
                                if (_dataToSend.Count > 0)
                                {
                                    _dataHandle.Add(_dataToSend[0]);
                                    _dataToSend.RemoveAt(0);
                                }
                                else
                                {
                                    _dataHandle.Add(0x00);
                                }
                            }                            
                            // The inserts at index 0 place the low address byte, then the high one
                            // in front of it, then the optional top byte, giving the same
                            // big-endian order as the reads ahead of the 64 data bytes.
                            _dataHandle.Insert(0, (byte)(i & 0xFF));
                            _dataHandle.Insert(0, (byte)(i >> 8));
                            if ((i & 0xFF0000) > 0)
                            {
                                _dataHandle.Insert(0, (byte)(i >> 16));
                            }                            
                            if (i == _lastBlock)
                            {
                                commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.IIDL_WriteBlock64_CMD, _dataHandle.ToArray())));
                            }
                            else
                            {
                                commandsToSend.Add(new Command("writing iID-G block 16", m_RFIDReader.get3000Command(WriteCommandBytes.IIDL_WriteBlock64_CMD, _dataHandle.ToArray())));
                            }
                            _dataHandle.Clear();
                        }
                        
                        break;
                    }

                case "search for ICODE transponder":
                    {
                        // blocks of 4 bytes from byte 0, as the ICODE read addresses the memory
                        _byteSize = 4;
                        // With _from = 6 and _length = 5: block 1 is read for its 2 leading bytes,
                        // and (2 + 5) % 4 = 3, so block 2 is read as well, with 1 byte to complete
                        // and 3 to copy. The writes are block 1 = 00 00 d0 d1 and block 2 = d2 d3
                        // d4 00.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        //command to send offset bytes
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            // ICODE blocks are addressed from 0 with no family offset, and the
                            // block number is sent as one byte.
                            commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.ICODE_ReadData_CMD, new byte[] { (byte)_firstBlock })));
                        }
                        // command to prepare data to send after offset
                        if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                        {
                            if (commandsToSend.Count < 1 || _lastBlock != _firstBlock)
                            {
                                commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.ICODE_ReadData_CMD, new byte[] { (byte)_lastBlock })));
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                        }
                        _dataHandle.Clear();
                        // copy bytes to complete block with 0 value
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            _dataHandle.Add(0x00);
                        }
                        // loop to add blocks containing data to send
                        for (int i = (_firstBlock); i <= _lastBlock; i++)
                        {
                            while (_dataHandle.Count < _byteSize)
                            {
                                if (_dataToSend.Count > 0)
                                {
                                    _dataHandle.Add(_dataToSend[0]);
                                    _dataToSend.RemoveAt(0);
                                }
                                else
                                {
                                    _dataHandle.Add(0x00);
                                }
                            }
                            // The ICODE write payload is the one-byte block number followed by the
                            // 4 data bytes.
                            _dataHandle.Insert(0, (byte)i);
                            if (i == _lastBlock)
                            {
                                commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.ICODE_WriteData_CMD, _dataHandle.ToArray())));
                            }
                            else
                            {
                                commandsToSend.Add(new Command("writing ICODE data", m_RFIDReader.get3000Command(WriteCommandBytes.ICODE_WriteData_CMD, _dataHandle.ToArray())));
                            }
                            _dataHandle.Clear();
                        }

                        break;
                    }

                case "search for iID-D transponder":
                    {
                        

                        break;
                    }

                case "search for ISO15693 transponder":
                    {
                        // The flag derived from the UID chooses the block size and first user
                        // block below. It is also sent as the parameter of the set-option-flag
                        // command in both protocol branches.
                        byte _flag = TagType.getTAGISOTypeFlag(_uid);
                        switch (_flag)
                        {
                            case 0x81: // iID F
                                {
                                    _byteSize = 0x08;
                                    // For flag 0x81, blocks are 8 bytes. The user range starts at
                                    // block 0 when is_iIDF accepts the UID, and at block 0x0D
                                    // otherwise.
                                    if (TagType.is_iIDF(_uid))
                                    {
                                        _offsetNum = 0;
                                    }
                                    else
                                    {
                                        _offsetNum = 0x0D;
                                    }
                                    break;
                                }
                            case 0xA0: //PIco isotag
                                {
                                    _byteSize = 8;
                                    _offsetNum = 0x03;
                                    break;
                                }
                            default: //manage all other memory most common
                                {
                                    // Any other flag value gets 4-byte blocks starting at block 0.
                                    _byteSize = 4;
                                    _offsetNum = 0x00;
                                    break;
                                }
                        }

                        // For a 0xA0 tag with _from = 20 and _length = 8: _firstBlock = 2 + 3 = 5,
                        // BlockByteOffset = 4, and _lastBlock = 27 / 8 + 3 = 6. Since (4 + 8) % 8
                        // = 4, block 6 is read for completion, with 4 bytes to complete and 4 to
                        // copy.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        _firstBlock += _offsetNum;
                        _lastBlock += _offsetNum;
                        // The P3000 and Pv4 branches queue the same sequence in different frames.
                        // If the reader uses neither protocol, only m_Offset.BlockByteOffset is
                        // set and this case queues nothing.
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            commandsToSend.Add(new Command("setting ISO15693 Option Flag", m_RFIDReader.get3000Command(ReadCommandBytes.ISO15693_SetOptionFlag_CMD, new byte[] { _flag })));
                            //command to send offset bytes
                            if (m_Offset.BlockByteOffset != 0)
                            {
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.ISO15693_ReadBlock_CMD, new byte[] { (byte)_firstBlock })));
                            }
                            // command to prepare data to send after offset
                            if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                            {
                                // The threshold is 2 because the set-option-flag command is
                                // already first in the list. A second read is skipped only when
                                // the offset read exists and covers the same block.
                                if (commandsToSend.Count < 2 || _lastBlock != _firstBlock)
                                {
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.ISO15693_ReadBlock_CMD, new byte[] { (byte)_lastBlock })));
                                }
                                m_Offset.CompleteLastBlockToWrite = true;
                                m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                                m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                            }
                            _dataHandle.Clear();
                            // copy bytes to complete block with 0 value
                            for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                            {
                                _dataHandle.Add(0x00);
                            }

                            // loop to add blocks containing data to send
                            for (int i = (_firstBlock); i <= _lastBlock; i++)
                            {
                                while (_dataHandle.Count < _byteSize)
                                {
                                    if (_dataToSend.Count > 0)
                                    {
                                        _dataHandle.Add(_dataToSend[0]);
                                        _dataToSend.RemoveAt(0);
                                    }
                                    else
                                    {
                                        _dataHandle.Add(0x00);
                                    }
                                }
                                // The P3000 ISO15693 write payload is the one-byte block number
                                // followed by the block's data bytes.
                                _dataHandle.Insert(0, (byte)(i));
                                if (i == _lastBlock)
                                {
                                    commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.ISO15693_WriteBlock_CMD, _dataHandle.ToArray())));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("writing ISO15693 block", m_RFIDReader.get3000Command(WriteCommandBytes.ISO15693_WriteBlock_CMD, _dataHandle.ToArray())));
                                }
                                _dataHandle.Clear();
                            }
                        }

                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.Pv4)
                        {
                            // The v4 frames are built through getv4Command. Each read and flag
                            // command carries a GET_byte or SET_byte selector as its first
                            // parameter, ahead of the flag or block number.
                            commandsToSend.Add(new Command("setting ISO15693 Option Flag", m_RFIDReader.getv4Command(0x50, ReadCommandBytes.v4_ISO15693_SetOptionFlag_CMDs, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET_byte, _flag })));
                            //command to send offset bytes
                            if (m_Offset.BlockByteOffset != 0)
                            {
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.getv4Command(0x50, ReadCommandBytes.v4_ISO15693_ReadBlock_CMDs, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.GET_byte, (byte)_firstBlock })));
                            }
                            // command to prepare data to send after offset
                            if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                            {
                                // The same threshold of 2 applies, since the v4 set-option-flag
                                // command is queued first in this branch as well.
                                if (commandsToSend.Count < 2 || _lastBlock != _firstBlock)
                                {
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.getv4Command(0x50, ReadCommandBytes.v4_ISO15693_ReadBlock_CMDs, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.GET_byte, (byte)_lastBlock })));
                                }
                                m_Offset.CompleteLastBlockToWrite = true;
                                m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                                m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                            }
                            _dataHandle.Clear();
                            // copy bytes to complete block with 0 value
                            for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                            {
                                _dataHandle.Add(0x00);
                            }

                            // loop to add blocks containing data to send
                            for (int i = (_firstBlock); i <= _lastBlock; i++)
                            {
                                while (_dataHandle.Count < _byteSize)
                                {
                                    if (_dataToSend.Count > 0)
                                    {
                                        _dataHandle.Add(_dataToSend[0]);
                                        _dataToSend.RemoveAt(0);
                                    }
                                    else
                                    {
                                        _dataHandle.Add(0x00);
                                    }
                                }
                                // The v4 write payload is 0x00, the one-byte block number, then
                                // the data. The two inserts at index 0 produce that order.
                                _dataHandle.Insert(0, (byte)(i));
                                _dataHandle.Insert(0, 0x00);
                                if (i == _lastBlock)
                                {
                                    commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.getv4Command(0x50, WriteCommandBytes.v4_ISO15693_WriteBlock_CMDs, _dataHandle.ToArray())));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("writing ISO15693 block", m_RFIDReader.getv4Command(0x50, WriteCommandBytes.v4_ISO15693_WriteBlock_CMDs, _dataHandle.ToArray())));
                                }
                                _dataHandle.Clear();
                            }
                        }
                        break;
                    }

                // iID-G uses 16-byte blocks from block 0. Commands are built only for a P3000
                // reader; for any other protocol, only BlockByteOffset is set.
                case "search for iID-G transponder":
                    {
                        _byteSize = 0x10;
                        _offsetNum = 0;
                        // With _from = 0 and _length = 20: blocks 0 and 1, no offset read, and (0
                        // + 20) % 16 = 4, so block 1 is read with 12 bytes to complete and 4 to
                        // copy. Block 1 is written as 4 data bytes followed by 12 zeros.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;                        
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            //command to send offset bytes
                            if (m_Offset.BlockByteOffset != 0)
                            {
                                // iID-G reads and writes put a 0x00 byte before the single-byte
                                // block number.
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)_firstBlock })));
                            }
                            // command to prepare data to send after offset
                            if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                            {
                                if (commandsToSend.Count < 1 || _lastBlock != _firstBlock)
                                {
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.IIDG_ReadBlock16_CMD, new byte[] { 0x00, (byte)_lastBlock })));
                                }
                                m_Offset.CompleteLastBlockToWrite = true;
                                m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                                m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                            }
                            _dataHandle.Clear();
                            // copy bytes to complete block with 0 value
                            for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                            {
                                _dataHandle.Add(0x00);
                            }
                            // loop to add blocks containing data to send
                            for (int i = (_firstBlock); i <= _lastBlock; i++)
                            {
                                while (_dataHandle.Count < _byteSize)
                                {
                                    if (_dataToSend.Count > 0)
                                    {
                                        _dataHandle.Add(_dataToSend[0]);
                                        _dataToSend.RemoveAt(0);
                                    }
                                    else
                                    {
                                        _dataHandle.Add(0x00);
                                    }
                                }
                                // Inserting the block number and then 0x00 at index 0 gives a
                                // payload of 0x00, block number, 16 data bytes.
                                _dataHandle.Insert(0, (byte)(i));
                                _dataHandle.Insert(0, 0x00);
                                if (i == _lastBlock)
                                {
                                    commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.IIDG_WriteBlock16_CMD, _dataHandle.ToArray())));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("writing iID-G block 16", m_RFIDReader.get3000Command(WriteCommandBytes.IIDG_WriteBlock16_CMD, _dataHandle.ToArray())));
                                }
                                _dataHandle.Clear();
                            }
                            // Same shared pico-tag marking as in the pico-TAG case, applied here
                            // only when the reader uses P3000.
                            m_PicoTagParams.LastResult = 0xFF;
                            m_PicoTagParams.Operation = RWOperations.WRITE;   
                            m_PicoTagParams.IsActive = true;
                        }
                        
                        break;
                    }

                case "search for ISO14443-A transponder":
                    {
                        _byteSize = 4;
                        _offsetNum = 4; // 16 bytes for iID SLE-PR16-B inside 64 bytes iID SLE-L2 
                        // With _from = 6 and _length = 4: _firstBlock = 1 + 4 = 5, BlockByteOffset
                        // = 2, and _lastBlock = 9 / 4 + 4 = 6. Both blocks are read, since (2 + 4)
                        // % 4 = 2 and the ends differ.
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        _firstBlock += _offsetNum;
                        _lastBlock += _offsetNum;
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            //command to send offset bytes
                            if (m_Offset.BlockByteOffset != 0)
                            {
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443A_ReadBlock16_CMD, new byte[] { (byte)_firstBlock})));
                            }
                            // command to prepare data to send after offset
                            if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                            {
                                // ISO14443Operation is set only here, and only when the range ends
                                // inside a block, together with CompleteLastBlockToWrite.
                                m_Offset.ISO14443Operation = true;
                                if (commandsToSend.Count < 1 || _firstBlock != _lastBlock)
                                {
                                    // Reads use the ISO14443A_ReadBlock16 command, while each
                                    // write sends a single 4-byte block through
                                    // ISO14443A_WriteBlock4.
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443A_ReadBlock16_CMD, new byte[] { (byte)_lastBlock })));
                                }
                                m_Offset.CompleteLastBlockToWrite = true;
                                m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                                m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                            }
                            _dataHandle.Clear();
                            // copy bytes to complete block with 0 value
                            for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                            {
                                _dataHandle.Add(0x00);
                            }
                            // loop to add blocks containing data to send
                            for (int i = (_firstBlock); i <= _lastBlock; i++)
                            {
                                while (_dataHandle.Count < _byteSize)
                                {
                                    if (_dataToSend.Count > 0)
                                    {
                                        _dataHandle.Add(_dataToSend[0]);
                                        _dataToSend.RemoveAt(0);
                                    }
                                    else
                                    {
                                        _dataHandle.Add(0x00);
                                    }
                                }
                                // The ISO14443-A write payload is the one-byte block number
                                // followed by the 4 data bytes.
                                _dataHandle.Insert(0, (byte)i);
                                if (i == _lastBlock)
                                {
                                    commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.ISO14443A_WriteBlock4_CMD, _dataHandle.ToArray())));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("writing ISO14443-A block 4", m_RFIDReader.get3000Command(WriteCommandBytes.ISO14443A_WriteBlock4_CMD, _dataHandle.ToArray())));
                                }
                                _dataHandle.Clear();
                            }
                        }

                        break;
                    }

                case "search for ISO14443-B transponder":
                    {
                        // ISO14443-B uses 32-byte blocks from block 0, and commands are built only
                        // for a P3000 reader.
                        _byteSize = 0x20;
                        _offsetNum = 0;
                        _firstBlock = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        _lastBlock = (_from + _length - 1) / _byteSize;
                        _firstBlock += _offsetNum;
                        _lastBlock += _offsetNum;
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            // _bytes is one 7-byte parameter array shared by the reads and the
                            // writes of this case. Only indices 5 and 6 are ever assigned, so
                            // indices 0 to 4 stay 0x00. Each read sends all seven bytes.
                            byte[] _bytes = new byte[7];
                            //command to send offset bytes
                            if (m_Offset.BlockByteOffset != 0)
                            {
                                // Index 5 is block * 32 / 480 and index 6 is block % 15. For block
                                // 17 these are 544 / 480 = 1 and 17 % 15 = 2.
                                _bytes[5] = (byte)((_firstBlock * 32) / 480);
                                _bytes[6] = (byte)(_firstBlock % 15);
                                commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443B_ReadBlock32_CMD, _bytes)));
                            }
                            // command to prepare data to send after offset
                            if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                            {
                                
                                // The completing read is skipped only when an offset read was
                                // queued and both ends fall in the same block. Indices 5 and 6 are
                                // overwritten for the last block before that read is built.
                                if (commandsToSend.Count < 1 || _firstBlock != _lastBlock)
                                {
                                    _bytes[5] = (byte)((_lastBlock * 32) / 480);
                                    _bytes[6] = (byte)(_lastBlock % 15);
                                    commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.get3000Command(ReadCommandBytes.ISO14443B_ReadBlock32_CMD, _bytes)));
                                }
                                m_Offset.CompleteLastBlockToWrite = true;
                                m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                                m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                            }
                            _dataHandle.Clear();
                            // copy bytes to complete block with 0 value
                            for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                            {
                                _dataHandle.Add(0x00);
                            }
                            // loop to add blocks containing data to send
                            for (int i = (_firstBlock); i <= _lastBlock; i++)
                            {
                                while (_dataHandle.Count < _byteSize)
                                {
                                    if (_dataToSend.Count > 0)
                                    {
                                        _dataHandle.Add(_dataToSend[0]);
                                        _dataToSend.RemoveAt(0);
                                    }
                                    else
                                    {
                                        _dataHandle.Add(0x00);
                                    }
                                }
                                // Indices 5 and 6 are recomputed for every written block, so
                                // values left over from the reads do not carry into the writes.
                                _bytes[5] = (byte)((i * 32) / 480);
                                _bytes[6] = (byte)(i % 15);
                                _dataHandle.Insert(0, (byte)i);
                                // The loop inserts _bytes[6] down to _bytes[1] at the front. The
                                // payload is therefore _bytes[1] to _bytes[6], the block number,
                                // then 32 data bytes, and _bytes[0] is not included.
                                for (int j = _bytes.Length - 1; j > 0; j--)
                                {
                                    _dataHandle.Insert(0, _bytes[j]);
                                }
                                if (i == _lastBlock)
                                {
                                    commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.get3000Command(WriteCommandBytes.ISO14443B_WriteBlock32_CMD, _dataHandle.ToArray())));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command("writing ISO14443-B block 32", m_RFIDReader.get3000Command(WriteCommandBytes.ISO14443B_WriteBlock32_CMD, _dataHandle.ToArray())));
                                }
                                _dataHandle.Clear();
                            }
                        }
                        break;
                    }

                case "search for LEGIC transponder":
                    {
                        if (m_RFIDReader.ConnectionSettings.ProtocolType == (int)ProtocolTypes.P3000)
                        {
                            
                        }

                        break;
                    }

                // The three UHF operation names share one path, in which data is written one
                // 2-byte word per command.
                case "search for UHF transponder":
                case "search for UHF transponder IND0906":
                case "search for UHF transponder extended":
                    {
                        // Antenna handling runs only when the reader reports multiple antennas.
                        // Otherwise _antenna has no effect.
                        if (m_ReaderInfo.HasMultipleAntenna)
                        {
                            
                            // For readers that are neither TCP, UDP nor PCan, a SelectAntenna
                            // command is queued ahead of any read or write. It counts toward
                            // commandsToSend.Count in the completing-read check below.
                            if (!m_RFIDReader.ConnectionSettings.IsTcpReader && !m_RFIDReader.ConnectionSettings.IsUdpReader && !m_RFIDReader.ConnectionSettings.IsPCanReader)
                            {                                
                                // Antenna 0x80 is sent as the parameter pair 0x01, 0x01 after
                                // SET_byte, and any other value as a single byte. The description
                                // text shows the requested antenna either way.
                                if (_antenna == 0x80)
                                {
                                    commandsToSend.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna), m_RFIDReader.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.SelectAntenna, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET_byte, 0x01, 0x01 })));
                                }
                                else
                                {
                                    commandsToSend.Add(new Command(String.Format("{0}0x{1:X2}", "select IND 0906 Antenna_", _antenna), m_RFIDReader.getv4Command(0x10, microsensys.DevTools.Communication.Protocols.iIDv4.Reader_CMDs.SelectAntenna, new byte[] { microsensys.DevTools.Communication.Protocols.iIDv4.StdParams.SET_byte, _antenna})));
                                }

                            }
                            else
                            {
                                // For TCP, UDP or PCan readers no command is queued. Instead the
                                // low byte of RemotePCanAddr is replaced by the antenna, so
                                // 0x12345601 with antenna 0x02 becomes 0x12345602. It is changed
                                // only when it differs.
                                if ((m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFF) != _antenna)
                                {
                                    m_RFIDReader.ConnectionSettings.RemotePCanAddr = (m_RFIDReader.ConnectionSettings.RemotePCanAddr & 0xFFFFFF00) + _antenna;
                                }
                            }

                        }

                        _byteSize = 2;
                        _offsetNum = 0;

                        // With _from = 5 and _length = 2: _firstWord = 2, BlockByteOffset = 1, and
                        // _lastWord = 6 / 2 = 3. The payload straddles two words.
                        int _firstWord = _from / _byteSize;
                        m_Offset.BlockByteOffset = _from % _byteSize;
                        int _lastWord = (_from + _length - 1) / _byteSize;
                        // If ID is bigger than size of buffer then change handling ID  
                        List<byte> _CMDHandle = new List<byte>();
                        // A UID longer than 31 bytes is cut to its first 31 bytes before being
                        // appended to every read and write below. Shorter UIDs are used whole.
                        if (_uid.Length > 31)
                        {
                            List<byte> _truncatedUid = new List<byte>();
                            _truncatedUid.AddRange(_uid);
                            _truncatedUid.RemoveRange(31, _truncatedUid.Count - 31);
                            _uid = _truncatedUid.ToArray();
                        }


                        //command to send offset bytes
                        if (m_Offset.BlockByteOffset != 0)
                        {
                            _CMDHandle.Clear(); //MBBvirt = 01; length = 03; Cor. adr. high, mid, low;MBI = 01; Uidlength; UID
                            _CMDHandle.Add(0x01);
                            _CMDHandle.Add(0x03);
                            // Word addresses are sent as three big-endian bytes, so word 2 becomes
                            // 00 00 02.
                            _CMDHandle.Add((byte)(_firstWord >> 16));
                            _CMDHandle.Add((byte)(_firstWord >> 8));
                            _CMDHandle.Add((byte)(_firstWord & 0xFF));
                            _CMDHandle.Add(0x01);
                            _CMDHandle.AddRange(_uid);
                            commandsToSend.Add(new Command("reading offset bytes", m_RFIDReader.getv4Command(0x30, ReadCommandBytes.v4_EPC_ReadWords_CMDs, _CMDHandle.ToArray())));
                        }
                        // command to prepare data to send after offset
                        if ((m_Offset.BlockByteOffset + _length) % _byteSize != 0)
                        {
                            // The count includes any antenna command queued above. With one
                            // present, the completing read is queued only when the first and last
                            // words differ. In the example, (1 + 2) % 2 = 1 and words 2 and 3
                            // differ, so word 3 is read, with NumBytesToComplete and
                            // NumBytesToCopy both 1.
                            if (commandsToSend.Count < 1 || _lastWord != _firstWord)
                            {
                                _CMDHandle.Clear();//MBBvirt = 01; length = 03; Cor. adr. high, mid, low;MBI = 01; Uidlength; UID
                                _CMDHandle.Add(0x01);
                                _CMDHandle.Add(0x03);
                                _CMDHandle.Add((byte)(_lastWord >> 16));
                                _CMDHandle.Add((byte)(_lastWord >> 8));
                                _CMDHandle.Add((byte)(_lastWord & 0xFF));
                                _CMDHandle.Add(0x01);
                                _CMDHandle.AddRange(_uid);
                                commandsToSend.Add(new Command("reading bytes to complete block", m_RFIDReader.getv4Command(0x30, ReadCommandBytes.v4_EPC_ReadWords_CMDs, _CMDHandle.ToArray())));
                            }
                            m_Offset.CompleteLastBlockToWrite = true;
                            m_Offset.NumBytesToComplete = _byteSize - ((m_Offset.BlockByteOffset + _length) % _byteSize);
                            m_Offset.NumBytesToCopy = (m_Offset.BlockByteOffset + _length) % _byteSize;
                        }
                        _dataHandle.Clear();
                        // copy bytes to complete block with 0 value
                        for (int i = 0; i < m_Offset.BlockByteOffset; i++)
                        {
                            _dataHandle.Add(0x00);
                        }
                        // loop to add blocks containing data to send
                        for (int i = (_firstWord); i <= _lastWord; i++)
                        {
                            // Each word holds exactly two bytes. In the example, word 2 is 00 d0
                            // and word 3 is d1 00.
                            while (_dataHandle.Count < _byteSize)
                            {
                                if (_dataToSend.Count > 0)
                                {
                                    _dataHandle.Add(_dataToSend[0]);
                                    _dataToSend.RemoveAt(0);
                                }
                                else
                                {
                                    _dataHandle.Add(0x00);
                                }
                            }
                            // The write payload is 0x00, 0x03, three address bytes, the word's two
                            // data bytes, then the UID. Unlike the reads, it starts with 0x00 and
                            // has no 0x01 byte before the UID.
                            _CMDHandle.Clear();
                            _CMDHandle.Add(0x00);
                            _CMDHandle.Add(0x03);
                            _CMDHandle.Add((byte)(i >> 16));
                            _CMDHandle.Add((byte)(i >> 8));
                            _CMDHandle.Add((byte)(i & 0xFF));
                            _CMDHandle.Add(_dataHandle[0]);
                            _CMDHandle.Add(_dataHandle[1]);
                            _CMDHandle.AddRange(_uid);
                            if (i == _lastWord)
                            {
                                commandsToSend.Add(new Command("writing last block needed", m_RFIDReader.getv4Command(0x30, WriteCommandBytes.v4_EPC_WriteWord_CMDs, _CMDHandle.ToArray())));
                            }
                            else
                            {
                                commandsToSend.Add(new Command("writing EPC UHF word", m_RFIDReader.getv4Command(0x30, WriteCommandBytes.v4_EPC_WriteWord_CMDs, _CMDHandle.ToArray())));
                            }
                            _dataHandle.Clear();
                        }
                        break;
                    }

                // An unrecognised operation name queues nothing, but the code below still sets the
                // write state and starts sending the empty list.
                default:
                    { break; }


            }
            // The thread operation is set before StartSendingCommands, so it already reads
            // WRITING_TAG when sending begins.
            m_threadOperation = ThreadOperations.WRITING_TAG;
            Tracer.WriteLine("ThreadOperation = WRITING_TAG");
            // The transponder ID is recorded only when a logging object exists. Without one, the
            // write proceeds unlogged.
            if (m_loggingData != null) 
                        {
                            m_loggingData.TransponderID = _tagID;
                        }
            m_RFIDReader.StartSendingCommands(commandsToSend);
            Tracer.WriteLine("StartSendingCommands write procedure");
            // Returns the same Command objects that were handed to StartSendingCommands, in queue
            // order.
            return commandsToSend.ToArray();
        }

        #endregion STARTWRITEOPERATION FUNCTIONS
    }
}
