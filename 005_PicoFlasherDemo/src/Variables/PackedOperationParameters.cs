/*
 * Bundles several selected RWControls into one combined read or write operation.
 * SetProcedureParameters records the controls, their lowest start address and their summed length,
 * and marks the bundle active. Data is then gathered from the controls or spread back over them in
 * list order, and one lock flag per control is tracked. SetControlsRunning and SetControlsIdle act
 * only while the bundle is active, and Reset returns everything to the inactive defaults.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using microsensys.DevTools;
using microsensys.DevTools.Communication;
using CustomControls.MemoryControls;
using TextDemoControl.Functions;

namespace TextDemoControl.Variables
{
    public class PackedOperationParameters
    {
        public bool IsActive;
        public int From;
        public int Length;
        public RWOperations Operation;
        public List<RWControl> SelectedControlList;

        public bool IsLockOperation;
        public List<bool> Locked;

        public PackedOperationParameters()
        {
            this.From = -1;
            this.Length = -1;
            this.Operation = RWOperations.READ;
            this.SelectedControlList = new List<RWControl>();
            this.Locked = new List<bool>();
        }

        public void SetProcedureParameters(RWControl[] _controls)
        {
            this.Reset();
            this.Operation = RWControlFunctions.GetOperationFromControls(_controls);
            // 32767 serves as a starting maximum so that any control's RWFrom replaces it.
            // Controls at 8 with length 4 and at 4 with length 4 give From 4 and Length 8. Length
            // is a sum, not a span, so a gap between controls is not counted.
            this.From = 32767;
            this.Length = 0;

            this.SelectedControlList.AddRange(_controls);
            foreach (RWControl control in this.SelectedControlList)
            {
                if (control.RWFrom < this.From)
                {
                    this.From = control.RWFrom;
                }
                Length += control.RWLength;                    
            }
            this.IsActive = true;

            // Reset has emptied Locked, so this fills it with exactly one false per control.
            // SetLocked depends on that match in counts.
            while (this.Locked.Count < this.SelectedControlList.Count)
                this.Locked.Add(false);
        }

        public void SetControlsRunning()
        {
            if (this.IsActive)
            {
                foreach (RWControl control in this.SelectedControlList)
                {
                    control.SetRunning(true);
                }
                // Relies on at least one selected control being present.
                this.SelectedControlList[0].BringIntoView();
            }            
        }

        public void SetControlsIdle()
        {
            if (this.IsActive)
            {
                foreach (RWControl control in this.SelectedControlList)
                {
                    control.SetIdle();
                }
            }
        }

        /// <summary>
        /// Bytes are joined in list order, not sorted by RWFrom.
        /// </summary>
        public byte[] GetContentBytes()
        {
            List<byte> valuesList = new List<byte>();
            foreach (RWControl _control in this.SelectedControlList)
            {
                valuesList.AddRange(_control.ContentBytes);
            }
            return valuesList.ToArray();
        }

        /// <summary>
        /// Produces one flag per byte: true for each byte of a control set to WRITE_AND_LOCK.
        /// Controls of lengths 2 and 3, where only the second locks, give false, false, true, true,
        /// true.
        /// </summary>
        public bool[] GetLockedBytes()
        {
            List<bool> lockedList = new List<bool>();

            foreach (RWControl _control in this.SelectedControlList)
            {
                for (int i = 0; i < _control.RWLength; i++)
                {
                    lockedList.Add(_control.Operation == RWOperations.WRITE_AND_LOCK);
                }
            }
            return lockedList.ToArray();
        }

        /// <summary>
        /// Each control in list order takes its next RWLength bytes, and surplus bytes are ignored.
        /// If the data runs short, GetRange throws, and the exception is only traced. Controls
        /// already filled keep their new bytes, while the remaining ones stay unchanged.
        /// </summary>
        public void SetContentBytes(byte[] _data)
        {
            List<byte> _allData = new List<byte>();
            _allData.AddRange(_data);

            try
            {
                for (int i = 0; i < this.SelectedControlList.Count; i++)
                {
                    this.SelectedControlList[i].ContentBytes = _allData.GetRange(0, this.SelectedControlList[i].RWLength).ToArray();
                    _allData.RemoveRange(0, this.SelectedControlList[i].RWLength);
                }
            }
            catch (Exception e)
            {
                Tracer.WriteLine(e.ToString());
                Tracer.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Does nothing unless Locked has one entry per control. It only sets flags to true and
        /// never clears them.
        /// </summary>
        public void SetLocked()
        {
            if (this.Locked.Count != this.SelectedControlList.Count)
                return;

            for (int i = 0; i < this.Locked.Count; i++)
            {
                if (this.SelectedControlList[i].Operation == RWOperations.WRITE_AND_LOCK)
                {
                    this.Locked[i] = true;
                }
            }
        }

        /// <summary>
        /// Restores the constructor's defaults and also empties both lists, clearing IsActive and
        /// IsLockOperation.
        /// </summary>
        public void Reset()
        {
            this.From = -1;
            this.Length = -1;
            this.Operation = RWOperations.READ;
            this.SelectedControlList.Clear();
            this.IsActive = false;

            this.IsLockOperation = false;
            this.Locked.Clear();
        }
    }
}
