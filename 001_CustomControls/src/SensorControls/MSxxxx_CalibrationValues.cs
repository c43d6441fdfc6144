using System;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// Calibration values (PROM words C1..C6) of a MS58xx pressure sensor
    /// </summary>
    public class MSxxxx_CalibrationValues
    {
        public uint C1;
        public uint C2;
        public uint C3;
        public uint C4;
        public uint C5;
        public uint C6;

        /// <summary>
        /// One flag per PROM word, at index word number minus one. IsValid turns true only after
        /// SetWord has run for all six words.
        /// </summary>
        private bool[] m_wordRead = new bool[6];

        /// <summary>
        /// true when all six PROM words are read
        /// </summary>
        public bool IsValid
        {
            get { return Array.TrueForAll(m_wordRead, x => x); }
        }

        public MSxxxx_CalibrationValues()
        {
        }

        /// <summary>
        /// HF: [Phy. Größe 0x04, Sensor Typ, C1..C6 (MSB first)]
        /// </summary>
        public MSxxxx_CalibrationValues(byte[] _calibBytes)
        {
            if (_calibBytes.Length < 14)
                throw new Exception("Not enough calibration bytes");
            if (_calibBytes[0] != 0x04)
                throw new Exception("Error Phy.Groß calib");

            // Word n is read from bytes 2n (MSB) and 2n+1 (LSB), so C1 comes from bytes 2-3 and C6
            // from bytes 12-13. That is why 14 bytes are required; byte 1, the sensor type, is not
            // checked.
            for (int i = 0; i < 6; i++)
                SetWord(i + 1, _calibBytes[2 + 2 * i], _calibBytes[3 + 2 * i]);
        }

        /// <summary>
        /// UHF: answer of the PROM read command (0xA2 = C1 ... 0xAC = C6), word MSB first
        /// </summary>
        public void InitUhf_Wordx(byte _promReadCmd, byte[] _response)
        {
            // 0xA2 gives (0xA2 - 0xA0) / 2 = 1 (C1) and 0xAC gives 6 (C6). An odd command such as
            // 0xA3 also maps to 1, and a result outside 1..6 is ignored without error.
            int index = (_promReadCmd - 0xA0) / 2;
            if (_response == null || _response.Length < 2 || index < 1 || index > 6)
                return;

            SetWord(index, _response[0], _response[1]);
        }

        private void SetWord(int _index, byte _msb, byte _lsb)
        {
            // MSB 0x12 and LSB 0x34 give 0x1234 (4660).
            uint word = (uint)(_msb * 256 + _lsb);
            switch (_index)
            {
                case 1: C1 = word; break;
                case 2: C2 = word; break;
                case 3: C3 = word; break;
                case 4: C4 = word; break;
                case 5: C5 = word; break;
                case 6: C6 = word; break;
            }
            // Both callers pass only 1..6; an index of 0 or 7 would throw here.
            m_wordRead[_index - 1] = true;
        }
    }
}
