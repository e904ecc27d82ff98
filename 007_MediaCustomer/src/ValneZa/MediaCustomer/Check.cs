/*
 * Base of the periodic checks, holding the Worker they log and report through.
 */
namespace ValneZa.MediaCustomer
{
    using System.Timers;

    internal class Check
    {
        protected Worker parent;

        public Check(Worker parent)
        {
            this.parent = parent;
        }
    }
}
