using System;

namespace ValneZa.Lib
{
    /// <summary>
    /// Decrypts .moh media files, which are DES encrypted with the company key.
    /// </summary>
    public class CryptMoh
    {
        private string sComSerial = "";

        public string ComSerial
        {
            get { return sComSerial; }
            set { sComSerial = value; }
        }

        /// <summary>
        /// Decrypts abIn with the company key into abOut; false when the key or the data do not
        /// decrypt. bReserved is passed as false by every caller and is not read.
        /// </summary>
        public bool Decrypt(string sComKey, byte[] abIn, ref byte[] abOut, bool bReserved)
        {
            return Crypt.Cryptor(sComKey, NewcoVersion.Version1, NewcoApplication.Moh, abIn, out abOut, 0, false, Crypt.CryptType.Des);
        }
    }
}
