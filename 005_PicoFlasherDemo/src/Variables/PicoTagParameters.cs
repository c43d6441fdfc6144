/*
 * State for a PicoTAG operation; Reset, called by the constructor, marks it inactive with no
 * operation and not 32k, and sets LastResult to 255 rather than 0.
 */
using System;
using CustomControls.MemoryControls;

namespace TextDemoControl.Variables
{
    public class PicoTagParameters
    {
        public Boolean IsActive;
        public int LastResult;
        public Boolean Is32k;
        public RWOperations Operation;

        public PicoTagParameters()
        {
            Reset();
        }

        public void Reset()
        {
            LastResult = 255;
            Is32k = false;
            Operation = RWOperations.NULL;
            IsActive = false;
        }

    }

}
