using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Bravavel.Mobile.Framework.Shared.MessageBus.Interfaces;
using Bravavel.Mobile.Framework.Shared.Storage.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.Services.NearestBravavelCentre;

namespace App.Claims
{
    /// <summary>
    /// Holds the last device position and nearest centre. It restores both from storage on
    /// construction and refreshes them on location and permission messages. Lookups are serialised
    /// through a single-slot semaphore.
    /// </summary>
    internal sealed class NearestCentreService : INearestCentreService, IDisposable
    {
        private readonly Lazy<ILocationService2> _deviceCapabiltiesService;
        private readonly Lazy<ISecureKeyStore> _preferenceManager;
        private readonly Lazy<IAzureFindProviderApi> _azureFindProviderApi;

        private readonly Lazy<LocationClassifier> _locationClassifier;
        private readonly Lazy<ISharedMessenger> _messageBus;
        private BravavelCentre _lastFoundNearestCentre;
        private Position _lastKnownLocation;
        // Where the last lookup succeeded, so a failed lookup is tried again for the same place.
        private Position _lookedUpLocation;
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Last Found The nearest Centre
        /// </summary>
        public BravavelCentre LastFoundNearestCentre
        {
            get => _lastFoundNearestCentre;
            private set
            {
                // Broadcasts only when the value differs by ==, so assigning the same centre again
                // sends no message.
                if (_lastFoundNearestCentre == value)
                {
                    return;
                }

                _lastFoundNearestCentre = value;
                OnNearestLocationChanged();
            }
        }

