/*
 * Persisted application settings: view mode, the configured read/write fields, the last loaded
 * configuration and dataset files, the last selected dataset and the datasets themselves. Each
 * type exposes public fields and a parameterless constructor, the shape XmlSerializer needs, and
 * the constructors create empty lists so a fresh object has no null collections.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using CustomControls.MemoryControls;


namespace TextDemoControl.Settings
{
    public class TextDemoSettings
    {
        public Boolean AdvancedView;
        public List<RWControlInfo> ListOfControlInfo;
        public string LastLoadedConfigFileName;
        /// <summary>
        /// Not set by the constructor, so it is null until assigned.
        /// </summary>
        public string LastLoadedDatasetFileName;
        public uint LastSelectedDataset;
        public List<DataSet> Datasets;

        public TextDemoSettings()
        {
            AdvancedView = true;
            ListOfControlInfo = new List<RWControlInfo>();
            LastLoadedConfigFileName = "";
            LastSelectedDataset = 0;
            Datasets = new List<DataSet>();
        }
    }

    public class RWControlInfo
    {
        public string OperationTitle;
        public Boolean IsSelectedToExecute;
        public int RWFrom;
        public int RWLength;
        public RWOperations Operation;
        public Formats Format;
        public string Contents;
        public Boolean IsFixedField;

        /// <summary>
        /// Defaults describe an unselected, empty write field at address 0 with length 2 in HEX
        /// format.
        /// </summary>
        public RWControlInfo()
        {
            OperationTitle = "";
            IsSelectedToExecute = false;
            RWFrom = 0x00;
            RWLength = 0x02;
            Operation = RWOperations.WRITE;
            Format = Formats.HEX;
            Contents = "";
            IsFixedField = false;
        }

        public RWControlInfo(RWOperations _operation, string _operationTitle, int _from,
           int _length, Boolean _isSelected, Formats _format, string _contents, Boolean _fixedField)
        {
            OperationTitle = _operationTitle;
            IsSelectedToExecute = _isSelected;
            RWFrom = _from;
            RWLength = _length;
            Operation = _operation;
            Format = _format;
            Contents = _contents;
            IsFixedField = _fixedField;
        }

    }

    /// <summary>
    /// One numbered list of content strings; DatasetNumber stays 0 unless the numbered constructor
    /// is used.
    /// </summary>
    public class DataSet
    {
        public uint DatasetNumber;
        public List<string> ContentList;

        public DataSet()
        {
            DatasetNumber = 0;
            ContentList = new List<string>();
        }

        public DataSet(uint _datasetNumber)
        {
            DatasetNumber = _datasetNumber;
            ContentList = new List<string>();
        }
    }
}
