/*
 * Lists reboot reasons; None is 0, distinct from Unknown at 1, and User ends the list at 5.
 */
namespace ValneZa.Lib
{
    public enum RebootReason
    {
        None                        = 0,
        Unknown                     = 1,
        NetworkFailure              = 2,
        M3PVRGFXFailure             = 3,
        Scheduled                   = 4,
        User                        = 5,
    }
}
