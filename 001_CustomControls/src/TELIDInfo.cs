/*
 * Container describing a tag: product and version codes, type, name, a calibration object, and
 * lists for value descriptions, values and timestamps, all initialised to zero or empty so that
 * none is null.
 */
using System.Collections.Generic;


namespace CustomControls
{
    public class TELIDInfo
    {
        public byte ProductCode;
        public int TagType;
        public string ProductName;
        public int NumberOfValues;
        public byte VersionCode;
        public object Calibration;
        public List<ValuesDescriptions> descriptionList;
        public List<double> valuesList;
        public List<string> timestamp; 

       public TELIDInfo()
        {
            ProductCode = 0x00;
            TagType = 0;
            ProductName = "";
            NumberOfValues = 0;
            VersionCode = 0x00;
            Calibration = new object();
            descriptionList = new List<ValuesDescriptions>();
            valuesList = new List<double>();
            timestamp = new List<string>(); 
            
        }
    }
}
