using System;

namespace ValneZa.MediaCustomer
{
    class CheckWebView2 : Check
    {
        /// <summary>
        /// The MinValue start makes the first call run at once.
        /// </summary>
        DateTime dtLast = DateTime.MinValue;

        readonly TimeSpan tsLast = new TimeSpan(01, 00, 00);

        public CheckWebView2(Worker parent) : base(parent)
        {
        }

        public void Go()
        {
            // Runs at most once per hour.
            if (DateTime.UtcNow - this.dtLast < tsLast) return;
            this.dtLast = DateTime.UtcNow;
            Clean();
        }

        private void Clean()
        {
        }
    }
}
