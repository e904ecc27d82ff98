/*
 * Lists sources, backed by short: None at 0, Media at 1.
 */
namespace ValneZa.Lib
{
    public enum MohSource : short
    {
        None    = 0,
        Media   = 1
    }
}
