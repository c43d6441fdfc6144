// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the answers to the commands
// that identify and set up the reader, computed from the READER line of the field file.
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Communication.Protocols.iIDv4;
using CMDs3000 = microsensys.DevTools.Communication.Protocols.iID3000Pro.CMDs;

namespace microsensys.DevTools.Simulation
{
    public partial class SimulatedReader
    {
        private const int WrongParameter = 0x12;

        // reader configuration memory (3000 command 0xE3): address -> READER key of its bytes
        private const int ADDR_BUTTON_MODE = 0x000C;
        private const int ADDR_AUTOOFF_HF = 0x001D;
        private const int ADDR_READER_MODE = 0x001E;
        private const int ADDR_AUTOOFF_UHF = 0x002D;
        private const int ADDR_UHF_PARAMETERS = 0x0140;

        private Dictionary<int, byte> m_config;

        partial void AnswerDetection(byte[] frame, List<byte> data, ref int result, ref bool handled)
        {
            byte cmd3000;
            byte[] data3000;
            byte iface;
            byte[] cmd;
            byte[] prms;
            if (Get3000(frame, out cmd3000, out data3000))
            {
                switch (cmd3000)
                {
                    case CMDs3000.ReadReaderID_CMD:
                        result = AnswerReaderId(data);
                        handled = true;
                        break;
                    case CMDs3000.ReadConfig_CMD:
                        result = AnswerReadConfig(data3000, data);
                        handled = true;
                        break;
                    case CMDs3000.SetAutoOff_CMD:
                        result = WriteConfig(ADDR_AUTOOFF_HF, data3000);
                        handled = true;
                        break;
                }
            }
            else if (GetV4(frame, out iface, out cmd, out prms) && iface == 0x10)
            {
                bool get = prms.Length >= 1 && prms[0] == StdParams.GET_byte;
                bool set = prms.Length >= 2 && prms[0] == StdParams.SET_byte;
                handled = true;
                if (cmd.SequenceEqual(Reader_CMDs.GetReaderInformation) && get)
                    result = AnswerReaderId(data);
                else if (cmd.SequenceEqual(Reader_CMDs.GetHardwareInformation) && get)
                    result = AnswerHardwareInformation(prms.Length > 1 ? prms[1] : (byte)0, data);
                else if (cmd.SequenceEqual(Reader_CMDs.SelectAntenna) && get)
                {
                    data.Add((byte)NumberOfAntennas);
                    data.Add(AntennaMask);
                    result = 0;
                }
                else if (cmd.SequenceEqual(Reader_CMDs.SelectAntenna) && set)
                {
                    AntennaMask = (byte)(prms[1] & AllAntennasMask);
                    result = 0;
                }
                else if (cmd.SequenceEqual(Reader_CMDs.AutoOffUhf) && set)
                    result = WriteConfig(ADDR_AUTOOFF_UHF, new byte[] { prms[1] });
                else if (cmd.SequenceEqual(Reader_CMDs.GetSetRFState) && set)
                    result = 0;
                else if (cmd.SequenceEqual(Reader_CMDs.StopScript) && prms.Length >= 1 && prms[0] == StdParams.SET_byte)
                    result = WriteConfig(ADDR_READER_MODE, new byte[] { 0x00 });
                else
                    handled = false;
            }
        }

        private int NumberOfAntennas
        {
            get { return Field.GetReaderInt("ANTENNAS", 1); }
        }

        private int AllAntennasMask
        {
            get { return NumberOfAntennas >= 8 ? 0xFF : (1 << NumberOfAntennas) - 1; }
        }

        /// <summary>[ID (4 bytes, most significant first), HW config, HW index, FW config, FW index]</summary>
        private int AnswerReaderId(List<byte> data)
        {
            string id = Field.GetReader("ID", null);
            if (id == null)
                return UnknownCommand;
            uint readerId = uint.Parse(id);
            data.Add((byte)(readerId >> 24));
            data.Add((byte)(readerId >> 16));
            data.Add((byte)(readerId >> 8));
            data.Add((byte)readerId);
            data.Add(ReaderByte("HWCONFIG"));
            data.Add(ReaderByte("HWINDEX"));
            data.Add(ReaderByte("FWCONFIG"));
            data.Add(ReaderByte("FWINDEX"));
            return 0;
        }

