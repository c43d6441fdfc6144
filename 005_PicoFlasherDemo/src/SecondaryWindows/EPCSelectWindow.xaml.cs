/*
 * Dialog that parses the raw response of a UHF tag search, shows one line per tag and returns the
 * tag the user picks. The constructor decodes one of three layouts (plain, antenna blocks, antenna
 * blocks with PC data) and fills m_EpcList, the list box and, for antenna layouts, m_AntennaList
 * in the same order, so one list index addresses all of them. OK, Enter or a double-click copy the
 * chosen entry into the public result fields and set DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using microsensys.DevTools.DataStructures.UHF;
using microsensys.DevTools.Converter;



namespace TextDemoControl.SecondaryWindows
{
    /// <summary>
    /// Interaction logic for EPCSelectWindow.xaml
    /// </summary>
    public partial class EPCSelectWindow : Window
    {
        /// <summary>
        /// Result fields, set only when a selection is confirmed; callers read them after the
        /// dialog returns true.
        /// </summary>
        public byte[] SelectedUII;
        public string SelectedUIIstr;
        public int AntennaToSelect;
        /// <summary>
        /// Entry i is the byte form of the tag shown at list index i.
        /// </summary>
        private List<byte[]> m_EpcList;
        /// <summary>
        /// Stays null for the plain layout, which carries no antenna numbers.
        /// </summary>
        private List<byte> m_AntennaList;


        public EPCSelectWindow(byte[] _searchEPCresponse, Boolean _withAntenna, bool _withPC, bool _hasMultipleAntenna)
        {
            InitializeComponent();
            m_EpcList = new List<byte[]>();
            List<byte> rawEPC = new List<byte>();

            int len = 0;

            // Plain layout example: {2, 3, A, B, C, 2, D, E} yields [A B C] and [D E]; address
            // visits 1, then 2..4, then 5, then 6..7.
            if (_withAntenna == false)
            {
                //start address is 2.Byte
                int address = 1;
                //byte[0] shows the number of found EPC codes.

                for (int i = 0; i < _searchEPCresponse[0]; i++)
                {
                    rawEPC.Clear();

                    //first byte shows the length of the transponder EPC for this check

                    len = _searchEPCresponse[address];

                    for (int j = 0; j < len; j++)
                    {
                        //address pointer to next byte
                        address++;

                        //collect transponder EPC
                        rawEPC.Add(_searchEPCresponse[address]);
                    }

                    //create EPC byte array:
                    m_EpcList.Add(rawEPC.ToArray());
                    listBox1.Items.Add(HEXString.FromByteArray(rawEPC.ToArray(), " "));

                    //next EPC
                    address++;
                }
            }
            else
            {
                //includes antenna information

                m_AntennaList = new List<byte>();

                byte antenna = 0;
                byte tagCount = 0;


                // Antenna layouts are consumed from the front of a copy: byte 0 is dropped unread,
                // then blocks of antenna number, tag count and per tag a length byte plus its
                // bytes repeat until the copy is empty. Example: {x, 1, 2, 2, A, B, 1, C} gives
                // antenna 1 with tags [A B] and [C].
                List<byte> dataList = new List<byte>();
                dataList.AddRange(_searchEPCresponse);
                dataList.RemoveAt(0);

                if (_withPC == true)
                {
                    while (dataList.Count > 0)
                    {
                        antenna = dataList[0];
                        dataList.RemoveAt(0);

                        tagCount = dataList[0];
                        dataList.RemoveAt(0);

                        for (int i = 0; i < tagCount; i++)
                        {
                            rawEPC.Clear();

                            //first byte shows the length of the transponder EPC for this check

                            len = dataList[0];
                            dataList.RemoveAt(0);

                            rawEPC.AddRange(dataList.GetRange(0, len));
                            dataList.RemoveRange(0, len);

                            //create EPC byte array:
                            m_AntennaList.Add(antenna);
                            // With PC data the list keeps the UII bytes extracted by UHF_TagUII,
                            // not the raw bytes received.
                            UHF_TagUII uii = new UHF_TagUII(rawEPC.ToArray());
                            m_EpcList.Add(uii.GetUIIBytes());

                            if (_hasMultipleAntenna == false)
                            {
                                if (uii.IsUID)
                                {
                                    if (uii.IsMssUID)
                                        listBox1.Items.Add(uii.Get_UHF_TagUID_MSS().UIDString);
                                    else
                                        listBox1.Items.Add(uii.Get_UHF_TagUID().UIDString);
                                }
                                else
                                {
                                    listBox1.Items.Add(uii.GetStringHEX());
                                }
                            }
                            else
                            {
                                // With several antennas each line gets a "{AntN} " prefix, which
                                // button_OK_Click strips again.
                                if (uii.IsUID)
                                {
                                    if (uii.IsMssUID)
                                        listBox1.Items.Add("{" + string.Format("Ant{0}", antenna) + "} " + uii.Get_UHF_TagUID_MSS().UIDString);
                                    else
                                        listBox1.Items.Add("{" + string.Format("Ant{0}", antenna) + "} " + uii.Get_UHF_TagUID().UIDString);
                                }
                                else
                                {
                                    listBox1.Items.Add("{" + string.Format("Ant{0}", antenna) + "} " + uii.GetStringHEX());
                                }
                            }
                        }
                    }
                }
                else
                {

                    while (dataList.Count > 0)
                    {
                        antenna = dataList[0];
                        dataList.RemoveAt(0);

                        tagCount = dataList[0];
                        dataList.RemoveAt(0);

                        for (int i = 0; i < tagCount; i++)
                        {
                            rawEPC.Clear();

                            //first byte shows the length of the transponder EPC for this check

                            len = dataList[0];
                            dataList.RemoveAt(0);

                            rawEPC.AddRange(dataList.GetRange(0, len));
                            dataList.RemoveRange(0, len);

                            //create EPC byte array:
                            m_AntennaList.Add(antenna);
                            m_EpcList.Add(rawEPC.ToArray());

                            if (_hasMultipleAntenna == false)
                            {
                                listBox1.Items.Add(HEXString.FromByteArray(rawEPC.ToArray(), " "));
                            }
                            else
                            {
                                listBox1.Items.Add("{" + string.Format("Ant{0}", antenna) + "} " + HEXString.FromByteArray(rawEPC.ToArray(), " "));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Without a selection nothing happens and the window stays open.
        /// </summary>
        private void button_OK_Click(object sender, RoutedEventArgs e)
        {
            if (listBox1.SelectedIndex >= 0)
            {
                SelectedUII = m_EpcList[listBox1.SelectedIndex];
                SelectedUIIstr = listBox1.SelectedItem.ToString();

                // Removes the "{AntN} " prefix: for "{Ant2} E2 00" the brace is at index 5 and the
                // text from index 7 is "E2 00"; lines without '}' stay unchanged.
                int bracePos = SelectedUIIstr.IndexOf('}');

                if (bracePos > 0)
                {
                    SelectedUIIstr = SelectedUIIstr.Substring(bracePos + 2);
                }

                // int.MaxValue means no antenna is known, as in the plain layout where
                // m_AntennaList is null.
                AntennaToSelect = int.MaxValue;
                if (m_AntennaList != null)
                {
                    if (m_AntennaList.Count > 0)
                    {
                        if (listBox1.SelectedIndex < m_AntennaList.Count)
                        {
                            AntennaToSelect = m_AntennaList[listBox1.SelectedIndex];
                        }
                    }
                }

                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Return confirms through the OK path; Escape closes without setting DialogResult, so
        /// ShowDialog returns false.
        /// </summary>
        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    break;
                case Key.Return:
                    button_OK_Click(null, null);
                    break;
            }
        }

        private void listBox1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            button_OK_Click(null, null);
        }

    }
}
