using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Diagnostics;

namespace ValneZa.Lib
{
    /// <summary>
    /// 암복호화에 관한 라이브러리
    /// </summary>
    public class Crypt
    {
        /// <summary>
        /// 간단한 키(문자열 암복호화에 쓰임)
        /// </summary>
        private static string sSimpleKey = "YOUR-SIMPLE-KEY-PLACEHOLDER-X";

        /// <summary>
        /// 파일을 읽을 때의 버퍼 사이즈이다.
        /// </summary>
        private const int TempBufLen = 8192;

        /// <summary>
        /// 생성자
        /// </summary>
        public Crypt()
        {
        }

        /// <summary>
        /// DES 암호화에 쓰이는 난수 발생기
        /// </summary>
        /// <returns>0~99사이의 정수</returns>
        public static int GenEnum100()
        {
            return GenRandom(100);
        }

        /// <summary>
        /// DES 암호화에 쓰이는 난수 발생기
        /// </summary>
        /// <returns>0~999사이의 정수</returns>
        public static int GenEnum1000()
        {
            // The result is in 0..999. Used as nEnum, it is the offset into the key table.
            return GenRandom(1000);
        }

        /// <summary>
        /// 0 이상 nMax 미만의 난수를 생성한다.
        /// </summary>
        /// <param name="nMax">상한값(포함하지 않음)</param>
        /// <returns>난수</returns>
        private static int GenRandom(int nMax)
        {
            byte[] abRandom = new byte[4];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(abRandom);
            }
            // nMax must be positive. Zero throws DivideByZeroException, and a negative value is
            // cast to a large uint. Otherwise the result lies in 0..nMax-1.
            return (int)(BitConverter.ToUInt32(abRandom, 0) % (uint)nMax);
        }

        /// <summary>
        /// 암호화 종류
        /// </summary>
        public enum CryptType
        {
            /// <summary>
            /// 암호화를 하지 않는다.
            /// </summary>
            None = 0,

            /// <summary>
            /// DES암호화
            /// </summary>
            Des = 1,

            /// <summary>
            /// 3DES암호화
            /// </summary>
            TripleDes = 2,

            /// <summary>
            /// DES 블럭(8이하 바이트)을 암호화 한다.
            /// </summary>
            DesBlock = 3
        };