        /// <summary>
        /// [0] page, [1] count of the bytes that follow, [2] HW config, [3] HW index, [4] FW config, [5] FW index,
        /// [6] build, [7] 0 (no extension), [8] number of interfaces, then per interface
        /// [3, interface number, frequency bits (1 = 125 kHz, 2 = 13.56 MHz, 4 = 868 MHz), antennas].
        /// </summary>
        private int AnswerHardwareInformation(byte page, List<byte> data)
        {
            List<int> frequencies = Field.GetReader("FREQ", "").Split(',').Where(f => f != "").Select(int.Parse).ToList();
            List<byte> info = new List<byte>();
            info.Add(ReaderByte("HWCONFIG"));
            info.Add(ReaderByte("HWINDEX"));
            info.Add(ReaderByte("FWCONFIG"));
            info.Add(ReaderByte("FWINDEX"));
            info.Add(ReaderByte("BUILD"));
            info.Add(0x00);
            info.Add((byte)frequencies.Count);
            for (int i = 0; i < frequencies.Count; i++)
            {
                byte bits;
                switch (frequencies[i])
                {
                    case 125: bits = 0x01; break;
                    case 1356: bits = 0x02; break;
                    case 868: bits = 0x04; break;
                    default: return WrongParameter;
                }
                info.AddRange(new byte[] { 3, (byte)(i + 1), bits, (byte)NumberOfAntennas });
            }
            data.Add(page);
            data.Add((byte)info.Count);
            data.AddRange(info);
            return 0;
        }

        /// <summary>3000 command 0xE3: [page, address hi, address lo, count] -> count bytes of the configuration memory</summary>
        private int AnswerReadConfig(byte[] prms, List<byte> data)
        {
            if (prms.Length != 4)
                return WrongParameter;
            return ReadConfig((prms[0] << 16) | (prms[1] << 8) | prms[2], prms[3], data);
        }

        private int ReadConfig(int address, int count, List<byte> data)
        {
            Dictionary<int, byte> config = Config;
            for (int i = 0; i < count; i++)
            {
                if (!config.ContainsKey(address + i))
                {
                    data.Clear();
                    return UnknownCommand;
                }
                data.Add(config[address + i]);
            }
            return 0;
        }

        private int WriteConfig(int address, byte[] values)
        {
            if (values == null || values.Length == 0)
                return WrongParameter;
            for (int i = 0; i < values.Length; i++)
                Config[address + i] = values[i];
            return 0;
        }

        /// <summary>The configuration memory, first filled from the READER line (BUTTON, AUTOOFFHF, MODE, AUTOOFFUHF, UHFPARAMS).</summary>
        private Dictionary<int, byte> Config
        {
            get
            {
                if (m_config == null)
                {
                    m_config = new Dictionary<int, byte>();
                    AddConfig(ADDR_BUTTON_MODE, "BUTTON");
                    AddConfig(ADDR_AUTOOFF_HF, "AUTOOFFHF");
                    AddConfig(ADDR_READER_MODE, "MODE");
                    AddConfig(ADDR_AUTOOFF_UHF, "AUTOOFFUHF");
                    AddConfig(ADDR_UHF_PARAMETERS, "UHFPARAMS");
                }
                return m_config;
            }
        }

        private void AddConfig(int address, string key)
        {
            byte[] values = Field.GetReaderBytes(key);
            if (values != null)
                for (int i = 0; i < values.Length; i++)
                    m_config[address + i] = values[i];
        }

        private byte ReaderByte(string key)
        {
            byte[] value = Field.GetReaderBytes(key);
            return value == null || value.Length == 0 ? (byte)0 : value[0];
        }
    }
}
