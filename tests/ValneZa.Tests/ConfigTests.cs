using System;
using System.IO;
using System.Linq;
using ValneZa.Configuration;
using Xunit;

namespace ValneZa.Tests
{
    [Collection("WorkingFolder")]
    public class ConfigTests
    {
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
            PlayerFile file = Assert.Single(cfg.PlayerFiles());
            Assert.Equal("clip1.moh", file.sFile);
            Assert.Equal("clip1.mp4", file.sPlay);
            Assert.Equal(1234, file.nSize);
            DateTime dt = new DateTime(2026, 3, 4, 5, 6, 7);
            cfg.Heartbeat = dt;
            cfg.Close();

            Assert.True(cfg.Open());
            Assert.Equal(dt, cfg.Heartbeat);
            cfg.Close();
        }

        [Fact]
        public void BackupCopiesALegalConfigAndRestoreBringsItBack()
        {
            using WorkingFolder folder = new WorkingFolder();
            File.WriteAllText("valneza.config", ConfigXml);
            Config cfg = new Config(null);
            Assert.Equal(Config.ConfigState.BackupDone, cfg.BackupConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config.bak"));
            Assert.Equal(Config.ConfigState.BackupNotRequired, cfg.BackupConfig(Config.ConfigType.Pla));

            // A primary that lost its key is bad: the backup comes back over it.
            File.WriteAllText("valneza.config", ConfigXml.Replace("ABCDEFGHIJKLMNOPQRSTUVWXYZ012", ""));
            Assert.Equal(Config.ConfigState.RestoreDone, cfg.BackupConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config"));

            File.WriteAllText("valneza.config", "<configuration/>");
            Assert.Equal(Config.ConfigState.RestoreDone, cfg.RestoreConfig(Config.ConfigType.Pla));
            Assert.Equal(ConfigXml, File.ReadAllText("valneza.config"));
        }

        [Fact]
        public void IsTheConfigLegalNeedsTheKeyAndForAPlayerItsName()
        {
            using WorkingFolder folder = new WorkingFolder();
            Config cfg = new Config(null);
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.None));

            File.WriteAllText("valneza.config", ConfigXml);
            Assert.True(cfg.IsTheConfigLegal(Config.ConfigType.Pla));

            File.WriteAllText("valneza.config", ConfigXml.Replace("<Name>Front</Name>", ""));
            Assert.True(cfg.IsTheConfigLegal(Config.ConfigType.None));
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.Pla));

            File.WriteAllText("valneza.config", ConfigXml.Replace("ABCDEFGHIJKLMNOPQRSTUVWXYZ012", ""));
            Assert.False(cfg.IsTheConfigLegal(Config.ConfigType.None));
        }
    }
}
