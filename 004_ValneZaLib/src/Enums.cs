/*
 * Defines named integer codes for Pbx.Type and Smdr.SecurityDialed. Each enum is nested in a class
 * that holds nothing else. Every member carries an explicit value, so reordering members changes
 * nothing. Editing a value, however, changes what any stored or cast integer maps to.
 */
using System;
using System.Management;

namespace ValneZa.Lib
{
	/// <summary>
	/// Holds only the nested Type enum, so callers reach it as Pbx.Type.
	/// </summary>
	public class Pbx
	{
		/// <summary>
		/// Values are grouped by the prefix in each name. Most groups take a base that is a
		/// multiple of 50 or 100 and number their members upward from it by one. Casting an int
		/// that has no matching member still succeeds: it yields an unnamed value that
		/// Enum.IsDefined rejects and ToString prints as digits.
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// Other is the only negative code. None is 0, so an unassigned Pbx.Type field reads as
			/// None.
			/// </summary>
			Other = -1,
			None = 0,

			/// <summary>
			/// Groups are listed by name rather than by value, so finding a free number means
			/// searching every value, not the neighbouring lines. For example, TwoTalk at 8500
			/// opens the list while Alcatel at 100 comes later.
			/// </summary>
			TwoTalk_Single = 8500,
			TwoTalk_Tenant = 8501,

			ThreeCom_NBX = 4200,
			ThreeCX = 6100,

			AAPT_CTOP = 4500,
			AAPT_CTOP2_Interphone = 4501,
			AAPT_CTOP3 = 4502,

			Aastra_Link_Pro_160 = 5000,
			Aastra_MX_One = 5001,
			Aastra_A400 = 5002,

			AcmePacket_SBCNetNet4000 = 5500,

			Adtran_NetVanta_7100 = 5900,

			/// <summary>
			/// Example of the scheme: Alcatel holds the 100 block, with Alcatel_Omni_PCX at the
			/// base 100 and Alcatel_Omni_PCX_OXO five steps on at 105.
			/// </summary>
			Alcatel_Omni_PCX = 100,
			Alcatel_4200 = 101,
			Alcatel_4300 = 102,
			Alcatel_Omni_PCX_4400 = 103,
			Alcatel_Office_View = 104,
			Alcatel_Omni_PCX_OXO = 105,

			Allworx_Allworx = 6200,
			Altigen_Altigen = 6300,

			Aristel_AV8 = 1900,
			Aristel_AV16 = 1901,
			Aristel_AV24 = 1902,
			Aristel_AV38 = 1903,
			Aristel_AV64 = 1904,
			Aristel_AV256 = 1905,

			Asterisk_1 = 2300,
			Asterisk_Carrier = 2301,
			Asterisk_Tenanted = 2302,

			ATT_Partner = 2900,

			/// <summary>
			/// Avaya holds 200 through 207 in listed order, so its names' model numbers have no
			/// link to their offsets.
			/// </summary>
			Avaya_IP_412_Office_Delta_Server = 200,
			Avaya_IP_500_Office_SMDR_Direct = 201,
			Avaya_IP_412_Office_Delta_Server_5 = 202,
			Avaya_Definity = 203,
			Avaya_Index_SDX = 204,
			Avaya_Prologix = 205,
			Avaya_IP_412_Office_4 = 206,
			Avaya_Aura = 207,

			BillingBureau = 8300,
			Bitronic_VT = 2100,
			Bitronic_VT128 = 2101,
			Broadsoft_Broadworks = 2150,
			Buroserv_BuroBill = 7500,
			BT_Pathway = 4900,
			BT_Inspiration = 4901,
			BT_Versatility = 4902,

			Cisco_Call_Manager_40 = 300,
			Cisco_Call_Manager_40_FTP = 301,
			Cisco_UC520_FTP = 302,

			CloudKinnekt = 8400,
			Comdial_SMDA = 4700,
			Comdial_SMDR = 4701,
			Comdial_Auto = 4702,

