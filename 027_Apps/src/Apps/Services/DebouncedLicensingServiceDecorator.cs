/*
 * Lets a licensing check reach the inner service only when more than one second has passed since
 * the previous check finished. Within that window, the last failure is thrown again, or the call
 * returns silently if that check passed.
 */
namespace RalneRa.Apps.Services
{
    using RalneRa.Apps.Contract;
    using System;

    public class DebouncedLicensingServiceDecorator : ILicensingService
    {
        private readonly ILicensingService inner;

        private DateTime lastDialogClose = DateTime.MinValue;
        private Exception ex;

        public DebouncedLicensingServiceDecorator(ILicensingService inner)
        {
            this.inner = inner;
        }

        public void EnsureAccess(byte featureFlag, string featureName)
        {
            // With a check that ended at 10.0 s, a call at 10.5 s skips the inner service, and a
            // call at 11.2 s runs it again.
            if (DateTime.Now > lastDialogClose.AddSeconds(1))
            {
                // Cleared first so an old failure is not replayed after a later check passes.
                this.ex = null;
                try
                {
                    inner.EnsureAccess(featureFlag, featureName);
                }
                catch (Exception ex)
                {
                    this.ex = ex;
                    throw;
                }
                finally
                {
                    // Stamped in finally so the window starts when the inner check ends, whether
                    // it passed or threw.
                    lastDialogClose = DateTime.Now;
                }
            }
            else if (this.ex != null)
            {
                throw this.ex;
            }
        }
    }
}
