/*
 * Tests for the sensor calibration decoders and for the unit settings of the sensor demo. The
 * MSxxxx and BME280 cases each feed a full HF record in one call, then the same data in the parts
 * a UHF tag returns, and expect IsValid only once every part is in. The settings case walks the
 * enum values to pin the unit strings.
 */
using System;
using System.Linq;
using CustomControls.SensorControls;
using microsensys.DevTools.Converter;
using TELIDSensorDemoControl.Settings;
using Xunit;

namespace iIDDemo2013.Tests
{
    /// <summary>Rules of SENSORdemo (004) and of the sensor calibration classes (001) its decoders rest on.</summary>
    public class SensorDemoTests
    {
        [Fact]
        public void MSxxxxCalibration_HfWordsAndUhfPromReadsC1ToC6()
        {
            // The seven words are big-endian, with C1 to C6 being words two to seven: 0x9CBF gives
            // 40127 and 0x903C gives 36924.
            MSxxxx_CalibrationValues cal = new MSxxxx_CalibrationValues(HEXString.ToByteArray("0400 9CBF 903C 5B15 5AF2 82B8 6E98"));
            Assert.Equal(new uint[] { 40127, 36924, 23317, 23282, 33464, 28312 }, new[] { cal.C1, cal.C2, cal.C3, cal.C4, cal.C5, cal.C6 });
            Assert.True(cal.IsValid);
            Assert.Throws<Exception>(() => new MSxxxx_CalibrationValues(new byte[13]));
            // Fourteen zero bytes have the right length yet must throw, so the content is checked
            // too, not only the length.
            Assert.Throws<Exception>(() => new MSxxxx_CalibrationValues(new byte[14]));

            // UHF: PROM read 0xA2 (C1) ... 0xAC (C6), one word each; valid once all six are read
            cal = new MSxxxx_CalibrationValues();
            // cmd runs A2, A4, A6, A8, AA and fills C1 to C5. Only the first two bytes of each
            // four-byte answer are expected to count: 0x12 followed by A2 gives C1 0x12A2.
            for (byte cmd = 0xA2; cmd < 0xAC; cmd += 2)
                cal.InitUhf_Wordx(cmd, new byte[] { 0x12, cmd, 0x00, 0x00 });
            Assert.False(cal.IsValid);
            cal.InitUhf_Wordx(0xAC, new byte[] { 0xAB, 0xCD });
            Assert.True(cal.IsValid);
            Assert.Equal(0x12A2u, cal.C1);
            Assert.Equal(0xABCDu, cal.C6);
        }

        [Fact]
        public void BME280Calibration_TrimmingRegistersAndBothPartsForValidity()
        {
            // regs88 holds 26 register bytes starting at 0x88, and regsE1 holds 7 starting at
            // 0xE1.
            byte[] regs88 = HEXString.ToByteArray("706B436718FC7D8E43D6D00B270B8C00F9FF8C3CF8C67017004B");
            byte[] regsE1 = HEXString.ToByteArray("7201001329031E");
            BME280CalibrationValues cal = new BME280CalibrationValues(regs88.Concat(regsE1).ToList());
            Assert.True(cal.IsValid);
            // The pairs are little-endian: 70 6B gives T1 27504 (unsigned), and 18 FC gives T3
            // 0xFC18, which is -1000 once read as signed.
            Assert.Equal(new int[] { 27504, 26435, -1000 }, new int[] { cal.dig_T1, cal.dig_T2, cal.dig_T3 });
            Assert.Equal(new int[] { 36477, -10685, 3024, 2855, 140, -7, 15500, -14600, 6000 },
                new int[] { cal.dig_P1, cal.dig_P2, cal.dig_P3, cal.dig_P4, cal.dig_P5, cal.dig_P6, cal.dig_P7, cal.dig_P8, cal.dig_P9 });
            // H4 = E4 << 4 | E5 low nibble, H5 = E6 << 4 | E5 high nibble
            Assert.Equal(new int[] { 75, 370, 0, 313, 50, 30 }, new int[] { cal.dig_H1, cal.dig_H2, cal.dig_H3, cal.dig_H4, cal.dig_H5, cal.dig_H6 });
            // Without the humidity block starting at 0xE1 the values are not valid.
            Assert.False(new BME280CalibrationValues(regs88.ToList()).IsValid);

            // UHF: first part alone is not valid
            cal = BME280CalibrationValues.InitUhf_FirstPart(regs88.Concat(new byte[3]).ToArray());
            Assert.False(cal.IsValid);
            Assert.Equal(36477, cal.dig_P1);
            cal.InitUhf_SecondPart(regsE1.Concat(new byte[1]).ToArray());
            Assert.True(cal.IsValid);
        }

        [Fact]
        public void Settings_UnitStringsOfTheChosenUnits()
        {
            SensorDemoSettings settings = new SensorDemoSettings();
            Assert.Equal(new[] { "°C", "mbar" }, settings.GetConfigurableUnitStrings());
            string[][] expected = { new[] { "°F", "atm" }, new[] { "°R", "kPa" }, new[] { "K", "psi" } };
            for (int i = 0; i < expected.Length; i++)
            {
                // The cast uses the enum values 1 to 3 in order, so reordering either enum changes
                // what this loop expects.
                settings.TemperatureUnit = (TemperatureUnits)(i + 1);
                settings.PressureUnit = (PressureUnits)(i + 1);
                Assert.Equal(expected[i], settings.GetConfigurableUnitStrings());
            }
            settings.PressureUnit = PressureUnits.mmHg;
            Assert.Equal("mmHg", settings.GetConfigurableUnitStrings()[1]);
        }
    }
}
