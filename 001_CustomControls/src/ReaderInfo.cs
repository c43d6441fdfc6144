using System;
using System.Collections.Generic;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;

namespace CustomControls
{
    /// <summary>
    /// Class to hold information about the reader
    /// </summary>
    public class ReaderInfo
    {
        /// <summary>
        /// Reader ID number
        /// </summary>
        public int IdNumber;

        /// <summary>
        /// HW configuration
        /// </summary>
        public int HwConfig;

        /// <summary>
        /// HW index number
        /// </summary>
        public int HwIndex;

        /// <summary>
        /// FW configuration
        /// </summary>
        public int FwConfig;

        /// <summary>
        /// FW index number
        /// </summary>
        public int FwIndex;

        /// <summary>
        /// FW build number
        /// </summary>
        public int FwBuild;

        /// <summary>
        /// List of supported frequencies
        /// </summary>
        public List<int> SupportedFrequencies = null;

        /// <summary>
        /// is new electronic
        /// </summary>
        public bool IsNewElectronic = false;

        /// <summary>
        /// Configuration byte
        /// </summary>
        public byte ConfigByte;

        /// <summary>
        /// mode byte
        /// </summary>
        public byte ModeByte;

        /// <summary>
        /// checks if this reader has more than one antenna
        /// </summary>
        public bool HasMultipleAntenna
        {
            // NumberOfSupportedAntenna starts at -1 and nothing in this class sets it. This stays
            // false until a caller assigns a value above 1.
            get { return NumberOfSupportedAntenna > 1; }
        }

        /// <summary>
        /// returns the amount of maximal possible antenna based on the hw/fw config values
        /// </summary>
        public int DefaultNumAntenna
        {
            get
            {
                // Only HwConfig is consulted here. Any unlisted value, including the 0 of a fresh
                // instance, yields one antenna.
                switch (this.HwConfig)
                {
                    case 0xAB:
                        {
                            return 2;
                        }
                    case 0xC7:
                    case 0xC8:
                        {
                            return 8;
                        } 
                    case 0xCB:
                        {
                            return 2;
                        }
                    case 0xD0:
                        {
                            return 2;
                        }

                    default:
                        {
                            return 1; 
                        }
                        
                }
            }
        }

