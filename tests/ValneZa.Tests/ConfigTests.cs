/*
 * Exercises Config against a valneza.config file in the current folder and against XML given
 * straight to LoadXml. The file tests cover opening, saving and reopening, backup and restore, and
 * the legality check. The LoadXml tests cover on-demand lists, reminders, the file list, stored
 * dates and the on/off type. Tests that touch the file first create a WorkingFolder, and the rest
 * work only in memory.
 */
using System;
using System.IO;
using System.Linq;
using ValneZa.Configuration;
using Xunit;

namespace ValneZa.Tests
{
    /// <summary>
    /// xUnit never runs classes of one named collection at the same time, so these file tests
    /// cannot overwrite each other's valneza.config.
    /// </summary>
    [Collection("WorkingFolder")]
    public class ConfigTests
    {
        /// <summary>
        /// One company and one player, with one album, window and track, and two FilesUsed entries.
        /// The second entry, clip1_th.moh, is a thumbnail, so PlayerFiles must return only the
        /// first.
        /// </summary>
        public const string ConfigXml =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><configuration>" +
            "<Company><Serial>CS001</Serial><Key>ABCDEFGHIJKLMNOPQRSTUVWXYZ012</Key><Name>Shop</Name></Company>" +
            "<Pla1><Serial>pla001</Serial><Name>Front</Name><Password>Secret1</Password>" +
            "<AlbumCount>1</AlbumCount><Album1><WindowCount>1</WindowCount><Window1><TrackCount>1</TrackCount>" +
            "<Track1><Id>1</Id><Name>Clip</Name><Type>1</Type><Media>clip1.moh</Media><Extension>.mp4</Extension><Duration>10</Duration></Track1>" +
            "</Window1></Album1>" +
            "<FilesUsed><MediaFtpServer>127.0.0.1</MediaFtpServer><FileCount>2</FileCount>" +
            "<File1>clip1.moh,2026-01-02 03:04:05,1234</File1><File2>clip1_th.moh,2026-01-02 03:04:05,12</File2></FilesUsed>" +
            "</Pla1></configuration>";

        [Fact]
        public void OpenReadsTheValuesAndSaveWritesThemBack()
        {
            using WorkingFolder folder = new WorkingFolder();
            File.WriteAllText("valneza.config", ConfigXml);
            Config cfg = new Config(null);
            Assert.True(cfg.Open());
            Assert.Equal("CS001", cfg.CompanySerial);
            Assert.Equal("ABCDEFGHIJKLMNOPQRSTUVWXYZ012", cfg.CompanyKey);
            Assert.Equal("pla001", cfg.PlayerSerial);
            Assert.Equal("Secret1", cfg.Password);
            Assert.Equal("127.0.0.1", cfg.MediaFtpServer);
            // sPlay is the media's base name joined to the track's Extension: clip1.moh with .mp4
            // gives clip1.mp4.
            PlayerFile file = Assert.Single(cfg.PlayerFiles());
            Assert.Equal("clip1.moh", file.sFile);
            Assert.Equal("clip1.mp4", file.sPlay);
            Assert.Equal(1234, file.nSize);
            // Close writes the changed Heartbeat to the file, which the second Open below reads
            // back unchanged.
            DateTime dt = new DateTime(2026, 3, 4, 5, 6, 7);
            cfg.Heartbeat = dt;
            cfg.Close();

            Assert.True(cfg.Open());
            Assert.Equal(dt, cfg.Heartbeat);
            cfg.Close();

            // A file that fails to load leaves the next reader, on another thread, free to open it.
            File.WriteAllText("valneza.config", "<configuration>");
            // An unclosed root element does not parse, so Open returns false.
            Assert.False(cfg.Open());
            File.WriteAllText("valneza.config", ConfigXml);
            bool bOpened = false;
            System.Threading.Thread reader = new System.Threading.Thread(() =>
            {
                Config other = new Config(null);
                bOpened = other.Open();
                if (bOpened) other.Close();
            });
            reader.Start();
            // Join makes the test wait for the reader, so bOpened is read only after the thread
            // has set it.
            reader.Join();
            Assert.True(bOpened);
        }

