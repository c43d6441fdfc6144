// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): how to reach the reader,
// kept as XML under AppData/microsensys/ReaderConnection (the current settings and named profiles).
using System.IO;

namespace microsensys.DevTools.Communication
{
    public class ReaderConnectionSettings
    {
        private const string APP_NAME = "ReaderConnection";

        public static class InterfaceTypeEnum
        {
            public const short HF = 1356;
            public const short UHF = 868;
        }

        public static class PortTypeEnum
        {
            public const int Serial = 4;
            public const int PCan = 5;
            public const int Tcp = 6;
            public const int Udp = 7;
        }

        public static class ProtocolTypeEnum
        {
            public const int P3000 = 3;
        }

        /// <summary>1356 = HF, 868 = UHF</summary>
        public short InterfaceType = InterfaceTypeEnum.HF;
        public int PortType = PortTypeEnum.Serial;
        /// <summary>3 = 3000 protocol, 4 = iIDv4</summary>
        public int ProtocolType = ProtocolTypeEnum.P3000;
        public byte AutoOff;
        /// <summary>Mask of the HF tag systems to search for (CustomControls.MaskControls.MaskValues).</summary>
        public uint TagSystem = 0xFFFFFFFF;
        /// <summary>Antenna / bus address of a PCan, TCP or UDP reader in the low byte.</summary>
        public uint RemotePCanAddr;
        /// <summary>Name of the profile these settings came from, "" when none.</summary>
        public string ProfileName = "";

        public bool IsPCanReader { get { return PortType == PortTypeEnum.PCan; } }
        public bool IsTcpReader { get { return PortType == PortTypeEnum.Tcp; } }
        public bool IsUdpReader { get { return PortType == PortTypeEnum.Udp; } }

        public static bool ExistReaderConnectionSettings()
        {
            return System.IO.File.Exists(Serializer.XML.SaveSettings.GetPath<ReaderConnectionSettings>(APP_NAME));
        }

        /// <summary>The saved settings, or new default ones when none are saved.</summary>
        public static ReaderConnectionSettings Load()
        {
            ReaderConnectionSettings settings;
            if (!Serializer.XML.SaveSettings.Load<ReaderConnectionSettings>(APP_NAME, out settings))
                settings = new ReaderConnectionSettings();
            return settings;
        }

        public bool Save()
        {
            return Serializer.XML.SaveSettings.Save<ReaderConnectionSettings>(APP_NAME, this);
        }

        /// <summary>The settings of a profile (ProfileName set), or the current settings when there is no such profile.</summary>
        public static ReaderConnectionSettings LoadProfile(string _profileName)
        {
            ReaderConnectionSettings settings;
            if (!Serializer.XML.LoadFromXML<ReaderConnectionSettings>(GetProfilePath(_profileName), out settings))
                return Load();
            settings.ProfileName = _profileName;
            return settings;
        }

        public bool SaveAsProfile(string _profileName)
        {
            ProfileName = _profileName;
            return Serializer.XML.SaveToXML<ReaderConnectionSettings>(GetProfilePath(_profileName), this);
        }

        private static string GetProfilePath(string _profileName)
        {
            return Path.Combine(Folder.SpecialFolders.MicrosensysAppData, APP_NAME, "Profiles", _profileName + ".xml");
        }
    }
}

namespace microsensys.DevTools
{
    /// <summary>ProtocolType values: 3 = 3000 protocol, 4 = iIDv4.</summary>
    public enum ProtocolTypes
    {
        P3000 = 3,
        Pv4 = 4,
    }
}
