/*
 * Holds four code bytes for a sensor product (product, version, subversion and application), all
 * zero until set.
 */
namespace CustomControls.SensorControls
{
    public class Codebytes
    {
        public byte ProductCode;
        public byte VersionCode;
        public byte SubVerCode;
        public byte AppCode;

        public Codebytes()
        {
            this.ProductCode = 0;
            this.VersionCode = 0;
            this.SubVerCode = 0;
            this.AppCode = 0;
        }
    }
}
