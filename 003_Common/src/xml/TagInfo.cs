/*
 * Builds a transponder record for the XML file from the values a ScanControl shows, copying the
 * timestamps and turning each RssiValueInfo into an RssiInfo.
 */
using System;
using System.Collections.Generic;
using CustomControls;

namespace ScanDemoControl.xml
{
    public partial class TagInfo
    {
        /// <summary>
        /// Takes the values shown by a ScanControl
        /// </summary>
        public TagInfo(UInt32 _numberOfScans, String _tagID, String _tagType, List<DateTime> _timestamps, List<RssiValueInfo> _rssiValues)
            : this()
        {
            NumberOfScans = _numberOfScans;
            TagID = _tagID;
            TagType = _tagType;
            // this() has created empty lists, so both lists hold exactly the passed entries.
            Timestamps.AddRange(_timestamps);
            foreach (RssiValueInfo rssi in _rssiValues)
                RSSIvalues.Add(new RssiInfo { AntNumber = rssi.AntNumber, Value = rssi.Value });
        }
    }
}
