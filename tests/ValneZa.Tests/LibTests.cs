using System.Linq;
using ValneZa.Lib;
using ValneZa.MediaLib;
using Xunit;

namespace ValneZa.Tests
{
    public class LibTests
    {
        public const string ComKey = "ABCDEFGHIJKLMNOPQRSTUVWXYZ012";

        [Fact]
        public void CryptorDesRoundTripsWithTheCompanyKey()
        {
            byte[] abPlain = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abPlain, out byte[] abCipher, 0, true, Crypt.CryptType.Des));
            Assert.NotEqual(abPlain, abCipher.Take(abPlain.Length));
            Assert.True(Crypt.Cryptor(ComKey, NewcoVersion.Version1, NewcoApplication.Moh, abCipher, out byte[] abOut, 0, false, Crypt.CryptType.Des));
            Assert.Equal(abPlain, abOut.Take(abPlain.Length));
        }

        [Fact]
        public void CompressRoundTripsAPayloadOfSomeHundredKilobytes()
        {
            System.Random random = new System.Random(7);
            byte[] abPlain = Enumerable.Range(0, 400_000).Select(i => (byte)random.Next(32, 48)).ToArray();
            Assert.True(Compress.Compressor(abPlain, out byte[] abPacked, true, Compress.CompressType.Deflate));
            Assert.True(abPacked.Length < abPlain.Length);
            Assert.True(Compress.Compressor(abPacked, out byte[] abOut, false, Compress.CompressType.Deflate));
            Assert.Equal(abPlain, abOut);
        }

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
            Assert.Equal("(02) 9876 5432", Etc.PbuPhoneNumber("02", "98765432"));

            System.DateTime dtBefore = System.DateTime.Now;
            int nSeconds = Etc.GetSecondsToHour();
            System.DateTime dtAfter = System.DateTime.Now;
            Assert.Contains(nSeconds, new[] { dtBefore, dtAfter }.Select(dt => 3600 - dt.Minute * 60 - dt.Second));
        }

        [Fact]
        public void SmdrHeaderVersion2ChecksTheSequence()
        {
            Assert.Equal(SmdrHeader.Type.Version2, new SmdrHeader("202612131015301230042 data").HeaderType);
            Assert.Equal(SmdrHeader.Type.Unknown, new SmdrHeader("20261213101530123-042 data").HeaderType);
        }

        [Fact]
        public void TruncateCutsWithOrWithoutTheEllipsis()
        {
            Assert.Equal("Hello...", Strings.Truncate("Hello World", 5, true));
            Assert.Equal("Hello", Strings.Truncate("Hello World", 5, false));
            Assert.Equal("Hi", Strings.Truncate("Hi", 5, true));
        }
    }
}
