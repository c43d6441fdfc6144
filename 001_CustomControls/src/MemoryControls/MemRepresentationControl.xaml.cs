/*
 * Shows a byte map as rows of eight labels in a read panel and a write panel, and colours the
 * bytes that the given configuration controls cover. Each SetMemory overload first calls Reset,
 * which hides all columns and turns every label green. It then widens the needed columns, grows
 * both label lists with AddNeededControls, and passes the covered labels to SetAsSelected. The two
 * label lists are the shared state: rows are only ever added, so a label's index stays its byte
 * position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using microsensys.DevTools;
using microsensys.DevTools.Communication.InterfaceControl;
using microsensys.DevTools.Communication;

namespace CustomControls.MemoryControls
{
    /// <summary>
    /// Interaction logic for MemRepresentationControl.xaml
    /// </summary>
    public partial class MemRepresentationControl : UserControl
    {
        /// <summary>
        /// Read-side labels in row order, so index n is byte n: row k supplies indices 8k to 8k+7.
        /// </summary>
        private List<TextBlock> m_listByteRead = new List<TextBlock>();

        /// <summary>
        /// Write-side labels, indexed the same way and kept apart, so read and write selections
        /// never change each other's colours.
        /// </summary>
        private List<TextBlock> m_listByteWrite = new List<TextBlock>();

        /// <summary>
        /// constructor
        /// </summary>
        public MemRepresentationControl()
        {
            // Must run first because it creates the two stack panels used below; one row per panel
            // makes bytes 0 to 7 available from the start.
            InitializeComponent();

            // at the beginning add the first 8 byte control
            MemoryRowControl memControl = new MemoryRowControl();
            this.stackPanel_Read.Children.Add(memControl);
            this.m_listByteRead.AddRange(memControl.GetLabels());

            memControl = new MemoryRowControl();
            this.stackPanel_Write.Children.Add(memControl);
            this.m_listByteWrite.AddRange(memControl.GetLabels());
        }

        public void SetMemory(RWConfigControl[] _controls)
        {
            // clear and reset - from scratch
            this.Reset();

            // show needed items
            this.ShowNeededItems(_controls);

            // find max to -> to add needed controls
            int maxTo = 0;
            foreach (RWConfigControl control in _controls)
            {
                if (control.To > maxTo)
                    maxTo = control.To;
            }
            AddNeededControls(maxTo);


            //set bkg color of current memory position
            List<TextBlock> listLabels = new List<TextBlock>();
            foreach (RWConfigControl control in _controls)
            {
                listLabels.Clear();

                // Controls with a negative From or Length are skipped and leave their bytes green.
                if (control.From >= 0 && control.Length >= 0)
                {
                    if (control.OperationRead)
                    {
                        // GetRange needs From + Length to stay within the list, which
                        // AddNeededControls sized from the largest To; for example, To 9 grows the
                        // list to 16 labels, so From 4 with Length 6 fits.
                        listLabels.AddRange(m_listByteRead.GetRange(control.From, control.Length).ToArray());
                    }
                    // Either write flag marks the write panel, so a control with both read and
                    // write flags marks the same range in both panels.
                    if (control.OperationWrite || control.OperationWriteAndLock)
                    {
                        listLabels.AddRange(m_listByteWrite.GetRange(control.From, control.Length).ToArray());
                    }
                    foreach (TextBlock tb in listLabels)
                    {
                        // set all include positions to yellow               
                        SetAsSelected(tb);
                    }
                }
            }
        }

        public void SetMemory(RWDataType_ConfigControl[] _controls)
        {
            // clear and reset - from scratch
            this.Reset();

            // Only show one Memory View
            this.column_LabelRead.Width = new GridLength(1, GridUnitType.Star);
            this.column_Read.Width = new GridLength(1, GridUnitType.Star);

            // find max to -> to add needed controls
            int maxTo = 0;
            foreach (RWDataType_ConfigControl control in _controls)
            {
                // Lengths are summed because this overload lays the controls back to back from
                // byte 0: lengths 4 and 6 give maxTo 10, and bytes 0 to 9 are selected.
                maxTo = maxTo + control.DataLength;
            }

            // Grows both lists even though only the read view is shown; with maxTo 10, each list
            // goes from 8 to 16 labels.
            AddNeededControls(maxTo);

            //set bkg color of current memory position
            for (int i = 0; i < maxTo; i++)
            {
                SetAsSelected(this.m_listByteRead[i]);
            }
        }

        public void Reset()
        {
            // hide both memory views
            this.column_LabelRead.Width = new GridLength(0, GridUnitType.Pixel);
            this.column_LabelWrite.Width = new GridLength(0, GridUnitType.Pixel);

            this.column_Read.Width = new GridLength(0, GridUnitType.Pixel);
            this.column_Write.Width = new GridLength(0, GridUnitType.Pixel);

            //set bkg color of current memory position
            this.ClearBackgrounds(this.m_listByteRead.ToArray());
            // Resets every label created so far, including rows added by earlier calls, because
            // rows are never removed.
            this.ClearBackgrounds(this.m_listByteWrite.ToArray());
        }

        public void ShowNeededItems(RWConfigControl[] _controls)
        {
            bool containsR = false;
            bool containsW = false;

            foreach (RWConfigControl control in _controls)
            {
                if (control.OperationRead)
                    containsR = true;
                if (control.OperationWrite)
                    containsW = true;
                if (control.OperationWriteAndLock)
                    containsW = true;
                if (containsR && containsW)
                    break;
            }
            // With no read or write flag, the columns keep their current widths, which are zero
            // after Reset, so the map stays hidden.
            if (!containsR && !containsW) //none
                return;
            if (containsR && !containsW || !containsR && containsW) //one
            {
                if (containsR)
                {
                    this.column_LabelRead.Width = new GridLength(1, GridUnitType.Star);
                    this.column_Read.Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    this.column_LabelWrite.Width = new GridLength(1, GridUnitType.Star);
                    this.column_Write.Width = new GridLength(1, GridUnitType.Star);
                }
            }
            else //both
            {
                this.column_LabelRead.Width = new GridLength(1, GridUnitType.Star);
                this.column_LabelWrite.Width = new GridLength(1, GridUnitType.Star);
                this.column_Read.Width = new GridLength(1, GridUnitType.Star);
                this.column_Write.Width = new GridLength(1, GridUnitType.Star);
            }
        }

        public void AddNeededControls(int _maxTo)
        {
            // add further memory rows - if necessary - 
            MemoryRowControl memControl;
            // The >= test adds rows until index _maxTo exists: _maxTo 8 with 8 labels adds one row
            // (16 labels), while _maxTo 7 adds none.
            while (_maxTo >= this.m_listByteRead.Count)
            {
                memControl = new MemoryRowControl();
                this.stackPanel_Read.Children.Add(memControl);
                this.m_listByteRead.AddRange(memControl.GetLabels());
            }
            while (_maxTo >= this.m_listByteWrite.Count)
            {
                memControl = new MemoryRowControl();
                this.stackPanel_Write.Children.Add(memControl);
                this.m_listByteWrite.AddRange(memControl.GetLabels());
            }
        }

        public void SetAsSelected(TextBlock _tb)
        {
            if (_tb.Background == null)
                return;
            // A green label, as ClearBackgrounds leaves it, turns yellow on its first selection,
            // and any other colour turns red. A byte covered by two controls in the same panel
            // therefore ends red and stays red. The test compares with the Brushes.Green object
            // that ClearBackgrounds assigns.
            if (_tb.Background == System.Windows.Media.Brushes.Green)
                _tb.Background = System.Windows.Media.Brushes.Yellow;
            else
                _tb.Background = System.Windows.Media.Brushes.Red;
        }

        public void ClearBackgrounds(TextBlock[] _tbs)
        {
            foreach (TextBlock tb in _tbs)
            {
                tb.Background = System.Windows.Media.Brushes.Green;
            }
        }
    }
}
