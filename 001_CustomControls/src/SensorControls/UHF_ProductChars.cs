/*
 * Holds three characters for a UHF product: group, code and version. The parameterless constructor
 * fills each with a space, and the other takes all three.
 */
using System.Linq;

namespace CustomControls.SensorControls
{
    // chars from Code-Table
    public class UHF_ProductChars
    {
        public char ProductGroup, ProductCode, ProductVersion;

        public UHF_ProductChars()
        {
            this.ProductGroup = ' ';
            this.ProductCode = ' ';
            this.ProductVersion = ' ';
        }

        public UHF_ProductChars(char _pgroup, char _pcode, char _pver)
        {
            this.ProductGroup = _pgroup;
            this.ProductCode = _pcode;
            this.ProductVersion = _pver;
        }
    }
}
