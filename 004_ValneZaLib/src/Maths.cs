/*
 * Holds geographic and money helpers. SphereDistance converts degrees to radians and applies the
 * haversine great-circle formula, returning kilometres, or double.MinValue if anything throws.
 * RoundToTwoPlaces rounds up to two decimal places.
 */
using System;

namespace ValneZa.Lib
{
	public class Maths
	{
		public static double SphereDistance(float fLatFrom, float fLongFrom, float fLatTo, float fLongTo)
		{
			double dRetVal	=	double.MinValue;

			try
			{
				double Maths_Rad	=	(Math.PI / 180.0);    //Radians conversion factor

				double lat1			= ((fLatFrom	*	Maths_Rad));
				double long1		= ((fLongFrom	*	Maths_Rad));
				double lat2			= ((fLatTo		*	Maths_Rad));
				double long2		= ((fLongTo		*	Maths_Rad));
				double dlong		= long2 - long1;

				//http://mathforum.org/library/drmath/view/51711.html
				// d = 2 * asin(sqrt((sin((lat1-lat2)/2))^2 + 
				//                  cos(lat1)*cos(lat2)*(sin((lon1-lon2)/2))^2))
				double n			= ( 
										(Math.Pow(Math.Sin((lat2-lat1)/2), 2)) 
									+	(
											Math.Cos(lat1)
									*		Math.Cos(lat2)
									*		(Math.Pow(Math.Sin(dlong/2), 2))
										)				
					);

				//http://www.faqs.org/faqs/geography/infosystems-faq/#distance
		
				double dRad			= 2 * Math.Atan2(
										  Math.Sqrt(n)
										, Math.Sqrt(1 - n)
										);

				// Points one degree of latitude apart give dRad = π/180 ≈ 0.017453, which is about
				// 111.29 km.
				const	double MeanRadius	=	6376.5;	// km
				dRetVal		= MeanRadius * dRad;
			}
			catch (Exception)
			{
				return double.MinValue;	// error if - will never happen
			}
			return dRetVal;
		}

		public static decimal RoundToTwoPlaces(decimal dAmount)
		{
			// Ceiling rounds toward positive infinity, so 1.231 becomes 1.24, while -1.239 becomes
			// -1.23.
			dAmount		=	Math.Ceiling(dAmount * 100.0m) / 100.0m;
			return dAmount;
		}
	}
}
