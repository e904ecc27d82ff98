                
/*
 * Converts temperatures between Fahrenheit and Celsius in decimal arithmetic, using the constant
 * LO as the 32-degree offset.
 */
namespace ValneZa.Lib
{
    public partial class Etc
    {
        public static decimal FahrenheitToCelsius(decimal dF)
        {
            return (decimal)5 / (decimal) 9 * ((decimal) (dF - LO));
        }

        
        
        public static decimal CelsiusToFahrenheit(decimal dC)
        {
            return (decimal)9 / (decimal)5 * dC + LO;
        }
    }
}
