/*
 * Declares the fixed text labels for the steps of tag scanning, reading, writing and locking, with
 * one struct of const strings per procedure. It also declares an enum naming five kinds of
 * background operation and, in the partial TextUserControl, a version field and delegate types.
 * Each private delegate takes a CommandResultEventArgs, while the public ForceRemoveEventHandler
 * passes only the sender.
 */
using System.Windows;
using System.Windows.Controls;

using microsensys.DevTools.Communication;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication.Protocols;


using CustomControls;
using GlobalSettings;

namespace TextDemoControl
{
    /// <summary>
    /// Labels for the reader detection sequence (reader ID, hardware info, mode, antenna info),
    /// antenna selection and one search per transponder family. Being const, their values are
    /// compiled into every place that uses them.
    /// </summary>
    public struct ScanCommandNames
    {
        public const string ReadReaderID = "reading Reader-ID";
        public const string GetHwInfo = "get HW Information";
        public const string GetReaderMode = "get Reader Mode";
        public const string GetAntennaInfo = "get Antenna Info";

        public const string StopScript = "Stop Script";
        public const string ReaderDetectProcedureCompleted = "reader Detected";

        public const string SelectAntenna = "select IND 0906 Antenna_";
        public const string SelectCompleted = "select IND 0906 Antenna completed";
        
        public const string ISO15693Search = "search for ISO15693 transponder";
        public const string iIDLSearch = "search for iID-L transponder";
        public const string iIDDSearch = "search for iID-D transponder";
        public const string iIDGSearch = "search for iID-G transponder";
        public const string ARIOSearch = "search for 64Bit RO transponder";
        public const string ICODESearch = "search for ICODE transponder";
        public const string LEGICSearch = "search for LEGIC transponder";

        public const string ISO14443ASearch = "search for ISO14443-A transponder";
        public const string PicoTAGSearch = "search for inside contactless pico-TAG transponder";
        public const string ISO14443BSearch = "search for ISO14443-B transponder";
        public const string EPCSearch = "search for UHF transponder";

        public const string EPCSearch_withAnt = "search for UHF transponder IND0906";
        public const string EPCSearch_withAntPC = "search for UHF transponder extended";
     }

    /// <summary>
    /// Labels for read steps. ISO15693SetOptionFlag has exactly the same text as the members of the
    /// same name in WriteCommandNames and LockCommandNames, so the string alone does not show which
    /// group a step belongs to.
    /// </summary>
    public struct ReadCommandNames
    {
        public const string ReadLAST = "reading last block needed";
        public const string ReadCOMPLETE = "read procedure complete";
        public const string ReadOK_StartCheck = "read complete. Starting check";

        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693ReadBlock = "reading ISO15693 block";
        public const string ISO15693ReadBlockAddressed = "reading ISO15693 block addressed";
        public const string IIDLReadBlock64 = "reading iID-L block 64";
        public const string IIDDReadBlock = "reading iID-D block";
        public const string IIDGReadBlock16 = "reading iID-G block 16";
        public const string ICODEReadData = "reading ICODE data";
        public const string ISO14443AReadBlock16 = "reading ISO14443-A block 16";
        public const string PicoTAGReadBlock8 = "reading PicoTAG block 8";
        public const string PicoTAGReadConfig = "reading PicoTAG config block (3)";
        public const string ISO14443BReadBlock32 = "reading ISO14443-B block 32";
        public const string UHFReadWords = "reading EPC UHF words";
    }

    /// <summary>
    /// Write steps also include read-labelled entries. PicoTAGReadConfig here has text identical to
    /// ReadCommandNames.PicoTAGReadConfig.
    /// </summary>
    public struct WriteCommandNames
    {
        public const string ReadBeforeWrite_FirstBytesOfBlock = "reading offset bytes";
        public const string ReadBeforeWrite_LastBytesOfBlock = "reading bytes to complete block";
        public const string WriteLAST = "writing last block needed";

        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693WriteBlock = "writing ISO15693 block";
        public const string ISO15693WriteBlockAddressed = "writing ISO15693 block addressed";
        public const string IIDLWriteBlock64 = "writing iID-L block 64";
        public const string IIDDWriteBlock = "writing iID-D block";
        public const string IIDGWriteBlock16 = "writing iID-G block 16";
        public const string ICODEWriteData = "writing ICODE data";
        public const string ISO14443AWriteBlock4 = "writing ISO14443-A block 4";
        public const string PicoTAGWriteBlock8 = "writing PicoTAG block 8";
        public const string PicoTAGReadConfig = "reading PicoTAG config block (3)";
        public const string ISO14443BWriteBlock32 = "writing ISO14443-B block 32";
        public const string UHFWriteWord = "writing EPC UHF word";
    }

    /// <summary>
    /// LockNotSupported and LockCOMPLETED are outcome labels, while the remaining members name
    /// individual lock steps.
    /// </summary>
    public struct LockCommandNames
    {
        public const string LockNotSupported = "lock is not possible with this TAG";
        public const string LockCOMPLETED = "lock completed";

        public const string ISO15693SetOptionFlag = "setting ISO15693 Option Flag";
        public const string ISO15693Lock = "locking ISO15693 block";
        public const string PicoTAGWriteConfig = "writing PicoTAG config block (3)";
        public const string PicoTAGLockBlock = "locking PicoTAG block";
        public const string IIDGLockBlock = "locking iID-G block";
    }

    /// <summary>
    /// Explicit values 0 to 4 fix each member's integer, so casts to and from int stay the same
    /// even if members are reordered.
    /// </summary>
    public enum ThreadOperations
    {
        SEARCHING_TAG = 0,
        READING_TAG = 1,
        WRITING_TAG = 2,
        /// <summary>
        /// Kept separate from READING_TAG, with its own matching ReadToCompareEventHandler
        /// delegate.
        /// </summary>
        READING_TO_COMPARE = 3,
        LOCKING = 4
    }

    public partial class TextUserControl : UserControl
    {
        /// <summary>
        /// A static field rather than a const, so it can be reassigned at run time and is read when
        /// used instead of being compiled into callers.
        /// </summary>
        public static string APPLICATION_VERSION = "1.4.35";

        /// <summary>
        /// Public, unlike the other delegates, and it carries no CommandResultEventArgs, only the
        /// sender.
        /// </summary>
        public delegate void ForceRemoveEventHandler(object sender);

        /// <summary>
        /// All five private delegates share one signature, so any matching method converts to each
        /// of them. Their distinct types still keep handlers for different operations from being
        /// assigned to one another.
        /// </summary>
        private delegate void LockEventHandler(CommandResultEventArgs e);
        private delegate void ReadOperationEventHandler(CommandResultEventArgs e);
        private delegate void ReadToCompareEventHandler(CommandResultEventArgs e);
        private delegate void TransponderFoundEventHandler(CommandResultEventArgs e);
        private delegate void WriteOperationEventHandler(CommandResultEventArgs e);
    }
}
