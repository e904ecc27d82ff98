/*
 * Folds a string into a rotating hash, multiplies it by a prime and masks it to 8 or 16 bits; an
 * empty string gives -1.
 */
namespace ValneZa.Lib
{
	public class Hash
	{
		private const int Prime	=	40507;

		public static int GetHashCode8(string s)
		{
			return GetHashCode(s, 8);
		}

		public static int GetHashCode(string s, int nBits)
		{
			if (s.Length == 0)
			{
				return -1;
			}

			int nHash = 0;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				int nShift1 = (nHash << 3) & 0xFFFF;
				int nShift2 = (nHash >> (nBits - 3)) & 0xFFFF;
				nHash = ((nShift1 | nShift2) ^ c);
			}
			nHash *= Prime;
			// For example, "A" with 8 bits gives 65*40507 = 2632955, which is masked to 251; any
			// other width stays unmasked.
			switch (nBits)
			{
				case 8:
					nHash &= 0xFF;
					break;
				case 16:
					nHash &= 0xFFFF;
					break;
			}

			return nHash;
		}
	}
}
