/*
 * Holds block offset and byte-count settings for write steps; the constructor calls Reset, which
 * returns every field to false or 0.
 */
using System;


namespace TextDemoControl.Variables
{
    public class OffsetParameters
    {
        //BLOCK OFFSET PARAMETERS
        public int BlockByteOffset;
        /// <summary>
        /// Volatile so a read on another thread sees the latest write.
        /// </summary>
        public volatile Boolean CompleteLastBlockToWrite;
        public int NumBytesToComplete;
        public int NumBytesToCopy;
        public Boolean ISO14443Operation;

        public OffsetParameters()
        {
            Reset();
        }

        internal void Reset()
        {
            CompleteLastBlockToWrite = false;
            BlockByteOffset = 0;
            NumBytesToComplete = 0;
            NumBytesToCopy = 0;
            ISO14443Operation = false;
        }
    }
}
