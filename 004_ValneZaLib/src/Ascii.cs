/*
 * Names byte values for ASCII control codes and a few printable characters, so code can compare or
 * emit them by name; casting a member to char or byte gives its code.
 */
namespace ValneZa.Lib
{
    public enum Ascii
    {
        /// <summary>
        /// Members 0x00 through 0x1F cover every control code in order.
        /// </summary>
        NUL         = 0x00,
        SOH         = 0x01,
        STX         = 0x02,
        ETX         = 0x03,
        EOT         = 0x04,
        ENQ         = 0x05,
        ACK         = 0x06,
        BEL         = 0x07,
        BS          = 0x08,
        HT          = 0x09,
        LF          = 0x0A,
        VT          = 0x0B,
        FF          = 0x0C,
        CR          = 0x0D,
        SO          = 0x0E,
        SI          = 0x0F,
        DLE         = 0x10,
        DC1         = 0x11,
        DC2         = 0x12,
        DC3         = 0x13,
        DC4         = 0x14,
        NAK         = 0x15,
        SYN         = 0x16,
        ETB         = 0x17,
        CAN         = 0x18,
        EM          = 0x19,
        SUB         = 0x1A,
        ESC         = 0x1B,
        FS          = 0x1C,
        GS          = 0x1D,
        RS          = 0x1E,
        US          = 0x1F,
        /// <summary>
        /// After Space, only Percent, Ampersand, Plus, Question and DEL are named, so other
        /// printable characters have no member.
        /// </summary>
        Space       = 0x20,
        Percent     = 0x25,
        Ampersand   = 0x26,
        Plus        = 0x2B,
        Question    = 0x3F,
        DEL         = 0x7F
    }
}
