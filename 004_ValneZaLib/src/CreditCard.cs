/*
 * Lists card brands; None is 0, the default of an unset field.
 */
namespace ValneZa.Lib
{
    public enum CreditCard
    {
        None,
        AmericanExpress,
        DinersClub,
        Discover,
        JCB,
        MasterCard,
        Visa
    }
}