			Commander_D_32E = 3700,
			Commander_Vision = 3701,
			Commander_NT_Meridian_1_Standard = 3702,
			Commander_NT_Meridian_1_CLI = 3703,
			Commander_NT_Norstar_Standard = 3704,
			Commander_NT_Norstar_CLI = 3705,
			Commander_NT_Norstar_Real_Time = 3706,
			Commander_NT_Norstar_All = 3707,

			TruVoice_1 = 2600,

			Epygi_1 = 3200,
			Epygi_QX_IP = 3201,

			Ericsson_BP_128_i = 400,
			Ericsson_MD_110_BC_11m = 401,
			Ericsson_PB_250_A = 402,
			Ericsson_ASB30 = 403,
			Ericsson_ASB100 = 404,
			Ericsson_BCS150 = 405,
			Ericsson_BCS250 = 406,

			ESI_IVX = 4600,

			Executone_1 = 4000,

			Fujitsu_9600 = 500,

			Fusion_Manual = 6600,
			Fusion_Automatic = 6601,

			Genband = 6700,

			Generic_Meridian_1_Standard = 5200,
			Generic_Meridian_1_CLI = 5201,
			Generic_Norstar_Standard = 5202,
			Generic_Norstar_CLI = 5203,
			Generic_Norstar_Real_Time = 5204,
			Generic_Norstar_All = 5205,

			/// <summary>
			/// A group with a single member, such as GoToConnect_FTP, sits at its base 8600 with no
			/// offset.
			/// </summary>
			GoToConnect_FTP = 8600,

			Grandstream_1 = 8000,
			Grandstream_CDR_Realtime = 8001,

			Harris_2020 = 4400,
			Hero = 2500,
			Hybrex_BX = 2100,
			Hybrex_GDS = 2101,

			TOS_3000 = 5550,

			Intertel_1 = 4100,
			Intertel_Axxess = 4101,

			IPitomy_IP_PBX = 4800,
			Iwatsu_ADIX = 3300,

			LG_100 = 600,
			LG_130 = 601,
			LG_16 = 603,
			LG_162 = 604,
			LG_186 = 605,
			LG_20 = 606,
			LG_24 = 607,
			LG_300 = 608,
			LG_34e = 609,
			LG_600 = 610,
			LG_100_Tenanted = 611,
			LG_Ericsson_iPECS_100_Tenanted = 612,

			LG_Nortel_130_Hospitality = 1500,
			LG_Nortel_iPECS = 1501,

			LG_Ericsson_iPECS_50B = 1600,
			LG_Ericsson_iPECS_100 = 1601,

			Maxtrix_Vision = 5100,

			Metaswitch_PerimetaISC = 7400,

			/// <summary>
			/// Microsoft_Lync and Microsoft_Teams share the 5700 block as offsets 0 and 1.
			/// </summary>
			Microsoft_Lync = 5700,
			Microsoft_Teams = 5701,

			MiRTA = 6900,

			Mitel_3300_CX_Release_7 = 700,
			Mitel_3300_MX_Extended_1_Release_7 = 701,
			Mitel_3300_MX_Extended_2_Release_7 = 702,
			Mitel_3300_MX_Standard_Release_7 = 703,
			Mitel_ValneZa_Standard = 704,
			Mitel_3300_intelligent = 705,
			Mitel_SX200 = 706,
			Mitel_5000_CP = 707,
			Mitel_MiVoice_250 = 708,
			Mitel_Connect = 709,

			NEC_Neax_7400_ICS_Model_120 = 800,
			NEC_Neax_7400_IPS_2000 = 801,
			NEC_Xen_Axis_Master = 802,
			NEC_Xen_Topaz = 803,
			NEC_DSX = 804,
			NEC_SV8100 = 805,
			NEC_Unknown1 = 806,
			NEC_NEAX_2000_IVS2 = 807,
			NEC_SVM9100 = 808,

			Netfortris_Fonality = 7900,

			Nitsuko_2 = 900,
			Nitsuko_Xen_Topaz = 901,
			Nitsuko_96i = 902,
			Nitsuku_TX824 = 903,

			Nortel_Bcm = 1000,
			Nortel_SL_1 = 1001,
			Nortel_GDK162 = 1002,
			Nortel_GDK186 = 1003,
			Nortel_Meridian = 1004,

