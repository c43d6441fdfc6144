// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the answers to the
// transponder searches (HF UID searches of the 3000 protocol and of iIDv4, UHF inventories), computed from the
// tags of the field file on the selected antennas. "No tag" is a non-zero result: 0x24 UHF, 0x25 HF.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace microsensys.DevTools.Simulation
{
    public partial class SimulatedReader
    {
        private const int NoTagUhf = 0x24;
        private const int NoTagHf = 0x25;

        /// <summary>3000 protocol: UID search command byte -> TYPE= of the tags that answer it</summary>
        private static readonly Dictionary<byte, string[]> m_UidSearch3000 = new Dictionary<byte, string[]>
        {
            { 0x20, new[] { "ISO15693" } },
            { 0xCB, new[] { "ISO14443B" } },
            { 0xA1, new[] { "IIDL" } },
            { 0x8C, new[] { "ARIO" } },
            { 0xB1, new[] { "IIDG", "PICOTAG" } },
            { 0x31, new[] { "ICODE" } },
            { 0x88, new[] { "IIDD" } },
            { 0x71, new[] { "LEGIC" } },
            { 0xC8, new[] { "ISO14443A" } },
        };

        partial void AnswerScan(byte[] frame, List<byte> data, ref int result, ref bool handled)
        {
            byte iface;
            byte[] cmd;
            byte[] prms;
            if (GetV4(frame, out iface, out cmd, out prms))
            {
                if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.ReadEPCCode))
                {
                    result = AnswerReadEpc(prms, data);
                    handled = true;
                }
                else
                {
                    string[] types = UidSearchV4Types(iface, cmd);
                    if (types != null)
                    {
                        result = AnswerUidSearch(types, data);
                        handled = true;
                    }
                }
                return;
            }

            byte cmd3000;
            byte[] cmdData;
            string[] types3000;
            // the UID searches carry no data (ISO14443-B one byte); the same byte with data is a memory command
            if (Get3000(frame, out cmd3000, out cmdData) && m_UidSearch3000.TryGetValue(cmd3000, out types3000)
                && (cmdData.Length == 0 || (cmd3000 == 0xCB && cmdData.Length == 1)))
            {
                result = AnswerUidSearch(types3000, data);
                handled = true;
            }
        }

        /// <summary>iIDv4: UID search command -> TYPE= of the tags that answer it, null if no UID search</summary>
        private static string[] UidSearchV4Types(byte iface, byte[] cmd)
        {
            if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.ReadUID_ISO15693))
                return new[] { "ISO15693" };
            if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.ReadUID_ISO14443A))
                return new[] { "ISO14443A" };
            if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.ReadUID_ISO14443B))
                return new[] { "ISO14443B" };
            if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.ReadUID_iIDG))
                return new[] { "IIDG", "PICOTAG" };
            if (iface == 0x70 && cmd.SequenceEqual(LEGIC_CMDs.ReadUID_LEGIC_RF))
                return new[] { "LEGIC" };
            return null;
        }

        /// <summary>HF UID search: Data = UID of the first tag of that type in the field</summary>
        private int AnswerUidSearch(string[] types, List<byte> data)
        {
            SimulatedTag tag = TagsInField().FirstOrDefault(t => types.Contains((t.Get("TYPE") ?? "").ToUpperInvariant()));
            if (tag == null)
                return NoTagHf;
            data.AddRange(tag.GetBytes("UID"));
            return 0;
        }

        /// <summary>
        /// ReadEPCCode. GET: [n]{[len][EPC]}. {09 01 ..}: per antenna [total]{[ant bit][n]{[len][...]}} with
        /// {09 01} EPC, {09 01 01} PC+EPC, {09 01 05} [status][RSSI 2 bytes, 1/10 dBm]+PC+EPC (len counts all)
        /// </summary>
        private int AnswerReadEpc(byte[] prms, List<byte> data)
        {
            List<SimulatedTag> tags = TagsInField().ToList();
            if (tags.Count == 0)
                return NoTagUhf;
            data.Add((byte)tags.Count);
            if (prms.Length < 2 || prms[0] != 0x09)
            {
                foreach (SimulatedTag tag in tags)
                    AddWithLength(data, tag.GetBytes("EPC"));
                return 0;
            }
            byte form = prms.Length > 2 ? prms[2] : (byte)0x00;
            foreach (IGrouping<int, SimulatedTag> antenna in tags.GroupBy(t => t.Antenna).OrderBy(g => g.Key))
            {
                data.Add((byte)(1 << (antenna.Key - 1)));
                data.Add((byte)antenna.Count());
                foreach (SimulatedTag tag in antenna)
                {
                    if (form == 0x00)
                        AddWithLength(data, tag.GetBytes("EPC"));
                    else if (form == 0x05)
                        AddWithLength(data, RssiBytes(tag).Concat(PcEpc(tag)).ToArray());
                    else
                        AddWithLength(data, PcEpc(tag));
                }
            }
            return 0;
        }

        private static void AddWithLength(List<byte> data, byte[] bytes)
        {
            data.Add((byte)bytes.Length);
            data.AddRange(bytes);
        }

        /// <summary>PC word (PC=, else the EPC length in words) + EPC</summary>
        private static byte[] PcEpc(SimulatedTag tag)
        {
            byte[] epc = tag.GetBytes("EPC");
            byte[] pc = tag.GetBytes("PC") ?? new byte[] { (byte)((epc.Length / 2) << 3), 0x00 };
            return pc.Concat(epc).ToArray();
        }

        /// <summary>[status 0][RSSI in 1/10 dBm, signed] from RSSI= (dBm); [1, 0, 0] when the tag has none</summary>
        private static byte[] RssiBytes(SimulatedTag tag)
        {
            string rssi = tag.Get("RSSI");
            if (rssi == null)
                return new byte[] { 0x01, 0x00, 0x00 };
            short tenths = (short)Math.Round(double.Parse(rssi, CultureInfo.InvariantCulture) * 10);
            return new byte[] { 0x00, (byte)(tenths >> 8), (byte)tenths };
        }
    }
}
