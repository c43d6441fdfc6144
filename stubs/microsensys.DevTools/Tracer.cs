// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the trace log
// (one text file per application under AppData/microsensys/<app>/trace.log, lines appended).
using System;
using System.IO;

namespace microsensys.DevTools
{
    public static class Tracer
    {
        private static readonly object m_lock = new object();
        private static string m_path;

        public static void Initialize(string _appName)
        {
            lock (m_lock)
            {
                m_path = Path.Combine(Folder.SpecialFolders.MicrosensysAppData, Folder.ToLocalPath(_appName), "trace.log");
            }
            WriteLine("Tracer initialized");
        }

        public static void WriteLine(string _text)
        {
            WriteLine("", _text);
        }

        public static void WriteLine(string _category, string _text)
        {
            lock (m_lock)
            {
                if (m_path == null)
                    return;
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(m_path));
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + (_category == "" ? "" : "[" + _category + "] ") + _text;
                    System.IO.File.AppendAllText(m_path, line + Environment.NewLine);
                }
                catch (IOException)
                {
                    // a trace line that can't be written is dropped; tracing never stops the program
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }

        public static void WriteCMD_Result(byte _result, string _operationName)
        {
            WriteLine(string.Format("CMD \"{0}\" result 0x{1:X2}", _operationName, _result));
        }

        public static void Dispose()
        {
            WriteLine("Tracer disposed");
            lock (m_lock)
            {
                m_path = null;
            }
        }
    }

    public static class Version
    {
        /// <summary>Version of this library.</summary>
        public static string GetDevToolsVersion
        {
            get { return typeof(Version).Assembly.GetName().Version.ToString(); }
        }
    }
}
