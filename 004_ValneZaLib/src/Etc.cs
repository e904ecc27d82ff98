                
/*
 * Shared constants: NameLen sizes CleanPhoneNumber's builder, LO is the Fahrenheit offset, and
 * CRLF separates MultiLineAddress lines.
 */
namespace ValneZa.Lib
{
    public partial class Etc
    {

        public const int    ShortLen    = 16;
        public const int    NameLen     = 64;
        public const int    DescLen     = 128;
        public const int    LO          = 32;
        public const int    HI          = 127;

        public const string CRLF = "\r\n";
    }
}
