
/*
 * UHF scan types; with no explicit values, the eight members take 0 through 7.
 */
namespace CustomControls
{
    public enum UHFScanType
    {
        Ant_PC_RSSI,
        Ant_PC,
        Ant,
        Standard,
        Unknown,
        Ext_Ant_RSSI_PC_EPC,
        Ext_Ant_RSSI_PC_EPC_TID,
        Ext_Ant_RSSI_TID
    }
}
