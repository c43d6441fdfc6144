/*
 * Decodes raw TELID sensor payloads into arrays of doubles, with one decoder per sensor family
 * identified by the leading type byte. Each decoder checks the length and the two header bytes
 * first and throws on a mismatch. The BME280 decoder also returns null when calibration is missing
 * or invalid or its computation fails. The type 5 and type 9 decoders branch on
 * m_lastFoundControl.TELID_HF_BytesCodes, so those codes must be loaded for the current tag before
 * decoding. Temperatures are produced in °C and pressures in mbar and then converted to the units
 * set in m_Settings. Rounding uses per-index decimal counts from m_Settings, with a default given
 * by each call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using microsensys.DevTools;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System;
using CustomControls;
using CustomControls.SensorControls;

namespace TELIDSensorDemoControl
{
    /// <summary>
    /// Help class of TELIDSensorDemoControl.xaml.cs
    /// </summary>
    public partial class TELIDUserControl : UserControl
    {
        #region Conversion of Sensor Data

        //Pressure, Temperature, humidity etc...
        private double[] getSensor_5(byte[] _data)
        {
            // Byte 0 must be type 5, byte 1 sensor index 0, and the payload starts at byte 2.
            // Product code 38 is checked first, then AppCode 0 (split by sub-version and version),
            // and any other tag uses the 18-byte temperature layout.
            Tracer.WriteLine("getSensor_5");
            if (_data.Length < 2)
                throw new Exception("Not enough bytes!");

            if (_data[0] != 0x05)
                throw new Exception("Wrong Phy. Größe! Should be 5");

            if (_data[1] != 0x00)
                throw new Exception("Sensor bigger than 0 still not implemented!");

            List<double> lResult = new List<double>();

            if (m_lastFoundControl.TELID_HF_BytesCodes == null)
                throw new Exception("Code Bytes not load!");

            // Decimal digits are looked up by type, sensor index and the tag's codes; RoundValue
            // falls back to its default when no entry exists for an index.
            Settings.DecimalDigits lDecimals = m_Settings.GetDecimalDigits(_data[0], _data[1], m_lastFoundControl.TELID_HF_BytesCodes);

            List<byte> _dataList = new List<byte>();
            _dataList.AddRange(_data);
            // From here on, offsets are relative to the payload, so payload index 0 is _data[2].
            _dataList.RemoveRange(0, 2);
            double lResBits;

            double lCalculated2;
            long illSign1;

            if (m_lastFoundControl.TELID_HF_BytesCodes.ProductCode == 38)
            {
                if (_data.Length != 30)
                    throw new Exception("Wrong length! Should be 30.");

                // The payload holds two floats (bytes 0–7), four more bytes and then four 4-byte
                // readings. Removing 12 bytes leaves 30−2−12 = 16 bytes, which is four readings.
                // The loop stops after four results or when the payload runs out.
                float lPressCalib1 = BitConverter.ToSingle(_dataList.GetRange(0, 4).ToArray(), 0); //Pressure Calibration Value 1
                float lPressCalib2 = BitConverter.ToSingle(_dataList.GetRange(4, 4).ToArray(), 0); //Pressure Calibration Value 2
                _dataList.RemoveRange(0, 12);
                
                for(int i= 0; _dataList.Count > 0; i++)
                {
                    if (lResult.Count >= 4)
                        break;

                    // Because + binds tighter than &, int.MaxValue masks the whole 32-bit sum and
                    // drops its top bit. Adding (int)0x80000000 = int.MinValue when that bit was
                    // set restores two's complement. For example, FF FF FF FE gives 2147483646 −
                    // 2147483648 = −2.
                    if ((_dataList[0] & 0x80) == 0x00)
                        illSign1 = 0x00;
                    else
                        illSign1 = unchecked((long)0x80000000);

                    lResBits = _dataList[0] * 0x1000000 + _dataList[1] * 0x10000  + _dataList[2] * 0x100 + _dataList[3] & int.MaxValue;
                    lResBits += (int)illSign1;

                    // Each value is raw·c2/(c1·1000 − raw), divided by 1000. Index i picks the
                    // decimal count, with a default of 4.
                    lCalculated2 = lResBits * lPressCalib2 / ((lPressCalib1 * 1000) - lResBits);
                    lCalculated2 /= 1000;

                    lResult.Add(RoundValue(lCalculated2, lDecimals,null,i, 4));

                    _dataList.RemoveRange(0, 4);
                }

                
            }
            else if (m_lastFoundControl.TELID_HF_BytesCodes.AppCode == 0)
            {
                float lPressCalib1, lPressCalib2;

                byte subVer = m_lastFoundControl.TELID_HF_BytesCodes.SubVerCode;
                switch (subVer)
                {
                    case 1:
                    case 4:
                    case 5:
                        // Sub-versions 1, 4 and 5 carry one signed reading scaled by 10^6. For
                        // example, 00 0F 42 40 is 1000000, which gives 1.0 with 3 default
                        // decimals.
                        if (_data.Length != 6)
                            throw new Exception("Wrong length! Should be 6.");

                        if ((_dataList[0] & 0x80) == 0x00)
                            illSign1 = 0x00;
                        else
                            illSign1 = unchecked((long)0x80000000);

                        lResBits = _dataList[0] * 0x1000000 + _dataList[1] * 0x10000 + _dataList[2] * 0x100 + _dataList[3] & int.MaxValue;
                        lResBits += (int)illSign1;

                        lCalculated2 = lResBits / (1.0 * Math.Pow(10, 6));
                        lResult.Add(RoundValue(lCalculated2, lDecimals, null, 0, 3));
                        break;
                    case 2:
                    case 3:
                        switch (m_lastFoundControl.TELID_HF_BytesCodes.VersionCode)
                        {
                            case 19:
                                // Version 19 has two floats followed by one reading, using the
                                // same ratio formula. The default decimals depend on size: 5.2
                                // keeps 3, 42 keeps 2 and 150 keeps 1.
                                if (_data.Length != 14)
                                    throw new Exception("Wrong length! Should be 14.");

                                    lPressCalib1 = BitConverter.ToSingle(_dataList.GetRange(0, 4).ToArray(), 0); //Pressure Calibration Value 1
                                    lPressCalib2 = BitConverter.ToSingle(_dataList.GetRange(4, 4).ToArray(), 0); //Pressure Calibration Value 2
                                _dataList.RemoveRange(0, 8);

                                if ((_dataList[0] & 0x80) == 0x00)
                                    illSign1 = 0x00;
                                else
                                    illSign1 = unchecked((long)0x80000000);


                                lResBits = _dataList[0] * 0x1000000 + _dataList[1] * 0x10000 + _dataList[2] * 0x100 + _dataList[3] & int.MaxValue;
                                lResBits += (int)illSign1;

                                lCalculated2 = lResBits * lPressCalib2 / ((lPressCalib1 * 1000) - lResBits) / 1000;
                                if (lCalculated2 < 10.0)
                                    lResult.Add(RoundValue(lCalculated2, lDecimals, null, 0, 3));
                                else if (lCalculated2 < 100.0)
                                    lResult.Add(RoundValue(lCalculated2, lDecimals, null, 0, 2));
                                else
                                    lResult.Add(RoundValue(lCalculated2, lDecimals, null, 0, 1));
                                break;
                            case 35:
                                // Version 35 has three floats and four readings. Each reading
                                // becomes a temperature in the configured unit, rounded to 1
                                // default decimal.
                                if (_data.Length != 30)
                                    throw new Exception("Wrong length! Should be 30.");

                                lPressCalib1 = BitConverter.ToSingle(_dataList.GetRange(0, 4).ToArray(), 0); //Pressure Calibration Value 1
                                lPressCalib2 = BitConverter.ToSingle(_dataList.GetRange(4, 4).ToArray(), 0); //Pressure Calibration Value 2
                                float lCalib = BitConverter.ToSingle(_dataList.GetRange(8, 4).ToArray(), 0); //Calibration Value
                                _dataList.RemoveRange(0,12);

                                int i;
                                for (i = 0; _dataList.Count > 0; i++)
                                {
                                    if (lResult.Count >= 4)
                                        break;

                                    if ((_dataList[0] & 0x80) == 0x00)
                                        illSign1 = 0x00;
                                    else
                                        illSign1 = unchecked((long)0x80000000);

                                        lResBits = _dataList[0] * 0x1000000 + _dataList[1] * 0x10000 + _dataList[2] * 0x100 + _dataList[3] & int.MaxValue;
                                        lResBits += (int)illSign1;

                                    
                                    lCalculated2 = (lResBits * lPressCalib2 / ((lPressCalib1 * 1000) - lResBits) - lCalib) / (0.00385 * lCalib); // (Rt - Ro)/ (0,00385 * Ro)
                                    lCalculated2 = GetTemperatureNewUnit(lCalculated2);
                                    lResult.Add(RoundValue(lCalculated2, lDecimals, null, i, 1));
                                    _dataList.RemoveRange(0, 4);
                                }

                                // A fifth element is appended: the mean of the four already
                                // rounded and converted values. It uses index i, which is 4 after
                                // the loop, to pick its decimals.
                                lCalculated2 = 0;
                                foreach (double d in lResult)
                                    lCalculated2 += d;
                                lCalculated2 /= lResult.Count;

                                lResult.Add(RoundValue(lCalculated2, lDecimals, null, i, 1));
                                break;

                            default:
                                throw new Exception("Version not supported");
                        }
                        break;

                    default:
                        throw new Exception("Sub Version not supported");
                }
            }
            else
            {
                // The floats sit at _data[2..13], and the single reading is taken directly from
                // _data[14..17], not from _dataList. The result is one temperature.
                if (_data.Length != 18)
                    throw new Exception("Wrong length! Should be 18.");


                float lPressCalib1 = BitConverter.ToSingle(_dataList.GetRange(0, 4).ToArray(), 0); //Pressure Calibration Value 1
                float lPressCalib2 = BitConverter.ToSingle(_dataList.GetRange(4, 4).ToArray(), 0); //Pressure Calibration Value 2
                float lCalib = BitConverter.ToSingle(_dataList.GetRange(8, 4).ToArray(), 0); //Calibration Value

                lCalculated2 = 0;
                if ((_data[14] & 0x80) == 0x00)
                    illSign1 = 0x00;
                else
                    illSign1 = unchecked((long)0x80000000);

                lResBits = _data[14] * 0x1000000 + _data[15] * 0x10000 + _data[16] * 0x100 + _data[17] & int.MaxValue;
                lResBits += (int)illSign1;

                lCalculated2 = (lResBits * lPressCalib2 / ((lPressCalib1 * 1000) - lResBits) - lCalib) / (0.00385 * lCalib); // (Rt - Ro)/ (0,00385 * Ro)
                lCalculated2 = GetTemperatureNewUnit(lCalculated2);
                lResult.Add(RoundValue(lCalculated2, lDecimals, null, 0, 1));
            }

            TracerLogResults(lResult.ToArray());
            return lResult.ToArray();
        }

        //3d Acceleration;
        private double[] getSensor_7(byte[] _data)
        {
            // Type 7 with a length of 9. Bytes 2–7 hold three big-endian 16-bit signed counts for
            // the three axes. They are returned unscaled and unrounded.
            Tracer.WriteLine("getSensor_7");

            if (_data.Length != 9)
                throw new Exception("Wrong length! Should be 9");

            if (_data[0] != 0x07)
                throw new Exception("Wrong Phy. Größe! Should be 7");

            if (_data[1] != 0x00)
                throw new Exception("Sensor bigger than 0 still not implemented!");

            double[] lAccel = new double[3];
            int rawValue;
            for (int dim = 0; dim < 3; dim++)
            {
                rawValue = (_data[2 + 2 * dim] * 256 + _data[2 + 2 * dim + 1]);

                int isNumberNeg;

                // Sign extension works by adding 0xFFFF0000 = −65536 when the high bit is set. For
                // example, FF FE gives 65534 − 65536 = −2, while 7F FF stays 32767.
                if ((_data[2 + 2 * dim] & 0x80) == 0)
                    isNumberNeg = 0; //zero
                else
                    isNumberNeg = unchecked((int)0xFFFF0000); //minus number

                lAccel[dim] = rawValue +  isNumberNeg;
            }

            TracerLogResults(lAccel);

            return lAccel;
        }

        //20 Bit ADC Humidity Sensor
        private double[] getSensor_8(byte[] _data)
        {
            // Type 8 with a length of 8. Bytes 2–7 hold three little-endian words, low byte first.
            // Each word has an 11-bit magnitude in bits 0–10 and a sign flag in bits 12–13, and is
            // scaled by 0.001.
            Tracer.WriteLine("getSensor_8");

            if (_data.Length != 8)
                throw new Exception("Wrong length! Should be 8");

            if (_data[0] != 0x08)
                throw new Exception("Wrong Phy. Größe! Should be 8");

            if (_data[1] != 0x00)
                throw new Exception("Sensor 1 still not implemented!");

            double[] lAccel = new double[3];

            // Null codes are passed, so the decimal digits depend only on the type and sensor
            // index.
            Settings.DecimalDigits lDecimals = m_Settings.GetDecimalDigits(_data[0], _data[1], null);


            int rawValue;
            for (int dim = 0; dim < 3; dim++)
            {
                rawValue = (_data[2 + 2 * dim + 1] * 256 + _data[2 + 2 * dim]);

                int isNumberNeg;

                // For example, low FF and high 37 give 0x37FF. Bit test 0x3000 is set, so the
                // value is offset by −2048; masking with 0x7FF gives 2047, and the result is −1,
                // then −0.001. A word of 0x03E8 gives 1.0.
                if ((rawValue & 0x3000) == 0)
                    isNumberNeg = 0; //zero
                else
                    isNumberNeg = unchecked((int)0xFFFFF800); //minus number

                rawValue &= 0x7FF;

                lAccel[dim] = Math.Round((rawValue + isNumberNeg) * 0.001, 3);
                lAccel[dim] = RoundValue(lAccel[dim],lDecimals,null, dim, 3);
            }

            TracerLogResults(lAccel);

            return lAccel;
        }

        /// <summary>
        /// The accepted lengths are exactly 6 or at least 12; lengths 7–11 are rejected. The sensor
        /// index may be 0 or 1. Version 0 reads bytes up to index 11 and needs
        /// WeightCalibrationValues, while version 16 uses bytes 2–5 only.
        /// </summary>
        private double[] getSensor_9(object _calib, byte[] _data)
        {
            Tracer.WriteLine("getSensor_9");

            if (_data.Length < 6)
                throw new Exception("Wrong length! Should be at least 6");

            if( (_data.Length > 6) && (_data.Length < 12) )
                throw new Exception("Wrong length! Should be 12");

            if (_data[0] != 0x09)
                throw new Exception("Wrong Phy. Größe! Should be 9");

            if (_data[1] > 0x01)
                throw new Exception("Sensor bigger than 1 still not implemented!");

            Settings.DecimalDigits lDecimals = m_Settings.GetDecimalDigits(_data[0], _data[1], null);

            if (m_lastFoundControl.TELID_HF_BytesCodes == null)
                throw new Exception("Code Bytes not load!");

            double[] lResult = null;
            switch (m_lastFoundControl.TELID_HF_BytesCodes.VersionCode)
            {
                case 0x00://With Temperature and Pressure
                    if (_calib != null)
                    {
                        if (_calib is WeightCalibrationValues)
                        {
                            lResult = new double[3];

                            // Weight is a signed 32-bit value from bytes 2–5, built with the same
                            // mask-and-sign step, plus Weight_Offset and then times Weight_Gain.
                            // It becomes result 0, with 0 default decimals.
                            int lVAL1 = _data[2] * 0x1000000 +  _data[3] * 0x10000 + _data[4] * 0x100 + _data[5] & int.MaxValue;
                            int illSign1;
                            if ((_data[2] & 0x80) == 0x00)
                                illSign1 = 0x00;
                            else
                                illSign1 = unchecked((int)0x80000000);

                            lResult[0] = (lVAL1 + illSign1 + (_calib as WeightCalibrationValues).Weight_Offset) * (_calib as WeightCalibrationValues).Weight_Gain;

                            // D1 (pressure) is bytes 6–8 and D2 (temperature) is bytes 9–11, both
                            // read as unsigned 24-bit values.
                            UInt32 lD1 = (UInt32)(_data[6] * 0x10000 + _data[7] * 0x100 + _data[8]);
                            UInt32 lD2 = (UInt32)(_data[9] * 0x10000 + _data[10] * 0x100 + _data[11]);

                            // Temp is in hundredths of °C: Temp = 2000 + dT·C6/2^23, so dT = 0
                            // gives 2000, which is 20.00 °C.
                            int dT = (int)((double)lD2 - ((_calib as WeightCalibrationValues).Press_C5 * Math.Pow(2, 8)));//Eq7

                            int Temp = (int)(2000 + ((double)dT * ((_calib as WeightCalibrationValues).Press_C6 / Math.Pow(2, 23))));//Eq8
                            int T2; long OFF, OFF2, SENS, SENS2;

                            // First-order offset and sensitivity come from the calibration words
                            // and dT; both are corrected below before they are used for pressure.
                            OFF = (((long)(_calib as WeightCalibrationValues).Press_C2 * (int)Math.Pow(2, 17))) + ((long)(((UInt32)(_calib as WeightCalibrationValues).Press_C4 * dT)) / (int)Math.Pow(2, 6));
                            SENS = (((long)(_calib as WeightCalibrationValues).Press_C1 * (int)Math.Pow(2, 16))) + ((long)(((UInt32)(_calib as WeightCalibrationValues).Press_C3 * dT)) / (int)Math.Pow(2, 7));

                            // Temp/100 truncates toward zero, so 1999 gives 19 and the correction
                            // applies, while 2000 gives 20 and it does not. The extra term applies
                            // at −1600 (−16) but not at −1550 (−15).
                            if ((Temp / 100) < 20)
                            {
                                T2 = (int)((Math.Pow(dT, 2)) / (Math.Pow(2, 31)));
                                OFF2 = (long)(61 * ((Math.Pow(Temp - 2000, 2)) / Math.Pow(2, 4)));
                                SENS2 = (long)(2 * ((Math.Pow(Temp - 2000, 2))));

                                if ((Temp / 100) < -15)
                                {
                                    OFF2 = OFF2 + (long)(15 * (Math.Pow(Temp + 1500, 2)));
                                    SENS2 = SENS2 + (long)(8 * (Math.Pow(Temp + 1500, 2)));

                                }

                            }
                            else
                            {
                                T2 = 0;
                                OFF2 = 0;
                                SENS2 = 0;
                            }
                            //Second Order temperature compensation


                            Temp = Temp - T2; //Calculate the compensated temperature with the result of second order compensation

                            OFF = OFF - OFF2; //Calculate the compensated offset signal with the result of second order compensation

                            SENS = SENS - SENS2; //Calculate the compensated sensitivity signal with the result of second order compensation



                            lResult[2] = Temp / 100.0;
                            lResult[2] = GetTemperatureNewUnit(lResult[2]);


                            // P is in hundredths of mbar, so dividing by 100 gives mbar for
                            // GetPressureNewUnit at index 1. Temperature is result 2, with 1
                            // default decimal.
                            int P = (int)((((lD1 * SENS) / Math.Pow(2, 21)) - OFF) / Math.Pow(2, 15));

                            lResult[1] = P / 100.0;

                            lResult[0] = RoundValue(lResult[0], lDecimals,null, 0, 0);
                            lResult[1] = GetPressureNewUnit(lResult[1], lDecimals, null, 1);
                            lResult[2] = RoundValue(lResult[2], lDecimals,null, 2, 1);
                        }
                        else
                            throw new Exception("Calibration is not WeightCalibration");
                    }
                    else
                        throw new Exception("Calibration is NULL");
                    break;

                case 16:

                    lResult = new double[1];
                    // Version 16 is one signed reading divided by 100. For example, 1234 gives
                    // 12.34, which rounds to 12 with the default of 0 decimals unless the settings
                    // give a digit count.
                    int lVAL = _data[2] * 0x1000000 + _data[3] * 0x10000 + _data[4] * 0x100 + _data[5] & int.MaxValue;
                    int illSign;
                    if ((_data[2] & 0x80) == 0x00)
                        illSign = 0x00;
                    else
                        illSign = unchecked((int)0x80000000);

                    lResult[0] = (lVAL + illSign) / 100.0;

                    lResult[0] = RoundValue(lResult[0], lDecimals, null, 0, 0);
                    break;

                default:
                    throw new Exception("Version not supported");
            }

            TracerLogResults(lResult);

            return lResult;
        }

        /// <summary>
        /// Header bytes are 0x80 and 0xA0 and the length is 10. Pressure raw is in bytes 2–4,
        /// temperature in bytes 5–7 and humidity in bytes 8–9. The output order is temperature,
        /// humidity, pressure. Bad length or header throws, while missing or invalid calibration or
        /// any exception in the computation returns null.
        /// </summary>
        private double[] getSensor_BME280(object _calib, byte[] _data)
        {
            int t_fine = 0;

            Tracer.WriteLine("getSensor_BME280");

            if (_data.Length != 10)
                throw new Exception("Wrong length! Should be 8 + 2");

            if (_data[0] != 0x80)
                throw new Exception("Wrong Phy. Größe! Should be 8");

            if (_data[1] != 0xA0)
                throw new Exception("Sensor Typ still not implemented!");

        
            double[] result = new double[3];
            Settings.DecimalDigits lDecimals = m_Settings.GetDecimalDigits(_data[0],_data[1],null);

            if (_calib == null)
                result = null;


            try
            {
                if (_calib != null)
                {
                    if (_calib is BME280CalibrationValues)
                    {

                        // Calibration values from file
                        BME280CalibrationValues calib = _calib as BME280CalibrationValues;

                        if (!calib.IsValid)
                            throw new Exception("Not Valid Calibration Values");

                        int adc_T;
                        int ret;

                        int var1_T, var2_T;
                        long var1_P, var2_P;

                        int adc_H;

                        int var1_H;

                        #region Temperature

                        // Shifting the 24-bit value right by 4 keeps the 20-bit reading.
                        adc_T = _data[5] * 0x10000 + _data[6] * 0x100 + _data[7];
                        adc_T = adc_T >> 4;

                        var1_T = (((adc_T >> 3) - ((int)calib.dig_T1 << 1)) *
                                 (int)calib.dig_T2) >> 11;

                        var2_T = (((((adc_T >> 4) - (int)calib.dig_T1) *
                                    ((adc_T >> 4) - (int)calib.dig_T1)) >> 12) *
                                 (int)calib.dig_T3) >> 14;

                        // t_fine carries the temperature into the humidity and pressure formulas,
                        // so the temperature section must run first.
                        t_fine = var1_T + var2_T;


                        // ret is in hundredths of °C. For example, t_fine 128000 gives (640000 +
                        // 128) >> 8 = 2500, which is 25.00 °C.
                        ret = (t_fine * 5 + 128) >> 8;

                        result[0] = ret / 100.0;
                        result[0] = GetTemperatureNewUnit(result[0]);
                        result[0] = RoundValue(result[0], lDecimals, null, 0, 1);

                        #endregion

                        #region Humidity

                        adc_H = _data[8] * 0x100 + _data[9];

                        var1_H = t_fine - 76800;
                        var1_H = ((((adc_H << 14) - ((int)calib.dig_H4 << 20) - ((int)calib.dig_H5 * var1_H)) + 16384) >> 15) *
                                 (((((((var1_H * (int)calib.dig_H6) >> 10) *
                                     (((var1_H * (int)calib.dig_H3) >> 11) + 32768)) >> 10) +
                                   2097152) * (int)calib.dig_H2 + 8192) >> 14);

                        var1_H = var1_H - (((((var1_H >> 15) * (var1_H >> 15)) >> 7) * calib.dig_H1) >> 4);
                        // The value is clamped to 0…419430400. The upper bound shifted by 12 is
                        // 102400, and 102400/1024 = 100.0 %RH.
                        var1_H = (var1_H < 0 ? 0 : var1_H);
                        var1_H = (var1_H > 419430400 ? 419430400 : var1_H);
                        var1_H = var1_H >> 12;

                        result[1] = RoundValue((var1_H / 1024.0), lDecimals, null, 1, 2);

                        #endregion

                        #region Pressure

                        adc_T = _data[2] * 0x10000 + _data[3] * 0x100 + _data[4];
                        adc_T = adc_T >> 4;

                        var1_P = t_fine - 128000;  //Int 64

                        long calc1 = var1_P * var1_P * (Int64)calib.dig_P6;
                        long calc2 = (var1_P * (Int64)calib.dig_P5) << 17;
                        long calc3 = ((Int64)calib.dig_P4) << 35;
                        var1_P = (var1_P * var1_P * (Int64)calib.dig_P3 >> 8) + ((var1_P * (Int64)calib.dig_P2) << 12);

                        var1_P = ((((Int64)1 << 47) + var1_P)) * (Int64)calib.dig_P1 >> 33;


                        // A zero divisor would make the division below throw, so pressure is
                        // reported as 0 instead.
                        if (var1_P != 0)
                        {
                            Int64 pressure = (Int64)1048576 - adc_T;

                            pressure = (((pressure << 31) - (calc1 + calc2 + calc3)) * 3125) / var1_P;

                            var1_P = ((Int64)calib.dig_P9 * (pressure >> 13) * (pressure >> 13)) >> 25;
                            var2_P = ((Int64)calib.dig_P8 * pressure) >> 19;


                            pressure = (((pressure + var1_P + var2_P) >> 8) +
                                 ((Int64)calib.dig_P7 << 4));
                            // After the earlier >> 8 the value is still Pa×256, so dividing by 256
                            // gives Pa. Dividing by 100 then gives mbar; for example, 101325 Pa
                            // becomes 1013.25 mbar.
                            pressure /= 256;
                            result[2] = GetPressureNewUnit((pressure / 100.0), lDecimals, null, 2);
                        }
                        else
                        {
                            result[2] = 0;
                        }
                        #endregion
                    }
                    else
                        throw new Exception("No calibration!");
                }
                else
                    throw new Exception("No calibration!");
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }


        #endregion

        #region Helping Functions

        /// <summary>
        /// Round value with the number of decimal digits configured in the settings
        /// If cannot found number in list uses _defaultRound
        /// </summary>
        private double RoundValue(double _value, Settings.DecimalDigits _digits, Settings.DecimalDigits_UHF _digitsUhf, int _index, int _defaultRound)
        {
            // With NumDecDigits [2, 1], index 1 rounds to 1 decimal, while index 2 (past the list)
            // or null digits use _defaultRound. _digitsUhf is not read here.
            if ((_digits != null) && (_index < _digits.NumDecDigits.Count))
                return Math.Round( _value, _digits.NumDecDigits[_index]);
            else
                return Math.Round(_value , _defaultRound);
        }

        /// <summary>
        /// Input is in °C and Celsius is returned unchanged. 25 °C becomes 77 °F, 298.15 K or
        /// 536.67 °R.
        /// </summary>
        internal double GetTemperatureNewUnit(double _tempInGradCelsius)
        {
            double lNewTemperature = _tempInGradCelsius;
            switch (m_Settings.TemperatureUnit)
            {
                case Settings.TemperatureUnits.GradFahrenheit:
                    lNewTemperature = ((_tempInGradCelsius * 9 / 5) + 32);
                    break;
                case Settings.TemperatureUnits.GradRankine:
                    lNewTemperature = ((_tempInGradCelsius + 273.15) * 9/5);
                    break;
                case Settings.TemperatureUnits.Kelvin:
                    lNewTemperature = ((_tempInGradCelsius + 273.15));
                    break;
            }
            return lNewTemperature;
        }

        /// <summary>
        /// Input is in mbar. After conversion, the decimals come from _digits, then _digitsUhf,
        /// then the size of the value. For example, 1013.25 mbar in kPa is 101.325; with no digits
        /// it is below 1000, so it rounds to 101.3.
        /// </summary>
        internal double GetPressureNewUnit(double _pressInmbar, Settings.DecimalDigits _digits, Settings.DecimalDigits_UHF _digitsUhf, int _index)
        {
            double lNewPressure = _pressInmbar;
            switch (m_Settings.PressureUnit)
            {
                case Settings.PressureUnits.atm:
                    lNewPressure = _pressInmbar * 0.000986923; // ATM
                    break;
                case Settings.PressureUnits.kPa:
                    lNewPressure = _pressInmbar / 10;   // kPa
                    break;
                case Settings.PressureUnits.psi:
                    lNewPressure = _pressInmbar* 0.01450377; // psi
                    break;
                case Settings.PressureUnits.mmHg:
                    lNewPressure = _pressInmbar*0.750061575; // mmHg
                    break;
            }
            
            if ((_digits != null) && (_index < _digits.NumDecDigits.Count))
                return Math.Round(lNewPressure, _digits.NumDecDigits[_index]);
            else if ((_digitsUhf != null) && (_index < _digitsUhf.NumDecDigits.Count))
                return Math.Round(lNewPressure, _digitsUhf.NumDecDigits[_index]);
            else 
            {
                if (lNewPressure < 10)
                    lNewPressure = Math.Round(lNewPressure, 3);
                else if (lNewPressure < 100)
                    lNewPressure = Math.Round(lNewPressure, 2);
                else if (lNewPressure < 1000)
                    lNewPressure = Math.Round(lNewPressure, 1);
                else
                    lNewPressure = Math.Round(lNewPressure);
            }

            return lNewPressure;
        }
        #endregion

        /// <summary>
        /// Writes one trace line such as "Results;1.5;2;", using the current culture's number
        /// format.
        /// </summary>
        private void TracerLogResults(double[] _results)
        {
            string toLog = "Results;";
            foreach (double lResult in _results)
            {
                toLog += string.Format("{0};", lResult);
            }
            Tracer.WriteLine(toLog);
        }

        /// <summary>
        /// Builds a 24-bit big-endian number from the first three UID bytes, so {01, 02, 03} gives
        /// 66051.
        /// </summary>
        private uint getTELID_ID(byte[] _uid) { return (uint)_uid[0] * 0x10000 + (uint)_uid[1] * 0x100 + (uint)_uid[2]; }
    }
}
