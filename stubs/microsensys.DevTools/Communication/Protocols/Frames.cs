// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the stand-in's own
// frame layout for the two reader protocols (the simulated reader reads the same layout back).
using System.Collections.Generic;

namespace microsensys.DevTools.Communication.Protocols
{
    public static class Frames
    {
        /// <summary>First byte of a 3000 protocol frame.</summary>
        public const byte Start3000 = 0x02;
        /// <summary>First byte of an iIDv4 frame.</summary>
        public const byte StartV4 = 0x04;

        /// <summary>[0x02, cmd, len, data..., CRC hi, CRC lo] (data[0] at index 3)</summary>
        public static byte[] Build3000(byte cmd, byte[] data)
        {
            List<byte> frame = new List<byte>();
            frame.Add(Start3000);
            frame.Add(cmd);
            frame.Add((byte)(data == null ? 0 : data.Length));
            if (data != null)
                frame.AddRange(data);
            return AppendCrc(frame);
        }

        /// <summary>[0x04, length hi, length lo, 0x00, iface, cmd0, cmd1, params..., CRC hi, CRC lo]</summary>
        public static byte[] BuildV4(byte iface, byte[] cmd, byte[] prms)
        {
            List<byte> frame = new List<byte>();
            int length = 4 + 1 + 2 + (prms == null ? 0 : prms.Length) + 2;
            frame.Add(StartV4);
            frame.Add((byte)(length >> 8));
            frame.Add((byte)length);
            frame.Add(0x00);
            frame.Add(iface);
            frame.Add(cmd[0]);
            frame.Add(cmd[1]);
            if (prms != null)
                frame.AddRange(prms);
            return AppendCrc(frame);
        }

        /// <summary>Whether the last two bytes are the CRC of the others.</summary>
        public static bool CheckCrc(byte[] frame)
        {
            if (frame == null || frame.Length < 3)
                return false;
            ushort crc = Crc16(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)(crc >> 8) && frame[frame.Length - 1] == (byte)crc;
        }

        private static byte[] AppendCrc(List<byte> frame)
        {
            ushort crc = Crc16(frame.ToArray(), frame.Count);
            frame.Add((byte)(crc >> 8));
            frame.Add((byte)crc);
            return frame.ToArray();
        }

        /// <summary>CRC-16/CCITT (polynomial 0x1021, start 0xFFFF) over the first count bytes.</summary>
        private static ushort Crc16(byte[] bytes, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < count; i++)
            {
                crc ^= (ushort)(bytes[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
