using System;
using System.Collections.Generic;

namespace ScanDemoControl.xml
{
    /// <summary>
    /// Content of the XML file saved by SCANdemo: the scan list
    /// </summary>
    public class XMLInfo
    {
        public String Name;
        public String ReaderID;
        public byte NumOfSelectedAntenna;
        public List<TagInfo> Transponders;

        public XMLInfo()
        {
            // Strings and lists start empty instead of null, so a new object can be filled or
            // written without null checks.
            Name = "";
            ReaderID = "";
            NumOfSelectedAntenna = 0;
            Transponders = new List<TagInfo>();
        }
    }

    /// <summary>
    /// One transponder of the scan list: how often and when it was found, with the RSSI values
    /// </summary>
    public partial class TagInfo
    {
        public UInt32 NumberOfScans;
        public String TagID;
        public String TagType;
        public List<DateTime> Timestamps;
        public List<RssiInfo> RSSIvalues;

        public TagInfo()
        {
            NumberOfScans = 0;
            TagID = "";
            TagType = "";
            // The TagInfo constructor that takes scan values calls this one first and relies on
            // these lists existing.
            Timestamps = new List<DateTime>();
            RSSIvalues = new List<RssiInfo>();
        }
    }

    /// <summary>
    /// RSSI value (dBm) and the Antenna where it was measured
    /// </summary>
    public class RssiInfo
    {
        public int AntNumber;
        public double Value;
    }
}
