/*
 * xUnit tests that fix the byte-level decoding rules of the control library. Each test builds raw
 * reader or tag bytes by hand, passes them to a static helper, a constructor or SetHardwareInfo,
 * and compares the decoded fields with values worked out from those bytes. The tests share no
 * state. Float gives the fixed byte order that the calibration records use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomControls;
using CustomControls.SensorControls;
using Xunit;

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of the control library (001) that the sensor and scan jobs rest on.</summary>
    public class CustomControlsTests
    {
        /// <summary>
        /// BitConverter gives the host's byte order, which is little-endian on the usual hosts, so
        /// reversing it gives the big-endian float that the calibration records below expect.
        /// </summary>
        private static byte[] Float(float value) { return BitConverter.GetBytes(value).Reverse().ToArray(); }

        [Fact]
        public void UhfRssi_BothFormsAndTheUnknownLnaBranch()
        {
            // lna 0, no gain: Gparam 71; nibbles 1/1
            UhfRssiHelperClass.CalculateRssiValues(new byte[] { 0x11, 0x00 }, out double rssi, out double max, out double min);
            // The expected values are written as the sums they come from, so each term can be
            // checked on its own; the third argument sets the precision to six decimal places
            // because logarithms never compare exactly.
            Assert.Equal(2.1 + 10 * Math.Log10(2) - 74, rssi, 6);
            Assert.Equal(31.5 + 10 * Math.Log10(2) - 74, max, 6);
            // With these two bytes the test expects min to equal rssi, while max carries a higher
            // first term (31.5 against 2.1).
            Assert.Equal(rssi, min, 6);
            // pga 3*3, sign +, high pass 1*3, lna 2 (+10): Gparam 92; nibbles 4/1
            UhfRssiHelperClass.CalculateRssiValues(new byte[] { 0x41, 0xE6 }, out rssi, out max, out min);
            Assert.Equal(8.4 + 10 * Math.Log10(1 + Math.Pow(10, -0.3)) - 95, rssi, 6);
            // lna 3 is not a valid setting
            UhfRssiHelperClass.CalculateRssiValues(new byte[] { 0x11, 0x03 }, out rssi, out max, out min);
            // An invalid lna setting is marked with double.MinValue rather than an exception, so
            // this check uses exact equality.
            Assert.Equal(double.MinValue, rssi);
            Assert.Equal(double.MinValue, max);
            // signed tenths of dBm
            UhfRssiHelperClass.CalculateRssiValuesInt(new byte[] { 0xFF, 0x9C }, out rssi);
            Assert.Equal(-10.0, rssi, 6);
            UhfRssiHelperClass.CalculateRssiValuesInt(new byte[] { 0x01, 0x02 }, out rssi);
            Assert.Equal(25.8, rssi, 6);
        }

        [Fact]
        public void T243Calibration_ShortAndLongLayoutsModeAndDate()
        {
            // 2013-05-17, mode 1 (PA)
            List<byte> bytes = new List<byte> { 0x04, 0x01, 0x1A, 0xC5 };
            bytes.AddRange(Float(1f)); bytes.AddRange(Float(2f)); bytes.AddRange(Float(3f)); bytes.AddRange(Float(4f));
            // A copy is passed so that whatever the constructor does with its list, bytes stays
            // intact for the long layout built below. The short layout is 4 header bytes plus 4
            // floats, 20 bytes in all.
            T243CalibrationValues cal = new T243CalibrationValues(new List<byte>(bytes));
            Assert.Equal(new DateTime(2013, 5, 17), cal.CalibrationTime);
            Assert.Equal("PA", cal.CalibrationMode);
            Assert.Equal(new float[] { 1, 2, 3, 4 }, new[] { cal.Pmin, cal.Pmax, cal.Tmin, cal.Tmax });
            // The short layout has no Amp field, yet Amp is expected to read 1.
            Assert.Equal(1f, cal.Amp);

            // 0xC5 and 0xC7 differ only in bit 1, which turns the low two bits from 01 into 11,
            // matching mode 1 becoming mode 3.
            bytes[3] = 0xC7; // mode 3
            bytes.AddRange(Float(5f)); bytes.AddRange(Float(6f)); bytes.AddRange(Float(7f));
            cal = new T243CalibrationValues(bytes);
            Assert.Equal("AUX", cal.CalibrationMode);
            // The long layout is 4 + 7 × 4 = 32 bytes; the seventh float (7) is added but not
            // asserted.
            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, new[] { cal.Pmin, cal.Pmax, cal.Tmin, cal.Tmax, cal.Amp, cal.Offset });

            // Assert.Throws needs the exact type System.Exception. Here 25 bytes fit neither the
            // 20-byte nor the 32-byte layout.
            Assert.Throws<Exception>(() => new T243CalibrationValues(Enumerable.Repeat((byte)4, 25).ToList()));
            // Twenty bytes fit the short layout, but the first byte is 1 instead of 4, so the
            // header is expected to be checked as well.
            Assert.Throws<Exception>(() => new T243CalibrationValues(Enumerable.Repeat((byte)1, 20).ToList()));
        }

        [Fact]
        public void T412Calibration_UnpacksTheBitFields()
        {
            // Bytes 2 to 7 hold 48 bits read from the top down in fields of 12, 11, 12, 11 and 2
            // bits. AB C gives CODE1 0xABC, the next 11 bits 10110100101 give 0x5A5, then 0x9D3,
            // then 0x2F1, and the last two bits 10 give Version 2.
            T412RfMicronCalibrationValues cal = new T412RfMicronCalibrationValues(new byte[] { 0, 0, 0xAB, 0xCB, 0x4B, 0x3A, 0x6B, 0xC6 });
            Assert.Equal(0xABC, cal.CODE1);
            Assert.Equal(0x5A5, cal.TEMP1);
            Assert.Equal(0x9D3, cal.CODE2);
            Assert.Equal(0x2F1, cal.TEMP2);
            Assert.Equal(2, cal.Version);
            // Seven bytes are one short of the eight the record needs, and the exact type
            // ArgumentException is expected.
            Assert.Throws<ArgumentException>(() => new T412RfMicronCalibrationValues(new byte[7]));
        }

        [Fact]
        public void WeightCalibration_ChecksHeaderAndReadsGainOffsetAndPressureWords()
        {
            List<byte> bytes = new List<byte> { 0x09, 0x01 };
            bytes.AddRange(Float(1.5f));
            // Read as a big-endian signed 32-bit value, FF FF FF FE is -2, which is the expected
            // Weight_Offset.
            bytes.AddRange(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE });
            WeightCalibrationValues cal = new WeightCalibrationValues(bytes);
            Assert.Equal(1.5, cal.Weight_Gain);
            Assert.Equal(-2, cal.Weight_Offset);

            // Six big-endian 16-bit words follow; only the first (0x1234) and the last (0xABCD)
            // are checked.
            bytes.AddRange(new byte[] { 0x12, 0x34, 0, 2, 0, 3, 0, 4, 0, 5, 0xAB, 0xCD });
            cal = new WeightCalibrationValues(bytes);
            Assert.Equal(0x1234, cal.Press_C1);
            Assert.Equal(0xABCD, cal.Press_C6);

            bytes[1] = 0x02;
            // Changing only the second header byte from 01 to 02 must make the constructor throw
            // exactly System.Exception.
            Assert.Throws<Exception>(() => new WeightCalibrationValues(bytes));
        }

        [Fact]
        public void ReaderInfo_HardwareInfoGivesFrequenciesAndUhfScanType()
        {
            ReaderInfo info = new ReaderInfo();
            // HwConfig AB, FwConfig 98, FwIndex 03, build 1, two interfaces: 13.56 MHz, 868 MHz
            info.SetHardwareInfo(new byte[] { 0, 0, 0xAB, 0x01, 0x98, 0x03, 0x01, 0x00, 0x02, 3, 1, 0x02, 0, 3, 2, 0x04, 0 });
            Assert.Equal(new List<int> { 1356, 868 }, info.SupportedFrequencies);
            Assert.Equal(UHFScanType.Ant_PC, info.SupportedUhfScan);
            Assert.Equal(2, info.DefaultNumAntenna);
            info.InterfaceType = 868;
            // IsFrequencyOk is expected to hold only when InterfaceType is in
            // SupportedFrequencies, so 868 passes and 125 fails.
            Assert.True(info.IsFrequencyOk);
            info.InterfaceType = 125;
            Assert.False(info.IsFrequencyOk);

            // byte 7 with the extension bit moves the interface list one further; new electronic F1/00 early build
            info = new ReaderInfo();
            info.SetHardwareInfo(new byte[] { 0, 0, 0x10, 0x01, 0xF1, 0x00, 0x05, 0x80, 0x01, 0xFF, 3, 1, 0x01, 0 });
            Assert.Equal(new List<int> { 125 }, info.SupportedFrequencies);
            Assert.Equal(UHFScanType.Standard, info.SupportedUhfScan);
            // With FwConfig F1 alone and no hardware info the scan type is expected to be Unknown,
            // so the Standard result above depends on the other bytes given to SetHardwareInfo.
            Assert.Equal(UHFScanType.Unknown, new ReaderInfo { FwConfig = 0xF1 }.SupportedUhfScan);
        }

        [Fact]
        public void TagType_IsoTypeFlagFromUid()
        {
            Assert.Equal(0x02, TagType.getTAGISOTypeFlag(new byte[] { 0, 0, 0, 0, 0x10, 2, 4, 0xE0 }));
            Assert.Equal(0x00, TagType.getTAGISOTypeFlag(new byte[] { 0, 0, 0, 0, 0x00, 1, 4, 0xE0 }));
            Assert.Equal(0xA0, TagType.getTAGISOTypeFlag(new byte[] { 0, 0, 0, 0, 0, 0, 5, 0x60 }));
            // 0x0A << 2 is 0x28, which puts 0x0A in the upper six bits of byte 5.
            Assert.Equal(0x01, TagType.getTAGISOTypeFlag(new byte[] { 0, 0, 0, 0, 0, 0x0A << 2, 22, 0xE0 }));
            Assert.Equal(0x81, TagType.getTAGISOTypeFlag(new byte[] { 0, 0, 0, 0, 0, 0, 22, 0xE0 }));
            Assert.True(TagType.is_iIDF(new byte[] { 0, 0, 0, 0, 0, 0, 8, 0xE0 }));
        }
    }
}
