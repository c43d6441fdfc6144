// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the simulated reader.
// Answer() hands every command frame to the answer groups (SimulatedReader.*.cs), each written from the field file.
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Communication.Protocols;

namespace microsensys.DevTools.Simulation
{
    public partial class SimulatedReader
    {
        /// <summary>Result code when no group knows the command (or a reader setting is missing): no answer.</summary>
        public const int UnknownCommand = 0xFD;

        public SimulatedField Field;
        /// <summary>1356 HF / 868 UHF (from the connection settings).</summary>
        public short InterfaceType;
        /// <summary>3 = 3000 protocol, 4 = iIDv4.</summary>
        public int ProtocolType;
        /// <summary>Bit i = antenna i+1 selected.</summary>
        public byte AntennaMask = 0x01;

        public SimulatedReader(SimulatedField field, short interfaceType, int protocolType)
        {
            Field = field;
            InterfaceType = interfaceType;
            ProtocolType = protocolType;
        }

        /// <summary>Tags on a selected antenna whose kind matches the interface type.</summary>
        public IEnumerable<SimulatedTag> TagsInField()
        {
            bool uhf = InterfaceType == 868;
            return Field.Tags.Where(t => t.IsUHF == uhf && t.Antenna >= 1 && t.Antenna <= 8
                                         && (AntennaMask & (1 << (t.Antenna - 1))) != 0);
        }

        /// <summary>frame = [x, cmd, len, data..., 2 check bytes] (layout of Protocols.Frames.Build3000)</summary>
        public static bool Get3000(byte[] frame, out byte cmd, out byte[] data)
        {
            cmd = 0;
            data = null;
            if (frame == null || frame.Length < 5 || frame[0] != Frames.Start3000 || frame[2] != frame.Length - 5 || !Frames.CheckCrc(frame))
                return false;
            cmd = frame[1];
            data = frame.Skip(3).Take(frame[2]).ToArray();
            return true;
        }

        /// <summary>frame = 4 header bytes, iface at 4, cmd at 5-6, params from 7, 2 CRC bytes (Protocols.Frames.BuildV4)</summary>
        public static bool GetV4(byte[] frame, out byte iface, out byte[] cmd, out byte[] prms)
        {
            iface = 0;
            cmd = null;
            prms = null;
            if (frame == null || frame.Length < 9 || frame[0] != Frames.StartV4 || ((frame[1] << 8) | frame[2]) != frame.Length || !Frames.CheckCrc(frame))
                return false;
            iface = frame[4];
            cmd = new byte[] { frame[5], frame[6] };
            prms = frame.Skip(7).Take(frame.Length - 9).ToArray();
            return true;
        }

        /// <summary>Answers a frame: returns the result code (0 = OK) and fills data.</summary>
        public int Answer(byte[] frame, List<byte> data)
        {
            int result = UnknownCommand;
            bool handled = false;
            AnswerDetection(frame, data, ref result, ref handled);
            if (!handled)
                AnswerScan(frame, data, ref result, ref handled);
            if (!handled)
                AnswerSensor(frame, data, ref result, ref handled);
            if (!handled)
                AnswerMemory(frame, data, ref result, ref handled);
            if (!handled)
            {
                data.Clear();
                return UnknownCommand;
            }
            return result;
        }

        partial void AnswerDetection(byte[] frame, List<byte> data, ref int result, ref bool handled);
        partial void AnswerScan(byte[] frame, List<byte> data, ref int result, ref bool handled);
        partial void AnswerSensor(byte[] frame, List<byte> data, ref int result, ref bool handled);
        partial void AnswerMemory(byte[] frame, List<byte> data, ref int result, ref bool handled);
    }
}
