// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the answers to the memory
// commands (TEXTdemo): block reads and writes per transponder type, the ISO15693 block lock and the UHF word
// read/write, all acting on the memory of the tag in the field file, so that a write is seen by the next read.
// A tag's memory: USER= zero bytes (decimal, default 0: the system blocks) followed by MEM= (HEX); a write stores the
// whole memory back in MEM (USER=0). ISO15693 blocks are BLOCK= bytes (default 4); LOCK= holds the locked block numbers.
// The 3000 protocol commands carry no UID: they act on the first tag in the field of the type the reader searched.
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace microsensys.DevTools.Simulation
{
    public partial class SimulatedReader
    {
        /// <summary>Block out of the memory, or locked</summary>
        private const int MemoryError = 0x26;

        partial void AnswerMemory(byte[] frame, List<byte> data, ref int result, ref bool handled)
        {
            byte iface;
            byte[] cmd;
            byte[] prms;
            if (GetV4(frame, out iface, out cmd, out prms))
            {
                if (iface == 0x50 && cmd.SequenceEqual(Reader_CMDs.GetSetOptionflag) && prms.Length >= 2)
                    result = 0; // ISO15693 option flag: the simulated tags answer with any
                else if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.ReadBlock_ISO15693) && prms.Length >= 2)
                    result = ReadIso15693(prms[1], data);
                else if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.WriteBlock_ISO15693) && prms.Length >= 2)
                    result = WriteIso15693(prms[1], prms.Skip(2).ToArray());
                else if (iface == 0x50 && cmd.SequenceEqual(HF_CMDs.LockBlock_ISO15693) && prms.Length >= 2)
                    result = LockIso15693(prms[1]);
                else if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.ReadWords) && prms.Length >= 2)
                    result = UhfWords(prms, data, false);
                else if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.WriteWord) && prms.Length >= 2)
                    result = UhfWords(prms, data, true);
                else
                    return;
                handled = true;
                return;
            }

            byte c;
            byte[] d;
            if (!Get3000(frame, out c, out d))
                return;
            switch (c)
            {
                case 0x21: // ISO15693 set option flag {flag}
                    if (d.Length != 1) return;
                    result = 0;
                    break;
                case 0x41: // ISO15693 read block {block}
                    if (d.Length != 1) return;
                    result = ReadIso15693(d[0], data);
                    break;
                case 0x61: // ISO15693 write block {block, data}
                    if (d.Length < 2) return;
                    result = WriteIso15693(d[0], d.Skip(1).ToArray());
                    break;
                case 0x62: // ISO15693 lock block {block}
                    if (d.Length != 1) return;
                    result = LockIso15693(d[0]);
                    break;
                case 0xDF: // iID-L read 64 {block 2 or 3 bytes}
                    if (d.Length != 2 && d.Length != 3) return;
                    result = Access(new[] { "IIDL" }, BigEndian(d, d.Length) * 64, 64, null, data);
                    break;
                case 0xDE: // iID-L write 64 {block 2 or 3 bytes, 64 bytes}
                    if (d.Length != 66 && d.Length != 67) return;
                    result = Access(new[] { "IIDL" }, BigEndian(d, d.Length - 64) * 64, 64, d.Skip(d.Length - 64).ToArray(), data);
                    break;
                case 0x93: // iID-G read 16 {flags, block}
                    if (d.Length != 2) return;
                    result = Access(new[] { "IIDG", "PICOTAG" }, d[1] * 16, 16, null, data);
                    break;
                case 0x92: // iID-G write 16 {flags, block, 16 bytes}
                    if (d.Length != 18) return;
                    result = Access(new[] { "IIDG", "PICOTAG" }, d[1] * 16, 16, d.Skip(2).ToArray(), data);
                    break;
                case 0xB3: // read 8 {block}
                    if (d.Length != 1) return;
                    result = Access(new[] { "IIDG", "PICOTAG" }, d[0] * 8, 8, null, data);
                    break;
                case 0xB7: // PicoTAG read 8 {flags, block}; flag 0x40: block number - 253
                    if (d.Length != 2) return;
                    result = Access(new[] { "IIDG", "PICOTAG" }, PicoBlock(d) * 8, 8, null, data);
                    break;
                case 0xB6: // PicoTAG write 8 {flags, block, 8 bytes}
                    if (d.Length != 10) return;
                    result = Access(new[] { "IIDG", "PICOTAG" }, PicoBlock(d) * 8, 8, d.Skip(2).ToArray(), data);
                    break;
                case 0x31: // ICODE read data {first block}: the memory from that 4 byte block on
                    if (d.Length != 1) return;
                    SimulatedTag icode = MemoryTag(new[] { "ICODE" });
                    result = icode == null ? NoTagHf : Access(icode, d[0] * 4, (Memory(icode) ?? new byte[0]).Length - d[0] * 4, null, data);
                    break;
                case 0x30: // ICODE write data {block, 4 bytes}
                    if (d.Length != 5) return;
                    result = Access(new[] { "ICODE" }, d[0] * 4, 4, d.Skip(1).ToArray(), data);
                    break;
                case 0xC9: // ISO14443-A read 16 {page}: 4 pages of 4 bytes
                    if (d.Length != 1) return;
                    result = Access(new[] { "ISO14443A" }, d[0] * 4, 16, null, data);
                    break;
                case 0xCA: // ISO14443-A write 4 {page, 4 bytes}
                    if (d.Length != 5) return;
                    result = Access(new[] { "ISO14443A" }, d[0] * 4, 4, d.Skip(1).ToArray(), data);
                    break;
                case 0xD1: // ISO14443-B read 32 {7 bytes: [5] sector, [6] block in sector (15 each)}
                    if (d.Length != 7) return;
                    result = Access(new[] { "ISO14443B" }, (d[5] * 15 + d[6]) * 32, 32, null, data);
                    break;
                case 0xD0: // ISO14443-B write 32 {6 bytes: [4] sector, [5] block in sector, block, 32 bytes}
                    if (d.Length != 39) return;
                    result = Access(new[] { "ISO14443B" }, (d[4] * 15 + d[5]) * 32, 32, d.Skip(7).ToArray(), data);
                    break;
                default:
                    return;
            }
            handled = true;
        }

        /// <summary>The first tag in the field of one of these types (the one the search finds), null if none</summary>
        private SimulatedTag MemoryTag(string[] types)
        {
            return TagsInField().FirstOrDefault(t => types.Contains((t.Get("TYPE") ?? "").ToUpperInvariant()));
        }

        /// <summary>USER= zero bytes followed by MEM=, null if the tag has no MEM=</summary>
        private static byte[] Memory(SimulatedTag tag)
        {
            string user = tag.Get("USER");
            byte[] mem = tag.GetBytes("MEM");
            return mem == null ? null : new byte[user == null ? 0 : int.Parse(user)].Concat(mem).ToArray();
        }

        /// <summary>Reads (write == null) or writes length bytes at address of the tag's memory</summary>
        private static int Access(SimulatedTag tag, int address, int length, byte[] write, List<byte> data)
        {
            byte[] memory = Memory(tag);
            if (memory == null || address < 0 || length < 0 || address + length > memory.Length || (write != null && write.Length != length))
                return MemoryError;
            if (write == null)
            {
                data.AddRange(memory.Skip(address).Take(length));
                return 0;
            }
            Array.Copy(write, 0, memory, address, length);
            tag.Fields["USER"] = "0";
            tag.SetBytes("MEM", memory);
            return 0;
        }

        private int Access(string[] types, int address, int length, byte[] write, List<byte> data)
        {
            SimulatedTag tag = MemoryTag(types);
            return tag == null ? NoTagHf : Access(tag, address, length, write, data);
        }

        private static int BigEndian(byte[] bytes, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | bytes[i];
            return value;
        }

        private static int PicoBlock(byte[] d)
        {
            return d[1] + ((d[0] & 0x40) != 0 ? 253 : 0);
        }

        #region ISO15693

        private static int BlockSize(SimulatedTag tag)
        {
            string size = tag.Get("BLOCK");
            return size == null ? 4 : int.Parse(size);
        }

        private static bool IsLocked(SimulatedTag tag, byte block)
        {
            byte[] locked = tag.GetBytes("LOCK");
            return locked != null && locked.Contains(block);
        }

        private int ReadIso15693(byte block, List<byte> data)
        {
            SimulatedTag tag = MemoryTag(new[] { "ISO15693" });
            return tag == null ? NoTagHf : Access(tag, block * BlockSize(tag), BlockSize(tag), null, data);
        }

        private int WriteIso15693(byte block, byte[] bytes)
        {
            SimulatedTag tag = MemoryTag(new[] { "ISO15693" });
            if (tag == null)
                return NoTagHf;
            if (IsLocked(tag, block))
                return MemoryError;
            return Access(tag, block * BlockSize(tag), BlockSize(tag), bytes, null);
        }

        private int LockIso15693(byte block)
        {
            SimulatedTag tag = MemoryTag(new[] { "ISO15693" });
            if (tag == null)
                return NoTagHf;
            if ((block + 1) * BlockSize(tag) > (Memory(tag) ?? new byte[0]).Length)
                return MemoryError;
            if (!IsLocked(tag, block))
                tag.SetBytes("LOCK", (tag.GetBytes("LOCK") ?? new byte[0]).Concat(new[] { block }).ToArray());
            return 0;
        }

        #endregion

        /// <summary>
        /// UHF words of the tag with that EPC (the first 31 bytes of it): read {mode, address length, address,
        /// word count, EPC}, write {mode, address length, address, 2 bytes, EPC}
        /// </summary>
        private int UhfWords(byte[] prms, List<byte> data, bool write)
        {
            int addressLength = prms[1];
            int at = 2 + addressLength;
            int extra = write ? 2 : 1;
            if (prms.Length < at + extra)
                return MemoryError;
            int word = BigEndian(prms.Skip(2).ToArray(), addressLength);
            byte[] epc = prms.Skip(at + extra).ToArray();
            SimulatedTag tag = TagsInField().FirstOrDefault(t => epc.Length > 0 && t.GetBytes("EPC").Take(31).SequenceEqual(epc));
            if (tag == null)
                return NoTagUhf;
            if (write)
                return Access(tag, word * 2, 2, prms.Skip(at).Take(2).ToArray(), data);
            return Access(tag, word * 2, prms[at] * 2, null, data);
        }
    }
}
