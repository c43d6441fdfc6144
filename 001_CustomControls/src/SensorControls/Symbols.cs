/*
 * Static label prefixes shown before sensor values, such as "T = " for temperature; the fields are
 * mutable static strings, so assigning one changes the prefix for every later use.
 */
using System;

namespace CustomControls.SensorControls
{
    /// <summary>
    /// this struct is a collection of current used Symbols for the displayed values
    /// </summary>
    public struct Symbols
    {
        public static String Temperature = "T = "; 
        public static String Resistance = "R = "; 
        public static String Voltage = "V = ";     
        public static String Pressure = "p = "; 
        public static String Humidity = "RH = ";     
        public static String IO = "I/O: "; 
        public static String HumState = "RH Index = ";
        public static String xAxis = "x = ";
        public static String yAxis = "y = ";
        public static String zAxis = "z = ";
        public static String AverageValue = "rms = ";
        public static String Weight = "m = ";
        public static String Illuminance = "Ev = ";
        public static String UVindex = "UVI = ";
    }
}
