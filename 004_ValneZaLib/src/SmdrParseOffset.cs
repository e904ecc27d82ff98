/*
 * Lists match offsets; None is -1, so the default 0 means Match.
 */
namespace ValneZa.Lib
{
    public enum SmdrParseOffset
    {
        None                = -1,
        Match               = (int)0,
        AfterMatch          = (int)1,
        BeforeMatch         = (int)2
    }
}
