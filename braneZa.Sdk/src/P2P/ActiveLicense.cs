/*
 * Counts how many seats of one License are in use. Callers claim a seat with IncrementUsage and
 * release it with DecrementUsage, and the count is changed through Interlocked so concurrent
 * callers need no lock.
 */
using System;
using System.Threading;

using TorriRa.Logging;
using TorriRa.BusinessLayer;
using TorriRa.Common.Licensing;
namespace TorriRa.P2P
{
    internal sealed class ActiveLicense
    {
        private static readonly ILogger LOGGER = SDK.GetLogger("P2P.ActiveLicense");
        private readonly License _license;
        private int _usageCount;

        internal ActiveLicense(License license)
        {
            if (license == null) throw new ArgumentNullException();
            _license = license;
            _usageCount =0;
        }
        internal License License
        {
            get
            {
                return _license;
            }
        }
        /// <summary>
        /// Increments first and checks afterwards. With NumberOfSeats 2, a third claim raises the
        /// count to 3, which is more than 2, so it logs a warning, undoes its own increment to
        /// leave the count at 2, and returns false.
        /// </summary>
        internal bool IncrementUsage()
        {
            if (Interlocked.Increment(ref _usageCount) > _license.NumberOfSeats)
            {
                LOGGER.WarnFormat("Capacity ({1}) of License {0} has been exceeded", _license.UniqueID.ToString(), _license.NumberOfSeats.ToString());
                Interlocked.Decrement(ref _usageCount);
                return false;
            }
            return true;
        }
        internal void DecrementUsage()
        {
            Interlocked.Decrement(ref _usageCount);
        }
    }

}
