/*
 * Root of a saved log: reader and sensor header strings plus the list of measurements. The
 * constructor sets every string and the list to empty, so nothing is null when serialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Documents;

namespace CustomControls
{
    // class for the complete savefile
    public class TELIDLogInfo
    {
        public string SerialNumber;
        public string ProductInfo;
        public string Type;
        public string SaveTime;
        public string ReaderID;
        /// <summary>
        /// An empty value is the default, so XmlSerializer leaves the element out.
        /// </summary>
        [DefaultValue("")]
        public string CalibrationTime;

        public List<Measurement> ValueList;

        public TELIDLogInfo()
        {
            this.SerialNumber = "";
            this.ProductInfo = "";
            this.Type = "";
            this.SaveTime = "";
            this.ReaderID = "";
            this.CalibrationTime = "";
            this.ValueList = new List<Measurement>();
        }
    }
}
