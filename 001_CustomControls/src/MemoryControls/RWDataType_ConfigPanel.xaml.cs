/*
 * Keeps a vertical list of data-type configuration controls, each describing one memory region,
 * with insert buttons between them, and sends the list to a linked memory representation control
 * whenever it changes. Every change to the list follows the same order: strip all insert buttons,
 * change the configuration controls, then re-add one button before each control and one at the
 * end. This keeps each button's position equal to the index where a new control is inserted. After
 * each change, the controls are passed to SetMemory. Nothing is recalculated until
 * LinkToMemRepresentationControl has been called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;


namespace CustomControls
{
    namespace MemoryControls
    {
        public partial class RWDataType_ConfigPanel : UserControl
        {
            private MemRepresentationControl m_MemRepr;

            /// ####################################################################################################
            /// Constructor
            /// ####################################################################################################
            public RWDataType_ConfigPanel()
            {
                InitializeComponent();
                AddInsertButtons();
            }

            public void LinkToMemRepresentationControl(MemRepresentationControl _cntrl)
            {
                m_MemRepr = _cntrl;//link to memory representation control
            }

            public void SetCurrentRWControls(RWDataTypeControl[] _presentControls)
            {
                // Buttons are removed first so AddInsertButtons later sees only controls;
                // otherwise each call would add a second set of buttons.
                RemoveInsertButtons(null);
                // GetControls returns a separate array, so removing children inside this loop does
                // not change the sequence being walked.
                foreach (RWDataType_ConfigControl _old in GetControls())//remove old controls
                {
                    stackPanel.Children.Remove(_old);
                }
                RWDataType_ConfigControl _rwcc;
                foreach (RWDataTypeControl _rwi in _presentControls)//add controls to align tag memory
                {
                    _rwcc = new RWDataType_ConfigControl(_rwi);
                    _rwcc.ParameterChanged += new RWDataType_ConfigControl.ParameterChangedEventHandler(rwcc_ParameterChanged);
                    _rwcc.ControlRemoved += new RWDataType_ConfigControl.ControlRemovedEventHandler(rwcc_ControlRemoved);
                    stackPanel.Children.Add(_rwcc);
                }
                AddInsertButtons();
                rwcc_ParameterChanged(this);//recalc memory
            }

            /// <summary>
            /// Also used as the general recalculation call with this as sender; the sender is
            /// ignored, and with no linked control it does nothing.
            /// </summary>
            private void rwcc_ParameterChanged(object sender)
            {
                try
                {
                    if (m_MemRepr != null)
                    {
                        m_MemRepr.SetMemory(this.GetControls());//recalc memory
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from SetMemory are logged rather than passed up into the UI event
                    // that triggered the recalculation.
                    System.Console.WriteLine(ex.ToString());//display in console
                }
            }


            /// ####################################################################################################
            /// Get/Remove/New/...
            /// ####################################################################################################
            public RWDataType_ConfigControl[] GetControls()
            {
                // Controls come back in panel order, with insert buttons and any other children
                // skipped; an empty panel gives an empty array.
                List<RWDataType_ConfigControl> _rwcc = new List<RWDataType_ConfigControl>();

                foreach (UIElement _ui in stackPanel.Children)
                {
                    if (_ui is RWDataType_ConfigControl)
                    {
                        _rwcc.Add(_ui as RWDataType_ConfigControl);
                    }
                }

                return _rwcc.ToArray();
            }

            public void RemoveInvalidControls()//remove zero length non numbers (Fill/Skip/String)
            {
                // Matches are collected here and removed after the loop instead of changing the
                // children while they are being enumerated.
                List<RWDataType_ConfigControl> _rwcc = new List<RWDataType_ConfigControl>();
                RWDataType_ConfigControl _rwii;

                foreach (UIElement _ui in stackPanel.Children)
                {
                    if (_ui is RWDataType_ConfigControl)
                    {
                        _rwii = _ui as RWDataType_ConfigControl;

                        // Number and date types reach continue and are never removed, whatever
                        // their length; only the six variable-length types go on to the length
                        // test.
                        switch (_rwii.DataType)
                        {
                            case DataTypeEnum.data_fill:
                            case DataTypeEnum.data_skip:
                            case DataTypeEnum.data_string_ASCII:
                            case DataTypeEnum.data_string_UTF8:
                            case DataTypeEnum.data_string_UTF16:
                            case DataTypeEnum.data_string_UTF32:
                                break;

                            default:
                                continue;
                        }

                        if (_rwii.DataLength == 0)
                        {
                            _rwcc.Add(_rwii);
                        }

                    }
                }

                foreach (RWDataType_ConfigControl _rwi in _rwcc)
                {
                    stackPanel.Children.Remove(_rwi);
                }
                rwcc_ControlRemoved(this);//rebuild insert buttons, recalc memory
            }

            public void AddNew(int _index = -1)
            {
                // The index is a child position taken while no buttons are present, so it equals a
                // control index. With controls C0, C1 and button 1 clicked, the new control goes
                // between C0 and C1. The default -1 does nothing.
                if (_index >= 0)
                {
                    RWDataType_ConfigControl _rwc = new RWDataType_ConfigControl();
                    _rwc.ParameterChanged += new RWDataType_ConfigControl.ParameterChangedEventHandler(rwcc_ParameterChanged);
                    _rwc.ControlRemoved += new RWDataType_ConfigControl.ControlRemovedEventHandler(rwcc_ControlRemoved);
                    stackPanel.Children.Insert(_index, _rwc);

                    // Buttons are rebuilt around the new control before it is scrolled into view
                    // and memory is recalculated.
                    AddInsertButtons();
                    _rwc.BringIntoView();
                    rwcc_ParameterChanged(this);//recalc memory
                }
            }

            private void rwcc_ControlRemoved(object sender)
            {
                // The control count has changed, so all buttons are rebuilt from scratch rather
                // than adjusted.
                RemoveInsertButtons(null);
                AddInsertButtons();
                rwcc_ParameterChanged(this);//recalc memory
            }

            /// <summary>
            /// Removes every insert button. It returns the clicked button's position among the
            /// buttons in panel order, or -1 when none is given or it is not found.
            /// </summary>
            private int RemoveInsertButtons(InsertButton _clicked)
            {
                List<InsertButton> _inserts = new List<InsertButton>();

                foreach (UIElement _ui in stackPanel.Children)//remove all insert
                {
                    if (_ui is InsertButton)
                    {
                        _inserts.Add(_ui as InsertButton);
                    }
                }

                int _clickedIndex = -1;

                if (_clicked != null)
                {
                    _clickedIndex = _inserts.IndexOf(_clicked);
                }

                foreach (InsertButton _ib in _inserts)
                {
                    stackPanel.Children.Remove(_ib);
                }

                return _clickedIndex;
            }

            private void AddInsertButtons()
            {
                InsertButton _new;

                int _controlCount = GetControls().Length;

                // Buttons are inserted from the last control backwards, so earlier inserts do not
                // shift later targets. For C0, C1, C2: index 2 gives C0 C1 B C2, then index 1,
                // then index 0, giving B C0 B C1 B C2.
                for (int _index = _controlCount - 1; _index >= 0; _index--)
                {
                    _new = new InsertButton();
                    _new.InsertButtonPressed += new InsertButton.InsertButtonPressedEventHandler(ib_InsertButtonPressed);
                    stackPanel.Children.Insert(_index, _new);
                }

                // The trailing button allows appending after the last control; with no controls it
                // is the only button, at index 0.
                _new = new InsertButton();
                _new.InsertButtonPressed += new InsertButton.InsertButtonPressedEventHandler(ib_InsertButtonPressed);
                stackPanel.Children.Add(_new);
            }

            private void ib_InsertButtonPressed(object sender)
            {
                // The clicked button's index among the buttons is used directly as the insertion
                // index once all buttons are gone.
                AddNew(RemoveInsertButtons(sender as InsertButton));
            }

        }
    }
}
