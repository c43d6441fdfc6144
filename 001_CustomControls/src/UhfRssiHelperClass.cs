using System;

namespace CustomControls
{
    // Helper Class for UHF Sensors - Rssi calculation
    // Source Code is from CC430/430 examples of Texas Instruments
    public class UhfRssiHelperClass
    {
        /// <summary>
        /// Base term that the LNA, high-pass and PGA fields adjust.
        /// </summary>
        const int GparamDefault = 70;
        //===========================================================
        /// @fn CalculateRssiValues
        /// @brief calculates the rssi value based on the given data
        /// @param rssiBytes: the byte array containing the needed data
        /// @param rssi: Returns the calculated rssi value,Double.MinValue if error occured
        /// @param maxPossibleRssi: Returns the maximum possible calculated rssi,Double.MinValue if error occured
        /// @param minPossibleRssi: Returns the minimum possible calculated rssi,Double.MinValue if error occured
        /// @bug No known bugs.
        public static void CalculateRssiValues(byte[] rssiBytes, out double rssi, out double maxPossibleRssi, out double minPossibleRssi)
        {
            //Gparam Computation
            int Gparam = getRssiGparam(rssiBytes[1]); //see CC430x User Guide

            // LNA field 3 has no entry, so all three outputs become double.MinValue and callers
            // compare against that.
            if (Gparam == int.MinValue)
            {
                rssi = double.MinValue;
                maxPossibleRssi = double.MinValue;
                minPossibleRssi = double.MinValue;
                return;
            }

            //RSSI Computation
            int chipRssi;
            int Rstep = 1;

            chipRssi = rssiBytes[0];
            // Each nibble of byte 0 is a separate reading from 0 to 15.
            double rssidBm1 = ((chipRssi & 0xF0) >> 4) * Rstep;
            double rssidBm2 = (chipRssi & 0x0F) * Rstep;
            double rssidBmMaxNibble = Math.Max(rssidBm2, rssidBm1);
            double rssidBmDif = Math.Abs((rssidBm2) - rssidBm1);
            // 0 / 10 is integer division, so the log term is 10*log10(2), about 3.01; with Gparam
            // 70 max is about -38.5 and min about -67.9.
            maxPossibleRssi = (2.1 * (15 * Rstep)) + (10 * Math.Log10(1 + Math.Pow(10, (0 / 10)))) - Gparam - 3;
            minPossibleRssi = (2.1 * (1 * Rstep)) + (10 * Math.Log10(1 + Math.Pow(10, (0 / 10)))) - Gparam - 3;
            // E.g. byte 0x53: nibble max 5, difference 2, giving 10.5 + 2.12 - Gparam - 3, about
            // -60.4 with Gparam 70.
            rssi = (2.1 * (rssidBmMaxNibble)) + (10 * Math.Log10(1 + Math.Pow(10, (-rssidBmDif / 10)))) - Gparam - 3;
        }

        //===========================================================
        /// @fn getRssiGparam
        /// @brief gets the sGparam-factor
        /// @param register0A: the byte that holds the value of register 0A of CC430
        /// @returns - the sGparam-factor
        /// @bug - No known bugs.
        static private int getRssiGparam(byte register0A)
        {
            int Gparam = GparamDefault;
            int sign;
            int pga;
            int highPass;
            int lna;

            // Bits 7-6 are PGA, bit 5 its sign, 4-2 high-pass, 1-0 LNA; e.g. 0x66 gives 70 + 10 +
            // 3 + 3 = 86.
            pga = ((register0A & 0xC0) >> 6);
            pga *= 3; // factor from measurements
            sign = ((register0A & 0x20) == 0x20) ? 1 : -1;
            highPass = ((register0A & 0x1C) >> 2);
            highPass *= 3; // factor from measurements
            lna = register0A & 0x03;

            switch (lna)
            {
                case 0:
                    Gparam += 1;
                    break;
                case 1:
                    Gparam -= 8;
                    break;
                case 2:
                    Gparam += 10;
                    break;
                default:
                    return int.MinValue;
            }

            Gparam += (highPass);
            Gparam += (sign * pga);

            return Gparam;
        }

        //===========================================================
        /// @fn CalculateRssiValuesInt
        /// @brief calculates the rssi value based on the given data from an int returning sensor (e.g. Q42)
        /// @param rssiBytes: the byte array containing the needed data
        /// @param rssi: Returns the calculated rssi value
        /// @bug No known bugs.
        public static void CalculateRssiValuesInt(byte[] rssiBytes, out double rssi)
        {
            // Bytes 0-1 big-endian with the top bit as sign, matching signed 16-bit; e.g. 0xFF
            // 0x9C gives 32668 - 32768 = -100.
            int rssi_int = (((rssiBytes[0] & 0x7F) * 256) + rssiBytes[1]);
            if ((rssiBytes[0] & 0x80) != 0x00)
                rssi_int -= 32768;

            // Value is in tenths, so -100 becomes -10.0.
            rssi = rssi_int / 10.0;
        }
    }
}
