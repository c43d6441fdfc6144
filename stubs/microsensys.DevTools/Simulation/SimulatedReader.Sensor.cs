// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the answers to the TELID sensor
// commands (SENSORdemo), computed from the TELID tags of the field file.
// HF (3000 protocol, command iIDL_Sensor_CMD): {01} searches the next TELID in the field (in turn) and answers
//   [PHYS, SENSOR, UID, CODES (8 byte UIDs only), WAIT] (15 bytes); {03 phys sensor} prepares the calibration of the
//   TELID found last; {02} reads [PHYS, SENSOR] + CAL when the calibration was prepared, else + VALUE.
//   0xA6 {state} sets the output (LED) of the TELID found last (TELID 201): acknowledged while it is in the field.
// UHF (iIDv4): GetSensorUHF {p UII} and ReadTemperature {00 UII} answer the CAL (p = 01) or the VALUE of the tag
//   with that UII (TELID 403, TELID 412 Rfmicron, TELID 412).
//   Open {01 00 UII} (custom 0xC020 or ISO18000-6C 0xD4FF) answers a new RN16 handle; the commands after
//   it carry that handle and act on the opened tag:
//   - custom {01 02 02 00 bits len shift E0 02 X spi... RN16}: EM4325 SPI request to a MS58xx (PROM= 8 words,
//     D1=/D2= the ADC values): 1E reset, 4x/5x convert D1/D2, 00 read ADC (3 bytes), A0..AE read PROM word (2 bytes);
//     answer [(X >> 2) & 3 bytes clocked out of the sensor][handle]. Close {01 01}.
//   - ISO18000-6C {01 A1 RN16 03 00 00 addr data n_hi n_lo}: SPI to a BME280 (REGxx= registers from address xx):
//     addr bit 7 set reads from addr on, else writes data to register addr | 0x80; answer [00, 2n][2n bytes: one
//     clocked during the address byte, then the registers].
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace microsensys.DevTools.Simulation
{
    public partial class SimulatedReader
    {
        /// <summary>HF: TELID found by the last search, its calibration prepared, the next one to search</summary>
        private SimulatedTag m_Telid;
        private bool m_TelidCalibrationPrepared;
        private int m_TelidSearchCount;
        private const byte TelidOutput_CMD = 0xA6;

        /// <summary>UHF: tag opened, its handle, the result of the last MS58xx conversion</summary>
        private SimulatedTag m_OpenedTag;
        private byte[] m_Handle;
        private byte[] m_AdcValue;
        private readonly Random m_Random = new Random();
        private readonly Dictionary<SimulatedTag, byte[]> m_Registers = new Dictionary<SimulatedTag, byte[]>();

        partial void AnswerSensor(byte[] frame, List<byte> data, ref int result, ref bool handled)
        {
            byte iface;
            byte[] cmd;
            byte[] prms;
            if (GetV4(frame, out iface, out cmd, out prms))
            {
                if (iface == 0x30 && prms.Length >= 2 && prms[0] == 0x01 && prms[1] == 0x00
                    && (cmd.SequenceEqual(UHF_CMDs.ExtendedDirectCustomCommands) || cmd.SequenceEqual(UHF_CMDs.ISO18000_6C_Direct)))
                    result = OpenTag(prms.Skip(2).ToArray(), data);
                else if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.ExtendedDirectCustomCommands) && prms.Length == 2 && prms[0] == 0x01 && prms[1] == 0x01)
                {
                    m_OpenedTag = null;
                    result = 0;
                }
                else if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.ExtendedDirectCustomCommands) && prms.Length > 11 && prms[0] == 0x01
                    && prms[1] == 0x02 && prms[7] == 0xE0 && prms[8] == 0x02)
                    result = Em4325Spi(prms, data);
                else if (iface == 0x30 && cmd.SequenceEqual(UHF_CMDs.ISO18000_6C_Direct) && prms.Length == 11 && prms[0] == 0x01
                    && prms[1] == 0xA1 && prms[4] == 0x03 && prms[5] == 0x00 && prms[6] == 0x00)
                    result = Iso18000Spi(prms, data);
                else if (iface == 0x30 && prms.Length > 1 && (cmd.SequenceEqual(UHF_CMDs.GetSensorUHF) || cmd.SequenceEqual(UHF_CMDs.ReadTemperature)))
                    result = ReadUhfSensor(prms, data);
                else
                    return;
                handled = true;
                return;
            }

            byte c;
            byte[] d;
            if (!Get3000(frame, out c, out d))
                return;
            if (c == TelidOutput_CMD && d.Length == 1)
            {
                result = IsTelidInField(m_Telid) ? 0 : NoTagHf;
                handled = true;
                return;
            }
            if (c != Communication.Protocols.iID3000Pro.Sensors.CMDs.iIDL_Sensor_CMD || d.Length < 1)
                return;
            if (d[0] == 0x01 && d.Length == 1)
                result = SearchTelid(data);
            else if (d[0] == 0x02 && d.Length == 1)
                result = ReadTelidData(data);
            else if (d[0] == 0x03 && d.Length == 3)
            {
                m_TelidCalibrationPrepared = IsTelidInField(m_Telid) && TelidHeader(m_Telid).SequenceEqual(d.Skip(1));
                result = m_TelidCalibrationPrepared ? 0 : NoTagHf;
            }
            else
                return;
            handled = true;
        }

        #region HF TELID

        private static byte[] TelidHeader(SimulatedTag _tag)
        {
            return _tag.GetBytes("PHYS").Concat(_tag.GetBytes("SENSOR")).ToArray();
        }

        private bool IsTelidInField(SimulatedTag _tag)
        {
            return _tag != null && TagsInField().Contains(_tag);
        }

        /// <summary>[PHYS, SENSOR, UID, CODES (8 byte UIDs only), WAIT] of the next TELID in the field</summary>
        private int SearchTelid(List<byte> data)
        {
            List<SimulatedTag> telids = TagsInField().Where(t => t.Get("PHYS") != null).ToList();
            m_TelidCalibrationPrepared = false;
            if (telids.Count == 0)
            {
                m_Telid = null;
                return NoTagHf;
            }
            m_Telid = telids[m_TelidSearchCount++ % telids.Count];
            byte[] uid = m_Telid.GetBytes("UID");
            data.AddRange(TelidHeader(m_Telid));
            data.AddRange(uid);
            if (uid.Length == 8)
                data.AddRange(m_Telid.GetBytes("CODES"));
            data.AddRange(m_Telid.GetBytes("WAIT"));
            return 0;
        }

        /// <summary>[PHYS, SENSOR] + CAL after a calibration request, else + VALUE</summary>
        private int ReadTelidData(List<byte> data)
        {
            if (!IsTelidInField(m_Telid))
                return NoTagHf;
            data.AddRange(TelidHeader(m_Telid));
            data.AddRange(m_Telid.GetBytes(m_TelidCalibrationPrepared ? "CAL" : "VALUE"));
            m_TelidCalibrationPrepared = false;
            return 0;
        }

        #endregion

        #region UHF TELID

        /// <summary>Opens the tag with this UII: answers a new RN16 handle</summary>
        private int OpenTag(byte[] _uii, List<byte> data)
        {
            m_OpenedTag = TagsInField().FirstOrDefault(t => t.IsUHF && t.GetBytes("EPC").SequenceEqual(_uii));
            m_AdcValue = null;
            if (m_OpenedTag == null)
                return NoTagUhf;
            m_Handle = new byte[2];
            m_Random.NextBytes(m_Handle);
            data.AddRange(m_Handle);
            return 0;
        }

        private bool IsHandleOfOpenedTag(int _rn16)
        {
            return m_OpenedTag != null && TagsInField().Contains(m_OpenedTag) && _rn16 == (m_Handle[0] << 8 | m_Handle[1]);
        }

        /// <summary>GetSensorUHF / ReadTemperature {p UII}: CAL (p = 01) or VALUE of the tag with that UII</summary>
        private int ReadUhfSensor(byte[] prms, List<byte> data)
        {
            SimulatedTag tag = TagsInField().FirstOrDefault(t => t.GetBytes("EPC").SequenceEqual(prms.Skip(1)));
            byte[] answer = tag == null ? null : tag.GetBytes(prms[0] == 0x01 ? "CAL" : "VALUE");
            if (answer == null)
                return NoTagUhf;
            data.AddRange(answer);
            return 0;
        }

        /// <summary>
        /// EM4325 SPI request: after X (prms[9]) the SPI byte and the handle, shifted left by 8 - shift bits
        /// (shift = prms[6], 0: not shifted)
        /// </summary>
        private int Em4325Spi(byte[] prms, List<byte> data)
        {
            ulong bits = 0;
            for (int i = 10; i < prms.Length; i++)
                bits = bits << 8 | prms[i];
            bits >>= prms[6] == 0 ? 0 : 8 - prms[6];
            if (!IsHandleOfOpenedTag((int)(bits & 0xFFFF)) || m_OpenedTag.Get("PROM") == null)
                return NoTagUhf;
            byte spi = (byte)(bits >> 16);
            byte[] miso = new byte[0];
            if ((spi & 0xE0) == 0x40)
                m_AdcValue = m_OpenedTag.GetBytes((spi & 0x10) == 0 ? "D1" : "D2");
            else if (spi == 0x00)
            {
                miso = m_AdcValue ?? new byte[3];
                m_AdcValue = null;
            }
            else if ((spi & 0xF0) == 0xA0)
                miso = m_OpenedTag.GetBytes("PROM").Skip((spi & 0x0E)).Take(2).ToArray();
            else if (spi != 0x1E)
                return NoTagUhf;
            int count = (prms[9] >> 2) & 0x03;
            data.AddRange(miso.Concat(new byte[3]).Take(count));
            data.AddRange(m_Handle);
            return 0;
        }

        /// <summary>ISO18000-6C SPI to a BME280: [00, 2n][byte clocked during the address][registers from addr]</summary>
        private int Iso18000Spi(byte[] prms, List<byte> data)
        {
            if (!IsHandleOfOpenedTag(prms[2] << 8 | prms[3]) || !m_OpenedTag.Fields.Keys.Any(k => k.StartsWith("REG")))
                return NoTagUhf;
            byte[] registers = Registers(m_OpenedTag);
            byte address = prms[7];
            int count = 2 * (prms[9] << 8 | prms[10]);
            data.Add(0x00);
            data.Add((byte)count);
            data.Add(0x00);
            if ((address & 0x80) == 0)
                registers[address | 0x80] = prms[8];
            for (int i = 1; i < count; i++)
                data.Add((address & 0x80) == 0 ? (byte)0x00 : registers[(address + i - 1) & 0xFF]);
            return 0;
        }

        /// <summary>The registers of a tag: REGxx= bytes from address xx on, written ones kept</summary>
        private byte[] Registers(SimulatedTag _tag)
        {
            byte[] registers;
            if (!m_Registers.TryGetValue(_tag, out registers))
            {
                registers = new byte[256];
                foreach (string key in _tag.Fields.Keys.Where(k => k.StartsWith("REG")))
                    _tag.GetBytes(key).CopyTo(registers, Convert.ToInt32(key.Substring(3), 16));
                m_Registers[_tag] = registers;
            }
            return registers;
        }

        #endregion
    }
}
