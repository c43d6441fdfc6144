namespace TELIDSensorDemoControl
{
    /// <summary>
    /// Kinds of values of the UHF TELIDs (index of the decimal digits settings)
    /// </summary>
    public static class ModeDescriptions
    {
        /// <summary>
        /// ModeIndex stores the numeric value, so reordering members changes what saved entries
        /// mean.
        /// </summary>
        public enum Index
        {
            Temperature,
            Pressure,
            Battery,
            Environment,
            Light
        }
    }
}
