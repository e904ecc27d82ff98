/*
 * Lists applications from 1; 0, the default of an unset field, matches no member.
 */
namespace ValneZa.Lib
{
    public enum NewcoApplication
    {
        Application1    = 1,
        Moh             = 2
    }
}
