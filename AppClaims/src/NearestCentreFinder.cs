/*
 * Finds the provider centre nearest to the phone's current position, keeps the last centre and
 * position in storage, and broadcasts each change of centre through the messenger. The constructor
 * takes the single semaphore slot before starting a background load of the stored values, so any
 * lookup waits until that load has run and released it. The load then registers the two message
 * handlers and starts a first lookup. Lookups run one at a time under the semaphore, call the
 * provider API only when needed, and queue a background save of the position and centre they end
 * with.
 */
using Autofac;
using Bravavel.Core.Utilities;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.FeatureToggling;
using Bravavel.Mobile.MyBravavel.Core.Services.FindAProvider;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;
using Bravavel.Mobile.MyBravavel.Core.Services.StorageService;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace App.Claims
{
    internal sealed class NearestCentreFinder : INearestBranchService, IDisposable
    {
        private readonly Lazy<ILocationService2> _phoneLocationService;
        private readonly Lazy<IStorageService> _storageService;
        private readonly Lazy<IAzureFindProviderApi> _azureFindProviderApi;
        private readonly Lazy<ILocationService> _azureMapUtility;
        private readonly Lazy<IMessenger> _messenger;
        /// <summary>
        /// One slot: the constructor takes it at once, and the startup load is what first frees it.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(1);
        private BravavelCentre _lastFoundNearestCentre;
        private Position _lastKnownLocation;
        // Where the last lookup succeeded; moves are measured from here, so a failed lookup is
        // tried again for the same place.
        private Position _lookedUpLocation;

        public NearestCentreFinder(Lazy<ILocationService2> phoneLocationService, Lazy<IStorageService> storageService, Lazy<IAzureFindProviderApi> azureFindProviderApi, Lazy<ILocationService> azureMapUtility, Lazy<IMessenger> messenger)
        {
            _phoneLocationService = phoneLocationService;
            _storageService = storageService;
            _azureFindProviderApi = azureFindProviderApi;
            _azureMapUtility = azureMapUtility;
            _messenger = messenger;

            // Held until GetLastSavedSecureValueAsync finishes, so a lookup started right after
            // construction waits for the stored values instead of racing them.
            _semaphoreSlim.Wait();

            // Not awaited, so the constructor returns before storage has been read.
            _ = Task.Run(() => GetLastSavedSecureValueAsync());
        }

        ~NearestCentreFinder()
        {
            // Passes false, so the finalizer never touches the messenger.
            Dispose(false);
        }

        public BravavelCentre LastFoundNearestCentre
        {
            get => _lastFoundNearestCentre;
            private set
            {
                // Only the reference is compared: setting the same instance sends nothing, but a
                // new, equal centre still sends a message.
                if (ReferenceEquals(_lastFoundNearestCentre, value))
                {
                    return;
                }

                _lastFoundNearestCentre = value;
                NotifyNearestBranchUpdated();
            }
        }

        public Position LastKnownLocation
        {
            get => _lastKnownLocation;
            private set => _lastKnownLocation = value;
        }

        public Task<BravavelCentre> FindNearestBranchAsync() => FindNearestBranchAsync(CancellationToken.None);

        public async Task<BravavelCentre> FindNearestBranchAsync(CancellationToken cancellationToken)
        {
            bool isLockTaken = false;
            try
            {
                // isLockTaken is set only after the wait succeeds, so a cancelled wait does not
                // release a slot it never took.
                await _semaphoreSlim.WaitAsync(cancellationToken);
                isLockTaken = true;

                LastKnownLocation = await _phoneLocationService.Value.GetCurrentLocationAsync();
                cancellationToken.ThrowIfCancellationRequested();
                // With no fix, the cached centre is returned, and the stored location is now null.
                if (LastKnownLocation == null)
                {
                    return LastFoundNearestCentre;
                }

                // Clearing the centre here also sends a null centre message if one was held.
                if (!_azureMapUtility.Value.IsLocatedInAustralia(LastKnownLocation))
                {
                    LastFoundNearestCentre = null;
                    return null;
                }

                // The provider API is queried when no centre is held or after a real move from
                // where the last lookup succeeded; otherwise the cached centre is returned.
                if (LastFoundNearestCentre != null && !HasLocationChanged(_lookedUpLocation, LastKnownLocation))
                {
                    return LastFoundNearestCentre;
                }

                // Longitude is passed before latitude.
                ProviderLocationResponse branches = await _azureFindProviderApi.Value.GetNearestBranchAsync(LastKnownLocation.Longitude, LastKnownLocation.Latitude, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();
                // A null response or result list leaves both the centre and _lookedUpLocation as
                // they were, so the next call queries again; this early return also skips the save
                // below.
                if (branches?.Results == null)
                {
                    return null;
                }

                // On an empty list FirstOrDefault gives null, and that null is still passed to the
                // BravavelCentre constructor.
                var firstNearestBranch = branches.Results.FirstOrDefault();
                LastFoundNearestCentre = new BravavelCentre(firstNearestBranch);
                _lookedUpLocation = LastKnownLocation;
            }
            catch (OperationCanceledException)
            {
                // Ignore
            }
            catch (Exception)
            {
            }
            finally
            {
                if (isLockTaken)
                {
                    _ = _semaphoreSlim.Release();
                }
            }

            // Queued after the lock is released, so saving does not hold up other lookups; a token
            // that is already cancelled keeps it from starting.
            _ = Task.Run(() => SaveLastValuesAsync(), cancellationToken);
            return LastFoundNearestCentre;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Removes both handlers registered at the end of the startup load.
            _messenger.Value.UnregisterAll(this);
        }

        private async Task GetLastSavedSecureValueAsync()
        {
            try
            {
                var storedLocation = await _storageService.Value.GetStringAsync(Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastLocation);
                var storedNearestCentre = await _storageService.Value.GetStringAsync(Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastNearestCentre);

                LastKnownLocation = string.IsNullOrEmpty(storedLocation) ? null : Position.FromJson(storedLocation);

                // The stored centre is kept only when the stored position passes the same
                // Australia check that lookups apply.
                if (_azureMapUtility.Value.IsLocatedInAustralia(_lastKnownLocation))
                {
                    LastFoundNearestCentre = string.IsNullOrEmpty(storedNearestCentre) ? null : JsonConvert.DeserializeObject<BravavelCentre>(storedNearestCentre);
                }
                else
                {
                    LastFoundNearestCentre = null;
                }
            }
            finally
            {
                // Registration and release sit in finally, so a storage or parse failure still
                // frees the semaphore and wires up the handlers; the exception then leaves this
                // method, and the lookup at its end is skipped.
                _messenger.Value.Register<PositionHolder>(this, (object notifier, PositionHolder msg) => OnFeatureToggleUpdated(notifier, msg));
                _messenger.Value.Register<PlainWrapper>(this, (object notifier, PlainWrapper msg) => OnAuthenticationStateUpdated(notifier, msg));

                _semaphoreSlim.Release();
            }

            // Runs after the release; before it, this call would wait on the slot this method
            // itself holds.
            await FindNearestBranchAsync();
        }

        private void NotifyNearestBranchUpdated() => _ = _messenger.Value.Send(new CentreHolder(LastFoundNearestCentre));

        private bool HasLocationChanged(Position oldLocation, Position newLocation)
        {
            // A missing position counts as a move, so the first lookup after startup always
            // queries the API.
            if (oldLocation == null || newLocation == null)
            {
                return true;
            }

            // If DistanceTo gives 0.4, the cached centre is kept; if it gives 1.5, the API is
            // queried again.
            return Math.Abs(oldLocation.DistanceTo(newLocation)) > 1d;
        }

        private async Task SaveLastValuesAsync()
        {
            // Null values are skipped, not written, so clearing the centre or location leaves what
            // is already stored.
            if (LastKnownLocation != null)
            {
                await _storageService.Value.SaveStringAsync(Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastLocation, LastKnownLocation.ToJson());
            }

            if (LastFoundNearestCentre != null)
            {
                var centreString = JsonConvert.SerializeObject(LastFoundNearestCentre);
                await _storageService.Value.SaveStringAsync(Bravavel.Mobile.MyBravavel.Core.Constants.Storage.PancreaticAwarenessWeekLastNearestCentre, centreString);
            }
        }

        private async void OnFeatureToggleUpdated(object notifier, PositionHolder msg)
        {
            // Each PositionHolder message starts a lookup that queues behind any lookup in
            // progress.
            await FindNearestBranchAsync();
        }

        private void OnAuthenticationStateUpdated(object notifier, PlainWrapper msg)
        {
            // Runs without the semaphore; _lookedUpLocation is kept, but the null centre alone
            // makes the next lookup query the API.
            LastFoundNearestCentre = null;
            LastKnownLocation = null;
        }
    }
}
