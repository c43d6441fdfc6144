using System;
using CustomControls;

namespace ScanDemoControl.Settings
{
    /// <summary>
    /// Settings of SCANdemo, loaded and saved with SaveSettings
    /// </summary>
    public class ScanDemoSettings
    {
        public UHFScanType ExtendedInventoryOption;

        public ScanDemoSettings()
        {
            ExtendedInventoryOption = UHFScanType.Ext_Ant_RSSI_PC_EPC;
        }

        /// <summary>
        /// Loads the saved settings, or the default ones if none are saved
        /// </summary>
        public static ScanDemoSettings Load(String _appName)
        {
            ScanDemoSettings settings;
            // A failed load and a null result both fall back to the defaults, so callers always
            // get a usable instance.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load<ScanDemoSettings>(_appName, out settings) || settings == null)
                settings = new ScanDemoSettings();
            return settings;
        }

        public void Save(String _appName)
        {
            microsensys.DevTools.Serializer.XML.SaveSettings.Save<ScanDemoSettings>(_appName, this);
        }
    }
}
