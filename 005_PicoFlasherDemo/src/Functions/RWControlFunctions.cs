/*
 * Static helpers that inspect the RWControl children of a WPF panel to plan a run of read/write
 * operations. Selected controls are gathered in panel order, one operation type is chosen for the
 * set, or NULL when reads are mixed with other operations, and their memory ranges are tested for
 * gaps. A separate lookup finds the control currently executing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CustomControls.MemoryControls;


namespace TextDemoControl.Functions
{
    public class RWControlFunctions
    {
        /// <summary>
        /// Walks the children in collection order and skips anything that is not an RWControl;
        /// returns an empty array, not null, when nothing is selected.
        /// </summary>
        public static RWControl[] GetSelectedControls(UIElementCollection _collection)
        {
            List<RWControl> selectedControls = new List<RWControl>();

            for (int i = 0; i < _collection.Count; i++)
            {
                if ((_collection[i]
                    is RWControl)
                    && (_collection[i]
                    as RWControl).IsSelectedToExecute)
                {
                    selectedControls.Add(_collection[i]
                        as RWControl);
                }
            }

            return selectedControls.ToArray();
        }

        /// <summary>
        /// Example: [READ, READ] gives READ, [READ, WRITE] or [WRITE, READ] gives NULL, [WRITE,
        /// PASSWORD, WRITE] gives PASSWORD, and an empty array gives NULL.
        /// </summary>
        public static RWOperations GetOperationFromControls(RWControl[] _controls)
        {
            RWOperations type = RWOperations.NULL;

            if (_controls.Length > 0)
            {
                type = _controls[0].Operation;

                if (type == RWOperations.READ)
                {
                    foreach (RWControl con in _controls)
                    {
                        if (con.Operation != type)
                        {
                            //mixed
                            return RWOperations.NULL;
                        }
                    }
                }
                else
                {
                    // A PASSWORD anywhere in a non-read set overrides the first control's type for
                    // the whole set.
                    foreach (RWControl con in _controls)
                    {
                        if (RWOperations.READ == con.Operation)
                        {
                            return RWOperations.NULL;
                        }
                        else if (RWOperations.PASSWORD == con.Operation)
                        {
                            if (type != con.Operation)
                            {
                                type = con.Operation;
                            }
                        }
                    }
                }
            }

            return type;
        }

        /// <summary>
        /// Returns the first running child in collection order, or null.
        /// </summary>
        public static RWControl GetRunningControl(UIElementCollection _collection)
        {
            RWControl running = null;

            for (int i = 0; i < _collection.Count; i++)
            {
                if ((_collection[i]
                    is RWControl)
                    && (_collection[i]
                    as RWControl).IsRunning)
                {
                    running = _collection[i]
                        as RWControl;
                    break;
                }
            }
            return running;
        }

        /// <summary>
        /// Ranges must follow each other in array order: 0–3 then 4–7 passes, 0–3 then 5–7 or 4–7
        /// then 0–3 fail; zero or one control always passes.
        /// </summary>
        public static Boolean CheckOneOperation(RWControl[] _controls)
        {
            for (int i = 1; i < _controls.Length; i++)
            {
                if (_controls[i].RWFrom != _controls[i - 1].RWTo + 1)
                {
                    return false;
                }
            }

            return true;
        }

    }
}
