/*
 * Holds the command codes used to read transponder IDs: single bytes per HF transponder family,
 * and byte arrays taken from the iIDv4 command tables for UHF EPC, HF UIDs, LEGIC and antenna
 * selection. All fields are static and assignable, so the struct carries no instance data.
 */
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace ScanDemoControl
{
    public struct ScanCommandBytes
    {
        public static byte getISO15693_UID_CMD = 0x20;      // ISO15693/18000_3M3
        public static byte getISO14443B_UID_CMD = 0xCB;     // ISO14443_2B
        public static byte getIIDL_UID_CMD = 0xA1;          // iID HFIL
        public static byte getARIO_UID_CMD = 0x8C;          // ARIO
        /// <summary>
        /// iID HFIC and PicoTAG share 0xB1, so this code alone does not tell these two families
        /// apart.
        /// </summary>
        public static byte getIIDG_UID_CMD = 0xB1;          // iID HFIC
        public static byte getICODE_UID_CMD = 0x31;         // ICODE 1 HFI1
        public static byte getPicoTAG_UID_CMD = 0xB1;       // PicoTAG HFIP
        public static byte getIIDD_UID_CMD = 0x88;          // iID HFI2
        public static byte getLEGIC_UID_CMD = 0x71;         // Legic Advant
        public static byte getISO14443A_UID_CMD = 0xC8;     // ISO14443_2A
        public static byte[] getUHF_EPC_CMDs = UHF_CMDs.ReadEPCCode;
        public static byte[] getHF_ISO15693_CMDs = HF_CMDs.ReadUID_ISO15693;
        public static byte[] getHF_ISO14443A_CMDs = HF_CMDs.ReadUID_ISO14443A;
        public static byte[] getHF_ISO14443B_CMDs = HF_CMDs.ReadUID_ISO14443B;
        public static byte[] getHF_iIDG_CMDs = HF_CMDs.ReadUID_iIDG;
        public static byte[] getLEGIC_UID_CMDs = LEGIC_CMDs.ReadUID_LEGIC_RF;
        public static byte[] setANTENNA = Reader_CMDs.SelectAntenna;
    }
}
