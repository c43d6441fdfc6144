/*
 * Defines descriptive text constants for reader commands: identification and configuration
 * queries, a script stop, per-technology transponder searches, UHF inventory variants and antenna
 * selection. Each value is a const, so its text is copied into each referencing call site at build
 * time, and callers must be rebuilt when one changes.
 */
namespace ScanDemoControl
{
    /// <summary>
    /// Holds only constants and no instance data; every value here is distinct from the others.
    /// </summary>
    public struct ScanCommandNames
    {
        public const string ReadReaderID              = "reading Reader-ID";
        public const string GetHwInfo                 = "get HW Information";
        public const string GetReaderMode             = "get Reader Mode";
        public const string GetButtonMode             = "get Button Mode";
        public const string GetAntennaInfo            = "get Antenna Info";
        public const string GetUhfParameters          = "get UHF parameters";
        public const string StopScript                = "Stop Script";
        public const string ReaderDetectProcedureCompleted = "reader Detected";
        public const string ISO15693Search            = "search for ISO15693 transponder";
        public const string iIDLSearch                = "search for iID-L transponder";
        public const string iIDDSearch                = "search for iID-D transponder";
        public const string iIDGSearch                = "search for iID-G transponder";
        public const string ARIOSearch                = "search for 64Bit RO transponder";
        public const string ICODESearch               = "search for ICODE transponder";
        public const string LEGICSearch               = "search for LEGIC transponder";
        public const string ISO14443ASearch           = "search for ISO14443-A transponder";
        public const string PicoTAGSearch             = "search for inside contactless pico-TAG transponder";
        public const string ISO14443BSearch           = "search for ISO14443-B transponder";
        public const string EPCSearch                 = "search for UHF transponder";
        /// <summary>
        /// These three extend EPCSearch step by step, each adding one more field: Antenna, then PC,
        /// then RSSI.
        /// </summary>
        public const string EPCSearchExtended         = "search for UHF transponder and Antenna";
        public const string EPCSearchExtended_PC      = "search for UHF transponder, Antenna and PC";
        public const string EPCSearchExtended_PC_RSSI = "search for UHF transponder, Antenna, PC and RSSI";
        /// <summary>
        /// The extended inventory trio differs only in which identity data follows Ant and RSSI:
        /// PC+EPC, PC+EPC+TID, or TID alone.
        /// </summary>
        public const string EPCExtInventory_PC_EPC    = "Ext. search for Ant, RSSI, PC+EPC";
        public const string EPCExtInventory_PC_EPC_TID = "Ext. search for Ant, RSSI, PC+EPC+TID";
        public const string EPCExtInventory_TID       = "Ext. search for Ant, RSSI, TID";
        public const string SELECT_ANTENNA            = "select IND 0906 Antenna";
        /// <summary>
        /// Same text as SELECT_ANTENNA with " completed" appended.
        /// </summary>
        public const string SELECT_COMPLETED          = "select IND 0906 Antenna completed";
        public const string START_SEARCHING           = "start searching";
    }
}
