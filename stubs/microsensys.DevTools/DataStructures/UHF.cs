// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): UHF transponder codes.
// A code is the PC word (EPC Gen2: bits 15-11 UII length in words, bit 9 XPC follows, bit 8 toggle = ISO numbering
// with the AFI in the low byte) followed by the XPC words, if any, and the UII.
using System;
using System.Collections.Generic;
using System.Linq;
using microsensys.DevTools.Converter;

namespace microsensys.DevTools.DataStructures.UHF
{
    public class UHF_TagUII
    {
        /// <summary>AFI of the microsensys UIDs (the stand-in's choice): 6-bit ASCII group, code, version, serial.</summary>
        public const byte AFI_MSS = 0xA2;

        private readonly byte[] m_uii;

        public byte[] PC;
        /// <summary>First XPC word, null when the PC has no XPC indicator.</summary>
        public byte[] XPC_W1;
        /// <summary>Second XPC word, null when XPC_W1 has no extension bit.</summary>
        public byte[] XPC_W2;

        /// <summary>_pcUii = PC word, XPC words (if any), UII</summary>
        public UHF_TagUII(byte[] _pcUii)
        {
            if (_pcUii == null || _pcUii.Length < 2)
                throw new ArgumentException("PC word missing");
            PC = new byte[] { _pcUii[0], _pcUii[1] };
            int index = 2;
            if ((PC[0] & 0x02) != 0 && _pcUii.Length >= index + 2)
            {
                XPC_W1 = new byte[] { _pcUii[index], _pcUii[index + 1] };
                index += 2;
                if ((XPC_W1[0] & 0x80) != 0 && _pcUii.Length >= index + 2)
                {
                    XPC_W2 = new byte[] { _pcUii[index], _pcUii[index + 1] };
                    index += 2;
                }
            }
            int length = Math.Min((PC[0] >> 3) * 2, _pcUii.Length - index);
            m_uii = _pcUii.Skip(index).Take(length).ToArray();
        }

        /// <summary>The toggle bit is set: the UII is an ISO UID, its kind told by the AFI.</summary>
        public bool IsUID { get { return (PC[0] & 0x01) != 0; } }

        public byte AFI { get { return PC[1]; } }

        public bool IsMssUID { get { return IsUID && AFI == AFI_MSS; } }

        public byte[] GetUIIBytes()
        {
            return (byte[])m_uii.Clone();
        }

        public string GetStringHEX()
        {
            return HEXString.FromByteArray(m_uii);
        }

        public UHF_TagUID Get_UHF_TagUID()
        {
            return new UHF_TagUID(ASCII_6bit.ToASCIIString(m_uii, 0));
        }

        public UHF_TagUID_MSS Get_UHF_TagUID_MSS()
        {
            return new UHF_TagUID_MSS(ASCII_6bit.ToASCIIString(m_uii, 0));
        }

        /// <summary>The UID text of a UID, else the UII as HEX.</summary>
        public string GetDefaultTextRepresentation()
        {
            if (IsMssUID)
                return Get_UHF_TagUID_MSS().UIDString;
            if (IsUID)
                return Get_UHF_TagUID().UIDString;
            return HEXString.FromByteArray(m_uii, " ");
        }
    }

    /// <summary>An ISO UID in 6-bit ASCII.</summary>
    public class UHF_TagUID
    {
        public string UIDString;

        public UHF_TagUID(string _uid)
        {
            UIDString = _uid.TrimEnd();
        }
    }

    /// <summary>A microsensys UID: characters 0, 1, 2 = product group, code, version; the rest the serial number.
    /// UIDString is "group code version serial" (ScanControl reads the group and code from its last four parts).</summary>
    public class UHF_TagUID_MSS : UHF_TagUID
    {
        public char ProductGroup;
        public char ProductCode;
        public char ProductVersion;
        public string SerNum;

        public UHF_TagUID_MSS(string _uid)
            : base(_uid)
        {
            string uid = _uid.PadRight(3);
            ProductGroup = uid[0];
            ProductCode = uid[1];
            ProductVersion = uid[2];
            SerNum = uid.Substring(3).Trim();
            UIDString = string.Format("{0} {1} {2} {3}", ProductGroup, ProductCode, ProductVersion, SerNum);
        }
    }
}
