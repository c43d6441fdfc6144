/*
 * Shows one RFID tag found during a scan as a WPF card: its EPC or UID, an optional TID, a tag
 * type label, how often it was seen, which antenna reported it, and a five-step signal bar. The
 * reader side pushes results through setFound, setAntenna, setRssiValue and UpdateEpcUidTid, which
 * wrap their UI work in Dispatcher.Invoke so they can be called from a non-UI thread. Each
 * setFound or setAntenna call raises the scan count stored in a label and appends a timestamp,
 * while setRssiValue appends to an RSSI history list. TagType reads TagID, so TagID has to be set
 * before TagType.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using CustomControls.SensorControls;

namespace CustomControls
{
    /// <summary>
    /// Pairs an antenna number with one RSSI reading, so the history in ScanControl.RSSIvalues
    /// keeps track of where each value came from; Value is NaN when setRssiValue received an
    /// invalid input.
    /// </summary>
    public class RssiValueInfo
    {
        public int AntNumber;
        public double Value;

        public RssiValueInfo(int _antNumber, double _value)
        {
            AntNumber = _antNumber;
            Value = _value;
        }
    }

    /// <summary>
    /// Interaction logic for ScanControl.xaml
    /// </summary>
    public partial class ScanControl : UserControl
    {
        /// <summary>
        /// Backing store of RSSIvalue; it stays 0 until a reading is stored through that property.
        /// </summary>
        double m_currentRSSI;

        /// <summary>
        /// Gets one entry per counted scan, appended by incrementCounter on the UI thread together
        /// with the increment of NumberOfScans.
        /// </summary>
        public List<DateTime> Timestamps = new List<DateTime>();
        /// <summary>
        /// History of RSSI readings: valid ones are added only on Platform.IsMSSComputer, while
        /// invalid ones are always added as NaN, so its length can differ from Timestamps.
        /// </summary>
        public List<RssiValueInfo> RSSIvalues = new List<RssiValueInfo>();

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        public ScanControl()
        {
            // InitializeComponent has to run first, because InitVisibilities and the TagID setter
            // touch named XAML elements that are only assigned by it.
            this.InitializeComponent();
            InitVisibilities();
            label_IdentifierName.Content = "UID :";
            // A non-empty value also makes grid_Uid visible through the TagID setter, so a card
            // made with this constructor shows a sample identifier.
            TagID = "AA BB CC DD EE FF"; // correct display for initialisationpurposes
        }

        /// <summary>
        /// Puts every optional part into its start state; the constructors and the set methods
        /// reveal parts as data arrives. Hidden keeps an element's layout space and Collapsed
        /// removes it, so the ID grids, RSSI label and border keep their place while the antenna
        /// LEDs and bars take none.
        /// </summary>
        private void InitVisibilities()
        {
            grid_Uid.Visibility = System.Windows.Visibility.Hidden; // correct myself if necessary
            grid_Tid.Visibility = System.Windows.Visibility.Hidden; // correct myself if necessary
            label_Antenna.Visibility = Visibility.Collapsed;
            // correction to Antenna-Animationleds also needed in setAntenna
            AnimationLED1.Visibility = Visibility.Collapsed;
            AnimationLED2.Visibility = Visibility.Collapsed;
            AnimationLED3.Visibility = Visibility.Collapsed;
            AnimationLED4.Visibility = Visibility.Collapsed;
            AnimationLED5.Visibility = Visibility.Collapsed;
            AnimationLED6.Visibility = Visibility.Collapsed;
            AnimationLED7.Visibility = Visibility.Collapsed;
            AnimationLED8.Visibility = Visibility.Collapsed;
            label_Rssi.Visibility = System.Windows.Visibility.Hidden; // correct myself if necessary
            rssiBorder.Visibility = System.Windows.Visibility.Hidden; // correct myself if necessary
            rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
            rect_Rssi_2.Visibility = System.Windows.Visibility.Collapsed;
            rect_Rssi_3.Visibility = System.Windows.Visibility.Collapsed;
            rect_Rssi_4.Visibility = System.Windows.Visibility.Collapsed;
            rect_Rssi_5.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Konstruktor mit Frequenzangabe
        /// </summary>
        /// <param name="_frequency">die Frequenz</param>
        /// <param name="_tagID">Identifierstring für EPC oder UHF-UID</param>
        public ScanControl(int _frequency, string _tagID, bool _isUhfUID = false)
        {
            this.InitializeComponent();
            InitVisibilities();
            // _frequency is compared with the InterfaceTypeEnum members; a value matching neither
            // leaves the identifier caption unchanged.
            switch (_frequency)
            {
			case ReaderConnectionSettings.InterfaceTypeEnum.UHF:
                {
                    // Under UHF the caption depends on whether the string is a UID or an EPC,
                    // while HF always shows UID.
                    if (_isUhfUID)
                    {
                        label_IdentifierName.Content = "UID :";
                    }
                    else
                    {
                        label_IdentifierName.Content = "EPC :";
                    }
                }
                break;

            case ReaderConnectionSettings.InterfaceTypeEnum.HF:
                {
                    label_IdentifierName.Content = "UID :";
                }
                break;
            }

            TagID = _tagID;

            // Hidden here rather than Collapsed, so the antenna caption keeps its space until
            // setAntenna shows it; the numeric RSSI text likewise waits for setRssiValue on
            // Platform.IsMSSComputer.
            label_Antenna.Visibility = Visibility.Hidden;
            textBlock_RssiValue.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Konstruktor mit TID.
        /// </summary>
        /// <param name="_epcUidStr"></param>
        /// <param name="_tidStr"></param>
        /// <param name="_isUid"></param>
        public ScanControl(string _epcUidStr, string _tidStr, bool _isUid = false)
        {
            this.InitializeComponent();
            InitVisibilities();
            if (_isUid)
            {
                label_IdentifierName.Content = "UID :";
            }
            else
            {
                label_IdentifierName.Content = "EPC :";
            }
            TagID = _epcUidStr;
            // An empty TID string leaves grid_Tid hidden, since the TagUhfTID setter ignores empty
            // values.
            TagUhfTID = _tidStr;

            label_Antenna.Visibility = Visibility.Hidden;
            textBlock_RssiValue.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Button geklickt wird.
        /// </summary>
        /// <param name="sender">Das ScanControl</param>
        /// <param name="e">Eventinfo</param>
        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            ((Panel)(this.Parent)).Children.Remove(this);
        }
        
        /// <summary>
        /// Must run on the UI thread because NumberOfScans lives in a label; both callers invoke it
        /// inside their Dispatcher.Invoke block, so count and timestamp change together.
        /// </summary>
        private void incrementCounter()
        {
            NumberOfScans++;
            Timestamps.Add(System.DateTime.Now);
        }

        /// <summary>
        /// Marks a sighting without antenna information: shows and flashes the first LED with the
        /// sb_Found storyboard and counts the scan. Invoke blocks the caller until the UI thread
        /// has done this.
        /// </summary>
        public void setFound()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                if (AnimationLED1.Visibility != Visibility.Visible)
                {
                    AnimationLED1.Visibility = Visibility.Visible;
                }

                // A visible or collapsed antenna-1 number is set to Collapsed so the LED stands
                // alone; a Hidden one is left as it is.
                if (label_AntNumber1.Visibility != System.Windows.Visibility.Hidden)
                {
                    label_AntNumber1.Visibility = Visibility.Collapsed;
                }

                ((Storyboard)this.FindResource("sb_Found")).Begin(AnimationLED1);

                incrementCounter();
            }));

        }

        // setAntenna zeigt die Antenne an, an der das Tag gefunden wurde
        //
        public void setAntenna(int _antNum)
        {
            // _antNum is matched against the single bit values 1, 2, 4 up to 128, which map to
            // LED1 through LED8; for example 8 flashes AnimationLED4. A value that is not exactly
            // one of these, such as 3, flashes no LED, yet the scan is still counted below.
            Dispatcher.Invoke(new Action(() =>
            {
                if (label_Antenna.Visibility != Visibility.Visible)
                {
                    label_Antenna.Visibility = System.Windows.Visibility.Visible;
                }

                // Only antenna 1 has a number label here; it is made visible in this branch and
                // collapsed again by setFound.
                if(_antNum == 1)
                {
                    if (label_AntNumber1.Visibility != System.Windows.Visibility.Visible)
                    {
                        label_AntNumber1.Visibility = System.Windows.Visibility.Visible;
                    }

                    if (AnimationLED1.Visibility != Visibility.Visible) // erste Anzeige in Antennenliste: nur ein Antenne oder mehrere Antennen mit Index 1
                    {
                        AnimationLED1.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED1);
                }
                
                if (_antNum == 2)
                {
                    if (AnimationLED2.Visibility != Visibility.Visible)
                    {
                        AnimationLED2.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED2);
                }

                if (_antNum == 4)
                {
                    if (AnimationLED3.Visibility != Visibility.Visible)
                    {
                        AnimationLED3.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED3);
                }

                if (_antNum == 8)
                {
                    if (AnimationLED4.Visibility != Visibility.Visible)
                    {
                        AnimationLED4.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED4);
                }

                if (_antNum == 16)
                {
                    if (AnimationLED5.Visibility != Visibility.Visible)
                    {
                        AnimationLED5.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED5);
                }

                if (_antNum == 32)
                {
                    if (AnimationLED6.Visibility != Visibility.Visible)
                    {
                        AnimationLED6.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED6);
                }

                if (_antNum == 64)
                {
                    if (AnimationLED7.Visibility != Visibility.Visible)
                    {
                        AnimationLED7.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED7);
                }

                if (_antNum == 128)
                {
                    if (AnimationLED8.Visibility != Visibility.Visible)
                    {
                        AnimationLED8.Visibility = Visibility.Visible;
                    }
                    ((Storyboard)this.FindResource("sb_Found")).Begin(this.AnimationLED8);
                }
                
                // Counted once per call, whether or not an LED matched.
                incrementCounter();
            }));
        }

        /// <summary>
        /// Records and shows one RSSI reading. _min and _max only define the scale of the bar, and
        /// _antNumber is only stored with the reading, never displayed.
        /// </summary>
        public void setRssiValue(double _value, double _min, double _max, int _antNumber)
        {
            // * gerendert wird der asynchrone Wert "_value"
            // * der synchrone _value wird in m_currentRSSI gesichert

            bool error = false;

            // double.MinValue in any of the three arguments marks a missing reading: a NaN entry
            // is stored on the calling thread and the display keeps its previous state.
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
                RSSIvalues.Add(new RssiValueInfo(_antNumber, double.NaN));
                return;
            }

            // Everything below touches UI elements, so it runs synchronously on the dispatcher
            // thread.
            Dispatcher.Invoke(new Action(() =>
            {
                if (label_Rssi.Visibility != Visibility.Visible)
                {
                    label_Rssi.Visibility = System.Windows.Visibility.Visible;
                }
                if (rssiBorder.Visibility != Visibility.Visible)
                {
                    rssiBorder.Visibility = System.Windows.Visibility.Visible;
                }

                // The numeric dBm text, the RSSIvalue property and the history entry are only
                // produced on Platform.IsMSSComputer; other machines get the bar alone.
                if (Platform.IsMSSComputer)
                {
                    if (textBlock_RssiValue.Visibility != Visibility.Visible)
                    {
                        textBlock_RssiValue.Visibility = System.Windows.Visibility.Visible;
                    }
                    // Rounded to one decimal; with the 00.0 format, -45.26 becomes -45.3 and shows
                    // "-45.3 dBm", while -5 shows "-05.0 dBm".
                    RSSIvalue = Math.Round(_value, 1);
                    textBlock_RssiValue.Text = String.Format("{0:00.0} dBm", RSSIvalue);

                    RSSIvalues.Add(new RssiValueInfo(_antNumber, RSSIvalue));
                }

                // Each band shows at most one bar and collapses the others: 90 and above bar 5,
                // from 70 bar 4, from 50 bar 3, from 30 bar 2, from 10 bar 1, below 10 none. The
                // percentage is not clamped, so readings above _max still show bar 5 and readings
                // below _min show none.
                double percentage = getPercentage(_value, _min, _max);
                if (percentage >= 90)
                {
                    rect_Rssi_5.Visibility = System.Windows.Visibility.Visible;

                    rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
                    rect_Rssi_2.Visibility = System.Windows.Visibility.Collapsed;
                    rect_Rssi_3.Visibility = System.Windows.Visibility.Collapsed;
                    rect_Rssi_4.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    rect_Rssi_5.Visibility = System.Windows.Visibility.Collapsed; // in XAML Hintergrund grau -> Rechteckbalken dürfen nicht erscheinen

                    if (percentage >= 70)
                    {
                        rect_Rssi_4.Visibility = System.Windows.Visibility.Visible;

                        rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
                        rect_Rssi_2.Visibility = System.Windows.Visibility.Collapsed;
                        rect_Rssi_3.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        rect_Rssi_4.Visibility = System.Windows.Visibility.Collapsed;

                        if (percentage >= 50)
                        {
                            rect_Rssi_3.Visibility = System.Windows.Visibility.Visible;

                            rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
                            rect_Rssi_2.Visibility = System.Windows.Visibility.Collapsed;
                        }
                        else
                        {
                            rect_Rssi_3.Visibility = System.Windows.Visibility.Collapsed;

                            if (percentage >= 30)
                            {
                                rect_Rssi_2.Visibility = System.Windows.Visibility.Visible;

                                rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
                            }
                            else
                            {
                                rect_Rssi_2.Visibility = System.Windows.Visibility.Collapsed;

                                if (percentage >= 10)
                                {
                                    rect_Rssi_1.Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    rect_Rssi_1.Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                        }
                    }
                }
            }));
        }

        /// <summary>
        /// The arguments come TID first, then EPC/UID. An empty TID keeps the previous one, while
        /// an empty EPC/UID clears the identifier text but leaves its grid visible.
        /// </summary>
        public void UpdateEpcUidTid(string _tidStr, string _epcUidStr)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                TagID = _epcUidStr;
                TagUhfTID = _tidStr;
            }));
        }

        // - - - H E L P E R - - -
        //
        private double getPercentage(double _value, double _min, double _max)
        {
            // Maps _value linearly so that _min gives 0 and _max gives 100, equal to (_value -
            // _min) * 100 / (_max - _min). Example: min -80, max -30, value -50 gives quot 2,
            // offset 160 and a result of -100 + 160 = 60, which selects bar 3.
            double quot = 100 / (_max - _min);
            double offset = (-(_min) * quot);
            return ((_value * quot) + offset);
        }

        #region Properties

        /// <summary>
        /// Die Tag-ID als String. Not null.
        /// </summary>
        public string TagID
        {
            get
            {
                return textBlock_Identifier.Text;
            }
            // A non-empty value reveals grid_Uid and is copied into the tooltip too; null or empty
            // clears both texts without hiding the grid again.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (grid_Uid.Visibility != System.Windows.Visibility.Visible)
                    {
                        grid_Uid.Visibility = System.Windows.Visibility.Visible;
                    }
                    textBlock_Identifier.Text = value;
                    tooltip_Textblock.Text = value;
                }
                else
                {
                    textBlock_Identifier.Text = "";
                    tooltip_Textblock.Text = "";
                }
            }
        }

        /// <summary>
        /// Die UHF TID. Null am Standard.
        /// </summary>
        public string TagUhfTID
        {
            get
            {
                return textBlock_Tid.Text;
            }
            // Null or empty values are ignored entirely, so once set, the TID can not be cleared
            // through this property.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (grid_Tid.Visibility != System.Windows.Visibility.Visible)
                    {
                        grid_Tid.Visibility = System.Windows.Visibility.Visible;
                    }
                    textBlock_Tid.Text = value;
                    tooltip_TextblockTid.Text = value;
                }
            }
        }

        /// <summary>
        /// Wie oft das Tag gesehen wurde.
        /// </summary>
        public UInt32 NumberOfScans
        {
            // The count exists only as the label's text; the getter parses it back, so it relies
            // on the label holding a decimal number as written by the setter.
            get
            {
                return Convert.ToUInt32(label_NumberOfScans.Content.ToString());
            }
            set
            {
                label_NumberOfScans.Content = String.Format("{0}", value);
            }
        }

        /// <summary>
        /// Der(?) Tag-Typ Name.
        /// </summary>
        public string TagType
        {
            get
            {
                return label_TagType.Content.ToString();
            }
            // TagID must already hold the tag's identifier when the TELID type string is assigned,
            // because the suffix is taken from its tokens.
            set
            {
                // Only this exact type string triggers the suffix lookup; any other value is shown
                // as given.
                if (value.CompareTo("ISO 18000-6 / TELID®") == 0)
                {
                    string tagtypeDPI = "";
                    // TagID is split on single spaces and the product group is the last character
                    // of the fourth token from the end; the sample "10123456789A013B AA K24 M3 B
                    // HK" has six tokens, so index 2, "K24", yields '4'. TagID needs at least four
                    // tokens for this.
                    string[] splitTagID = this.TagID.Split(' ');
                    char productGroup = splitTagID[splitTagID.Length - 4][(splitTagID[splitTagID.Length - 4].Length) - 1]; //  ID[2] = AA  10123456789A013B AA K24 M3 B HK
                    switch (productGroup)
                    {
                        case TELIDProductCodes.DIN_PGroup_T4xx_Rocky:
                            {
                                tagtypeDPI = "400"; break;
                            }

                        case TELIDProductCodes.DIN_PGroup_T4xx:
                            {
                                // test HardwareInfo 10123456789A013B AA K24 M3 B HK
                                char productCode = splitTagID[splitTagID.Length - 3][0];
                                // The product code is the first character of the third token from
                                // the end, 'M' from "M3" in the same sample; a code or group not
                                // listed leaves the suffix empty.
                                switch (productCode)
                                {
                                    case TELIDProductCodes.DIN_PCode_T402:
                                        {
                                            tagtypeDPI = "402"; // 402 H02.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T403:
                                        {
                                            tagtypeDPI = "403"; // 403 H03.00 Strain
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T412:
                                        {
                                            tagtypeDPI = "412"; // 412 H12.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T412_02:
                                        {
                                            tagtypeDPI = "412.HT"; // 412.HT H12.00 HighTemperature
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T412_02r:
                                        {
                                            tagtypeDPI = "412.02r"; // 412.2r H12.02r
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T451:
                                        {
                                            tagtypeDPI = "451"; // 451 H51.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T472:
                                        {
                                            tagtypeDPI = "472.R1"; // 472.R1 H51.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T473:
                                        {
                                            tagtypeDPI = "473.R1"; // 473.R1 H53.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T511:
                                        {
                                            tagtypeDPI = "511"; // 511 H11.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T512:
                                        {
                                            tagtypeDPI = "512"; // 512 H12.00
                                            break;
                                        }
                                    case TELIDProductCodes.DIN_PCode_T521:
                                        {
                                            tagtypeDPI = "521"; // 521 H21.00
                                            break;
                                        }
                                }
                                break;
                            }
                    }
                    // The suffix is appended with no separator, so an empty suffix leaves the type
                    // string unchanged.
                    label_TagType.Content = value + tagtypeDPI;
                }
                else
                {
                    label_TagType.Content = value;
                }
            }
        }

        /// <summary>
        /// Der aktuelle RSSI Wert zu diesem Tag in dBm
        /// </summary>
        public double RSSIvalue
        {
            get
            {
                return m_currentRSSI;
            }
            // Plain field access; setRssiValue writes it after rounding to one decimal, and only
            // on Platform.IsMSSComputer.
            set
            {
                m_currentRSSI = value;
            }
        }

        #endregion Properties
    }
}
