/*
 * Decodes a Bosch BME280's factory trimming constants from raw register bytes into typed fields.
 * The block from 0x88 and the block from 0xE1 are decoded separately, each setting its own flag,
 * and IsValid needs both. HF delivers both blocks in one list for the list constructor, while UHF
 * callers start with InitUhf_FirstPart and later call InitUhf_SecondPart on the same object. Null
 * or too short input is ignored, leaving the fields zero and IsValid false.
 */
using System;
using System.Collections.Generic;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// Calibration values (trimming registers dig_T, dig_P, dig_H) of a Bosch BME280 sensor
    /// </summary>
    public class BME280CalibrationValues
    {
        public UInt16 dig_T1;
        public Int16 dig_T2;
        public Int16 dig_T3;

        public UInt16 dig_P1;
        public Int16 dig_P2;
        public Int16 dig_P3;
        public Int16 dig_P4;
        public Int16 dig_P5;
        public Int16 dig_P6;
        public Int16 dig_P7;
        public Int16 dig_P8;
        public Int16 dig_P9;

        public byte dig_H1;
        public Int16 dig_H2;
        public byte dig_H3;
        public Int16 dig_H4;
        public Int16 dig_H5;
        public sbyte dig_H6;

        private bool m_firstPartRead;
        private bool m_secondPartRead;

        /// <summary>
        /// true when both register blocks (0x88..0xA1 and 0xE1..0xE7) are read
        /// </summary>
        public bool IsValid
        {
            get { return m_firstPartRead && m_secondPartRead; }
        }

        public BME280CalibrationValues()
        {
        }

        /// <summary>
        /// HF: registers 0x88..0xA1 (26 bytes) followed by 0xE1..0xE7 (7 bytes)
        /// </summary>
        public BME280CalibrationValues(List<byte> _calibBytes)
        {
            // Fewer than 26 + 7 = 33 bytes sets nothing, so IsValid stays false; bytes past the
            // 33rd are ignored.
            if (_calibBytes.Count < 33)
                return;
            // Bytes 0..25 are registers 0x88..0xA1 and bytes 26..32 are 0xE1..0xE7; the second
            // block goes through the same decoder as on UHF.
            InitFirstPart(_calibBytes.GetRange(0, 26).ToArray());
            InitUhf_SecondPart(_calibBytes.GetRange(26, 7).ToArray());
        }

        /// <summary>
        /// UHF: registers from 0x88 (at least up to 0xA1)
        /// </summary>
        public static BME280CalibrationValues InitUhf_FirstPart(byte[] _registers88)
        {
            BME280CalibrationValues calib = new BME280CalibrationValues();
            calib.InitFirstPart(_registers88);
            return calib;
        }

        /// <summary>
        /// UHF: registers from 0xE1 (at least up to 0xE7)
        /// </summary>
        public void InitUhf_SecondPart(byte[] _registersE1)
        {
            if (_registersE1 == null || _registersE1.Length < 7)
                return;
            dig_H2 = (Int16)(_registersE1[1] << 8 | _registersE1[0]);
            dig_H3 = _registersE1[2];
            // dig_H4 is a signed 12-bit value: 0xE4 is sign-extended through sbyte and shifted up,
            // then the low nibble of 0xE5 is added, e.g. 0x14 and 0x0D give 0x14D = 333, while
            // 0xFF and 0x0D give -3.
            dig_H4 = (Int16)((sbyte)_registersE1[3] << 4 | (_registersE1[4] & 0x0F));
            // dig_H5 shares register 0xE5 with dig_H4 and takes its high nibble, below the
            // sign-extended 0xE6.
            dig_H5 = (Int16)((sbyte)_registersE1[5] << 4 | _registersE1[4] >> 4);
            dig_H6 = (sbyte)_registersE1[6];
            m_secondPartRead = true;
        }

        private void InitFirstPart(byte[] _registers88)
        {
            if (_registers88 == null || _registers88.Length < 26)
                return;
            // Each word is stored LSB first; the Int16 cast makes words of 0x8000 and above
            // negative, e.g. 0x18, 0xFC give 0xFC18 = -1000.
            dig_T1 = (UInt16)(_registers88[1] << 8 | _registers88[0]);
            dig_T2 = (Int16)(_registers88[3] << 8 | _registers88[2]);
            dig_T3 = (Int16)(_registers88[5] << 8 | _registers88[4]);
            dig_P1 = (UInt16)(_registers88[7] << 8 | _registers88[6]);
            dig_P2 = (Int16)(_registers88[9] << 8 | _registers88[8]);
            dig_P3 = (Int16)(_registers88[11] << 8 | _registers88[10]);
            dig_P4 = (Int16)(_registers88[13] << 8 | _registers88[12]);
            dig_P5 = (Int16)(_registers88[15] << 8 | _registers88[14]);
            dig_P6 = (Int16)(_registers88[17] << 8 | _registers88[16]);
            dig_P7 = (Int16)(_registers88[19] << 8 | _registers88[18]);
            dig_P8 = (Int16)(_registers88[21] << 8 | _registers88[20]);
            dig_P9 = (Int16)(_registers88[23] << 8 | _registers88[22]);
            // Index 24 (register 0xA0) is skipped; dig_H1 sits at 0xA1.
            dig_H1 = _registers88[25];
            m_firstPartRead = true;
        }
    }
}
