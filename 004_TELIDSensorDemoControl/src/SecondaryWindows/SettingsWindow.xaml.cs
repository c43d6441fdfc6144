/*
 * Dialog for choosing the temperature and pressure units. Both combo boxes list every value of
 * their enum and preselect the passed units; OK copies the selections into SelectedUnitTemp and
 * SelectedUnitPress and sets DialogResult true, while Escape closes with the passed units left in
 * those fields.
 */
using System;
using System.Windows;
using System.Windows.Input;
using TELIDSensorDemoControl.Settings;

namespace TELIDSensorDemoControl.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        public TemperatureUnits SelectedUnitTemp;
        public PressureUnits SelectedUnitPress;

        public SettingsWindow(TemperatureUnits _temperatureUnit, PressureUnits _pressureUnit)
        {
            this.InitializeComponent();

            // Set here so that callers reading the fields after a cancel get the units they passed
            // in.
            this.SelectedUnitTemp = _temperatureUnit;
            this.SelectedUnitPress = _pressureUnit;

            // Enum.GetValues yields values of the enum type, so SelectedItem matches
            // _temperatureUnit and the casts in button_OK_Click succeed.
            comboBox_Temperature.ItemsSource = Enum.GetValues(typeof(TemperatureUnits));
            comboBox_Temperature.SelectedItem = _temperatureUnit;
            comboBox_Pressure.ItemsSource = Enum.GetValues(typeof(PressureUnits));
            comboBox_Pressure.SelectedItem = _pressureUnit;
        }

        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedUnitTemp = (TemperatureUnits)comboBox_Temperature.SelectedItem;
            this.SelectedUnitPress = (PressureUnits)comboBox_Pressure.SelectedItem;
            this.DialogResult = true;
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape) //close window
            {
                this.Close();
            }
        }
    }
}
