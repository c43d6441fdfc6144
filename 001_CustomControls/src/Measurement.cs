/*
 * Data classes for one logged measurement: a numbered, timestamped reading with an antenna number,
 * an RSSI in dBm and any number of axis/value/unit entries, shaped for XML serialization.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CustomControls
{
    // Measurement with more Values
    public class Measurement
    {
        public int Num;
        public string Timestamp;
        public int AntNumber;
        /// <summary>
        /// NaN marks a reading with no RSSI; the value is written as element RSSI_dBm.
        /// </summary>
        [DefaultValue(double.NaN)]
        [XmlElement("RSSI_dBm")]
        public double RSSIvalue;
        public List<ValueInfo> Values;

        /// <summary>
        /// Every other constructor chains here, so Values is never null and RSSIvalue stays NaN
        /// unless an RSSI is given.
        /// </summary>
        public Measurement()
        {
            this.Num = 0;
            this.Timestamp = "";
            this.AntNumber = 0;
            this.Values = new List<ValueInfo>();
            this.RSSIvalue = double.NaN;
        }

        public Measurement(int _num, string _timestamp) : this()
        {
            this.Num = _num;
            this.Timestamp = _timestamp;
        }

        public Measurement(int _num, string _timestamp, int _antNum, double _rssi) : this()
        {
            this.Num = _num;
            this.AntNumber = _antNum;
            this.Timestamp = _timestamp;
            this.RSSIvalue = _rssi;
        }

        /// <summary>
        /// Appends in call order; the list keeps duplicate entries for the same axis.
        /// </summary>
        public void AddValue(string _axis, double _value, string _unit)
        {
            this.Values.Add(new ValueInfo(_axis, _value, _unit));
        }
    }

    // Measurement Class
    public class ValueInfo
    {
        public string Axis;
        public double Value;
        public string Unit;

        /// <summary>
        /// The parameterless constructor lets XmlSerializer create entries when reading a file
        /// back.
        /// </summary>
        public ValueInfo()
        {
            this.Axis = "";
            this.Value = 0;
            this.Unit = "";
        }

        public ValueInfo(string _axis, double _value, string _unit) : this()
        {
            this.Axis = _axis;
            this.Value = _value;
            this.Unit = _unit;
        }
    }
}
