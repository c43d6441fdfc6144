/*
 * Unit enums, per-sensor decimal-digit entries for HF and UHF TELIDs, and the SensorDemoSettings
 * object stored as XML by SaveSettings under an application name. Load falls back to defaults when
 * loading reports failure, the lookup methods return the first list entry that matches or null,
 * and GetConfigurableUnitStrings turns the chosen units into display strings.
 */
using System;
using System.Collections.Generic;
using CustomControls.SensorControls;

namespace TELIDSensorDemoControl.Settings
{
    public enum TemperatureUnits
    {
        GradCelsius,
        GradFahrenheit,
        GradRankine,
        Kelvin
    }

    public enum PressureUnits
    {
        mbar,
        atm,
        kPa,
        psi,
        mmHg
    }

    /// <summary>
    /// Number of decimal digits of each value of a HF TELID (Phy. Größe, Sensor Typ, optional Product Code)
    /// </summary>
    public class DecimalDigits
    {
        public byte PhysicalQuantity;
        public byte SensorType;
        /// <summary>
        /// null makes the entry apply to every product with this quantity and sensor type.
        /// </summary>
        public byte? ProductCode;
        public List<int> NumDecDigits;

        public DecimalDigits()
        {
            PhysicalQuantity = 0;
            SensorType = 0;
            ProductCode = null;
            NumDecDigits = new List<int>();
        }
    }

    /// <summary>
    /// Number of decimal digits of each value of a UHF TELID (ModeDescriptions.Index and sub index)
    /// </summary>
    public class DecimalDigits_UHF
    {
        public int ModeIndex;
        public int SubIndex;
        public List<int> NumDecDigits;

        public DecimalDigits_UHF()
        {
            ModeIndex = 0;
            SubIndex = 0;
            NumDecDigits = new List<int>();
        }
    }

    public class SensorDemoSettings
    {
        public TemperatureUnits TemperatureUnit;
        public PressureUnits PressureUnit;
        public int PauseBetweenScans_ms;
        public Boolean TurnOfFieldDuringPauseEnabled;
        public int T412_02_ChargeTime_ms;
        public List<DecimalDigits> ListOfDecimalDigits;
        public List<DecimalDigits_UHF> ListOfDecimalDigits_UHF;

        public SensorDemoSettings()
        {
            TemperatureUnit = TemperatureUnits.GradCelsius;
            PressureUnit = PressureUnits.mbar;
            PauseBetweenScans_ms = 0;
            TurnOfFieldDuringPauseEnabled = false;
            // Default charge time of 100 ms.
            T412_02_ChargeTime_ms = 100;
            ListOfDecimalDigits = new List<DecimalDigits>();
            ListOfDecimalDigits_UHF = new List<DecimalDigits_UHF>();
        }

        public static SensorDemoSettings Load(string _appName)
        {
            SensorDemoSettings settings;
            // When SaveSettings reports failure, e.g. nothing saved yet under _appName, a default
            // object replaces the out value.
            if (!microsensys.DevTools.Serializer.XML.SaveSettings.Load(_appName, out settings))
                settings = new SensorDemoSettings();
            return settings;
        }

        public void Save(string _appName)
        {
            microsensys.DevTools.Serializer.XML.SaveSettings.Save(_appName, this);
        }

        /// <summary>
        /// Digits configured for this sensor; an entry with Product Code only matches that product. null if none
        /// </summary>
        public DecimalDigits GetDecimalDigits(byte _physicalQuantity, byte _sensorType, Codebytes _codes)
        {
            // Find returns the first match in list order, so a generic entry (ProductCode null)
            // listed before a product-specific one for the same quantity and type wins even for
            // that product; with _codes null only generic entries match.
            return ListOfDecimalDigits.Find(x => x.PhysicalQuantity == _physicalQuantity && x.SensorType == _sensorType
                && (x.ProductCode == null || (_codes != null && x.ProductCode == _codes.ProductCode)));
        }

        /// <summary>
        /// Digits configured for this UHF mode and sub index. null if none
        /// </summary>
        public DecimalDigits_UHF GetDecimalDigits_UHF(int _modeIndex, int _subIndex, UHF_ProductChars _productInfo)
        {
            // Returns the first entry whose ModeIndex and SubIndex both equal the arguments, or
            // null.
            return ListOfDecimalDigits_UHF.Find(x => x.ModeIndex == _modeIndex && x.SubIndex == _subIndex);
        }

        /// <summary>
        /// Unit strings of the configured units: [temperature, pressure]
        /// </summary>
        public string[] GetConfigurableUnitStrings()
        {
            string[] units = new string[2];
            // GradCelsius has no case of its own and falls to the default, as does any value
            // outside the enum, e.g. an integer read back from the XML file.
            switch (TemperatureUnit)
            {
                case TemperatureUnits.GradFahrenheit: units[0] = "°F"; break;
                case TemperatureUnits.GradRankine: units[0] = "°R"; break;
                case TemperatureUnits.Kelvin: units[0] = "K"; break;
                default: units[0] = "°C"; break;
            }
            // Likewise mbar and any unknown pressure value give "mbar".
            switch (PressureUnit)
            {
                case PressureUnits.atm: units[1] = "atm"; break;
                case PressureUnits.kPa: units[1] = "kPa"; break;
                case PressureUnits.psi: units[1] = "psi"; break;
                case PressureUnits.mmHg: units[1] = "mmHg"; break;
                default: units[1] = "mbar"; break;
            }
            // A new array on each call: index 0 is the temperature unit, index 1 the pressure
            // unit.
            return units;
        }
    }
}
