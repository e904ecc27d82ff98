/*
 * Holds default port numbers; AppServer is the only one, 44221.
 */
namespace ValneZa.Lib
{
    public enum DefaultPorts
    {
        AppServer                   = 44221,
    }
}