        /// <summary>
        /// Last Found The device location
        /// </summary>
        public Position LastKnownLocation
        {
            get => _lastKnownLocation;
            private set => _lastKnownLocation = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NearestCentreService" /> class.
        /// </summary>
        /// <param name="deviceCapabiltiesService">The device capabilties location.</param>
        /// <param name="preferenceManager">The shared preferences.</param>
        /// <param name="azureFindProviderApi">The azure find provider API.</param>
        /// <param name="locationClassifier">The location classifier.</param>
        /// <param name="messageBus">The message bus.</param>
        public NearestCentreService(
            Lazy<ILocationService2> deviceCapabiltiesService,
            Lazy<ISecureKeyStore> preferenceManager,
            Lazy<IAzureFindProviderApi> azureFindProviderApi,
            Lazy<LocationClassifier> locationClassifier,
            Lazy<ISharedMessenger> messageBus)
        {
            this._deviceCapabiltiesService = deviceCapabiltiesService;
            this._preferenceManager = preferenceManager;
            this._azureFindProviderApi = azureFindProviderApi;
            this._locationClassifier = locationClassifier;
            this._messageBus = messageBus;
            //Use local cached value if available until task is completed
            this._semaphore.Wait();
            _ = Task.Run(async () => { await this.InitializeLastFoundNearestCentre(); });
        }

        ~NearestCentreService()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Initialize Last Found The nearest Centre
        /// </summary>
        private async Task InitializeLastFoundNearestCentre()
        {
            try
            {
                var cachedLocationJsonString = await this._preferenceManager.Value.GetStringAsync(DataStoreKeys.CurrentLocation);
                var cachedNearestCentreJsonString = await this._preferenceManager.Value.GetStringAsync(DataStoreKeys.NearestCentre);

                LastKnownLocation = string.IsNullOrEmpty(cachedLocationJsonString) ? null : Position.FromJson(cachedLocationJsonString);

                // A cached centre is restored only when the cached location is in Australia.
                // Otherwise the centre is cleared, even if a cached centre exists.
                if (this._locationClassifier.Value.IsLocatedInAustralia(LastKnownLocation))
                {
                    LastFoundNearestCentre = string.IsNullOrEmpty(cachedNearestCentreJsonString) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<BravavelCentre>(cachedNearestCentreJsonString);
                }
                else
                {
                    LastFoundNearestCentre = null;
                }
            }
            finally
            {
                // Registration and release sit in finally so that a failed cache read still
                // subscribes to updates and does not leave the semaphore held, which would block
                // every later lookup.
                this.RegisterToUpdates();
                _semaphore.Release();
            }

            // Runs only after the release above, because it has to take the same semaphore.
            await this.FindNearestBranchAsync();
        }

        /// <summary>
        /// Register for location and permission updates
        /// </summary>
        private void RegisterToUpdates()
        {
            this._messageBus.Value.Register<LocationChangedMessage>(this, this.OnLocationChanged);
            this._messageBus.Value.Register<AuthorityChangedMessage>(this, this.OnLocationPermissionChanged);
        }

        /// <summary>
        /// Broadcasts the nearest centre after it has changed.
        /// </summary>
        private void OnNearestLocationChanged()
        {
            this._messageBus.Value.Send(new AccountLinkedMessage(_lastFoundNearestCentre));
        }

        /// <summary>
        /// Receive Location Permission changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="AuthorityChangedMessage"/> instance containing the event data.</param>
        private void OnLocationPermissionChanged(object sender, AuthorityChangedMessage e)
        {
            // Clearing both values means the next lookup treats any position as a significant
            // move. Setting the centre to null broadcasts the change when a centre was set.
            this.LastFoundNearestCentre = null;
            this.LastKnownLocation = null;
        }

        /// <summary>
        /// Raised when [location changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="LocationChangedMessage"/> instance containing the event data.</param>
        private async void OnLocationChanged(
            object sender,
            LocationChangedMessage e)
        {
            await this.FindNearestBranchAsync();
        }

        /// <summary>
        /// Finds the nearest branch asynchronous.
        /// </summary>
        /// <returns>The result of operation</returns>
        public Task<BravavelCentre> FindNearestBranchAsync() => this.FindNearestBranchAsync(CancellationToken.None);

        /// <summary>
        /// Finds the nearest branch asynchronous.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The result of operation</returns>
        public async Task<BravavelCentre> FindNearestBranchAsync(CancellationToken cancellationToken)
        {
            bool acquired = false;
            try
            {
                await _semaphore.WaitAsync(cancellationToken);
                acquired = true;

                cancellationToken.ThrowIfCancellationRequested();

                // Captured before LastKnownLocation is overwritten, so it can be put back when the
                // move from where the last lookup succeeded is below the threshold.
                Position lastKnownPosition = LastKnownLocation;

                Position position = await this._deviceCapabiltiesService.Value.GetCurrentLocationAsync();

                // Stored even when null; with no fix the cached centre is returned and the stored
                // location is now null. The movement check measures from _lookedUpLocation, which
                // a null reading leaves unchanged.
                LastKnownLocation = position;

                cancellationToken.ThrowIfCancellationRequested();

                // If we dont have any user location or using a location service permission
                if (position == null)
                {
                    // Returns from inside the try, so the cache save at the end is skipped. The
                    // same holds for the other early returns below.
                    return LastFoundNearestCentre;
                }

                // Mock Location - position in outside Australia
                if (this._locationClassifier.Value.IsLocatedInAustralia(position) == false)
                {
                    LastFoundNearestCentre = null;
                    return null;
                }

                // skip if user has not moved significantly from where the last lookup succeeded
                if (LastFoundNearestCentre != null && this.HasMovedSignificantly(_lookedUpLocation, position) == false)
                {
                    // Below the movement threshold the previous centre and location are kept and
                    // no lookup request is made.
                    LastKnownLocation = lastKnownPosition;
                    return LastFoundNearestCentre;
                }

                // Longitude is passed before latitude.
                var findNearestBranchApiResponse = await this._azureFindProviderApi.Value.GetNearestBranchAsync(position.Longitude, position.Latitude, cancellationToken);
                cancellationToken.ThrowIfCancellationRequested();

                // A missing response leaves LastFoundNearestCentre unchanged but returns null to
                // the caller.
                if (findNearestBranchApiResponse?.Results == null)
                {
                    return null;
                }

                var nearestBranch = findNearestBranchApiResponse.Results.FirstOrDefault();
                LastFoundNearestCentre = new BravavelCentre(nearestBranch);
                _lookedUpLocation = position;
            }
            catch (OperationCanceledException)
            {
                // User has changed his location permission
                // Stop executing
            }
            catch (Exception)
            {
                // ignore all exceptions
            }
            finally
            {
                if (acquired)
                {
                    _semaphore.Release();
                }
            }

            // Runs after the semaphore is released, so it saves whatever the properties hold when
            // the task runs. It is reached only after a completed lookup or a caught exception.
            _ = Task.Run(this.InitialiseNearestBravavelCentreInCache, cancellationToken);

            return LastFoundNearestCentre;
        }

        /// <summary>
        /// Saves the nearest bravavel centre in cache.
        /// </summary>
        private async Task InitialiseNearestBravavelCentreInCache()
        {
            if (this.LastKnownLocation != null)
            {
                await this._preferenceManager.Value.SaveStringAsync(DataStoreKeys.CurrentLocation, this.LastKnownLocation.ToJson());
            }

            // A null centre is never written, so the previously cached centre stays in storage.
            if (this.LastFoundNearestCentre == null)
            {
                return;
            }

            string serializedBody = Newtonsoft.Json.JsonConvert.SerializeObject(this.LastFoundNearestCentre);
            await this._preferenceManager.Value.SaveStringAsync(DataStoreKeys.NearestCentre, serializedBody);
        }

        /// <summary>
        /// Determines whether the specified position has moved significantly.
        /// </summary>
        /// <param name="previousPosition">The previous position.</param>
        /// <param name="currentPosition">The current position.</param>
        /// <returns>
        ///   <c>true</c> if [has moved significantly] [the specified previous position]; otherwise, <c>false</c>.
        /// </returns>
        private bool HasMovedSignificantly(Position previousPosition, Position currentPosition)
        {
            // Last known position is missing or current position is missing (user has denied permission for location)
            if (previousPosition == null || currentPosition == null)
            {
                // A missing position on either side forces a fresh lookup.
                return true;
            }

            // Calculate distance
            double distance = previousPosition.DistanceTo(currentPosition);

            // The threshold is 1 in the units DistanceTo returns (km). For example, a
            // distance of 0.8 keeps the old centre and 1.2 triggers a new lookup.
            return Math.Abs(distance) > 1;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            // On the finalizer path the message bus is not touched, so unsubscribing happens only
            // through an explicit Dispose call.
            if (!disposing)
            {
                return;
            }

            this._messageBus.Value.Unregister<LocationChangedMessage>(this);
            this._messageBus.Value.Unregister<AuthorityChangedMessage>(this);
        }
    }
}
