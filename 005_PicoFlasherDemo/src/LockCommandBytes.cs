/*
 * Holds the command codes for setting the option flag and locking blocks on ISO15693 tags, as
 * single bytes for the v3 protocol and as byte arrays taken from the iIDv4 command tables for v4.
 */
using iIDv4 = microsensys.DevTools.Communication.Protocols.iIDv4;


namespace TextDemoControl
{
    public struct LockCommandBytes
    {  
        //ISO15693 v3
        public static byte ISO15693_SetOptionFlag_CMD = 0x21;
        public static byte ISO15693_LockBlock_CMD = 0x62;

        //ISO15693 v4
        public static byte[] v4_ISO15693_SetOptionFlag_CMDs = iIDv4.Reader_CMDs.GetSetOptionflag;
        public static byte[] v4_ISO15693_LockBlock_CMDs = iIDv4.HF_CMDs.LockBlock_ISO15693;
    }
}
