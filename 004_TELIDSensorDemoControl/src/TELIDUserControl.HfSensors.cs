/*
 * Turns UHF calibration responses and raw HF sensor byte frames into calibration objects and
 * scaled measurement values, and drives the LED animations and debug text that signal reads.
 * FoundUhfCalib decodes the tag UID carried in an operation name, finds the matching sensor
 * control and either creates or fills in its Calibration object, part by part when it comes in
 * several responses. The getSensor_N methods each check a frame whose first byte is the physical
 * quantity number N and whose second byte is the sensor type. They then compute values, pass
 * temperatures and pressures through the unit converters and round them with digit settings from
 * m_Settings. Those settings depend on m_lastFoundControl, so a control must have been found
 * before any getSensor_N call except getSensor_0. getSensor_4 expects calibration objects of the
 * same types that FoundUhfCalib builds or of T243CalibrationValues. UI work is marshalled through
 * Dispatcher.Invoke so the helpers can be called from non-UI threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using CustomControls.SensorControls;
using GlobalSettings;
using microsensys.DevTools;
using microsensys.DevTools.DataStructures.UHF;
using TELIDSensorDemoControl.Settings;
using microsensys.DevTools.Converter;


namespace TELIDSensorDemoControl
{
	/// <summary>
	/// Interaction logic for TELIDUserControl.xaml
	/// </summary>
	public partial class TELIDUserControl : UserControl
	{
        /// <summary>
        /// Handles one calibration response. The operation name is a prefix ending at the first
        /// underscore, followed by the tag UID as hex text. R-type sensors deliver calibration in
        /// two parts, and the 441 type delivers it in six words; each call handles one piece and
        /// updates control.Calibration in place. Responses whose prefix matches no case are ignored
        /// after the lookup.
        /// </summary>
        private void FoundUhfCalib(string _operationName, byte[] _response)
        {
            Tracer.WriteLine(string.Format("FoundUhfCalib. OpName: {0}, {1}", _operationName, microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " ")));

            // The prefix keeps its trailing underscore, which the case labels rely on. Without an
            // underscore, IndexOf gives -1, so the prefix is empty and the whole name is treated
            // as UID text; nothing in the switch then matches.
            string operationPrefix = _operationName.Substring(0, _operationName.IndexOf("_") + 1);
            string fullStringUID = _operationName.Substring(_operationName.IndexOf("_") + 1);
            int start = 0;
            // The hex text is converted to bytes and then decoded as 6-bit ASCII starting at byte
            // offset 0. The resulting UID string supplies group, code, version and serial number
            // for the control lookup.
            string UID = ASCII_6bit.ToASCIIString(HEXString.ToByteArray(fullStringUID), start);

            UHF_TagUID_MSS prdInfo = new UHF_TagUID_MSS(UID);

            if (prdInfo == null) return;

            // The control is matched on all four identity fields; a response for a tag with no
            // matching control is dropped here.
            Control4Var control = findCustomControl_UHF(prdInfo.ProductGroup, prdInfo.ProductCode, prdInfo.ProductVersion, prdInfo.SerNum);
            if (control == null) return;

            // The response is copied into a list only so GetRange can cut off its leading bytes
            // below.
            List<byte> responseBytes = new List<byte>();
            responseBytes.AddRange(_response);

            switch (operationPrefix)
            {
                case "TELID412.Rfmicron calib_":
                    control.Calibration = new T412RfMicronCalibrationValues(_response);
                    break;

                case "TELID492.R calib1_":
                case "TELID432.R calib1_":
                case "TELID442.R calib1_":
                    // The first part replaces any calibration already held, so calib1 must be
                    // handled before calib2. The first 3 response bytes are skipped; a 10-byte
                    // response passes bytes 3 to 9 (7 bytes). A response shorter than 3 bytes
                    // makes GetRange throw.
                    control.Calibration = BME280CalibrationValues.InitUhf_FirstPart(responseBytes.GetRange(3, responseBytes.Count - 3).ToArray());
                    break;

                case "TELID492.R calib2_":
                case "TELID432.R calib2_":
                case "TELID442.R calib2_":
                    // The second part completes the object made by calib1 and is skipped while no
                    // calibration exists yet. It is stripped of the same 3 leading bytes.
                    if (control.Calibration != null)
                        (control.Calibration as BME280CalibrationValues).InitUhf_SecondPart(responseBytes.GetRange(3, responseBytes.Count - 3).ToArray());
                    break;

                // The six 441 words can arrive in any order: whichever comes first creates the
                // empty container and each call fills one word. The word identifiers go from 0xA2
                // for calib1 up by 2 to 0xAC for calib6. Unlike the R branches, the full response
                // is passed unstripped.
                case "TELID441 calib1_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xA2, responseBytes.ToArray());
                    break;

                case "TELID441 calib2_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xA4, responseBytes.ToArray());
                    break;

                case "TELID441 calib3_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xA6, responseBytes.ToArray());
                    break;

                case "TELID441 calib4_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xA8, responseBytes.ToArray());
                    break;

                case "TELID441 calib5_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xAA, responseBytes.ToArray());
                    break;

                case "TELID441 calib6_":
                    if (control.Calibration == null) control.Calibration = new MSxxxx_CalibrationValues();
                    (control.Calibration as MSxxxx_CalibrationValues).InitUhf_Wordx(0xAC, responseBytes.ToArray());
                    break;
            }
        }

        /// <summary>
        /// Plays the "sb_Found" storyboard on SensorReadLED and, on machines where the platform
        /// flag is set, clears the debug text. Invoke blocks the caller until the UI thread has run
        /// the action. A missing resource or failed cast is swallowed, so the LED just does not
        /// flash.
        /// </summary>
        private void StartValueLEDStoryboard()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    ((Storyboard)FindResource("sb_Found")).Begin(SensorReadLED);
                    if (microsensys.DevTools.Platform.IsMSSComputer)
                        textBlock_DebugInfo.Text = "";//                 !!!!    DEBUG
                }));
            }
            catch { }
        }

        /// <summary>
        /// Same pattern as StartValueLEDStoryboard but plays "sb_FoundTag" and leaves the debug
        /// text alone; failures are swallowed as well.
        /// </summary>
        private void StartFoundLEDStoryboard()
        {
            try
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    ((Storyboard)FindResource("sb_FoundTag")).Begin(SensorReadLED);
                }));
            }
            catch { }
        }

        /// <summary>
        /// Without the platform flag nothing is dispatched at all, so callers can use this freely
        /// on any machine.
        /// </summary>
        private void SetTextBlockDebugInfo(string _text)
        {
            if (microsensys.DevTools.Platform.IsMSSComputer)
                Dispatcher.Invoke(new Action(() => { textBlock_DebugInfo.Text = _text; }));
        }

        private void ResetTextBlockDebugInfo()
        {
            SetTextBlockDebugInfo("");
        }


        /// <summary>
        /// Accepts a frame of at least 3 bytes with quantity 0 and sensor 0 and returns the third
        /// byte unscaled; bytes past index 2 are ignored. A value byte of 0x2A gives 42.0.
        /// </summary>
        private double[] getSensor_0(byte[] _data)
        {
            Tracer.WriteLine("getSensor_0");
            if (_data.Length < 3) throw new Exception("Wrong length! Should be at least 3");
            if (_data[0] != 0) throw new Exception("Wrong Phy. Größe! Should be 0");
            if (_data[1] != 0) throw new Exception("Sensor bigger than 0 still not implemented!");
            double[] result = new double[1];

            //temp for another Sensor or own protocol
            result[0] = Convert.ToDouble(_data[2]);

            TracerLogResults(result);

            return result;
        }

        /// <summary>
        /// Expects exactly 4 bytes: quantity 1, sensor type 0x00, 0x01 or 0x80, then a big-endian
        /// 16-bit raw temperature. The two range checks reject every other sensor type before the
        /// switch. Returns one converted and rounded temperature.
        /// </summary>
        private double[] getSensor_1(byte[] _data)
        {
            Tracer.WriteLine("getSensor_1");
            if (_data.Length != 4) throw new Exception("Wrong length! Should be 4");
            if (_data[0] != 1) throw new Exception("Wrong Phy. Größe! Should be 1");
            if (_data[1] > 0x01 && _data[1] < 0x80) throw new Exception("Sensor in range 0x02-0x7F still not implemented!");
            if (_data[1] > 0x80) throw new Exception("Sensor bigger than 0x80 still not implemented!");
            double[] result = new double[1];

            // Bytes 2 and 3 combine big-endian: 0x19, 0x00 gives 0x1900 = 6400.
            ushort temp = (ushort)((_data[2] * 256) + _data[3]);

            // The digit settings are looked up from quantity, sensor and the found control's HF
            // code bytes, so m_lastFoundControl must be set.
            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], m_lastFoundControl.TELID_HF_BytesCodes);

            switch (_data[1])
            {
                case 0x00://TELID371 Murata OTP
                    // Treats the value as a left-justified 12-bit two's complement number whose
                    // sign is the top bit of byte 2. For a negative reading, shift by 4, keep 11
                    // bits and subtract 2048: 0xFF00 becomes 0xFF0, then 0x7F0 = 2032, and (2032 -
                    // 2048) * 0.0625 = -1.0. For a positive one, 6400 >> 4 = 400 and 400 * 0.0625
                    // = 25.0.
                    if ((_data[2] & 0x80) != 0)
                    {
                        temp >>= 4;
                        temp &= 0x7ff;
                        result[0] = GetTemperatureNewUnit((temp - 2048) * 0.0625);
                        // The fourth RoundValue argument follows the result slot being rounded: 0
                        // for result[0] and 1 for result[1] throughout this class.
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    else
                    {
                        temp >>= 4;
                        result[0] = GetTemperatureNewUnit(temp * 0.0625);
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    break;

                case 0x01://TELID351
                    // Sign is bit 15 of the 16-bit value. A negative value is negated in two's
                    // complement by decrementing, inverting and keeping 15 bits, then shifted by 4
                    // and scaled by -0.125. For 0xFFF0: minus 1 gives 0xFFEF, inverting and
                    // masking gives 0x0010, shifting by 4 gives 1, so the result is -0.125. For a
                    // positive value, 0x0C80 >> 4 = 200 gives 25.0.
                    if ((temp & 0x8000) != 0)
                    {
                        temp--;
                        temp = (ushort)((~temp) & 0x7FFF);
                        temp >>= 4;
                        result[0] = GetTemperatureNewUnit(-(temp * 0.125));
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    else
                    {
                        temp = (ushort)((temp & 0x7FFF) >> 4);
                        result[0] = GetTemperatureNewUnit(temp * 0.125);
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    break;

                case 0x80://STLM20W87A
                    // Decoded exactly like sensor 0x00: 12-bit two's complement, 0.0625 per step.
                    if ((_data[2] & 0x80) != 0)
                    {
                        temp >>= 4;
                        temp &= 0x7ff;
                        result[0] = GetTemperatureNewUnit((temp - 2048) * 0.0625);
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    else
                    {
                        temp >>= 4;
                        result[0] = GetTemperatureNewUnit(temp * 0.0625);
                        result[0] = RoundValue(result[0], digits, null, 0, 1);
                    }
                    break;
            }

            TracerLogResults(result);

            return result;
        }

        /// <summary>
        /// Expects exactly 6 bytes: quantity 3, sensor 0x00 or 0x80, raw temperature in bytes 2 and
        /// 3, and raw humidity in bytes 4 and 5. Returns [humidity, temperature]; only the
        /// temperature goes through unit conversion. Any other sensor type throws.
        /// </summary>
        private double[] getSensor_3(byte[] _data)
        {
            Tracer.WriteLine("getSensor_3");
            if (_data.Length != 6) throw new Exception("Wrong length! Should be 6");
            if (_data[0] != 3) throw new Exception("Wrong Phy. Größe! Should be 3");
            double[] result;
            switch (_data[1])
            {
                case 0x00://TELID341 Sensiron Humidity and Temp
                case 0x80://TELID681 Sensiron Humidity and Temp
                    {
                        result = new double[2];
                        DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], m_lastFoundControl.TELID_HF_BytesCodes);
                        ushort rawValue;
                        switch (_data[1])
                        {
                            case 0x00://TELID341 Sensiron Humidity and Temp
                                rawValue = (ushort)((_data[4] * 256) + _data[5]);
                                // The two lowest bits are cleared before scaling. A humidity raw
                                // value of 0x8000 gives -6 + 125 * 0.5 = 56.5.
                                rawValue &= 0xFFFC;
                                result[0] = (-6.0 + (125.0 * (rawValue / Math.Pow(2, 16))));
                                result[0] = RoundValue(result[0], digits, null, 0, 1);

                                // A temperature raw value of 0x6666 = 26214 is masked to 26212,
                                // and 26212 / 65536 * 175.72 - 46.85 gives about 23.43 before
                                // conversion.
                                rawValue = (ushort)((_data[2] * 256) + _data[3]);
                                rawValue &= 0xFFFC;
                                result[1] = GetTemperatureNewUnit(-46.85 + (175.72 * (rawValue / Math.Pow(2, 16))));
                                result[1] = RoundValue(result[1], digits, null, 1, 1);
                                break;

                            // This type uses raw values unmasked and different constants. A
                            // humidity raw value of 0x8000 gives 50.0. A temperature raw value of
                            // 0x6666 gives about 0.4 * 175 - 45, roughly 25.0.
                            case 0x80://TELID681 Sensiron Humidity and Temp
                                rawValue = (ushort)((_data[4] * 256) + _data[5]);
                                result[0] = (100.0 * (rawValue / Math.Pow(2, 16)));
                                result[0] = RoundValue(result[0], digits, null, 0, 1);

                                rawValue = (ushort)((_data[2] * 256) + _data[3]);
                                result[1] = GetTemperatureNewUnit(-45.0 + (175.0 * (rawValue / Math.Pow(2, 16))));
                                result[1] = RoundValue(result[1], digits, null, 1, 1);
                                break;
                        }

                        TracerLogResults(result);
                        return result;
                    }

                default:
                    throw new Exception("Sensor not implemented!");
            }
        }

        /// <summary>
        /// Accepts 6- or 8-byte frames with quantity 4 and sensor 0, 1, 2 or 0x80, and returns
        /// [pressure, temperature]. The calibration object must match the sensor:
        /// MSxxxx_CalibrationValues for 0 and 0x80, T243CalibrationValues for 1 and 2; otherwise
        /// "No calibration!" is thrown except where noted at 0x80. Sensors 0 and 0x80 read bytes up
        /// to index 7, so they need 8-byte frames.
        /// </summary>
        private double[] getSensor_4(object _calib, byte[] _data)
        {
            Tracer.WriteLine("getSensor_4");
            if (_data.Length != 8 && _data.Length != 6) throw new Exception("Wrong length! Should be 8 or 6");
            if (_data[0] != 4) throw new Exception("Wrong Phy. Größe! Should be 4");
            if (_data[1] > 0x02 && _data[1] < 0x80) throw new Exception("Sensor in range 0x03-0x7F still not implemented!");
            if (_data[1] > 0x80) throw new Exception("Sensor bigger than 2 still not implemented!");

            DecimalDigits digits = m_Settings.GetDecimalDigits(_data[0], _data[1], m_lastFoundControl.TELID_HF_BytesCodes);
            double[] result = new double[2];

            switch (_data[1])
            {

                case 0://TELID201 Bosch BMP280
                    {

                        // The HF code bytes are needed below to choose the coefficient set by
                        // ProductCode and VersionCode.
                        if (m_lastFoundControl.TELID_HF_BytesCodes == null) throw new Exception("Code Bytes not load!");

                        #region -------------- Bosch:TELID201 -------------

                        //Use of calibration
                        if (_calib != null)
                        {
                            if (_calib is MSxxxx_CalibrationValues)
                            {
                                MSxxxx_CalibrationValues cal = _calib as MSxxxx_CalibrationValues;

                                // Raw pressure and temperature are 24-bit big-endian values from
                                // bytes 2 to 4 and 5 to 7.
                                int adc_P = _data[2] * 65536 + _data[3] * 256 + _data[4];
                                int adc_T = _data[5] * 65536 + _data[6] * 256 + _data[7];

                                // Temperature is held in hundredths of a degree: 2000 + dt * C6 /
                                // 2^23. dt = 0 gives 2000, which is 20.00 before second-order
                                // correction.
                                int dt = (int)(adc_T - cal.C5 * Math.Pow(2, 8));
                                int temperature = (int)(2000 + dt * ((double)cal.C6 / Math.Pow(2, 23)));

                                #region -------------- Temp --------------

                                long OFF = 0;
                                long SENS = 0;
                                int T2 = 0;
                                long OFF2 = 0;
                                long SENS2 = 0;
                                int P = 0;

                                // Product code 0x24 is split further by version code, and 0x2F has
                                // its own set; any other code throws. The comparisons use integer
                                // division, which truncates toward zero. A temperature of 1999
                                // gives 19 and takes the below-20 branch. A temperature of -1550
                                // gives -15 and skips the extra low-range term, which only starts
                                // at -1600.
                                switch (m_lastFoundControl.TELID_HF_BytesCodes.ProductCode)  // 0x24||0x2F(36||47)
                                {
                                    case 0x24:

                                        switch (m_lastFoundControl.TELID_HF_BytesCodes.VersionCode)  // 0x11||0x21||0x22||0x23(17||33||34||35)
                                        {
                                            // Version 0x11 scales OFF by 2^17 and SENS by 2^16. It
                                            // has no branch above 20, so T2, OFF2 and SENS2 stay 0
                                            // there. Its pressure is divided by 100.
                                            case 0x11:
                                                OFF = cal.C2 * (long)Math.Pow(2, 17) + ((long)cal.C4 * dt) / (long)Math.Pow(2, 6);
                                                SENS = cal.C1 * (long)Math.Pow(2, 16) + ((long)cal.C3 * dt) / (long)Math.Pow(2, 7);
                                                if (temperature / 100 < 20)
                                                {
                                                    T2 = (int)(Math.Pow(dt, 2) / Math.Pow(2, 31));
                                                    OFF2 = (long)(61 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 4)));
                                                    SENS2 = (long)(2 * Math.Pow(temperature - 2000, 2));
                                                    if (temperature / 100 < -15)
                                                    {
                                                        OFF2 += (long)(15 * Math.Pow(temperature + 1500, 2));
                                                        SENS2 += (long)(8 * Math.Pow(temperature + 1500, 2));
                                                    }
                                                }

                                                temperature = temperature - T2;
                                                OFF = OFF - OFF2;
                                                SENS = SENS - SENS2;
                                                result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                                result[1] = RoundValue(result[1], digits, null, 1, 1);

                                                // The long product divided by a double yields a
                                                // double; the cast to int truncates the final
                                                // pressure count.
                                                P = (int)((((long)adc_P * SENS) / Math.Pow(2, 21) - OFF) / Math.Pow(2, 15));
                                                result[0] = GetPressureNewUnit(P / 100.0, digits, null, 0);
                                                break;

                                            // Version 0x21 uses the 2^16 and 2^15 scaling. Above
                                            // 45 degrees SENS2 goes negative, so the later
                                            // subtraction raises SENS instead of lowering it. Its
                                            // pressure is divided by 100.
                                            case 0x21:
                                                OFF = cal.C2 * (long)Math.Pow(2, 16) + ((long)cal.C4 * dt) / (long)Math.Pow(2, 7);
                                                SENS = cal.C1 * (long)Math.Pow(2, 15) + ((long)cal.C3 * dt) / (long)Math.Pow(2, 8);
                                                if (temperature / 100 < 20)
                                                {
                                                    T2 = (int)(Math.Pow(dt, 2) / Math.Pow(2, 31));
                                                    OFF2 = (long)(3 * Math.Pow(temperature - 2000, 2));
                                                    SENS2 = (long)(7 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                                    if (temperature / 100 < -15)
                                                    {
                                                        SENS2 += (long)(2 * Math.Pow(temperature + 1500, 2));
                                                    }
                                                }
                                                else
                                                {
                                                    if (temperature / 100 > 45)
                                                    {
                                                        SENS2 -= (long)(Math.Pow(temperature - 4500, 2) / Math.Pow(2, 3));
                                                    }
                                                }

                                                temperature = temperature - T2;
                                                OFF = OFF - OFF2;
                                                SENS = SENS - SENS2;
                                                result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                                result[1] = RoundValue(result[1], digits, null, 1, 1);

                                                P = (int)((((long)adc_P * SENS) / Math.Pow(2, 21) - OFF) / Math.Pow(2, 15));
                                                result[0] = GetPressureNewUnit(P / 100.0, digits, null, 0);
                                                break;

                                            // Versions 0x22 and 0x23, and product 0x2F below, use
                                            // identical formulas. Above 20 degrees they also apply
                                            // a small T2 and OFF2, and their pressure is divided
                                            // by 10 rather than 100.
                                            case 0x22:
                                                OFF = cal.C2 * (long)Math.Pow(2, 16) + ((long)cal.C4 * dt) / (long)Math.Pow(2, 7);
                                                SENS = cal.C1 * (long)Math.Pow(2, 15) + ((long)cal.C3 * dt) / (long)Math.Pow(2, 8);
                                                if (temperature / 100 < 20)
                                                {
                                                    T2 = (int)(3 * (Math.Pow(dt, 2) / Math.Pow(2, 33)));
                                                    OFF2 = (long)(3 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 1)));
                                                    SENS2 = (long)(5 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                                    if (temperature / 100 < -15)
                                                    {
                                                        OFF2 += (long)(7 * Math.Pow(temperature + 1500, 2));
                                                        SENS2 += (long)(4 * Math.Pow(temperature + 1500, 2));
                                                    }
                                                }
                                                else
                                                {
                                                    T2 = (int)(7 * (Math.Pow(dt, 2) / Math.Pow(2, 37)));
                                                    OFF2 = (long)(1 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 4)));
                                                }

                                                temperature = temperature - T2;
                                                OFF = OFF - OFF2;
                                                SENS = SENS - SENS2;
                                                result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                                result[1] = RoundValue(result[1], digits, null, 1, 1);

                                                P = (int)((((long)adc_P * SENS) / Math.Pow(2, 21) - OFF) / Math.Pow(2, 15));
                                                result[0] = GetPressureNewUnit(P / 10.0, digits, null, 0);
                                                break;

                                            case 0x23:
                                                OFF = cal.C2 * (long)Math.Pow(2, 16) + ((long)cal.C4 * dt) / (long)Math.Pow(2, 7);
                                                SENS = cal.C1 * (long)Math.Pow(2, 15) + ((long)cal.C3 * dt) / (long)Math.Pow(2, 8);
                                                if (temperature / 100 < 20)
                                                {
                                                    T2 = (int)(3 * (Math.Pow(dt, 2) / Math.Pow(2, 33)));
                                                    OFF2 = (long)(3 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 1)));
                                                    SENS2 = (long)(5 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                                    if (temperature / 100 < -15)
                                                    {
                                                        OFF2 += (long)(7 * Math.Pow(temperature + 1500, 2));
                                                        SENS2 += (long)(4 * Math.Pow(temperature + 1500, 2));
                                                    }
                                                }
                                                else
                                                {
                                                    T2 = (int)(7 * (Math.Pow(dt, 2) / Math.Pow(2, 37)));
                                                    OFF2 = (long)(1 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 4)));
                                                }

                                                temperature = temperature - T2;
                                                OFF = OFF - OFF2;
                                                SENS = SENS - SENS2;
                                                result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                                result[1] = RoundValue(result[1], digits, null, 1, 1);

                                                P = (int)((((long)adc_P * SENS) / Math.Pow(2, 21) - OFF) / Math.Pow(2, 15));
                                                result[0] = GetPressureNewUnit(P / 10.0, digits, null, 0);
                                                break;

                                            default:
                                                throw new Exception("Version not supported");
                                        }
                                        break;

                                    case 0x2F:
                                        OFF = cal.C2 * (long)Math.Pow(2, 16) + ((long)cal.C4 * dt) / (long)Math.Pow(2, 7);
                                        SENS = cal.C1 * (long)Math.Pow(2, 15) + ((long)cal.C3 * dt) / (long)Math.Pow(2, 8);
                                        if (temperature / 100 < 20)
                                        {
                                            T2 = (int)(3 * (Math.Pow(dt, 2) / Math.Pow(2, 33)));
                                            OFF2 = (long)(3 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 1)));
                                            SENS2 = (long)(5 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                            if (temperature / 100 < -15)
                                            {
                                                OFF2 += (long)(7 * Math.Pow(temperature + 1500, 2));
                                                SENS2 += (long)(4 * Math.Pow(temperature + 1500, 2));
                                            }
                                        }
                                        else
                                        {
                                            T2 = (int)(7 * (Math.Pow(dt, 2) / Math.Pow(2, 37)));
                                            OFF2 = (long)(1 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 4)));
                                        }

                                        temperature = temperature - T2;
                                        OFF = OFF - OFF2;
                                        SENS = SENS - SENS2;
                                        result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                        result[1] = RoundValue(result[1], digits, null, 1, 1);

                                        P = (int)((((long)adc_P * SENS) / Math.Pow(2, 21) - OFF) / Math.Pow(2, 15));
                                        result[0] = GetPressureNewUnit(P / 10.0, digits, null, 0);
                                        break;

                                    default:
                                        throw new Exception("ProductCode not supported");
                                }
                                #endregion
                            }
                            else
                            {
                                throw new Exception("No calibration!");
                            }
                        }
                        else
                        {
                            throw new Exception("No calibration!");
                        }

                        #endregion

                        break;
                    }

                // The PKS branch still requires HF code bytes even though the calculation below
                // does not read them.
                case 1:
                case 2:
                    if (m_lastFoundControl.TELID_HF_BytesCodes == null) throw new Exception("Code Bytes not load!");
                    #region -------------- PKS:TELID202/203 -------------------

                    if (_calib != null)
                    {
                        if (_calib is T243CalibrationValues)
                        {
                            T243CalibrationValues calib = _calib as T243CalibrationValues;

                            //Obtain modified Raw Data
                            double RawPress = _data[2] * 256 + _data[3];
                            // Raw pressure counts map linearly onto Pmin to Pmax over 32768 counts
                            // starting at 16384. A raw value of 16384 gives Pmin, and 49152 gives
                            // Pmax. Amp and Offset then apply a linear correction. This pressure
                            // is rounded with the third argument 3 and is not passed through
                            // GetPressureNewUnit.
                            result[0] = ((RawPress - 16384) * (calib.Pmax - calib.Pmin) / (32768) + calib.Pmin);
                            result[0] = calib.Amp * result[0] + calib.Offset;
                            result[0] = RoundValue(result[0], digits, null, 0, 3);

                            // The temperature is a 12-bit value in the top of bytes 4 and 5. A raw
                            // value of 0x0640 = 1600 gives 100 after the shift, so the result is
                            // (100 - 24) * 0.05 = 3.8 above Tmin.
                            double RawTemp = ((_data[4] * 256 + _data[5]) >> 4);
                            result[1] = (((RawTemp - 24) * 0.05) + calib.Tmin);
                            result[1] = GetTemperatureNewUnit(result[1]);
                            result[1] = RoundValue(result[1], digits, null, 1, 1);
                        }
                        else
                        {
                            throw new Exception("No calibration!");
                        }
                    }
                    else
                    {
                        throw new Exception("No calibration!");
                    }

                    #endregion
                    break;

                // The 0x80 sensor is keyed on UHF product info rather than HF code bytes, and its
                // formula is chosen by the ProductVersion character. A calibration of another
                // type, or a version other than '0', '1' or '2', raises no error and leaves result
                // as [0, 0].
                case 0x80:
                    if (m_lastFoundControl.TELID_UHF_ProductInfo == null) throw new Exception("Code Bytes not load!");
                    if (_calib != null)
                    {
                        if (_calib is MSxxxx_CalibrationValues)
                        {
                            MSxxxx_CalibrationValues cal = _calib as MSxxxx_CalibrationValues;

                            // Raw values are built as unsigned 24-bit big-endian numbers; dt and
                            // the base temperature follow the same formula as sensor 0.
                            uint adc_P = (uint)(_data[2] * 65536) + (uint)(_data[3] * 256) + (uint)_data[4];
                            uint adc_T = (uint)(_data[5] * 65536) + (uint)(_data[6] * 256) + (uint)_data[7];

                            int dt = (int)(adc_T - cal.C5 * Math.Pow(2, 8));
                            int temperature = (int)(2000 + dt * ((double)cal.C6 / Math.Pow(2, 23)));

                            switch (m_lastFoundControl.TELID_UHF_ProductInfo.ProductVersion)
                            {
                                case '0':
                                    {
                                        // Version '0' uses 2^16 and 2^15 scaling with corrections
                                        // both below and above 20 degrees. Its final pressure
                                        // divisor is 2^13, and the count is divided by 10.
                                        long OFF = (long)(cal.C2 * Math.Pow(2, 16)) + (((long)cal.C4 * dt) / (long)Math.Pow(2, 7));
                                        long SENS = (long)(cal.C1 * Math.Pow(2, 15)) + (((long)cal.C3 * dt) / (long)Math.Pow(2, 8));

                                        #region -------------- Temp --------------

                                        int T2 = 0;
                                        long OFF2 = 0;
                                        long SENS2 = 0;

                                        if (temperature / 100 < 20)
                                        {
                                            T2 = 3 * (int)(Math.Pow(dt, 2) / Math.Pow(2, 33));
                                            OFF2 = (long)(3 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 1)));
                                            SENS2 = (long)(5 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                            if (temperature / 100 < -15)
                                            {
                                                OFF2 += (long)(7 * Math.Pow(temperature + 1500, 2));
                                                SENS2 += (long)(4 * Math.Pow(temperature + 1500, 2));
                                            }
                                        }
                                        else
                                        {
                                            T2 = 2 * (int)(Math.Pow(dt, 2) / Math.Pow(2, 37));
                                            OFF2 = (long)(1 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 4)));
                                        }

                                        temperature = temperature - T2;
                                        OFF = OFF - OFF2;
                                        SENS = SENS - SENS2;
                                        result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                        result[1] = RoundValue(result[1], digits, null, 1, 1);

                                        #endregion
                                        // The uint times long product is computed as long before
                                        // the division by a double.
                                        var P = (int)((((adc_P * SENS) / Math.Pow(2, 21)) - OFF) / Math.Pow(2, 13));

                                        result[0] = GetPressureNewUnit(P / 10.0, digits, null, 0);
                                        break;
                                    }
                                case '1':
                                case '2':
                                    {
                                        // Versions '1' and '2' use 2^17 and 2^16 scaling and
                                        // correct only below 20 degrees, with no extra low-range
                                        // term. Their final divisor is 2^15, and the count is
                                        // divided by 100.
                                        long OFF = (long)(cal.C2 * Math.Pow(2, 17)) + (((long)cal.C4 * dt) / (long)Math.Pow(2, 6));
                                        long SENS = (long)(cal.C1 * Math.Pow(2, 16)) + (((long)cal.C3 * dt) / (long)Math.Pow(2, 7));

                                        #region -------------- Temp --------------

                                        int T2 = 0;
                                        long OFF2 = 0;
                                        long SENS2 = 0;

                                        if (temperature / 100 < 20)
                                        {
                                            T2 = 11 * (int)(Math.Pow(dt, 2) / Math.Pow(2, 35));
                                            OFF2 = (long)(31 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 3)));
                                            SENS2 = (long)(63 * (Math.Pow(temperature - 2000, 2) / Math.Pow(2, 5)));
                                        }

                                        temperature = temperature - T2;
                                        OFF = OFF - OFF2;
                                        SENS = SENS - SENS2;
                                        result[1] = GetTemperatureNewUnit(temperature / 100.0);
                                        result[1] = RoundValue(result[1], digits, null, 1, 1);

                                        #endregion
                                        var P = (int)((((adc_P * SENS) / Math.Pow(2, 21)) - OFF) / Math.Pow(2, 15));

                                        result[0] = GetPressureNewUnit(P / 100.0, digits, null, 0);
                                        break;
                                    }
                            }
                        }
                    }
                    else
                    {
                        throw new Exception("No calibration!");
                    }
                    break;

                default:
                    throw new Exception("Not supported");
            }
            // Logs whatever the selected branch left in result, including the zero defaults when
            // no 0x80 version matched.
            TracerLogResults(result);

            return result;
        }
    } // class TELIDUserControl
} // namespace TELIDSensorDemoControl