        /// <summary>
        /// UHF Extended Inventory availability
        /// </summary>
        public UHFScanType SupportedUhfScan
        {
            get
            {
                // Only on MS S OS is the extended inventory a valid option
                if (Platform.IsMSSComputer && this.IsUhfExtendedInventorySupported)
                {
                    // When extended inventory is supported, the public ExtendedUhfScanSelected
                    // field wins over every firmware table below. Assigning that field therefore
                    // changes what this property returns.
                    return this.ExtendedUhfScanSelected;
                }

                switch (HwConfig)
                {
                    case 0xAB:
                    case 0xC8:
                        {
                            // For these HwConfig values only FwConfig 0x98 is looked up further.
                            // Any other firmware gives Ant regardless of index or build.
                            if (FwConfig != 0x98)
                            {
                                // A3 Old FS4ABXX FW without PC support
                                return UHFScanType.Ant;
                            }

                            // This index table is repeated for FwConfig 0x98 in the default
                            // branch, so keep both in step.
                            switch (FwIndex)
                            {
                                case 0x00:  // 2006 RFID-500/501 SENPROX
                                case 0x01:  // 2006 RFID-500/501 SEN
                                case 0x02:  // 2006 RFID-500 RV-PD2
                                    return UHFScanType.Ant;
                                case 0x03:  // 2007 RFID-500/501 SENPROX
                                case 0x04:  // 2007 RFID-500/501 SEN
                                    return UHFScanType.Ant_PC;
                                default:
                                    return UHFScanType.Ant_PC_RSSI;
                            }
                     }
                    case 0xC7:
                        {
                            // A3 Old FS4AJXX PDA
                            return UHFScanType.Ant;
                        }
                    // Every other HwConfig, including the 0 of a fresh instance, is decided by
                    // FwConfig. An unlisted FwConfig breaks out and ends in Unknown.
                    default:
                        {
                            // A4 New Electronic
                            switch (this.FwConfig)
                            {
                                case 0x98: // FwConfig == 0x98
                                    switch (FwIndex)
                                    {
                                        case 0x00:  // 2006 RFID-500/501 SENPROX
                                        case 0x01:  // 2006 RFID-500/501 SEN
                                        case 0x02:  // 2006 RFID-500 RV-PD2
                                            return UHFScanType.Ant;
                                        case 0x03:  // 2007 RFID-500/501 SENPROX
                                        case 0x04:  // 2007 RFID-500/501 SEN
                                            return UHFScanType.Ant_PC;
                                        default:
                                            return UHFScanType.Ant_PC_RSSI;
                                    }
                                case 0xF1:

                                    switch (this.FwIndex)
                                    {
                                        // Old electronic
                                        case 0x00:
                                            // FwBuild is still -1 when only SetReaderIdInfo has
                                            // run, since that method does not set it, and this
                                            // firmware then reports Unknown. Example: build 0x0A
                                            // gives Standard and build 0x0B gives Ant_PC.
                                            switch (this.FwBuild)
                                            {
                                                case -1:
                                                    {
                                                        return UHFScanType.Unknown;
                                                    }
                                                case 0x00:
                                                case 0x01:
                                                case 0x02:
                                                case 0x03:
                                                case 0x04:
                                                case 0x05:
                                                case 0x06:
                                                case 0x07:
                                                case 0x08:
                                                case 0x09:
                                                case 0x0A:
                                                    {
                                                        return UHFScanType.Standard;
                                                    }
                                                default:
                                                    {
                                                        return UHFScanType.Ant_PC;
                                                    }
                                            }
                                        case 0x01:
                                            // Builds 0x00 to 0x11 give Ant_PC. Anything else,
                                            // including an unread build of -1, falls to
                                            // Ant_PC_RSSI.
                                            switch (this.FwBuild)
                                            {
                                                case 0x00:
                                                case 0x01:
                                                case 0x02:
                                                case 0x03:
                                                case 0x04:
                                                case 0x05:
                                                case 0x06:
                                                case 0x07:
                                                case 0x08:
                                                case 0x09:
                                                case 0x0A:
                                                case 0x0B:
                                                case 0x0C:
                                                case 0x0D:
                                                case 0x0E:
                                                case 0x0F:
                                                case 0x10:
                                                case 0x11:
                                                    {
                                                        return UHFScanType.Ant_PC;
                                                    }
                                                default:
                                                    {
                                                        return UHFScanType.Ant_PC_RSSI;
                                                    }

                                            }
                                        default:
                                            return UHFScanType.Ant_PC_RSSI;
                                    }
                                case 0xF3:
                                    if (this.FwIndex == 0x00)
                                    {
                                        // Builds 0x02 to 0x04 give Standard and builds 0x05 to
                                        // 0x0C give Ant_PC. Every other build, including 0x00,
                                        // 0x01 and -1, gives Ant_PC_RSSI.
                                        switch (this.FwBuild)
                                        {
                                            // Old ele
                                            case 0x02:
                                            case 0x03:
                                            case 0x04:
                                                {
                                                    return UHFScanType.Standard;
                                                }

                                            // Old ele
                                            case 0x05:
                                            case 0x06:
                                            case 0x07:
                                            case 0x08:
                                            case 0x09:
                                            case 0x0A:
                                            case 0x0B:
                                            case 0x0C:
                                                {
                                                    return UHFScanType.Ant_PC;
                                                }
                                            default:
                                                {
                                                    return UHFScanType.Ant_PC_RSSI;
                                                }
                                        }
                                    }
                                    else
                                    {
                                        return UHFScanType.Ant_PC_RSSI;
                                    }
                                case 0xF2:
                                    return UHFScanType.Unknown;
                                default:
                                    break;
                            }
                            break;
                        }
                }

                // If nothing else fits
                return UHFScanType.Unknown;
            }
        }

