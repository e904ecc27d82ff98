using System;
                
namespace ValneZa.Lib
{
    public partial class Etc
    {
        // IndexOfByteInByteArray
        /// <summary>
        /// searches a byte array for a particular byte
        /// </summary>
        /// <param name="aByte">array to search</param>
        /// <param name="nStart">index to start the search from</param>
        /// <param name="b">byte to find</param>
        /// <returns>index of the array if found or -1 if not found</returns>
        public static int IndexOfByteInByteArray(byte[] aByte, int nStart, byte b)
        {
            // A null array or a negative nStart throws inside the try and comes back as -1, the
            // same result as not found.
            try
            {
                int e = aByte.Length;
                for (int i = nStart; i < e; i++)
                {
                    if (aByte[i] == b)
                    {
                        return i;
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }


        /// <summary>
        /// searches a byte array for a particular byte pair
        /// </summary>
        /// <param name="aByte">array to search</param>
        /// <param name="nStart">index to start the search from</param>
        /// <param name="b1">first byte of the pair to find</param>
        /// <param name="b2">second byte of the pair to find</param>
        /// <returns>index of the array if found or -1 if not found</returns>
        public static int IndexOfBytePairInByteArray(byte[] aByte, int nStart, byte b1, byte b2)
        {
            try
            {
                // The loop stops one short of the end so that aByte[i + 1] stays in range; arrays
                // shorter than two bytes always give -1.
                int e = aByte.Length - 1;
                for (int i = nStart; i < e; i++)
                {
                    if (aByte[i] == b1 && aByte[i + 1] == b2)
                    {
                        return i;
                    }
                }
            }
            catch (Exception)
            {
            }
            return -1;
        }


        /// <summary>
        /// searches a byte array for a particular byte backwards, starting from the highest index
        /// </summary>
        /// <param name="aByte">array to search</param>
        /// <param name="nStart">not used - the search always covers the whole array</param>
        /// <param name="b">byte to find</param>
        /// <returns>index of the array if found or -1 if not found</returns>
        public static int LastIndexOfByteInByteArray(byte[] aByte, int nStart, byte b)
        {
            // nStart is ignored and a null array throws, because this method has no try block.
            for (int i = aByte.Length - 1; i >= 0; i--)
            {
                if (aByte[i] == b)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
