/*
 * Tracks one run over the selected read/write controls: which controls take part, which one is
 * current and which got locked. SetProcedureParameters must come first; before it and after Reset
 * IsActive is false, and the running, idle, increment and lock methods do nothing.
 * IncrementPointer returns false once the last control is current, which ends the sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CustomControls.MemoryControls;
using System.Windows;

namespace TextDemoControl.Variables
{
    public class ControlsOperationParameters
    {
        public Boolean IsActive;
        public List<RWControl> SelectedControlList;
        public int ControlPointer;
        public Boolean IsLockOperation;
        /// <summary>
        /// One flag per selected control, indexed like SelectedControlList.
        /// </summary>
        public List<Boolean> Locked;

        public ControlsOperationParameters()
        {
            SelectedControlList = new List<RWControl>();
            ControlPointer = -1;
            Locked = new List<bool>();
        }

        /// <summary>
        /// Replaces any earlier run: Reset clears both lists, then Locked is padded with false to
        /// the new control count.
        /// </summary>
        public void SetProcedureParameters(RWControl[] _controlsToExecute)
        {
            Reset();

            SelectedControlList.AddRange(
                _controlsToExecute
                );

            ControlPointer = 0;

            IsActive = true;

            //init Locked list:
            while (Locked.Count < SelectedControlList.Count)
            {
                Locked.Add(false);
            }
        }

        /// <summary>
        /// Null when no run is set up (pointer -1) or the pointer is past the list.
        /// </summary>
        public RWControl GetCurrentControl()
        {
            if ((ControlPointer >= 0)
                && (ControlPointer < SelectedControlList.Count))
            {
                return SelectedControlList[ControlPointer];
            }
            return null;
        }

        /// <summary>
        /// The current control gets SetRunning(false) and is scrolled into view; all others are
        /// disabled, so WPF blocks input to them during the step.
        /// </summary>
        public void SetCurrentRunning()
        {
            if (IsActive)
            {
                for (int i = 0; i < SelectedControlList.Count; i++)
                {
                    if (i == ControlPointer)
                    {
                        SelectedControlList[i]
                            .SetRunning(false);

                        SelectedControlList[i].BringIntoView();
                    }
                    else
                    {
                        SelectedControlList[i].IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Re-enables every selected control, not only those SetCurrentRunning disabled.
        /// </summary>
        public void SetCurrentIdle()
        {
            if (IsActive)
            {
                for (int i = 0; i < SelectedControlList.Count; i++)
                {
                    if (i == ControlPointer)
                    {
                        SelectedControlList[i]
                            .SetIdle();
                    }

                    SelectedControlList[i].IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Example: with 3 controls, pointer 1 moves to 2 and returns true; at 2 it returns false
        /// and stays. Advancing also clears IsLockOperation.
        /// </summary>
        public Boolean IncrementPointer()
        {
            if (IsActive
                && (ControlPointer + 1 < SelectedControlList.Count))
            {
                ControlPointer++;
                IsLockOperation = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the flag at the current pointer changes; an out-of-range pointer changes nothing.
        /// </summary>
        public void SetCurrentLocked()
        {
            if (IsActive)
            {
                for (int i = 0; i < Locked.Count; i++)
                {
                    if (i == ControlPointer)
                    {
                        Locked[i] = true;
                    }
                }
            }
        }

        /// <summary>
        /// True when any selected control is a PASSWORD operation.
        /// </summary>
        public Boolean IsLockControlPresent
        {
            //if lock operation is part of control operations
            get
            {
                RWControl foundLockControl
                    = SelectedControlList.Find(delegate(RWControl x)
                    {
                        return x.Operation == RWOperations.PASSWORD;
                    });

                if (foundLockControl != null)
                {
                    return true;
                }
                return false;
            }
        }

        public void Reset()
        {
            SelectedControlList.Clear();
            ControlPointer = -1;
            IsActive = false;

            IsLockOperation = false;
            Locked.Clear();
        }
    }
}
