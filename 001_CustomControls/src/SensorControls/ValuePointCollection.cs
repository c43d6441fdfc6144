/*
 * Stores timestamped values in a DynamicDataDisplay RingArray, whose capacity is 20 unless another
 * size is passed to the constructor.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Common;

namespace CustomControls.SensorControls
{
    public class ValuePointCollection : RingArray<ValuePoint>
    {
        private const int TOTAL_POINTS = 20;
        public ValuePointCollection() : base(TOTAL_POINTS) { }
        public ValuePointCollection(int _totalPoints) : base(_totalPoints) { }
    }

    /// <summary>
    /// Pairs one measured value with the time it belongs to.
    /// </summary>
    public class ValuePoint
    {
        public DateTime Date { get; set; }
        public double Value { get; set; }
        public ValuePoint(double value, DateTime date)
        {
            Date = date;
            Value = value;
        }
    }
}
