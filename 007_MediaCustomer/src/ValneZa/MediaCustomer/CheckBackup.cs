/*
 * Backs up the Pla configuration at most once every seven hours, and logs to the Worker any result
 * other than a finished or unneeded backup, and any exception.
 */
namespace ValneZa.MediaCustomer
{
    using System;
    using System.Diagnostics;

    internal class CheckBackup : Check
    {
        private DateTime dtLastBackupUtc = DateTime.MinValue;
        private TimeSpan tsLastBackup = new TimeSpan(7, 0, 0);

        public CheckBackup(Worker parent)
            : base(parent)
        {
        }

        public void Go()
        {
            // dtLastBackupUtc starts at DateTime.MinValue, so the first call always runs; the
            // stamp is set before the attempt, so a failing backup is tried again only after the
            // full interval.
            if (DateTime.UtcNow - this.dtLastBackupUtc < this.tsLastBackup) return;
            this.dtLastBackupUtc = DateTime.UtcNow;

            try
            {
                Configuration.Config plaConfig = new Configuration.Config(parent.Log);
                Configuration.Config.ConfigState configState = plaConfig.BackupConfig(Configuration.Config.ConfigType.Pla);
                if ((configState != Configuration.Config.ConfigState.BackupDone) &&
                    (configState != Configuration.Config.ConfigState.BackupNotRequired))
                {
                    parent.Log("CheckBackup configState[" + configState.ToString() + "]", EventLogEntryType.Error);
                }
            }
            catch (Exception ex)
            {
                parent.Log(ex.ToString(), EventLogEntryType.Error);
            }
        }
    }
}
