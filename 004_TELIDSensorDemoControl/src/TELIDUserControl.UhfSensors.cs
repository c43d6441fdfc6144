/*
 * Decodes one UHF tag sensor response into display values. The operation name is split at its
 * first underscore into a sensor-type prefix and a hex UID, and the UID's product fields pick the
 * display control. A switch on the prefix checks the response length, and in many cases drops
 * zero, all-0xFF or marker-mismatched payloads. It then converts the raw bytes, in several cases
 * with calibration held on the control, applies unit conversion and rounding from m_Settings, and
 * passes the values to the control, the trace log and the LED animation. One prefix only stores
 * bytes on the control that the pressure cases read later, so that response must be handled first
 * for the same control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace TELIDSensorDemoControl
{
    /// <summary>
    /// This control is used to display SENS sensors.
    /// </summary>
    public partial class TELIDUserControl
    {
        /// <summary>
        /// Takes an operation name made of a prefix, an underscore and the UID as hex text, plus
        /// the raw response bytes. It returns nothing; results go to the matching control. In most
        /// cases a response shorter than the case needs raises an exception out of this method.
        /// Zero, all-0xFF or marker-mismatched payloads are dropped silently by return or break.
        /// </summary>
        private void FoundUHFValue(string _operationName, byte[] _response)
        {
            // Every response is traced in hex before any parsing, so rejected or unknown
            // operations still leave a record.
            microsensys.DevTools.Tracer.WriteLine(string.Format("FoundUHFValue. OpName: {0}, {1}"
                , _operationName
                , microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " ")));

            // Each case assigns calcValue before reading it; nothing carries over between calls.
            double calcValue;

            // The prefix keeps the underscore, which is why every case label ends in one. Example:
            // "X sensor_0A0B" gives prefix "X sensor_" and UID text "0A0B". If the name has no
            // underscore, IndexOf returns -1, the prefix becomes empty and no case matches.
            string operationPrefix = _operationName.Substring(0, _operationName.IndexOf("_") + 1);
            // Everything after the first underscore is the UID, so any later underscore stays part
            // of the UID text.
            string uidHexString = _operationName.Substring(_operationName.IndexOf("_") + 1);

            int HeaderLen = 0;
            // The hex text becomes bytes, and the 6-bit ASCII converter turns those bytes into the
            // UID string, with HeaderLen passed as its second argument.
            string UID_String = microsensys.DevTools.Converter.ASCII_6bit.ToASCIIString(microsensys.DevTools.Converter.HEXString.ToByteArray(uidHexString), HeaderLen);
            // uid 
            microsensys.DevTools.DataStructures.UHF.UHF_TagUID_MSS Tag_UID = new microsensys.DevTools.DataStructures.UHF.UHF_TagUID_MSS(UID_String);
            if (Tag_UID == null)
            {
                return;
            }
            // The result can be null when no control matches. Most cases still validate the
            // length, and may throw, before they test for null; without a control nothing is
            // displayed.
            CustomControls.SensorControls.Control4Var control = findCustomControl_UHF(Tag_UID.ProductGroup,
                      Tag_UID.ProductCode, Tag_UID.ProductVersion, Tag_UID.SerNum);

            // Matching is an exact, case-sensitive string comparison on the prefix; an unknown
            // prefix falls through and the method ends with nothing displayed.
            switch(operationPrefix)
            {
                #region SENS sensor: is sensor touched
                // One status bit of the first byte becomes a 0/1 touch value; there is no settings
                // lookup and no rounding.
                case "TELID403 sensor_":
                    {
                        // A short response throws rather than returns; the exception leaves this
                        // method for the caller to handle.
                        if (_response.Length < 1)
                        {
                            throw new Exception("Wrong length! Should be at least 1");

                        }
                        // Bit 7 decides: a first byte of 0x80 or 0xC3 gives 1, a first byte of
                        // 0x7F gives 0.
                        calcValue = (_response[0] & 0x80) != 0 ? 1 : 0;
                        if (control != null)
                        {
                            // Each update is a one-element array with the beep flag forwarded as
                            // is; the same values go to the trace log before the LED animation
                            // starts.
                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature
                // Two-byte big-endian reading, of which only ten bits are used, scaled linearly.
                case "TELID411 sensor_":
                    {
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");

                        }
                        // The decimal-digit setting is fetched even when control is null; the
                        // null-conditional then passes null product info.
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 0, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            // Big-endian: the first byte is the high byte. Multiplying by 256u
                            // keeps the sum unsigned.
                            uint temperatureValue = _response[0] * 256u + _response[1];
                            // Only use the lower 10 bits
                            temperatureValue &= 0x03FF;
                            // Linear scaling: raw 500 (bytes 0x01, 0xF4) gives 500 × 0.18 = 90,
                            // then 90 − 89.3 = 0.7 before unit conversion. Raw 0 gives the lowest
                            // possible value, −89.3.
                            calcValue = temperatureValue * 0.18;
                            calcValue += -89.3;

                            // Unit conversion comes before rounding, so the digit count applies to
                            // the value in the unit actually shown.
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // SENS411: ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature
                // Nine-bit two's-complement value in quarter steps: bits 0–1 are the fraction,
                // bits 2–7 the integer part and bit 8 the sign.
                case "TELID412 sensor_":
                    {
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 0, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            // Big-endian 16-bit read; the sign bit used below sits at bit 8, not
                            // bit 15.
                            uint temperatureValue = _response[0] * 256u + _response[1];

                            // Low nine bits equal to 0x100 (sign set, all else clear) and a set
                            // bit 15 both end the method with nothing displayed.
                            if ((temperatureValue & 0x1FF) == 0x100)
                                return;
                            // Check bit 15
                            if ((temperatureValue & 0x8000) != 0)
                                return;

                            int sign = 1;

                            // Negative temperature?
                            if ((temperatureValue & 0x0100) > 0)
                            {
                                sign = -1;
                                // For a negative reading the upper bits are filled with ones to
                                // sign-extend the nine-bit value to 32 bits, then
                                // invert-and-add-one gives its magnitude. Example: 0x01FE becomes
                                // 0xFFFFFFFE, inverted 0x00000001, plus one 2.
                                temperatureValue |= 0xFFFFFe00;
                                temperatureValue = ~temperatureValue; 
                                temperatureValue += 1;
                            }                                

                            // Only use first 9 bits
                            temperatureValue &= 0x1FF;
                            // The two low bits count quarters. Continuing the example: magnitude 2
                            // gives fraction 0.5 and integer part 0, so the result is −0.5. A
                            // positive raw 0x0065 (101) gives 0.25 + 25 = 25.25.
                            double fractionalPart = (temperatureValue & 0x03) * 0.25;
                            temperatureValue >>= 2;

                            calcValue = sign * (temperatureValue + fractionalPart);
                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: 412.HT internal T-Sensor
                // The low bit of the second byte selects a 13-bit or a 12-bit left-aligned
                // two's-complement reading, both in steps of 0.0625; the sign is read from bit 7
                // of the first byte. Channel index 1 is used for the digit setting.
                case "TELID412.HT sensor_":
                    {
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 1, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            uint temperatureValue = _response[0] * 256u + _response[1];

                            if ((_response[1] & 0x01) != 0)
                            {
                                // 13-bit form: the shift by three drops the low flag bits.
                                // Example: bytes 0x19, 0x01 give 0x1901 = 6401, shifted to 800,
                                // times 0.0625 = 50.0.
                                temperatureValue >>= 3;
                                // Negative
                                if ((_response[0] & 0x80) != 0)
                                {
                                    temperatureValue &= 0x0FFF;
                                    // Keeping 12 bits and subtracting 4096 sign-extends the 13-bit
                                    // value; the int cast keeps the subtraction signed.
                                    calcValue = ((int)temperatureValue - 4096) * 0.0625;
                                }
                                else // Positive
                                {
                                    calcValue = temperatureValue * 0.0625;
                                }

                            }
                            else
                            {
                                // 12-bit form. Example: bytes 0x19, 0x00 give 0x1900 >> 4 = 400,
                                // so 25.0; bytes 0xFF, 0x00 give 0xFF0, masked to 0x7F0 = 2032,
                                // minus 2048 = −16, so −1.0.
                                temperatureValue >>= 4;
                                // Negative
                                if ((_response[0] & 0x80) != 0)
                                {
                                    temperatureValue &= 0x07FF;
                                    calcValue = ((int)temperatureValue - 2048) * 0.0625;
                                }
                                else // Positive
                                {
                                    calcValue = temperatureValue * 0.0625;
                                }
                            }
                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature: 0x0001 + CommandCode + 2 Temperature Bytes 
                // Six-byte response whose first two bytes must be 0x01 and 0xFB; bytes 2–3 hold a
                // signed reading left-aligned by two bits, in steps of 0.03125. Channel index 2 is
                // used for the digit setting.
                case "TELID412.HT 02 sensor_":
                    {
                        if (_response.Length < 6)
                        {
                            throw new Exception("Wrong length! Should be at least 6");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // A marker mismatch leaves the switch with break, which here has the same
                        // effect as return: nothing is displayed.
                        if (_response[0] != 0x01 || _response[1] != 0xFB)
                            break;

                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            Int16 temperatureValue = 0;
                            // Casting to Int16 makes the two bytes a signed value; in the default
                            // unchecked context, 0x8000 and above become negative.
                            temperatureValue = (Int16)(_response[2] * 256 + _response[3]);

                            // Zero is treated as no reading and skipped.
                            if (temperatureValue == 0)
                                break;

                            // Shifting a signed value is arithmetic, so the sign survives.
                            // Example: 0x0C80 = 3200 → 800 → 25.0; 0xFF80 = −128 → −32 → −1.0.
                            temperatureValue >>= 2;

                            calcValue = temperatureValue * 0.03125;

                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Remote Control
                // Four-byte response mapped to a 0–255 value: byte 2, unless flag bit 3 of byte 3
                // is set, which forces 255. A wrong length never throws here.
                case "TELID432.strip sensor_":
                    {
                        // A length other than four is traced. Shorter responses are dropped, and
                        // longer ones are still decoded from bytes 2 and 3.
                        if (_response.Length != 4)
                        {
                            microsensys.DevTools.Tracer.WriteLine("Wrong Bytes Length! Should be 4 Bytes.");
                            if (_response.Length < 4)
                                break;
                        }
                        // Example: byte 3 = 0x00 with byte 2 = 0x40 gives 64; byte 3 = 0x08 gives
                        // 255 whatever byte 2 holds.
                        if ((_response[3] & 0x08) == 0)
                        {
                            calcValue = _response[2];
                        }
                        else
                        {
                            calcValue = 255;
                        }

                        if (control != null)
                        {
                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }

                        break;
                    }
                #endregion

                // This prefix is recognised, but its responses are not decoded; only the trace at
                // the top of the method records them.
                case "TELID443 sensor_":
                    break;

                #region SENS sensor: is sensor touched
                // Decoded exactly like the first touch case: bit 7 of byte 0 gives 1, otherwise 0.
                case "TELID473.R1 sensor_":
                    {
                        if (_response.Length < 1)
                        {
                            throw new Exception("Wrong length! Should be at least 1");

                        }
                        calcValue = (_response[0] & 0x80) != 0 ? 1 : 0;
                        if (control != null)
                        {
                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature Rfmicron
                // Temperature from a raw code mapped through two calibration points held on the
                // control. Without calibration nothing is displayed, but the length check still
                // applies.
                case "TELID412.Rfmicron sensor_":
                    {
                        if (_response.Length < 2)
                        {
                            throw new Exception("Wrong length! Should be at least 2");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 0, control?.TELID_UHF_ProductInfo);
                        // Both the control and its Calibration object must exist before the
                        // reading is interpreted.
                        if (control != null && control.Calibration != null)
                        {
                            int adc;
                            // A response longer than three bytes carries a data-quality byte first
                            // and the code in bytes 2–3. A response of exactly two or three bytes
                            // takes the short path, with the code in bytes 0–1.
                            if (_response.Length > 3)
                            {
                                // The data-quality byte reaches the control only when the platform
                                // check is true; otherwise it is ignored.
                                if (microsensys.DevTools.Platform.IsMSSComputer)
                                {
                                    control.Set_RFmicron_DataQuality(_response[0]);
                                }
                                adc = _response[2] * 256 + _response[3];
                            }
                            else
                            {
                                adc = _response[0] * 256 + _response[1];
                            }

                            // A zero code is skipped before it reaches the interpolation.
                            if (adc == 0)
                                break;
                            // Two-point linear interpolation: (TEMP2 − TEMP1) / (CODE2 − CODE1) ×
                            // (adc − CODE1) + TEMP1. Because calcValue is a double, the slope
                            // stays fractional.
                            var ActiveCalibration = control.Calibration as CustomControls.SensorControls.T412RfMicronCalibrationValues;
                            calcValue = ActiveCalibration.TEMP2 - ActiveCalibration.TEMP1;

                            calcValue /= (ActiveCalibration.CODE2 - ActiveCalibration.CODE1);

                            calcValue *= adc - ActiveCalibration.CODE1;

                            calcValue += ActiveCalibration.TEMP1;

                            // The interpolated value is offset by 800 and divided by 10. Example:
                            // CODE1 1000, TEMP1 1000, CODE2 2000, TEMP2 1300 and adc 1500 give a
                            // slope of 0.3, then × 500 = 150, + 1000 = 1150, − 800 = 350, / 10 =
                            // 35.0.
                            calcValue -= 800;
                            calcValue /= 10.0;


                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);
                            
                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: ADC 12Bit sensor Battery voltage
                // Battery value from a 12-bit ADC field in bytes 0–1, left-aligned by two bits and
                // scaled so that full scale approaches 1.8.
                case "TELID451 sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Battery, 0, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            Int16 RawValue = 0;

                            // Read as signed, shifted right by two, then masked to 12 bits, which
                            // also clears any sign extension from a set top bit. Zero is skipped.
                            RawValue = (Int16)(_response[0] * 256 + _response[1]);
                            if (RawValue == 0)
                                break;
                            // Right Shift value by 2 to get rid of the first 2 bits
                            RawValue >>= 2;
                            RawValue &= 0xFFF;

                            calcValue = RawValue;

                            // Dividing by 2^12 = 4096 and multiplying by 1.8: raw 0x2000 = 8192 →
                            // 2048 → 0.5 → 0.9.
                            calcValue /= Math.Pow(2, 12);
                            calcValue = calcValue * 1.8;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 2);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature: Command code + 2Bytes
                // Four-byte response; bytes 2–3 hold a signed reading left-aligned by three bits,
                // in steps of 0.0625.
                case "TELID412+Fuji sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // Both data bytes zero means no reading; the method returns before any
                        // settings lookup.
                        if (_response[2] == 0 && _response[3] == 0)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            Int16 RawTemp = 0;

                            RawTemp = (Int16)(_response[2] * 256 + _response[3]);
                            if (RawTemp == 0)
                                break;


                            // The arithmetic shift keeps the sign. Example: 0x0C80 = 3200 → 400 →
                            // 25.0; 0xFF80 = −128 → −16 → −1.0.
                            RawTemp >>= 3;

                            calcValue = RawTemp * 0.0625;

                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature: Command + sign + 15Bit
                // Two prefixes share one decoder: a signed reading in bytes 2–3, left-aligned by
                // three bits in steps of 0.0625, with 0x0000 and 0xFFFF both treated as no
                // reading.
                case "TELID412+Rocky100+TMP121 sensor_":
                case "TELID412.R sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[2] == 0 && _response[3] == 0)
                        {
                            return;
                        }
                        if (_response[2] == 0xFF && _response[3] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Temperature, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            // The raw bytes are also shown as hex text on the control; any
                            // exception from that display call is swallowed, so it cannot stop the
                            // value update.
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[2], _response[3]));
                            }
                            catch
                            {

                            }
                            Int16 RawTemp = 0;

                            RawTemp = (Int16)(_response[2] * 256 + _response[3]);
                            if (RawTemp == 0)
                                break;

                            // Same conversion as the previous case: 0x0C80 gives 25.0 and 0xFF80
                            // gives −1.0 before unit conversion.
                            RawTemp >>= 3;

                            calcValue = RawTemp * 0.0625;

                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: ADC
                // Two prefixes share one decoder: a signed 16-bit ADC reading in bytes 2–3 divided
                // by 2048, rounded with the battery digit setting.
                case "TELID412+Rocky100+ADS1118 sensor_":
                case "TELID452.R sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[2] == 0 && _response[3] == 0)
                        {
                            return;
                        }
                        if (_response[2] == 0xFF && _response[3] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Battery, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[2], _response[3]));
                            }
                            catch
                            {

                            }
                            Int16 RawValue = 0;

                            RawValue = (Int16)(_response[2] * 256 + _response[3]);
                            // Dividing the Int16 by 2048.0 makes the division floating point.
                            // Example: 0x1000 = 4096 → 2.0; 0xF000 = −4096 → −2.0.
                            calcValue = RawValue / 2048.0;

                            calcValue = RoundValue(calcValue, null, ndig, 0, 4);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: ADC (first value)
                // First of two channels from a 12-byte response: a signed 16-bit ADC reading in
                // bytes 10–11 divided by 2048.
                case "TELID452.R.T-ADC sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Battery, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            // The sign is applied by hand: keep 15 bits, then subtract 32768 when
                            // bit 7 of byte 10 is set. Example: 0x8800 → 0x0800 = 2048 − 32768 =
                            // −30720 → −15.0; 0x1000 → 4096 → 2.0.
                            int RawValue = _response[10] * 256 + _response[11];
                            if (RawValue == 0)
                                break;

                            RawValue &= 0x7FFF;
                            if ((_response[10] & 0x80) != 0)
                                RawValue -= 32768;

                            calcValue = RawValue / 2048.0;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            // The value fills slot 0 and slot 1 gets NaN, since this response
                            // carries only the first channel.
                            control.AddNewValues(new double[] { calcValue, double.NaN }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Temperature (second value)
                // Second channel from the same 12-byte layout: bytes 8–9 must be 0x01, 0xFB, and
                // bytes 10–11 hold a 14-bit signed temperature left-aligned by two bits, in steps
                // of 0.03125.
                case "TELID452.R.T-Temp sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // A marker mismatch returns before the sentinel checks, so only responses
                        // with the expected bytes 8–9 are decoded.
                        if (_response[8] != 0x01 || _response[9] != 0xFB)
                        {
                            return;
                        }
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Battery, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            Int16 RawTemp = 0;

                            RawTemp = (Int16)(_response[10] * 256 + _response[11]);
                            if (RawTemp == 0)
                                break;

                            // After the arithmetic shift, masking to 13 bits and subtracting 8192
                            // when byte 10's top bit is set rebuilds the signed value. Example:
                            // 0xFF80 = −128 → −32 → masked 8160 → −32 → −1.0; 0x0C80 → 800 → 25.0.
                            RawTemp >>= 2;
                            RawTemp &= 0x1FFF;
                            if ((_response[10] & 0x80) != 0)
                                RawTemp -= 8192;

                            calcValue = RawTemp * 0.03125;

                            // convert the temperature in selected unit(C/K/F)
                            calcValue = GetTemperatureNewUnit(calcValue);

                            // ndig = 1
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            // Slot 1 receives the value and slot 0 gets NaN, mirroring the ADC
                            // channel case.
                            control.AddNewValues(new double[] { double.NaN, calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: BME280 raw value
                // Shows a 24-bit raw value from bytes 6–8 without conversion, only rounded;
                // all-zero and all-0xFF values are dropped.
                case "TELID412+Rocky100+BME280 sensor_":
                    {
                        if (_response.Length < 10)
                        {
                            throw new Exception("Wrong length! Should be at least 10");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[6] == 0 && _response[7] == 0 && _response[8] == 0)
                        {
                            return;
                        }
                        if (_response[6] == 0xFF && _response[7] == 0xFF && _response[8] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Environment, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}{2:X2}", _response[6], _response[7], _response[8]));
                            }
                            catch
                            {

                            }
                            // Big-endian 24-bit: bytes 0x01, 0x00, 0x00 give 65536.
                            int RawValue = _response[6] * 65536 + _response[7] * 256 + _response[8];
                            if (RawValue == 0)
                                break;

                            calcValue = RawValue;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Acceleration (3 axes)
                // Two prefixes share a three-axis decoder: bytes 4–6 are signed 8-bit axis values,
                // and byte 7 must equal 0x40.
                case "TELID412+Rocky100+ADXL362 sensor_":
                case "TELID482.R sensor_":
                    {
                        // Unlike the other cases, this try turns the short-length exception and
                        // any conversion error into trace output, so nothing is thrown out of the
                        // method from here.
                        try
                        {
                            if (_response.Length < 8)
                            {
                                throw new Exception("Wrong length! Should be at least 8");

                            }
                            microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                            if (_response[4] == 0 && _response[5] == 0 && _response[6] == 0)
                                break;
                            if (_response[4] == 0xFF && _response[5] == 0xFF && _response[6] == 0xFF)
                                break;
                            // All-zero bytes, all-0xFF bytes or a byte 7 other than 0x40 leave the
                            // switch without a display update.
                            if (_response[7] != 0x40)
                                break;

                            // One digit setting, from the temperature mode with channel index 2,
                            // serves all three axes.
                            var ndig = m_Settings.GetDecimalDigits_UHF(
                                 (int)ModeDescriptions.Index.Temperature, 2, control?.TELID_UHF_ProductInfo);
                            if (control != null)
                            {
                                try
                                {
                                    control.SetNewTextRocky(string.Format("{0:X2}{1:X2}{2:X2}", _response[4], _response[5], _response[6]));
                                }
                                catch
                                {

                                }
                                // Each axis is converted into its own array slot, so a single call
                                // shows all three.
                                double[] measurements = new double[3];
                                for (int axis = 0; axis < measurements.Length; axis++)
                                {
                                    byte rawAxis = _response[axis + 4];
                                    if ((rawAxis & 0x80) != 0)
                                    {
                                        // A byte with bit 7 set is negative: (b & 0x7F) − 128 is
                                        // its signed value. Each step is 16, then divided by 1000.
                                        // Example: 0xF0 → 112 − 128 = −16 → −256 → −0.256; 0x10 →
                                        // 256 → 0.256.
                                        measurements[axis] = ((rawAxis & 0x7F) - 128) * 16;
                                    }
                                    else
                                    {
                                        measurements[axis] = rawAxis * 16;
                                    }
                                    measurements[axis] = measurements[axis] / 1000.0;
                                    measurements[axis] = RoundValue(measurements[axis], null, ndig, axis, 1);
                                }

                                control.AddNewValues(measurements, m_beepEnabled);
                                TracerLogResults(measurements);
                                StartValueLEDStoryboard();
                            }
                        }
                        catch (Exception ex)
                        {
                            // Message and stack trace are both written, so a failure caught here
                            // can still be diagnosed.
                            microsensys.DevTools.Tracer.WriteLine(ex.Message);
                            microsensys.DevTools.Tracer.WriteLine(ex.StackTrace);
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: BME280 Temperature / Humidity / Pressure
                // Three prefixes share one decoder that computes temperature, pressure and
                // humidity from raw fields with the control's calibration coefficients. The tag's
                // product code then picks which values are shown and in what order.
                case "TELID492.R sensor_":
                case "TELID432.R sensor_":
                case "TELID442.R sensor_":
                    {
                        // At least 11 bytes are needed because humidity is read from bytes 9 and
                        // 10.
                        if (_response.Length < 11)
                        {
                            throw new Exception("Wrong length! Should be at least 10");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // Bytes 3–4, the top of the pressure field, equal to zero or 0xFFFF mean
                        // no reading.
                        if (_response[3] == 0 && _response[4] == 0)
                        {
                            return;
                        }
                        if (_response[3] == 0xFF && _response[4] == 0xFF)
                        {
                            return;
                        }
                        // For product codes other than 'C', a pressure field starting 0x80, 0x00
                        // is also rejected; code 'C' does not display pressure.
                        if (Tag_UID.ProductCode != 'C' && _response[3] == 0x80 && _response[4] == 0)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Environment, 2, control?.TELID_UHF_ProductInfo);
                        var ActiveCalibration = control?.Calibration as CustomControls.SensorControls.BME280CalibrationValues;
                        // Decoding needs the control's calibration to be this type and report
                        // IsValid; otherwise nothing is displayed.
                        if (control != null && control.Calibration is CustomControls.SensorControls.BME280CalibrationValues && ActiveCalibration != null && ActiveCalibration.IsValid)
                        {
                            // Temperature
                            int rawTemperature = _response[6] * 65536 + _response[7] * 256 + (_response[8] & 0xF0);
                            // Temperature is a 20-bit value built from bytes 6 and 7 and the upper
                            // nibble of byte 8, then shifted right by four. Example: 0x80, 0x00,
                            // 0x00 → 0x800000 >> 4 = 524288.
                            rawTemperature >>= 4;
                            double adcT = rawTemperature;
                            // var1 and var2 combine the raw value with dig_T1–dig_T3 in floating
                            // point; both variables are reused below for pressure.
                            double var1 = (adcT / 16384.0 - ActiveCalibration.dig_T1 / 1024.0) * ActiveCalibration.dig_T2;
                            double var2 = (adcT / 131072.0 - ActiveCalibration.dig_T1 / 8192.0) * (adcT / 131072.0 - ActiveCalibration.dig_T1 / 8192.0) * ActiveCalibration.dig_T3;
                            // tFine is truncated to int and reused by the pressure and humidity
                            // formulas, so temperature must be computed first.
                            int tFine = (int)(var1 + var2);
                            // Temperature is tFine / 5120 before unit conversion; for example,
                            // tFine 128000 gives 25.0.
                            double temperature = tFine / 5120.0;

                            // Pressure
                            int rawPressure = _response[3] * 65536 + _response[4] * 256 + (_response[5] & 0xF0);
                            // Pressure uses the same 20-bit layout, from bytes 3 and 4 and the
                            // upper nibble of byte 5.
                            rawPressure >>= 4;
                            double adcP = rawPressure;
                            var1 = tFine / 2.0 - 64000.0;
                            var2 = var1 * var1 * ActiveCalibration.dig_P6 / 32768.0;
                            var2 += var1 * ActiveCalibration.dig_P5 * 2.0;
                            var2 = var2 / 4.0 + ActiveCalibration.dig_P4 * 65536.0;
                            var1 = (ActiveCalibration.dig_P3 * var1 * var1 / 524288.0 + ActiveCalibration.dig_P2 * var1) / 524288.0;
                            var1 = (1.0 + var1 / 32768.0) * ActiveCalibration.dig_P1;
                            // A zero divisor ends the method with nothing displayed instead of
                            // dividing by zero below.
                            if (var1 == 0.0)
                                return;

                            // Pressure starts from 2^20 − raw, is scaled by the offset terms, then
                            // corrected with dig_P7–dig_P9; it is divided by 100 before unit
                            // conversion.
                            double pressure = 1048576.0 - adcP;
                            pressure = (pressure - var2 / 4096.0) * 6250.0 / var1;
                            var1 = ActiveCalibration.dig_P9 * pressure * pressure / 2147483648.0;
                            var2 = pressure * ActiveCalibration.dig_P8 / 32768.0;
                            pressure += (var1 + var2 + ActiveCalibration.dig_P7) / 16.0;

                            // Humidity
                            double adcH = _response[9] * 256 + _response[10];
                            // Humidity is a 16-bit value from bytes 9–10, corrected relative to
                            // tFine − 76800 with dig_H1–dig_H6.
                            double humidity = tFine - 76800.0;
                            humidity = (adcH - (ActiveCalibration.dig_H4 * 64.0 + ActiveCalibration.dig_H5 / 16384.0 * humidity))
                                * (ActiveCalibration.dig_H2 / 65536.0 * (1.0 + ActiveCalibration.dig_H6 / 67108864.0 * humidity * (1.0 + ActiveCalibration.dig_H3 / 67108864.0 * humidity)));
                            humidity *= 1.0 - ActiveCalibration.dig_H1 * humidity / 524288.0;
                            // The result is clamped to the range 0–100.
                            if (humidity > 100.0)
                                humidity = 100.0;
                            if (humidity < 0.0)
                                humidity = 0.0;

                            // convert the temperature in selected unit(C/K/F)
                            temperature = GetTemperatureNewUnit(temperature);

                            // The product code picks the layout: 'L' shows temperature, humidity
                            // and pressure; 'C' shows temperature and humidity; 'D' shows
                            // pressure, then temperature. Any other code computes all three values
                            // but adds none.
                            if (Tag_UID.ProductCode == 'L')
                            {
                                double[] measurements = new double[3];
                                measurements[0] = RoundValue(temperature, null, ndig, 0, 1);
                                measurements[1] = RoundValue(humidity, null, ndig, 1, 0);
                                // GetPressureNewUnit receives the digit settings itself, so
                                // pressure has no separate RoundValue call.
                                measurements[2] = GetPressureNewUnit(pressure / 100.0, null, ndig, 2);
                                control.AddNewValues(measurements, m_beepEnabled);
                                TracerLogResults(measurements);
                            }
                            if (Tag_UID.ProductCode == 'C')
                            {
                                double[] measurements = new double[2];
                                measurements[0] = RoundValue(temperature, null, ndig, 0, 1);
                                measurements[1] = RoundValue(humidity, null, ndig, 1, 0);
                                control.AddNewValues(measurements, m_beepEnabled);
                                TracerLogResults(measurements);
                            }
                            if (Tag_UID.ProductCode == 'D')
                            {
                                double[] measurements = new double[2];
                                measurements[0] = GetPressureNewUnit(pressure / 100.0, null, ndig, 1);
                                measurements[1] = RoundValue(temperature, null, ndig, 0, 1);
                                control.AddNewValues(measurements, m_beepEnabled);
                                TracerLogResults(measurements);
                            }
                            // The LED animation starts for every calibrated response that passes
                            // the checks, even when the product code added no values.
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Light
                // Light value from bytes 10–11 of a 12-byte response, read unsigned.
                case "TELID422.R.l sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Light, 1, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[10], _response[11]));
                            }
                            catch
                            {

                            }
                            // The & binds after the +, so the mask applies to the whole 16-bit sum
                            // and the value stays within 0–65535.
                            int u16FIn = _response[10] * 256 + _response[11] & 0xFFFF;
                            // Each count is scaled by 2.048 / 65536, then by 10^6 / 10. Example:
                            // raw 256 → 0.008 → 800.
                            calcValue = u16FIn * (2.048 / Math.Pow(2, 16));
                            calcValue = (calcValue * Math.Pow(10, 6) / 10.0);

                            calcValue = RoundValue(calcValue, null, ndig, 0, 0);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: UV Sensor
                // UV value from bytes 10–11, read as signed 16-bit; the result of the linear
                // conversion is clamped at zero.
                case "TELID422.R.uv sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Light, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[10], _response[11]));
                            }
                            catch
                            {

                            }
                            Int16 RawValue = 0;
                            RawValue = (Int16)(_response[10] * 256 + _response[11]);

                            // Counts × 2.048 / 65536 × 1000 − 261, then / 51. Example: 0x4000 =
                            // 16384 → 0.512 → 512 − 261 = 251 → about 4.92. Raw 0x2000 gives 256 −
                            // 261, below zero, so it is clamped to 0.
                            calcValue = RawValue * (2.048 / Math.Pow(2, 16));

                            calcValue = (calcValue * Math.Pow(10, 3) - 261.0);
                            calcValue /= 51.0;

                            if (calcValue < 0.0)
                                calcValue = 0.0;

                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region SENS sensor: Luminosity Sensor
                // Same light scaling as the single-channel light case, but the raw value is read
                // as a signed Int16 and the result fills slot 0 of two.
                case "TELID422.R.l.uv LUX sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Light, 1, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[10], _response[11]));
                            }
                            catch
                            {

                            }
                            Int16 RawValue = 0;
                            RawValue = (Int16)(_response[10] * 256 + _response[11]);
                            double value = RawValue;
                            value *= 2.048 / Math.Pow(2, 16);

                            // The factor 10^6 / 10 = 100000 is applied to the scaled reading; raw
                            // 256 gives 0.008 × 100000 = 800.
                            calcValue = Math.Pow(10, 6) / 10.0;

                            calcValue *= value;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 0);

                            control.AddNewValues(new double[] { calcValue, double.NaN }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }

                        break;
                    }
                #endregion

                #region SENS sensor: UV-Sensor measuring
                // UV channel paired with the previous case: same formula and zero clamp as the
                // single-channel UV case, but the value goes to slot 1, with NaN in slot 0.
                case "TELID422.R.l.uv UVI sensor_":
                    {
                        if (_response.Length < 12)
                        {
                            throw new Exception("Wrong length! Should be at least 12");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (_response[10] == 0 && _response[11] == 0)
                        {
                            return;
                        }
                        if (_response[10] == 0xFF && _response[11] == 0xFF)
                        {
                            return;
                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Light, 2, control?.TELID_UHF_ProductInfo);
                        if (control != null)
                        {
                            try
                            {
                                control.SetNewTextRocky(string.Format("{0:X2}{1:X2}", _response[10], _response[11]));
                            }
                            catch
                            {

                            }
                            Int16 RawValue = 0;
                            RawValue = (Int16)(_response[10] * 256 + _response[11]);
                            calcValue = RawValue * (2.048 / Math.Pow(2, 16));
                            calcValue = (calcValue * Math.Pow(10, 3) - 261.0);
                            calcValue /= 51.0;
                            if (calcValue < 0)
                                calcValue = 0;

                            calcValue = RoundValue(calcValue, null, ndig, 0, 1);

                            control.AddNewValues(new double[] { double.NaN, calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region MSxxxx: (41, 03D): Save Temperature Information - Ignoring Command Echo
                // Stores the first three response bytes on the control for the pressure cases that
                // follow; nothing is displayed.
                case "TELID441 sensorT_":
                    {
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));

                        if (control != null)
                        {
                            // A fresh array replaces any earlier one, so each pressure reading
                            // uses the most recently stored bytes. Without a control the bytes are
                            // not stored at all.
                            control.T441_TBytes = new byte[3];
                            Array.Copy(_response, control.T441_TBytes, 3);
                        }
                        break;
                    }
                #endregion

                #region MSxxxx: (41): BAP-02
                // Pressure and temperature from two raw 24-bit values and six calibration words
                // C1–C6, with a second-order correction below 20 degrees. This case needs the
                // bytes stored by the previous case.
                case "TELID441 sensorP-02BA_":
                    {
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // Throws when the control exists but no bytes have been stored yet. With
                        // no control, execution goes on to the calibration check, which is then
                        // false.
                        if (control != null && control.T441_TBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Pressure, 0, control?.TELID_UHF_ProductInfo);
                        var ActiveCalibration = control?.Calibration as CustomControls.SensorControls.MSxxxx_CalibrationValues;
                        if (control != null && control.Calibration is CustomControls.SensorControls.MSxxxx_CalibrationValues && ActiveCalibration != null && ActiveCalibration.IsValid)
                        {
                            // The stored three bytes are the raw value multiplied into the
                            // pressure formula.
                            uint TxByteTemperatures = control.T441_TBytes[0] * 65536u + control.T441_TBytes[1] * 256u + control.T441_TBytes[2];
                            // The first three bytes of this response are the raw value behind dT
                            // and the temperature.
                            uint TxReceived = _response[0] * 65536u + _response[1] * 256u + _response[2];
                            var tempDeltaT = (int)(TxReceived - ActiveCalibration.C5 * Math.Pow(2, 8));
                            // Temperature in hundredths is 2000 + dT × C6 / 2^23, truncated to
                            // int. Example: C5 30000 and raw 8000000 give dT = 8000000 − 7680000 =
                            // 320000; with C6 30000, 320000 × 30000 / 8388608 ≈ 1144, so 3144,
                            // shown as 31.44.
                            var temperatureInDeciDegr = (int)(2000 + tempDeltaT * (ActiveCalibration.C6 / Math.Pow(2, 23)));

                            // Offset and sensitivity each combine a calibration word with a dT
                            // term; the powers of two differ between the pressure cases.
                            long tempOffset = (long)(ActiveCalibration.C2 * Math.Pow(2, 17) + (ActiveCalibration.C4 * tempDeltaT) / Math.Pow(2, 6));

                            long tempSense = (long)(ActiveCalibration.C1 * Math.Pow(2, 16) + (ActiveCalibration.C3 * tempDeltaT) / Math.Pow(2, 7));

                            // Integer division truncates toward zero: 1999 / 100 = 19 takes the
                            // correction and 2000 does not. The inner test is true only from −1600
                            // down, since −1599 / 100 = −15.
                            if ((temperatureInDeciDegr / 100) < 20)
                            {
                                // Second-order terms: T2 comes from dT², OFF2 and SENS2 from the
                                // squared distance to 2000.
                                int T2 = (int)((Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 31));
                                long OFF2 = (long)((61 * (Math.Pow((temperatureInDeciDegr - 2000), 2))) / Math.Pow(2, 4));
                                long SENS2 = (long)(2 * (Math.Pow((temperatureInDeciDegr - 2000), 2)));

                                if ((temperatureInDeciDegr / 100) < -15)
                                {
                                    OFF2 += (long)(20 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                    SENS2 += (long)(12 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                }

                                // All three corrections are applied together, after both
                                // thresholds have been evaluated.
                                temperatureInDeciDegr -= T2;
                                tempOffset -= OFF2;
                                tempSense -= SENS2;
                            }

                            double[] measurements = new double[2];
                            // Slot 1 receives the temperature in whole units (hundredths / 100),
                            // converted and rounded; slot 0 is pressure.
                            measurements[1] = GetTemperatureNewUnit(temperatureInDeciDegr / 100.0);
                            // ndig = 1;
                            measurements[1] = RoundValue(measurements[1], null, ndig, 1, 1);

                            // Pressure = (stored raw × SENS / 2^21 − OFF) / 2^15, truncated to
                            // int, then divided by 100 before unit conversion.
                            int pressure = (int)(((TxByteTemperatures * tempSense / Math.Pow(2, 21) - tempOffset) / Math.Pow(2, 15)));

                            measurements[0] = GetPressureNewUnit(pressure / 100.0, null, ndig, 0);

                            control.AddNewValues(measurements, m_beepEnabled);
                            TracerLogResults(measurements);
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region MSxxxx: (42): BAP-05BA
                // Same flow as the previous pressure case, with different powers of two and
                // second-order factors; below the −15 threshold only SENS2 grows.
                case "TELID441 sensorP-05BA_":
                    {
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (control != null && control.T441_TBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Pressure, 0, control?.TELID_UHF_ProductInfo);
                        var ActiveCalibration = control?.Calibration as CustomControls.SensorControls.MSxxxx_CalibrationValues;
                        if (control != null && control.Calibration is CustomControls.SensorControls.MSxxxx_CalibrationValues && ActiveCalibration != null && ActiveCalibration.IsValid)
                        {
                            uint TxByteTemperatures = control.T441_TBytes[0] * 65536u + control.T441_TBytes[1] * 256u + control.T441_TBytes[2];
                            uint TxReceived = _response[0] * 65536u + _response[1] * 256u + _response[2];
                            var tempDeltaT = (int)(TxReceived - ActiveCalibration.C5 * Math.Pow(2, 8));
                            var temperatureInDeciDegr = (int)(2000 + tempDeltaT * (ActiveCalibration.C6 / Math.Pow(2, 23)));

                            long tempOffset = (long)(ActiveCalibration.C2 * Math.Pow(2, 18) + (ActiveCalibration.C4 * tempDeltaT) / Math.Pow(2, 5));

                            long tempSense = (long)(ActiveCalibration.C1 * Math.Pow(2, 17) + (ActiveCalibration.C3 * tempDeltaT) / Math.Pow(2, 7));

                            if ((temperatureInDeciDegr / 100) < 20)
                            {
                                int T2 = (int)((Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 33));
                                long OFF2 = (long)(3 * (Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 3));
                                long SENS2 = (long)(7 * ((Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 3)));
                                if ((temperatureInDeciDegr / 100) < -15)
                                {
                                    SENS2 += (long)(3 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                }

                                temperatureInDeciDegr = temperatureInDeciDegr - T2;
                                tempOffset = tempOffset - OFF2;
                                tempSense = tempSense - SENS2;
                            }

                            double[] measurements = new double[2];

                            measurements[1] = GetTemperatureNewUnit(temperatureInDeciDegr / 100.0);
                            // ndig = 1;
                            measurements[1] = RoundValue(measurements[1], null, ndig, 1, 1);

                            // Same final formula and /100 scaling as the previous pressure case.
                            int pressure = (int)((TxByteTemperatures * tempSense / Math.Pow(2, 21) - tempOffset) / Math.Pow(2, 15));
                            measurements[0] = GetPressureNewUnit(pressure / 100.0, null, ndig, 0);

                            control.AddNewValues(measurements, m_beepEnabled);
                            TracerLogResults(measurements);
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region MSxxxx: (42): BAP-14BA
                // Same flow again, with its own powers of two, an extra correction from 20 degrees
                // up, and pressure divided by 10 instead of 100.
                case "TELID441 sensorP-14BA_":
                    {
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (control != null && control.T441_TBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Pressure, 0, control?.TELID_UHF_ProductInfo);
                        var ActiveCalibration = control?.Calibration as CustomControls.SensorControls.MSxxxx_CalibrationValues;
                        if (control != null && control.Calibration is CustomControls.SensorControls.MSxxxx_CalibrationValues && ActiveCalibration != null && ActiveCalibration.IsValid)
                        {
                            uint TxByteTemperatures = control.T441_TBytes[0] * 65536u + control.T441_TBytes[1] * 256u + control.T441_TBytes[2];

                            uint TxReceived = _response[0] * 65536u + _response[1] * 256u + _response[2];
                            var tempDeltaT = (int)(TxReceived - ActiveCalibration.C5 * Math.Pow(2, 8));
                            var temperatureInDeciDegr = (int)(2000 + tempDeltaT * (ActiveCalibration.C6 / Math.Pow(2, 23)));

                            long tempOffset = (long)(ActiveCalibration.C2 * Math.Pow(2, 16) + (ActiveCalibration.C4 * tempDeltaT) / Math.Pow(2, 7));

                            long tempSense = (long)(ActiveCalibration.C1 * Math.Pow(2, 15) + (ActiveCalibration.C3 * tempDeltaT) / Math.Pow(2, 8));

                            if ((temperatureInDeciDegr / 100) < 20)
                            {
                                int T2 = (int)(3 * (Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 33));
                                long OFF2 = (long)(3 * (Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 1));
                                long SENS2 = (long)(5 * ((Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 3)));
                                if ((temperatureInDeciDegr / 100) < -15)
                                {
                                    OFF2 += (long)(7 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                    SENS2 += (long)(4 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                }

                                temperatureInDeciDegr = temperatureInDeciDegr - T2;
                                tempOffset = tempOffset - OFF2;
                                tempSense = tempSense - SENS2;
                            }
                            else
                            {
                                // From 2000 up, T2 and OFF2 are still subtracted, but SENS is left
                                // unchanged.
                                int T2 = (int)(7 * ((Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 37)));
                                long OFF2 = (long)(1 * (Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 4));

                                temperatureInDeciDegr = temperatureInDeciDegr - T2;
                                tempOffset = tempOffset - OFF2;
                            }

                            double[] measurements = new double[2];

                            measurements[1] = GetTemperatureNewUnit(temperatureInDeciDegr / 100.0);
                            // ndig = 1;
                            measurements[1] = RoundValue(measurements[1], null, ndig, 1, 1);
                            int pressure = (int)((TxByteTemperatures * tempSense / Math.Pow(2, 21) - tempOffset) / Math.Pow(2, 15));
                            // Dividing by 10 rather than 100 gives one pressure count a step ten
                            // times larger than in the first two pressure cases.
                            measurements[0] = GetPressureNewUnit(pressure / 10.0, null, ndig, 0);

                            control.AddNewValues(measurements, m_beepEnabled);
                            TracerLogResults(measurements);
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region MSxxxx: (42): BAP-30BA
                // Identical to the previous case except that the final pressure division uses 2^13
                // instead of 2^15, which makes the result four times larger for the same inputs.
                case "TELID441 sensorP-30BA_":
                    {
                        if (_response.Length < 5)
                        {
                            throw new Exception("Wrong length! Should be at least 5");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (control != null && control.T441_TBytes == null)
                        {
                            throw new Exception("Temp bytes not read!");

                        }
                        var ndig = m_Settings.GetDecimalDigits_UHF(
                             (int)ModeDescriptions.Index.Pressure, 0, control?.TELID_UHF_ProductInfo);
                        var ActiveCalibration = control?.Calibration as CustomControls.SensorControls.MSxxxx_CalibrationValues;
                        if (control != null && control.Calibration is CustomControls.SensorControls.MSxxxx_CalibrationValues && ActiveCalibration != null && ActiveCalibration.IsValid)
                        {
                            uint TxByteTemperatures = control.T441_TBytes[0] * 65536u + control.T441_TBytes[1] * 256u + control.T441_TBytes[2];
                            uint TxReceived = _response[0] * 65536u + _response[1] * 256u + _response[2];
                            var tempDeltaT = (int)(TxReceived - ActiveCalibration.C5 * Math.Pow(2, 8));
                            var temperatureInDeciDegr = (int)(2000 + tempDeltaT * (ActiveCalibration.C6 / Math.Pow(2, 23)));

                            long tempOffset = (long)(ActiveCalibration.C2 * Math.Pow(2, 16) + (ActiveCalibration.C4 * tempDeltaT) / Math.Pow(2, 7));

                            long tempSense = (long)(ActiveCalibration.C1 * Math.Pow(2, 15) + (ActiveCalibration.C3 * tempDeltaT) / Math.Pow(2, 8));

                            if ((temperatureInDeciDegr / 100) < 20)
                            {
                                int T2 = (int)(3 * (Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 33));
                                long OFF2 = (long)(3 * (Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 1));
                                long SENS2 = (long)(5 * ((Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 3)));
                                if ((temperatureInDeciDegr / 100) < -15)
                                {
                                    OFF2 += (long)(7 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                    SENS2 += (long)(4 * (Math.Pow((temperatureInDeciDegr + 1500), 2)));
                                }

                                temperatureInDeciDegr = temperatureInDeciDegr - T2;
                                tempOffset = tempOffset - OFF2;
                                tempSense = tempSense - SENS2;
                            }
                            else
                            {
                                int T2 = (int)(7 * (Math.Pow(tempDeltaT, 2)) / Math.Pow(2, 37));
                                long OFF2 = (long)(1 * (Math.Pow((temperatureInDeciDegr - 2000), 2)) / Math.Pow(2, 4));

                                temperatureInDeciDegr = temperatureInDeciDegr - T2;
                                tempOffset = tempOffset - OFF2;
                            }

                            double[] measurements = new double[2];

                            measurements[1] = GetTemperatureNewUnit(temperatureInDeciDegr / 100.0);
                            // ndig = 1;
                            measurements[1] = RoundValue(measurements[1], null, ndig, 1, 1);
                            int pressure = (int)((TxByteTemperatures * tempSense / Math.Pow(2, 21) - tempOffset) / Math.Pow(2, 13));
                            measurements[0] = GetPressureNewUnit(pressure / 10.0, null, ndig, 0);

                            control.AddNewValues(measurements, m_beepEnabled);
                            TracerLogResults(measurements);
                            StartValueLEDStoryboard();
                        }
                        break;
                    }
                #endregion

                #region Temperature Code

                // First channel of a dual-input reading: the signed value in bytes 2–3 is shown
                // unconverted in slot 0.
                case "TELID451.2in First sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        // No settings lookup is made; RoundValue receives null digit settings.
                        TELIDSensorDemoControl.Settings.DecimalDigits_UHF ndig = null;
                        if (control != null)
                        {
                            Int16 RawTemp = 0;
                            // Zero is skipped; any other signed Int16 value goes to RoundValue as
                            // is, e.g. 0xFFFF → −1.
                            RawTemp = (Int16)(_response[2] * 256 + _response[3]);
                            if (RawTemp == 0)
                                break;

                            calcValue = RawTemp;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 2);
                            control.AddNewValues(new double[] { calcValue, double.NaN }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }

                #endregion

                #region Temperature Code

                // Second channel: same decoding, but the value fills slot 1, with NaN in slot 0.
                case "TELID451.2in Second sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        TELIDSensorDemoControl.Settings.DecimalDigits_UHF ndig = null;
                        if (control != null)
                        {
                            Int16 RawTemp = 0;
                            RawTemp = (Int16)(_response[2] * 256 + _response[3]);
                            if (RawTemp == 0)
                                break;

                            calcValue = RawTemp;
                            calcValue = RoundValue(calcValue, null, ndig, 0, 2);
                            control.AddNewValues(new double[] { double.NaN, calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                            StartValueLEDStoryboard();
                        }
                        break;
                    }

                #endregion

                #region SkinConductivity1
                // First of two on/off inputs: bit 3 of byte 0 gives 1 or 0, shown in slot 0. Four
                // bytes are required although only byte 0 is read.
                case "TELID402.2o1i First sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (control != null)
                        {
                            if ((_response[0] & 0x08) != 0)
                            {
                                calcValue = 1;
                            }
                            else
                            {
                                calcValue = 0;
                            }
                            // This case and the next skip StartValueLEDStoryboard, so their
                            // updates do not start the LED animation.
                            control.AddNewValues(new double[] { calcValue, double.NaN }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                        }
                        break;
                    }
                #endregion


                #region SkinConductivity2
                // Second input: same bit test, with the value in slot 1 and NaN in slot 0.
                case "TELID402.2o1i Second sensor_":
                    {
                        if (_response.Length < 4)
                        {
                            throw new Exception("Wrong length! Should be at least 4");

                        }
                        microsensys.DevTools.Tracer.WriteLine(microsensys.DevTools.Converter.HEXString.FromByteArray(_response, " "));
                        if (control != null)
                        {
                            if ((_response[0] & 0x08) != 0)
                            {
                                calcValue = 1;
                            }
                            else
                            {
                                calcValue = 0;
                            }
                            control.AddNewValues(new double[] { double.NaN, calcValue }, m_beepEnabled);
                            TracerLogResults(new double[] { calcValue });
                        }
                        break;
                    }
                #endregion
            }
        }
    }
}
