// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here).
using System;

namespace microsensys.DevTools.Communication.InterfaceControl
{
    /// <summary>What the worker tells when it has identified the reader.</summary>
    public class ReaderInformationEventArgs : EventArgs
    {
        public ReaderState readerState;
        public int readerIDAsInteger;
        public int hardwareConfig;
        public int hardwareIndex;
        public int firmwareConfig;
        public int firmwareIndex;
    }
}
