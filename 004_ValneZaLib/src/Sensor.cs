/*
 * An empty class holding only a parameterless constructor.
 */
namespace ValneZa.Lib
{
	public class Sensor
	{
		public Sensor()
		{
		}

	}
}
