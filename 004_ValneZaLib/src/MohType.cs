/*
 * Lists kinds, backed by short: None at 0, Music at 1.
 */
namespace ValneZa.Lib
{
    public enum MohType : short
    {
        None                                = 0,
        Music                               = 1
    }
}
