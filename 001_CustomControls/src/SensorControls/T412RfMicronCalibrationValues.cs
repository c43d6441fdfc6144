/*
 * Unpacks an 8-byte calibration block into two code/temperature pairs plus a version. Bytes 0–1
 * are kept as CRC, and bytes 2–7 are read as three big-endian 16-bit words whose bits carry the
 * fields back to back.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomControls.SensorControls
{
    public class T412RfMicronCalibrationValues
    {
        #region ==== FIELDS ====

        public int CODE1;
        public int TEMP1;
        public int CODE2;
        public int TEMP2;
        byte[] CRC;
        public byte Version;

        #endregion ==== FIELDS ====

        #region ==== CTOR ====

        public T412RfMicronCalibrationValues()
        {
            CODE1 = 0;
            TEMP1 = 0;
            CODE2 = 0;
            TEMP2 = 0;
            CRC = new byte[2];
            Version = 0;
        }
        public T412RfMicronCalibrationValues(List<byte> _calibBytes) : this(_calibBytes.ToArray()) { }
        /// <summary>
        /// Needs at least 8 bytes; any bytes after the eighth are ignored. CODE1 and CODE2 take 12
        /// bits each, TEMP1 and TEMP2 take 11 bits each, and Version takes 2 bits.
        /// </summary>
        public T412RfMicronCalibrationValues(byte[] _calibBytes) : this()
        {
            if (_calibBytes == null) throw new ArgumentNullException();
            if (_calibBytes.Length < 8) throw new ArgumentException(String.Format("Not enough bytes! Expected: 8, received: {0}", _calibBytes.Length));

            CRC = new byte[] { _calibBytes[0], _calibBytes[1] };

            int s_full = _calibBytes[2] * 256 + _calibBytes[3];
            CODE1 = (s_full & 0xFFF0) >> 4;
            // TEMP1 is split across two words. The low 4 bits of this word become its top bits;
            // for instance, bytes 0x12 and 0x34 give CODE1 0x123 and a TEMP1 start of 4 << 7 =
            // 512.
            TEMP1 = (s_full & 0x00F) << 7;

            s_full = _calibBytes[4] * 256 + _calibBytes[5];
            // The top 7 bits of the second word complete TEMP1, and its low 9 bits become the
            // upper part of CODE2.
            TEMP1 += (s_full & 0xFE00) >> 9;
            CODE2 = (s_full & 0x01FF) << 3;

            s_full = _calibBytes[6] * 256 + _calibBytes[7];
            // The top 3 bits of the last word finish CODE2, bits 12–2 form TEMP2, and the lowest 2
            // bits form Version.
            CODE2 += (s_full & 0xE000) >> 13;
            TEMP2 = (s_full & 0x1FFC) >> 2;

            Version = (byte)(s_full & 0x0003);
        }

        #endregion ==== CTOR ====

    }
}
