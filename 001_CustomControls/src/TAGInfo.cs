/*
 * Holds a tag's UID as bytes and as text, plus a scan count; the constructor initializes nothing.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace CustomControls
{
    // class for the TAG info
    public class TAGInfo
    {
        public List<byte> bUid;
        public string sUid;
        public int NumberOfScans;

        public TAGInfo()
        {
        }
    }
}