        /// <summary>
        /// Indicates if the current interface type (== frequency) is selectable
        /// </summary>
        public bool IsFrequencyOk
        {
            get
            {
                // Supported frequencies not set, assume everything is OK
                if (this.SupportedFrequencies == null)
                {
                    return true;
                }

                // Contains compares InterfaceType by value, so InterfaceType (set by
                // SetReaderIdInfo) must use the same numbering as the entries SetHardwareInfo
                // adds. An empty list, which occurs when descriptors carry no known bit, makes
                // every frequency fail.
                return this.SupportedFrequencies.Contains(this.InterfaceType);
            }
        }

        /// <summary>
        /// SPC mode selected
        /// </summary>
        public bool IsSpcMode
        {
            get
            {
                // If mode byte equals 1
                return (this.ModeByte == 1);
            }
        }

        /// <summary>
        /// Mode button enabled
        /// </summary>
        public bool IsButtonModeEnabled
        {
            get
            {
                // If lowest bit of config byte is set
                return ((ConfigByte & 0x01) != 0);
            }
        }

        /// <summary>
        /// Current Number of supported antenna
        /// </summary>
        public int NumberOfSupportedAntenna = -1;

        /// <summary>
        /// Determines if the reader has completed its initialization. This is an important criteria as 
        /// no reader information are available before initialization has been completed (Add data via API-command)
        /// </summary>
        public bool DetectionCompleted = false;

        /// <summary>
        /// Interface mode at which the reader is configured
        /// </summary>
        public int InterfaceType;

        /// <summary>
        /// Auto off value
        /// </summary>
        public byte AutoOffValue;

        /// <summary>
        /// Default UHF Q value
        /// </summary>
        public byte UhfDefaultQ;

        /// <summary>
        /// Default UHF power
        /// </summary>
        public byte UhfDefaultPower;

        /// <summary>
        /// UHF session
        /// </summary>
        public byte UhfSession;

        /// <summary>
        /// Extended UHF options - checks if the extended inventory is supported by the reader firmware
        /// </summary>
        public bool IsUhfExtendedInventorySupported
        {
            get
            {
                // Extended Inventory is only supported by MS S readers
                if (!Platform.IsMSSComputer)
                {
                    return false;
                }

                bool compatible;
                // Thresholds per firmware: 0x98 needs an index above 5, or index 5 with build 0x0A
                // or later. 0xF1 needs an index above 1, or index 1 with build 0x1C or later. 0xF3
                // needs build 0x18 or later only when the index is 0. Any other FwConfig counts as
                // supported, and an unread build of -1 fails every build threshold. Example: 0xF1,
                // index 1, build 0x1B gives false, while build 0x1C gives true.
                switch (this.FwConfig)
                {
                    case 0x98:
                        {
                            if (this.FwIndex < 0x05)
                            {
                                compatible = false;
                            }
                            else if (this.FwIndex == 0x05)
                            {
                                if (this.FwBuild < 0x0A)
                                {
                                    compatible = false;
                                }
                                else
                                {
                                    compatible = true;
                                }
                            }
                            else
                            {
                                compatible = true;
                            }
                        }
                        break;
                    case 0xF1:
                        {
                            if (this.FwIndex < 0x01)
                            {
                                compatible = false;
                            }
                            else if (this.FwIndex == 0x01)
                            {
                                if (this.FwBuild < 0x1C)
                                {
                                    compatible = false;
                                }
                                else
                                {
                                    compatible = true;
                                }
                            }
                            else
                            {
                                compatible = true;
                            }
                        }
                        break;
                    case 0xF3:
                        {
                            if (this.FwIndex != 0x00)
                            {
                                compatible = true; // Index should be 0
                            }
                            else
                            {
                                if (this.FwBuild < 0x18)
                                {
                                    compatible = false;
                                }
                                else
                                {
                                    compatible = true;
                                }
                            }
                        }
                        break;
                    default:
                        {
                            compatible = true;
                            break;
                        }
                }

                return compatible;
            }
        }

