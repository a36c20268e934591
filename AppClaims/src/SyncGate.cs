/*
 * Bundles a one-slot semaphore with a cancellation source, so holders can serialise work and
 * signal a stop.
 */
using System.Threading;

namespace App.Claims
{
    internal sealed class SyncGate
    {
        private readonly SemaphoreSlim gate;
        private readonly CancellationTokenSource stopSignal;

        public SyncGate()
        {
            // Initial count 1 admits one holder at a time.
            this.gate = new SemaphoreSlim(1);
            this.stopSignal = new CancellationTokenSource();
        }

        public SemaphoreSlim Gate => this.gate;

        public CancellationTokenSource StopSignal => this.stopSignal;
    }
}
