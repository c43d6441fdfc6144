/*
 * Parses a weight sensor's calibration record. After checking the length and two header bytes, it
 * reads a big-endian float gain and a signed 32-bit offset, plus six 16-bit pressure coefficients
 * in records of 22 bytes or more.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// Calibration values of a weight sensor
    /// </summary>
    public class WeightCalibrationValues
    {        
        public Double Weight_Gain;

        public Double Weight_Offset;

        public UInt16 Press_C1;

        public UInt16 Press_C2;

        public UInt16 Press_C3;

        public UInt16 Press_C4;

        public UInt16 Press_C5;

        public UInt16 Press_C6;      

        /// <summary>
        /// Constructor
        /// </summary>
        public WeightCalibrationValues(List<byte> _calibBytes)
        {
            // Valid lengths are exactly 10 bytes, or 22 and more; lengths from 11 to 21 are
            // rejected.
            if (_calibBytes.Count < 10)
                throw new Exception("Not enough calibration bytes");
            if (_calibBytes.Count > 10 && _calibBytes.Count < 22)
                throw new Exception("Not enough calibration bytes");
            if (_calibBytes[0] != 0x09)
                throw new Exception("Error Phy.Groß calib");
            if (_calibBytes[1] != 0x01)
                throw new Exception(" Error Sensor Typ Calib");

             List<byte> byteArray = new List<byte>();
             byteArray.AddRange(_calibBytes.GetRange(2, 4).ToArray());
             // Bytes 2 to 5 hold the float most significant byte first; reversing them gives the
             // order BitConverter reads on a little-endian machine.
             byteArray.Reverse();
             this.Weight_Gain = BitConverter.ToSingle(byteArray.ToArray(), 0);

            // Bytes 6 to 9 form a big-endian two's-complement value. The mask drops the sign bit,
            // and the next step subtracts 2^31 when that bit was set, so FF FF FF FF gives
            // 2147483647 − 2147483648 = −1.
            this.Weight_Offset = (((_calibBytes[6] * 0x1000000) 
                                        + (_calibBytes[7] * 0x10000) 
                                        + (_calibBytes[8] * 0x100) 
                                        + _calibBytes[9]) & 0x7FFFFFFF);
            if ((_calibBytes[6] & 0x80) != 0)
            {
                this.Weight_Offset = this.Weight_Offset - 2147483648;
            }
            if (_calibBytes.Count >= 22)
            {
                // Each coefficient is big-endian, so bytes 0x12 and 0x34 give 4660; in a 10-byte
                // record all six stay 0.
                Press_C1 = (UInt16)((_calibBytes[10] * 0x100) + _calibBytes[11]);
                Press_C2 = (UInt16)((_calibBytes[12] * 0x100) + _calibBytes[13]);
                Press_C3 = (UInt16)((_calibBytes[14] * 0x100) + _calibBytes[15]);
                Press_C4 = (UInt16)((_calibBytes[16] * 0x100) + _calibBytes[17]);
                Press_C5 = (UInt16)((_calibBytes[18] * 0x100) + _calibBytes[19]);
                Press_C6 = (UInt16)((_calibBytes[20] * 0x100) + _calibBytes[21]);
            }
        }
	}
}
