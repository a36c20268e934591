/*
 * Looks up healthcare providers, doctors, suburb records and suburb boundary shapes through two
 * remote find-provider APIs, and turns the responses into app models. Provider filters are built
 * from a list of type codes that is held in a cache for thirty days, and they are shaped by a
 * feature flag that is read at the same time. A provider search picks one of two endpoints by
 * category and type. It maps each result to a Practice through a chain of private helpers (record
 * kind, address and distance, partnership type, priority order), and it retries once with a wider,
 * capped query when nothing comes back. The provider, doctor and boundary searches absorb
 * cancellation, log other failures and return null. The filter and suburb searches have no such
 * catch of their own. Every public method has an overload that passes CancellationToken.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GeoJSON.Net.Geometry;
using GeoJSON.Net.Contrib.Wkb;
using Bravavel.Mobile.MyBravavel.Core.Model;
using Bravavel.Mobile.MyBravavel.Core.Networking.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Networking.Models.FindProvider;
using Bravavel.Mobile.MyBravavel.Core.Repositories.Common;
using Bravavel.Mobile.MyBravavel.Core.Repositories.FindProvider.Interfaces;
using Bravavel.Mobile.MyBravavel.Core.Services;
using Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities;
using Bravavel.Mobile.MyBravavel.Core.ViewModels.FindProvider;
using ApiException = Refit.ApiException;
using Position = Bravavel.Mobile.MyBravavel.Core.Services.DeviceCapabilities.Position;

namespace App.Claims
{
    /// <summary>
    /// The only instance state is the readonly set of lazily resolved services, so calls do not
    /// depend on each other's order.
    /// </summary>
    internal sealed class ProviderSearchService : IProviderSearch
    {
        /// <summary>
        /// Key under which the provider type list is stored in the cache. Changing it makes lists
        /// cached under the old key unreachable from this code.
        /// </summary>
        private const string ProviderTypesKey = "mybupa.provider.types";
        /// <summary>
        /// Provider type codes that MapToProviderFilter drops when the flag read by
        /// DoesEnableFacilities is on. Each type's Code is compared against these ignoring case and
        /// culture.
        /// </summary>
        private static readonly IEnumerable<string> NotApplicableStates = new List<string>
        {
            "NT",
            "ACT"
        };
        /// <summary>
        /// Passed to the cache as the lifetime for the provider type list that
        /// InternalGetProviderTypesAsync produces.
        /// </summary>
        private static readonly TimeSpan CacheDuration = TimeSpan.FromDays(30);

        /// <summary>
        /// Each dependency is wrapped in Lazy, so a service is resolved only on the first read of
        /// Value. A call path that never touches, for example, the analytics service never creates
        /// it.
        /// </summary>
        private readonly Lazy<ICacheService2> embeddedContentCacheRepository;
        private readonly Lazy<IExceptionLogger> logService;
        private readonly Lazy<IFindProviderApi> findProviderApi;
        private readonly Lazy<IAzureFindProviderApi> azureFindProviderApi;
        private readonly Lazy<IAnalyticsService> analyticsService;
        private readonly Lazy<IConfigurationService> productConfigService;

        /// <summary>
        /// Stores the Lazy wrappers without reading them, so constructing this service resolves
        /// none of its dependencies.
        /// </summary>
        public ProviderSearchService(
            Lazy<ICacheService2> embeddedContentCacheRepository,
            Lazy<IAzureFindProviderApi> azureFindProviderApi,
            Lazy<IExceptionLogger> logService,
            Lazy<IFindProviderApi> findProviderApi,
            Lazy<IAnalyticsService> analyticsService,
            Lazy<IConfigurationService> productConfigService)
        {
            this.embeddedContentCacheRepository = embeddedContentCacheRepository;
            this.logService = logService;
            this.findProviderApi = findProviderApi;
            this.azureFindProviderApi = azureFindProviderApi;
            this.analyticsService = analyticsService;
            this.productConfigService = productConfigService;
        }

        /// <summary>
        /// Forwards with CancellationToken.None, so this request cannot be cancelled.
        /// </summary>
        public Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool includeAll) => this.GetProviderFiltersAsync(includeAll, CancellationToken.None);

        /// <summary>
        /// Builds the category filters. The cached type list and the feature flag both feed
        /// MapToProviderFilter.
        /// </summary>
        public async Task<IList<ProviderFilter2>> GetProviderFiltersAsync(bool includeAll, CancellationToken cancellationToken)
        {
            // With includeAll set, it returns at once a single Doctor filter with no Types, and it
            // touches neither the cache, the API nor the feature flag.
            if (includeAll)
            {
                return new List<ProviderFilter2>
                {
                    new ProviderFilter2
                    {
                        Category = ProviderCategory.Doctor,
                    }
                };
            }

            // The cache lookup and the feature-flag read are started together so they run
            // concurrently. InternalGetProviderTypesAsync is handed to the cache as the factory to
            // call when the key is missing.
            var providerTypesTask = this.embeddedContentCacheRepository.Value.GetAsync<IList<ProviderCategory2>>(ProviderTypesKey, this.InternalGetProviderTypesAsync, CacheDuration, cancellationToken);
            var featureEnabledTask = this.DoesEnableFacilities();
            // WhenAll waits for both tasks, so the two awaits below only read finished results. A
            // failure in either task propagates out of this method, because it has no catch.
            await Task.WhenAll(providerTypesTask, featureEnabledTask);

            var response = await providerTypesTask;
            var isFeatureEnabled = await featureEnabledTask;

            // MapToProviderFilter treats a null list as empty, so a failed type fetch still
            // returns filters (HealthShare alone when the flag is on).
            return this.MapToProviderFilter(response, isFeatureEnabled);
        }

        /// <summary>
        /// Forwards with CancellationToken.None.
        /// </summary>
        public Task<IList<Practice>> GetProvidersAsync(ProviderCategory category, ProviderType? type, Position position, double? radiusInMetres, int? limit) => this.GetProvidersAsync(category, type, position, radiusInMetres, limit, CancellationToken.None);

        /// <summary>
        /// Searches for providers of a category and an optional sub-type around a position. A
        /// missing radius defaults to 10000 metres and a missing limit to 1000 results.
        /// </summary>
        public async Task<IList<Practice>> GetProvidersAsync(ProviderCategory category, ProviderType? type, Position position, double? radiusInMetres, int? limit, CancellationToken cancellationToken)
        {
            // The enums are turned into the code strings that the search API expects. A null or
            // unmapped type becomes an empty SubType.
            var providerTypeCategory = this.MapToLocalProviderName(category);
            var subTypeCategory = this.MapToRemoteProviderName(type);
            var search = new ProviderSearchRequest
            {
                Type = providerTypeCategory,
                SubType = subTypeCategory,
                SearchPoint = (GeoPoint)position,
                Radius = radiusInMetres ?? 10000,
                MaxResults = limit ?? 1000,
            };

            try
            {
                // SearchPracticesAsync routes to mappers that catch their own failures and yield
                // null. A failed or cancelled search therefore arrives here as null, not as an
                // exception.
                var result = await this.SearchPracticesAsync(category, type, search, position, cancellationToken);
                // If the token fired while the inner search absorbed the cancellation, this turns
                // it back into an OperationCanceledException. The catch below absorbs it, so a
                // cancelled search returns null instead of starting the retry.
                cancellationToken.ThrowIfCancellationRequested();

                // A limit of 30 marks the retry pass and stops the recursion. Example: a caller
                // asks with radius 2000 and limit 50 and gets an empty list. The method calls
                // itself with radius 10000 and limit 30. If that pass is empty or null too, limit
                // == 30 holds and that result is returned as it is. A caller that passes limit 30
                // itself gets no retry.
                if ((result != null && result.Any()) || limit == 30)
                {
                    return result;
                }

                // The retry keeps the category, type, position and token, but replaces the
                // caller's radius and limit with fixed values.
                return await this.GetProvidersAsync(category, type, position, 10000, 30, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // Task cancellation is not an error so absorb here
            }
            catch (Exception ex)
            {
                // Logs the exception and records an analytics event, then falls through to the
                // null return.
                await this.LogHandledExceptionAsync(ex);
            }

            // Null can mean cancelled, failed, or a retry that itself produced null. Callers must
            // handle null as well as an empty list.
            return null;
        }

        /// <summary>
        /// Forwards with CancellationToken.None.
        /// </summary>
        public Task<IList<Practice>> GetDoctorsAsync(Position position, double? radiusInMetres) => this.GetDoctorsAsync(position, radiusInMetres, CancellationToken.None);

        /// <summary>
        /// Fetches doctors near a position from the second find-provider API. When the radius
        /// search has no results, it falls back to a nearest-doctors query.
        /// </summary>
        public async Task<IList<Practice>> GetDoctorsAsync(Position position, double? radiusInMetres, CancellationToken cancellationToken)
        {
            try
            {
                // Longitude is passed before latitude. The radius defaults to 10000 metres when
                // not given.
                var response = await this.azureFindProviderApi.Value.GetDoctorsByLocationAsync(
                    position.Longitude,
                    position.Latitude,
                    radiusInMetres ?? 10000,
                    cancellationToken);

                // A missing response, a missing result list and an empty result list all take the
                // same fallback path.
                if (response == null ||
                    response.Results == null ||
                    !response.Results.Any())
                {
                    // Checked before the second request, so a cancelled search does not issue the
                    // fallback call. The catch below then turns the cancellation into a null
                    // return.
                    cancellationToken.ThrowIfCancellationRequested();
                    // The fallback passes a fixed 1000 as its third argument, whatever
                    // radiusInMetres was. Its response fully replaces the first one.
                    var nearestRadiusResponse = await this.azureFindProviderApi.Value.GetNearestDoctorsAsync(position.Longitude, position.Latitude, 1000, cancellationToken);
                    response = nearestRadiusResponse;
                }

                var result = new List<Practice>();
                foreach (var doctor in response.Results)
                {
                    // Practice.FromSearchResult also receives the search position along with each
                    // doctor record.
                    var practice = Practice.FromSearchResult(doctor, position);

                    // Every doctor Practice leaves here with a non-empty id. Missing ids get a new
                    // GUID in the default hyphenated format, unlike the N format used by the
                    // provider mappers. These ids differ between calls for the same doctor.
                    if (string.IsNullOrEmpty(practice.PracticeId))
                    {
                        practice.PracticeId = Guid.NewGuid().ToString();
                    }

                    result.Add(practice);
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                // Task cancellation is not error so absorb here
            }
            catch (Exception exception)
            {
                await this.LogHandledExceptionAsync(exception);
            }

            return null;
        }

        /// <summary>
        /// Forwards with CancellationToken.None.
        /// </summary>
        public Task<List<List<Position>>> SearchForBoundariesAsync(string traditionalOwner) => this.SearchForBoundariesAsync(traditionalOwner, CancellationToken.None);

        /// <summary>
        /// Fetches the boundary shape for the given value and returns its outer rings as position
        /// lists, with one list per polygon.
        /// </summary>
        public async Task<List<List<Position>>> SearchForBoundariesAsync(string traditionalOwner, CancellationToken cancellationToken)
        {
            try
            {
                var response = await this.azureFindProviderApi.Value.GetSuburbBoundariesAsync(
                    traditionalOwner, cancellationToken);

                // Cancellation during the request becomes an exception here, so the shape is not
                // decoded; the catch below returns null.
                cancellationToken.ThrowIfCancellationRequested();

                // Only the first result's Shape is used, and further results are ignored. A null
                // response, null or empty results, or an empty shape all give null.
                var shape = response?.Results?.FirstOrDefault()?.Shape;

                if (string.IsNullOrEmpty(shape))
                {
                    return null;
                }

                // Shape is Base64 text that holds WKB bytes. A bad Base64 string or bad WKB data
                // throws, and the general catch logs it and returns null.
                IGeometryObject wkbPolygon = WkbConverter.ToGeoJSONGeometry(Convert.FromBase64String(shape));

                if (wkbPolygon is Polygon polygon)
                {
                    // GeoJSON positions store longitude first, while Position is built latitude
                    // first here. Only the first ring is kept, which by GeoJSON is the outer
                    // boundary, so any holes are dropped. The result is a list with that single
                    // ring.
                    var outerRing = polygon.Coordinates?.FirstOrDefault()?.Coordinates?.Select(c => new Position(c.Latitude, c.Longitude)).ToList();
                    return new List<List<Position>>
                    {
                        outerRing
                    };
                }

                // A MultiPolygon yields the outer ring of each member polygon, in order. Any other
                // geometry type falls through to the null return.
                if (wkbPolygon is MultiPolygon multiPolygon)
                {
                    var boundaries = new List<List<Position>>();
                    foreach (var polygons in multiPolygon.Coordinates)
                    {
                        var outerRing = polygons.Coordinates?.FirstOrDefault()?.Coordinates?.Select(c => new Position(c.Latitude, c.Longitude)).ToList();
                        boundaries.Add(outerRing);
                    }

                    return boundaries;
                }
            }
            catch (OperationCanceledException)
            {
                // Task cancellation is not an error so absorb here
            }
            catch (Exception ex)
            {
                // Logs to the exception logger only. Unlike the shared handler used elsewhere, no
                // analytics event is raised for boundary failures.
                await this.logService.Value.LogHandledExceptionAsync(ex);
            }

            return null;
        }

        /// <summary>
        /// Forwards with CancellationToken.None.
        /// </summary>
        public Task<IList<SuburbInfo>> SearchForSuburbAsync(string postCode, string suburbName) => this.SearchForSuburbAsync(postCode, suburbName, CancellationToken.None);

        /// <summary>
        /// Looks up suburbs by post code and by name at the same time and merges the records. Both
        /// lookups run even when one of the inputs is empty.
        /// </summary>
        public async Task<IList<SuburbInfo>> SearchForSuburbAsync(string postCode, string suburbName, CancellationToken cancellationToken)
        {
            var results = await Task.WhenAll(
                this.SearchForPostCodeAsync(postCode, cancellationToken),
                this.SearchForSuburbAsync(suburbName, cancellationToken));

            IEnumerable<AddressRecord> matchingResult;

            // With both inputs present, the merged set keeps only records that match both values
            // by case-insensitive prefix. Example: postCode 20 with suburbName ea keeps a record
            // with Postcode 2041 and LocalityName Eastvale, and drops one with Postcode 3041.
            // DistinctBy keeps the first record per Id, so post-code results win over duplicates
            // from the name lookup.
            if (!string.IsNullOrEmpty(postCode) && !string.IsNullOrEmpty(suburbName))
            {
                matchingResult = results
                    .SelectMany(x => x)
                    .DistinctBy(x => x.Id)
                    .Where(x => x.Postcode.StartsWith(postCode, StringComparison.OrdinalIgnoreCase) &&
                                x.LocalityName.StartsWith(suburbName, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                // With either input empty, all records from both lookups are returned,
                // deduplicated by Id, with post-code records first.
                matchingResult = results
                    .SelectMany(x => x)
                    .DistinctBy(x => x.Id);
            }

            // Each surviving record becomes a SuburbInfo through SuburbInfo.FromLocality, in
            // merged order.
            return matchingResult?.Select(SuburbInfo.FromLocality).ToList();
        }

        /// <summary>
        /// Neither this method nor its caller catches anything, so an API failure or cancellation
        /// propagates out of SearchForSuburbAsync.
        /// </summary>
        private async Task<IList<AddressRecord>> SearchForPostCodeAsync(string postCode, CancellationToken cancellationToken)
        {
            var response = await this.azureFindProviderApi.Value.GetByPostCodeAsync(postCode, cancellationToken);
            return response.Results;
        }

        /// <summary>
        /// Name-based counterpart of SearchForPostCodeAsync, with the same error behaviour.
        /// </summary>
        private async Task<IList<AddressRecord>> SearchForSuburbAsync(string suburbName, CancellationToken cancellationToken)
        {
            var response = await this.azureFindProviderApi.Value.GetBySuburbNameAsync(suburbName, cancellationToken);
            return response.Results;
        }

        /// <summary>
        /// Hospitals and optical extras go to GetSearchResultsAsync, and every other category and
        /// type combination goes to GetSearchResultsAtLocationAsync. Both routes share MapFrom for
        /// mapping.
        /// </summary>
        private async Task<IList<Practice>> SearchPracticesAsync(ProviderCategory category, ProviderType? type, ProviderSearchRequest searchModel, Position position, CancellationToken cancellationToken)
        {
            var result = category == ProviderCategory.Hospital || (category == ProviderCategory.ExtraProvider && type == ProviderType.Optical)
                             ? await this.InternalGetProvidersAsync(category, type, searchModel, position, cancellationToken)
                             : await this.InternalGetProvidersWithLeftJoinAsync(category, type, searchModel, position, cancellationToken);

            // A null result from either mapper passes through as null. Otherwise the list is
            // copied into a new List.
            return result?.ToList();
        }

        private async Task<IList<Practice>> InternalGetProvidersAsync(ProviderCategory category, ProviderType? type, ProviderSearchRequest searchModel, Position position, CancellationToken cancellationToken)
        {
            try
            {
                // An empty list (no matches) and null (failure or cancellation) both lead
                // GetProvidersAsync to its one retry.
                var response = await this.findProviderApi.Value.GetSearchResultsAsync(searchModel, cancellationToken);

                // Returns empty list if response is null
                return this.MapFrom(category, type, response, position);
            }
            catch (OperationCanceledException)
            {
                // Task cancellation is not an error so absorb here
            }
            catch (Exception ex)
            {
                // Failures are logged here and turned into null, so the outer catch in
                // GetProvidersAsync normally sees none from the search itself.
                await this.LogHandledExceptionAsync(ex);
            }

            return null;
        }

        /// <summary>
        /// Same catch pattern and mapping as InternalGetProvidersAsync; only the endpoint called
        /// differs.
        /// </summary>
        private async Task<IList<Practice>> InternalGetProvidersWithLeftJoinAsync(ProviderCategory category, ProviderType? type, ProviderSearchRequest searchModel, Position position, CancellationToken cancellationToken)
        {
            try
            {
                var response = await this.findProviderApi.Value.GetSearchResultsAtLocationAsync(searchModel, cancellationToken);

                // Returns empty list if response is null
                return this.MapFrom(category, type, response, position);
            }
            catch (OperationCanceledException)
            {
                // Task cancellation is not an error so absorb here
            }
            catch (Exception ex)
            {
                await this.LogHandledExceptionAsync(ex);
            }

            return null;
        }

        /// <summary>
        /// Maps each result to one Practice, or to two for extras. The steps for each result run in
        /// a fixed order: build the record, fill location data, set the partnership type, then
        /// apply the category overrides. The hospital override of Type must therefore stay after
        /// MapToPracticeType.
        /// </summary>
        private IList<Practice> MapFrom(ProviderCategory category, ProviderType? type, FacilityResponse response, Position position)
        {
            var result = new List<Practice>();

            if (response == null || response.Results == null || !response.Results.Any())
            {
                return result;
            }

            foreach (var provider in response.Results)
            {
                ProviderAgreement? providerAgreement;
                Practice facility;
                // A result with no person name becomes a place record. A result with a name
                // becomes a practitioner record.
                if (string.IsNullOrEmpty(provider.PersonName))
                {
                    facility = this.MapToPracticeFacility(provider, out providerAgreement);
                }
                else
                {
                    facility = this.MapToPractitioner(category, provider, out providerAgreement);
                }

                // Fills Address, PhoneNumber, Distance, Location and the owned-optical flag on the
                // record just built.
                this.MapProviderLocationData(provider, facility, position);
                this.MapToPracticeType(facility, providerAgreement);

                // Hospitals end with PartnershipType.None and IsPractice false, whatever the
                // agreement code was.
                if (category == ProviderCategory.Hospital)
                {
                    facility.Type = PartnershipType.None;
                    facility.IsPractice = false;
                }

                // Optical results are never marked as practices, even place records that
                // MapToPracticeFacility created with IsPractice true.
                if (type == ProviderType.Optical)
                {
                    facility.IsPractice = false;
                }

                // For other extras, each record also yields a practice entry named after its
                // OrganizationName. It is added ahead of the record unless a practice with that
                // name is already listed. Example: results for person A and person B, both at
                // Clinic C, give Clinic C, person A, person B.
                if (category == ProviderCategory.ExtraProvider && type != ProviderType.Optical)
                {
                    var practitionerFacility = this.TransformToPracticeFacility(facility);

                    if (!result.Any(x => x.IsPractice && x.Name == practitionerFacility.Name))
                    {
                        result.Add(practitionerFacility);
                    }
                }

                // Deduplication is by Name across every entry so far, including derived practices.
                // A later record whose Name matches any earlier entry is dropped, so the first one
                // wins.
                if (!result.Any(x => x.Name == facility.Name))
                {
                    result.Add(facility);
                }
            }

            return result;
        }

        /// <summary>
        /// With no agreement, Type is left unchanged. Otherwise each listed agreement maps to its
        /// PartnershipType, and any code without a case becomes None.
        /// </summary>
        private void MapToPracticeType(Practice facility, ProviderAgreement? providerAgreement)
        {
            if (!providerAgreement.HasValue)
            {
                return;
            }

            PartnershipType type;
            switch (providerAgreement.Value)
            {
                case ProviderAgreement.MembersFirst:
                    type = PartnershipType.MembersFirst;
                    break;
                case ProviderAgreement.Partners:
                    type = PartnershipType.Partner;
                    break;
                case ProviderAgreement.MembersFirstPlatinum:
                    type = PartnershipType.MembersFirstPlatinum;
                    break;
                case ProviderAgreement.MembersFirstUltimate:
                    type = PartnershipType.MembersFirstUltimate;
                    break;
                case ProviderAgreement.BravavelOwnedOpticalProvider:
                // The owned-optical agreement gives no partnership type. It is surfaced separately
                // through IsBravavelOwnedOpticalProvider.
                default:
                    type = PartnershipType.None;
                    break;
            }

            facility.Type = type;
        }

        private Practice MapToPractitioner(ProviderCategory category, FacilityLocation provider, out ProviderAgreement? agreement)
        {
            // Only the first agreement code drives the priority and the partnership type, while
            // the owned-optical flag later checks every code. A null AgreementCodes gives a null
            // agreement.
            agreement = provider.AgreementCodes?.FirstOrDefault();

            // A missing provider number is replaced by a new GUID in N format (32 hex digits, no
            // hyphens).
            var practitioner = new Practice
            {
                PracticeId = provider.ProviderNumber ?? Guid.NewGuid().ToString("N"),
                PriorityOrder = this.GetPriorityOrder(agreement, provider.IsBravavelOwned ?? false),
                Web = this.StructureWebsite(provider.FacilityWebsite),
            };

            // Hospitals are named after the facility even when a person is given. Other categories
            // show the person and keep the facility as OrganizationName, which
            // TransformToPracticeFacility later uses as the practice name.
            if (category == ProviderCategory.Hospital)
            {
                practitioner.Name = provider.FacilityName;
            }
            else
            {
                practitioner.Name = provider.PersonName;
                practitioner.OrganizationName = provider.FacilityName;
            }

            return practitioner;
        }

        /// <summary>
        /// Place records start as practices with PriorityOrder 0, which is the same value
        /// GetPriorityOrder gives MembersFirstPlatinum.
        /// </summary>
        private Practice MapToPracticeFacility(FacilityLocation provider, out ProviderAgreement? agreement)
        {
            agreement = provider.AgreementCodes?.FirstOrDefault();

            var locationFacility = new Practice
            {
                PracticeId = provider.ProviderNumber ?? Guid.NewGuid().ToString("N"),
                PriorityOrder = 0,
                Web = this.StructureWebsite(provider.FacilityWebsite),
                Name = provider.FacilityName,
                IsPractice = true,
            };

            return locationFacility;
        }

        /// <summary>
        /// Normalises a website to an absolute URI string, or to an empty string. UriBuilder adds
        /// the http scheme when none is given, so a bare host name becomes an absolute http URI
        /// with a trailing slash. Empty input gives an empty result.
        /// </summary>
        private string StructureWebsite(string provided)
        {
            if (string.IsNullOrEmpty(provided))
            {
                return string.Empty;
            }

            try
            {
                var uriBuilder = new UriBuilder(provided);

                if (uriBuilder.Uri.IsAbsoluteUri)
                {
                    return uriBuilder.Uri.AbsoluteUri;
                }
            }
            catch (UriFormatException ex)
            {
                // Logged synchronously and without an analytics event, because this runs inside
                // the synchronous mapping loop. The method then returns an empty string.
                this.logService.Value.LogHandledException(ex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the practice entry for a practitioner. It gets a new N-format id, takes its Name
        /// from the practitioner's OrganizationName, sets IsPractice true, and copies the address,
        /// contact, distance, location, Type and PriorityOrder. The owned-optical flag is not
        /// carried over.
        /// </summary>
        private Practice TransformToPracticeFacility(Practice practitioner)
        {
            return new Practice
            {
                PracticeId = Guid.NewGuid().ToString("N"),
                Name = practitioner.OrganizationName,
                IsPractice = true,
                Address = practitioner.Address,
                AdditionalInfo = practitioner.AdditionalInfo,
                Web = practitioner.Web,
                Distance = practitioner.Distance,
                Location = practitioner.Location,
                Type = practitioner.Type,
                PhoneNumber = practitioner.PhoneNumber,
                PriorityOrder = practitioner.PriorityOrder,
            };
        }

        /// <summary>
        /// Builds a comma-separated address from the parts. Example: StreetAddress1 "1 Main St", an
        /// empty StreetAddress2, Suburb "Eastvale", State "X" and Postcode "1234" give "1 Main St,
        /// Eastvale, X, 1234".
        /// </summary>
        private void MapProviderLocationData(FacilityLocation provider, Practice model, Position position)
        {
            var providerLocation = (Position)provider.Location;
            var providerAddress = string.Empty;

            if (!string.IsNullOrEmpty(provider.StreetAddress1))
            {
                providerAddress += provider.StreetAddress1;
            }

            if (!string.IsNullOrEmpty(provider.StreetAddress2))
            {
                providerAddress += ", " + provider.StreetAddress2;
            }

            providerAddress += ", " + provider.Suburb;
            StringExtensions.ToPascalCase(providerAddress, false);
            providerAddress += ", " + provider.State;
            providerAddress += ", " + provider.Postcode;

            model.Address = providerAddress;

            if (!string.IsNullOrEmpty(provider.FacilityPhone))
            {
                // Phone numbers are stored with a leading plus: 123 becomes +123, while +123 is
                // kept as it is.
                var phone = provider.FacilityPhone.StartsWith("+") ? provider.FacilityPhone : "+" + provider.FacilityPhone;
                model.PhoneNumber = phone;
            }

            // Distance is set only when both positions exist; otherwise the record keeps whatever
            // Distance it had.
            if (position != null && providerLocation != null)
            {
                model.Distance = providerLocation.DistanceTo(position);
            }

            model.Location = providerLocation;
            // True when any agreement code is the owned-optical one. A null AgreementCodes gives
            // false.
            model.IsBravavelOwnedOpticalProvider = provider.AgreementCodes?.Contains(ProviderAgreement.BravavelOwnedOpticalProvider) ?? false;
        }

        /// <summary>
        /// Ranks agreements: MembersFirstPlatinum 0, Partners 1, MembersFirst 2 if owned and 3 if
        /// not. Anything else, including null and MembersFirstUltimate, gives 4 if owned and 5 if
        /// not. Example: MembersFirst from an unowned provider gives 3.
        /// </summary>
        private int GetPriorityOrder(ProviderAgreement? providerAgreement, bool isBravavelOwned)
        {
            switch (providerAgreement)
            {
                case ProviderAgreement.MembersFirstPlatinum:
                    return 0;
                case ProviderAgreement.Partners:
                    return 1;
                case ProviderAgreement.MembersFirst:
                    if (isBravavelOwned)
                    {
                        return 2;
                    }

                    return 3;
                default:
                    if (isBravavelOwned)
                    {
                        return 4;
                    }

                    return 5;
            }
        }

        /// <summary>
        /// Shared failure handler. It awaits the exception log first and only then raises an
        /// analytics event that carries the exception message.
        /// </summary>
        private async Task LogHandledExceptionAsync(Exception ex)
        {
            await this.logService.Value.LogHandledExceptionAsync(ex);

            this.analyticsService.Value.LogEvent(StringTable.Text163, new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>(StringTable.Text175, ex.Message),
                }, false, false, null);
        }

        /// <summary>
        /// Cache factory for the provider type list. A null or empty response and an ApiException
        /// both give null. Other exceptions, including cancellation, are not caught and propagate
        /// through the cache lookup to GetProviderFiltersAsync.
        /// </summary>
        private async Task<IList<ProviderCategory2>> InternalGetProviderTypesAsync(CancellationToken cancellationToken)
        {
            try
            {
                var providerTypes = await this.findProviderApi.Value.GetTypeCodesAsync(cancellationToken);

                if (providerTypes != null && providerTypes.Any())
                {
                    return providerTypes;
                }
            }
            catch (ApiException exception)
            {
                await this.LogHandledExceptionAsync(exception);
            }

            return null;
        }

        /// <summary>
        /// Turns raw provider types into category filters, one for each recognised category that
        /// has sub-types, plus a trailing HealthShare entry when the flag is on.
        /// </summary>
        private IList<ProviderFilter2> MapToProviderFilter(IEnumerable<ProviderCategory2> allProviderTypes, bool isFeatureEnabled)
        {
            var providerCategories = new List<ProviderFilter2>();

            // A null cached value is treated as empty. InternalGetProviderTypesAsync returns null
            // when the API gives nothing or raises an ApiException.
            foreach (var providerType in allProviderTypes ?? Enumerable.Empty<ProviderCategory2>())
            {
                // The type's Code is tested against NotApplicableStates ignoring case, so
                // lower-case codes match too.
                var isNotApplicable = NotApplicableStates.Any(x => x.Equals(providerType.Code, StringComparison.InvariantCultureIgnoreCase));
                var category = this.LookUpProviderCategory(providerType.Code);

                // With the flag on, listed codes are skipped. With the flag off, they are handled
                // like any other code.
                if (isFeatureEnabled && isNotApplicable)
                {
                    continue;
                }

                // Codes that LookUpProviderCategory does not recognise are dropped here.
                if (category.HasValue)
                {
                    var providerFilter = new ProviderFilter2
                    {
                        Category = category.Value,
                    };

                    // A category is added only when it has at least one sub-type. Sub-types that
                    // LookUpProviderType does not recognise are filtered out, so a category can
                    // still be added with an empty Types array. Example: a dentist sub-type code
                    // plus one unknown code give Types containing only Dentist.
                    if (providerType.SubTypes.Any())
                    {
                        var types = new List<ProviderType>();

                        var providerNames = providerType.SubTypes.Select(this.MapToProviderType)
                            .Where(x => x.HasValue)
                            .Select(x => x.Value);

                        types.AddRange(providerNames);

                        providerFilter.Types = types.ToArray();

                        providerCategories.Add(providerFilter);
                    }
                }
            }

            // HealthShare is appended last, with no Types, and only when the flag is on.
            if (isFeatureEnabled)
            {
                providerCategories.Add(new ProviderFilter2 { Category = ProviderCategory.HealthShare });
            }

            return providerCategories;
        }

        // Feature flag checker
        private async Task<bool> DoesEnableFacilities()
        {
            // Reads CardFlags.Joint, passing false as the second argument.
            return await this.productConfigService.Value.IsFeatureOnAsync(CardFlags.Joint, false);
        }

        /// <summary>
        /// Matches a category code exactly and case-sensitively; ClinicalProvider maps to
        /// MedicalProvider. There is no branch for the doctor code, so it gives null, as does any
        /// empty or unknown code.
        /// </summary>
        private ProviderCategory? LookUpProviderCategory(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            if (code == WellKnownProviderCategories.ExtraProvider)
            {
                return ProviderCategory.ExtraProvider;
            }

            if (code == WellKnownProviderCategories.ClinicalProvider)
            {
                return ProviderCategory.MedicalProvider;
            }

            if (code == WellKnownProviderCategories.HospitalProvider)
            {
                return ProviderCategory.Hospital;
            }

            return null;
        }

        /// <summary>
        /// Reverse of LookUpProviderCategory, used for search requests. Doctor, and any category
        /// without a case, falls to the DoctorProvider code.
        /// </summary>
        private string MapToLocalProviderName(ProviderCategory category)
        {
            switch (category)
            {
                case ProviderCategory.ExtraProvider:
                    return WellKnownProviderCategories.ExtraProvider;
                case ProviderCategory.MedicalProvider:
                    return WellKnownProviderCategories.ClinicalProvider;
                case ProviderCategory.Hospital:
                    return WellKnownProviderCategories.HospitalProvider;
                default:
                    return WellKnownProviderCategories.DoctorProvider;
            }
        }

        /// <summary>
        /// A null type gives an empty string, and so does any type without a case below. The
        /// request then carries an empty SubType.
        /// </summary>
        private string MapToRemoteProviderName(ProviderType? type)
        {
            if (type.HasValue == false)
            {
                return string.Empty;
            }

            switch (type)
            {
                case ProviderType.Chiropractor:
                    return WellKnownRemoteProviderSubCategories.ChiropractorRemoteSubCategory;
                case ProviderType.Dentist:
                    return WellKnownRemoteProviderSubCategories.DentistRemoteSubCategory;
                case ProviderType.Podiatry:
                    return WellKnownRemoteProviderSubCategories.PodiatristRemoteSubCategory;
                case ProviderType.Optical:
                    return WellKnownRemoteProviderSubCategories.OpticianRemoteSubCategory;
                case ProviderType.Physiotherapist:
                    return WellKnownRemoteProviderSubCategories.PhysiotherapistSubCategory;
                case ProviderType.Anaesthetist:
                    return WellKnownRemoteProviderSubCategories.AnaesthetistRemoteSubCategory;
                case ProviderType.ArtificialConception:
                    return WellKnownRemoteProviderSubCategories.ArtificialConceptionRemoteSubCategory;
                case ProviderType.Cardiologist:
                    return WellKnownRemoteProviderSubCategories.CardiologistRemoteSubCategory;
                case ProviderType.CardiothoracicSurgeon:
                    return WellKnownRemoteProviderSubCategories.CardiothoracicSurgeonRemoteSubCategory;
                case ProviderType.Dermatologist:
                    return WellKnownRemoteProviderSubCategories.DermatologistRemoteSubCategory;
                case ProviderType.Diagnostic:
                    return WellKnownRemoteProviderSubCategories.DiagnosticRemoteSubCategory;
                case ProviderType.EarNoseThroatSurgeon:
                    return WellKnownRemoteProviderSubCategories.EarNoseThroatSurgeonRemoteSubCategory;
                case ProviderType.Endocrinologist:
                    return WellKnownRemoteProviderSubCategories.EndocrinologistRemoteSubCategory;
                case ProviderType.EyeSurgeon:
                    return WellKnownRemoteProviderSubCategories.EyeSurgeonRemoteSubCategory;
                case ProviderType.Gastroenterologist:
                    return WellKnownRemoteProviderSubCategories.GastroenterologistRemoteSubCategory;
                case ProviderType.GeneralMedicine:
                    return WellKnownRemoteProviderSubCategories.GeneralMedicineRemoteSubCategory;
                case ProviderType.GeneralPhysician:
                    return WellKnownRemoteProviderSubCategories.GeneralPhysicianRemoteSubCategory;
                case ProviderType.MedicalPractitioner:
                    return WellKnownRemoteProviderSubCategories.GeneralPractitionerRemoteSubCategory;
                case ProviderType.Geriatrician:
                    return WellKnownRemoteProviderSubCategories.GeriatricianRemoteSubCategory;
                case ProviderType.Haematologist:
                    return WellKnownRemoteProviderSubCategories.HaematologistRemoteSubCategory;
                case ProviderType.InfectiousDiseasesSpecialist:
                    return WellKnownRemoteProviderSubCategories.InfectiousDiseasesSpecialistRemoteSubCategory;
                case ProviderType.IntensiveCareSpecialist:
                    return WellKnownRemoteProviderSubCategories.IntensiveCareSpecialistRemoteSubCategory;
                case ProviderType.Neurologist:
                    return WellKnownRemoteProviderSubCategories.NeurologistRemoteSubCategory;
                case ProviderType.Neurosurgeon:
                    return WellKnownRemoteProviderSubCategories.NeurosurgeonRemoteSubCategory;
                case ProviderType.ObstetricsGynaecology:
                    return WellKnownRemoteProviderSubCategories.ObstetricsGynaecologyRemoteSubCategory;
                case ProviderType.OralSurgeon:
                    return WellKnownRemoteProviderSubCategories.OralSurgeonRemoteSubCategory;
                case ProviderType.OrthopaedicSurgeon:
                    return WellKnownRemoteProviderSubCategories.OrthopaedicSurgeonRemoteSubCategory;
                case ProviderType.Paediatrician:
                    return WellKnownRemoteProviderSubCategories.PaediatricianRemoteSubCategory;
                case ProviderType.PaediatricSurgeon:
                    return WellKnownRemoteProviderSubCategories.PaediatricSurgeonRemoteSubCategory;
                case ProviderType.PlasticSurgeon:
                    return WellKnownRemoteProviderSubCategories.PlasticSurgeonRemoteSubCategory;
                case ProviderType.Psychiatrist:
                    return WellKnownRemoteProviderSubCategories.PsychiatristRemoteSubCategory;
                case ProviderType.Radiotherapist:
                    return WellKnownRemoteProviderSubCategories.RadiotherapistRemoteSubCategory;
                case ProviderType.RehabilitationSpecialist:
                    return WellKnownRemoteProviderSubCategories.RehabilitationSpecialistRemoteSubCategory;
                case ProviderType.RenalPhysician:
                    return WellKnownRemoteProviderSubCategories.RenalPhysicianRemoteSubCategory;
                case ProviderType.RespiratoryPhysician:
                    return WellKnownRemoteProviderSubCategories.RespiratoryPhysicianRemoteSubCategory;
                case ProviderType.Rheumatologist:
                    return WellKnownRemoteProviderSubCategories.RheumatologistRemoteSubCategory;
                case ProviderType.Surgeon:
                    return WellKnownRemoteProviderSubCategories.SurgeonRemoteSubCategory;
                case ProviderType.Urologist:
                    return WellKnownRemoteProviderSubCategories.UrologistRemoteSubCategory;
                case ProviderType.VascularSurgeon:
                    return WellKnownRemoteProviderSubCategories.VascularSurgeonRemoteSubCategory;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Reverse of MapToRemoteProviderName. It matches remote sub-type codes exactly and
        /// case-sensitively. Null, empty or unknown codes give null, which MapToProviderFilter
        /// filters out.
        /// </summary>
        private ProviderType? LookUpProviderType(string code)
        {
            if (string.IsNullOrEmpty(code))
            {
                return null;
            }

            switch (code)
            {
                case WellKnownRemoteProviderSubCategories.ChiropractorRemoteSubCategory:
                    return ProviderType.Chiropractor;
                case WellKnownRemoteProviderSubCategories.DentistRemoteSubCategory:
                    return ProviderType.Dentist;
                case WellKnownRemoteProviderSubCategories.PhysiotherapistSubCategory:
                    return ProviderType.Physiotherapist;
                case WellKnownRemoteProviderSubCategories.PodiatristRemoteSubCategory:
                    return ProviderType.Podiatry;
                case WellKnownRemoteProviderSubCategories.OpticianRemoteSubCategory:
                    return ProviderType.Optical;
                case WellKnownRemoteProviderSubCategories.AnaesthetistRemoteSubCategory:
                    return ProviderType.Anaesthetist;
                case WellKnownRemoteProviderSubCategories.ArtificialConceptionRemoteSubCategory:
                    return ProviderType.ArtificialConception;
                case WellKnownRemoteProviderSubCategories.CardiologistRemoteSubCategory:
                    return ProviderType.Cardiologist;
                case WellKnownRemoteProviderSubCategories.CardiothoracicSurgeonRemoteSubCategory:
                    return ProviderType.CardiothoracicSurgeon;
                case WellKnownRemoteProviderSubCategories.DermatologistRemoteSubCategory:
                    return ProviderType.Dermatologist;
                case WellKnownRemoteProviderSubCategories.DiagnosticRemoteSubCategory:
                    return ProviderType.Diagnostic;
                case WellKnownRemoteProviderSubCategories.EarNoseThroatSurgeonRemoteSubCategory:
                    return ProviderType.EarNoseThroatSurgeon;
                case WellKnownRemoteProviderSubCategories.EndocrinologistRemoteSubCategory:
                    return ProviderType.Endocrinologist;
                case WellKnownRemoteProviderSubCategories.EyeSurgeonRemoteSubCategory:
                    return ProviderType.EyeSurgeon;
                case WellKnownRemoteProviderSubCategories.GastroenterologistRemoteSubCategory:
                    return ProviderType.Gastroenterologist;
                case WellKnownRemoteProviderSubCategories.GeneralMedicineRemoteSubCategory:
                    return ProviderType.GeneralMedicine;
                case WellKnownRemoteProviderSubCategories.GeneralPhysicianRemoteSubCategory:
                    return ProviderType.GeneralPhysician;
                case WellKnownRemoteProviderSubCategories.GeneralPractitionerRemoteSubCategory:
                    return ProviderType.MedicalPractitioner;
                case WellKnownRemoteProviderSubCategories.GeriatricianRemoteSubCategory:
                    return ProviderType.Geriatrician;
                case WellKnownRemoteProviderSubCategories.HaematologistRemoteSubCategory:
                    return ProviderType.Haematologist;
                case WellKnownRemoteProviderSubCategories.InfectiousDiseasesSpecialistRemoteSubCategory:
                    return ProviderType.InfectiousDiseasesSpecialist;
                case WellKnownRemoteProviderSubCategories.IntensiveCareSpecialistRemoteSubCategory:
                    return ProviderType.IntensiveCareSpecialist;
                case WellKnownRemoteProviderSubCategories.NeurologistRemoteSubCategory:
                    return ProviderType.Neurologist;
                case WellKnownRemoteProviderSubCategories.NeurosurgeonRemoteSubCategory:
                    return ProviderType.Neurosurgeon;
                case WellKnownRemoteProviderSubCategories.ObstetricsGynaecologyRemoteSubCategory:
                    return ProviderType.ObstetricsGynaecology;
                case WellKnownRemoteProviderSubCategories.OralSurgeonRemoteSubCategory:
                    return ProviderType.OralSurgeon;
                case WellKnownRemoteProviderSubCategories.OrthopaedicSurgeonRemoteSubCategory:
                    return ProviderType.OrthopaedicSurgeon;
                case WellKnownRemoteProviderSubCategories.PaediatricianRemoteSubCategory:
                    return ProviderType.Paediatrician;
                case WellKnownRemoteProviderSubCategories.PaediatricSurgeonRemoteSubCategory:
                    return ProviderType.PaediatricSurgeon;
                case WellKnownRemoteProviderSubCategories.PlasticSurgeonRemoteSubCategory:
                    return ProviderType.PlasticSurgeon;
                case WellKnownRemoteProviderSubCategories.PsychiatristRemoteSubCategory:
                    return ProviderType.Psychiatrist;
                case WellKnownRemoteProviderSubCategories.RadiotherapistRemoteSubCategory:
                    return ProviderType.Radiotherapist;
                case WellKnownRemoteProviderSubCategories.RehabilitationSpecialistRemoteSubCategory:
                    return ProviderType.RehabilitationSpecialist;
                case WellKnownRemoteProviderSubCategories.RenalPhysicianRemoteSubCategory:
                    return ProviderType.RenalPhysician;
                case WellKnownRemoteProviderSubCategories.RespiratoryPhysicianRemoteSubCategory:
                    return ProviderType.RespiratoryPhysician;
                case WellKnownRemoteProviderSubCategories.RheumatologistRemoteSubCategory:
                    return ProviderType.Rheumatologist;
                case WellKnownRemoteProviderSubCategories.SurgeonRemoteSubCategory:
                    return ProviderType.Surgeon;
                case WellKnownRemoteProviderSubCategories.UrologistRemoteSubCategory:
                    return ProviderType.Urologist;
                case WellKnownRemoteProviderSubCategories.VascularSurgeonRemoteSubCategory:
                    return ProviderType.VascularSurgeon;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Adapter that lets a sub-type object be passed straight to Select in MapToProviderFilter.
        /// </summary>
        private ProviderType? MapToProviderType(ProviderCategory2 subType) => this.LookUpProviderType(subType.Code);
    }
}
