/*
 * Decides whether a call destination is an emergency one only by checking if its enum member's
 * name begins with "Emergency", so adding a member with that prefix makes it count in both methods
 * with no other change.
 */
namespace ValneZa.Lib
{
	public class Cost
	{
		//-------------------------------------------------------------------------
		public string GetEmergencyValueList()
		{
			System.Text.StringBuilder strValues = new System.Text.StringBuilder(256);

			// Steps through every integer from Unknown (0) up to but not including Count (63);
			// All, Strip, CarrierSelectionOverride and MobileCompare fall outside that range and
			// are never listed.
			Destination des = Destination.Unknown;
			while (des < Destination.Count)
			{
				string strDes = des.ToString();
				if (strDes.StartsWith("Emergency"))
				{
					// The separator goes before every item except the first, giving "2, 15, 16,
					// 17, 18, 24, ..." with no trailing comma.
					if (strValues.Length > 0)
					{
						strValues.Append(", ");
					}

					strValues.Append(((int)des).ToString());
				}
				des++;
			}

			return strValues.ToString();
		}

		//-------------------------------------------------------------------------
		public bool IsEmergency(Destination des)
		{
			// A value with no named member prints as its digits, so it never counts as an
			// emergency.
			string strDes = des.ToString();
			if (strDes.StartsWith("Emergency"))
			{		
				return true;
			}
			return false;
		}

		//-------------------------------------------------------------------------
		public enum Destination
		{
			All = -1,
			Unknown = 0,
			Community = 1,
			Emergency = 2,
			Free = 3,
			International = 4,
			Local = 5,
			Mobile = 6,
			STD = 7,
			Premium = 8,
			VoIP = 9,
			Custom = 10,
			Satellite = 11,
			TelstraOneNumber = 12,
			Operator = 13,
			OperatorInternational = 14,
			EmergencyPolice = 15,
			EmergencyFire = 16,
			EmergencyAmbulance = 17,
			EmergencyFireAmbulance = 18,
			DirectoryAssistance = 19,
			NumberID = 20,
			DigSafe = 21,
			Health = 22,
			InternationalOperatorAssistance = 23,
			EmergencyFirePolice = 24,
			EmergencyTrafficAccident = 25,
			Info = 26,
			InfoDirectory = 27,
			InfoTime = 28,
			InfoWeather = 29,
			NonGeogaphic = 30,
			Corporate = 31,
			FindMe = 32,
			SchoolDialUp = 33,
			SpecialServiceBasic = 34,
			SpecialServiceHigher = 35,
			Pager = 36,
			Forwarding = 37,
			InfoTimeWeather = 38,
			FreeInternational = 39,
			EmergencyChildAbuse = 40,
			EmergencyPoliceAmbulance = 41,
			EmergencyGasLeak = 42,
			EmergencyRescue = 43,
			EmergencyChildrenTeen = 44,
			EmergencyMedical = 45,
			EmergencySuicide = 46,
			FreeInternet = 47,
			InternationalMobile = 48,
			MessageBank = 49,
			InCountry = 50,
			EmergencyAmbulanceHealth = 51,
			EmergencyAmbulanceNonCritical = 52,
			CustomerService = 53,
			EmergencyNaturalDisaster = 54,
			EmergencyElectricity = 55,
			Local13Numbers = 56,
			ServiceAndEquipment = 57,
			UnknownCostPlus = 58,
			UnknownCostFlat = 59,
			Incoming13number = 60,
			InternetAccess = 61,
			InternationalAll = 62,
			/// <summary>
			/// Count is the upper bound of the loop in GetEmergencyValueList, so members meant for
			/// that list must have values below it.
			/// </summary>
			Count = 63,
			Strip = 64,
			CarrierSelectionOverride = 65,
			MobileCompare = 1000,
		};
	}
}
