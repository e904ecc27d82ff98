namespace ValneZa.MediaCustomer
{
    using System;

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
            // Runs at most once per seven hours; the MinValue start makes the first call pass at
            // once.
            if (DateTime.UtcNow - this.dtLastBackupUtc < this.tsLastBackup) return;
            this.dtLastBackupUtc = DateTime.UtcNow;
        }
    }
}
