/*
 * Keeps the loaded datasets, a 1-based pointer that picks one of them by its DatasetNumber, and
 * the names of the last loaded files. The pointer is mirrored into the TextBox handed to the
 * constructor. It starts at 0, so no dataset is selected until a valid value is assigned.
 */
using System;
using System.Collections.Generic;
using microsensys.DevTools;
using System.Windows.Controls;
using TextDemoControl.Settings;

namespace TextDemoControl.Variables
{
    public class DatasetParameters
    {
        public List<DataSet> DatasetList;
        public uint DatasetPointer
        {
            get { return this.m_datasetPointer; }
            set
            {
                // The value is a uint, so this only rejects 0; the text box is left untouched in
                // that case.
                if (value <= 0) return; //never below 1
                if (this.DatasetList == null) return; //return if list is empty
                if (this.DatasetList.Count == 0) return; //return if list is empty
                // An out-of-range value keeps the old pointer, but the text box is still rewritten
                // with it; for example, with 3 datasets and a pointer of 2, assigning 5 leaves 2
                // shown.
                if (value <= this.DatasetList.Count) this.m_datasetPointer = value; //setup new pointer if range is valid

                //update dataset number in text box
                if (this.m_currentDatasetTextBox != null)
                    this.m_currentDatasetTextBox.Text = string.Format("{0}", m_datasetPointer);
            }
        }
        private uint m_datasetPointer;

        public string LastLoadedFile;
        public string LastLoadedDatasetFile;

        public bool DatasetsPresent { get { return this.DatasetList != null && this.DatasetList.Count > 0; } }

        public DataSet CurrentDataset
        {
            // Returns null when no dataset carries the pointer's number, for example while the
            // pointer is still 0.
            get { return this.DatasetList.Find(set => set.DatasetNumber == this.DatasetPointer); }
        }

        private TextBox m_currentDatasetTextBox;

        public DatasetParameters(TextBox _currentDatasetTextBox)
        {
            this.DatasetList = new List<DataSet>();
            this.m_datasetPointer = 0;
            this.LastLoadedDatasetFile = "";
            this.LastLoadedFile = "";
            
            this.m_currentDatasetTextBox = _currentDatasetTextBox;
        }
    }
}