			Omni_UF8 = 2000,
			Omni_UF16 = 2001,
			Omni_UF24 = 2002,
			Omni_UF38 = 2003,
			Omni_UF64 = 2004,
			Omni_UF256 = 2005,
			OverTheWire1 = 2400,

			Panasonic_KXTDA_200_A = 1100,
			Panasonic_KXTDA_30_B = 1101,
			Panasonic_KXTDA_600_A = 1102,
			Panasonic_KXTDA_100_A = 1103,
			Panasonic_KS096 = 1104,
			Panasonic_KTX1232 = 1105,
			Panasonic_KX_TD500 = 1106,
			Panasonic_NCP_1000 = 1107,
			Panasonic_KX_NS700 = 1108,
			Panasonic_NSX_1000 = 1109,
			Panasonic_NS_1000 = 1110,

			Philips_1 = 3400,
			PhoneDotComV4 = 3500,

			Polycom_MLS = 6000,

			RingCentral = 7800,

			Samsung_HX_616 = 1200,
			Samsung_iDCS100 = 1201,
			Samsung_DCS_70 = 1202,
			Samsung_DCS_Compact_v5 = 1203,
			Samsung_DCS_Compact_v7 = 1204,
			Samsung_OS7400 = 1205,
			Samsung_OfficeServ_500 = 1206,
			Samsung_SCM_O = 1207,
			Samsung_SCM_BT = 1208,
			Samsung_OS7500 = 1209,
			Samsung_OS7500_Type1 = 1210,
			Samsung_OS7500_Type2 = 1211,
			Samsung_OS7500_Type3 = 1212,

			SASBOSS = 8200,

			Shoretel_75 = 1700,
			Shoretel_Shoreware = 1701,

			Siemens_HiPath_3000 = 1300,
			Siemens_Hicom_150 = 1301,
			Siemens_Hicom_150E = 1302,
			Siemens_HiPath = 1303,

			SNOM_CSV = 2200,
			SNOM_SOAP = 2201,

			Symbio_Aspire = 7000,

			Tadiran_Coral = 1800,
			Tadiran_Coral_wide = 1801,

			Telco_Telco1 = 3900,
			Telco_Telco2 = 3901,

			Telecom_9600M = 3800,
			Telecom_9600S = 3801,
			Telecom_System_20 = 3802,
			Telecom_System_120 = 3803,

			Telnyx_CDR = 7100,

			Telrad_Pbx = 3600,

			Telstra_TIPT = 5600,
			Teltronics_2020 = 4300,

			TEO_UC_System = 7200,
			ValneZa_Import = 7300,

			Toshiba_CTX_100_R31 = 1400,
			Toshiba_CTX_100_R31_Old = 1401,
			Toshiba_CTX_100_R40 = 1402,
			Toshiba_CTX_100_R50 = 1403,
			Toshiba_CIX_40_R50 = 1404,
			Toshiba_CTX_100_R60 = 1405,

			Unify_OpenScape_Business_V2 = 6500,
			Unknown_1 = 5300,

			Vertical_SBX_IP_320 = 6400,
			Vocus_Mediated = 6800,

			Vodavi_XTS = 5800,
			VodafoneNextGen = 7600,
			Vodia = 7700,
			VodiaCarrier = 7701,
			VodiaWebCDR = 7702,
			VodiaCarrierWebCDR = 7703,

			Webex_1 = 8800,

			Yeastar_S100 = 8100,

			Zoom_Private = 8700,
			Zoom_Public = 8701,
			Zultys_MX30 = 1600,
		}
	}

	/// <summary>
	/// Holds only the nested SecurityDialed enum, reached as Smdr.SecurityDialed.
	/// </summary>
	public class Smdr
	{
		/// <summary>
		/// The three modes are numbered 0 to 2 with no gaps. A cast from any other int still
		/// compiles and runs but gives no named mode.
		/// </summary>
		public enum SecurityDialed
		{
			/// <summary>
			/// Being 0, ShowAll is what an uninitialised SecurityDialed field holds.
			/// </summary>
			ShowAll = 0,
			DeleteAtSmdr = 1,
			HideSuffix = 2
		}
	}
}
