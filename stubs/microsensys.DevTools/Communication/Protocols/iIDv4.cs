// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the iIDv4 command table.
// The two command bytes are the stand-in's own values; the simulated reader answers by the same table.
namespace microsensys.DevTools.Communication.Protocols.iIDv4
{
    /// <summary>First parameter byte: read (GET) or write (SET) a setting.</summary>
    public static class StdParams
    {
        public const byte GET_byte = 0x00;
        public const byte SET_byte = 0x10;
        public static byte[] GET { get { return new byte[] { GET_byte }; } }
        public static byte[] SET { get { return new byte[] { SET_byte }; } }
    }

    /// <summary>Reader commands (interface 0x10).</summary>
    public static class Reader_CMDs
    {
        public static byte[] GetReaderInformation { get { return new byte[] { 0x00, 0x01 }; } }
        public static byte[] GetHardwareInformation { get { return new byte[] { 0x00, 0x02 }; } }
        public static byte[] SelectAntenna { get { return new byte[] { 0x00, 0x10 }; } }
        public static byte[] GetSetRFState { get { return new byte[] { 0x00, 0x11 }; } }
        public static byte[] AutoOffUhf { get { return new byte[] { 0x00, 0x12 }; } }
        public static byte[] StopScript { get { return new byte[] { 0x00, 0x20 }; } }
        public static byte[] GetSetOptionflag { get { return new byte[] { 0x00, 0x30 }; } }
    }

    /// <summary>UHF commands (interface 0x30).</summary>
    public static class UHF_CMDs
    {
        public static byte[] ReadEPCCode { get { return new byte[] { 0xC0, 0x01 }; } }
        public static byte[] UhfExtendedInventory { get { return new byte[] { 0xC0, 0x02 }; } }
        public static byte[] ReadWords { get { return new byte[] { 0xC0, 0x10 }; } }
        public static byte[] WriteWord { get { return new byte[] { 0xC0, 0x11 }; } }
        public static byte[] ExtendedDirectCustomCommands { get { return new byte[] { 0xC0, 0x20 }; } }
        public static byte[] GetSensorUHF { get { return new byte[] { 0xC0, 0x30 }; } }
        public static byte[] ReadTemperature { get { return new byte[] { 0xC0, 0x31 }; } }
        public static byte[] ISO18000_6C_Direct { get { return new byte[] { 0xD4, 0xFF }; } }
    }

    /// <summary>HF commands (interface 0x50).</summary>
    public static class HF_CMDs
    {
        public static byte[] ReadUID_ISO15693 { get { return new byte[] { 0xA0, 0x01 }; } }
        public static byte[] ReadUID_ISO14443A { get { return new byte[] { 0xA0, 0x02 }; } }
        public static byte[] ReadUID_ISO14443B { get { return new byte[] { 0xA0, 0x03 }; } }
        public static byte[] ReadUID_iIDG { get { return new byte[] { 0xA0, 0x04 }; } }
        public static byte[] ReadBlock_ISO15693 { get { return new byte[] { 0xA1, 0x01 }; } }
        public static byte[] WriteBlock_ISO15693 { get { return new byte[] { 0xA1, 0x02 }; } }
        public static byte[] LockBlock_ISO15693 { get { return new byte[] { 0xA1, 0x03 }; } }
    }

    /// <summary>LEGIC commands (interface 0x70).</summary>
    public static class LEGIC_CMDs
    {
        public static byte[] ReadUID_LEGIC_RF { get { return new byte[] { 0xB0, 0x01 }; } }
    }

    /// <summary>Whole frames.</summary>
    public static class CMDs
    {
        /// <summary>Frame that reads the reader information (ID, hardware, firmware).</summary>
        public static byte[] Reader_ReadReaderID()
        {
            return Frames.BuildV4(0x10, Reader_CMDs.GetReaderInformation, StdParams.GET);
        }
    }
}
