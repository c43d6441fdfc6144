/*
 * Shows one sensor tag as a card with up to four live plots, value labels, an antenna label, a
 * five-bar RSSI meter and a product picture. A caller first identifies the device with
 * SetType_T2xx (four code bytes) or SetType_T4xx (three code characters). That choice sets which
 * plotters, labels and grid columns are visible and fills in the symbols, units, pens and product
 * name; SetConfigurableUnits must run before it to change the temperature or pressure unit.
 * Readings then arrive through AddNewValues, which picks a handler by array length on the UI
 * thread to append timestamped points and rewrite the labels. GetLogInfo later turns those point
 * collections, plus the RSSI list kept by SetRssiValue, into rows of named, unit-tagged
 * measurements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay;
using microsensys.DevTools;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace CustomControls.SensorControls
{
    public partial class Control4Var : UserControl
    {
        /// <summary>
        /// The getter puts m_UhfSerialNumShortened in front of the label text, while the setter
        /// writes only the label. With the prefix still empty, get returns exactly what was set.
        /// GetLogInfo stores this combined value as the serial number.
        /// </summary>
        public string SerialNumber
        {
            get { return m_UhfSerialNumShortened + labelTELID_ID.Content.ToString(); }
            set { labelTELID_ID.Content = value; }
        }
        /// <summary>
        /// Stored in the group box header, so the name SetType_* assigns is both what the user sees
        /// and what GetLogInfo searches for "unknown" when deciding whether to export anything.
        /// </summary>
        public string ProductName
        {
            get { return groupBoxTELID_Type.Header.ToString(); }
            set { groupBoxTELID_Type.Header = value; }
        }

        /// <summary>
        /// The symbol and unit pairs are plain passthroughs to the m_ fields; SetType_* sets some
        /// through the properties and some through the fields, with the same effect. The
        /// AddNewValue* handlers wrap each reading as symbol + number + unit. GetLogInfo uses
        /// cleaned symbols as column names and the units as they are.
        /// </summary>
        public string Unit { get { return m_unit; } set { m_unit = value; } }
        public string Unit2 { get { return m_unit2; } set { m_unit2 = value; } }
        public string Unit3 { get { return m_unit3; } set { m_unit3 = value; } }
        public string Unit4 { get { return m_unit4; } set { m_unit4 = value; } }
        /// <summary>
        /// AddNewValue compares Symbol with Symbols.IO and Symbols.HumState to choose its step-plot
        /// paths, so changing Symbol after type setup changes how single readings are interpreted.
        /// </summary>
        public string Symbol { get { return m_symbol; } set { m_symbol = value; } }
        public string Symbol2 { get { return m_symbol2; } set { m_symbol2 = value; } }
        public string Symbol3 { get { return m_symbol3; } set { m_symbol3 = value; } }
        public string Symbol4 { get { return m_symbol4; } set { m_symbol4 = value; } }
        /// <summary>
        /// Any object is accepted and stored. Only a T243CalibrationValues instance also writes its
        /// pressure range and calibration date into labelValue3. GetLogInfo exports that date only
        /// for the TELID24x code with version 0x31.
        /// </summary>
        public object Calibration
        {
            get { return m_Calibration; }
            set
            {
                m_Calibration = value;
                // The is test is false for null, so setting null only clears the stored object and
                // leaves labelValue3 as it was.
                if (m_Calibration is T243CalibrationValues)
                {
                    AddKellerCalibrationInfo(m_Calibration as T243CalibrationValues);
                }
            }
        }
        /// <summary>
        /// Reads the LED toggle through Dispatcher.Invoke, which blocks until the UI thread has run
        /// the lambda, so value is already assigned when it is returned. Checked gives 0x00 and
        /// unchecked gives 0x02. IsChecked.Value throws if the toggle is ever in its null,
        /// indeterminate state.
        /// </summary>
        public byte T201_LED_State
        {
            get
            {
                byte value = 0;
                this.Dispatcher.Invoke(new System.Action(() =>
                        {
                            if (toggleButton_T201.IsChecked.Value)
                                value = 0x00;
                            else
                                value = 0x02;
                        }
                    ));
                return value;
            }
        }
        /// <summary>
        /// Holds the last reading rounded to one decimal. Only SetRssiValue's
        /// Platform.IsMSSComputer branch assigns it.
        /// </summary>
        public double RSSIvalue { get { return m_currentRSSI; } set { m_currentRSSI = value; } }

        private string m_unit;
        private string m_unit2;
        private string m_unit3;
        private string m_unit4;
        private string m_symbol;
        private string m_symbol2;
        private string m_symbol3;
        private string m_symbol4;
        private double m_currentRSSI;
        /// <summary>
        /// Previous levels of bit 0 and bit 1 for the IO and HumState paths in AddNewValue. Both
        /// start at 0, so a first reading of 1 first plots a 0 point at the same time, giving a
        /// vertical edge.
        /// </summary>
        private double[] m_lastIOValues = new double[2];
        /// <summary>
        /// Point stores for plotter, plotter2, plotter3 and plotter4 in that order. The string
        /// constructor creates them and gives each plotter a LineGraph over them. AddNewValue*
        /// appends to them, and GetLogInfo reads them back by index or by timestamp.
        /// </summary>
        public ValuePointCollection values;
        public ValuePointCollection values2;
        public ValuePointCollection values3;
        public ValuePointCollection values4;
        /// <summary>
        /// One entry per SetRssiValue call, added only when Platform.IsMSSComputer is true.
        /// GetLogInfo pairs entry i with reading i by position. For that reason, failed reads also
        /// add a NaN entry, so later entries keep their positions.
        /// </summary>
        private List<RssiValueInfo> m_RSSIvalues = new List<RssiValueInfo>();
        /// <summary>
        /// Last data-quality byte applied. It starts at 0, so a first call with 0 changes nothing
        /// on screen.
        /// </summary>
        private byte m_LastRFmDataQuality;
        /// <summary>
        /// Starts as a new Codebytes rather than null, so before any SetType_* call the T2xx paths
        /// of AddNewValue and GetLogInfo apply. SetType_T2xx fills in its four codes. SetType_T4xx
        /// sets it to null, which sends AddNewValue, AddNewValues3 and GetLogInfo to their other
        /// paths.
        /// </summary>
        public Codebytes TELID_HF_BytesCodes = new Codebytes();
        /// <summary>
        /// Once true, both SetType_* methods return without doing anything. Only SetType_T2xx sets
        /// it.
        /// </summary>
        private bool m_TypeSet;
        private object m_Calibration;
        public byte[] T441_TBytes = null;
        /// <summary>
        /// Set by SetType_T4xx and cleared by SetType_T2xx. When the code bytes are null, this
        /// decides whether GetLogInfo takes its second branch or returns null.
        /// </summary>
        public UHF_ProductChars TELID_UHF_ProductInfo = null;
        private bool registered;

        private Storyboard animationStory = new Storyboard();
        /// <summary>
        /// Prefix the SerialNumber getter puts in front of the label text; it starts empty.
        /// </summary>
        private string m_UhfSerialNumShortened = "";
        /// <summary>
        /// Defaults that SetType_* copies into m_unit..m_unit4 for temperature and pressure
        /// channels. A later SetConfigurableUnits call does not change units that were already
        /// copied.
        /// </summary>
        private string m_ConfigUnitTemp = "°C";
        private string m_ConfigUnitPress = "mbar";

        /// <summary>
        /// Blanks each value label to "--" and hides every plotter, value label, antenna text, RSSI
        /// part and the LED toggle. Nothing shows until SetType_* decides which parts the product
        /// uses. This constructor does not create the values collections.
        /// </summary>
        public Control4Var()
        {
            InitializeComponent();
            // The large labels use Hidden, which keeps their layout space. The mini labels,
            // antenna text, toggle and RSSI caption use Collapsed, which removes them from layout
            // until SetType_* or SetRssiValue shows them.
            this.labelValue.Content = "--";
            this.labelValue.Visibility = System.Windows.Visibility.Hidden;
            this.labelValue2.Content = "--";
            this.labelValue2.Visibility = System.Windows.Visibility.Hidden;
            this.labelValue3.Content = "--";
            this.labelValue3.Visibility = System.Windows.Visibility.Hidden;
            this.label_MiniValue.Text = "--";
            this.label_MiniValue.Visibility = System.Windows.Visibility.Collapsed;
            this.label_MiniValue2.Text = "--";
            this.label_MiniValue2.Visibility = System.Windows.Visibility.Collapsed;
            this.label_MiniValue3.Text = "--";
            this.label_MiniValue3.Visibility = System.Windows.Visibility.Collapsed;
            this.label_MiniValue4.Text = "--";
            this.label_MiniValue4.Visibility = System.Windows.Visibility.Collapsed;
            this.labelAnt.Visibility = System.Windows.Visibility.Collapsed;
            this.toggleButton_T201.Visibility = System.Windows.Visibility.Collapsed;
            this.label_Rssi.Visibility = System.Windows.Visibility.Collapsed;
            this.textBlock_RssiValue.Visibility = System.Windows.Visibility.Collapsed;
            this.rssiBorder.Visibility = System.Windows.Visibility.Collapsed;
            this.label_RssiBorder.Visibility = System.Windows.Visibility.Collapsed;
            // SetRssiValue later shows at most one of these five bars at a time.
            this.rect_Rssi_1.Visibility = System.Windows.Visibility.Hidden;
            this.rect_Rssi_2.Visibility = System.Windows.Visibility.Hidden;
            this.rect_Rssi_3.Visibility = System.Windows.Visibility.Hidden;
            this.rect_Rssi_4.Visibility = System.Windows.Visibility.Hidden;
            this.rect_Rssi_5.Visibility = System.Windows.Visibility.Hidden;
            // Placeholder text until the SerialNumber setter replaces it, as the string
            // constructor does at once.
            this.labelTELID_ID.Content = "1750";
            this.plotter.Visibility = System.Windows.Visibility.Hidden;
            this.plotter2.Visibility = System.Windows.Visibility.Hidden;
            this.plotter3.Visibility = System.Windows.Visibility.Hidden;
            this.plotter4.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Runs the parameterless constructor first, then sets the serial number and creates the
        /// four point collections. The parameterless constructor leaves values..values4 null, so
        /// the AddNewValue* handlers and GetLogInfo need a control built through this one.
        /// SetType_* later finds these LineGraphs by scanning each plotter's children to set their
        /// pens.
        /// </summary>
        public Control4Var(string _serialNumber) : this()
        {
            this.SerialNumber = _serialNumber;

            values = new ValuePointCollection();
            values2 = new ValuePointCollection();
            values3 = new ValuePointCollection();
            values4 = new ValuePointCollection();

            // The Select is a deferred LINQ projection. Each time it is enumerated, it turns every
            // point's Date into an X double through this plotter's date axis and uses Value as Y.
            // Each plotter pairs with its own axis and collection, so adding to values2 affects
            // only plotter2's line.
            plotter.Children.Add(new LineGraph(values.Select(v => new Point(dateAxis.ConvertToDouble(v.Date), v.Value))));
            plotter2.Children.Add(new LineGraph(values2.Select(v => new Point(dateAxis2.ConvertToDouble(v.Date), v.Value))));
            plotter3.Children.Add(new LineGraph(values3.Select(v => new Point(dateAxis3.ConvertToDouble(v.Date), v.Value))));
            plotter4.Children.Add(new LineGraph(values4.Select(v => new Point(dateAxis4.ConvertToDouble(v.Date), v.Value))));
        }

        /// <summary>
        /// Removes the mouse, keyboard and axis navigation children from each plotter so the user
        /// cannot pan or zoom. It also hides the legends and turns on AutoFitToView so the viewport
        /// follows the data. RemoveAll drops every child whose type matches the navigation object's
        /// type.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            plotter.Children.RemoveAll(plotter.MouseNavigation.GetType());
            plotter.Children.RemoveAll(plotter.KeyboardNavigation.GetType());
            plotter.Children.RemoveAll(plotter.HorizontalAxisNavigation.GetType());
            plotter.Children.RemoveAll(plotter.VerticalAxisNavigation.GetType());
            plotter.LegendVisible = false;

            plotter2.Children.RemoveAll(plotter2.MouseNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.KeyboardNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.HorizontalAxisNavigation.GetType());
            plotter2.Children.RemoveAll(plotter2.VerticalAxisNavigation.GetType());
            plotter2.LegendVisible = false;

            plotter3.Children.RemoveAll(plotter3.MouseNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.KeyboardNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.HorizontalAxisNavigation.GetType());
            plotter3.Children.RemoveAll(plotter3.VerticalAxisNavigation.GetType());
            plotter3.LegendVisible = false;

            plotter4.Children.RemoveAll(plotter3.MouseNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.KeyboardNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.HorizontalAxisNavigation.GetType());
            plotter4.Children.RemoveAll(plotter3.VerticalAxisNavigation.GetType());
            plotter4.LegendVisible = false;

            // AutoFitToView fits the view to the data. AddNewValue's IO path and AddNewValues3 for
            // the TELID28x code then add a ViewportAxesRangeRestriction that clamps the range
            // further.
            plotter.Viewport.AutoFitToView = true;
            plotter2.Viewport.AutoFitToView = true;
            plotter3.Viewport.AutoFitToView = true;
            plotter4.Viewport.AutoFitToView = true;
        }

        /// <summary>
        /// Removes the card from its parent panel. If the parent is not a Panel, the as-cast gives
        /// null and Remove throws NullReferenceException. That exception, like any other failure
        /// here, is replaced by a plain Exception with a fixed message and no inner exception.
        /// </summary>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var panel = this.Parent as Panel;
                panel.Children.Remove(this);
            }
            catch
            {
                throw new Exception("fail to delete this position");
            }
        }

        /// <summary>
        /// Starts the sb_Found storyboard on AnimationLED for each new reading. Dispatcher.Invoke
        /// runs the lambda inline when already on the UI thread, which is the case when the
        /// AddNewValue* handlers call it. A missing resource or a failed cast is swallowed, so the
        /// card then shows no animation.
        /// </summary>
        private void StartAnimationSensorValue()
        {
            try
            {
                this.Dispatcher.Invoke(new System.Action(() => ((System.Windows.Media.Animation.Storyboard)this.FindResource("sb_Found")).Begin(AnimationLED)));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pattern with the sb_FoundTag storyboard; SetFound is the caller. Failures are
        /// swallowed here too.
        /// </summary>
        private void StartAnimationFound()
        {
            try
            {
                this.Dispatcher.Invoke(new System.Action(() => ((System.Windows.Media.Animation.Storyboard)this.FindResource("sb_FoundTag")).Begin(AnimationLED)));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds two lines of text from the calibration: the pressure range and mode, then
        /// "Calibrated: " with the date as yyyy-MM-dd. For example, Pmin 0 and Pmax 10 start the
        /// text with "   0 ... 10 bar ", followed by the mode's own text.
        /// </summary>
        private void AddKellerCalibrationInfo(T243CalibrationValues _calibration)
        {
            string calibInfo = "";
            calibInfo += "   " + String.Format("{0} ... {1} bar {2}", _calibration.Pmin, _calibration.Pmax, _calibration.CalibrationMode);
            calibInfo += "\n";
            calibInfo += "Calibrated: " + _calibration.CalibrationTime.ToString("yyyy-MM-dd");
            // The text is built on the calling thread, and only the label changes go through
            // Dispatcher.Invoke, which blocks until done. labelValue3 is made visible even if
            // SetType_* left it hidden. The same text is also written to the console.
            this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.labelValue3.FontSize = 11;
                    this.labelValue3.Visibility = System.Windows.Visibility.Visible;
                    this.labelValue3.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
                    this.labelValue3.Content = calibInfo;
                    System.Console.WriteLine(this.labelValue3.Content.ToString());
                }
                    ));
        }

        /// <summary>
        /// Entry point for readings. The array length selects the handler: one to four numbers go
        /// to one to four channels, and a fifth number is taken as an average for the four-channel
        /// view. Lengths of 0 or above 5 are ignored. A null array throws inside the delegate, and
        /// Invoke rethrows that exception on the caller's thread.
        /// </summary>
        public void AddNewValues(double[] _values, bool _beep)
        {
            // Execute the update of sensor values
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                // The whole update runs synchronously on the UI thread, so the beep below plays
                // only after labels and collections are updated. For example, three axis values
                // from a TELID28x card go to AddNewValues3, which also rescales all three plots.
                // The handler must match the layout SetType_* built; wrong arities write to hidden
                // labels.
                switch (_values.Length)
                {
                    case 1:
                        AddNewValue(_values[0]);
                        break;
                    case 2:
                        AddNewValues2(_values[0], _values[1]);
                        break;
                    case 3:
                        AddNewValues3(_values[0], _values[1], _values[2]);
                        break;
                    case 4:
                        AddNewValues4(_values[0], _values[1], _values[2], _values[3]);
                        break;
                    case 5:
                        AddNewValues4_Average(_values[0], _values[1], _values[2], _values[3], _values[4]);
                        break;
                    default:
                        break;
                }
            }
                ));

            // Sound errors are swallowed, so a missing audio device never interrupts value
            // updates.
            if (_beep)
            {
                try
                {
                    System.Media.SystemSounds.Beep.Play();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Handles one-number readings in three ways, chosen by Symbol. IO readings are split into
        /// bits and drawn as steps. HumState readings are folded to a 0..2 index. Anything else is
        /// appended unchanged. Single-channel layouts make labelValue2 visible, which is why the
        /// plain and single-bit paths write there rather than to labelValue.
        /// </summary>
        private void AddNewValue(double _value)
        {
            StartAnimationSensorValue();

            if (this.Symbol == Symbols.IO)
            {
                // The cast truncates toward zero before any masking. For example, 3.7 becomes 3,
                // which gives bit 0 = 1 and bit 1 = 1.
                int intValue = (int)_value;
                // A null TELID_HF_BytesCodes means SetType_T4xx ran, so T4xx IO codes take the
                // single-bit path at the end.
                if (this.TELID_HF_BytesCodes != null)
                {
                    // Only VersionCode is checked here. Among T2xx products, SetType_T2xx assigns
                    // the IO symbol only to TELID211_203 with version 0x03 or 0x05, and 0x05 is
                    // the version given two plotters. For it, bit 0 feeds values and labelValue,
                    // and bit 1 feeds values2 and labelValue2.
                    if (this.TELID_HF_BytesCodes.VersionCode == 0x05)
                    {
                        // First bit - This is a special IO information (Last value added not corresponded actual value)
                        if (m_lastIOValues[0] != (intValue & 0x01))
                        {
                            // When the level changes, a point with the old level at the current
                            // time is added first, so the line draws a vertical edge instead of a
                            // slope. For example, last 0 and new 1 at time t add (0, t) and then
                            // (1, t).
                            this.values.Add(new ValuePoint(m_lastIOValues[0], DateTime.Now));
                        }
                        // The current level is added even when it is unchanged, so each reading
                        // adds one point and each change adds two.
                        this.values.Add(new ValuePoint(intValue & 0x01, DateTime.Now));
                        m_lastIOValues[0] = intValue & 0x01;
                        // SetType_T2xx leaves m_unit empty for the IO versions, so this shows the
                        // symbol followed by 0 or 1.
                        labelValue.Content = this.m_symbol + (intValue & 0x01).ToString() + this.m_unit;
                        // Second bit - This is a special IO information (Last value added not corresponded actual value)
                        if (m_lastIOValues[1] != ((intValue & 0x02) >> 1))
                        {
                            // Bit 1 is shifted down to 0 or 1 before comparing and plotting. For
                            // example, intValue 2 gives (2 & 0x02) >> 1 = 1.
                            this.values2.Add(new ValuePoint(m_lastIOValues[1], DateTime.Now));
                        }
                        this.values2.Add(new ValuePoint((intValue & 0x02) >> 1, DateTime.Now));
                        m_lastIOValues[1] = ((intValue & 0x02) >> 1);
                        labelValue2.Content = this.m_symbol2 + ((intValue & 0x02) >> 1).ToString() + this.m_unit2;
                    }
                    else
                    {
                        // Other versions keep only bit 0, so 6 plots as 0 and 7 as 1.
                        intValue = intValue & 0x01;
                        // This is a special IO information (Last value added not corresponded actual value)
                        if (m_lastIOValues[0] != intValue)
                        {
                            this.values.Add(new ValuePoint(m_lastIOValues[0], DateTime.Now));
                        }
                        this.values.Add(new ValuePoint(intValue, DateTime.Now));
                        m_lastIOValues[0] = intValue;
                        labelValue2.Content = this.m_symbol + intValue.ToString() + m_unit;
                    }
                }
                else
                {
                    // The T4xx IO codes arrive here and use the same single-bit stepping as the
                    // branch above.
                    intValue = intValue & 0x01;
                    // This is a special IO information (Last value added not corresponded actual value)
                    if (m_lastIOValues[0] != intValue)
                    {
                        this.values.Add(new ValuePoint(m_lastIOValues[0], DateTime.Now));
                    }
                    this.values.Add(new ValuePoint(intValue, DateTime.Now));
                    m_lastIOValues[0] = intValue;
                    labelValue2.Content = this.m_symbol + intValue.ToString() + m_unit;
                }


                // values holds at least the point just added, so index 0 and Count - 1 are valid.
                // The X range spans the first to the last point, padded by 0.0005 axis units on
                // each side. Y is fixed at -0.1 to 1.1 so both levels sit inside the frame.
                double minValue1 = dateAxis.ConvertToDouble(values[0].Date);
                double maxValue1 = dateAxis.ConvertToDouble(values[values.Count - 1].Date);
                minValue1 -= 0.0005;
                maxValue1 += 0.0005;

                ViewportAxesRangeRestriction restriction = new ViewportAxesRangeRestriction();
                restriction.MaxX = maxValue1;
                restriction.MaxY = 1.1;
                restriction.MinX = minValue1;
                restriction.MinY = -0.1;
                // Existing restrictions are cleared first so they do not pile up over readings.
                // One restriction object is shared by plotter and plotter2; plotter2 stays hidden
                // in single-bit layouts.
                this.plotter.Viewport.Restrictions.Clear();
                this.plotter.Viewport.Restrictions.Add(restriction);

                this.plotter2.Viewport.Restrictions.Clear();
                this.plotter2.Viewport.Restrictions.Add(restriction);
            }
            else if (this.Symbol == Symbols.HumState)
            {
                // 255 shows OFF and returns before anything is plotted or m_lastIOValues changes.
                // The next real reading therefore steps from the last plotted level.
                if (_value == 255)
                {
                    labelValue2.Content = this.m_symbol + "OFF";
                    return;
                }
                // Raw values are folded to an index: 0 becomes 2, 1 or 2 become 1, and 3 to 6
                // become 0. Any other value except 255, whether negative or above 6, is plotted
                // unchanged. For example, 4 plots as 0 and 9 plots as 9.
                int intValue = (int)_value;
                if (intValue == 0)
                {
                    intValue = 2;
                }
                else if (intValue > 0 && intValue <= 0x02)
                {
                    intValue = 1;
                }
                else if (intValue > 0x02 && intValue <= 0x06)
                {
                    intValue = 0;
                }
                // The label shows the folded index, not the raw reading.
                labelValue2.Content = this.m_symbol + String.Format("{0}", intValue);
                // On Platform.IsMSSComputer machines the raw value is also shown in two-digit hex;
                // for example, 4 gives "(HEX: 0x04)". Elsewhere labelValue3 is hidden on every
                // reading.
                if (microsensys.DevTools.Platform.IsMSSComputer)
                {
                    labelValue3.Content = String.Format("(HEX: 0x{0:X2})", (int)_value);
                }
                labelValue3.Visibility = microsensys.DevTools.Platform.IsMSSComputer ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                // This is a special IO information (Last value added not corresponded actual value)
                if (m_lastIOValues[0] != intValue)
                {
                    this.values.Add(new ValuePoint(m_lastIOValues[0], DateTime.Now));
                }
                this.values.Add(new ValuePoint(intValue, DateTime.Now));
                m_lastIOValues[0] = intValue;
            }
            else
            {
                // Plain readings are appended with the current time. The label uses the double's
                // default ToString, so precision and decimal separator follow the current culture.
                values.Add(new ValuePoint(_value, DateTime.Now));
                labelValue2.Content = this.m_symbol + (_value).ToString() + this.m_unit;
            }
        }

        /// <summary>
        /// Two-channel readings. A NaN in either slot leaves that channel's label and collection
        /// unchanged, so values and values2 can end up with different counts. GetLogInfo detects
        /// that and switches to its fallback row building.
        /// </summary>
        private void AddNewValues2(double _value, double _value2)
        {
            StartAnimationSensorValue();
            
            if (!double.IsNaN(_value))
            {
                labelValue.Content = this.m_symbol + _value.ToString() + this.m_unit;
                values.Add(new ValuePoint(_value, DateTime.Now));
            }
            if (!double.IsNaN(_value2))
            {
                labelValue2.Content = this.m_symbol2 + (_value2).ToString() + this.m_unit2;
                values2.Add(new ValuePoint(_value2, DateTime.Now));
            }


        }

        private void AddNewValues3(double _value, double _value2, double _value3)
        {
            StartAnimationSensorValue();

            // Unlike AddNewValues2 there is no NaN check, so every call adds one point to each of
            // the three collections and their counts stay equal.
            labelValue.Content = this.m_symbol + _value.ToString() + this.m_unit;
            values.Add(new ValuePoint(_value, DateTime.Now));
            labelValue2.Content = this.m_symbol2 + (_value2).ToString() + this.m_unit2;
            values2.Add(new ValuePoint(_value2, DateTime.Now));
            labelValue3.Content = this.m_symbol3 + (_value3).ToString() + this.m_unit3;
            values3.Add(new ValuePoint(_value3, DateTime.Now));

            // Only the TELID28x code clamps the viewports. T4xx cards have null code bytes and
            // skip this, leaving only AutoFitToView.
            if (TELID_HF_BytesCodes != null && (TELID_HF_BytesCodes.ProductCode == TELIDProductCodes.TELID28x)) //TELID 281/282
            {
                // We need to adjust the graphs manually as the all the data of the graph may not be visible once the graph are loaded for the first time
                double minValue1 = dateAxis.ConvertToDouble(values[0].Date);
                // The X range runs from the first point of values to the last point of values3 and
                // is padded by 0.0005 axis units below.
                double maxValue1 = dateAxis.ConvertToDouble(values3[values3.Count - 1].Date);
                // Both extremes start at 0 and the scans below only widen them, so the Y range
                // always includes 0. For example, readings between 0.2 and 0.9 give 0 to 0.9,
                // which becomes -0.5 to 1.4 after the 0.5 padding.
                double lowestTemp = 0;
                double highestTemp = 0;

                // All three full histories are scanned on every reading, so each call takes longer
                // as the collections grow.
                for (int i = 0; i < values.Count; i++)
                {
                    if (values[i].Value > highestTemp)
                    {
                        highestTemp = values[i].Value;
                    }
                    if (values[i].Value < lowestTemp)
                    {
                        lowestTemp = values[i].Value;
                    }
                }
                for (int i = 0; i < values2.Count; i++)
                {
                    if (values2[i].Value > highestTemp)
                    {
                        highestTemp = values2[i].Value;
                    }
                    if (values2[i].Value < lowestTemp)
                    {
                        lowestTemp = values2[i].Value;
                    }
                }
                for (int i = 0; i < values3.Count; i++)
                {
                    if (values3[i].Value > highestTemp)
                    {
                        highestTemp = values3[i].Value;
                    }
                    if (values3[i].Value < lowestTemp)
                    {
                        lowestTemp = values3[i].Value;
                    }
                }
                minValue1 -= 0.0005;
                maxValue1 += 0.0005;
                lowestTemp -= 0.5;
                highestTemp += 0.5;

                // One restriction object is shared by the three plotters so their axes match. Each
                // plotter's old restrictions are cleared first so only the latest range applies.
                ViewportAxesRangeRestriction restriction = new ViewportAxesRangeRestriction();
                restriction.MaxX = maxValue1;
                restriction.MaxY = highestTemp;
                restriction.MinX = minValue1;
                restriction.MinY = lowestTemp;
                this.plotter.Viewport.Restrictions.Clear();
                this.plotter2.Viewport.Restrictions.Clear();
                this.plotter3.Viewport.Restrictions.Clear();

                this.plotter.Viewport.Restrictions.Add(restriction);
                this.plotter2.Viewport.Restrictions.Add(restriction);
                this.plotter3.Viewport.Restrictions.Add(restriction);
                
            }
        }

        /// <summary>
        /// Four-channel readings go to the small labels label_MiniValue..label_MiniValue4.
        /// SetType_* makes those visible only for four-plotter layouts. labelValue..labelValue3
        /// keep their previous content.
        /// </summary>
        private void AddNewValues4(double _value, double _value2, double _value3, double _value4)
        {
            StartAnimationSensorValue();

            label_MiniValue.Text = this.m_symbol + _value.ToString() + this.m_unit;
            values.Add(new ValuePoint(_value, DateTime.Now));
            label_MiniValue2.Text = this.m_symbol2 + (_value2).ToString() + this.m_unit2;
            values2.Add(new ValuePoint(_value2, DateTime.Now));
            label_MiniValue3.Text = this.m_symbol3 + (_value3).ToString() + this.m_unit3;
            values3.Add(new ValuePoint(_value3, DateTime.Now));
            label_MiniValue4.Text = this.m_symbol4 + (_value4).ToString() + this.m_unit4;
            values4.Add(new ValuePoint(_value4, DateTime.Now));
        }

        /// <summary>
        /// Same as AddNewValues4, plus a fifth number shown in labelValue2 with the
        /// Symbols.AverageValue prefix and the first channel's unit. The average is not stored in
        /// any collection, so GetLogInfo never exports it.
        /// </summary>
        private void AddNewValues4_Average(double _value, double _value2, double _value3, double _value4, double _average)
        {
            StartAnimationSensorValue();

            label_MiniValue.Text = this.m_symbol + _value.ToString() + this.m_unit;
            values.Add(new ValuePoint(_value, DateTime.Now));
            label_MiniValue2.Text = this.m_symbol2 + (_value2).ToString() + this.m_unit2;
            values2.Add(new ValuePoint(_value2, DateTime.Now));
            label_MiniValue3.Text = this.m_symbol3 + (_value3).ToString() + this.m_unit3;
            values3.Add(new ValuePoint(_value3, DateTime.Now));
            label_MiniValue4.Text = this.m_symbol4 + (_value4).ToString() + this.m_unit4;
            values4.Add(new ValuePoint(_value4, DateTime.Now));
            this.labelValue2.Content = Symbols.AverageValue + _average.ToString() + this.m_unit;
        }

        /// <summary>
        /// Writes free text into labelValue3 only where Platform.IsMSSComputer is true; elsewhere
        /// the call does nothing. On those machines SetType_T4xx makes labelValue3 visible for the
        /// Rocky group.
        /// </summary>
        public void SetNewTextRocky(string _text)
        {
            if (microsensys.DevTools.Platform.IsMSSComputer)
            {
                this.Dispatcher.Invoke(new System.Action(() => this.labelValue3.Content = _text));
            }
        }

        /// <summary>
        /// Array form of the overload below. Element 0 is the temperature unit and element 1 the
        /// pressure unit; extra elements are ignored. A null array throws ArgumentNullException,
        /// and fewer than two elements throw ArgumentException.
        /// </summary>
        public void SetConfigurableUnits(string[] _units)
        {
            if (_units == null)
            {
                throw new ArgumentNullException();
            }
            if (_units.Length < 2)
            {
                throw new ArgumentException("More strings needed!");
            }
            SetConfigurableUnits(_units[0], _units[1]);
        }

        /// <summary>
        /// Only stores the two strings. They take effect when SetType_* copies them into the
        /// channel units, so this must be called before the type is set. Null strings are accepted
        /// and then show as nothing in the labels, since string concatenation treats null as empty.
        /// </summary>
        public void SetConfigurableUnits(string _tempUnit, string _pressUnit)
        {
            this.m_ConfigUnitTemp = _tempUnit;
            this.m_ConfigUnitPress = _pressUnit;
        }

        /// <summary>
        /// Sets up the card from four code bytes, in the order product, version, subversion,
        /// application code. The first switch sets the visible plotters and labels and trims
        /// gridComboBox to 2, 3 or 4 columns for one, two or three channels. The second switch
        /// needs a LineGraph on plotter and sets pens, name, picture, symbols and units.
        /// </summary>
        public void SetType_T2xx(List<byte> _bytes)
        {
            // If type is not set we proceed
            if (!m_TypeSet)
            {
                // A null list or one with fewer than four bytes returns without setting m_TypeSet,
                // so a later call can still configure the card. Bytes after the fourth are
                // ignored.
                if (_bytes == null)
                    return;
                if (_bytes.Count < 4)
                    return;
                TELID_HF_BytesCodes.ProductCode = _bytes[0];
                TELID_HF_BytesCodes.VersionCode = _bytes[1];
                TELID_HF_BytesCodes.SubVerCode = _bytes[2];
                TELID_HF_BytesCodes.AppCode = _bytes[3];
                // Clearing the UHF info makes GetLogInfo use the T2xx branch with its fixed
                // antenna 1 and NaN RSSI.
                TELID_UHF_ProductInfo = null;

                switch (TELID_HF_BytesCodes.ProductCode)
                {
                    // Three-channel codes show plotter to plotter3 with labelValue to labelValue3,
                    // the labels AddNewValues3 writes. Columns are cut to four.
                    case TELIDProductCodes.TELID_D8101A:  //TELID D8101A (OBREVIO)
                    case TELIDProductCodes.TELID271:  //TELID 271
                    case TELIDProductCodes.TELID28x:  //TELID 281/282
                        plotter.Visibility = System.Windows.Visibility.Visible;
                        plotter2.Visibility = System.Windows.Visibility.Visible;
                        plotter3.Visibility = System.Windows.Visibility.Visible;
                        labelValue.Visibility = System.Windows.Visibility.Visible;
                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                        labelValue3.Visibility = System.Windows.Visibility.Visible;
                        // Columns are removed from the end, so the leftmost ones stay. If the grid
                        // already has no more columns than the limit, the loop does nothing.
                        while (this.gridComboBox.ColumnDefinitions.Count > 4)
                        {
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        }
                        break;
                    case TELIDProductCodes.TELID211_203:  //TELID 211/203/201
                        // Version 5 gets two channels, one for each IO bit that AddNewValue splits
                        // out. Other versions get one plotter and labelValue2, the label the
                        // single-value path writes.
                        if (TELID_HF_BytesCodes.VersionCode == 5)
                        {
                            plotter.Visibility = System.Windows.Visibility.Visible;
                            plotter2.Visibility = System.Windows.Visibility.Visible;
                            labelValue.Visibility = System.Windows.Visibility.Visible;
                            labelValue2.Visibility = System.Windows.Visibility.Visible;
                            while (this.gridComboBox.ColumnDefinitions.Count > 3)
                            {
                                this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                            }
                        }
                        else
                        {
                            plotter.Visibility = System.Windows.Visibility.Visible;
                            labelValue2.Visibility = System.Windows.Visibility.Visible;
                            while (this.gridComboBox.ColumnDefinitions.Count > 2)
                            {
                                this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                            }
                        }
                        break;
                    // Two-channel codes: plotter and plotter2 with labelValue and labelValue2, and
                    // columns cut to three. The TELID34x and TELID343_02 codes share this layout
                    // even though the naming switch treats them separately.
                    case TELIDProductCodes.TELID23x:  //TELID 231
                    case TELIDProductCodes.TELID24x:  //TELID 241/243
                    case TELIDProductCodes.TELID34x:  //TELID 343.02
                    case TELIDProductCodes.TELID343_02:  //TELID 343.02
                        plotter.Visibility = System.Windows.Visibility.Visible;
                        plotter2.Visibility = System.Windows.Visibility.Visible;
                        labelValue.Visibility = System.Windows.Visibility.Visible;
                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                        {
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        }
                        break;
                    case TELIDProductCodes.TELID25x:  //TELID 251
                        // Only version 0x23 with subversion 0x03 and app code 0x00 opens all four
                        // plotters, the four mini labels and labelValue2. Columns are not trimmed
                        // here. Every other combination gets the one-channel layout.
                        if (TELID_HF_BytesCodes.VersionCode == 0x23 && TELID_HF_BytesCodes.SubVerCode == 0x03 && TELID_HF_BytesCodes.AppCode == 0x00)
                        {
                            plotter.Visibility = System.Windows.Visibility.Visible;
                            plotter2.Visibility = System.Windows.Visibility.Visible;
                            plotter3.Visibility = System.Windows.Visibility.Visible;
                            plotter4.Visibility = System.Windows.Visibility.Visible;
                            labelValue2.Visibility = System.Windows.Visibility.Visible;
                            label_MiniValue.Visibility = System.Windows.Visibility.Visible;
                            label_MiniValue2.Visibility = System.Windows.Visibility.Visible;
                            label_MiniValue3.Visibility = System.Windows.Visibility.Visible;
                            label_MiniValue4.Visibility = System.Windows.Visibility.Visible;
                        }
                        else
                        {
                            plotter.Visibility = System.Windows.Visibility.Visible;
                            labelValue2.Visibility = System.Windows.Visibility.Visible;
                            while (this.gridComboBox.ColumnDefinitions.Count > 2)
                            {
                                this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                            }
                        }
                        break;
                    // Four plotters with the four mini labels that AddNewValues4 writes.
                    // labelValue2 stays hidden and the columns are not trimmed.
                    case TELIDProductCodes.TELIDInUse3:  //TELID InUse 3
                        plotter.Visibility = System.Windows.Visibility.Visible;
                        plotter2.Visibility = System.Windows.Visibility.Visible;
                        plotter3.Visibility = System.Windows.Visibility.Visible;
                        plotter4.Visibility = System.Windows.Visibility.Visible;
                        label_MiniValue.Visibility = System.Windows.Visibility.Visible;
                        label_MiniValue2.Visibility = System.Windows.Visibility.Visible;
                        label_MiniValue3.Visibility = System.Windows.Visibility.Visible;
                        label_MiniValue4.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case TELIDProductCodes.WeightModule:  //Weight module
                        // Version 0x00 has three channels and version 0x10 has one. Any other
                        // version leaves every plotter and label hidden, as the constructor left
                        // them, though the naming switch still names the card.
                        switch (TELID_HF_BytesCodes.VersionCode)
                        {
                            case 0x00:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                plotter2.Visibility = System.Windows.Visibility.Visible;
                                plotter3.Visibility = System.Windows.Visibility.Visible;
                                labelValue.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                labelValue3.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                            case 0x10:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                        }
                        break;
                    // Unlisted product codes get one visible plot and labelValue2, so their
                    // readings still show while the naming switch marks them unknown.
                    default:
                        plotter.Visibility = System.Windows.Visibility.Visible;
                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                        {
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        }
                        break;
                }

                // The loop keeps the last LineGraph among plotter's children. If there is none, no
                // naming, symbols or pens are applied, but m_TypeSet is still set.
                LineGraph graph = null;
                for (int i = 0; i < plotter.Children.Count; i++)
                {
                    if (plotter.Children[i] is LineGraph)
                        graph = plotter.Children[i] as LineGraph;
                }
                if (graph != null)
                {
                    switch (TELID_HF_BytesCodes.ProductCode)
                    {
                        // Three channels: plotter is temperature in the configured unit with a
                        // green pen, plotter2 is humidity in % with blue, and plotter3 is pressure
                        // in the configured unit with purple.
                        case TELIDProductCodes.TELID_D8101A:  //TELID D8101A (OBREVIO)
                            LineGraph planeD8101 = null;
                            for (int i = 0; i < plotter2.Children.Count; i++)
                            {
                                if (plotter2.Children[i] is LineGraph)
                                    planeD8101 = plotter2.Children[i] as LineGraph;
                            }
                            if (planeD8101 != null)
                                planeD8101.LinePen = new Pen(Brushes.Blue, 1);
                            for (int i = 0; i < plotter3.Children.Count; i++)
                            {
                                if (plotter3.Children[i] is LineGraph)
                                    planeD8101 = plotter3.Children[i] as LineGraph;
                            }
                            if (planeD8101 != null)
                                planeD8101.LinePen = new Pen(Brushes.Purple, 1);
                            graph.LinePen = new Pen(Brushes.Green, 1);
                            this.ProductName = "TELID® D8101A (OBREVIO) - TRHP transponder";
                            this.Symbol = Symbols.Temperature;
                            this.m_unit = m_ConfigUnitTemp;
                            this.Symbol2 = Symbols.Humidity;
                            this.Unit2 = "%";
                            this.Symbol3 = Symbols.Pressure;
                            this.Unit3 = m_ConfigUnitPress;
                            break;
                        case TELIDProductCodes.TELID211_203: //TELID 211
                            // Temperature with the configured unit is set first as the default for
                            // this code. Versions 0x03 and 0x05 then replace it with the IO symbol
                            // and an empty unit, which sends their readings down AddNewValue's
                            // bit-stepping path.
                            this.m_symbol = Symbols.Temperature;
                            this.m_unit = m_ConfigUnitTemp;
                            // Below 0x10: version 0x03 is one IO bit, 0x05 is two IO bits plus the
                            // LED toggle, and any other value is temperature. At 0x10 and above
                            // the card stays temperature; only 0x10 and 0x20 get a specific name.
                            if (TELID_HF_BytesCodes.VersionCode < 0x10)
                            {
                                switch (TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 0x03:  //TELID 203
                                        graph.LinePen = new Pen(Brushes.Black, 1);
                                        this.m_symbol = Symbols.IO;
                                        this.m_unit = "";
                                        this.ProductName = "TELID® 203 - I/O transponder";
                                        imageTELID.Source = (ImageSource)this.FindResource("T203");
                                        break;
                                    case 0x05:  //TELID 201
                                        graph.LinePen = new Pen(Brushes.Black, 1);
                                        this.m_symbol = Symbols.IO;
                                        this.m_unit = "";
                                        this.Symbol2 = Symbols.IO;
                                        this.Unit2 = "";
                                        this.ProductName = "TELID® 201 - I/O transponder";
                                        // The toggle's state is what T201_LED_State reports, as
                                        // 0x00 when checked and 0x02 when not.
                                        this.toggleButton_T201.Visibility = System.Windows.Visibility.Visible;
                                        imageTELID.Source = (ImageSource)this.FindResource("T201");
                                        break;
                                    default:
                                        graph.LinePen = new Pen(Brushes.Green, 1);
                                        this.ProductName = "TELID® 211 - Temperature transponder";
                                        imageTELID.Source = (ImageSource)this.FindResource("T211");
                                        break;
                                }
                            }
                            else
                            {
                                switch (TELID_HF_BytesCodes.VersionCode)
                                {
                                    case 0x10:
                                        this.ProductName = "TELID® 211.01 - Temperature transponder";
                                        break;
                                    case 0x20:
                                        this.ProductName = "TELID® 211.02 - Temperature transponder";
                                        break;
                                }
                                // For versions 0x10 and above other than 0x10 and 0x20 no name is
                                // assigned, so the header keeps its previous text while the
                                // picture and pen are still set.
                                imageTELID.Source = (ImageSource)this.FindResource("T211.01");
                                graph.LinePen = new Pen(Brushes.Green, 1);
                            }
                            break;
                        // Humidity in % on plotter with a blue pen, and temperature in the
                        // configured unit as the second channel.
                        case TELIDProductCodes.TELID23x: //TELID 231
                            graph.LinePen = new Pen(Brushes.Blue, 1);
                            this.ProductName = "TELID® 231 - Humidity transponder";
                            m_symbol = Symbols.Humidity;
                            m_unit = "%";
                            this.Symbol2 = Symbols.Temperature;
                            this.Unit2 = m_ConfigUnitTemp;
                            imageTELID.Source = (ImageSource)this.FindResource("T231");
                            break;
                        case TELIDProductCodes.TELID24x: //TELID 241/243
                            // Versions 0x11, 0x21 to 0x23 and 0x31 to 0x32 each get a name and
                            // picture; 0x31 to 0x32 show a fixed "bar" unit instead of the
                            // configured pressure unit. Any other version keeps the existing
                            // header and m_unit, but still gets the purple pen and the pressure
                            // and temperature symbols below.
                            if (TELID_HF_BytesCodes.VersionCode == 0x11)
                            {
                                this.ProductName = "TELID® 241 - Pressure transponder";
                                this.m_unit = m_ConfigUnitPress;
                                imageTELID.Source = (ImageSource)this.FindResource("T241");
                            }
                            else if ((TELID_HF_BytesCodes.VersionCode >= 0x21) && (TELID_HF_BytesCodes.VersionCode <= 0x23))
                            {
                                this.ProductName = "TELID® 241.02 - Pressure transponder";
                                this.m_unit = m_ConfigUnitPress;
                                imageTELID.Source = (ImageSource)this.FindResource("T241");
                            }
                            else if ((TELID_HF_BytesCodes.VersionCode >= 0x31) && (TELID_HF_BytesCodes.VersionCode <= 0x32))
                            {
                                this.ProductName = "TELID® 243 - Pressure transponder";
                                this.m_unit = "bar";
                                imageTELID.Source = (ImageSource)this.FindResource("T243");
                            }
                            graph.LinePen = new Pen(Brushes.Purple, 1);
                            m_symbol = Symbols.Pressure;
                            this.Symbol2 = Symbols.Temperature;
                            Unit2 = m_ConfigUnitTemp;
                            break;
                        case TELIDProductCodes.TELID25x: //TELID 251
                            // App code 0 is decided by subversion: 0x01, 0x04 and 0x05 are voltage
                            // in V. For 0x02 and 0x03 the version decides: 0x13 is resistance in
                            // kΩ and 0x23 is four temperatures. Other subversions or versions get
                            // only the blue pen. A non-zero app code is one temperature channel.
                            if (TELID_HF_BytesCodes.AppCode == 0x00)
                            {
                                graph.LinePen = new Pen(Brushes.Blue, 1);
                                switch (TELID_HF_BytesCodes.SubVerCode)
                                {
                                    case 0x01:
                                    case 0x04:
                                    case 0x05:
                                        this.ProductName = "TELID® 251 - Voltage transponder";
                                        this.Symbol = Symbols.Voltage;
                                        this.m_unit = "V";
                                        imageTELID.Source = (ImageSource)this.FindResource("T251");
                                        break;
                                    case 0x02:
                                    case 0x03:
                                        switch (this.TELID_HF_BytesCodes.VersionCode)
                                        {
                                            case 0x13:
                                                this.ProductName = "TELID® 251 - Resistance transponder";
                                                this.Symbol = Symbols.Resistance;
                                                this.m_unit = "kΩ";
                                                imageTELID.Source = (ImageSource)this.FindResource("T251");
                                                break;
                                            case 0x23:
                                                // Four temperature channels in the configured unit,
                                                // with red, blue, green and yellow pens for plotter
                                                // to plotter4. Readings reach them through
                                                // AddNewValues4 or its average form.
                                                LineGraph plane251 = null;
                                                for (int i = 0; i < plotter2.Children.Count; i++)
                                                {
                                                    if (plotter2.Children[i] is LineGraph)
                                                        plane251 = plotter2.Children[i] as LineGraph;
                                                }
                                                if (plane251 != null)
                                                    plane251.LinePen = new Pen(Brushes.Blue, 1);
                                                for (int i = 0; i < plotter3.Children.Count; i++)
                                                {
                                                    if (plotter3.Children[i] is LineGraph)
                                                        plane251 = plotter3.Children[i] as LineGraph;
                                                }
                                                if (plane251 != null)
                                                    plane251.LinePen = new Pen(Brushes.Green, 1);
                                                for (int i = 0; i < plotter4.Children.Count; i++)
                                                {
                                                    if (plotter4.Children[i] is LineGraph)
                                                        plane251 = plotter4.Children[i] as LineGraph;
                                                }
                                                if (plane251 != null)
                                                    plane251.LinePen = new Pen(Brushes.Yellow, 1);
                                                graph.LinePen = new Pen(Brushes.Red, 1);
                                                this.ProductName = "TELID® 251 - Temperature transponder";
                                                imageTELID.Source = (ImageSource)this.FindResource("T251");
                                                this.Symbol = Symbols.Temperature;
                                                this.Symbol2 = Symbols.Temperature;
                                                this.Symbol3 = Symbols.Temperature;
                                                this.Symbol4 = Symbols.Temperature;
                                                this.m_unit = m_ConfigUnitTemp;
                                                this.m_unit2 = m_ConfigUnitTemp;
                                                this.m_unit3 = m_ConfigUnitTemp;
                                                this.m_unit4 = m_ConfigUnitTemp;
                                                break;
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                this.ProductName = "TELID® 251 - Temperature transponder";
                                graph.LinePen = new Pen(Brushes.Green, 1);
                                this.m_symbol = Symbols.Temperature;
                                this.m_unit = m_ConfigUnitTemp;
                                imageTELID.Source = (ImageSource)this.FindResource("T251");
                            }
                            break;
                        // Four resistance channels in kΩ, with red, blue, green and yellow pens
                        // for plotter to plotter4.
                        case TELIDProductCodes.TELIDInUse3:  //TELID InUse 3
                            LineGraph planeInUse = null;
                            for (int i = 0; i < plotter2.Children.Count; i++)
                            {
                                if (plotter2.Children[i] is LineGraph)
                                    planeInUse = plotter2.Children[i] as LineGraph;
                            }
                            if (planeInUse != null)
                                planeInUse.LinePen = new Pen(Brushes.Blue, 1);
                            for (int i = 0; i < plotter3.Children.Count; i++)
                            {
                                if (plotter3.Children[i] is LineGraph)
                                    planeInUse = plotter3.Children[i] as LineGraph;
                            }
                            if (planeInUse != null)
                                planeInUse.LinePen = new Pen(Brushes.Green, 1);
                            for (int i = 0; i < plotter4.Children.Count; i++)
                            {
                                if (plotter4.Children[i] is LineGraph)
                                    planeInUse = plotter4.Children[i] as LineGraph;
                            }
                            if (planeInUse != null)
                                planeInUse.LinePen = new Pen(Brushes.Yellow, 1);

                            graph.LinePen = new Pen(Brushes.Red, 1);
                            this.ProductName = "TELID® InUse 3 - Resistance transponder";
                            imageTELID.Source = (ImageSource)this.FindResource("TInUse");
                            this.Symbol = Symbols.Resistance;
                            this.Symbol2 = Symbols.Resistance;
                            this.Symbol3 = Symbols.Resistance;
                            this.Symbol4 = Symbols.Resistance;
                            this.m_unit = "kΩ";
                            this.m_unit2 = "kΩ";
                            this.m_unit3 = "kΩ";
                            this.m_unit4 = "kΩ";
                            break;
                        // Three magnetic axes in µT: x on plotter (red), y on plotter2 (blue), z
                        // on plotter3 (green).
                        case TELIDProductCodes.TELID271:   //TELID 271
                            LineGraph plane271 = null;
                            for (int i = 0; i < plotter2.Children.Count; i++)
                            {
                                if (plotter2.Children[i] is LineGraph)
                                    plane271 = plotter2.Children[i] as LineGraph;
                            }
                            if (plane271 != null)
                                plane271.LinePen = new Pen(Brushes.Blue, 1);
                            for (int i = 0; i < plotter3.Children.Count; i++)
                            {
                                if (plotter3.Children[i] is LineGraph)
                                    plane271 = plotter3.Children[i] as LineGraph;
                            }
                            if (plane271 != null)
                                plane271.LinePen = new Pen(Brushes.Green, 1);

                            graph.LinePen = new Pen(Brushes.Red, 1);
                            this.ProductName = "TELID® 271 - Magnetic field transponder";
                            imageTELID.Source = (ImageSource)this.FindResource("T271");
                            this.Symbol = Symbols.xAxis;
                            this.Symbol2 = Symbols.yAxis;
                            this.Symbol3 = Symbols.zAxis;
                            this.m_unit = "µT";
                            this.m_unit2 = "µT";
                            this.m_unit3 = "µT";
                            break;
                        // Pens, the x/y/z symbols and the g units are set for every version.
                        // Version 0x10 gets a name marked not supported, which also makes
                        // GetLogInfo return null. Versions other than 0x10 to 0x13 and 0x15 keep
                        // the existing header.
                        case TELIDProductCodes.TELID28x:   //TELID 281/282
                            LineGraph plane281 = null;
                            for (int i = 0; i < plotter2.Children.Count; i++)
                            {
                                if (plotter2.Children[i] is LineGraph)
                                    plane281 = plotter2.Children[i] as LineGraph;
                            }
                            if (plane281 != null)
                                plane281.LinePen = new Pen(Brushes.Blue, 1);
                            for (int i = 0; i < plotter3.Children.Count; i++)
                            {
                                if (plotter3.Children[i] is LineGraph)
                                    plane281 = plotter3.Children[i] as LineGraph;
                            }
                            if (plane281 != null)
                                plane281.LinePen = new Pen(Brushes.Green, 1);

                            graph.LinePen = new Pen(Brushes.Red, 1);
                            switch (TELID_HF_BytesCodes.VersionCode)  //TELID 281 & TELID 282
                            {
                                case 0x10:
                                    this.ProductName = "TELID® 281.3Da - Not supported";
                                    break;
                                case 0x12:  // T281.i
                                    this.ProductName = "TELID® 281.i - Inclination transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T281.i");
                                    break;
                                case 0x11:  // T282.i
                                case 0x13:  // T282.i
                                    this.ProductName = "TELID® 282.i - Inclination transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T282q43");
                                    break;
                                case 0x15:  // T282.3D
                                    this.ProductName = "TELID® 282.3D - Vibration transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T282_3d");
                                    break;
                            }

                            this.Symbol = Symbols.xAxis;
                            this.Symbol2 = Symbols.yAxis;
                            this.Symbol3 = Symbols.zAxis;
                            this.m_unit = "g";
                            this.m_unit2 = "g";
                            this.m_unit3 = "g";
                            break;
                        case TELIDProductCodes.TELID34x:  //TELID 343.02
                            // Only version 0x33 gets a name, pressure in bar and temperature in
                            // the configured unit. Any other version gets a black pen and an
                            // unknown-style name from the first two bytes in unpadded hex; for
                            // example, 0xAB and 0x07 give "PC 0xAB, VC 0x7". GetLogInfo returns
                            // null for any name containing "unknown".
                            if (TELID_HF_BytesCodes.VersionCode == 0x33)
                            {
                                this.ProductName = "TELID® 343.02 - Pressure transponder";
                                this.m_unit = "bar";
                                imageTELID.Source = (ImageSource)this.FindResource("T343");
                                graph.LinePen = new Pen(Brushes.Purple, 1);
                                this.Symbol = Symbols.Pressure;
                                this.Symbol2 = Symbols.Temperature;
                                this.m_unit2 = m_ConfigUnitTemp;
                            }
                            else
                            {
                                graph.LinePen = new Pen(Brushes.Black, 1);
                                this.ProductName = String.Format("TELID® unknown - PC 0x{0:X}, VC 0x{1:X}", _bytes[0], _bytes[1]);
                            }
                            break;
                        // Same naming, units and pen as the 0x33 branch above, without a version
                        // check.
                        case TELIDProductCodes.TELID343_02:  //TELID 343.02
                            this.ProductName = "TELID® 343.02 - Pressure transponder";
                            this.m_unit = "bar";
                            imageTELID.Source = (ImageSource)this.FindResource("T343");
                            graph.LinePen = new Pen(Brushes.Purple, 1);
                            this.Symbol = Symbols.Pressure;
                            this.Symbol2 = Symbols.Temperature;
                            this.m_unit2 = m_ConfigUnitTemp;
                            break;
                        case TELIDProductCodes.WeightModule:  //Weight module
                            // Version 0x00 is three channels: weight in g (black), pressure in the
                            // configured unit (purple) and temperature in the configured unit
                            // (green). Any other version is weight only, including versions whose
                            // layout left every plotter hidden.
                            if (TELID_HF_BytesCodes.VersionCode == 0x00)
                            {
                                LineGraph planeWeight = null;
                                for (int i = 0; i < plotter2.Children.Count; i++)
                                {
                                    if (plotter2.Children[i] is LineGraph)
                                        planeWeight = plotter2.Children[i] as LineGraph;
                                }
                                if (planeWeight != null)
                                    planeWeight.LinePen = new Pen(Brushes.Purple, 1);
                                for (int i = 0; i < plotter3.Children.Count; i++)
                                {
                                    if (plotter3.Children[i] is LineGraph)
                                        planeWeight = plotter3.Children[i] as LineGraph;
                                }
                                if (planeWeight != null)
                                    planeWeight.LinePen = new Pen(Brushes.Green, 1);
                                graph.LinePen = new Pen(Brushes.Black, 1);
                                this.ProductName = "Weight Module";
                                this.Symbol = Symbols.Weight;
                                this.m_unit = "g";
                                this.Symbol2 = Symbols.Pressure;
                                this.m_unit2 = m_ConfigUnitPress;
                                this.Symbol3 = Symbols.Temperature;
                                this.m_unit3 = m_ConfigUnitTemp;
                            }
                            else
                            {
                                graph.LinePen = new Pen(Brushes.Black, 1);
                                this.ProductName = "Weight Module";
                                this.Symbol = Symbols.Weight;
                                this.m_unit = "g";
                            }
                            break;
                        // Unlisted codes get the unknown-style name, so GetLogInfo refuses to
                        // export them.
                        default:
                            graph.LinePen = new Pen(Brushes.Black, 1);
                            this.ProductName = String.Format("TELID® unknown - PC 0x{0:X}, VC 0x{1:X}", _bytes[0], _bytes[1]);
                            break;
                    }
                }
                // Set whether or not a LineGraph was found, so later calls to either SetType_*
                // method return at once.
                m_TypeSet = true;
            }
        }

        /// <summary>
        /// Sets up the card from three code characters: group, code and version. It drops the T2xx
        /// code bytes and stores the characters as UHF_ProductChars. Then it follows the same plan
        /// as SetType_T2xx: a layout switch, then a naming switch that needs a LineGraph on
        /// plotter. It checks m_TypeSet but never sets it, so each call redoes the work; repeating
        /// the same characters gives the same result.
        /// </summary>
        public void SetType_T4xx(char _pgroup, char _pcode, char _pversion)
        {
            // If type is not set we proceed
            if (!m_TypeSet)
            {
                // Null code bytes send IO readings in AddNewValue to the single-bit path, skip
                // AddNewValues3's viewport clamp, and route GetLogInfo to its second branch with
                // per-row RSSI.
                this.TELID_HF_BytesCodes = null;
                TELID_UHF_ProductInfo = new UHF_ProductChars(_pgroup, _pcode, _pversion);

                switch (_pgroup)
                {
                    case TELIDProductCodes.DIN_PGroup_T4xx_Rocky:
                        // On Platform.IsMSSComputer machines every Rocky-group card also shows
                        // labelValue3, the label SetNewTextRocky writes.
                        if (microsensys.DevTools.Platform.IsMSSComputer)
                        {
                            labelValue3.Visibility = System.Windows.Visibility.Visible;
                        }
                        switch (_pcode)
                        {
                            // Two-channel Rocky codes, matching the two symbols and pens the
                            // naming switch gives them, with columns cut to three.
                            case TELIDProductCodes.DIN_PCode_T400R_T432:
                            case TELIDProductCodes.DIN_PCode_T400R_T442:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                plotter2.Visibility = System.Windows.Visibility.Visible;
                                labelValue.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                            case TELIDProductCodes.DIN_PCode_T400R_T452:
                                // Version '9' is two channels, to which the naming switch adds
                                // temperature as the second. Every other version is one channel.
                                switch (_pversion)
                                {
                                    case '9':
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // Three-channel Rocky codes show plotter to plotter3 and labelValue to
                            // labelValue3, with columns cut to four.
                            case TELIDProductCodes.DIN_PCode_T400R_T482:
                            case TELIDProductCodes.DIN_PCode_T400R_T492:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                plotter2.Visibility = System.Windows.Visibility.Visible;
                                plotter3.Visibility = System.Windows.Visibility.Visible;
                                labelValue.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                labelValue3.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                            case TELIDProductCodes.DIN_PCode_T400R_T422:
                                // Version '2' is the two-channel light variant; the other versions
                                // have one channel.
                                switch (_pversion)
                                {
                                    case '2':
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // Rocky codes not listed here get the one-channel layout, including
                            // the two that the naming switch names with a single symbol.
                            default:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                        }
                        break;
                    case TELIDProductCodes.DIN_PGroup_T4xx:
                        switch (_pcode)
                        {
                            // Test code version '3' has three axes and so gets three plotters;
                            // other versions are one channel.
                            case TELIDProductCodes.DIN_PCode_T4xxRockyTESTS:
                                switch (_pversion)
                                {
                                    case '3':
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        plotter3.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue3.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 4)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // Versions '0' and '1' are two channels; every other version,
                            // including 'A', is one.
                            case TELIDProductCodes.DIN_PCode_T4xxEmTESTS:
                                switch (_pversion)
                                {
                                    case '0':
                                    case '1':
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // Version '1' is two IO channels, and on Platform.IsMSSComputer
                            // machines it also shows labelValue3. Other versions, including '2',
                            // start with one channel.
                            case TELIDProductCodes.DIN_PCode_T402:
                                switch (_pversion)
                                {
                                    case '1':
                                        if (microsensys.DevTools.Platform.IsMSSComputer)
                                        {
                                            labelValue3.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // This code always has two channels, pressure and temperature,
                            // whatever the version.
                            case TELIDProductCodes.DIN_PCode_T441:
                                if (microsensys.DevTools.Platform.IsMSSComputer)
                                {
                                    labelValue3.Visibility = System.Windows.Visibility.Visible;
                                }
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                plotter2.Visibility = System.Windows.Visibility.Visible;
                                labelValue.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                            // Version '1' is two channels with symbols blanked by the naming
                            // switch; other versions are one channel.
                            case TELIDProductCodes.DIN_PCode_T451:
                                switch (_pversion)
                                {
                                    case '1':
                                        if (microsensys.DevTools.Platform.IsMSSComputer)
                                        {
                                            labelValue3.Visibility = System.Windows.Visibility.Visible;
                                        }
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        plotter2.Visibility = System.Windows.Visibility.Visible;
                                        labelValue.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                    default:
                                        plotter.Visibility = System.Windows.Visibility.Visible;
                                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                        {
                                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                        }
                                        break;
                                }
                                break;
                            // Unlisted T4xx codes are one channel. That includes codes the naming
                            // switch handles, such as the stripe code and the literal 'L'.
                            default:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                        }
                        break;
                    // Three MAX-group codes are two channels (a measured value plus temperature);
                    // the rest, including the T211 code, are one.
                    case TELIDProductCodes.DIN_PGroup_T2xx_MAX:
                        switch (_pcode)
                        {
                            case TELIDProductCodes.DIN_PCode_T235_MAX:
                            case TELIDProductCodes.DIN_PCode_T241_MAX:
                            case TELIDProductCodes.DIN_PCode_T231_MAX:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                plotter2.Visibility = System.Windows.Visibility.Visible;
                                labelValue.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 3)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                            default:
                                plotter.Visibility = System.Windows.Visibility.Visible;
                                labelValue2.Visibility = System.Windows.Visibility.Visible;
                                while (this.gridComboBox.ColumnDefinitions.Count > 2)
                                {
                                    this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                                }
                                break;
                        }
                        break;
                    // Unknown groups still get one visible plot so their readings show.
                    default:
                        plotter.Visibility = System.Windows.Visibility.Visible;
                        labelValue2.Visibility = System.Windows.Visibility.Visible;
                        while (this.gridComboBox.ColumnDefinitions.Count > 2)
                        {
                            this.gridComboBox.ColumnDefinitions.RemoveAt(this.gridComboBox.ColumnDefinitions.Count - 1);
                        }
                        break;
                }

                // As in SetType_T2xx, the last LineGraph on plotter is used, and without one
                // nothing below is named or coloured.
                LineGraph graph = null;
                for (int i = 0; i < plotter.Children.Count; i++)
                {
                    if (plotter.Children[i] is LineGraph)
                        graph = plotter.Children[i] as LineGraph;
                }
                if (graph != null)
                {
                    switch (_pgroup)
                    {
                        case TELIDProductCodes.DIN_PGroup_T4xx_Rocky:
                            switch (_pcode)
                            {
                                // Gets a name, black pen and picture, but keeps whatever symbol
                                // and unit the card had. A null symbol shows as nothing in labels.
                                case TELIDProductCodes.DIN_PCode_T400R_T402:
                                    this.ProductName = "TELID® 402.R - Temperature transponder";
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx0x");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T400R_T412:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 412.R - Temperature transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx1x");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T400R_T432:
                                    this.ProductName = "TELID® 432.R - T+RH transponder";
                                    this.Symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.Symbol2 = Symbols.Humidity;
                                    this.m_unit2 = "%";
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx3x");
                                    LineGraph plane432R = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane432R = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane432R != null)
                                        plane432R.LinePen = new Pen(Brushes.Blue, 1);
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    break;
                                case TELIDProductCodes.DIN_PCode_T400R_T442:
                                    this.ProductName = "TELID® 442.R - P+T transponder";
                                    this.Symbol = Symbols.Pressure;
                                    this.m_unit = m_ConfigUnitPress;
                                    this.Symbol2 = Symbols.Temperature;
                                    this.m_unit2 = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx4x");
                                    LineGraph plane442R = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane442R = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane442R != null)
                                        plane442R.LinePen = new Pen(Brushes.Green, 1);
                                    graph.LinePen = new Pen(Brushes.Purple, 1);
                                    break;
                                // Versions '0' and '9' get names, and '9' adds temperature as
                                // channel 2. Every version gets the blue pen and voltage in V;
                                // other versions keep the existing header.
                                case TELIDProductCodes.DIN_PCode_T400R_T452:
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName = "TELID® 452 - Voltage transponder";
                                            imageTELID.Source = (ImageSource)this.FindResource("Tx5x");
                                            break;
                                        case '9':
                                            this.ProductName = "TELID® 452 - Voltage+Temp transponder";
                                            this.Symbol2 = Symbols.Temperature;
                                            this.m_unit2 = m_ConfigUnitTemp;
                                            imageTELID.Source = (ImageSource)this.FindResource("Tx5x");
                                            break;
                                    }
                                    graph.LinePen = new Pen(Brushes.Blue, 1);
                                    this.Symbol = Symbols.Voltage;
                                    this.m_unit = "V";
                                    break;
                                case TELIDProductCodes.DIN_PCode_T400R_T482:
                                    this.ProductName = "TELID® 482.R - Vibration transponder";
                                    this.Symbol = Symbols.xAxis;
                                    this.Symbol2 = Symbols.yAxis;
                                    this.Symbol3 = Symbols.zAxis;
                                    this.m_unit = "g";
                                    this.m_unit2 = "g";
                                    this.m_unit3 = "g";
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx8x");
                                    LineGraph plane482R = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane482R = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane482R != null)
                                        plane482R.LinePen = new Pen(Brushes.Blue, 1);
                                    for (int i = 0; i < plotter3.Children.Count; i++)
                                    {
                                        if (plotter3.Children[i] is LineGraph)
                                            plane482R = plotter3.Children[i] as LineGraph;
                                    }
                                    if (plane482R != null)
                                        plane482R.LinePen = new Pen(Brushes.Green, 1);
                                    graph.LinePen = new Pen(Brushes.Red, 1);
                                    break;
                                case TELIDProductCodes.DIN_PCode_T400R_T492:
                                    this.ProductName = "TELID® 492.R - T+RH+P transponder";
                                    this.Symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.Symbol2 = Symbols.Humidity;
                                    this.m_unit2 = "%";
                                    this.Symbol3 = Symbols.Pressure;
                                    this.m_unit3 = m_ConfigUnitPress;
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx4x");
                                    LineGraph plane492R = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane492R = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane492R != null)
                                        plane492R.LinePen = new Pen(Brushes.Blue, 1);
                                    for (int i = 0; i < plotter3.Children.Count; i++)
                                    {
                                        if (plotter3.Children[i] is LineGraph)
                                            plane492R = plotter3.Children[i] as LineGraph;
                                    }
                                    if (plane492R != null)
                                        plane492R.LinePen = new Pen(Brushes.Purple, 1);
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    break;
                                // Version '0' is lux, '1' is UV index with no unit, and '2' is
                                // both, with plotter2 also drawn in black. Other versions keep the
                                // existing header and symbol.
                                case TELIDProductCodes.DIN_PCode_T400R_T422:
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName = "TELID® 422.l - Light (LUX) transponder";
                                            this.Symbol = Symbols.Illuminance;
                                            this.m_unit = "lx";
                                            break;
                                        case '1':
                                            this.ProductName = "TELID® 422.uv - Light (UV index) transponder";
                                            this.Symbol = Symbols.UVindex;
                                            this.m_unit = "";
                                            break;
                                        case '2':
                                            this.ProductName = "TELID® 422.l.uv - Light (LUX + UV index) transponder";
                                            this.Symbol = Symbols.Illuminance;
                                            this.Symbol2 = Symbols.UVindex;
                                            this.m_unit = "lx";
                                            this.m_unit2 = "";
                                            LineGraph plane422 = null;
                                            for (int i = 0; i < plotter2.Children.Count; i++)
                                            {
                                                if (plotter2.Children[i] is LineGraph)
                                                    plane422 = plotter2.Children[i] as LineGraph;
                                            }
                                            if (plane422 != null)
                                                plane422.LinePen = new Pen(Brushes.Black, 1);
                                            break;
                                    }
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    break;
                                // The unknown-style name lists the three characters as given; for
                                // example, group 'X', code 'Y', version 'Z' give "PG X, PC Y, PV
                                // Z".
                                default:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = String.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        case TELIDProductCodes.DIN_PGroup_T4xx:
                            // A green pen, temperature and the configured unit are the defaults
                            // for this group. Each code below overrides only what differs.
                            graph.LinePen = new Pen(Brushes.Green, 1);
                            this.m_symbol = Symbols.Temperature;
                            this.m_unit = m_ConfigUnitTemp;
                            switch (_pcode)
                            {
                                // IO codes send readings through AddNewValue's single-bit path.
                                // Version '1' adds a second IO channel on plotter2, and version
                                // '2' is renamed.
                                case TELIDProductCodes.DIN_PCode_T402:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.m_symbol = Symbols.IO;
                                    this.m_unit = "";
                                    this.ProductName = "TELID® 402 - I/O transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T402");

                                    switch (_pversion)
                                    {
                                        case '1':
                                            this.Symbol2 = Symbols.IO;
                                            this.Unit2 = "";
                                            LineGraph plane402 = null;
                                            for (int i = 0; i < plotter2.Children.Count; i++)
                                            {
                                                if (plotter2.Children[i] is LineGraph)
                                                    plane402 = plotter2.Children[i] as LineGraph;
                                            }
                                            if (plane402 != null)
                                                plane402.LinePen = new Pen(Brushes.Black, 1);
                                            graph.LinePen = new Pen(Brushes.Black, 1);
                                            break;
                                        case '2':
                                            this.ProductName = "TELID® 402.L2 - LED transponder";
                                            imageTELID.Source = (ImageSource)this.FindResource("Tx0x");
                                            // Hiding plotter after the layout switch made it
                                            // visible leaves no visible channel. Readings are
                                            // still stored, but GetLogInfo rows for this version
                                            // carry no values.
                                            plotter.Visibility = System.Windows.Visibility.Hidden;
                                            break;
                                    }
                                    break;
                                case TELIDProductCodes.DIN_PCode_T403:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.m_symbol = Symbols.IO;
                                    this.m_unit = "";
                                    this.ProductName = "TELID® 403 - I/O transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T403_2");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T412:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 412 - Temperature transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T412");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T412_02:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 412.HT - Temperature transponder";
                                    switch (_pversion)
                                    {
                                        case '0':
                                        case '1':
                                            imageTELID.Source = (ImageSource)this.FindResource("T412");
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                // The HumState symbol sends single readings through AddNewValue's
                                // folding to a 0..2 index and the 255 OFF case.
                                case TELIDProductCodes.DIN_PCode_T432stripe:
                                    this.ProductName = "TELID® 432.stripe - RH Index transponder";
                                    this.Symbol = Symbols.HumState;
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx3x");
                                    LineGraph plane432s = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane432s = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane432s != null)
                                        plane432s.LinePen = new Pen(Brushes.Blue, 1);
                                    graph.LinePen = new Pen(Brushes.Blue, 1);
                                    break;
                                // The code character 'L' is matched as a literal. It gets
                                // temperature and humidity symbols, the configured unit and %, a
                                // blue pen for plotter2 and green for plotter.
                                case 'L':
                                    this.ProductName = "TELID® 492.R - T+RH transponder";
                                    this.Symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.Symbol2 = Symbols.Humidity;
                                    this.m_unit2 = "%";
                                    LineGraph plane492 = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane492 = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane492 != null)
                                        plane492.LinePen = new Pen(Brushes.Blue, 1);
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    break;
                                case TELIDProductCodes.DIN_PCode_T472:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.m_symbol = Symbols.IO;
                                    this.m_unit = "";
                                    this.ProductName = "TELID® 472.R1 - Proximity transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T472r1");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T473:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.m_symbol = Symbols.IO;
                                    this.m_unit = "";
                                    this.ProductName = "TELID® 473.R1 - Proximity transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("T473r1");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T412_02r:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 412.02r - Temperature transponder";
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx1x");
                                    break;
                                // Voltage in V is the default for this code. Version '1' blanks
                                // both symbols and units, so labels show bare numbers and
                                // GetLogInfo gets empty column names. Version '2' uses "C = " in
                                // pF, which GetLogInfo reduces to "C".
                                case TELIDProductCodes.DIN_PCode_T451:
                                    graph.LinePen = new Pen(Brushes.Blue, 1);
                                    this.Symbol = Symbols.Voltage;
                                    this.m_unit = "V";
                                    this.ProductName = "TELID® 451 - Voltage transponder";
                                    switch (_pversion)
                                    {
                                        case '1':
                                            this.Symbol = "";
                                            this.m_unit = "";
                                            this.Symbol2 = "";
                                            this.Unit2 = "";
                                            LineGraph plane451 = null;
                                            for (int i = 0; i < plotter2.Children.Count; i++)
                                            {
                                                if (plotter2.Children[i] is LineGraph)
                                                    plane451 = plotter2.Children[i] as LineGraph;
                                            }
                                            if (plane451 != null)
                                                plane451.LinePen = new Pen(Brushes.Blue, 1);
                                            graph.LinePen = new Pen(Brushes.Black, 1);
                                            break;
                                        case '2':
                                            this.ProductName = "TELID® 451.cap - Capacitive transponder";
                                            this.Symbol = "C = ";
                                            this.m_unit = "pF";
                                            break;
                                    }
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx5x");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T412_Brilanix:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 412 (Brilanix) - Temperature transponder";
                                    break;
                                case TELIDProductCodes.DIN_PCode_T441:
                                    this.ProductName = "TELID® 441 - T+P transponder";
                                    this.Symbol = Symbols.Pressure;
                                    this.Symbol2 = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitPress;
                                    this.m_unit2 = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("Tx4x");
                                    LineGraph plane441 = null;
                                    for (int i = 0; i < plotter2.Children.Count; i++)
                                    {
                                        if (plotter2.Children[i] is LineGraph)
                                            plane441 = plotter2.Children[i] as LineGraph;
                                    }
                                    if (plane441 != null)
                                        plane441.LinePen = new Pen(Brushes.Green, 1);
                                    graph.LinePen = new Pen(Brushes.Purple, 1);
                                    break;
                                // These three codes get only a name and a black pen, so they keep
                                // the group's temperature symbol and unit.
                                case TELIDProductCodes.DIN_PCode_T512:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = "TELID® 512 - Temperature Logger (Not supported)";
                                    break;
                                case TELIDProductCodes.DIN_PCode_T511:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = "TELID® 511 - Temperature logger (Not supported)";
                                    break;
                                case TELIDProductCodes.DIN_PCode_T521:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = "TELID® 521 - Schock logger (Not supported)";
                                    break;
                                // Versions '0' to '2' only change the name. Version '3' turns the
                                // card into x/y/z in g with red, blue and green pens, matching the
                                // three-plotter layout chosen above.
                                case TELIDProductCodes.DIN_PCode_T4xxRockyTESTS:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 4xx Tests";
                                    switch (_pversion)
                                    {
                                        case '0':
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+TMP121";
                                            break;
                                        case '1':
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+ADS1118";
                                            break;
                                        case '2':
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+BME280";
                                            break;
                                        case '3':
                                            LineGraph plane4xxZ = null;
                                            for (int i = 0; i < plotter2.Children.Count; i++)
                                            {
                                                if (plotter2.Children[i] is LineGraph)
                                                    plane4xxZ = plotter2.Children[i] as LineGraph;
                                            }
                                            if (plane4xxZ != null)
                                                plane4xxZ.LinePen = new Pen(Brushes.Blue, 1);
                                            for (int i = 0; i < plotter3.Children.Count; i++)
                                            {
                                                if (plotter3.Children[i] is LineGraph)
                                                    plane4xxZ = plotter3.Children[i] as LineGraph;
                                            }
                                            if (plane4xxZ != null)
                                                plane4xxZ.LinePen = new Pen(Brushes.Green, 1);
                                            graph.LinePen = new Pen(Brushes.Red, 1);
                                            this.ProductName = "TELID® 4xx Tests - Rocky100+ADXL362";
                                            this.Symbol = Symbols.xAxis;
                                            this.Symbol2 = Symbols.yAxis;
                                            this.Symbol3 = Symbols.zAxis;
                                            this.m_unit = "g";
                                            this.m_unit2 = "g";
                                            this.m_unit3 = "g";
                                            break;
                                    }
                                    break;
                                // Versions '0' and '1' have illuminance and temperature with empty
                                // units and black pens. 'A' is capacitance in pF. Other versions
                                // keep the temperature defaults.
                                case TELIDProductCodes.DIN_PCode_T4xxEmTESTS:
                                    graph.LinePen = new Pen(Brushes.Green, 1);
                                    this.m_symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    this.ProductName = "TELID® 4xx Tests";
                                    switch (_pversion)
                                    {
                                        case '0':
                                        case '1':
                                            this.ProductName = "TELID® 4xx Tests - EM+???";
                                            this.Symbol = Symbols.Illuminance;
                                            this.Symbol2 = Symbols.Temperature;
                                            this.m_unit = "";
                                            this.m_unit2 = "";
                                            LineGraph plane4xxY = null;
                                            for (int i = 0; i < plotter2.Children.Count; i++)
                                            {
                                                if (plotter2.Children[i] is LineGraph)
                                                    plane4xxY = plotter2.Children[i] as LineGraph;
                                            }
                                            if (plane4xxY != null)
                                                plane4xxY.LinePen = new Pen(Brushes.Black, 1);
                                            graph.LinePen = new Pen(Brushes.Black, 1);
                                            break;
                                        case 'A':
                                            this.Symbol = "C = ";
                                            this.m_unit = "pF";
                                            this.ProductName = "TELID® 4xx Tests";
                                            break;
                                    }
                                    break;
                                default:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = String.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        case TELIDProductCodes.DIN_PGroup_T2xx_MAX:
                            // Defaults for the MAX group; the humidity and pressure codes override
                            // the pen, symbol and unit and add temperature as channel 2.
                            graph.LinePen = new Pen(Brushes.Green, 1);
                            this.m_symbol = Symbols.Temperature;
                            this.m_unit = m_ConfigUnitTemp;
                            switch (_pcode)
                            {
                                case TELIDProductCodes.DIN_PCode_T211_MAX:
                                    this.ProductName = "TELID® 211.03 - Temperature transponder";
                                    this.Symbol = Symbols.Temperature;
                                    this.m_unit = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("T211.01");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T231_MAX:
                                    graph.LinePen = new Pen(Brushes.Blue, 1);
                                    this.ProductName = "TELID® 231 - Humidity transponder";
                                    this.Symbol = Symbols.Humidity;
                                    this.m_unit = "%";
                                    this.Symbol2 = Symbols.Temperature;
                                    this.Unit2 = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("T231");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T235_MAX:
                                    graph.LinePen = new Pen(Brushes.Blue, 1);
                                    this.ProductName = "TELID® 235 - Humidity transponder";
                                    this.Symbol = Symbols.Humidity;
                                    this.m_unit = "%";
                                    this.Symbol2 = Symbols.Temperature;
                                    this.Unit2 = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("T235");
                                    break;
                                case TELIDProductCodes.DIN_PCode_T241_MAX:
                                    graph.LinePen = new Pen(Brushes.Purple, 1);
                                    this.ProductName = "TELID® 241.02 - Pressure transponder";
                                    this.Symbol = Symbols.Pressure;
                                    this.m_unit = m_ConfigUnitPress;
                                    this.Symbol2 = Symbols.Temperature;
                                    this.Unit2 = m_ConfigUnitTemp;
                                    imageTELID.Source = (ImageSource)this.FindResource("T241");
                                    break;
                                default:
                                    graph.LinePen = new Pen(Brushes.Black, 1);
                                    this.ProductName = String.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                                    break;
                            }
                            break;
                        default:
                            graph.LinePen = new Pen(Brushes.Black, 1);
                            this.ProductName = String.Format("TELID® unknown - PG {0}, PC {1}, PV {2}", _pgroup, _pcode, _pversion);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Turns a one-hot antenna mask into a 1-based number: bit 0 gives 1 and so on up to bit 7,
        /// which gives 8. For example, 16 (bit 4) gives "Ant 5". A mask of 0 or with more than one
        /// bit set, such as 3, falls to default and shows "Ant 0". The label becomes visible on the
        /// first call and stays visible.
        /// </summary>
        public void SetAntenna(byte _antMask)
        {
            this.Dispatcher.Invoke(new System.Action(() =>
            {
                if (this.labelAnt.Visibility != System.Windows.Visibility.Visible)
                {
                    this.labelAnt.Visibility = System.Windows.Visibility.Visible;
                }

                int antValue = 0;
                switch (_antMask)
                {
                    case 1:
                    case 2:
                        antValue = _antMask;
                        break;
                    case 4:
                        antValue = 3;
                        break;
                    case 8:
                        antValue = 4;
                        break;
                    case 16:
                        antValue = 5;
                        break;
                    case 32:
                        antValue = 6;
                        break;
                    case 64:
                        antValue = 7;
                        break;
                    case 128:
                        antValue = 8;
                        break;
                    default:
                        break;
                }
                this.labelAnt.Text = String.Format("Ant {0}", antValue);
            }
                ));

        }

        /// <summary>
        /// The outer Invoke moves the call to the UI thread, and the Invoke inside
        /// StartAnimationFound then runs inline.
        /// </summary>
        public void SetFound()
        {
            this.Dispatcher.Invoke(new System.Action(() => StartAnimationFound()));
        }

        /// <summary>
        /// Shows a signal reading as one of five bars. On Platform.IsMSSComputer machines it also
        /// shows dBm text and adds an entry to m_RSSIvalues. double.MinValue in any of the three
        /// numbers marks a failed read: nothing is drawn, and on those machines a NaN entry with
        /// the antenna number is stored so the list stays in step with the readings.
        /// </summary>
        public void SetRssiValue(double _value, double _min, double _max, int _antNumber)
        {
            bool error = false;
            if (_value == double.MinValue)
            {
                error = true;
            }
            if (_min == double.MinValue)
            {
                error = true;
            }
            if (_max == double.MinValue)
            {
                error = true;
            }
            if (error)
            {
                // This Add runs on the calling thread, while the successful-read Add below runs
                // inside Dispatcher.Invoke.
                if (microsensys.DevTools.Platform.IsMSSComputer)
                    m_RSSIvalues.Add(new RssiValueInfo(_antNumber, double.NaN));
            }
            else
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    // The border and caption show on every successful read; the numeric text shows
                    // only on Platform.IsMSSComputer machines.
                    if (this.label_RssiBorder.Visibility != System.Windows.Visibility.Visible)
                    {
                        this.label_RssiBorder.Visibility = System.Windows.Visibility.Visible;
                    }
                    if (this.rssiBorder.Visibility != System.Windows.Visibility.Visible)
                    {
                        this.rssiBorder.Visibility = System.Windows.Visibility.Visible;
                    }

                    if (microsensys.DevTools.Platform.IsMSSComputer)
                    {
                        if (this.label_Rssi.Visibility != System.Windows.Visibility.Visible)
                        {
                            this.label_Rssi.Visibility = System.Windows.Visibility.Visible;
                        }
                        if (this.textBlock_RssiValue.Visibility != System.Windows.Visibility.Visible)
                        {
                            this.textBlock_RssiValue.Visibility = System.Windows.Visibility.Visible;
                        }
                        // Rounded to one decimal before display and storage. For example, -61.27
                        // is shown as "-61.3 dBm". Math.Round sends midpoints to the even digit,
                        // so -61.25 becomes -61.2.
                        RSSIvalue = Math.Round(_value, 1);
                        this.textBlock_RssiValue.Text = String.Format("{0:0.0} dBm", RSSIvalue);
                        m_RSSIvalues.Add(new RssiValueInfo(_antNumber, RSSIvalue));
                    }
                    // One bar at most is shown: 90 and up is bar 5, 70 up to 90 is bar 4, 50 up to
                    // 70 is bar 3, 30 up to 50 is bar 2, 10 up to 30 is bar 1, and below 10 none.
                    // Each branch hides the other bars. For example, -60 with min -80 and max -40
                    // is 50%, bar 3. A NaN percentage fails every test and hides all five.
                    double percentage = getPercentage(_value, _min, _max);
                    if (percentage >= 90)
                    {
                        rect_Rssi_5.Visibility = Visibility.Visible;
                        rect_Rssi_1.Visibility = Visibility.Hidden;
                        rect_Rssi_2.Visibility = Visibility.Hidden;
                        rect_Rssi_3.Visibility = Visibility.Hidden;
                        rect_Rssi_4.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        rect_Rssi_5.Visibility = Visibility.Hidden;
                        if (percentage >= 70)
                        {
                            rect_Rssi_4.Visibility = Visibility.Visible;
                            rect_Rssi_1.Visibility = Visibility.Hidden;
                            rect_Rssi_2.Visibility = Visibility.Hidden;
                            rect_Rssi_3.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            rect_Rssi_4.Visibility = Visibility.Hidden;
                            if (percentage >= 50)
                            {
                                rect_Rssi_3.Visibility = Visibility.Visible;
                                rect_Rssi_1.Visibility = Visibility.Hidden;
                                rect_Rssi_2.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                rect_Rssi_3.Visibility = Visibility.Hidden;
                                if (percentage >= 30)
                                {
                                    rect_Rssi_2.Visibility = Visibility.Visible;
                                    rect_Rssi_1.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    rect_Rssi_2.Visibility = Visibility.Hidden;
                                    if (percentage >= 10)
                                    {
                                        rect_Rssi_1.Visibility = Visibility.Visible;
                                    }
                                    else
                                    {
                                        rect_Rssi_1.Visibility = Visibility.Hidden;
                                    }
                                }
                            }
                        }
                    }
                }
                    ));
            }
        }

        /// <summary>
        /// Updates the quality marker only when the byte differs from the last one: 0 clears it, 1
        /// shows H on light coral, 2 shows L on light cyan, and 3 shows an empty black box. A byte
        /// above 3 leaves the label unchanged but is still remembered, so repeats of it are
        /// skipped.
        /// </summary>
        public void Set_RFmicron_DataQuality(byte _dataQualityByte)
        {
            if (_dataQualityByte != m_LastRFmDataQuality)
            {
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    switch (_dataQualityByte)
                    {
                        case 0:
                            this.label_RFmDataQuality.Content = "";
                            this.label_RFmDataQuality.Background = System.Windows.Media.Brushes.Transparent;
                            break;
                        case 1:
                            this.label_RFmDataQuality.Content = "H";
                            this.label_RFmDataQuality.Background = System.Windows.Media.Brushes.LightCoral;
                            break;
                        case 2:
                            this.label_RFmDataQuality.Content = "L";
                            this.label_RFmDataQuality.Background = System.Windows.Media.Brushes.LightCyan;
                            break;
                        case 3:
                            this.label_RFmDataQuality.Content = "";
                            this.label_RFmDataQuality.Background = System.Windows.Media.Brushes.Black;
                            break;
                    }
                    // Stored inside the Invoke, after the label change, while the comparison above
                    // reads it on the calling thread.
                    m_LastRFmDataQuality = _dataQualityByte;
                }));
            }
        }

        /// <summary>
        /// Maps [_min, _max] linearly onto [0, 100], with scale = 100 / (_max - _min) and offset =
        /// -_min * scale. For example, min -80 and max -40 give scale 2.5 and offset 200, so -60
        /// maps to 50. Results are not clamped, so values outside the range give results below 0 or
        /// above 100. Equal bounds divide by zero and give an infinite or NaN result.
        /// </summary>
        private double getPercentage(double _value, double _min, double _max)
        {
            double scale = 100 / (_max - _min);
            double offset = -_min * scale;
            return _value * scale + offset;
        }

        /// <summary>
        /// Changes only the toggle's caption and colour; T201_LED_State reads IsChecked directly.
        /// labelValue is made focusable just long enough for Focus() to take keyboard focus from
        /// the toggle, because Focus() on an element that is not focusable does nothing. It is then
        /// made unfocusable again.
        /// </summary>
        private void toggleButton_T201_Checked(object sender, RoutedEventArgs e)
        {
            (sender as ToggleButton).Content = "LED ON";
            (sender as ToggleButton).Foreground = new SolidColorBrush(Colors.Red);
            this.labelValue.Focusable = true;
            this.labelValue.Focus();
            this.labelValue.Focusable = false;
        }

        /// <summary>
        /// Mirror of the checked handler, with the OFF caption in dark red and the same focus move.
        /// </summary>
        private void toggleButton_T201_Unchecked(object sender, RoutedEventArgs e)
        {
            (sender as ToggleButton).Content = "LED OFF";
            (sender as ToggleButton).Foreground = new SolidColorBrush(Colors.DarkRed);
            this.labelValue.Focusable = true;
            this.labelValue.Focus();
            this.labelValue.Focusable = false;
        }

        /// <summary>
        /// Builds a TELIDLogInfo with codes, serial number, name and one Measurement row per stored
        /// reading, holding a value for each visible plotter. Non-null code bytes use the first
        /// branch; otherwise UHF info uses the second, which adds antenna and RSSI from
        /// m_RSSIvalues. Rows go by index when every visible channel has as many points as values,
        /// and by a fallback otherwise.
        /// </summary>
        public TELIDLogInfo GetLogInfo()
        {
            if (this.TELID_HF_BytesCodes != null)
            {
                // The TELID28x version 0x10 card and any card named with "unknown" export nothing,
                // so callers must handle a null result.
                if ((this.TELID_HF_BytesCodes.ProductCode == TELIDProductCodes.TELID28x) && (this.TELID_HF_BytesCodes.VersionCode == 0x10))
                    return null;
                if (ProductName.IndexOf("unknown") >= 0)
                    return null;
                TELIDLogInfo info = new TELIDLogInfo();
                // The is test already rejects null, so the date is taken only from a real
                // T243CalibrationValues on the TELID24x version 0x31 card.
                if ((this.TELID_HF_BytesCodes.ProductCode == TELIDProductCodes.TELID24x) && (this.TELID_HF_BytesCodes.VersionCode == 0x31) && (this.Calibration != null) && (this.Calibration is T243CalibrationValues))
                {
                    info.CalibrationTime = (this.Calibration as T243CalibrationValues).CalibrationTime.ToString("yyyy-MM-dd");
                }
                // The four codes are written as two-digit upper-case hex separated by spaces; for
                // example, 10, 255, 0 and 1 give "0A FF 00 01".
                info.ProductInfo = string.Format("{0:X2} {1:X2} {2:X2} {3:X2}", this.TELID_HF_BytesCodes.ProductCode, this.TELID_HF_BytesCodes.VersionCode, this.TELID_HF_BytesCodes.SubVerCode, this.TELID_HF_BytesCodes.AppCode);
                info.SerialNumber = SerialNumber;
                info.Type = ProductName;
                int numPlots = 0;
                bool errorAssignValues = false;
                // Only visible channels are compared with values, so a hidden channel's count
                // never matters. Any mismatch switches to the fallback below.
                if (plotter.Visibility == System.Windows.Visibility.Visible)
                {
                    numPlots++;
                }
                if (plotter2.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values2.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (plotter3.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values3.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (plotter4.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values4.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (!errorAssignValues)
                {
                    // Equal counts let one index address the same reading in every visible
                    // collection.
                    for (int i = 0; i < values.Count; i++)
                    {
                        // The 1 and NaN fill the two positions where the other branch puts the
                        // antenna number and RSSI. Timestamps are formatted to milliseconds with a
                        // comma before the fraction.
                        Measurement measurement = new Measurement(i, values[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), 1, double.NaN);
                        if (this.plotter.Visibility == System.Windows.Visibility.Visible)
                        {
                            // Column names are the symbols with spaces, '=' and ':' removed; for
                            // example, "C = " becomes "C". A null symbol on a visible plotter
                            // throws here.
                            measurement.AddValue(Symbol.Replace(" ", "").Replace("=", "").Replace(":", ""), values[i].Value, Unit);
                        }
                        if (this.plotter2.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol2.Replace(" ", "").Replace("=", "").Replace(":", ""), values2[i].Value, Unit2);
                        }
                        if (this.plotter3.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol3.Replace(" ", "").Replace("=", "").Replace(":", ""), values3[i].Value, Unit3);
                        }
                        if (this.plotter4.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol4.Replace(" ", "").Replace("=", "").Replace(":", ""), values4[i].Value, Unit4);
                        }
                        info.ValueList.Add(measurement);
                    }
                }
                else
                {
                    // Rows run up to the longest of the four collections, visible or not. Each
                    // row's timestamp comes from the first collection long enough to have that
                    // index. A channel adds a value only if its plotter is visible and it has that
                    // index. For example, 5 points in values and 3 in values2 give 5 rows, the
                    // last two with only the first channel.
                    int maxStoredValues = Math.Max(Math.Max(values.Count, values2.Count), Math.Max(values3.Count, values4.Count));
                    for (int indexSaveValue = 0; indexSaveValue < maxStoredValues; indexSaveValue++)
                    {
                        Measurement measurement;
                        if (indexSaveValue < values.Count)
                        {
                            measurement = new Measurement(indexSaveValue, values[indexSaveValue].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), 1, double.NaN);
                        }
                        else if (indexSaveValue < values2.Count)
                        {
                            measurement = new Measurement(indexSaveValue, values2[indexSaveValue].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), 1, double.NaN);
                        }
                        else if (indexSaveValue < values3.Count)
                        {
                            measurement = new Measurement(indexSaveValue, values3[indexSaveValue].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), 1, double.NaN);
                        }
                        else if (indexSaveValue < values4.Count)
                        {
                            measurement = new Measurement(indexSaveValue, values4[indexSaveValue].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), 1, double.NaN);
                        }
                        else
                        {
                            break;
                        }
                        if (plotter.Visibility == System.Windows.Visibility.Visible && indexSaveValue < values.Count)
                        {
                            measurement.AddValue(Symbol.Replace(" ", "").Replace("=", "").Replace(":", ""), values[indexSaveValue].Value, Unit);
                        }
                        if (plotter2.Visibility == System.Windows.Visibility.Visible && indexSaveValue < values2.Count)
                        {
                            measurement.AddValue(Symbol2.Replace(" ", "").Replace("=", "").Replace(":", ""), values2[indexSaveValue].Value, Unit2);
                        }
                        if (plotter3.Visibility == System.Windows.Visibility.Visible && indexSaveValue < values3.Count)
                        {
                            measurement.AddValue(Symbol3.Replace(" ", "").Replace("=", "").Replace(":", ""), values3[indexSaveValue].Value, Unit3);
                        }
                        if (plotter4.Visibility == System.Windows.Visibility.Visible && indexSaveValue < values4.Count)
                        {
                            measurement.AddValue(Symbol4.Replace(" ", "").Replace("=", "").Replace(":", ""), values4[indexSaveValue].Value, Unit4);
                        }
                        info.ValueList.Add(measurement);
                    }
                }
                // Returned even with no rows, for example when no reading has arrived yet.
                return info;
            }
            else if (this.TELID_UHF_ProductInfo != null)
            {
                // Same refusal as the first branch for cards named with "unknown".
                if (ProductName.IndexOf("unknown") >= 0)
                    return null;
                TELIDLogInfo info = new TELIDLogInfo();
                // The three code characters are joined with single spaces.
                info.ProductInfo = string.Format("{0} {1} {2}", TELID_UHF_ProductInfo.ProductGroup, TELID_UHF_ProductInfo.ProductCode, TELID_UHF_ProductInfo.ProductVersion);
                info.SerialNumber = SerialNumber;
                info.Type = ProductName;
                int numPlots = 0;
                bool errorAssignValues = false;
                if (plotter.Visibility == System.Windows.Visibility.Visible)
                {
                    numPlots++;
                }
                if (plotter2.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values2.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (plotter3.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values3.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (plotter4.Visibility == System.Windows.Visibility.Visible)
                {
                    if (values.Count != values4.Count)
                    {
                        errorAssignValues = true;
                    }
                    else
                    {
                        numPlots++;
                    }
                }
                if (!errorAssignValues)
                {
                    for (int i = 0; i < values.Count; i++)
                    {
                        Measurement measurement = null;
                        // RSSI is paired by position: row i uses m_RSSIvalues[i] when there are
                        // that many entries, and otherwise a Measurement without antenna and RSSI.
                        // On machines without Platform.IsMSSComputer the list stays empty, so
                        // every row takes the second form.
                        if (m_RSSIvalues != null)
                        {
                            if (m_RSSIvalues.Count > i)
                            {
                                measurement = new Measurement(i, values[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), m_RSSIvalues[i].AntNumber, m_RSSIvalues[i].Value);
                            }
                        }
                        if (measurement == null)
                        {
                            measurement = new Measurement(i, values[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"));
                        }
                        if (this.plotter.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol.Replace(" ", "").Replace("=", "").Replace(":", ""), values[i].Value, Unit);
                        }
                        if (this.plotter2.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol2.Replace(" ", "").Replace("=", "").Replace(":", ""), values2[i].Value, Unit2);
                        }
                        if (this.plotter3.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol3.Replace(" ", "").Replace("=", "").Replace(":", ""), values3[i].Value, Unit3);
                        }
                        if (this.plotter4.Visibility == System.Windows.Visibility.Visible)
                        {
                            measurement.AddValue(Symbol4.Replace(" ", "").Replace("=", "").Replace(":", ""), values4[i].Value, Unit4);
                        }
                        info.ValueList.Add(measurement);
                    }
                }
                else
                {
                    // This fallback merges channels by timestamp instead of index. Channel 1 rows
                    // are built first. Each point of channels 2 to 4 then joins the row whose
                    // timestamp string matches exactly to the millisecond, or starts a new row. A
                    // new row takes its index and RSSI from that channel's own position i, so row
                    // indices can repeat.
                    if (plotter.Visibility == System.Windows.Visibility.Visible)
                    {
                        for (int i = 0; i < values.Count; i++)
                        {
                            Measurement measurement = null;
                            if (m_RSSIvalues != null)
                            {
                                if (m_RSSIvalues.Count > i)
                                {
                                    measurement = new Measurement(i, values[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), m_RSSIvalues[i].AntNumber, m_RSSIvalues[i].Value);
                                }
                            }
                            if (measurement == null)
                            {
                                measurement = new Measurement(i, values[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"));
                            }
                            measurement.AddValue(Symbol.Replace(" ", "").Replace("=", "").Replace(":", ""), values[i].Value, Unit);
                            info.ValueList.Add(measurement);
                        }
                    }
                    if (plotter2.Visibility == System.Windows.Visibility.Visible)
                    {
                        for (int i = 0; i < values2.Count; i++)
                        {
                            // Find scans the whole list and returns the first exact match, so each
                            // lookup takes longer as rows accumulate. Two points of one channel in
                            // the same millisecond both go to the same row.
                            Measurement measurement = info.ValueList.Find
                                (delegate (Measurement x)
                                {
                                    return x.Timestamp.CompareTo(values2[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff")) == 0;
                                }
                                );
                            if (measurement == null)
                            {
                                if (m_RSSIvalues != null)
                                {
                                    if (m_RSSIvalues.Count > i)
                                    {
                                        measurement = new Measurement(i, values2[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), m_RSSIvalues[i].AntNumber, m_RSSIvalues[i].Value);
                                    }
                                }
                                if (measurement == null)
                                {
                                    measurement = new Measurement(i, values2[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"));
                                }
                                // The new row is added before its value, so later channels with
                                // the same timestamp find and extend it.
                                info.ValueList.Add(measurement);
                            }
                            measurement.AddValue(Symbol2.Replace(" ", "").Replace("=", "").Replace(":", ""), values2[i].Value, Unit2);
                        }
                    }
                    if (plotter3.Visibility == System.Windows.Visibility.Visible)
                    {
                        for (int i = 0; i < values3.Count; i++)
                        {
                            Measurement measurement = info.ValueList.Find
                                (delegate (Measurement x)
                                {
                                    return x.Timestamp.CompareTo(values3[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff")) == 0;
                                }
                                );
                            if (measurement == null)
                            {
                                if (m_RSSIvalues != null)
                                {
                                    if (m_RSSIvalues.Count > i)
                                    {
                                        measurement = new Measurement(i, values3[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), m_RSSIvalues[i].AntNumber, m_RSSIvalues[i].Value);
                                    }
                                }
                                if (measurement == null)
                                {
                                    measurement = new Measurement(i, values3[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"));
                                }
                                info.ValueList.Add(measurement);
                            }
                            measurement.AddValue(Symbol3.Replace(" ", "").Replace("=", "").Replace(":", ""), values3[i].Value, Unit3);
                        }
                    }
                    if (plotter4.Visibility == System.Windows.Visibility.Visible)
                    {
                        for (int i = 0; i < values4.Count; i++)
                        {
                            Measurement measurement = info.ValueList.Find
                                (delegate (Measurement x)
                                {
                                    return x.Timestamp.CompareTo(values4[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff")) == 0;
                                }
                                );
                            if (measurement == null)
                            {
                                if (m_RSSIvalues != null)
                                {
                                    if (m_RSSIvalues.Count > i)
                                    {
                                        measurement = new Measurement(i, values4[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"), m_RSSIvalues[i].AntNumber, m_RSSIvalues[i].Value);
                                    }
                                }
                                if (measurement == null)
                                {
                                    measurement = new Measurement(i, values4[i].Date.ToString("yyyy-MM-dd HH:mm:ss,fff"));
                                }
                                info.ValueList.Add(measurement);
                            }
                            measurement.AddValue(Symbol4.Replace(" ", "").Replace("=", "").Replace(":", ""), values4[i].Value, Unit4);
                        }
                    }
                    // Sorting the timestamp strings gives time order, because the fixed-width,
                    // year-first, 24-hour format compares character by character in time order.
                    // For example, "…09:59:59,999" sorts before "…10:00:00,000". List.Sort is not
                    // stable, so rows with equal timestamps may change order.
                    info.ValueList.Sort((Measurement x, Measurement y) =>
                    {
                        return x.Timestamp.CompareTo(y.Timestamp);
                    }
                        );
                }
                // Returned even when the lists held no points, with an empty ValueList.
                return info;
            }
            // Reached only when both TELID_HF_BytesCodes and TELID_UHF_ProductInfo are null.
            return null;
        }

        /// <summary>
        /// Forces a synchronous layout pass on each visible plotter and skips hidden ones. Unlike
        /// the other public update methods it does not go through Dispatcher, so it must be called
        /// on the UI thread.
        /// </summary>
        public void UpdateGraphs()
        {
            if (this.plotter.Visibility == System.Windows.Visibility.Visible) { this.plotter.UpdateLayout(); }
            if (this.plotter2.Visibility == System.Windows.Visibility.Visible) { this.plotter2.UpdateLayout(); }
            if (this.plotter3.Visibility == System.Windows.Visibility.Visible) { this.plotter3.UpdateLayout(); }
            if (this.plotter4.Visibility == System.Windows.Visibility.Visible) { this.plotter4.UpdateLayout(); }
        }
    }
}
