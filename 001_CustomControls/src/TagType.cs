using System;

namespace CustomControls
{
    /// <summary>
    /// Utilities regarding transponder types according to uid
    /// </summary>
    public static class TagType
    {
        /// <summary>
        /// Needs at least 7 bytes; byte 6 equal to 8 matches case 8 in getTAGISOTypeFlag.
        /// </summary>
        public static Boolean is_iIDF(byte[] UID)
        {
            if (UID[6] == 8) return true;
            return false;
        }

        /// <summary>
        /// Byte 6 selects the family; branches also read bytes 4, 5 or 7, so the UID needs at least
        /// 8 bytes.
        /// </summary>
        public static byte getTAGISOTypeFlag(byte[] UID)
        {
            switch (UID[6])
            {
                /// ICODE
                case 4:
                    switch (UID[5])
                    {
                        case 1: return UID[4] == 0x00 ? (byte)0x00 : (byte)0x02; // ICODE SLI non-S will sometimes not response for rssi command --> change datarate 2
                        case 2: return ((UID[4] & 0x10) != 0) ? (byte)0x02 : (byte)0x00; // 10h is SLI and 00h is SLI-S
                        case 3: return ((UID[4] & 0x10) != 0) ? (byte)0x02 : (byte)0x00; // 10h is SLI-L (or ICODE 1) and 00h is SLI-L-S
                        default: return 0x00; // ICODE 1 is 26/52 (default 0x00)
                    }

                /// TI and LEGIC
                case 5: return (UID[7] == 0x60) ? (byte)0xA0 : (byte)0x10; // Jewel TI otherwise Legic Prime

                case 7: return 0x01; // Tag-it HF
                case 8: return 0x81; // iIDF
                case 22: // Assume P250 as PicoTag identifier starts in MiC
                    // Bits 2 to 6 of byte 5, e.g. 0x28 gives 0x0A.
                    switch ((UID[5] >> 2) & 0x1F)
                    {
                        case 0x0A: return 0x01;
                        case 0x09: return 0x01;
                        default: return 0x81;  // Specific for iIDF and PicoTag
                    }

                case 54: return 0x41; // iIDG
                default: return 0x01; // 26/52
            }
        }
    }
}
