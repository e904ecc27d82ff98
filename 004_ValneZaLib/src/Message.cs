/*
 * Holds messaging length limits, 160 characters for pager and SMS text and 80 for email subjects,
 * plus delivery enums.
 */
namespace ValneZa.Lib
{
	public class Message
	{
		public const int	PagerLen		= 160;
		public const int	SmsLen			= 160;
		public const int	EmailSubject	= 80;

		public Message()
		{
		}

		public enum Method
		{
			Online,
			SMS,
			Email,
			Pager,
			All = 999,
		}

		public enum SendType
		{
			None,
			SmsFrom,
			Reply,
		}

		public enum Priority
		{
			Low,
			Normal,
			High,
		}
	}
}
