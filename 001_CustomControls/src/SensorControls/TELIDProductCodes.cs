/*
 * Product code constants as a struct: byte codes for TELID types and a weight module, and char
 * codes for DIN product groups and product codes.
 */
namespace CustomControls
{
    namespace SensorControls
    {
        /// <summary>
        /// The struct holds only constants, which are read through the type name; an instance
        /// carries no data.
        /// </summary>
        public struct TELIDProductCodes
        {
            /// <summary>
            /// All the byte constants have distinct values, so they can serve together as case
            /// labels in one switch.
            /// </summary>
            public const byte TELID211_203 = 32;
            public const byte TELID23x = 35;
            public const byte TELID24x = 36;
            public const byte TELID25x = 37;
            public const byte TELIDInUse3 = 38;
            public const byte TELID28x = 40;
            public const byte TELID271 = 39;
            public const byte TELID34x = 80;
            public const byte TELID343_02 = 81;
            public const byte TELID_D8101A = 0x00;
            public const byte WeightModule = 89;
            /// <summary>
            /// Many char constants share values ('A' appears three times, and 'K', 'L' and 'M' are
            /// each used by both a group and a product code). A letter alone cannot tell these
            /// apart, and they cannot all be case labels in one switch.
            /// </summary>
            public const char DIN_PGroup_T4xx_Rocky = 'K';
            public const char DIN_PGroup_T4xx = 'M';
            public const char DIN_PGroup_T2xx_MAX = 'L';
            public const char DIN_PCode_T400R_T402 = 'A';
            public const char DIN_PCode_T400R_T412 = 'B';
            public const char DIN_PCode_T400R_T432 = 'C';
            public const char DIN_PCode_T400R_T442 = 'D';
            public const char DIN_PCode_T400R_T452 = 'E';
            public const char DIN_PCode_T400R_T482 = 'K';
            public const char DIN_PCode_T400R_T492 = 'L';
            public const char DIN_PCode_T400R_T422 = 'M';
            public const char DIN_PCode_T402 = 'A';
            public const char DIN_PCode_T403 = 'B';
            public const char DIN_PCode_T412 = 'C';
            public const char DIN_PCode_T412_02 = 'D';
            public const char DIN_PCode_T472 = 'E';
            public const char DIN_PCode_T473 = 'F';
            public const char DIN_PCode_T412_02r = 'G';
            public const char DIN_PCode_T451 = 'H';
            public const char DIN_PCode_T432stripe = 'I';
            public const char DIN_PCode_T441 = 'J';
            public const char DIN_PCode_T412_Brilanix = 'P';
            public const char DIN_PCode_T512 = 'S';
            public const char DIN_PCode_T511 = 'T';
            public const char DIN_PCode_T521 = 'U';
            public const char DIN_PCode_T4xxRockyTESTS = 'Z';
            public const char DIN_PCode_T4xxEmTESTS = 'Y';
            public const char DIN_PCode_T211_MAX = 'A';
            public const char DIN_PCode_T251_MAX_GarteDex = 'B';
            public const char DIN_PCode_T235_MAX = 'C';
            public const char DIN_PCode_T241_MAX = 'D';
            public const char DIN_PCode_T251_MAX = 'E';
            public const char DIN_PCode_T231_MAX = 'F';
        }
    }
}
