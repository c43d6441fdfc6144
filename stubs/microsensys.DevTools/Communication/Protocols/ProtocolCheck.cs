// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): unwrapping frames of
// PCan and UDP readers. The stand-in's InterfaceControl sends every frame unwrapped on every port type, so the
// command bytes of a frame are the frame itself.
using System.Collections.Generic;

namespace microsensys.DevTools.Communication.Protocols
{
    public static class ProtocolCheckPCan
    {
        /// <summary>The command frame inside a PCan frame.</summary>
        public static List<byte> GetCommandBytes(byte[] _pcanFrame)
        {
            return new List<byte>(_pcanFrame);
        }
    }

    public static class ProtocolCheckUdp
    {
        /// <summary>The PCan frame inside a UDP frame.</summary>
        public static byte[] GetPCanCommandBytes(byte[] _udpFrame)
        {
            return (byte[])_udpFrame.Clone();
        }
    }
}