        [Fact]
        public void BackupCopiesALegalConfigAndRestoreBringsItBack()
        {
            using WorkingFolder folder = new WorkingFolder();
            File.WriteAllText("valneza.config", ConfigXml);
            Config cfg = new Config(null);
            // The first call copies the file to valneza.config.bak byte for byte. A second call on
            // the unchanged file reports BackupNotRequired.
            Assert.Equal(Config.ConfigState.BackupDone, cfg.BackupConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config.bak"));
            Assert.Equal(Config.ConfigState.BackupNotRequired, cfg.BackupConfig(Config.ConfigType.Pla));

            // A primary that lost its key is bad: the backup comes back over it.
            File.WriteAllText("valneza.config", ConfigXml.Replace("ABCDEFGHIJKLMNOPQRSTUVWXYZ012", ""));
            Assert.Equal(Config.ConfigState.RestoreDone, cfg.BackupConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config"));

            // RestoreConfig brings the backup back on request, here over a configuration that has
            // no elements at all.
            File.WriteAllText("valneza.config", "<configuration/>");
            Assert.Equal(Config.ConfigState.RestoreDone, cfg.RestoreConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config"));
        }

        [Fact]
        public void EachOnDemandListKeepsItsOwnTracks()
        {
            Config cfg = new Config(null);
            Assert.True(cfg.LoadXml("<configuration><Pla1><OnDemand>" +
                "<Demand1><OnDemandMedia><Name>Lobby</Name><TrackCount>1</TrackCount><Track1><Id>11</Id><Type>5</Type></Track1></OnDemandMedia></Demand1>" +
                "<Demand2><OnDemandMedia><TrackCount>2</TrackCount><Track1><Id>21</Id><Type>5</Type></Track1><Track2><Id>22</Id><Type>7</Type></Track2></OnDemandMedia></Demand2>" +
                "</OnDemand></Pla1></configuration>"));
            // A list with no Name is called "Demand " plus its zero-based place, so the second
            // list becomes "Demand 1". Each list keeps only the tracks under its own Demand node.
            PlayerOnDemand[] lists = cfg.PlayerOnDemands();
            Assert.Equal(new[] { "Lobby", "Demand 1" }, lists.Select(l => l.sName));
            Assert.Equal(new[] { 11 }, lists[0].tracks.Select(t => t.nId));
            Assert.Equal(new[] { 21, 22 }, lists[1].tracks.Select(t => t.nId));
        }

        [Fact]
        public void AReminderTrackCarriesItsReminders()
        {
            Config cfg = new Config(null);
            // The reminders are read from Reminder1, Reminder2 and so on, with entities decoded. A
            // missing ReminderType gives None, and ReminderType2 of 1 gives Birthday.
            Assert.True(cfg.LoadXml("<configuration><Pla1><AlbumCount>1</AlbumCount><Album1><WindowCount>1</WindowCount><Window1><TrackCount>2</TrackCount>" +
                "<Track1><Id>1</Id><Type>10037</Type><Reminder1>Team lunch &amp; talk</Reminder1><Reminder2>Sam's birthday</Reminder2><ReminderType2>1</ReminderType2></Track1>" +
                "<Track2><Id>2</Id><Type>5</Type><Media>a.moh</Media></Track2>" +
                "</Window1></Album1></Pla1></configuration>"));
            PlayerTrack[] tracks = cfg.PlayerTracks();
            Assert.Equal(new[] { "Team lunch & talk", "Sam's birthday" }, tracks[0].reminders.Select(r => r.sReminder));
            Assert.Equal(new[] { PlayerReminder.Type.None, PlayerReminder.Type.Birthday }, tracks[0].reminders.Select(r => r.type));
            // A track without reminders has null here, not an empty array.
            Assert.Null(tracks[1].reminders);
        }

        [Fact]
        public void PlayerFilesLeaveOutOnlyThumbnails()
        {
            Config cfg = new Config(null);
            Assert.True(cfg.LoadXml("<configuration><Pla1><FilesUsed><FileCount>3</FileCount>" +
                "<File1>always.moh,2026-01-02,1</File1><File2>month.moh,2026-01-02,2</File2><File3>always-th.moh,2026-01-02,3</File3>" +
                "</FilesUsed></Pla1></configuration>"));
            // A "-th" suffix counts as a thumbnail as well as "_th", but month.moh, whose name
            // merely ends in "th", is kept.
            Assert.Equal(new[] { "always.moh", "month.moh" }, cfg.PlayerFiles().Select(f => f.sFile));
        }

        [Fact]
        public void ABadStoredDateIsRewrittenInItsOwnNode()
        {
            using WorkingFolder folder = new WorkingFolder();
            Config cfg = new Config(null);
            Assert.True(cfg.LoadXml("<configuration><UpdateSet><LastHeartbeat>not a date</LastHeartbeat></UpdateSet></configuration>"));
            // The date is read three times, and each read gives MinValue. Save must then leave
            // exactly one LastHeartbeat node, so the repeated reads cannot have added duplicate
            // nodes.
            for (int n = 0; n < 3; n++)
            {
                Assert.Equal(DateTime.MinValue, cfg.Heartbeat);
            }
            cfg.Save();
            Assert.Single(System.Xml.Linq.XDocument.Load("valneza.config").Descendants("LastHeartbeat"));
        }

        [Fact]
        public void OnOffTypeIsReadWithoutATicker()
        {
            Config cfg = new Config(null);
            // The type attribute alone, with no child elements, is enough to give ScreenSaver (1).
            Assert.True(cfg.LoadXml("<configuration><Pla1><OnOffTimes type=\"1\"></OnOffTimes></Pla1></configuration>"));
            Assert.Equal(Config.OnOffType.ScreenSaver, cfg.PlayerOnOffType);
        }

        [Fact]
        public void IsTheConfigLegalNeedsTheKeyAndForAPlayerItsName()
        {
            using WorkingFolder folder = new WorkingFolder();
            Config cfg = new Config(null);
            // With no file in the fresh folder, the check fails.
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.None));

            File.WriteAllText("valneza.config", ConfigXml);
            Assert.True(cfg.IsTheConfigLegal(Config.ConfigType.Pla));

            // Without the player Name, the company-level check passes but the player check fails.
            // An empty Key fails both.
            File.WriteAllText("valneza.config", ConfigXml.Replace("<Name>Front</Name>", ""));
            Assert.True(cfg.IsTheConfigLegal(Config.ConfigType.None));
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.Pla));

            File.WriteAllText("valneza.config", ConfigXml.Replace("ABCDEFGHIJKLMNOPQRSTUVWXYZ012", ""));
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.None));
        }
    }
}
