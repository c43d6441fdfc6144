/*
 * Defines bit masks as static 32-bit values on a struct. Each mask sets exactly one bit, so
 * several can be combined with bitwise OR and tested with bitwise AND in a single UInt32.
 */
using System;

namespace CustomControls.MaskControls
{
    public struct MaskValues
    {
        #region ==== FIELDS ====

        public static UInt32 Mask_ISO15693 = 0x00000001;
        public static UInt32 Mask_iIDL = 0x00000002;
        public static UInt32 Mask_iIDD = 0x00000004;
        public static UInt32 Mask_iIDG = 0x00000008;
        public static UInt32 Mask_ARIO = 0x00000010;
        public static UInt32 Mask_ICODE = 0x00000020;
        public static UInt32 Mask_LEGIC = 0x00000040;

        /// <summary>
        /// The values run from 0x01 to 0x40, then continue from 0x100, so no mask here uses 0x80.
        /// </summary>
        public static UInt32 Mask_ISO14443A = 0x00000100;

        public static UInt32 Mask_PICOTAG = 0x00000200;

        public static UInt32 Mask_IIDP = 0x00000400;

        public static UInt32 Mask_ISO14443B = 0x00000800;

        #endregion ==== FIELDS ====

    }
}
