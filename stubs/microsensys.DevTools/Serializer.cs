// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): XML files of objects.
using System;
using System.IO;
using System.Xml.Serialization;

namespace microsensys.DevTools
{
    public static class Serializer
    {
        public static class XML
        {
            public static bool SaveToXML<T>(string _path, T _object)
            {
                string message;
                return SaveToXML<T>(_path, _object, out message);
            }

            /// <summary>Writes the object as XML; false and the reason in _message when it fails.</summary>
            public static bool SaveToXML<T>(string _path, T _object, out string _message)
            {
                try
                {
                    _path = Folder.ToLocalPath(_path);
                    string folder = Path.GetDirectoryName(_path);
                    if (!string.IsNullOrEmpty(folder))
                        Directory.CreateDirectory(folder);
                    using (StreamWriter writer = new StreamWriter(_path))
                        new XmlSerializer(typeof(T)).Serialize(writer, _object);
                    _message = "";
                    return true;
                }
                catch (Exception ex)
                {
                    _message = ex.Message;
                    return false;
                }
            }

            /// <summary>Reads the object from an XML file; false when the file is missing or unreadable.</summary>
            public static bool LoadFromXML<T>(string _path, out T _object)
            {
                _object = default(T);
                _path = Folder.ToLocalPath(_path);
                if (!System.IO.File.Exists(_path))
                    return false;
                try
                {
                    using (StreamReader reader = new StreamReader(_path))
                        _object = (T)new XmlSerializer(typeof(T)).Deserialize(reader);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            /// <summary>Settings of an application: one XML file per type under the user's application-data folder.</summary>
            public static class SaveSettings
            {
                public static string GetPath<T>(string _appName)
                {
                    return Path.Combine(Folder.SpecialFolders.MicrosensysAppData, Folder.ToLocalPath(_appName), typeof(T).Name + ".xml");
                }

                public static bool Load<T>(string _appName, out T _settings)
                {
                    return LoadFromXML<T>(GetPath<T>(_appName), out _settings);
                }

                public static bool Save<T>(string _appName, T _settings)
                {
                    return SaveToXML<T>(GetPath<T>(_appName), _settings);
                }
            }
        }
    }
}
