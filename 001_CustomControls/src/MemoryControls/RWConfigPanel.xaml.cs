using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CustomControls.MemoryControls
{
    /// <summary>
    /// Interaction logic for RWConfigPanel.xaml
    /// </summary>
    public partial class RWConfigPanel : UserControl
    {
        /// <summary>
        /// Null until LinkToMemRepresentationControl is called. Until then no memory view is
        /// updated.
        /// </summary>
        MemRepresentationControl m_MemRepr;

        /// <summary>
        /// Der Standardinitialisierer.
        /// </summary>
        public RWConfigPanel()
        {
            InitializeComponent();
            AddInsertButtons();
        }

        /// <summary>
        /// Verknüpft das Control mit dem Memory.
        /// </summary>
        /// <param name="_cntrl">Das Control</param>
        public void LinkToMemRepresentationControl(MemRepresentationControl _cntrl)
        {
            m_MemRepr = _cntrl;
        }

        /// <summary>
        /// Entfernt alle alten Controls, fügt neue ein.
        /// </summary>
        /// <param name="_presentControls">Die neuen Controls als Array</param>
        public void SetCurrentRWControls(RWControl[] _presentControls)
        {
            // Remove InsertButtons for a save removal
            RemoveInsertButtons(null);

            // Remove the old controls
            foreach (RWConfigControl old in GetControls())
            {
                stackPanel.Children.Remove(old);
            }

            // Add new buttons
            foreach (RWControl memBlockCtrl in _presentControls)
            {
                // Each new control is wired to the panel before it is added, so its edits and its
                // removal refresh the memory view.
                RWConfigControl rwcc = new RWConfigControl(memBlockCtrl);
                rwcc.ParameterChanged += new RWConfigControl.ParameterChangedEventHandler(rwcc_ParameterChanged);
                rwcc.ControlRemoved += new RWConfigControl.ControlRemovedEventHandler(rwcc_ControlRemoved);

                stackPanel.Children.Add(rwcc);
            }

            // Add InsertButtons for alternative ordering of the controls
            AddInsertButtons();

            // Highlight correct controls
            rwcc_ParameterChanged(this);
        }

        #region Lambdas

        /// <summary>
        /// Sagt dem parent, dass was neues kommt.
        /// </summary>
        /// <param name="sender"></param>
        private void rwcc_ParameterChanged(object sender)
        {
            // Any failure while redrawing the memory view is written to the console and swallowed,
            // so a bad range does not stop editing.
            try
            {
                if (m_MemRepr != null)
                {
                    m_MemRepr.SetMemory(GetControls());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        /// <summary>
        /// Bearbeitet die Löschung eines Controls.
        /// </summary>
        /// <param name="sender"></param>
        private void rwcc_ControlRemoved(object sender)
        {
            // After a removal, two insert buttons would sit next to each other. Rebuilding all of
            // them restores one button before each control and one at the end.
            RemoveInsertButtons(null);
            AddInsertButtons();
            rwcc_ParameterChanged(this);
        }

        /// <summary>
        /// Bearbeitet ein insert Event.
        /// </summary>
        /// <param name="sender">Der Insertbutton</param>
        private void ib_InsertButtonPressed(object sender)
        {
            // The index among the insert buttons is also the position for the new control once the
            // buttons are gone.
            AddNew(RemoveInsertButtons(sender as InsertButton));
        }

        #endregion Lambdas

        /// <summary>
        /// Holt die RWConfigControls und wirft alle Insert Buttons raus.
        /// </summary>
        /// <returns>Eine Information, auf welchem Insert button geklickt wurde.</returns>
        private int RemoveInsertButtons(InsertButton _clicked)
        {
            // Children alternate, with an insert button before each control and one at the end.
            // With controls A and B the panel holds IB0 A IB1 B IB2. Clicking IB1 returns 1, and
            // inserting at 1 into A B puts the new control between them.
            List<InsertButton> lst = new List<InsertButton>();
            foreach (UIElement child in stackPanel.Children)
            {
                if (child is InsertButton)
                {
                    lst.Add(child as InsertButton);
                }
            }

            // Returns -1 when no button was passed or it is not in the panel; AddNew then does
            // nothing.
            int ret = -1;
            if (_clicked != null)
                ret = lst.IndexOf(_clicked);

            foreach (InsertButton del in lst)
            {
                stackPanel.Children.Remove(del);
            }

            return ret;
        }

        /// <summary>
        /// Entfernt Controls, die einen fehlerhaften Parameter drin stehen haben.
        /// </summary>
        public void RemoveInvalidControls()
        {
            // Invalid controls are collected first and removed in a second pass, so Children is
            // not changed while it is being enumerated.
            List<RWConfigControl> lst = new List<RWConfigControl>();
            foreach (UIElement child in stackPanel.Children)
            {
                if (child is RWConfigControl)
                {
                    RWConfigControl rwcc = child as RWConfigControl;
                    if (rwcc.From < 0 || rwcc.Length < 0 || rwcc.To < 0)
                    {
                        lst.Add(rwcc);
                    }
                }
            }

            foreach (RWConfigControl del in lst)
            {
                stackPanel.Children.Remove(del);
            }

            // Rebuild the InsertButtons and the memory view
            rwcc_ControlRemoved(this);
        }

        public RWConfigControl[] GetControls()
        {
            List<RWConfigControl> lst = new List<RWConfigControl>();
            foreach (UIElement child in stackPanel.Children)
            {
                if (child is RWConfigControl)
                {
                    lst.Add(child as RWConfigControl);
                }
            }

            return lst.ToArray();
        }

        /// <summary>
        /// A negative index is ignored. The insert buttons must already be removed, since the index
        /// counts controls only.
        /// </summary>
        public void AddNew(int _index = -1)
        {
            if (_index >= 0)
            {
                RWConfigControl rwcc = new RWConfigControl();
                rwcc.ParameterChanged += new RWConfigControl.ParameterChangedEventHandler(rwcc_ParameterChanged);
                rwcc.ControlRemoved += new RWConfigControl.ControlRemovedEventHandler(rwcc_ControlRemoved);

                stackPanel.Children.Insert(_index, rwcc);
                AddInsertButtons();
                rwcc.BringIntoView();

                // Highlight correct controls
                rwcc_ParameterChanged(this);
            }
        }

        /// <summary>
        /// Fügt Insertbuttons ein.
        /// </summary>
        private void AddInsertButtons()
        {
            // Expects no insert buttons in the panel. Inserting from the last index down keeps the
            // earlier positions valid: A B becomes A IB B, then IB A IB B, and the trailing button
            // gives IB A IB B IB.
            InsertButton ib;
            // At first put them in between the RWControlParameterWindows
            int count = GetControls().Length;
            for (int i = count - 1; i >= 0; i--)
            {
                ib = new InsertButton();
                ib.InsertButtonPressed += new InsertButton.InsertButtonPressedEventHandler(ib_InsertButtonPressed);
                stackPanel.Children.Insert(i, ib);
            }

            ib = new InsertButton();
            ib.InsertButtonPressed += new InsertButton.InsertButtonPressedEventHandler(ib_InsertButtonPressed);
            stackPanel.Children.Add(ib);
        }
    }
}
