/*
 * Lists versions 1 and 2; 0, the default of an unset field, matches no member.
 */
namespace ValneZa.Lib
{
    public enum NewcoVersion
    {
        Version1    = 1,
        Version2    = 2
    }
}
