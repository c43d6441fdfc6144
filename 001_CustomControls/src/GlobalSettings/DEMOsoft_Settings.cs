using System;

namespace GlobalSettings
{
    /// <summary>
    /// Settings shared by all demos of the iID® DEMOsoft 2013 (SCANdemo, SENSORdemo, TEXTdemo),
    /// loaded and saved with SaveSettings under "iID® DEMOsoft 2013"
    /// </summary>
    public class DEMOsoft_Settings
    {
        /// <summary>
        /// Selected antennas of the IND 0906 reader: bit i = antenna i+1
        /// </summary>
        public byte IND0906_ANTENNA_MASK;

        /// <summary>
        /// Beep when a transponder is found
        /// </summary>
        public Boolean BeepEnabled;

        public DEMOsoft_Settings()
        {
            IND0906_ANTENNA_MASK = 0x01;
            BeepEnabled = true;
        }
    }
}
