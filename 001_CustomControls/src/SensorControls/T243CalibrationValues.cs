/*
 * Parses a calibration block of exactly 20 bytes, or of 32 or more, into temperature and pressure
 * limits, and in the longer form also amplitude and offset. The two header bytes are checked, a
 * packed 16-bit date-and-mode word is decoded, and the caller's list is then reversed in place
 * before the floats are read.
 */
using System;
using System.Collections.Generic;

namespace CustomControls.SensorControls
{
    public class T243CalibrationValues
    {
        public DateTime CalibrationTime;
        public string CalibrationMode;
        public float Pmin;
        public float Pmax;
        public float Tmin;
        public float Tmax;
        public float Amp;
        public float Offset;
        public int KellerID;

        public T243CalibrationValues()
        {
            CalibrationTime = new DateTime();
            CalibrationMode = "";
            Pmin = 0;
            Pmax = 0;
            Pmin = 0;
            Tmin = 0;
            Tmax = 0;
            Amp = 1;
            Offset = 0;
            KellerID = 0;
        }

        public T243CalibrationValues(List<byte> _calibBytes)
            : this()
        {
            // Together with the next check, lengths 0–19 and 21–31 are rejected, so only 20 or at
            // least 32 bytes pass.
            if (_calibBytes.Count < 20)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes.Count > 20 && _calibBytes.Count < 32)
            {
                throw new Exception("Not enough calibration bytes");
            }
            if (_calibBytes[0] != 0x04)
            {
                throw new Exception("Error Phy.Groß calib");
            }
            if (_calibBytes[1] != 0x01 && _calibBytes[1] != 0x02)
            {
                throw new Exception(" Error Sensor Typ Calib");
            }
            // Big-endian word: bits 15–11 hold the year minus 2010, bits 10–7 the month, bits 6–2
            // the day and bits 1–0 the mode. E.g. 0x2A52 gives year field 5, so 2015, month 4, day
            // 20 and mode 2 ("PAA"). A month or day of 0 makes the DateTime constructor throw.
            UInt16 dateAndMode = (UInt16)(_calibBytes[2] * 256 + _calibBytes[3]);

            CalibrationTime = new DateTime((((dateAndMode & 0xf800) >> 11) + 2010), ((dateAndMode & 0x0780) >> 7), ((dateAndMode & 0x007c) >> 2));
            switch (dateAndMode & 0x0003)
            {
                case 0:
                    CalibrationMode = "PR";
                    break;
                case 1:
                    CalibrationMode = "PA";
                    break;
                case 2:
                    CalibrationMode = "PAA";
                    break;
                case 3:
                    CalibrationMode = "AUX";
                    break;
                default:
                    CalibrationMode = "X";
                    break;
            }
            //convert Bytes to floats
            _calibBytes.Reverse();// damit die geschwurbelten Float-Zahlen in richtiger Reihenfolge von der Schlafen, erhalten werden
            if (_calibBytes.Count < 32)
            {
                Tmax = BitConverter.ToSingle(_calibBytes.GetRange(00, 4).ToArray(), 0);
                Tmin = BitConverter.ToSingle(_calibBytes.GetRange(04, 4).ToArray(), 0);
                Pmax = BitConverter.ToSingle(_calibBytes.GetRange(08, 4).ToArray(), 0);
                Pmin = BitConverter.ToSingle(_calibBytes.GetRange(12, 4).ToArray(), 0);

            }
            else
            {
                Offset = BitConverter.ToSingle(_calibBytes.GetRange(04, 4).ToArray(), 0);
                Amp = BitConverter.ToSingle(_calibBytes.GetRange(08, 4).ToArray(), 0);
                Tmax = BitConverter.ToSingle(_calibBytes.GetRange(12, 4).ToArray(), 0);
                Tmin = BitConverter.ToSingle(_calibBytes.GetRange(16, 4).ToArray(), 0);
                Pmax = BitConverter.ToSingle(_calibBytes.GetRange(20, 4).ToArray(), 0);
                Pmin = BitConverter.ToSingle(_calibBytes.GetRange(24, 4).ToArray(), 0);
            }
            
        }
    }
}
