// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the 3000 protocol commands
// the program takes from the library (the others it writes itself as command bytes).
namespace microsensys.DevTools.Communication.Protocols.iID3000Pro
{
    public static class CMDs
    {
        /// <summary>3000 command byte: read the reader ID.</summary>
        public const byte ReadReaderID_CMD = 0xF6;
        /// <summary>3000 command byte: set the HF auto-off time.</summary>
        public const byte SetAutoOff_CMD = 0xF5;
        /// <summary>3000 command byte: read reader configuration memory [page, address hi, address lo, count].</summary>
        public const byte ReadConfig_CMD = 0xE3;

        /// <summary>Frame that reads the reader ID (a Bluetooth reader takes the same frame here).</summary>
        public static byte[] Reader_ReadReaderID(bool _isBTDevice)
        {
            return Frames.Build3000(ReadReaderID_CMD, null);
        }
    }
}

namespace microsensys.DevTools.Communication.Protocols.iID3000Pro.Sensors
{
    public static class CMDs
    {
        /// <summary>3000 command byte of the iID-L (TELID) sensor commands.</summary>
        public const byte iIDL_Sensor_CMD = 0xA5;
        /// <summary>Parameter of iIDL_Sensor_CMD: search a TELID and read its data (15 bytes answer).</summary>
        public static byte[] iIDL_TELIDData_Param { get { return new byte[] { 0x01 }; } }
    }
}