        /// <summary>
        /// Currently selected UHF Extended Scan option (resp. return value of the <see cref="SupportedUhfScan"/> property, if extended options are used)
        /// </summary>
        public UHFScanType ExtendedUhfScanSelected = UHFScanType.Ext_Ant_RSSI_PC_EPC;

        /// <summary>
        /// Maximum UHF RSSI value
        /// </summary>
        public double UhfRssiMax = double.MinValue;

        /// <summary>
        /// Minimum UHF RSSI value
        /// </summary>
        public double UhfRssiMin = double.MinValue;

        /// <summary>
        /// default constructor
        /// </summary>
        public ReaderInfo()
        {
            // -1 marks an unread build. While it is still set, SupportedUhfScan returns Unknown
            // for FwConfig 0xF1 index 0.
            this.FwBuild = -1;
            this.NumberOfSupportedAntenna = -1;
            this.IsNewElectronic = false;
            this.DetectionCompleted = false;
        }

        /// <summary>
        /// set ID info about Reader
        /// </summary>
        /// <param name="_readerInfo">readerinfo from event</param>
        /// <param name="_frequency">frequency mode</param>
        public void SetReaderIdInfo(ReaderInformationEventArgs _readerInfo, int _frequency)
        {
            // This leaves FwBuild, IsNewElectronic and SupportedFrequencies untouched; those come
            // only from SetHardwareInfo.
            this.IdNumber = _readerInfo.readerIDAsInteger;
            this.HwConfig = _readerInfo.hardwareConfig;
            this.HwIndex = _readerInfo.hardwareIndex;
            this.FwConfig = _readerInfo.firmwareConfig;
            this.FwIndex = _readerInfo.firmwareIndex;

            this.InterfaceType = _frequency;
        }

