using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace TELIDSensorDemoControl
{
    /// <summary>
    /// Command bytes of the TELID sensor commands
    /// </summary>
    public static class CommandBytes
    {
        #region HF (3000 protocol)

        /// <summary>iID-L sensor command (search TELID, prepare calibration, read sensor data)</summary>
        public const byte get_iIDL_Sensor_CMD = microsensys.DevTools.Communication.Protocols.iID3000Pro.Sensors.CMDs.iIDL_Sensor_CMD;

        /// <summary>read the data prepared by the last search (sensor values) or calibration request</summary>
        public static byte[] get_iIDL_SensorData_Param { get { return new byte[] { 0x02 }; } }

        /// <summary>prepare the calibration values of the sensor [Phy. Größe, Sensor Typ]</summary>
        public static byte[] get_iIDL_GetSensor_GetCalibrationParams(byte _physicalQuantity, byte _sensorType)
        {
            // The first byte 0x03 prepares the calibration values; they are read afterwards with
            // get_iIDL_SensorData_Param (0x02).
            return new byte[] { 0x03, _physicalQuantity, _sensorType };
        }

        /// <summary>set output (LED) of TELID 201</summary>
        public const byte set_T201_Out_CMD = 0xA6;

        #endregion

        #region UHF (iIDv4)

        /// <summary>AutoOff UHF: SET, off</summary>
        public static byte[] setAutoOffUhfParams { get { return new byte[] { StdParams.SET_byte, 0x00 }; } }

        /// <summary>
        /// T403 IO uses the generic UHF sensor command together with the parameter byte 0x03.
        /// </summary>
        public static byte[] getT403_IO_CMDs { get { return UHF_CMDs.GetSensorUHF; } }
        /// <summary>
        /// Each Params getter returns a new array, so a caller can change its bytes without
        /// affecting later calls.
        /// </summary>
        public static byte[] getT403_IO_Params { get { return new byte[] { 0x03 }; } }

        /// <summary>
        /// For the 412 rfmicron, 0x01 requests the calibration and 0x02 requests the sensor value.
        /// </summary>
        public static byte[] getSensor412rfmicronCalib_Params { get { return new byte[] { 0x01 }; } }
        public static byte[] getSensor412rfmicronValue_Params { get { return new byte[] { 0x02 }; } }

        public static byte[] getTemperature412EM_Params { get { return new byte[] { 0x00 }; } }

        #endregion
    }
}
