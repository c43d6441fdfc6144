// Stand-in for the maker's reader library microsensys.DevTools (cannot be had here): the simulated field,
// i.e. the reader and the transponders in front of it, read from a plain text file (see SimulatedField.txt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace microsensys.DevTools.Simulation
{
    public class SimulatedField
    {
        /// <summary>Environment variable that points at another field file.</summary>
        public const string EnvironmentVariable = "IID_SIMULATED_FIELD";

        public Dictionary<string, string> Reader = new Dictionary<string, string>();
        public List<SimulatedTag> Tags = new List<SimulatedTag>();

        /// <summary>The path to use: IID_SIMULATED_FIELD, else SimulatedField.txt beside this assembly.</summary>
        public static string DefaultPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(EnvironmentVariable);
                if (!string.IsNullOrEmpty(path))
                    return path;
                return Path.Combine(Path.GetDirectoryName(typeof(SimulatedField).Assembly.Location) ?? AppContext.BaseDirectory, "SimulatedField.txt");
            }
        }

        /// <summary>Reads the field file: '#' comments, blank lines ignored, "KIND KEY=VALUE ..." lines.</summary>
        public static SimulatedField Load(string path)
        {
            SimulatedField field = new SimulatedField();
            foreach (string rawLine in System.IO.File.ReadAllLines(path))
            {
                string line = rawLine;
                int comment = line.IndexOf('#');
                if (comment >= 0)
                    line = line.Substring(0, comment);
                string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length == 0)
                    continue;
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string token in tokens.Skip(1))
                {
                    int eq = token.IndexOf('=');
                    if (eq <= 0)
                        throw new FormatException("Not KEY=VALUE: " + token);
                    values[token.Substring(0, eq).ToUpperInvariant()] = token.Substring(eq + 1);
                }
                switch (tokens[0].ToUpperInvariant())
                {
                    case "READER":
                        field.Reader = values;
                        break;
                    case "TAG":
                        field.Tags.Add(new SimulatedTag(values));
                        break;
                    default:
                        throw new FormatException("Unknown line kind: " + tokens[0]);
                }
            }
            return field;
        }

        /// <summary>A READER value, or def when missing.</summary>
        public string GetReader(string key, string def)
        {
            string value;
            return Reader.TryGetValue(key, out value) ? value : def;
        }

        /// <summary>A READER number (decimal), or def when missing.</summary>
        public int GetReaderInt(string key, int def)
        {
            string value;
            return Reader.TryGetValue(key, out value) ? int.Parse(value) : def;
        }

        /// <summary>A READER HEX value as bytes, or null when missing.</summary>
        public byte[] GetReaderBytes(string key)
        {
            string value;
            return Reader.TryGetValue(key, out value) ? Converter.HEXString.ToByteArray(value) : null;
        }
    }

    public class SimulatedTag
    {
        public Dictionary<string, string> Fields;

        public SimulatedTag(Dictionary<string, string> fields)
        {
            Fields = fields;
        }

        /// <summary>The value of a key, null if missing.</summary>
        public string Get(string key)
        {
            string value;
            return Fields.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>A HEX value as bytes, null if missing.</summary>
        public byte[] GetBytes(string key)
        {
            string value = Get(key);
            return value == null ? null : Converter.HEXString.ToByteArray(value);
        }

        /// <summary>Changes a HEX value in memory only (the file stays as it is).</summary>
        public void SetBytes(string key, byte[] value)
        {
            Fields[key] = Converter.HEXString.FromByteArray(value);
        }

        /// <summary>The antenna the tag lies on (ANT=, default 1).</summary>
        public int Antenna
        {
            get { string ant = Get("ANT"); return ant == null ? 1 : int.Parse(ant); }
        }

        /// <summary>UHF tags have EPC=, HF tags UID=.</summary>
        public bool IsUHF { get { return Get("EPC") != null; } }
    }
}
