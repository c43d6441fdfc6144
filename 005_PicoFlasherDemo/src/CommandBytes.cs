/*
 * Collects the reader command codes the demo sends, split into three structs: finding a
 * transponder (scan), reading its memory and writing it. The single-byte fields each hold one
 * command code for a transponder family, named in the trailing comments. The byte-array fields
 * take their command sequences from the iIDv4 protocol tables UHF_CMDs, HF_CMDs, Reader_CMDs and
 * LEGIC_CMDs. All members are static, so callers use the structs by type name and never need an
 * instance.
 */
using microsensys.DevTools.Communication.Protocols.iIDv4;

namespace TextDemoControl
{
    /// <summary>
    /// Commands that identify a transponder: single codes per family, plus the iIDv4 read-UID and
    /// read-EPC sequences.
    /// </summary>
    public struct ScanCommandBytes
    {
        public static byte getISO15693_CMD = 0x20;      // ISO15693/18000_3M3
        public static byte getISO14443B_CMD = 0xCB;     // ISO14443_2B
        public static byte getIIDL_CMD = 0xA1;          // iID HFIL
        public static byte getARIO_CMD = 0x8C; 		// ARIO
        public static byte getIIDG_CMD = 0xB1; 		// iID HFIC
        public static byte getICODE_CMD = 0x31; 		// ICODE 1 HFI1
        public static byte getPicoTAG_CMD = 0xB1;       // PicoTAG HFIP
        public static byte getIIDD_CMD = 0x88;          // iID HFI2
        public static byte getLEGIC_CMD = 0x71;         // Legic Advant
        public static byte getISO14443A_CMD = 0xC8;     // ISO14443_2A
        public static byte[] getUHF_EPC_CMDs = UHF_CMDs.ReadEPCCode;
        public static byte[] getHF_ISO15693_CMDs = HF_CMDs.ReadUID_ISO15693;
        public static byte[] getHF_ISO14443A_CMDs = HF_CMDs.ReadUID_ISO14443A;
        public static byte[] getHF_ISO14443B_CMDs = HF_CMDs.ReadUID_ISO14443B;
        public static byte[] getHF_iIDG_CMDs = HF_CMDs.ReadUID_iIDG;
        public static byte[] getLEGIC_UID_CMDs = LEGIC_CMDs.ReadUID_LEGIC_RF;
     }

    /// <summary>
    /// Memory-read commands per family, matched field by field with WriteCommandBytes; the v4_
    /// arrays are the iIDv4 UHF word-read and ISO15693 block-read sequences.
    /// </summary>
    public struct ReadCommandBytes
    {
        /// <summary>
        /// Same value as WriteCommandBytes.ISO15693_SetOptionFlag_CMD, and
        /// v4_ISO15693_SetOptionFlag_CMDs below uses the same library member as its write
        /// counterpart.
        /// </summary>
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_ReadBlock_CMD = 0x41;
        public static byte ISO15693_ReadBlockAddressed_CMD = 0x43;
        public static byte ISO14443B_ReadBlock32_CMD = 0xD1; // Read32
        public static byte IIDL_ReadBlock64_CMD = 0xDF;      // Read64
        public static byte IIDG_ReadBlock16_CMD = 0x93; 	// Read16
        public static byte ICODE_ReadData_CMD = 0x31; 		// Read
        public static byte PicoTAG_ReadBlock8_CMD = 0xB7; 	// Read8
        public static byte IIDG_ReadBlock8_CMD = 0xB3;  	// Read8
        public static byte IIDD_ReadBlock_CMD = 0x82; 		// Read
        public static byte ISO14443A_ReadBlock16_CMD = 0xC9; // Read16
        public static byte[] v4_EPC_ReadWords_CMDs = UHF_CMDs.ReadWords;
        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_ReadBlock_CMDs = HF_CMDs.ReadBlock_ISO15693;
     }

    /// <summary>
    /// Memory-write commands, mirroring ReadCommandBytes; the v4_ arrays come from the iIDv4 UHF
    /// and HF write tables and the reader option-flag command.
    /// </summary>
    public struct WriteCommandBytes
    {
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_WriteBlock_CMD = 0x61;
        public static byte ISO15693_WriteBlockAddressed_CMD = 0x65;
        public static byte ISO14443B_WriteBlock32_CMD = 0xD0; // Write32
        public static byte IIDL_WriteBlock64_CMD = 0xDE;   	// Write64
        public static byte IIDG_WriteBlock16_CMD = 0x92; 	// Write16
        public static byte ICODE_WriteData_CMD = 0x30; 		// Write
        public static byte PicoTAG_WriteBlock8_CMD = 0xB6; 	// Write8
        public static byte IIDD_WriteBlock_CMD = 0x42; 		// Write
        public static byte ISO14443A_WriteBlock4_CMD = 0xCA; // Write4
        public static byte[] v4_EPC_WriteWord_CMDs = UHF_CMDs.WriteWord;
        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_WriteBlock_CMDs = HF_CMDs.WriteBlock_ISO15693;
     }

}