        /// <summary>
        /// 주어진 바이트 배열에 대해 주어진 키로 암,복호화한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암호화인지 아닌지를 나타낸다.</param>
        /// <param name="t">암호화 유형</param>
        /// <returns>암복호화 성공여부</returns>
        unsafe public static bool Cryptor(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt, CryptType t)
        {
            // This overload uses the shared tArrayKeyIndex table.
            return Cryptor(sComKey, v, a, abIn, out abOut, nEnum, bEncrypt, t, tArrayKeyIndex);
        }
        /// <summary>
        /// 주어진 바이트 배열에 대해 주어진 키로 암,복호화한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암호화인지 아닌지를 나타낸다.</param>
        /// <param name="t">암호화 유형</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <returns>암복호화 성공여부</returns>
        unsafe public static bool Cryptor(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt, CryptType t, int[] arrayKey)
        {
            abOut = (byte[])null;
            if (abIn == null)
            {
                return false;
            }

            bool bRet = false;
            try
            {
                // A type with no case here leaves bRet false and abOut null. Exceptions from the
                // helpers are swallowed and also give false.
                switch (t)
                {
                    case CryptType.Des:
                        bRet = Des(sComKey, v, a, abIn, out abOut, nEnum, bEncrypt, arrayKey);
                        break;
                    case CryptType.DesBlock:
                        bRet = DesBlock(sComKey, v, a, abIn, out abOut, nEnum, bEncrypt, arrayKey);
                        break;
                    case CryptType.None:
                        // This is a new array, so changing abOut never touches abIn.
                        abOut = new byte[abIn.Length];
                        if (abOut != null)
                        {
                            for (int i = 0; i < abIn.Length; i++)
                            {
                                abOut[i] = abIn[i];
                            }
                        }
                        bRet = true;
                        break;
                }
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        /// <summary>
        /// DES암호화/복호화를 수행한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암,복호화 여부</param>
        /// <returns>암복호화 성공, 실패 여부</returns>
        unsafe private static bool Des(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt)
        {
            return Des(sComKey, v, a, abIn, out abOut, nEnum, bEncrypt, tArrayKeyIndex);
        }

        /// <summary>
        /// DES암호화/복호화를 수행한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암,복호화 여부</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <returns>암복호화 성공, 실패 여부</returns>
        unsafe protected static bool Des(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt, int[] arrayKey)
        {
            return Des(sComKey, v, a, abIn, out abOut, nEnum, bEncrypt, arrayKey, null);
        }

        /// <summary>
        /// DES암호화/복호화를 수행한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="streamIn">입력 파일스트림</param>
        /// <param name="streamOut">출력 파일스트림</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암,복호화 여부</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <param name="eventLog">이벤트 로그</param>		
        /// <returns>암복호화 성공, 실패 여부</returns>
        unsafe protected static bool Des(string sComKey, NewcoVersion v, NewcoApplication a, FileStream streamIn, FileStream streamOut, int nEnum, bool bEncrypt, int[] arrayKey, EventLog eventLog)
        {
            // This stream variant does no zero fill and relies only on PKCS7 padding. It always
            // closes streamIn. When decrypting it leaves streamOut open for the caller; when
            // encrypting, closing the CryptoStream closes streamOut.
            bool bRet = false;
            try
            {
                DES desCryptoService = new DESCryptoServiceProvider();
                if (desCryptoService != null)
                {
                    int nBlockSize = desCryptoService.BlockSize / 8;

                    if (streamIn != null)
                    {
                        byte[] desKey;
                        byte[] desIV;

                        if (streamOut != null &&
                            GetDesKey(sComKey, v, a, nEnum, nBlockSize, out desKey, arrayKey) &&
                            GetDesIV(sComKey, v, a, nEnum, nBlockSize, out desIV)
                           )
                        {
                            // This copy buffer is 5000 * 1024 = 5,120,000 bytes and is allocated
                            // on every call.
                            byte[] arrayTemp = new byte[5000 * 1024];
                            int nBlockRead;
                            int nBlockTotal = 0;
                            long lStreamSize = streamIn.Length;

                            if (bEncrypt == false)
                            {
                                ICryptoTransform transform = desCryptoService.CreateDecryptor(desKey, desIV);
                                if (transform != null)
                                {
                                    CryptoStream cs = new CryptoStream(streamIn, transform, CryptoStreamMode.Read);
                                    if (cs != null)
                                    {
                                        // As in the memory variant, decryption ends only when Read
                                        // returns 0, because plaintext is shorter than
                                        // lStreamSize.
                                        do
                                        {
                                            nBlockRead = cs.Read(arrayTemp, 0, 5000 * 1024);
                                            if (nBlockRead > 0)
                                            {
                                                streamOut.Write(arrayTemp, 0, nBlockRead);
                                                nBlockTotal += nBlockRead;
                                            }
                                        }
                                        while (nBlockTotal < lStreamSize && nBlockRead > 0);

                                        cs.Close();

                                        bRet = true;
                                    }
                                }
                            }
                            else
                            {
                                ICryptoTransform transform = desCryptoService.CreateEncryptor(desKey, desIV);
                                if (transform != null)
                                {
                                    CryptoStream cs = new CryptoStream(streamOut, transform, CryptoStreamMode.Write);
                                    if (cs != null)
                                    {
                                        do
                                        {
                                            nBlockRead = streamIn.Read(arrayTemp, 0, 5000 * 1024);
                                            if (nBlockRead > 0)
                                            {
                                                cs.Write(arrayTemp, 0, nBlockRead);
                                                nBlockTotal += nBlockRead;
                                            }
                                        }
                                        while (nBlockTotal < lStreamSize && nBlockRead > 0);

                                        cs.Close();

                                        bRet = true;
                                    }
                                }
                            }
                        }

                        // This runs even when streamOut is null or key setup fails, so streamIn is
                        // closed on every path that does not throw.
                        streamIn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Etc.WriteEntry(eventLog, "Crypt.Des.1 " + ex.ToString());
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// DES암호화/복호화를 수행한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암,복호화 여부</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <param name="eventLog">이벤트 로그</param>		
        /// <returns>암복호화 성공, 실패 여부</returns>
        unsafe protected static bool Des(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt, int[] arrayKey, EventLog eventLog)
        {
            bool bRet = false;
            abOut = (byte[])null;

            try
            {
                DES desCryptoService = new DESCryptoServiceProvider();
                if (desCryptoService != null)
                {
                    int nBlockSize = desCryptoService.BlockSize / 8;
                    // The input is zero-filled up to a multiple of the 8-byte block: 13 bytes
                    // become 16, and 16 or 0 bytes stay as they are.
                    int nInSize = abIn.Length;
                    if (nInSize % nBlockSize != 0)
                    {
                        nInSize += nBlockSize - nInSize % nBlockSize;
                    }
                    byte[] tempBuf = new byte[nInSize];
                    for (int i = 0; i < abIn.Length; i++)
                    {
                        tempBuf[i] = abIn[i];
                    }
                    for (int i = abIn.Length; i < nInSize; i++)
                    {
                        tempBuf[i] = 0;
                    }
                    // The output array holds one block more than the zero-filled input because
                    // PKCS7 padding in the default CBC mode always adds a whole block to
                    // block-aligned data. For example, 13 input bytes are filled to 16 and encrypt
                    // to exactly 24, which fills abOut completely. The MemoryStream wrapped around
                    // this array cannot grow, so a smaller array would make the write throw. On
                    // decryption the plaintext is shorter than the array, so abOut keeps its full
                    // length and ends in zero bytes, which callers strip.
                    abOut = new byte[nInSize + nBlockSize];
                    MemoryStream streamIn = new MemoryStream(tempBuf);
                    if (streamIn != null)
                    {
                        // for CipherMode.CBC; PaddingMode.PKCS7;
                        MemoryStream streamOut = new MemoryStream(abOut);
                        if (streamOut != null)
                        {
                            // for CipherMode.CBC; PaddingMode.PKCS7;
                            byte[] desKey;
                            byte[] desIV;

                            if (
                                GetDesKey(sComKey, v, a, nEnum, nBlockSize, out desKey, arrayKey) &&
                                GetDesIV(sComKey, v, a, nEnum, nBlockSize, out desIV)
                               )
                            {
                                byte[] arrayTemp = new byte[TempBufLen];
                                int nBlockRead;
                                int nBlockTotal = 0;
                                long lStreamSize = streamIn.Length;

                                if (bEncrypt == true)
                                {
                                    ICryptoTransform transform = desCryptoService.CreateEncryptor(desKey, desIV);
                                    if (transform != null)
                                    {
                                        CryptoStream cs = new CryptoStream(streamOut, transform, CryptoStreamMode.Write);
                                        if (cs != null)
                                        {
                                            do
                                            {
                                                nBlockRead = streamIn.Read(arrayTemp, 0, TempBufLen);
                                                if (nBlockRead > 0)
                                                {
                                                    cs.Write(arrayTemp, 0, nBlockRead);
                                                    nBlockTotal += nBlockRead;
                                                }
                                            }
                                            while (nBlockTotal < lStreamSize && nBlockRead > 0);

                                            // Closing the CryptoStream writes the final padded
                                            // block, so abOut lacks its last 8 bytes until this
                                            // runs. It also closes streamOut, which makes the
                                            // later streamOut.Close() a second close on the same
                                            // MemoryStream.
                                            cs.Close();

                                            bRet = true;
                                        }
                                    }
                                }
                                else
                                {
                                    ICryptoTransform transform = desCryptoService.CreateDecryptor(desKey, desIV);
                                    if (transform != null)
                                    {
                                        CryptoStream cs = new CryptoStream(streamIn, transform, CryptoStreamMode.Read);
                                        if (cs != null)
                                        {
                                            // When decrypting, nBlockTotal counts plaintext bytes,
                                            // which are fewer than lStreamSize. So the loop ends
                                            // only when Read returns 0 at the end of the
                                            // ciphertext.
                                            do
                                            {
                                                // A wrong key or damaged ciphertext can make the
                                                // padding check at the end of the data throw a
                                                // CryptographicException. The catch below turns it
                                                // into false.
                                                nBlockRead = cs.Read(arrayTemp, 0, TempBufLen);
                                                if (nBlockRead > 0)
                                                {
                                                    streamOut.Write(arrayTemp, 0, nBlockRead);
                                                    nBlockTotal += nBlockRead;
                                                }
                                            }
                                            while (nBlockTotal < lStreamSize && nBlockRead > 0);

                                            // In read mode, closing the CryptoStream also closes
                                            // streamIn.
                                            cs.Close();

                                            bRet = true;
                                        }
                                    }
                                }
                            }

                            streamOut.Close();
                        }

                        streamIn.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Etc.WriteEntry(eventLog, "Crypt.Des.1 " + ex.ToString());
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// DES암호화/복호화를 블럭단위(8* n bytes)로 수행한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="abIn">입력 배열</param>
        /// <param name="abOut">출력 배열</param>
        /// <param name="nEnum">난수</param>
        /// <param name="bEncrypt">암,복호화 여부</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <returns>암복호화 성공, 실패 여부</returns>
        unsafe protected static bool DesBlock(string sComKey, NewcoVersion v, NewcoApplication a, byte[] abIn, out byte[] abOut, int nEnum, bool bEncrypt, int[] arrayKey)
        {
            bool bRet = false;
            abOut = (byte[])null;

            try
            {
                DES desCryptoService = new DESCryptoServiceProvider();
                if (desCryptoService != null)
                {
                    // 블럭 단위로만 변환하므로 패딩이 없어야 복호화가 마지막 블럭을 남기지 않는다.
                    desCryptoService.Padding = PaddingMode.None;
                    // Any length is accepted. The input is zero-filled to a multiple of 8 and
                    // transformed in a single TransformBlock call, so the output is the same
                    // length as the filled input with no extra block; 13 bytes give 16. Decryption
                    // returns the zero fill as well, and the caller has to strip it.
                    int nBlockSize = desCryptoService.BlockSize / 8;
                    int nInSize = abIn.Length;
                    if (nInSize % nBlockSize != 0)
                    {
                        nInSize += nBlockSize - nInSize % nBlockSize;
                    }
                    byte[] tempBuf = new byte[nInSize];
                    for (int i = 0; i < abIn.Length; i++)
                    {
                        tempBuf[i] = abIn[i];
                    }
                    for (int i = abIn.Length; i < nInSize; i++)
                    {
                        tempBuf[i] = 0;
                    }
                    abOut = new byte[nInSize];

                    byte[] desKey;
                    byte[] desIV;

                    if (
                        GetDesKey(sComKey, v, a, nEnum, nBlockSize, out desKey, arrayKey) &&
                        GetDesIV(sComKey, v, a, nEnum, nBlockSize, out desIV)
                       )
                    {
                        ICryptoTransform transform;
                        if (bEncrypt == true)
                        {
                            transform = desCryptoService.CreateEncryptor(desKey, desIV);
                        }
                        else
                        {
                            transform = desCryptoService.CreateDecryptor(desKey, desIV);
                        }

                        if (transform != null)
                        {
                            // A new transform is built from the same key and IV on every call, so
                            // CBC chaining runs only within this one call.
                            int nRet = transform.TransformBlock(tempBuf, 0, tempBuf.Length, abOut, 0);

                            bRet = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                bRet = false;
            }

            return bRet;
        }

        /// <summary>
        /// 주어진 난수로부터 DES키(nBlockSize 길이만큼)를 생성한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="nEnum">난수</param>
        /// <param name="nBlockSize">길이</param>
        /// <param name="desKey">출력배열</param>
        /// <returns>성공 여부</returns>
        unsafe private static bool GetDesKey(string sComKey, NewcoVersion v, NewcoApplication a, int nEnum, int nBlockSize, out byte[] desKey)
        {
            return GetDesKey(sComKey, v, a, nEnum, nBlockSize, out desKey, tArrayKeyIndex);
        }

        /// <summary>
        /// 주어진 난수로부터 DES키(nBlockSize 길이만큼)를 생성한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="nEnum">난수</param>
        /// <param name="nBlockSize">길이</param>
        /// <param name="desKey">출력배열</param>
        /// <param name="arrayKey">Key 테이블</param>
        /// <returns>성공 여부</returns>
        unsafe private static bool GetDesKey(string sComKey, NewcoVersion v, NewcoApplication a, int nEnum, int nBlockSize, out byte[] desKey, int[] arrayKey)
        {
            desKey = new byte[nBlockSize];

            // For any other application the key array is returned as allocated, and the method
            // still reports success.
            if (a == NewcoApplication.Application1 ||
                a == NewcoApplication.Moh)
            {
                for (int i = 0; i < nBlockSize; i++)
                {
                    // Each key byte is sComKey[arrayKey[nEnum + i]]. So arrayKey needs at least
                    // nEnum + nBlockSize entries, and every entry used must be below
                    // sComKey.Length. If not, an IndexOutOfRangeException is thrown and the
                    // calling Des turns it into a failure. With nEnum from GenEnum1000 (at most
                    // 999) and 8-byte blocks, the highest slot read is 1006.
                    int nKeyIndex = arrayKey[nEnum + i];
                    // The cast keeps only the low 8 bits of each character.
                    desKey[i] = (byte)sComKey[nKeyIndex];
                }
            }

            return true;
        }

        /// <summary>
        /// 주어진 키로부터 DES IV(nBlockSize 길이만큼)를 생성한다.
        /// </summary>
        /// <param name="sComKey">보안에 쓰이는 회사만이 지닌 고유의 키</param>
        /// <param name="v">버전코드</param>
        /// <param name="a">어플리케이션 코드</param>
        /// <param name="nEnum">난수</param>
        /// <param name="nBlockSize">길이</param>
        /// <param name="desIV">출력배열</param>
        /// <returns>성공 여부</returns>
        unsafe private static bool GetDesIV(string sComKey, NewcoVersion v, NewcoApplication a, int nEnum, int nBlockSize, out byte[] desIV)
        {
            nEnum = nEnum / 10;

            desIV = new byte[nBlockSize];

            if (a == NewcoApplication.Application1 ||
                a == NewcoApplication.Moh)
            {
                // The IV is the first nBlockSize characters of sComKey, so sComKey must be at
                // least 8 characters long. The IV does not depend on nEnum.
                for (int i = 0; i < nBlockSize; i++)
                {
                    desIV[i] = (byte)sComKey[i];
                }
            }

            return true;
        }

        /// <summary>
        /// 파일을 암호화/복호화하는 함수
        /// </summary>
        /// <param name="sInfile">입력파일</param>
        /// <param name="sOutfile">출력파일</param>
        /// <param name="bEncrypt">암복호화 여부</param>
        /// <returns>암호화/복호화 성공, 실패여부</returns>
        unsafe public static bool FileCrypt(string sInfile, string sOutfile, bool bEncrypt)
        {
            return FileCrypt(sInfile, sOutfile, bEncrypt, null);
        }

        /// <summary>
        /// 파일을 암호화/복호화하는 함수
        /// </summary>
        /// <param name="sInfile">입력파일</param>
        /// <param name="sOutfile">출력파일</param>
        /// <param name="bEncrypt">암복호화 여부</param>
        /// <param name="eventLog">이벤트로그</param>
        /// <returns>암호화/복호화 성공, 실패여부</returns>
        unsafe public static bool FileCrypt(string sInfile, string sOutfile, bool bEncrypt, EventLog eventLog)
        {
            bool bRet = false;
            byte[] tempBytes = null;

            try
            {
                FileInfo fileInfo = new FileInfo(sInfile);
                // A missing file throws, and the error is logged below. An empty file leaves bRet
                // false, so no output file is created.
                if (fileInfo.Length > 0)
                {
                    tempBytes = new byte[fileInfo.Length];
                    if (tempBytes != null)
                    {
                        FileStream streamIn = new FileStream(sInfile, FileMode.Open);
                        if (streamIn != null)
                        {
                            BinaryReader binIn = new BinaryReader(streamIn);
                            if (binIn != null)
                            {
                                binIn.Read(tempBytes, 0, tempBytes.Length);
                                binIn.Close();
                                binIn = null;
                                bRet = true;
                            }

                            streamIn.Close();
                            streamIn.Dispose();
                            streamIn = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bRet = false;
                Etc.WriteEntry(eventLog, "Crypt.FileCrypt.2 " + ex.ToString());
            }

            byte[] tempBytes2 = null;
            if (bRet)
            {
                // Files always use this fixed key string, nEnum 0 and the shared table, so
                // decrypting needs exactly the same three.
                bRet = Des("00000-00000-00000-00000-00000", NewcoVersion.Version1, NewcoApplication.Application1, tempBytes, out tempBytes2, 0, bEncrypt, tArrayKeyIndex, eventLog);
            }

            if (bRet)
            {
                bRet = false;
                try
                {
                    // FileMode.Create overwrites any existing sOutfile. This is reached only after
                    // the Des step has succeeded.
                    FileStream streamOut = new FileStream(sOutfile, FileMode.Create);
                    if (streamOut != null)
                    {
                        BinaryWriter binOut = new BinaryWriter(streamOut);
                        if (binOut != null)
                        {
                            if (bEncrypt)
                            {
                                // Encrypted output is the whole buffer, which PKCS7 fills exactly.
                                binOut.Write(tempBytes2, 0, tempBytes2.Length);
                            }
                            else
                            {
                                // 복호화 결과 뒤에 붙은 0 패딩만 뺀다.
                                int nLength = tempBytes2.Length;
                                // This also removes zero bytes that ended the original file, so
                                // such a file comes back shorter. For example, a 24-byte encrypted
                                // file decrypts into a 32-byte buffer that holds 16 plaintext
                                // bytes, and this trims them to 13 when the original 13th byte was
                                // nonzero.
                                while (nLength > 0 && tempBytes2[nLength - 1] == 0)
                                {
                                    nLength--;
                                }
                                binOut.Write(tempBytes2, 0, nLength);
                            }
                            binOut.Close();
                            binOut = null;
                            bRet = true;
                        }

                        streamOut.Close();
                        streamOut.Dispose();
                        streamOut = null;
                    }
                }
                catch (Exception ex)
                {
                    bRet = false;
                    Etc.WriteEntry(eventLog, "Crypt.FileCrypt.6 " + ex.ToString());
                }
            }

            return bRet;
        }

        /// <summary>
        /// Text를 AsciiText(Binary 수치를 텍스트를 표시하기 위해 16진수로 변환)로 변환
        /// </summary>
        /// <param name="sIn">입력 텍스트</param>
        /// <returns>변화된 아스키 텍스트</returns>
        unsafe public static string TextToAscii(string sIn)
        {
            string sRet = "";

            for (int i = 0; i < sIn.Length; i++)
            {
                // The byte cast keeps only the low 8 bits, so characters above U+00FF lose their
                // high bits.
                byte ch = (byte)sIn[i];

                // Each character becomes exactly two hex digits, so the result is 2 * sIn.Length
                // long: 0x0A gives "0a" and 0x41 gives "41".
                if (ch < 16)
                {
                    sRet += "0";
                }

                sRet += ch.ToString("x");
            }

            return sRet;
        }

        /// <summary>
        /// 바이트 배열을 AsciiText(Binary 수치를 텍스트를 표시하기 위해 16진수로 변환)로 변환
        /// </summary>
        /// <param name="abIn">바이트 배열</param>
        /// <returns>변화된 아스키 텍스트</returns>
        unsafe public static string ByteArrayToAscii(byte[] abIn)
        {
            string sRet = "";

            for (int i = 0; i < abIn.Length; i++)
            {
                byte ch = abIn[i];

                // The leading zero keeps every byte at two digits, which AsciiToText depends on to
                // split pairs.
                if (ch < 16)
                {
                    sRet += "0";
                }
                sRet += ch.ToString("x");
            }

            return sRet;
        }

        /// <summary>
        /// 바이트배열을 Text로 변환
        /// </summary>
        /// <param name="abIn">암호화하려는 바이트 배열</param>
        /// <returns>텍스트로 변환된 배열</returns>
        public static string ByteArrayToText(byte[] abIn)
        {
            string sTemp = "";

            for (int i = 0; i < abIn.Length; i++)
            {
                byte ch = abIn[i];

                // Conversion stops at the first zero byte, dropping it and everything after it.
                // Each other byte becomes the character with the same code.
                if (ch == 0)
                {
                    break;
                }
                sTemp += ((char)ch).ToString();
            }

            return sTemp;
        }

        /// <summary>
        /// AsciiText(Binary 수치를 텍스트를 표시하기 위해 16진수로 변환된 문자열)을 텍스트로 변환
        /// </summary>
        /// <param name="sIn">변화된 16진수 문자열</param>
        /// <returns>텍스트</returns>
        unsafe public static string AsciiToText(string sIn)
        {
            // An odd length cannot be split into pairs, so it gives an empty string.
            if (sIn.Length % 2 != 0)
            {
                return "";
            }

            string sTemp = "";
            for (int i = 0; i < sIn.Length; i += 2)
            {
                // A pair that is not hexadecimal makes Convert.ToInt32 throw a FormatException,
                // which reaches the caller.
                int iTemp = Convert.ToInt32(sIn.Substring(i, 2), 16);
                sTemp += ((char)iTemp).ToString();
            }

            return sTemp;
        }

        /// <summary>
        /// 텍스트를 바이트 배열로 변환
        /// </summary>
        /// <param name="sIn">변환하려는 텍스트</param>
        /// <returns>바이트 배열</returns>
        unsafe public static byte[] TextToByteArray(string sIn)
        {
            byte[] abRet = new byte[sIn.Length];

            for (int i = 0; i < sIn.Length; i++)
            {
                // Only the low 8 bits of each character are kept.
                abRet[i] = (byte)sIn[i];
            }

            return abRet;
        }

        /// <summary>
        /// AsciiText(Binary 수치를 텍스트를 표시하기 위해 16진수로 변환된 문자열)을 바이트배열로 변환
        /// </summary>
        /// <param name="sAscii">16진수로 변환된 문자열</param>
        /// <returns>바이트 배열</returns>
        unsafe public static byte[] AsciiToByteArray(string sAscii)
        {
            // This reverses ByteArrayToAscii: "4142" gives {0x41, 0x42}, and an odd-length string
            // gives an empty array.
            return TextToByteArray(AsciiToText(sAscii));
        }

        /// <summary>
        /// 간단 문자열 암호화 함수
        /// </summary>
        /// <param name="sIn">입력 문자영</param>
        /// <returns>암호화된 문자열</returns>
        unsafe public static string EncryptString(string sIn)
        {
            // null does not equal "", so it reaches Encoding.UTF8.GetBytes, which throws an
            // ArgumentNullException.
            if (sIn == "")
            {
                return "";
            }

            // UTF-8 is used here, unlike the per-character cast in TextToByteArray, so non-Latin
            // text survives. For example, "abc" is 3 bytes, filled to 8, encrypted to 16 bytes and
            // written as 32 hex characters.
            byte[] abIn = Encoding.UTF8.GetBytes(sIn);
            byte[] abOut = null;
            bool bOk = Cryptor(sSimpleKey, NewcoVersion.Version1, NewcoApplication.Application1, abIn, out abOut, 0, true, CryptType.Des);
            string sRet = "";

            if (bOk)
            {
                // On failure the result is "".
                sRet = ByteArrayToAscii(abOut);
            }

            return sRet;
        }

        /// <summary>
        /// 간단 문자열 복호화 함수
        /// </summary>
        /// <param name="sAscii">암호화된 문자열</param>
        /// <returns>복호화된 문자열</returns>
        unsafe public static string DecryptString(string sAscii)
        {
            if (sAscii == "")
            {
                return "";
            }

            byte[] abIn = AsciiToByteArray(sAscii);
            byte[] abOut = null;
            bool bOk = Cryptor(sSimpleKey, NewcoVersion.Version1, NewcoApplication.Application1, abIn, out abOut, 0, false, CryptType.Des);
            string sRet = "";

            if (bOk)
            {
                // TrimEnd removes both the zero fill added before encryption and the unused tail
                // of abOut. Text that itself ended in '\0' loses those characters too.
                sRet = Encoding.UTF8.GetString(abOut).TrimEnd('\0');
            }

            return sRet;
        }

        /// <summary>
        /// DES Key Table (placeholder: 실제 키 인덱스 테이블로 교체)
        /// </summary>
        unsafe protected static int[] tArrayKeyIndex = new int[1024];
    }
}
