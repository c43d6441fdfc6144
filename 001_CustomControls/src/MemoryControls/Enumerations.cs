/*
 * Enumerations shared by the memory controls: the requested read/write operation, the data type of
 * each memory region (numbers, fill/skip runs, encoded strings, BCD dates, Unix time), and ASCII
 * or hex display.
 */
namespace CustomControls
{
    namespace MemoryControls
    {
        public enum RWOperations
        {
            READ = 0,
            WRITE = 1,
            WRITE_AND_LOCK = 2,
            NULL = 3,
            PASSWORD = 4,
            CONTINUOUS_WRITE = 5
        };

        public enum DataTypeEnum
        {
            num_byte = 0,
            num_sbyte = 1,
            num_ushort = 2,
            num_short = 3,
            num_uint = 4,
            num_int = 5,
            num_ulong = 6,
            num_long = 7,
            num_float = 8,
            /// <summary>
            /// Fill, skip and the four string types are the variable-length kinds that
            /// RWDataType_ConfigPanel.RemoveInvalidControls drops when their length is zero.
            /// </summary>
            data_fill = 9,
            data_skip = 10,
            data_string_ASCII = 11,
            data_string_UTF8 = 12,
            data_string_UTF16 = 13,
            data_string_UTF32 = 14,

            date_BCD_YYMMDD = 15,
            date_BCD_DDMMYY = 16,
            date_BCD_MMDDYY = 17,

            dateTime_BCD_YYMMDDHHMMSS = 18,
            dateTime_BCD_SSMMHHDDMMYY = 19,
            dateTime_BCD_YYMMDDWWHHMMSS = 20,
            dateTime_BCD_SSMMHHWWDDMMYY = 21,

            dateTime_UNIX = 22,

            /// <summary>
            /// NONE has no explicit value, so it takes 23, one past dateTime_UNIX.
            /// </summary>
            NONE
        };

        public enum Formats
        {
            ASCII = 0,
            HEX = 1
        }
    }
}
