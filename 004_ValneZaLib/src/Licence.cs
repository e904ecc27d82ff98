using System;
using System.Web;

namespace ValneZa.Lib
{
	public class Licence
	{
		/// <summary>
		/// Licence numbers run 0..7.
		/// </summary>
		public const int MaxLicences = 8;	// number 0..7 maximum

		public Licence()
		{
		}

		//
		// types products can take
		//
		public enum Type: System.Int16
		{
			// Product to type mapping is;
			// Tbox	= -8 or -7	;
			// Main dbase uses dboLicence rows for these two
			//		No actual driver (can't execute)
			Tbox1000			=	-8,
			Tbox2000			=	-7,

			TollFraud			=	-6,

			Probe				= 	-5,		// billed by item
			Consultancy			= 	-4,		// billed by item
			TelephoneSetup		= 	-3,		// billed by item
			Installation		= 	-2,		// billed by item
			Other				= 	-1,		// billed by item

			// Main dbase uses dboLicence rows for this one;
			// No actual driver (can't execute)
			None				=	0,

			CaBasic				=	1,
			CaAdvanced			=	2,
			CaBillingAddOn		=	3,
			CaMultiPbxAddOn		=	4,
			CaHotelAddOn		=	5,
			CaMobile			=	6,
			CaAgedCareAddOn		=	7,
			CaQueueAddOn		=	8,
			CaPreCall			=	9,
			CaPostCall			=	10,
			CaTollFraud			=	11,
			CaFree				=	12,
			CaWebService		=	13,
			CaTelco				=	14,
			CaInboundNumber		=	15,

			Moh					=	100,

			Media				=	101,	// not in licence table - hard coded

			Jukebox				=	102,

			MOHClassified		=	103,

			MessagePrePay		=	200,
			Crm					=	201,
			Sensor				=	202,
			Firewall			=	203,
			MessagePostPay		=	204,
			Autoresponder		=	205,
			MessageGateway		=	206,
			Retail				=	207,

			Owner				=	20000,	// not in licence table - hard coded
			AutoGenEmailReminder=	20001,
			
			// actual driver (so T_Box can reference them)
			// only useable by key - no matching product (type %=% product in STRIP)
			Tapi		= 0,
			Cat			= 0,
			Prn			= 0,
			Cop			= 0,
			Ent			= 0,
			Voip		= 0,
			Sms			= 0,
			Fax			= 0,
			Out			= 0,
			Email		= 0,
		}

		/// <summary>
		/// Count is one past the last real product, so loops can run from 1 up to Count.
		/// </summary>
		public enum Products
		{
			All						= -1,
			None					=	0,
			Autoresponder			=	1,
			CallAccounting			=	2,
			DigitalSignage			=	3,
			EnvironmentalMonitoring	=	4,
			MobilePhoneBillAnalysis	=	5,
			MusicOnHold				=	6,
			SMS						=	7,
			CloudComputing			=	8,
			TollFraud				=	9,
			Count					=	10,
		}
	}
}
