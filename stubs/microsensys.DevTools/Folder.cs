// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): folders and files.
using System;
using System.IO;

namespace microsensys.DevTools
{
    public static class Folder
    {
        public static class SpecialFolders
        {
            /// <summary>The user's documents folder.</summary>
            public static string Personal
            {
                get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify); }
            }

            /// <summary>"Documents/microsensys/", with a trailing separator.</summary>
            public static string MicrosensysDocuments
            {
                get { return Path.Combine(Personal, "microsensys") + Path.DirectorySeparatorChar; }
            }

            /// <summary>"Documents/microsensys/app" (no trailing separator).</summary>
            public static string getMicrosensysDocumentsFolder(string _appName)
            {
                return MicrosensysDocuments + ToLocalPath(_appName);
            }

            /// <summary>"AppData/microsensys": where settings and traces go.</summary>
            public static string MicrosensysAppData
            {
                get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "microsensys"); }
            }
        }

        public static bool Exists(string _path)
        {
            return Directory.Exists(ToLocalPath(_path));
        }

        /// <summary>Creates the folder (and its parents); false when that fails.</summary>
        public static bool Create(string _path)
        {
            try
            {
                Directory.CreateDirectory(ToLocalPath(_path));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>The program writes paths with '\'; elsewhere than on Windows they become the local separator.</summary>
        internal static string ToLocalPath(string _path)
        {
            return _path.Replace('\\', Path.DirectorySeparatorChar);
        }
    }

    public static class File
    {
        public static bool Exists(string _path)
        {
            return System.IO.File.Exists(Folder.ToLocalPath(_path));
        }
    }
}
