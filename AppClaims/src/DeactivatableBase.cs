/*
 * Ties disposal to deactivation: an explicit Dispose runs OnDeactivated, while the finalizer path
 * skips it.
 */
using System;

namespace App.Claims
{
    public class DeactivatableBase : MessengerViewModel, IDisposable 
    {
        ~DeactivatableBase()
        {
            Dispose(disposing: false);
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Stops the finalizer from running again after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                OnDeactivated();
            }
        }
    }
}
