/*
 * Checks ValneZa.Lib and MediaLib helpers through their results. It covers DES encryption of
 * buffers, strings and files, Deflate compression, event-log source naming, track typing by
 * extension, phone formatting, the seconds to the hour, SMDR header detection and truncation.
 */
using System.Linq;
using ValneZa.Lib;
using ValneZa.MediaLib;
using Xunit;

namespace ValneZa.Tests
{
    public class LibTests
    {
        /// <summary>
        /// The same key as ConfigTests.ConfigXml.
        /// </summary>
        public const string ComKey = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012";

        [Fact]
        public void CryptorDesRoundTripsWithTheCompanyKey()
        {
            // The cipher may be longer than the plain bytes, so only their first 1000 bytes are
            // compared.
            byte[] abPlain = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abPlain, out byte[] abCipher, 0, true, Crypt.CryptType.Des));
            Assert.NotEqual(abPlain, abCipher.Take(abPlain.Length));
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abCipher, out byte[] abOut, 0, false, Crypt.CryptType.Des));
            Assert.Equal(abPlain, abOut.Take(abPlain.Length));
        }

        [Fact]
        public void CryptKeepsEveryByteOfBlocksStringsAndFilesAndFailsATypeItLacks()
        {
            byte[] abBlock = { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16 };
            // Sixteen bytes make two whole DES blocks, and with DesBlock the decrypted output must
            // equal the input in full.
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abBlock, out byte[] abBlockCipher, 0, true, Crypt.CryptType.DesBlock));
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abBlockCipher, out byte[] abBlockOut, 0, false, Crypt.CryptType.DesBlock));
            Assert.Equal(abBlock, abBlockOut);
            // Cryptor returns false, not an exception, for TripleDes.
            Assert.False(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abBlock, out _, 0, true, Crypt.CryptType.TripleDes));

            Assert.Equal("안녕하세요, café", Crypt.DecryptString(Crypt.EncryptString("안녕하세요, café")));

            string sPlain = System.IO.Path.GetTempFileName(), sCipher = sPlain + ".enc", sOut = sPlain + ".dec";
            // CRLF, a tab, a lone LF and multibyte UTF-8 must all survive the round trip byte for
            // byte.
            byte[] abFile = System.Text.Encoding.UTF8.GetBytes("line 1\r\nline\t2\r\n안녕\n");
            System.IO.File.WriteAllBytes(sPlain, abFile);
            Assert.True(Crypt.FileCrypt(sPlain, sCipher, true));
            Assert.True(Crypt.FileCrypt(sCipher, sOut, false));
            Assert.Equal(abFile, System.IO.File.ReadAllBytes(sOut));
            foreach (string s in new[] { sPlain, sCipher, sOut }) System.IO.File.Delete(s);
        }

        [Fact]
        public void EventEntriesGoUnderTheProgramNameWhateverItsArguments()
        {
            System.Diagnostics.EventLog eventLog = new System.Diagnostics.EventLog();
            Etc.WriteEntry(eventLog, "entry", System.Diagnostics.EventLogEntryType.Information);
            // The entry's Source becomes the running process's name, which is testhost under the
            // test runner.
            Assert.Equal("testhost", eventLog.Source);
        }

        [Fact]
        public void CompressRoundTripsAPayloadOfSomeHundredKilobytes()
        {
            System.Random random = new System.Random(7);
            // The fixed seed makes the data repeatable. Only 16 distinct values are used, so
            // Deflate must make the data smaller.
            byte[] abPlain = Enumerable.Range(0, 400_000).Select(i => (byte)random.Next(32, 48)).ToArray();
            Assert.True(Compress.Compressor(abPlain, out byte[] abPacked, true, Compress.CompressType.Deflate));
            Assert.True(abPacked.Length < abPlain.Length);
            Assert.True(Compress.Compressor(abPacked, out byte[] abOut, false, Compress.CompressType.Deflate));
            Assert.Equal(abPlain, abOut);
        }

        /// <summary>
        /// The JPG case shows that the extension is matched without regard to case, and an unknown
        /// extension gives None.
        /// </summary>
        [Theory]
        [InlineData("photo.JPG", Track.Type.Image)]
        [InlineData("clip.mp4", Track.Type.DirectXVideo)]
        [InlineData("logo.svg", Track.Type.Vector)]
        [InlineData("notes.xyz", Track.Type.None)]
        public void GetTypeFromFileName2ClassifiesByExtension(string sFile, Track.Type type)
        {
            Assert.Equal(type, Track.GetTypeFromFileName2(sFile, null));
        }

        [Fact]
        public void PhoneNumberAndSecondsToTheHourAreRight()
        {
            Assert.Equal("98765432", Etc.PbuPhoneNumber("", "98765432"));
            // With no area code the number stays bare; otherwise it is split four and four after
            // the bracketed code.
            Assert.Equal("(02) 9876 5432", Etc.PbuPhoneNumber("02", "98765432"));

            System.DateTime dtBefore = System.DateTime.Now;
            int nSeconds = Etc.GetSecondsToHour();
            System.DateTime dtAfter = System.DateTime.Now;
            // The hour may roll over between the two reads, so either timestamp's value passes.
            // For example, at 10:59:59 the value is 3600 - 3540 - 59 = 1.
            Assert.Contains(nSeconds, new[] { dtBefore, dtAfter }.Select(dt => 3600 - dt.Minute * 60 - dt.Second));
        }

        [Fact]
        public void SmdrHeaderVersion2ChecksTheSequence()
        {
            Assert.Equal(SmdrHeader.Type.Version2, new SmdrHeader("202612131015301230042 data").HeaderType);
            // The same text with one digit replaced by '-' is no longer Version2.
            Assert.Equal(SmdrHeader.Type.Unknown, new SmdrHeader("20261213101530123-042 data").HeaderType);
        }

        [Fact]
        public void TruncateCutsWithOrWithoutTheEllipsis()
        {
            Assert.Equal("Hello...", Strings.Truncate("Hello World", 5, true));
            Assert.Equal("Hello", Strings.Truncate("Hello World", 5, false));
            // Text shorter than the limit comes back unchanged, without the ellipsis.
            Assert.Equal("Hi", Strings.Truncate("Hi", 5, true));
        }
    }
}
