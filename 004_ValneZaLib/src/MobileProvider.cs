/*
 * Lists mobile network providers, with None as 0 for no provider.
 */
namespace ValneZa.Lib
{
    public enum MobileProvider
    {
        None            = 0,
        Optus           = 1,
        Telstra         = 2,
        SimpleRoam      = 3
    }
}