        /// <summary>
        /// Set hardware info from given bytes
        /// </summary>
        /// <param name="_getHwInfoBytes"></param>
        public void SetHardwareInfo(byte[] _getHwInfoBytes)
        {
            // A null array leaves every field unchanged. Otherwise the array must hold at least
            // nine header bytes plus the declared descriptors, because the fixed indexes below
            // throw on a shorter array.
            if (_getHwInfoBytes != null)
            {
                //Bytes:  2: HWConfig -> antenna numbers
                //        3: HWIndex
                //        4: FWConfig
                //        5: FWIndex
                //        6: Build
                //        8: number of interfaces

                // set ReaderInformation fur supported hw
                this.HwConfig = _getHwInfoBytes[2];
                this.HwIndex = _getHwInfoBytes[3];
                this.FwConfig = _getHwInfoBytes[4];
                this.FwIndex = _getHwInfoBytes[5];
                // FwBuild is set only here. It replaces the constructor's -1, which
                // SupportedUhfScan and IsUhfExtendedInventorySupported see as a build below every
                // listed value.
                this.FwBuild = _getHwInfoBytes[6];

                // Only a hardware-info parse sets this to true; the constructor resets it to
                // false.
                this.IsNewElectronic = true;

                byte nrInterface = _getHwInfoBytes[8];
                List<byte> list = new List<byte>();
                list.AddRange(_getHwInfoBytes);

                int headerLength = 9;
                int i;
                // The header is nine bytes, plus one more for each byte from index 7 onward whose
                // top bit is set. Example: if byte 7 is 0x83 and byte 8 is 0x02, the header is 10
                // bytes and the descriptors start at byte 10.
                for (i = 7; (list[i] & 0x80) != 0; i++)
                    headerLength++;

                list.RemoveRange(0, headerLength);

                bool more = false;
                // After the header, each interface descriptor is a length byte n followed by n
                // bytes. Frequency bytes begin at offset 2 and keep chaining while their top bit
                // is set. Example: 03 xx 06 yy adds HF and UHF (0x06 = 0x02 | 0x04) and then
                // removes 4 bytes. A descriptor with n below 3 adds no frequency.
                for (int j = 0; j < nrInterface; j++)
                {
                    // if len >= 3
                    i = 2;
                    if (list[0] >= 3)
                    {
                        // Shows the available frequencies on the Reader (e.g. 125kHz Reader etc.)
                        //   0x01 = 125 kHz
                        //   0x02 = 13.56 MHz
                        //   0x04 = 868 MHz

                        if (this.SupportedFrequencies == null)
                        {
                            // The list is created only when a descriptor of length 3 or more is
                            // met, so IsFrequencyOk keeps returning true for readers that report
                            // none. Entries are appended, so calling this method twice can list a
                            // frequency twice.
                            this.SupportedFrequencies = new List<int>();
                        }

                        do
                        {
                            more = ((list[i] & 0x80) != 0);

                            if ((list[i] & 0x01) != 0)
                            {
                                // Bit 0x01 is stored as the literal 125, while the other bits use
                                // InterfaceTypeEnum constants. InterfaceType must use the same
                                // values for IsFrequencyOk to find a match.
                                this.SupportedFrequencies.Add(125);
                            }
                            if ((list[i] & 0x02) != 0)
                            {
                                this.SupportedFrequencies.Add(ReaderConnectionSettings.InterfaceTypeEnum.HF);
                            }
                            if ((list[i] & 0x04) != 0)
                            {
                                this.SupportedFrequencies.Add(ReaderConnectionSettings.InterfaceTypeEnum.UHF);
                            }

                            i++;
                        } while (more);
                    }

                    // Dropping n + 1 bytes moves to the next descriptor. If fewer bytes remain
                    // than declared, parsing stops and the frequencies found so far are kept.
                    if (list.Count >= list[0] + 1)
                    {
                        list.RemoveRange(0, list[0] + 1);
                    }
                    else
                    {
                        // Out of range
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Set the UHF parameters from the given byte array
        /// </summary>
        /// <param name="_uhfParamBytes"></param>
        public void SetUhfParameters(byte[] _uhfParamBytes)
        {
            // The array must hold at least 15 bytes. Bytes 2, 4 and 14 are copied directly, and
            // byte 10 feeds the RSSI range.
            this.UhfDefaultQ = _uhfParamBytes[2];
            this.UhfDefaultPower = _uhfParamBytes[4];
            this.UhfSession = _uhfParamBytes[14];

            // Only the min and max outputs are kept; UhfValue is discarded. Until this runs,
            // UhfRssiMax and UhfRssiMin stay at double.MinValue, which ScanControl.setRssiValue
            // treats as missing and records as NaN.
            double UhfValue = 0;

            // calculate the min and max RSSI values
            UhfRssiHelperClass.CalculateRssiValues(new byte[] { 0x11, _uhfParamBytes[10] }, out UhfValue, out UhfRssiMax, out UhfRssiMin);
        }

        /// <summary>
        /// Returns maximum duration to read one tag, estimated from the default Q value
        /// and multiplied with the number of used antenna.
        /// </summary>
        /// <returns>maximum read epc duration estimation in milliseconds</returns>
        public int GetMaxReadEpcDuration_ms()
        {

            int totalAntenna = 1;
            // An unset count of -1, or a count of 0, is treated as one antenna.
            if (this.NumberOfSupportedAntenna > totalAntenna)
            {
                totalAntenna = this.NumberOfSupportedAntenna;
            }

            // Per-tag time grows with 2^Q at 8.222 ms per slot, plus 6.88 ms fixed. Example: Q = 4
            // gives 6.88 + 7.68 + 123.872 = 138.432, rounded up to 139 ms, and with 4 antennas the
            // result is 556 ms. Q = 0 gives 15.102, so 16 ms.
            double eachTagMs = 6.88 + (0.48 * Math.Pow(2, this.UhfDefaultQ)) + (Math.Pow(2, this.UhfDefaultQ) * 7.742);

            // Rounding up happens per tag, before multiplying by the antenna count.
            int maxTime = (int)(totalAntenna * Math.Ceiling(eachTagMs));

            return maxTime;
        }
    }
}
