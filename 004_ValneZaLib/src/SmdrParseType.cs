/*
 * Lists parse types; None is -1, so an unset value (0) means Simple.
 */
namespace ValneZa.Lib
{
    public enum SmdrParseType
    {
        None                = -1,
        Simple              = (int)0,
        Match				= (int)1,
        NoMatch				= (int)2,
        True				= (int)3,
        False				= (int)4
    }
}
