/*
 * Record of one transponder operation for logging: transponder, time, configuration and dataset
 * used, plus one FieldInfo per memory field with its position, contents and lock state.
 */
using System;
using System.Collections.Generic;

namespace TextDemoControl.Logging
{
    public class xmlLogging
    {
        public string TransponderID;
        public DateTime Timestamp;
        public string ConfigFileName;
        public uint DatasetNumber;
        /// <summary>
        /// Not set by the constructor, so it stays null unless assigned.
        /// </summary>
        public string DatasetsFileName;
        public uint SystemMask;
        public string OperationType;
        public int ReaderID;

        public List<FieldInfo> FieldList;

        public xmlLogging()
        {
            TransponderID = "";
            Timestamp = DateTime.Now;
            ConfigFileName = "";
            SystemMask = 0;
            OperationType = "";
            ReaderID = 0;
            FieldList = new List<FieldInfo>();
            DatasetNumber = 0;
        }

    }

    public class FieldInfo
    {
        public string Description;
        public int From;
        public int Length;
        public string Content;
        public string BytesHex;

        /// <summary>
        /// The attribute is only metadata for serializers; the field starts false because that is
        /// the bool default.
        /// </summary>
        [System.ComponentModel.DefaultValue(false)]
        public bool Locked;

        public FieldInfo() { }


    }
}
